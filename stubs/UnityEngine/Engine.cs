// Unity engine stand-in: the frame loop that the player (stubs/Player) and the tests drive.
//
//   Engine.Start(string projectRoot, string dataDir)  resets everything: destroys all objects silently, clears the
//       engine's state, Time to 0, persistentDataPath = dataDir, temporaryCachePath = dataDir/Cache, PlayerPrefs
//       from dataDir, Resources from projectRoot/Assets/Resources, scenes from projectRoot/Assets/Scenes.
//   Engine.LoadScene(string name)     unloads the scene (roots last made first; DontDestroyOnLoad objects stay), loads
//       Assets/Scenes/<name>.txt and wakes it (Awake, OnEnable; Start comes with the next frame).
//   Engine.Frame()                    one frame of 1/30 s: input, Start, Update, Invoke, coroutines, LateUpdate,
//       OnGUI, end-of-frame coroutines, Destroy.
//   Engine.Run(float seconds)         frames for that much game time (it stops early once QuitRequested).
//   Engine.Quit()                     OnApplicationQuit, PlayerPrefs.Save, then everything destroyed (OnDisable, OnDestroy):
//       the scene, then the DontDestroyOnLoad objects, each last made first.
//   Engine.QuitRequested              set by Application.Quit; the host then calls Engine.Quit().
//   Engine.Focus(bool)                OnApplicationFocus to all. The screen is 1280x720 at 160 dpi.
//   Input for the next frame (one state per finger/button/key per frame; it lasts until changed; between frames
//   Input shows what the last frame saw):
//   Engine.Touch(int fingerId, TouchPhase phase, float x, float y)   Began, Moved, Stationary, Ended, Canceled;
//       in the frame after, an Ended/Canceled touch is gone and a Began/Moved one is Stationary. The first touch
//       also drives mouse button 0 and the mouse position, as on a phone.
//   Engine.Key(KeyCode key, bool down).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public const float FrameTime = 1f / 30f;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		// Inside Frame() before the end-of-frame coroutines: a WaitForEndOfFrame yielded now ends this frame.
		internal static bool s_BeforeEndOfFrame;

		public static bool QuitRequested { get; internal set; }

		internal static string ProjectRoot { get; private set; }

		public static void Start(string projectRoot, string dataDir) {
			foreach (GameObject go in s_Objects) {
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_DestroyQueue.Clear();
			Coroutine.Reset();
			MonoBehaviour.ResetInvocations();
			QuitRequested = false;
			s_BeforeEndOfFrame = false;
			ProjectRoot = Path.GetFullPath(projectRoot);
			dataDir = Path.GetFullPath(dataDir);
			Directory.CreateDirectory(dataDir);
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			QualitySettings.Reset();
			Random.Reset();
			Application.Reset(dataDir);
			PlayerPrefs.Load(dataDir);
			Resources.Reset(Path.Combine(ProjectRoot, "Assets", "Resources"));
			RenderTexture.active = null;
		}

		public static void LoadScene(string name) {
			string file = Path.Combine(ProjectRoot, "Assets", "Scenes", name + ".txt");
			if (!File.Exists(file)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded: no " + file);
				return;
			}
			// The roots go last made first, so that objects outlive those that woke after them and use them.
			GameObject[] objects = s_Objects.ToArray();
			for (int i = objects.Length - 1; i >= 0; i--)
				if (objects[i].transform.m_Parent == null && !objects[i].m_DontDestroyOnLoad)
					DestroyNow(objects[i]);
			SceneLoader.LoadScene(file);
			Application.loadedLevelName = name;
			Time.LevelLoaded();
		}

		public static void Frame() {
			Time.Advance();
			s_BeforeEndOfFrame = true;
			Application.UpdateLevelLoad();
			Input.BeginFrame();
			foreach (Component c in Live(null))
				if (!c.m_Started && IsLive(c)) {
					c.m_Started = true;
					Send(c, "Start", null);
				}
			foreach (Component c in Live("Update"))
				if (c.m_Started && IsLive(c))
					Send(c, "Update", null);
			MonoBehaviour.RunInvocations();
			Coroutine.Run(false);
			foreach (Component c in Live("LateUpdate"))
				if (c.m_Started && IsLive(c))
					Send(c, "LateUpdate", null);
			foreach (Component c in Live("OnGUI"))
				if (c.m_Started && IsLive(c))
					Send(c, "OnGUI", null);
			s_BeforeEndOfFrame = false;
			Coroutine.Run(true);
			for (int i = 0; i < s_DestroyQueue.Count; i++)
				DestroyNow(s_DestroyQueue[i]);
			s_DestroyQueue.Clear();
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		public static void Quit() {
			foreach (Component c in Live("OnApplicationQuit"))
				Send(c, "OnApplicationQuit", null);
			PlayerPrefs.Save();
			// The scene goes first, then the DontDestroyOnLoad objects, each last made first.
			GameObject[] objects = s_Objects.ToArray();
			foreach (bool persistent in new[] { false, true })
				for (int i = objects.Length - 1; i >= 0; i--)
					if (objects[i].transform.m_Parent == null && objects[i].m_DontDestroyOnLoad == persistent)
						DestroyNow(objects[i]);
			s_DestroyQueue.Clear();
		}

		public static void Focus(bool focused) {
			foreach (Component c in Live("OnApplicationFocus"))
				Send(c, "OnApplicationFocus", focused);
		}



		public static void Touch(int fingerId, TouchPhase phase, float x, float y) {
			Input.FeedTouch(fingerId, phase, new Vector2(x, y));
		}



		public static void Key(KeyCode key, bool down) {
			Input.FeedKey(key, down);
		}



		// --- The scene ---

		internal static List<GameObject> SceneObjects() {
			return s_Objects;
		}

		internal static void Register(GameObject go) {
			s_Objects.Add(go);
		}

		// The components of active objects in the scene that have the message (all of them for null), in order.
		static List<Component> Live(string message) {
			List<Component> result = new List<Component>();
			foreach (GameObject go in s_Objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c.m_Awoken && c.IsEnabled && (message == null || FindMethod(c.GetType(), message, message == "OnApplicationFocus" || message == "OnApplicationPause" ? 1 : 0) != null))
							result.Add(c);
			return result;
		}

		static bool IsLive(Component c) {
			return !c.m_Destroyed && c.IsEnabled && c.m_GameObject.activeInHierarchy;
		}

		// First activation of a component's object: Awake once, then OnEnable if it is enabled.
		internal static void Wake(Component c) {
			if (!c.m_Awoken) {
				c.m_Awoken = true;
				Send(c, "Awake", null);
			}
			if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy || !c.IsEnabled || c.m_OnEnabled)
				return;
			c.m_OnEnabled = true;
			Send(c, "OnEnable", null);
		}

		internal static void Disable(Component c) {
			if (!c.m_OnEnabled)
				return;
			c.m_OnEnabled = false;
			Send(c, "OnDisable", null);
		}

		internal static void Activate(GameObject go) {
			if (!go.m_ActiveSelf || go.m_Dormant || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray()) {
				if (!go.activeInHierarchy)
					return;
				if (!c.m_Destroyed)
					Wake(c);
			}
			foreach (Transform child in go.transform.m_Children.ToArray()) {
				if (!go.activeInHierarchy)
					return;
				Activate(child.m_GameObject);
			}
		}

		internal static void Deactivate(GameObject go) {
			foreach (Component c in go.m_Components.ToArray()) {
				Disable(c);
				if (c is MonoBehaviour)
					Coroutine.Stop((MonoBehaviour)c, null, null);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				Deactivate(child.m_GameObject);
		}

		// --- Destroy ---

		internal static void QueueDestroy(Object obj) {
			if (!s_DestroyQueue.Contains(obj))
				s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj) {
			if (!obj)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null) {
				if (!go.m_Dormant && go.activeInHierarchy)
					Deactivate(go);
				go.transform.Detach();
				DestroyTree(go);
			} else if (component is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + component.name + "'. Destroy the game object instead.");
			} else if (component != null) {
				Disable(component);
				DestroyComponent(component);
				component.m_GameObject.m_Components.Remove(component);
			} else {
				if (obj is ScriptableObject) {
					Send(obj, "OnDisable", null);
					Send(obj, "OnDestroy", null);
				}
				obj.m_Destroyed = true;
			}
		}

		// The transforms go last: the OnDestroy messages still find their way through the hierarchy.
		static void DestroyTree(GameObject go) {
			foreach (Component c in go.m_Components.ToArray())
				if (!(c is Transform))
					DestroyComponent(c);
			foreach (Transform child in go.transform.m_Children.ToArray())
				DestroyTree(child.m_GameObject);
			DestroyComponent(go.transform);
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		static void DestroyComponent(Component c) {
			if (c.m_Awoken)
				Send(c, "OnDestroy", null);
			if (c is MonoBehaviour)
				Coroutine.Stop((MonoBehaviour)c, null, null);
			c.m_Destroyed = true;
		}

		// --- Messages ---

		// The method that Unity would call: declared on the type or a base (private too), with that many parameters.
		internal static MethodInfo FindMethod(Type type, string name, int parameters) {
			(Type, string, int) key = (type, name, parameters);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Component); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters) {
						found = m;
						break;
					}
			s_Methods[key] = found;
			return found;
		}

		internal static void Send(Object target, string message, object arg) {
			MethodInfo method = FindMethod(target.GetType(), message, arg == null ? 0 : 1);
			if (method != null)
				Call(target, method, arg == null ? null : new object[] { arg });
		}

		// Calls a message; an exception is logged and the game goes on; a returned IEnumerator runs as a coroutine.
		internal static void Call(Object target, MethodInfo method, object[] args) {
			object result;
			try {
				result = method.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return;
			}
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (result is IEnumerator && behaviour != null)
				behaviour.StartCoroutine((IEnumerator)result);
		}
	}
}

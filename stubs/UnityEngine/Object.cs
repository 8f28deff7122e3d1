// Unity engine stand-in: UnityEngine.Object (Unity's null for destroyed objects, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	[Flags]
	public enum HideFlags {
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object {
		static int s_NextId;
		// Every object made, for Resources.FindObjectsOfTypeAll.
		internal static readonly List<WeakReference<Object>> s_All = new List<WeakReference<Object>>();

		internal string m_Name = "";
		internal bool m_Destroyed;
		readonly int m_InstanceId;

		public HideFlags hideFlags { get; set; }

		static int s_PruneAt = 4096;

		public Object() {
			lock (s_All) {
				m_InstanceId = ++s_NextId;
				if (s_All.Count >= s_PruneAt) {
					PruneAll();
					s_PruneAt = Math.Max(4096, s_All.Count * 2);
				}
				s_All.Add(new WeakReference<Object>(this));
			}
		}

		// Drops the collected objects from s_All (hold its lock).
		internal static void PruneAll() {
			s_All.RemoveAll(w => {
				Object o;
				return !w.TryGetTarget(out o);
			});
		}

		// The object whose name this one shows (a component shows its GameObject's).
		internal virtual Object NameOwner { get { return this; } }

		/// <summary>
		/// Reading or setting the name of a destroyed object works in this stub, unlike Unity,
		/// which throws a MissingReferenceException.
		/// </summary>
		public string name {
			get { return NameOwner.m_Name; }
			set { NameOwner.m_Name = value ?? ""; }
		}

		public int GetInstanceID() {
			return m_InstanceId;
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other) {
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() {
			return m_InstanceId;
		}

		static bool IsNull(Object o) {
			return (object)o == null || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y) {
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) {
			return !(x == y);
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		// --- Destroy ---

		public static void Destroy(Object obj) {
			if (obj)
				Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (obj)
				Engine.DestroyNow(obj);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here, so an asset is destroyed either way; Unity
		/// refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
			DestroyImmediate(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (target is Component)
				go = ((Component)target).gameObject;
			// For a child object this stub marks the child's root to be kept, while Unity only
			// warns that DontDestroyOnLoad works for root GameObjects and keeps nothing.
			if (go)
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// --- Find ---

		public static Object FindObjectOfType(Type type) {
			Object[] found = FindObjects(type, true);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type) {
			return FindObjects(type, false);
		}

		static Object[] FindObjects(Type type, bool firstOnly) {
			List<Object> result = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects()) {
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					result.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c))
						result.Add(c);
				if (firstOnly && result.Count > 0)
					break;
			}
			return result.ToArray();
		}

		// --- Instantiate ---

		public static Object Instantiate(Object original) {
			return Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Clone(original, t => {
				t.position = position;
				t.rotation = rotation;
			});
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Clone(original, null);
		}

		// A GameObject (or a component's GameObject) is copied with its whole tree; the copy is a root
		// of the scene, keeps the original's local position, rotation and scale, then wakes as Unity's does.
		static Object Clone(Object original, Action<Transform> place) {
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			if (original is Component)
				sourceGo = ((Component)original).gameObject;
			if (sourceGo == null) {
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				new Copier(null).CopyFields(original, copy);
				SceneLoader.FillNulls(copy, 0);
				copy.name = original.name + "(Clone)";
				copy.hideFlags = original.hideFlags;
				if (copy is ScriptableObject)
					((ScriptableObject)copy).Wake();
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(sourceGo, null, map);
			Copier copier = new Copier(map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) {
					copier.CopyFields(pair.Key, pair.Value);
					SceneLoader.FillNulls(pair.Value, 0);
				}
			root.m_Name = sourceGo.m_Name + "(Clone)";
			if (place != null)
				place(root.transform);
			root.Enter();
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.m_Name, true);
			map[source] = go;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			Transform st = source.transform;
			if (st.GetType() != typeof(Transform))
				go.AddComponentDormant(st.GetType());
			Transform t = go.transform;
			map[st] = t;
			new Copier(null).CopyFields(st, t);
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null)
				t.Attach(parent);
			foreach (Component c in source.m_Components) {
				if (c is Transform)
					continue;
				Component copy = go.AddComponentDormant(c.GetType());
				map[c] = copy;
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).m_Enabled = b.m_Enabled;
			}
			foreach (Transform child in st.m_Children)
				CopyTree(child.gameObject, t, map);
			return go;
		}

		// Copies fields as Unity's serializer does: for the game's types the serialized fields, for the
		// engine's own types all fields; references to objects of the copied tree go to their copies.
		sealed class Copier {
			const int MaxDepth = 10;
			readonly Dictionary<Object, Object> m_Map;

			public Copier(Dictionary<Object, Object> map) {
				m_Map = map;
			}

			public void CopyFields(object source, object target) {
				CopyFields(source, target, 0);
			}

			void CopyFields(object source, object target, int depth) {
				for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType) {
					bool engine = t.Assembly == typeof(Object).Assembly;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (engine ? IsDelegate(f.FieldType) : !SceneLoader.IsSerialized(f))
							continue;
						f.SetValue(target, CopyValue(f.GetValue(source), engine, depth));
					}
				}
			}

			static bool IsEngineBase(Type t) {
				return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
					|| t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);
			}

			static bool IsDelegate(Type t) {
				if (typeof(Delegate).IsAssignableFrom(t))
					return true;
				Type element = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
				return element != null && typeof(Delegate).IsAssignableFrom(element);
			}

			object CopyValue(object value, bool engine, int depth) {
				if (value == null)
					return null;
				Object obj = value as Object;
				if (obj != null) {
					Object mapped;
					return m_Map != null && m_Map.TryGetValue(obj, out mapped) ? mapped : obj;
				}
				Type type = value.GetType();
				if (type.IsPrimitive || type.IsEnum || value is string || depth > MaxDepth)
					return value;
				if (type.IsArray) {
					Array source = (Array)value;
					Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
					for (int i = 0; i < source.Length; i++)
						copy.SetValue(CopyValue(source.GetValue(i), engine, depth + 1), i);
					return copy;
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
					IList copy = (IList)Activator.CreateInstance(type);
					foreach (object item in (IList)value)
						copy.Add(CopyValue(item, engine, depth + 1));
					return copy;
				}
				if (engine && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
					IDictionary copy = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry entry in (IDictionary)value)
						copy.Add(entry.Key, CopyValue(entry.Value, engine, depth + 1));
					return copy;
				}
				if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
					return value;
				if (type.IsDefined(typeof(SerializableAttribute), false)) {
					object copy = type.IsValueType ? Activator.CreateInstance(type) : SceneLoader.NewPlain(type);
					CopyFields(value, copy, depth + 1);
					return copy;
				}
				return value;
			}
		}
	}
}

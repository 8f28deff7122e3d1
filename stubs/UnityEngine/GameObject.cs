// Unity engine stand-in: UnityEngine.GameObject (components, active state, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public sealed class GameObject : Object {
		internal bool m_ActiveSelf = true;
		// A prefab asset (Resources, asset bundles, the loader before activation): outside the scene.
		internal bool m_Dormant;
		internal bool m_DontDestroyOnLoad;
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored as the tag here, while Unity throws when the tag is not defined in
		/// the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, true) {
			Enter();
		}

		public GameObject(string name, params Type[] components) : this(name) {
			foreach (Type type in components)
				AddComponent(type);
		}

		internal GameObject(string name, bool dormant) {
			m_Name = name ?? "";
			m_Dormant = dormant;
			AddComponentDormant(typeof(Transform));
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy {
			get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (m_ActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (m_Dormant)
				return;
			bool now = activeInHierarchy;
			if (!was && now)
				Engine.Activate(this);
			else if (was && !now)
				Engine.Deactivate(this);
		}

		// Brings this root's tree into the scene (it stops being a prefab) and wakes it if it is active.
		internal void Enter() {
			Register();
			Engine.Activate(this);
		}

		internal void Register() {
			if (!m_Dormant)
				return;
			m_Dormant = false;
			Engine.Register(this);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.Register();
		}

		// --- Components ---

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in require.m_Types)
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
			Component c = AddComponentDormant(type);
			if (!m_Dormant && activeInHierarchy)
				Engine.Wake(c);
			return c;
		}

		// Creates and attaches a component without any message.
		internal Component AddComponentDormant(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			Transform t = c as Transform;
			if (t == null) {
				m_Components.Add(c);
				return c;
			}
			if (m_Transform != null)
				m_Transform.ReplaceWith(t);
			else
				m_Components.Add(t);
			m_Transform = t;
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>() {
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> result = new List<T>();
			Collect(result, false, true);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() {
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in m_Transform.m_Children) {
				found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> result = new List<T>();
			Collect(result, true, includeInactive);
			return result.ToArray();
		}

		void Collect<T>(List<T> result, bool children, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed)
					result.Add((T)(object)c);
			if (children)
				foreach (Transform child in m_Transform.m_Children)
					child.m_GameObject.Collect(result, true, includeInactive);
		}

		// --- Messages ---

		public void SendMessage(string methodName, object value) {
			bool received = false;
			foreach (Component c in m_Components.ToArray()) {
				if (!(c is MonoBehaviour) || c.m_Destroyed)
					continue;
				MethodInfo method = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
				if (method == null)
					continue;
				received = true;
				Engine.Call(c, method, method.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// --- Find ---

		// By name, or by a '/' path whose last names are the object's and its parents' (a leading '/' = from a root).
		public static GameObject Find(string name) {
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects()) {
				if (!go.activeInHierarchy)
					continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.m_GameObject.m_Name == parts[i]) {
					t = t.m_Parent;
					i--;
				}
				if (i < 0 && (!rooted || t == null))
					return go;
			}
			return null;
		}
	}
}

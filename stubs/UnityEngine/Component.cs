// Unity engine stand-in: UnityEngine.Component (a part of a GameObject).
using System;

namespace UnityEngine {

	public class Component : Object {
		internal GameObject m_GameObject;
		// Lifecycle as the frame loop has run it: Awake called, Start called, OnEnable in effect.
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnabled;

		internal override Object NameOwner { get { return m_GameObject != null ? (Object)m_GameObject : this; } }

		// Whether the component takes OnEnable/Start/Update (Behaviour: its enabled flag).
		internal virtual bool IsEnabled { get { return true; } }

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject.m_Transform; } }

		public Component GetComponent(Type type) {
			return m_GameObject.GetComponent(type);
		}

		public T GetComponent<T>() {
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() {
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive) {
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>() {
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}
}

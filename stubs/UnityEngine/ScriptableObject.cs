// Unity engine stand-in: UnityEngine.ScriptableObject (a data object outside the scene; Awake and OnEnable when made).
using System;

namespace UnityEngine {

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject {
			T instance = (T)Activator.CreateInstance(typeof(T), true);
			instance.Wake();
			return instance;
		}

		internal void Wake() {
			Engine.Send(this, "Awake", null);
			Engine.Send(this, "OnEnable", null);
		}
	}
}

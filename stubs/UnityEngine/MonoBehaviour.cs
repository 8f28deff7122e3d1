// Unity engine stand-in: UnityEngine.MonoBehaviour (coroutines, Invoke, print; the messages are sent by Engine).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class MonoBehaviour : Behaviour {
		sealed class Invocation {
			public MonoBehaviour owner;
			public string methodName;
			public float time;
		}

		static readonly List<Invocation> s_Invocations = new List<Invocation>();

		public static void print(object message) {
			Debug.Log(message);
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo method = Engine.FindMethod(GetType(), methodName, 1);
			if (method == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)method.Invoke(this, new object[] { value }), methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName) {
			if (!m_GameObject.activeInHierarchy || m_GameObject.m_Dormant) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) {
			Coroutine.Stop(this, routine, null);
		}

		public void StopCoroutine(Coroutine routine) {
			Coroutine.Stop(this, routine.m_Routine, null);
		}

		public void StopCoroutine(string methodName) {
			Coroutine.Stop(this, null, methodName);
		}

		public void StopAllCoroutines() {
			Coroutine.Stop(this, null, null);
		}

		public void Invoke(string methodName, float time) {
			s_Invocations.Add(new Invocation { owner = this, methodName = methodName, time = Time.time + time });
		}

		public void CancelInvoke() {
			CancelInvoke(null);
		}

		public void CancelInvoke(string methodName) {
			s_Invocations.RemoveAll(i => i.owner == (object)this && (methodName == null || i.methodName == methodName));
		}

		// Calls the invocations that are due (once a frame, after Update).
		internal static void RunInvocations() {
			foreach (Invocation i in s_Invocations.ToArray()) {
				if (Time.time + 0.0001f < i.time || !s_Invocations.Remove(i) || i.owner.m_Destroyed)
					continue;
				MethodInfo method = Engine.FindMethod(i.owner.GetType(), i.methodName, 0);
				if (method == null)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
				else
					Engine.Call(i.owner, method, null);
			}
		}

		internal static void ResetInvocations() {
			s_Invocations.Clear();
		}
	}
}

// Part of the Unity engine stand-in: uGUI events and their listener delegates; Invoke runs the listeners in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners added at run time are not serialized, so a copied component starts without them.
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized]
		List<UnityAction> m_Listeners;

		public void AddListener(UnityAction call)
		{
			(m_Listeners ??= new List<UnityAction>()).Add(call);
		}

		public void Invoke()
		{
			if (m_Listeners == null)
				return;
			foreach (UnityAction call in m_Listeners.ToArray())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized]
		List<UnityAction<T0>> m_Listeners;

		public void AddListener(UnityAction<T0> call)
		{
			(m_Listeners ??= new List<UnityAction<T0>>()).Add(call);
		}

		public void Invoke(T0 arg0)
		{
			if (m_Listeners == null)
				return;
			foreach (UnityAction<T0> call in m_Listeners.ToArray())
				call(arg0);
		}
	}
}

// Part of the Unity engine stand-in: the host's pointer on uGUI objects (the player's `tap PATH`, tests).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// Implemented by the components that take pointer events: EventTrigger, Button, Toggle.
	internal interface IPointerReceiver
	{
		void OnPointer(EventTriggerType type, BaseEventData eventData);
	}

	public static class PointerHost
	{
		// A touch down and up on target, sent as the event system does: enter to target and its
		// parents, down, up and click to the nearest of them that takes pointer events, then exit.
		// Only active objects and enabled components take events. False when none took the press.
		public static bool Tap(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			BaseEventData eventData = new BaseEventData();
			List<GameObject> chain = new List<GameObject>();
			for (Transform t = target.transform; t != null; t = t.parent)
				chain.Add(t.gameObject);

			foreach (GameObject go in chain)
				Send(go, EventTriggerType.PointerEnter, eventData);
			GameObject pressed = chain.Find(go => Receivers(go).Count > 0);
			if (pressed != null)
			{
				Send(pressed, EventTriggerType.PointerDown, eventData);
				Send(pressed, EventTriggerType.PointerUp, eventData);
				Send(pressed, EventTriggerType.PointerClick, eventData);
			}
			foreach (GameObject go in chain)
				Send(go, EventTriggerType.PointerExit, eventData);
			return pressed != null;
		}

		static void Send(GameObject go, EventTriggerType type, BaseEventData eventData)
		{
			foreach (IPointerReceiver receiver in Receivers(go))
				receiver.OnPointer(type, eventData);
		}

		static List<IPointerReceiver> Receivers(GameObject go)
		{
			List<IPointerReceiver> receivers = new List<IPointerReceiver>();
			if (go == null || !go.activeInHierarchy)
				return receivers;
			foreach (Component component in go.GetComponents<Component>())
			{
				if (component is IPointerReceiver receiver && (!(component is Behaviour behaviour) || behaviour.enabled))
					receivers.Add(receiver);
			}
			return receivers;
		}
	}
}

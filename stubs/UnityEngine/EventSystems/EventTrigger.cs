// Part of the Unity engine stand-in: a component whose entries run their listeners for the pointer events they name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class EventTrigger : MonoBehaviour, IPointerReceiver
	{
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
		}

		public List<Entry> triggers = new List<Entry>();

		void IPointerReceiver.OnPointer(EventTriggerType type, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry.eventID == type && entry.callback != null)
					entry.callback.Invoke(eventData);
			}
		}
	}
}

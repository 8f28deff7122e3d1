// Part of the Unity engine stand-in: a uGUI button; a click runs onClick's listeners while the button is active and enabled.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : UIBehaviour, IPointerReceiver
	{
		[SerializeField]
		UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get { return m_OnClick; } }

		void IPointerReceiver.OnPointer(EventTriggerType type, BaseEventData eventData)
		{
			if (type == EventTriggerType.PointerClick)
				m_OnClick.Invoke();
		}
	}
}

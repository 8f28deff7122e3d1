// Part of the Unity engine stand-in: a uGUI on/off switch; a click flips isOn, and every change runs onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : UIBehaviour, IPointerReceiver
	{
		[SerializeField]
		bool m_IsOn;

		[SerializeField]
		UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

		public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } }

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		void IPointerReceiver.OnPointer(EventTriggerType type, BaseEventData eventData)
		{
			if (type == EventTriggerType.PointerClick)
				isOn = !isOn;
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

// Wires game events to actions: an event that a component below this controller sends runs the
// actions listed for that component and event.
public class NESController : MonoBehaviour
{
	public List<NESObjectInfo> m_Objects = new List<NESObjectInfo>();

	public void SendGameEvent(Component sender, string gameEvent)
	{
		NESEventAttribute declared = (NESEventAttribute)System.Attribute.GetCustomAttribute(sender.GetType(), typeof(NESEventAttribute));
		if (declared != null && System.Array.IndexOf(declared.Events, gameEvent) < 0)
		{
			Debug.LogError("NES: " + sender.GetType().Name + " does not send " + gameEvent);
			return;
		}

		foreach (NESObjectInfo objectInfo in m_Objects)
		{
			if (!objectInfo.isValid || objectInfo.m_InObject != sender.gameObject)
			{
				continue;
			}
			foreach (NESEventInfo eventInfo in objectInfo.m_Events)
			{
				if (!eventInfo.isValid || eventInfo.m_InComponent != sender || eventInfo.m_Event != gameEvent)
				{
					continue;
				}
				foreach (NESActionInfo action in eventInfo.m_Actions)
				{
					action.Invoke();
				}
			}
		}
	}
}

// Part of the Unity engine stand-in: the data passed to event listeners.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		internal BaseEventData()
		{
		}
	}
}

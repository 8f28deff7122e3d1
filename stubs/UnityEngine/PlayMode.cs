// Part of the Unity engine stand-in: how Animation.Play stops the animations already playing.
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}
}

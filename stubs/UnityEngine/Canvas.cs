// Part of the Unity engine stand-in: the root of a uGUI tree (enabled is kept; nothing is drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
	}
}

// Part of the Unity engine stand-in: the content of an IMGUI control (GameGui only declares one).
namespace UnityEngine
{
	public sealed class GUIContent
	{
	}
}

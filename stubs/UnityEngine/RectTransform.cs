// Part of the Unity engine stand-in: the Transform of a uGUI object (no rect layout is computed).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
	}
}

// Part of the Unity engine stand-in: lets a uGUI element refuse pointer hits at a screen point.
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

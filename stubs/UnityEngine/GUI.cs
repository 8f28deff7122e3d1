// Part of the Unity engine stand-in: immediate-mode GUI (OnGUI). Nothing is drawn; a button answers
// true when the frame's touch or mouse release falls inside it. GUI coordinates count y from the top.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static GUISkin s_Skin;
		static int s_ReleaseUsedFrame = -1;

		public static Color contentColor = Color.white;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
					s_Skin = new GUISkin();
				return s_Skin;
			}
		}

		public static void Label(Rect position, string text)
		{
		}

		public static void Box(Rect position, string text)
		{
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Released(GUILayout.ToScreen(position));
		}

		// True once a frame, for the first button that holds this frame's release point.
		internal static bool Released(Rect screenRect)
		{
			if (s_ReleaseUsedFrame == Time.frameCount)
				return false;
			foreach (Vector2 point in ReleasePoints())
			{
				// Input counts y from the bottom of the screen, the GUI from the top.
				if (screenRect.Contains(new Vector2(point.x, Screen.height - point.y)))
				{
					s_ReleaseUsedFrame = Time.frameCount;
					return true;
				}
			}
			return false;
		}

		static IEnumerable<Vector2> ReleasePoints()
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Ended)
					yield return touch.position;
			}
			if (Input.GetMouseButtonUp(0))
				yield return Input.mousePosition;
		}
	}
}

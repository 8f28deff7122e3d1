// Part of the Unity engine stand-in: the look of an IMGUI control (kept, not drawn).
namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public sealed class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();

		internal GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			normal.textColor = other.normal.textColor;
			hover.textColor = other.hover.textColor;
		}
	}

	public sealed class GUISkin
	{
		public GUIStyle button = new GUIStyle();
	}
}

// Part of the Unity engine stand-in: automatic IMGUI layout. Controls stack one under another in
// the current vertical group or area, as wide as it is less their 4-pixel margins. Nothing is drawn:
// a text area's text is logged when it shows a text other than the last one.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUILayout
	{
		const float Margin = 4f;
		const float LineHeight = 16f;
		const float Padding = 3f;

		sealed class Group
		{
			public float x;
			public float width;
			public float cursor;
			public float pendingMargin;
			public bool isArea;
			public Vector2 origin;
		}

		static readonly List<Group> s_Groups = new List<Group>();
		static int s_Frame = -1;
		static string s_ShownText;

		// Each frame starts with no groups.
		static void StartFrame()
		{
			if (s_Frame != Time.frameCount)
			{
				s_Frame = Time.frameCount;
				s_Groups.Clear();
			}
		}

		// The innermost group; with none open, a screen-wide root at the top left of the screen.
		static Group Current()
		{
			StartFrame();
			if (s_Groups.Count == 0)
				s_Groups.Add(new Group { width = Screen.width });
			return s_Groups[s_Groups.Count - 1];
		}

		// The screen rect of a rect given in the coordinates of the innermost area.
		internal static Rect ToScreen(Rect position)
		{
			StartFrame();
			for (int i = s_Groups.Count - 1; i >= 0; i--)
			{
				if (s_Groups[i].isArea)
				{
					Vector2 origin = s_Groups[i].origin;
					return new Rect(position.x + origin.x, position.y + origin.y, position.width, position.height);
				}
			}
			return position;
		}

		static Rect Place(float height)
		{
			Group g = Current();
			float top = g.cursor + Mathf.Max(g.pendingMargin, Margin);
			g.cursor = top + height;
			g.pendingMargin = Margin;
			return new Rect(g.x + Margin, top, g.width - 2f * Margin, height);
		}

		static void Close()
		{
			StartFrame();
			if (s_Groups.Count == 0)
				return;
			Group closed = s_Groups[s_Groups.Count - 1];
			s_Groups.RemoveAt(s_Groups.Count - 1);
			if (s_Groups.Count == 0)
				return;
			if (!closed.isArea)
			{
				Group parent = s_Groups[s_Groups.Count - 1];
				parent.cursor = closed.cursor;
				parent.pendingMargin = closed.pendingMargin;
			}
			// Only the screen-wide root is left: the top-level layout is finished.
			if (s_Groups.Count == 1 && !s_Groups[0].isArea)
				s_Groups.Clear();
		}

		public static void BeginVertical()
		{
			Group parent = Current();
			s_Groups.Add(new Group { x = parent.x, width = parent.width, cursor = parent.cursor, pendingMargin = parent.pendingMargin });
		}

		public static void EndVertical()
		{
			Close();
		}

		public static void BeginArea(Rect screenRect)
		{
			Rect r = ToScreen(screenRect);
			s_Groups.Add(new Group { x = 0f, width = r.width, isArea = true, origin = new Vector2(r.x, r.y) });
		}

		public static void EndArea()
		{
			Close();
		}

		public static void Space(float pixels)
		{
			Group g = Current();
			g.cursor += g.pendingMargin + pixels;
			g.pendingMargin = 0f;
		}

		public static bool Button(string text)
		{
			return GUI.Released(ToScreen(Place(LineHeight + 2f * Padding)));
		}

		public static string TextArea(string text)
		{
			Place(LineHeight * text.Split('\n').Length + 2f * Padding);
			if (text != s_ShownText)
			{
				s_ShownText = text;
				Debug.Log(text);
			}
			return text;
		}
	}
}

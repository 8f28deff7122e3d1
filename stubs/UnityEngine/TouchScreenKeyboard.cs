// Part of the Unity engine stand-in: the phone's on-screen keyboard, typed into by the host (the player's `type TEXT`, tests).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumberPad = 4,
		EmailAddress = 7
	}

	public sealed class TouchScreenKeyboard
	{
		// Frames between the host's typing and the user's Done, so the game reads the text, and
		// any text it writes back, before the keyboard closes.
		const int FramesToDone = 3;

		static TouchScreenKeyboard s_Open;

		string m_Text;
		bool m_Active = true;
		int m_DoneFrame = -1;

		TouchScreenKeyboard(string text)
		{
			m_Text = text ?? string.Empty;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			// One keyboard is on screen at a time.
			if (s_Open != null)
				s_Open.m_Active = false;
			s_Open = new TouchScreenKeyboard(text);
			return s_Open;
		}

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public bool done { get { return m_DoneFrame >= 0 && Time.frameCount >= m_DoneFrame; } }

		public bool active
		{
			get { return m_Active && !done; }
			set { m_Active = value; }
		}

		// Host call: replaces the open keyboard's text and presses Done a few frames later. False
		// when no keyboard is open.
		public static bool Type(string text)
		{
			if (s_Open == null || !s_Open.active)
				return false;
			s_Open.m_Text = text ?? string.Empty;
			s_Open.m_DoneFrame = Time.frameCount + FramesToDone;
			return true;
		}
	}
}

using System;
using UnityEngine;

// A text. With a text ID it shows TextDatabase's text for that ID in the current language;
// otherwise the text it was given. A Formatter may rewrite the text before it is shown.
public class GuiText : GuiDisplayObject
{
	private const float CHAR_WIDTH = 0.5f;
	private const float LINE_HEIGHT = 1.2f;

	[SerializeField] private string m_Text = string.Empty;
	[SerializeField] [LocalizedTextID] private int m_TextID;
	[SerializeField] private Color m_Color = Color.white;
	[SerializeField] private TextStyle m_TextStyle = TextStyle.Horizontal;
	[SerializeField] private float m_FontSize = 24f;

	[NonSerialized] private TextAutoSize m_TextAutoSize;
	[NonSerialized] private bool m_WasRendered;

	public Func<string, string> Formatter;

	public Action<GuiText> TextChanged;

	public string Text
	{
		get { return m_TextID != 0 ? TextDatabase.Localize[m_TextID] : m_Text; }
		set
		{
			value = value ?? string.Empty;
			if (m_TextID == 0 && m_Text == value)
			{
				return;
			}
			m_TextID = 0;
			m_Text = value;
			OnTextChanged();
		}
	}

	public int TextID
	{
		get { return m_TextID; }
		set
		{
			if (m_TextID == value)
			{
				return;
			}
			m_TextID = value;
			m_Text = string.Empty;
			OnTextChanged();
		}
	}

	public Color Color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public TextStyle TextStyle
	{
		get { return m_TextStyle; }
		set { m_TextStyle = value; }
	}

	public TextAutoSize TextAutoSize
	{
		get { return m_TextAutoSize; }
		set { m_TextAutoSize = value; }
	}

	// True once the text was shown for a frame.
	public bool WasRendered
	{
		get { return m_WasRendered; }
	}

	// The size the shown text takes: one line per line break for horizontal text, wrapped at the
	// rect's width for vertical text.
	public Vector2 TextOutline
	{
		get
		{
			string text = Formatter != null ? Formatter(Text) : Text;
			float charWidth = m_FontSize * CHAR_WIDTH;
			bool wrap = m_TextStyle == TextStyle.Vertical;
			int charsPerLine = wrap ? Mathf.Max(1, Mathf.FloorToInt(GuiTransform.LocalPosition.width / charWidth)) : 0;

			int lines = 0;
			int longest = 0;
			foreach (string line in text.Split('\n'))
			{
				int length = line.Length;
				lines += wrap ? Mathf.Max(1, (length + charsPerLine - 1) / charsPerLine) : 1;
				longest = Mathf.Max(longest, wrap ? Mathf.Min(length, charsPerLine) : length);
			}
			return new Vector2(longest * charWidth, lines * m_FontSize * LINE_HEIGHT);
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		m_WasRendered = true;
	}

	private void OnTextChanged()
	{
		if (TextChanged != null)
		{
			TextChanged(this);
		}
	}
}

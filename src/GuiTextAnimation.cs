/*
 * Types out a GuiText one character at a time. OnStart caches the text and its text ID, empties
 * the label and tweens Progress from 0 to 1, and OnComplete puts the cached text back.
 */
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Аниматор текста
/// </summary>
[RequireComponent(typeof(GuiText))]
public class GuiTextAnimation : GuiAnimation
{
	/// <summary>
	/// Задержка
	/// </summary>
	[SerializeField] [Range(0.001f, 1)] private float m_Delay = 0.025f;
	
	private GuiText m_Text;
	private float m_Progress;
	private int m_CachedTextID;
	private string m_CachedText;
	
	public GuiTextAnimation()
	{
		Easing = EaseType.Linear;
	}
	
	public GuiText Text
	{
		get
		{
			if (m_Text == null || m_Text != Behaviour) m_Text = Behaviour as GuiText;
			return m_Text;
		}
	}
	
	/// <summary>
	/// Progress selects a prefix of the cached text: with 40 characters, 0.5 shows 20. Values past
	/// the ends fold back, so an overshoot to 1.25 shows 32 characters and −0.2 shows 8.
	/// </summary>
	public float Progress
	{
		get { return m_Progress; }
		set
		{
			m_Progress = value;
			
			float progress = m_Progress;
			if (progress < 0)
				progress = Mathf.Abs(progress);
			else if (progress > 1)
				progress = (1 / progress);
			
			int len = Mathf.Clamp(Mathf.RoundToInt(m_CachedText.Length * progress), 0, m_CachedText.Length);
			Text.Text = m_CachedText.Substring(0, len);
		}
	}
	
	protected override Tweener OnStart()
	{
		m_CachedTextID = Text.TextID;
		m_CachedText = Text.Text;
		if (m_CachedTextID == 0 && string.IsNullOrEmpty(m_CachedText)) return null;
		
		Text.Text = string.Empty;
		Progress = 0;
		// Duration grows with length: 40 characters at m_Delay 0.025 take one second.
		return HOTween.To(this, m_Delay * m_CachedText.Length, "Progress", 1f);
	}
	
	/// <summary>
	/// Clearing the cache after restoring makes a repeated call return at the first check.
	/// </summary>
	protected override void OnComplete()
	{
		if (m_CachedTextID == 0 && string.IsNullOrEmpty(m_CachedText)) return;
		if (m_CachedTextID != 0)
			Text.TextID = m_CachedTextID;
		else
			Text.Text = m_CachedText;
		
		m_CachedTextID = 0;
		m_CachedText = string.Empty;
	}
}

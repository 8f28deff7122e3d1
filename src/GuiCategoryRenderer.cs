/*
 * Renders a list category row through its child GuiText named by LABEL, and recolors that text
 * between the idle and highlighted colors whenever the widget's state changes.
 */
using UnityEngine;

public class GuiCategoryRenderer : GuiListItemRenderer
{
	public const string LABEL = "Label";
	
	private GuiText m_Label;
	
	[SerializeField]
	private Color m_HighlightedColor = Color.white;
	
	[SerializeField]
	private Color m_IdleColor = Color.white;

	/// <summary>
	/// Property: Text
	/// </summary>
	public string Text 
	{
		// Without a label child, Text reads as empty and TextID as 0, and writes are dropped.
		get { return m_Label ? m_Label.Text : string.Empty; }
		set { if(m_Label!=null) { m_Label.Text = value; } }
	}
	
	/// <summary>
	/// Property: TextID
	/// </summary>
	public int TextID 
	{
		get { return m_Label ? m_Label.TextID : 0; }
		set { if(m_Label!=null) { m_Label.TextID = value; } }
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_Label = GetChild<GuiText>(LABEL);
	 
		StateChanged += StateModified;
	}

	protected override void OnFinalCleanup()
	{
		if(m_Label != null)
			m_Label = null;
		
		base.OnFinalCleanup();
	}

	private void StateModified(GuiWidget widget, string prevState, string newState)
	{
		if(m_Label != null)
		{
			// Every state other than STATE_HIGHLIGHT uses the idle color.
			bool highlighted = newState == STATE_HIGHLIGHT;
			m_Label.Color = highlighted ? m_HighlightedColor : m_IdleColor;
		}
	}
}

/*
 * Base for full-screen views that hide the views beneath them, add a shared header carrying a
 * localized caption, and pop the settings view when closed.
 */
using UnityEngine;

public abstract class GuiViewScreen : GuiView
{
	public const string HEADER = "Header";
	public const string CAPTION = "CaptionLabel";

    [SerializeField]
	private GuiBehaviour m_Header;
	
    [SerializeField]
    [LocalizedTextID]
    private int m_CaptionID = 0;
	
	public GuiViewScreen()
	{
		StackModifier = E_GuiStackModifier.HideUnderlayingViews;
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

        
		// The header is created only when no child named HEADER exists; it is parented to Root and
		// then moved back by Root's local position.
		if(m_Header != null && GetChild<GuiBehaviour>(HEADER, false) == null)
		{
			GuiBehaviour instance = m_Header.Instantiate();
			instance.Name = HEADER;
			GuiBehaviour comp = instance.GetComponent<GuiBehaviour>();
			comp.GuiTransform.Parent = Root.GuiTransform;
			comp.GuiTransform.MoveTopLeftBy(-Root.GuiTransform.LocalPosition.x, -Root.GuiTransform.LocalPosition.y);

			GuiText caption = comp.GetChild<GuiText>(CAPTION, false);
            caption.TextID = m_CaptionID;
        }
	}
	
	protected override void OnClosed()
	{
		// Pop the menu
		if(Frontend.Contains<GuiViewSettings>(true))
		{
			Frontend.PopView<GuiViewSettings>();
		}
	}

	protected void ShowScreen( string name )
	{
		Frontend.PushView(name);
	}
}

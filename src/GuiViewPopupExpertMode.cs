/*
 * A yes/no popup with callback whose initialise, open, close and deinitialise steps are each
 * passed on to the GuiFakeExpertStars component found on the "/Group/ExpertStarsButton" child. The
 * component goes first when closing and deinitialising, and the base goes first when initialising
 * and opening.
 */
using UnityEngine;

public sealed class GuiViewPopupExpertMode : GuiViewPopupYesNoWithCallback
{	
	private GuiFakeExpertStars m_ExpertStars;
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		GuiButton btn = GetChild<GuiButton>("/Group/ExpertStarsButton");
		m_ExpertStars = btn.GetComponent<GuiFakeExpertStars>();
		m_ExpertStars.OnInitialize(this,false);
	}
	protected override void OnDeinitialize(){
		m_ExpertStars.OnDeinitialize();
		base.OnDeinitialize();
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		m_ExpertStars.OnOpen();
	}
	
	protected override void OnClosed()
	{
		m_ExpertStars.OnClosed();
		base.OnClosed();
	}
	
}

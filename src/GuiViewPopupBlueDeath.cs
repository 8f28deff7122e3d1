using UnityEngine;

public sealed class GuiViewPopupBlueDeath : GuiViewPopupOk
{	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		// Close immediately in order to enable for Hands On this popup
		// to be active all the time!  Otherwise, after device went to
		// sleep, when wake up, do'nt closes automatically the Blue Death popup.
		Close();										
	}	
}

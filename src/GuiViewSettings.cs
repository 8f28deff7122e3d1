/*
 * Settings view that, when shown, pushes the Screen_SettingsControls screen unless it is that
 * screen itself.
 */
using UnityEngine;

public class GuiViewSettings : GuiViewScreen

{
	public GuiViewSettings()
	{
	}
	
	protected override void OnVisible()
	{
		if (name != "Screen_SettingsControls")
		{
			ShowScreen("Screen_SettingsControls");
		}
	}

    protected override void OnHandleEvent()
    {
        base.OnHandleEvent();
        GuiUtility.TryCloseViewOnTap(this, "/Group", false);
    }
}

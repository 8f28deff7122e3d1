/*
 * A yes/no popup whose close button Released handler is replaced with one that closes the popup.
 */
using UnityEngine;

public sealed class GuiViewPopupMissingAssets : GuiViewPopupYesNo
{
	protected override void OnInitialize()
	{
		base.OnInitialize();
		CloseButton.Released = delegate(GuiButton button)
		{
			Close();
		};
	}
	
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
}

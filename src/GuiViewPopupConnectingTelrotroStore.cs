/*
 * A text box view that overrides OnEscape to always return true.
 */
using UnityEngine;

public class GuiViewPopupConnectingTelrotroStore : GuiViewTextBox
{
	protected override bool OnEscape()
	{
		return true;
	}
}

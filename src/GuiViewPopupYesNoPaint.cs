/*
 * Yes/No popup type that adds no behaviour beyond GuiViewPopupYesNo.
 */
using UnityEngine;


[AddComponentMenu("Gui/View/GuiViewPopupYesNoPaint")]
public class GuiViewPopupYesNoPaint : GuiViewPopupYesNo
{
	public GuiViewPopupYesNoPaint()
	{
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
	}

	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
}

/*
 * An Ok popup that adds nothing to GuiViewPopupOk.
 */
using UnityEngine;

public sealed class GuiViewPopupError : GuiViewPopupOk
{	
}

/*
 * A plain GuiMenu with no behaviour of its own, added under Gui/Menu.
 */
using UnityEngine;

[AddComponentMenu("Gui/Menu/GuiMenuSimple")]
public class GuiMenuSimple : GuiMenu
{
    public GuiMenuSimple() { }
}

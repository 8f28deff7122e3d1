// How a view on the stack treats the views below it.
public enum E_GuiStackModifier
{
	None,
	HideUnderlayingViews,
}

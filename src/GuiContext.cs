using UnityEngine;

// Drawing state of the widget being updated; reset to white before each widget's OnUpdate.
public static class GuiContext
{
	public static Color TintColor = Color.white;
}

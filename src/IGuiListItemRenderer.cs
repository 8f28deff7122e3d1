using System;

public interface IGuiListItemRenderer
{
	// Raised when the item is tapped.
	event Action<IGuiListItemRenderer> Released;
}

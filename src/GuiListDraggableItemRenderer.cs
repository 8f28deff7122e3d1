// A list item that can be dragged out of a GuiScrollingList across its scrolling direction.
public class GuiListDraggableItemRenderer : GuiListItemRenderer
{
	public bool IsDraggable { get; set; } = true;
}

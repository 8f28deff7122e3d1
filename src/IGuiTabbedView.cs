// A view opened from a GuiTabBar is told which bar opened it.
public interface IGuiTabbedView
{
	GuiTabBar Owner { set; }
}

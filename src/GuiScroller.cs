// A scrolling list that can be moved to a scroll position.
public class GuiScroller : GuiScrollingList
{
	public void ScrollToPosition(float position)
	{
		ScrollPosition = position;
	}
}

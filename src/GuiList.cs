// A list that shows all its items at once, without scrolling.
public class GuiList : GuiCoreList
{
}

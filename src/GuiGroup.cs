// A widget that holds other widgets.
public class GuiGroup : GuiBehaviour
{
}

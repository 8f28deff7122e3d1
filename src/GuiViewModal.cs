// A view that, while opaque, keeps every touch from the views below it.
public class GuiViewModal : GuiView
{
	public GuiViewModal()
	{
		InputOpacity = E_InputOpacity.Opaque;
	}
}

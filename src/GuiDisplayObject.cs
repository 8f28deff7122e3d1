// A widget that only shows something: an image or a text.
public class GuiDisplayObject : GuiBehaviour
{
	public GuiCanvas Canvas
	{
		get { return GuiTransform.Canvas; }
	}
}

// The orbit camera's view of the model. Custom is the view the user orbits to, Left to Bottom the
// six axis views (TopAlign is the last of them), Axonometric a view from a corner, Predefined the
// orbit that the settings give; E_CameraAlignExtension steps through them in this order. The value
// is also the text id of the view's name (GuiMenuPhotoStudio shows Predefined's, 2007008).
public enum E_CameraAlign
{
	Custom = 2007000,
	Left,
	Right,
	Front,
	Back,
	Top,
	Bottom,
	Axonometric,
	Predefined,
	TopAlign = Bottom,
}

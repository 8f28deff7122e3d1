// The orbit camera's view of the model. Left to Bottom are the six axis views (TopAlign is the last
// of them), Axonometric a view from a corner, Predefined the orbit that the settings give, Custom
// the view the user orbits to. The value is also the text id of the view's name
// (GuiMenuPhotoStudio shows Predefined's, 2007008).
public enum E_CameraAlign
{
	Left = 2007001,
	Right,
	Front,
	Back,
	Top,
	Bottom,
	Axonometric,
	Predefined,
	Custom,
	TopAlign = Bottom,
}

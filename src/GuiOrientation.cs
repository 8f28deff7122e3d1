/// <summary>
/// A choice of direction: horizontal, vertical, or Any.
/// </summary>
public enum GuiOrientation
{
	Any,
	Horizontal,
	Vertical,
}

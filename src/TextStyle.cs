// Horizontal text runs on one line; vertical text wraps at the width of its rect.
public enum TextStyle
{
	Horizontal,
	Vertical,
}

// None keeps the text inside its rect; Overflow lets it run past it at full size.
public enum TextAutoSize
{
	None,
	Overflow,
}

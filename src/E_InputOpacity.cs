// How an input receiver treats what lies below it: Transparent passes every event on,
// SemiTransparent hides the events it uses, Opaque hides every event it gets.
public enum E_InputOpacity
{
	Transparent,
	SemiTransparent,
	Opaque,
}

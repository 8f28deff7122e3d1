// How a part is drawn: with its own materials, as a ghost, or not at all.
public enum E_ShowStyle
{
	Normal,
	Ghost,
	Hide,
}

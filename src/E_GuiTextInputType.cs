/// <summary>
/// Text input kinds, numbered from zero, with Normal as the default.
/// </summary>
public enum E_GuiTextInputType
{
	Normal,
	AlphaNumeric,
	Numeric,
	Password,
	Email,
	Username,
}

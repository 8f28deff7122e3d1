/// <summary>
/// Key states; Released is 0 and so the default value.
/// </summary>
public enum E_KeyState
{
	Released,
	Pressed,
	Repeating,
}

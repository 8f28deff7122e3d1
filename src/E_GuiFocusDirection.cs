/// <summary>
/// The four focus directions, with Up as the default value 0.
/// </summary>
public enum E_GuiFocusDirection
{
	Up,
	Down,
	Left,
	Right,
}

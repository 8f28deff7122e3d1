// Released is the default, so an empty InputState holds no press.
public enum E_PressState
{
	Released,
	Down,
	Pressed,
	Up,
}

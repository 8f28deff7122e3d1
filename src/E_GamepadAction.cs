// Gamepad actions, indexing InputConfig's 28 bindings.
public enum E_GamepadAction
{
	ActionButton,
	BackButton,
}

/// <summary>
/// Holds one action's binding as a key code plus a joystick axis.
/// </summary>
public class JoyInput {
	public E_KeyCode key;
	public E_Axis joyAxis;
}

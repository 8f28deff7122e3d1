// The built-in bindings of the known input devices, one JoyInput per E_GamepadAction slot.
public class GamepadDefaultMappings
{
	private const int ActionCount = 28;
	private const string Keyboard = "KeyboardPC";

	// Any other gamepad gets the generic ("Default") layout: A confirms, B goes back.
	public bool HasConfig(string gpadName)
	{
		return gpadName == "Default" || gpadName == Keyboard;
	}

	public JoyInput[] GetConfig(string gpadName)
	{
		JoyInput[] config = new JoyInput[ActionCount];
		for (int i = 0; i < config.Length; i++)
		{
			config[i] = new JoyInput { key = E_KeyCode.None, joyAxis = E_Axis.NONE };
		}

		bool keyboard = gpadName == Keyboard;
		config[(int)E_GamepadAction.ActionButton].key = keyboard ? E_KeyCode.Return : E_KeyCode.JoystickButton0;
		config[(int)E_GamepadAction.BackButton].key = keyboard ? E_KeyCode.Escape : E_KeyCode.JoystickButton1;
		return config;
	}
}

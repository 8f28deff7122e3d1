using UnityEngine;

// Keys share KeyCode's values, so GpadInputUnity can cast them; MenuOk and MenuCancel are the
// gamepad's menu actions, mapped through InputConfig.
public enum E_KeyCode
{
	None = (int)KeyCode.None,
	Return = (int)KeyCode.Return,
	Escape = (int)KeyCode.Escape,
	JoystickButton0 = (int)KeyCode.JoystickButton0,
	JoystickButton1,
	JoystickButton2,
	JoystickButton3,
	JoystickButton4,
	JoystickButton5,
	JoystickButton6,
	JoystickButton7,
	JoystickButton8,
	JoystickButton9,
	JoystickButton10,
	JoystickButton11,
	JoystickButton12,
	JoystickButton13,
	JoystickButton14,
	JoystickButton15,
	JoystickButton16,
	JoystickButton17,
	JoystickButton18,
	JoystickButton19,
	MenuOk = 1000,
	MenuCancel,
}

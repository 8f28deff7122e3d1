/*
 * Adapts Unity's built-in input to the gamepad interface: connection state and name come from
 * cached UnityGpad queries, and axes come from Unity's named axes.
 */
using UnityEngine;

public class GpadInputUnity : IGpadInput
{
	public override void Initialize()
	{
	}
	
	public override void Deinitialize()
	{
	}

	public override bool Connected()
	{
		return UnityGpad.IsGamepadConnectedCached();
	}

	public override string GamepadName()
	{
		return UnityGpad.GamepadNameCached();
	}

	public override float GetAxis(E_Axis ax)
	{
		return Input.GetAxis(InputAxis.GetAxis(ax));
	}

	public override bool GetButton(E_KeyCode key)
	{
		// Only JoystickButton0 through JoystickButton19 are read, so any other code, such as an
		// unmapped menu code, reports not pressed.
		if(key >= E_KeyCode.JoystickButton0 && key <= E_KeyCode.JoystickButton19)
		{
			return Input.GetKey((KeyCode)key);
		}
		return false;
	}
}

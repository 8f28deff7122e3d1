/*
 * Polls gamepad backends once per update and turns raw button and axis readings into key and axis
 * events for the input manager. One array holds 22 button states and another holds the axis
 * states. Each Update compares new readings with these stored states and forwards changes through
 * Process_Internal. Flush releases held buttons and flushes axes. Initialize must run first,
 * because it sets the owner and allocates both arrays.
 */
using UnityEngine;

public abstract class IGpadInput
{
	public abstract void Initialize();
	public abstract void Deinitialize();
	public abstract float GetAxis(E_Axis ax);
	public abstract bool GetButton(E_KeyCode key);
	public abstract bool Connected();
	public abstract string GamepadName();
}

public class InputDriverGamepad : IInputDriver
{
	private InputManager m_Owner				= null;
	private KeyEvent[] m_Buttons				= null;
	private AxisEvent[] m_Axis					= null;

	private FastList<IGpadInput> m_GpadInputs	= new FastList<IGpadInput>();

	#region IInputDriver

	void IInputDriver.Initialize(InputManager manager)
	{
		m_Owner = manager;
		// Slots 0 and 1 hold MenuOk and MenuCancel, and slots 2 to 21 hold JoystickButton0 to
		// JoystickButton19.
		m_Buttons = new KeyEvent[22];
		m_Buttons[0].Code = E_KeyCode.MenuOk;
		m_Buttons[1].Code = E_KeyCode.MenuCancel;
		for (int i = 0; i < 20; i++) m_Buttons[i + 2].Code = E_KeyCode.JoystickButton0 + i;
		// The array is sized by the numeric value of MouseWheelUp; slot i holds axis (E_Axis)i, so
		// only axes below that value are tracked.
		m_Axis = new AxisEvent[(int)E_Axis.MouseWheelUp];
		for (int i = 0; i < m_Axis.Length; i++) m_Axis[i] = new AxisEvent((E_Axis)i);
		m_GpadInputs.Add(new GpadInputUnity());
		foreach (IGpadInput ii in m_GpadInputs) ii.Initialize();
	}

	void IInputDriver.Deinitialize(InputManager manager)
	{
		// Flushing before the arrays and owner are cleared lets held buttons send release events.
		this.FlushImpl();

		m_Buttons			= null;
		m_Axis				= null;
		m_Owner				= null;

		foreach(IGpadInput ii in m_GpadInputs)
		{
			ii.Deinitialize();
		}

		m_GpadInputs.Clear();
	}

	void IInputDriver.Update()
	{
		this.GetButtons();
		this.GetAxis();
	}

	void IInputDriver.Flush()
	{
		this.FlushImpl();
	}

	#endregion

	#region InputDriverGamepad

	/// <summary>
	/// True as soon as any registered backend reports a connection.
	/// </summary>
	public bool IsConnected()
	{
		for(int i = 0; i < m_GpadInputs.Count; i++)
		{
			IGpadInput ii = m_GpadInputs[i];
			if(ii.Connected())
			{
				return true;
			}
		}
		return false;
	}

	public string GetGamepadName()
	{
		for(int i = 0; i < m_GpadInputs.Count; i++)
		{
			IGpadInput ii = m_GpadInputs[i];
			if(ii.Connected())
			{
				// Returns the name from the first connected backend; the method returns null when
				// none is connected.
				return ii.GamepadName();
			}
		}
		return null;
	}

	#endregion

	#region Support functions

	private void GetButtons()
	{
		float clock = Time.time;

		for(int i = 0; i < m_GpadInputs.Count; i++)
		{
			IGpadInput ii = m_GpadInputs[i];

			if(!ii.Connected()) continue;

			for(int j = 0; j < m_Buttons.Length; j++)
			{
				KeyEvent oldKey = m_Buttons[j];
				bool isPressed = false;
				bool changed = false;

				E_KeyCode keyT = oldKey.Code;
				if(oldKey.Code == E_KeyCode.MenuOk || oldKey.Code == E_KeyCode.MenuCancel)
				{
					// The menu codes are resolved to the gamepad's mapped action or back button.
					// An unmapped Ok falls back to button 0, while an unmapped Cancel keeps its
					// own code.
					JoyInput action = InputManager.Gamepad.GetActionButton(oldKey.Code == E_KeyCode.MenuOk ? E_GamepadAction.ActionButton : E_GamepadAction.BackButton);
					if(action != null && action.key != E_KeyCode.None)
					{
						keyT = action.key;
					}
					else if(oldKey.Code == E_KeyCode.MenuOk) // Mapping 'ok' keycode to joystick button0
					{
						keyT = E_KeyCode.JoystickButton0;
					}
				}

				isPressed |= ii.GetButton(keyT);

				// A press moves Released to Pressed and records StartTime. The next update moves
				// Pressed to Repeating while the button is held. Repeating sends an event on every
				// update while the button stays held, and any release records EndTime.
				switch(oldKey.State)
				{
				case E_KeyState.Released:
					if(isPressed)
					{
						oldKey.State = E_KeyState.Pressed;
						oldKey.StartTime = clock;
						oldKey.EndTime = 0.0f;
						changed = true;
					}
					break;
				case E_KeyState.Pressed:
					if(!isPressed)
					{
						oldKey.State = E_KeyState.Released;
						oldKey.EndTime = clock;
						changed = true;
					}
					else
					{ 
						oldKey.State = E_KeyState.Repeating; 
						changed = true;
					}
					break;
				case E_KeyState.Repeating:
					if(isPressed)
					{
						changed = true;
					}
					else
					{
						oldKey.State = E_KeyState.Released;
						oldKey.EndTime = clock;
						changed = true;
					}
					break;
				}

				if(changed)
				{
					m_Buttons[j] = oldKey;
					m_Owner.Process_Internal(oldKey);
				}
			}
		}
	}

	private void GetAxis()
	{
		for(int i = 0; i < m_GpadInputs.Count; i++)
		{
			IGpadInput ii = m_GpadInputs[i];

			if(!ii.Connected()) continue;

			for(int j = 0; j < m_Axis.Length; j++)
			{
				// Starting from 0 means negative readings are clamped to 0, so only positive
				// deflection counts.
				float newValue = 0.0f;
				
				AxisEvent oldAxis = m_Axis[j]; 
				float axisValue = ii.GetAxis(oldAxis.Axis);
				if(axisValue > newValue)
				{
					newValue = axisValue;
				}

				bool changed = InputAxis.UpdateAxis(ref oldAxis, newValue);
				if(changed)
				{
					// Hysteresis: the axis counts as pressed above 0.65 tilt and released below
					// 0.25. For example, 0.7 sets Down, 0.4 clears both edges but stays pressed,
					// and 0.2 sets Up.
					if(!oldAxis.IsPressed && oldAxis.Tilt > 0.65f)
					{
						oldAxis.IsPressed = true;
						oldAxis.Down = true;
						oldAxis.Up = false;
					}
					else if(oldAxis.IsPressed && oldAxis.Tilt < 0.25f)
					{
						oldAxis.IsPressed = false;
						oldAxis.Up = true;
						oldAxis.Down = false;
					}
					else
					{
						oldAxis.Up = false;
						oldAxis.Down = false;
					}
					m_Axis[j] = oldAxis;
					m_Owner.Process_Internal(oldAxis);
				}
			}
		}
	}

	private void FlushImpl()
	{
		float clock = Time.time;
		for(int i = 0; i < m_Buttons.Length; i++)
		{
			KeyEvent oldKey = m_Buttons[i]; 

			// Only buttons that are not already released get a release event.
			if(oldKey.State == E_KeyState.Released)
			{
				continue;
			}
			oldKey.State = E_KeyState.Released;
			oldKey.EndTime = clock;
			m_Buttons[i] = oldKey;

			m_Owner.Process_Internal(oldKey);
		}

		for(int i = 0; i < m_Axis.Length; i++)
		{
			AxisEvent oldAxis = m_Axis[i];
			// Each axis is reset through InputAxis.FlushAxis, which receives the owner.
			InputAxis.FlushAxis(ref oldAxis, m_Owner);
			m_Axis[i] = oldAxis;
		}
	}

	#endregion
}

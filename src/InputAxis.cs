/*
 * Maps E_Axis values to axis names and display labels from a fixed table, and moves an AxisEvent
 * through a phase cycle from frame to frame. UpdateAxis turns a raw axis reading into Began,
 * Moved, Stationary or Ended transitions with tilt and time deltas, and reports whether it changed
 * the event. FlushAxis forces a live event to Ended, hands it once to
 * InputManager.Process_Internal, and then clears the one-frame Up and Down flags.
 */
using UnityEngine;

public class InputAxis {
	/// <summary>
	/// Entries are looked up by the E_Axis integer value, so their order has to follow that enum:
	/// four directions, then a plus and minus pair for each of axes 3 to 20, then two wheel
	/// entries, 42 in all.
	/// </summary>
	private static JAxis[] JoyAxis = {
		new JAxis("JoystickUp", "Up"),
		new JAxis("JoystickDown", "Down"),
		new JAxis("JoystickLeft", "Left"),
		new JAxis("JoystickRight", "Right"),
		new JAxis("Joystick_3a", "Axis 3 +"),
		new JAxis("Joystick_3b", "Axis 3 -"),
		new JAxis("Joystick_4a", "Axis 4 +"),
		new JAxis("Joystick_4b", "Axis 4 -"),
		new JAxis("Joystick_5a", "Axis 5 +"),
		new JAxis("Joystick_5b", "Axis 5 -"),
		new JAxis("Joystick_6a", "Axis 6 +"),
		new JAxis("Joystick_6b", "Axis 6 -"),
		new JAxis("Joystick_7a", "Axis 7 +"),
		new JAxis("Joystick_7b", "Axis 7 -"),
		new JAxis("Joystick_8a", "Axis 8 +"),
		new JAxis("Joystick_8b", "Axis 8 -"),
		new JAxis("Joystick_9a", "Axis 9 +"),
		new JAxis("Joystick_9b", "Axis 9 -"),
		new JAxis("Joystick_10a", "Axis 10 +"),
		new JAxis("Joystick_10b", "Axis 10 -"),
		new JAxis("Joystick_11a", "Axis 11 +"),
		new JAxis("Joystick_11b", "Axis 11 -"),
		new JAxis("Joystick_12a", "Axis 12 +"),
		new JAxis("Joystick_12b", "Axis 12 -"),
		new JAxis("Joystick_13a", "Axis 13 +"),
		new JAxis("Joystick_13b", "Axis 13 -"),
		new JAxis("Joystick_14a", "Axis 14 +"),
		new JAxis("Joystick_14b", "Axis 14 -"),
		new JAxis("Joystick_15a", "Axis 15 +"),
		new JAxis("Joystick_15b", "Axis 15 -"),
		new JAxis("Joystick_16a", "Axis 16 +"),
		new JAxis("Joystick_16b", "Axis 16 -"),
		new JAxis("Joystick_17a", "Axis 17 +"),
		new JAxis("Joystick_17b", "Axis 17 -"),
		new JAxis("Joystick_18a", "Axis 18 +"),
		new JAxis("Joystick_18b", "Axis 18 -"),
		new JAxis("Joystick_19a", "Axis 19 +"),
		new JAxis("Joystick_19b", "Axis 19 -"),
		new JAxis("Joystick_20a", "Axis 20 +"),
		new JAxis("Joystick_20b", "Axis 20 -"),
		new JAxis("MouseScrollWheel", "Wheel Up"),
		new JAxis("MouseWheelDown", "Wheel Down"),
	};
		
	public static string GetAxis(E_Axis axis)
	{
		// Values outside 0 to 41 give an empty string instead of an out-of-range index.
		return ((int) axis) > -1 && ((int) axis) < 42 ? JoyAxis[(int) axis].axis : string.Empty;
	}
	
	public static string GetAxisLabel(E_Axis axis)
	{
		return ((int) axis) > -1 && ((int) axis) < 42 ? JoyAxis[(int) axis].name : string.Empty;
	}
	
	/// <summary>
	/// Trace: from Ended, reading 0.5 gives Began with Tilt 0.5 and DeltaTilt 0.5; then 0.8 gives
	/// Moved with DeltaTilt 0.3; another 0.8 gives Stationary; then 0 gives Ended with DeltaTilt
	/// -0.8.
	/// </summary>
	public static bool UpdateAxis(ref AxisEvent evt, float axisVal)
	{
		bool modified = false;
		
		float now = Time.time;
		switch (evt.Phase) {
		case TouchPhase.Began:
		case TouchPhase.Stationary:
		case TouchPhase.Moved:
			// Any nonzero reading, positive or negative, keeps the axis active, and only an exact
			// zero ends it.
			if (Mathf.Abs(axisVal) > 0) {
				if (evt.Tilt != axisVal) {
					evt.Phase = TouchPhase.Moved;
					evt.DeltaTilt = axisVal - evt.Tilt;
					evt.Tilt = axisVal;
					evt.DeltaTime = Time.deltaTime;
				} else {
					evt.Phase = TouchPhase.Stationary;
					evt.DeltaTilt = 0;
					evt.DeltaTime = Time.deltaTime;
				}
				modified = true;
			} else {
				evt.Phase = TouchPhase.Ended;
				// The release is reported as a delta that cancels the whole last tilt, and Tilt
				// drops to 0.
				evt.DeltaTilt = -evt.Tilt;
				evt.Tilt = 0;
				evt.DeltaTime = Time.deltaTime;
				evt.EndTime = now;
				modified = true;
			}
			break;
		case TouchPhase.Ended:
			// An Ended event fed zero is left untouched and the method returns false; a nonzero
			// reading restarts it with DeltaTime 0.
			if (Mathf.Abs(axisVal) > 0) {
				evt.Phase = TouchPhase.Began;
				evt.StartTime = now;
				evt.DeltaTilt = axisVal;
				evt.Tilt = axisVal;
				evt.DeltaTime = 0;
				modified = true;
			}
			break;
		}
		
		return modified;
	}
	
	public static void FlushAxis(ref AxisEvent ax, InputManager owner) {
		float now = Time.time;
		// Returning early for an Ended event means repeated flushes dispatch at most one end
		// event.
		if (ax.Phase == TouchPhase.Ended) return;
		ax.Phase = TouchPhase.Ended;
		ax.EndTime = now;
		
		// Only an axis that was pressed gets an Up edge for this dispatch.
		if (ax.IsPressed) {
			ax.IsPressed = false;
			ax.Up = true;
		}
		
		owner.Process_Internal(ax);
		
		// The edge flags are cleared after dispatch so they are seen by this one processed event
		// only.
		ax.Up = false;
		ax.Down = false;
	}
	
	private class JAxis {
		public string axis;
		public string name;
		
		public JAxis(string _axis, string _name)
		{
			axis = _axis;
			name = _name;
		}
	}
}

/// <summary>
/// Key input event holding code, state, start and end times and modifier flags; ToString shows only
/// code and state.
/// </summary>
public struct KeyEvent : IInputEvent {
	public E_KeyCode Code;
	public E_KeyState State;
	public float StartTime, EndTime;
	public bool Shift, Control, Alt;

	#region IInputEvent implementation

	public E_EventKind Kind { get { return E_EventKind.Key; } }

	public override string ToString () {
		return string.Format ("KeyEvent(Code={0}, State={1})", Code, State);
	}

	#endregion
}

/// <summary>
/// Input event carrying one typed character; Kind always reports E_EventKind.Char.
/// </summary>
public struct CharEvent : IInputEvent {
	public char Char;

	#region IInputEvent implementation

	public E_EventKind Kind { get { return E_EventKind.Char; } }

	public override string ToString () {
		return string.Format ("CharEvent(Char={0})", Char);
	}

	#endregion
}

/// <summary>
/// Kinds of input event; every event reports its own through Kind.
/// </summary>
public enum E_EventKind
{
	Touch,
	Mouse,
	Key,
	Char,
	Axis,
}

public interface IInputEvent
{
	E_EventKind Kind { get; }
}

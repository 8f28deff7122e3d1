using UnityEngine;

public enum E_TouchType
{
	Finger,
	MouseButton,
}

// One finger or mouse button: Id is the finger id (or the mouse button), positions are in screen pixels.
public struct TouchEvent : IInputEvent
{
	public int Id;
	public E_TouchType Type;
	public TouchPhase Phase;
	public Vector2 Position;
	public Vector2 StartPosition;
	public Vector2 DeltaPosition;
	public float StartTime, EndTime;
	public int TapCount;

	public E_EventKind Kind { get { return E_EventKind.Touch; } }

	public override string ToString()
	{
		return string.Format("TouchEvent(Id={0}, Phase={1}, Position={2})", Id, Phase, Position);
	}
}

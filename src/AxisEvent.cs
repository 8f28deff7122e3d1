using UnityEngine;

// One axis direction; Tilt is its reading (0..1), IsPressed its held state, Down and Up are set on the
// event of the change only.
public struct AxisEvent : IInputEvent
{
	public E_Axis Axis;
	public TouchPhase Phase;
	public float Tilt, DeltaTilt, DeltaTime;
	public float StartTime, EndTime;
	public bool IsPressed, Down, Up;

	public AxisEvent(E_Axis axis)
	{
		this = default(AxisEvent);
		Axis = axis;
		// At rest: InputAxis.UpdateAxis starts a press only from Ended.
		Phase = TouchPhase.Ended;
	}

	public E_EventKind Kind { get { return E_EventKind.Axis; } }

	public override string ToString()
	{
		return string.Format("AxisEvent(Axis={0}, Phase={1}, Tilt={2})", Axis, Phase, Tilt);
	}
}

using UnityEngine;

// The input event that the frontend is handing to the GUI right now: a touch (Point in canvas
// coordinates) or a key. Handlers mark it Used; Bubbles says whether the views below still get it.
public sealed class GuiEvent
{
	public enum Type
	{
		None,
		TouchBegin,
		TouchMoved,
		TouchStationary,
		TouchEnd,
		TouchCanceled,
		KeyDown,
		KeyUp,
	}

	private static GuiEvent s_Current = new GuiEvent(Type.None, null, Vector2.zero);

	public static GuiEvent Current
	{
		get { return s_Current; }
	}

	public Type EventType { get; private set; }
	public IInputEvent InputEvent { get; private set; }
	public Vector2 Point { get; private set; }
	public bool Used { get; set; }
	public bool Bubbles { get; set; }
	// The control that the touch hit first; null for keys and for touches on no control.
	public GuiControl OriginalTarget { get; internal set; }

	internal GuiControl TakenOverBy { get; private set; }

	internal GuiEvent(Type type, IInputEvent inputEvent, Vector2 point)
	{
		EventType = type;
		InputEvent = inputEvent;
		Point = point;
		Bubbles = true;
	}

	// The control gets this touch's later events alone, whatever it was hit through.
	public void TakeOver(GuiControl control)
	{
		TakenOverBy = control;
	}

	internal static void SetCurrent(GuiEvent evt)
	{
		s_Current = evt;
	}
}

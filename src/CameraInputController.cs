/*
 * Turns touch and mouse-wheel events into camera rotation, zoom, pan and move requests on the
 * player's blackboard. OnProcess sends touch events to ProcessTouch and axis events to
 * ProcessAxis, which build up the m_ delta fields. Update then damps those fields when touch 0 is
 * not down, scales them by the cached sensitivity and inversion, and writes them to
 * BlackBoard.Desire. The touch slots, the dead zone and the touch-0 lock carry state from one
 * event to the next. Initialize must run before events arrive so that every slot starts as
 * Canceled.
 */
using System;
using UnityEngine;


public class CameraInputController : InputController
{
	/// <summary>
	/// Update raises this on each call while touch 0 is down, and again whenever the blackboard's
	/// camera align value differs from the last one seen.
	/// </summary>
	public delegate void InputControllerWasSomeInputDelegate();
	// Dispatched when this input controller was some input
	public InputControllerWasSomeInputDelegate InputControllerWasSomeInput;

	/// <summary>
	/// ProcessTouch sets this on each touch event: it is true only when that event is for touch 0,
	/// touch 0 is down and touch 1 is not.
	/// </summary>
	public bool MoveActive
	{
		get;
		private set;
	}
	/// <summary>
	/// ProcessTouch sets this on each touch event: it is true while both touch 0 and touch 1 are
	/// down.
	/// </summary>
	public bool PanActive
	{
		get;
		private set;
	}

	/// <summary>
	/// Holds the last event for each touch id, indexed by Id. Events with ids of 10 or more are
	/// dropped.
	/// </summary>
	private TouchEvent[] m_Touches = new TouchEvent[10];
	/// <summary>
	/// Only the start of each touch event clears this. Update only sets it and returns it, so once
	/// set it stays true across Update calls until the next touch event arrives.
	/// </summary>
	private bool m_Changed;

	// Accumulated input
	private float m_VerticalDelta;
	private float m_HorizontalDelta;
	private float m_ZoomDelta;
	private Vector2 m_PanDelta;
	private Vector2 m_MoveDelta;
	private bool m_ResetZoom;
	private bool m_ResetPan;
	/// <summary>
	/// Counts consecutive zero-delta touch-0 events. The check at the movement step compares its
	/// value before the increment, so a zero delta is applied only on the third such event in a
	/// row, and the count then restarts at 0.
	/// </summary>
	private float m_ZeroDeltaBugCounter;

	private static float m_DeadZoneSize = 0.1f;
	/// <summary>
	/// Distance touch 0 must travel before any move, zoom or pan is taken. It starts at 0.1 ×
	/// GameGui.dpi, for example 32 when dpi is 320. UpdateTouches refills it only when no finger is
	/// down.
	/// </summary>
	private float m_DeadZone = m_DeadZoneSize * GameGui.dpi;
	/// <summary>
	/// Set once two fingers are down and cleared only when both are up. Lifting one finger of a
	/// pinch therefore does not resume one-finger movement.
	/// </summary>
	private bool m_LockTouch0;
	/// <summary>
	/// Distance between touch 0 and touch 1 at the last zoom sample. The value 0 means there is no
	/// earlier sample.
	/// </summary>
	private float m_PrevDist;

	private TouchEvent touch0 { get { return m_Touches[0]; } }
	private TouchEvent touch1 { get { return m_Touches[1]; } }

	/// <summary>
	/// True for Began, Moved and Stationary, and false for Ended and Canceled.
	/// </summary>
	private bool touch0_valid
	{
		get
		{
			return m_Touches[0].Phase != TouchPhase.Ended
				&& m_Touches[0].Phase != TouchPhase.Canceled;
		}
	}
	private bool touch1_valid
	{
		get
		{
			return m_Touches[1].Phase != TouchPhase.Ended
				&& m_Touches[1].Phase != TouchPhase.Canceled;
		}
	}
	/// <summary>
	/// UpdateOptions copies these into the m_…Local fields that Update reads. Option changes
	/// therefore take effect only through OnActivate or OnOptionsChanged.
	/// </summary>
	private float sensitivityX { get { return Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio; } }
	private float sensitivityY { get { return Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio; } }
	/// <summary>
	/// Gives -1 when the axis is inverted and 1 otherwise, used as a multiplier in Update.
	/// </summary>
	private int invertAxisX { get { return Options.Instance.CameraSettings.InvertAxisX ? -1 : 1; } }
	private int invertAxisY { get { return Options.Instance.CameraSettings.InvertAxisY ? -1 : 1; } }

	private float m_SensitivityXLocal;
	private float m_SensitivityYLocal;
	private float m_InvertAxisXLocal;
	private float m_InvertAxisYLocal;

	/// <summary>
	/// Starts as Custom, so the first Update that sees any other align value raises
	/// InputControllerWasSomeInput.
	/// </summary>
	private E_CameraAlign m_CameraAlign = E_CameraAlign.Custom;

	public CameraInputController()
	{
		Priority = 30;
		Opacity = E_InputOpacity.SemiTransparent;
	}

	public void Initialize()
	{
		InputManager.Register(this);
		CaptureInput = true;
		// Seeds each slot with its own id and the Canceled phase, so no touch counts as down
		// before real events arrive.
		for (int i = 0; i < m_Touches.Length; i++) {
			m_Touches[i].Id = i;
			m_Touches[i].Phase = TouchPhase.Canceled;
		}
	}

	public void Deinitialize()
	{
		InputManager.Unregister(this);
	}

	/// <summary>
	/// Subscribes to option changes and takes a fresh snapshot of the settings each time the
	/// controller activates.
	/// </summary>
	protected override void OnActivate()
	{
		Options.Instance.OptionsChanged += OnOptionsChanged;

		UpdateOptions();
	}

	protected override void OnDeactivate()
	{
		Options.Instance.OptionsChanged -= OnOptionsChanged;
	}

	/// <summary>
	/// Mouse, key and char events are never handled here, and an unknown kind throws.
	/// </summary>
	protected override bool OnProcess(ref IInputEvent evt)
	{
		switch (evt.Kind)
		{
		case E_EventKind.Touch: return ProcessTouch(ref evt);
		case E_EventKind.Mouse: return false;
		case E_EventKind.Key: return false;
		case E_EventKind.Char: return false;
		case E_EventKind.Axis: return ProcessAxis(ref evt);
		default: throw new IndexOutOfRangeException();
		}
	}

	private void UpdateOptions()
	{
		m_SensitivityXLocal = sensitivityX;
		m_SensitivityYLocal = sensitivityY;
		m_InvertAxisXLocal = invertAxisX;
		m_InvertAxisYLocal = invertAxisY;
	}

	private void OnOptionsChanged(Options options)
	{
		UpdateOptions();
	}

	private bool ProcessAxis(ref IInputEvent evt)
	{
		AxisEvent axis = (AxisEvent)evt;

		if (axis.IsPressed)
		{
			// The zoom is assigned rather than added, so only the last wheel event before Update
			// counts. For example, DeltaTilt 0.5 on wheel-down gives -1.5.
			if (axis.Axis == E_Axis.MouseWheelUp && axis.DeltaTilt > 0f)
			{
				m_ZoomDelta = axis.DeltaTilt * 3f;
				m_Changed = true;

				return true;
			}

			if (axis.Axis == E_Axis.MouseWheelDown && axis.DeltaTilt > 0f)
			{
				m_ZoomDelta = -axis.DeltaTilt * 3f;
				m_Changed = true;

				return true;
			}
		}

		return false;
	}

	private bool ProcessTouch(ref IInputEvent evt)
	{
		TouchEvent touch = (TouchEvent)evt;

		// Ids past the slot array are not stored and are reported as not handled.
		if (touch.Id >= m_Touches.Length)
			return false;

		// Save event
		m_Touches[touch.Id] = touch;

		// These are worked out again for each event below, so a reset or change flag from an
		// earlier event does not carry over.
		m_Changed = false;
		m_ResetZoom = false;
		m_ResetPan = false;

		MoveActive = touch.Id == 0 && touch0_valid && !touch1_valid;
		PanActive = touch0_valid && touch1_valid;

		// Runs before the deltas are read, so the lock and the dead zone match the current finger
		// count.
		UpdateTouches();

		if (touch0_valid)
		{
			if (DebugGraph.Enabled)
				DebugGraph.AddData(0, touch0.DeltaPosition.magnitude, "Touch0.Delta", Color.cyan);

			// Each touch-0 movement uses up the dead zone. With 32 available and moves of 20 then
			// 15, it goes to 12, then to -3, and processing starts on the second move.
			m_DeadZone -= touch0.DeltaPosition.magnitude;
			if (0.0f > m_DeadZone)
			{
				float zoom;
				Vector2 pan;
				// With one finger down this returns zero zoom and pan and clears m_PrevDist.
				GetZoomAndPan(out zoom, out pan);

				m_ZoomDelta = zoom;
				m_PanDelta = pan;
				// The move delta is cleared on each event past the dead zone and refilled only
				// while touch 0 is not locked.
				m_MoveDelta = Vector2.zero;

				if (!m_LockTouch0)
				{
					float sqrDeltaPosition = touch0.DeltaPosition.sqrMagnitude;
					if (0f < sqrDeltaPosition || 1f < m_ZeroDeltaBugCounter++)
					{
						m_VerticalDelta = touch0.DeltaPosition.x;
						m_HorizontalDelta = touch0.DeltaPosition.y;
						m_MoveDelta = new Vector2(m_VerticalDelta, m_HorizontalDelta);
						m_ZeroDeltaBugCounter = 0f;
					}
				}
			}

			// A double tap with one finger requests a reset of both zoom and pan.
			m_ResetZoom = touch0.TapCount == 2 && !touch1_valid;
			m_ResetPan = m_ResetZoom;
		}

		// Mouse middle reset
		if (touch.Id == 2 && touch.Phase == TouchPhase.Began && touch.Type == E_TouchType.MouseButton)
		{
			m_ResetZoom = true;
			m_ResetPan = true;
		}

		BlackBoard b = Player.Instance.BlackBoard;

		// The event counts as a change when a rotation delta is non-zero, the zoom or pan differs
		// from what the blackboard last received, a move is pending, or a reset is requested.
		if (m_VerticalDelta != 0f || m_HorizontalDelta != 0f
			|| m_ZoomDelta != b.Desire.ZoomDelta
			|| m_ResetZoom
			|| m_PanDelta != b.Desire.PanDelta
			|| m_MoveDelta != Vector2.zero
			|| m_ResetPan)
		{
			m_Changed = true;
		}

		// Every touch event with an id under 10 is consumed.
		return true;
	}

	public bool Update()
	{
		BlackBoard b = Player.Instance.BlackBoard;

		// Reset
		if (b.Desire.OrbitCamera.ResetInputController)
		{
			b.Desire.OrbitCamera.ResetInputController = false;
			m_VerticalDelta = 0f;
			m_HorizontalDelta = 0f;
			m_PanDelta = Vector2.zero;
			m_MoveDelta = Vector2.zero;
			m_ZoomDelta = 0f;
		}

		if (touch0_valid)
		{
			if (InputControllerWasSomeInput != null)
				InputControllerWasSomeInput();

			m_Changed = true;
		}

		if (m_CameraAlign != b.Desire.OrbitCamera.ECameraAllign)
		{
			if (InputControllerWasSomeInput != null)
				InputControllerWasSomeInput();

			m_CameraAlign = b.Desire.OrbitCamera.ECameraAllign;
		}

		// Dampening 
		if (!touch0_valid)
		{
			// The threshold adds the own delta to the blackboard value written last time. Once
			// both sums fall to 0.5 or below, the rotation deltas snap to zero and are no longer
			// damped.
			if (0.5f < Mathf.Abs(m_VerticalDelta + b.Desire.VerticalDelta) || 0.5f < Mathf.Abs(m_HorizontalDelta + b.Desire.HorizontalDelta))
			{
				m_VerticalDelta = TelrotroUtils.LerpToZero(m_VerticalDelta, Time.deltaTime * Options.Instance.CameraSettings.SlowDownX, 0.001f);
				m_HorizontalDelta = TelrotroUtils.LerpToZero(m_HorizontalDelta, Time.deltaTime * Options.Instance.CameraSettings.SlowDownY, 0.001f);

				m_Changed = true;
			}
			else
			{
				m_VerticalDelta = 0f;
				m_HorizontalDelta = 0f;
			}
		}

		if (!touch0_valid)
		{
			if (0.00001f < (b.Desire.PanDelta + m_PanDelta).sqrMagnitude)
			{
				// Pan decays at a fixed rate of 60 × deltaTime, without using the options.
				m_PanDelta.x = TelrotroUtils.LerpToZero(m_PanDelta.x, Time.deltaTime * 60f, 0.001f);
				m_PanDelta.y = TelrotroUtils.LerpToZero(m_PanDelta.y, Time.deltaTime * 60f, 0.001f);

				m_Changed = true;
			}
			else
			{
				m_PanDelta = Vector2.zero;
			}
		}

		// Zoom is damped whether or not a finger is down.
		if (0.0001f < Mathf.Abs(b.Desire.ZoomDelta + m_ZoomDelta))
		{
			m_ZoomDelta = TelrotroUtils.LerpToZero(m_ZoomDelta, Time.deltaTime * Options.Instance.CameraSettings.SlowDownX, 0.001f);
			m_Changed = true;
		}
		else
		{
			m_ZoomDelta = 0f;
		}

		// The X sensitivity and inversion scale the vertical delta, which comes from the touch x
		// movement. For example, 10 × 0.2 × -1 gives -2.
		float verDelta = m_VerticalDelta * m_SensitivityXLocal;
		float horDelta = m_HorizontalDelta * m_SensitivityYLocal;
		verDelta *= m_InvertAxisXLocal;
		horDelta *= m_InvertAxisYLocal;
		Vector2 moveDelta = m_MoveDelta;
		moveDelta.x *= m_SensitivityXLocal;
		moveDelta.x *= m_InvertAxisXLocal;
		moveDelta.y *= m_SensitivityYLocal;
		moveDelta.y *= m_InvertAxisYLocal;
		Vector2 panDelta = m_PanDelta;
		panDelta.x *= m_SensitivityXLocal;
		panDelta.y *= m_SensitivityYLocal;

		// horDelta goes into euler x and verDelta into euler y. A combined magnitude under 0.01
		// leaves the camera rotation untouched.
		Vector3 append = new Vector3(horDelta, verDelta);
		if (append.sqrMagnitude > 0.0001f)
		{
			Vector3 angles = b.Desire.CameraRotation.eulerAngles + append;
			ClampAngles(ref angles);
			b.Desire.CameraRotation.eulerAngles = angles;
		}
		else
		{
			append = Vector3.zero;
		}

		b.Desire.ZoomDelta = m_ZoomDelta;
		b.Desire.MoveDelta = moveDelta;
		b.Desire.PanDelta = panDelta;
		b.Desire.VerticalDelta = horDelta;
		b.Desire.HorizontalDelta = verDelta;
 		// The reset flags are ORed, so a request already set on the blackboard is kept; this class
 		// never clears them there.
 		b.Desire.ResetZoom = m_ResetZoom || b.Desire.ResetZoom;
		b.Desire.ResetPan = m_ResetPan || b.Desire.ResetPan;

		// Zoom is cleared after it is written, so each wheel or pinch value reaches the blackboard
		// in one Update only.
		if (m_ZoomDelta != 0f)
		{
			m_ZoomDelta = 0f;
		}

		return m_Changed;
	}

	/// <summary>
	/// Counts how many of the first two slots are down. With none, it unlocks touch 0, restarts the
	/// zero-delta count and refills the dead zone. With one, it changes nothing, so an earlier lock
	/// stays. With two, it locks touch 0 and drops the rotation deltas.
	/// </summary>
	private void UpdateTouches()
	{
		int count = 0;
		if (touch0_valid)
			count++;
		if (touch1_valid)
			count++;

		switch (count)
		{
		case 0:
			{
				m_LockTouch0 = false;
				m_ZeroDeltaBugCounter = 0f;
				m_DeadZone = m_DeadZoneSize * GameGui.dpi;
			}
			break;
		case 1:
			break;
		case 2:
		default:
			{
				m_LockTouch0 = true;
				m_VerticalDelta = m_HorizontalDelta = 0.0f;
			}
			break;
		}
	}

	/// <summary>
	/// When both fingers moved more than 0.01 and their deltas are under 45° apart, this pans by
	/// -0.01 × the average delta: both (10,0) give (-0.1,0), and m_PrevDist is left as it was.
	/// Otherwise zoom is 0.3 × the distance between the two deltas: (5,0) and (-5,0) give 3, or -3
	/// if the fingers moved apart since the last sample.
	/// </summary>
	private void GetZoomAndPan(out float zoom, out Vector2 pan)
	{
		if (!touch0_valid || !touch1_valid)
		{
			m_PrevDist = 0f;
			zoom = 0f;
			pan = Vector2.zero;
			return;
		}

		Vector2 p0 = touch0.DeltaPosition;
		Vector2 p1 = touch1.DeltaPosition;
		float deltaMagnitudeDiff = Vector2.Distance(p0, p1);
		float dist = Vector2.Distance(touch0.Position, touch1.Position);

		// pan
		bool parallel = (p0.sqrMagnitude > 0.0001f && p1.sqrMagnitude > 0.0001f)
			&& Vector2.Angle(p0, p1) < 45f;

		if (parallel)
		{
			pan = -0.01f * ((p0 + p1) * 0.5f);
			zoom = 0f;
			return;
		}

		// zoom
		if (m_PrevDist != 0f && dist > m_PrevDist)
		{
			deltaMagnitudeDiff *= -1f;
		}

		m_PrevDist = dist;

		pan = Vector2.zero;
		zoom = deltaMagnitudeDiff * 0.3f;
	}

	/// <summary>
	/// Wraps x and y by one step of 360 only. It holds x out of (90,270) by snapping to 90 or 270,
	/// and it always zeroes roll.
	/// </summary>
	private void ClampAngles(ref Vector3 angles)
	{
		if (angles.x <= -360)
			angles.x += 360;
		else if (angles.x >= 360)
			angles.x -= 360;

		if (angles.x > 90 && angles.x < 180)
			angles.x = 90;
		else if (angles.x < 270 && angles.x >= 180)
			angles.x = 270;

		if (angles.y <= -360)
			angles.y += 360;
		else if (angles.y >= 360)
			angles.y -= 360;

		angles.z = 0;
	}
}

/*
 * Input sources that the camera, drag and GUI controllers poll once per frame. Each source is
 * refreshed by its Update and exposes the result as properties with a Changed flag, so Update must
 * run before they are read. The touch camera source does most of the work. It sorts touches and
 * tells one-finger rotation from two-finger pinch zoom or pan. It also keeps a fling after release
 * and compares its output with the board's Desire to decide whether anything changed.
 */
using UnityEngine;

/// <summary>
/// Snapshot of up to two presses, mouse buttons or touches, each with a press state and a screen
/// position.
/// </summary>
public struct InputState
{
	public E_PressState Press0_State;
	public E_PressState Press1_State;
	public Vector2 Press0_Position;
	public Vector2 Press1_Position;

	public override bool Equals(object o)
	{
		return (this == (InputState)o);
	}

	// Appropriate 'GetHashCode', also necessary
	public override int GetHashCode()
	{
		// XORs both state values with the squared position lengths truncated to int.
		return (int)Press0_State ^ (int)Press1_State ^ (int)Press0_Position.sqrMagnitude ^ (int)Press1_Position.sqrMagnitude;
	}

	/// <summary>
	/// Press states must match exactly, but positions are compared only by squared distance from
	/// the origin within Mathf.Approximately tolerance, so two points at the same distance count as
	/// equal.
	/// </summary>
	public static bool operator ==(InputState lhs, InputState rhs)
	{
		return lhs.Press0_State == rhs.Press0_State &&
				lhs.Press1_State == rhs.Press1_State &&
				Mathf.Approximately(lhs.Press0_Position.sqrMagnitude, rhs.Press0_Position.sqrMagnitude) &&
				Mathf.Approximately(lhs.Press1_Position.sqrMagnitude, rhs.Press1_Position.sqrMagnitude);
	}

	public static bool operator !=(InputState lhs, InputState rhs)
	{
		return	!(lhs == rhs);
	}
}

public class MouseCameraControl
{
	private float PrevVerticalDelta = 0;
	private float PrevHorizontalDelta = 0;

	public MouseCameraControl()
	{
		ZoomDelta = HorizontalDelta = VerticalDelta = 0;
		PrevVerticalDelta = PrevHorizontalDelta =	0;
		PanDelta			= Vector2.zero;
		MoveDelta			= Vector2.zero;
		ResetZoom			= ResetPan = false;
	}

	public float VerticalDelta { get; private set; }
	public float HorizontalDelta { get; private set; }
	public float ZoomDelta { get; private set; }
	public Vector2 PanDelta { get; private set; }
	public Vector2 MoveDelta { get; private set; }
	public bool ResetZoom { get; private set; }
	public bool ResetPan { get; private set; }
	public bool Changed { get; private set; }
	public bool MoveActive { get; private set; }
	public bool PanActive { get; private set; }

	/// <summary>
	/// Clears Changed and both activity flags; no delta is set here, so they keep the zeros from
	/// the constructor.
	/// </summary>
	public void Update()
	{
		Changed = false;
		MoveActive = false;
		PanActive = false;
	}
}


public class MouseDragControl
{
	public MouseDragControl()
	{
	}

	public float VerticalDelta { get; private set; }
	public float HorizontalDelta { get; private set; }
	public Vector2 Position { get; private set; }
	public bool DragActive { get; private set; }
	public bool Changed { get; private set; }

	public void Update()
	{
		bool buttonPressed = Input.GetMouseButton(0);

		float changeHorizontal = Input.GetAxis("MouseX");
		float changeVertical = Input.GetAxis("MouseY");

		// Changed needs either axis to move more than 0.001; DragActive needs the left button held
		// while the player is dragging.
		Changed = Mathf.Abs(changeHorizontal) > 0.001f || Mathf.Abs(changeVertical) > 0.001f;
		DragActive = Player.Instance.IsDragging && buttonPressed;
		if(Changed)
		{
			// The horizontal axis goes into VerticalDelta and vice versa, the same cross-over the
			// camera sources use; Position is only refreshed on a changed frame.
			VerticalDelta = changeHorizontal;
			HorizontalDelta = changeVertical;
			Position = Input.mousePosition;
		}
	}
}

public class MouseGuiControl
{
	public MouseGuiControl()
	{
	}

	public bool	Changed { get; private set; }
	public InputState State	{ get; private set; }

	/// <summary>
	/// Down and Up are checked before the held state, so an edge frame reports that edge rather
	/// than Pressed.
	/// </summary>
	private E_PressState GetButtonState(int button)
	{
		if (Input.GetMouseButtonDown(button))
			return E_PressState.Down;

		if (Input.GetMouseButtonUp(button))
			return E_PressState.Up;

		return Input.GetMouseButton(button) ? E_PressState.Pressed : E_PressState.Released;
	}

	private InputState GetMouseState()
	{
		// Both presses carry the single mouse position.
		return new InputState{ Press0_State = GetButtonState(0), Press0_Position = Input.mousePosition, Press1_State = GetButtonState(1), Press1_Position = Input.mousePosition };
	}

	public void Update()
	{
		Changed = false;
	}
}

public class TouchCameraControl
{
	/// <summary>
	/// valid marks whether touch holds this frame's data; the Touch value is left stale when
	/// invalid.
	/// </summary>
	class TouchInfo
	{
		public bool valid;
		public Touch touch;
	}
		
	/// <summary>
	/// LockTouch0 is set once two fingers are down and cleared only when every finger lifts, so
	/// lifting one finger of a pinch does not resume rotation. IgnoreDelta is set while no finger
	/// is down and cleared by the first noticeable movement of a new touch, whose delta is itself
	/// skipped.
	/// </summary>
	bool LockTouch0 = false;
	bool IgnoreDelta = false;
	float PrevDist = 0f;

	TouchInfo Touch0 = new TouchInfo();
	TouchInfo Touch1 = new TouchInfo();

	/// <summary>
	/// Running average of single-finger motion: each frame adds the delta and then halves, so
	/// deltas 10 and 10 give 5, then 7.5. It becomes the fling on release.
	/// </summary>
	Vector2 AccumulatedMovement = Vector2.zero;

	public TouchCameraControl()
	{
		ZoomDelta			= HorizontalDelta = VerticalDelta =	0;
		PanDelta			= Vector2.zero;
		MoveDelta			= Vector2.zero;
		ResetZoom			= ResetPan = false;
	}

	public float VerticalDelta { get; private set; }
	public float HorizontalDelta { get; private set; }
	public float ZoomDelta { get; private set; }
	public Vector2 PanDelta { get; private set; }
	public Vector2 MoveDelta { get; private set; }
	public bool ResetZoom { get; private set; }
	public bool ResetPan { get; private set; }
	public bool Changed { get; private set; }
	public bool MoveActive { get; private set; }
	public bool PanActive { get; private set; }

	/// <summary>
	/// Orders by descending fingerId, so touches[0] is the touch with the highest id.
	/// </summary>
	private static int CompareTouch(Touch touch1, Touch touch2)
	{
		if(touch1.fingerId < touch2.fingerId)
			return 1;

		if (touch1.fingerId > touch2.fingerId)
			return -1;

		return 0;
	}

	private void UpdateTouches()
	{
		Touch0.valid = false;
		Touch1.valid = false;

		Touch[] touches = Input.touches;
		
		System.Array.Sort(touches, CompareTouch);

		switch(Input.touchCount)
		{
		// With no finger down, the lock, fling average and first-delta skip are reset for the next
		// touch.
		case 0:
			LockTouch0 = false;
			IgnoreDelta = true;
			AccumulatedMovement = Vector2.zero;
			break;
		case 1:
			Touch0.touch = touches[0];
			Touch0.valid = true;
			break;
		// Two or more fingers keep the first two after sorting and zero the rotation deltas so a
		// pinch does not also turn the camera.
		default:
			Touch0.touch = touches[0];
			Touch0.valid = true;
			Touch1.touch = touches[1];
			Touch1.valid = true;

			LockTouch0 = true;
			VerticalDelta = HorizontalDelta = 0;
			break;
		}
	}

	/// <summary>
	/// Pinch-only counterpart of GetZoomAndPan. When both fingers move and their deltas are under
	/// 140 degrees apart, zero is returned.
	/// </summary>
	float GetZoom()
	{
		// A missing or lifted finger ends the gesture and resets PrevDist, so the next pinch
		// starts without a sign reference.
		if (!Touch1.valid || Touch1.touch.phase == TouchPhase.Ended || Touch1.touch.phase == TouchPhase.Canceled || !Touch0.valid || Touch0.touch.phase == TouchPhase.Ended || Touch0.touch.phase == TouchPhase.Canceled)
		{
			PrevDist = 0f;
			return 0;
		}

		Vector2 t0D = Touch0.touch.deltaPosition;
		Vector2 t1D = Touch1.touch.deltaPosition;
		float td_dist = Vector2.Distance(t0D, t1D);
		float t_dist = Vector2.Distance(Touch0.touch.position, Touch1.touch.position);

		if(t0D.sqrMagnitude > 0.0001f && t1D.sqrMagnitude > 0.0001f)
		{
			float directionAngle = Vector2.Angle(t0D, t1D);

			if(directionAngle < 140)
			{
				return 0;
			}
		}

		// Fingers farther apart than last frame give a negative zoom; on a gesture's first frame
		// PrevDist is 0 and the value stays positive.
		if(PrevDist != 0f && t_dist > PrevDist)
		{
			td_dist *= -1;
		}

		PrevDist = t_dist;

		return td_dist * 0.3f;
	}

	/// <summary>
	/// Both fingers moving more than 0.01 with deltas under 45 degrees apart pan by minus one
	/// hundredth of their average, e.g. (10,0) and (12,0) give (-0.11,0). Otherwise zoom is the
	/// distance between the deltas times 0.3, e.g. (5,0) and (-5,0) give 3, or -3 if the fingers
	/// spread.
	/// </summary>
	void GetZoomAndPan(out float zoom, out Vector2 pan)
	{
		if (!Touch1.valid || Touch1.touch.phase == TouchPhase.Ended || Touch1.touch.phase == TouchPhase.Canceled || !Touch0.valid || Touch0.touch.phase == TouchPhase.Ended || Touch0.touch.phase == TouchPhase.Canceled)
		{
			PrevDist = 0f;
			zoom = 0f;
			pan = Vector2.zero;
			return;
		}


		Vector2 t0D = Touch0.touch.deltaPosition;
		Vector2 t1D = Touch1.touch.deltaPosition;
		float td_dist = Vector2.Distance(t0D, t1D);
		float t_dist = Vector2.Distance(Touch0.touch.position, Touch1.touch.position);

		if(t0D.sqrMagnitude > 0.0001f && t1D.sqrMagnitude > 0.0001f)
		{
			float directionAngle = Vector2.Angle(t0D, t1D);

			if(directionAngle < 45)
			{
				pan = -0.01f * ((t0D+t1D)*0.5f);

				zoom = 0;

				return;
			}
		}

		if(PrevDist != 0f && t_dist > PrevDist)
		{
			td_dist *= -1;
		}

		PrevDist = t_dist;

		pan = Vector2.zero;
		zoom = td_dist * 0.3f;
	}

	public void Update()
	{
		
		Changed = false;
		MoveActive = false;
		PanActive = false;

		UpdateTouches();

		if (Touch0.valid)
		{
			float zoomDelta;
			Vector2 panDelta;
			GetZoomAndPan(out zoomDelta, out panDelta);

			ZoomDelta = zoomDelta;
			PanDelta = panDelta;
			MoveDelta = Vector2.zero;

			// A single unlocked finger drives rotation and move from its delta. When it ends, the
			// averaged recent motion is left in the rotation deltas as a fling.
			if (!LockTouch0)
			{
				if (Touch0.touch.phase != TouchPhase.Ended && Touch0.touch.phase != TouchPhase.Canceled)
				{
					if (!IgnoreDelta)
					{
						VerticalDelta = Touch0.touch.deltaPosition.x;
						HorizontalDelta = Touch0.touch.deltaPosition.y;
						MoveDelta = new Vector2(Touch0.touch.deltaPosition.x, Touch0.touch.deltaPosition.y);

						AccumulatedMovement += Touch0.touch.deltaPosition;
						AccumulatedMovement *= 0.5f;
					}
					else
					if (Touch0.touch.deltaPosition.sqrMagnitude > 0.0001f)
					{
						IgnoreDelta = false;
					}
				}
				else
				{
					VerticalDelta = AccumulatedMovement.x;
					HorizontalDelta = AccumulatedMovement.y;
				}
			}

			// A one-finger double tap requests a zoom reset, and a double tap with two fingers
			// down requests a pan reset.
			ResetZoom = (Touch0.touch.tapCount == 2 && !Touch1.valid);
			ResetPan = ((Touch0.touch.tapCount == 2 || Touch1.touch.tapCount == 2) && Touch1.valid);
		}
		else
		{
			// With no finger down, each rotation delta goes through LerpToZero with its SlowDown
			// setting times frame time and 0.001.
			VerticalDelta = TelrotroUtils.LerpToZero(VerticalDelta, Time.deltaTime * Options.Instance.CameraSettings.SlowDownX, 0.001f);
			HorizontalDelta = TelrotroUtils.LerpToZero(HorizontalDelta, Time.deltaTime * Options.Instance.CameraSettings.SlowDownY, 0.001f);
		}

		// Zoom and pan are compared with the values already in the board's Desire, not with zero,
		// so the frame where a pinch stops still counts as a change and writes the zero back.
		if (VerticalDelta != 0 || HorizontalDelta != 0 || ZoomDelta != Player.Instance.BlackBoard.Desire.ZoomDelta || ResetZoom || PanDelta != Player.Instance.BlackBoard.Desire.PanDelta || MoveDelta != Vector2.zero || ResetPan)
		{
			Changed = true;
		}

		// One finger means move, two fingers mean pan.
		MoveActive = Touch0.valid && !Touch1.valid;
		PanActive = Touch0.valid && Touch1.valid;
	}
}

public class TouchDragControl
{
	public float HorizontalDelta;
	public float VerticalDelta;
	public bool DragActive;

	public TouchDragControl()
	{
	}

	public Vector2 Position { get; private set; }
	public bool Changed { get; private set; }
	
	public void Update()
	{
		return;
	}
}

public class TouchGuiControl
{
	public TouchGuiControl()
	{

	}

	public bool	Changed { get; private set; }
	public InputState State { get; private set; }

	/// <summary>
	/// Indexes outside touchCount report Released; Began maps to Down, Ended or Canceled to Up,
	/// Moved or Stationary to Pressed.
	/// </summary>
	private E_PressState GetTouchState(int touch)
	{
		if (touch < 0 || touch >= Input.touchCount)
			return E_PressState.Released;

		if (Input.touches[touch].phase == TouchPhase.Began)
			return E_PressState.Down;
		else
		if (Input.touches[touch].phase == TouchPhase.Ended || Input.touches[touch].phase == TouchPhase.Canceled)
			return E_PressState.Up;
		else
		if (Input.touches[touch].phase == TouchPhase.Moved || Input.touches[touch].phase == TouchPhase.Stationary)
			return E_PressState.Pressed;

		return E_PressState.Released;
	}

	private InputState GetInputState()
	{
		// Slots without a touch keep default values, so with no fingers the result equals new
		// InputState().
		InputState result = new InputState();

		if (Input.touchCount >= 1)
		{
			result.Press0_State = GetTouchState(0);
			result.Press0_Position = Input.touches[0].position;
		}

		if (Input.touchCount >= 2)
		{
			result.Press1_State = GetTouchState(1);
			result.Press1_Position = Input.touches[1].position;
		}

		return result;
	}
	
	public void Update()
	{
		InputState newState = GetInputState();

		// Changed uses InputState's approximate ==, and State is only replaced when it differs.
		Changed = newState != State;

		if (Changed)
			State = newState;
	}
}

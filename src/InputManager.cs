using System.Collections.Generic;
using UnityEngine;

// The game's input hub. Once a frame its hidden, persistent object reads the engine's Input (touches, or
// the mouse buttons as touches when no finger is down, keys, typed characters, the mouse wheel) and the
// gamepad driver, turns them into events and hands each event to the registered controllers.
public class InputManager : MonoBehaviour
{
	private static readonly E_KeyCode[] Keys = { E_KeyCode.Return, E_KeyCode.Escape };
	private static readonly E_Axis[] Axes = { E_Axis.MouseWheelUp, E_Axis.MouseWheelDown };
	private const int MouseButtons = 3;

	private static InputManager s_Instance;
	private static readonly List<InputController> s_Controllers = new List<InputController>();
	private static IInputManagerDisabledConditionProvider s_DisabledConditionProvider;

	private readonly Dictionary<int, TouchEvent> m_Touches = new Dictionary<int, TouchEvent>();
	private readonly List<int> m_SeenTouches = new List<int>();
	private KeyEvent[] m_Keys;
	private AxisEvent[] m_Axes;
	private IInputDriver[] m_Drivers;

	public static bool Enabled { get; set; } = true;

	public static InputConfig Gamepad
	{
		get { return InputConfigsMgr.Instance.Gamepad; }
	}

	// Controllers are kept in Priority order; equal priorities keep their registration order.
	public static void Register(InputController controller)
	{
		CreateInstance();

		if (s_Controllers.Contains(controller))
		{
			return;
		}

		int index = s_Controllers.FindIndex(c => c.Priority > controller.Priority);
		s_Controllers.Insert(index < 0 ? s_Controllers.Count : index, controller);
		controller.SetRegistered(true);
	}

	public static void Unregister(InputController controller)
	{
		if (!s_Controllers.Remove(controller))
		{
			return;
		}

		controller.SetRegistered(false);
	}

	public static void SetInputDisabledConditionProvider(IInputManagerDisabledConditionProvider provider)
	{
		s_DisabledConditionProvider = provider;
	}

	// Ends every touch, key and axis in progress, so no controller is left holding a press; a finger that
	// stays down is ignored until it lifts.
	public static void FlushInput()
	{
		if (s_Instance != null)
		{
			s_Instance.Flush();
		}
	}

	// Called by UnityGpad when a gamepad connects or disconnects: buttons held on the old one are released.
	public static void GamepadChanged_HACK(bool connected)
	{
		if (s_Instance == null)
		{
			return;
		}

		for (int i = 0; i < s_Instance.m_Drivers.Length; i++)
		{
			s_Instance.m_Drivers[i].Flush();
		}
	}

	// Hands the event to the active controllers in order: an opaque one keeps it from those after it, a
	// semi-transparent one only when it used it, a transparent one never.
	public void Process_Internal(IInputEvent evt)
	{
		InputController[] controllers = s_Controllers.ToArray();
		for (int i = 0; i < controllers.Length; i++)
		{
			InputController controller = controllers[i];
			// A controller unregistered by an earlier one in this loop is no longer active.
			if (!controller.Active)
			{
				continue;
			}

			bool used = controller.Process(ref evt);
			if (controller.Opacity == E_InputOpacity.Opaque || (used && controller.Opacity == E_InputOpacity.SemiTransparent))
			{
				break;
			}
		}
	}

	private static void CreateInstance()
	{
		if (s_Instance != null)
		{
			return;
		}

		// The engine took the last one down (the app ended): a new one starts as the app does.
		if (!ReferenceEquals(s_Instance, null))
		{
			s_Controllers.Clear();
			s_DisabledConditionProvider = null;
			Enabled = true;
		}

		GameObject go = new GameObject("InputManager");
		DontDestroyOnLoad(go);
		s_Instance = go.AddComponent<InputManager>();
	}

	private static bool inputEnabled
	{
		get { return Enabled && (s_DisabledConditionProvider == null || !s_DisabledConditionProvider.InputDisabledCondition); }
	}

	private void Awake()
	{
		s_Instance = this;

		m_Keys = new KeyEvent[Keys.Length];
		for (int i = 0; i < Keys.Length; i++)
		{
			m_Keys[i].Code = Keys[i];
		}

		m_Axes = new AxisEvent[Axes.Length];
		for (int i = 0; i < Axes.Length; i++)
		{
			m_Axes[i] = new AxisEvent(Axes[i]);
		}

		m_Drivers = new IInputDriver[] { new InputDriverGamepad() };
		for (int i = 0; i < m_Drivers.Length; i++)
		{
			m_Drivers[i].Initialize(this);
		}
	}

	private void OnDestroy()
	{
		for (int i = 0; i < m_Drivers.Length; i++)
		{
			m_Drivers[i].Deinitialize(this);
		}

		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	private void Update()
	{
		if (!inputEnabled)
		{
			return;
		}

		float now = Time.time;
		ReadTouches(now);
		ReadKeys(now);
		ReadChars();
		ReadAxes();

		for (int i = 0; i < m_Drivers.Length; i++)
		{
			m_Drivers[i].Update();
		}
	}

	private void ReadTouches(float now)
	{
		m_SeenTouches.Clear();

		if (Input.touchCount > 0)
		{
			Touch[] touches = Input.touches;
			for (int i = 0; i < touches.Length; i++)
			{
				ReadTouch(touches[i].fingerId, E_TouchType.Finger, touches[i].phase, touches[i].position, touches[i].tapCount, now);
			}
		}
		else
		{
			Vector2 mouse = Input.mousePosition;
			for (int button = 0; button < MouseButtons; button++)
			{
				bool down = Input.GetMouseButtonDown(button);
				if (down)
				{
					ReadTouch(button, E_TouchType.MouseButton, TouchPhase.Began, mouse, 1, now);
				}

				if (Input.GetMouseButtonUp(button))
				{
					ReadTouch(button, E_TouchType.MouseButton, TouchPhase.Ended, mouse, 1, now);
				}
				else if (!down && Input.GetMouseButton(button))
				{
					ReadTouch(button, E_TouchType.MouseButton, TouchPhase.Moved, mouse, 1, now);
				}
			}
		}

		// A touch that is gone without ending (input was off meanwhile) is cancelled.
		List<TouchEvent> lost = null;
		foreach (TouchEvent touch in m_Touches.Values)
		{
			if (!m_SeenTouches.Contains(touch.Id))
			{
				lost = lost ?? new List<TouchEvent>();
				lost.Add(touch);
			}
		}

		if (lost != null)
		{
			for (int i = 0; i < lost.Count; i++)
			{
				m_Touches.Remove(lost[i].Id);
				Cancel(lost[i], now);
			}
		}
	}

	private void ReadTouch(int id, E_TouchType type, TouchPhase phase, Vector2 position, int tapCount, float now)
	{
		TouchEvent touch;
		if (phase == TouchPhase.Began)
		{
			touch = new TouchEvent
			{
				Id = id,
				Type = type,
				Position = position,
				StartPosition = position,
				StartTime = now,
			};
		}
		else if (!m_Touches.TryGetValue(id, out touch))
		{
			// It began while input was off or before a flush.
			return;
		}
		else
		{
			touch.DeltaPosition = position - touch.Position;
			touch.Position = position;
			if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
			{
				phase = touch.DeltaPosition.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			}
		}

		touch.Phase = phase;
		touch.TapCount = tapCount;

		if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
		{
			touch.EndTime = now;
			m_Touches.Remove(id);
		}
		else
		{
			m_Touches[id] = touch;
			m_SeenTouches.Add(id);
		}

		Process_Internal(touch);
	}

	private void Cancel(TouchEvent touch, float now)
	{
		touch.Phase = TouchPhase.Canceled;
		touch.DeltaPosition = Vector2.zero;
		touch.EndTime = now;
		Process_Internal(touch);
	}

	// A key sends Pressed on the frame it goes down, Repeating on each frame it is held and Released on the
	// frame it comes up (also when it goes down and up within one frame).
	private void ReadKeys(float now)
	{
		for (int i = 0; i < m_Keys.Length; i++)
		{
			KeyCode code = (KeyCode)m_Keys[i].Code;
			bool held = Input.GetKey(code);

			if (m_Keys[i].State == E_KeyState.Released)
			{
				if (!held && !Input.GetKeyDown(code))
				{
					continue;
				}

				m_Keys[i].State = E_KeyState.Pressed;
				m_Keys[i].StartTime = now;
				m_Keys[i].EndTime = 0f;
				Process_Internal(m_Keys[i]);

				if (held)
				{
					continue;
				}
			}
			else if (held)
			{
				m_Keys[i].State = E_KeyState.Repeating;
				Process_Internal(m_Keys[i]);
				continue;
			}

			m_Keys[i].State = E_KeyState.Released;
			m_Keys[i].EndTime = now;
			Process_Internal(m_Keys[i]);
		}
	}

	private void ReadChars()
	{
		string chars = Input.inputString ?? string.Empty;
		for (int i = 0; i < chars.Length; i++)
		{
			Process_Internal(new CharEvent { Char = chars[i] });
		}
	}

	// Each wheel direction is its own axis, read as a positive tilt; any tilt holds it pressed.
	private void ReadAxes()
	{
		for (int i = 0; i < m_Axes.Length; i++)
		{
			AxisEvent axis = m_Axes[i];
			float value = Mathf.Max(0f, Input.GetAxis(InputAxis.GetAxis(axis.Axis)));
			if (!InputAxis.UpdateAxis(ref axis, value))
			{
				continue;
			}

			bool pressed = axis.Tilt > 0f;
			axis.Down = pressed && !axis.IsPressed;
			axis.Up = !pressed && axis.IsPressed;
			axis.IsPressed = pressed;
			m_Axes[i] = axis;
			Process_Internal(axis);
		}
	}

	private void Flush()
	{
		float now = Time.time;

		List<TouchEvent> touches = new List<TouchEvent>(m_Touches.Values);
		m_Touches.Clear();
		for (int i = 0; i < touches.Count; i++)
		{
			Cancel(touches[i], now);
		}

		for (int i = 0; i < m_Keys.Length; i++)
		{
			if (m_Keys[i].State == E_KeyState.Released)
			{
				continue;
			}

			m_Keys[i].State = E_KeyState.Released;
			m_Keys[i].EndTime = now;
			Process_Internal(m_Keys[i]);
		}

		for (int i = 0; i < m_Axes.Length; i++)
		{
			InputAxis.FlushAxis(ref m_Axes[i], this);
		}

		for (int i = 0; i < m_Drivers.Length; i++)
		{
			m_Drivers[i].Flush();
		}
	}
}

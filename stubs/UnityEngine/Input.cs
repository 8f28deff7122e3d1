// Unity engine stand-in: UnityEngine.Input, Touch, TouchPhase, KeyCode (fed through Engine by the host or a test).
using System.Collections.Generic;

namespace UnityEngine {

	public enum TouchPhase {
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode {
		None = 0,
		Return = 13,
		Escape = 27,
		F8 = 289,
		JoystickButton0 = 330,
		JoystickButton1,
		JoystickButton2,
		JoystickButton3,
		JoystickButton4,
		JoystickButton5,
		JoystickButton6,
		JoystickButton7,
		JoystickButton8,
		JoystickButton9,
		JoystickButton10,
		JoystickButton11,
		JoystickButton12,
		JoystickButton13,
		JoystickButton14,
		JoystickButton15,
		JoystickButton16,
		JoystickButton17,
		JoystickButton18,
		JoystickButton19
	}

	public struct Touch {
		/// <summary>
		/// Unity's Touch properties have public setters; here they can be set only inside the stub.
		/// </summary>
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
		public int tapCount { get; internal set; }
	}

	public static class Input {
		// What the frame sees.
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly HashSet<int> s_Buttons = new HashSet<int>();
		static readonly HashSet<int> s_ButtonsDown = new HashSet<int>();
		static readonly HashSet<int> s_ButtonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		static Vector3 s_MousePosition;
		// A touch beginning this soon after a finger's last touch ended, near where it ended, is one more tap of a
		// series (a double tap has tapCount 2), as the phone counts them.
		const float MultiTapTime = 0.3f;
		const float MultiTapDistance = 40f;
		static readonly Dictionary<int, Touch> s_LastEnded = new Dictionary<int, Touch>();
		static readonly Dictionary<int, float> s_LastEndTime = new Dictionary<int, float>();
		// Fed since the last frame.
		static readonly List<Touch> s_FedTouches = new List<Touch>();
		static readonly List<KeyValuePair<int, bool>> s_FedButtons = new List<KeyValuePair<int, bool>>();
		static readonly List<KeyValuePair<KeyCode, bool>> s_FedKeys = new List<KeyValuePair<KeyCode, bool>>();

		// No device here types or moves an axis.
		public static string inputString { get { return ""; } }

		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		public static int touchCount { get { return s_Touches.Count; } }

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button) {
			return s_Buttons.Contains(button);
		}

		public static bool GetMouseButtonDown(int button) {
			return s_ButtonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button) {
			return s_ButtonsUp.Contains(button);
		}

		public static bool GetKey(KeyCode key) {
			return s_Keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return s_KeysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key) {
			return s_KeysUp.Contains(key);
		}

		public static float GetAxis(string axisName) {
			return 0;
		}

		/// <summary>
		/// No joystick is ever reported here, unlike Unity, which returns the names of the
		/// connected ones.
		/// </summary>
		public static string[] GetJoystickNames() {
			return new string[0];
		}

		// --- Fed by Engine ---

		internal static void FeedTouch(int fingerId, TouchPhase phase, Vector2 position) {
			s_FedTouches.RemoveAll(t => t.fingerId == fingerId);
			s_FedTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = position });
		}



		internal static void FeedKey(KeyCode key, bool down) {
			s_FedKeys.Add(new KeyValuePair<KeyCode, bool>(key, down));
		}



		// Before a frame: what the last frame saw moves on (lifted touches are gone, the others stand still until
		// moved, presses are no longer new), then what was fed since applies.
		internal static void BeginFrame() {
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++) {
				Touch touch = s_Touches[i];
				touch.phase = TouchPhase.Stationary;
				touch.deltaPosition = Vector2.zero;
				s_Touches[i] = touch;
			}
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			foreach (Touch fed in s_FedTouches) {
				int index = s_Touches.FindIndex(t => t.fingerId == fed.fingerId);
				Touch touch = fed;
				if (fed.phase == TouchPhase.Began) {
					Touch last;
					bool again = s_LastEnded.TryGetValue(fed.fingerId, out last) && Time.realtimeSinceStartup - s_LastEndTime[fed.fingerId] <= MultiTapTime
						&& Vector2.Distance(last.position, fed.position) <= MultiTapDistance;
					touch.tapCount = again ? last.tapCount + 1 : 1;
				} else {
					touch.tapCount = index >= 0 ? s_Touches[index].tapCount : 1;
				}
				if (index < 0) {
					s_Touches.Add(touch);
				} else {
					touch.deltaPosition = fed.phase == TouchPhase.Began ? Vector2.zero : fed.position - s_Touches[index].position;
					s_Touches[index] = touch;
				}
				if (fed.phase == TouchPhase.Ended) {
					s_LastEnded[fed.fingerId] = touch;
					s_LastEndTime[fed.fingerId] = Time.realtimeSinceStartup;
				}
				// The first touch is also the mouse, as on a phone.
				if (s_Touches[0].fingerId == fed.fingerId) {
					s_MousePosition = fed.position;
					if (fed.phase == TouchPhase.Began || fed.phase == TouchPhase.Ended || fed.phase == TouchPhase.Canceled)
						s_FedButtons.Insert(0, new KeyValuePair<int, bool>(0, fed.phase == TouchPhase.Began));
				}
			}
			s_FedTouches.Clear();
			foreach (KeyValuePair<int, bool> fed in s_FedButtons)
				if (fed.Value ? s_Buttons.Add(fed.Key) : s_Buttons.Remove(fed.Key))
					(fed.Value ? s_ButtonsDown : s_ButtonsUp).Add(fed.Key);
			s_FedButtons.Clear();
			foreach (KeyValuePair<KeyCode, bool> fed in s_FedKeys)
				if (fed.Value ? s_Keys.Add(fed.Key) : s_Keys.Remove(fed.Key))
					(fed.Value ? s_KeysDown : s_KeysUp).Add(fed.Key);
			s_FedKeys.Clear();
		}

		internal static void Reset() {
			s_Touches.Clear();
			s_FedTouches.Clear();
			s_LastEnded.Clear();
			s_LastEndTime.Clear();
			s_Buttons.Clear();
			s_FedButtons.Clear();
			s_Keys.Clear();
			s_FedKeys.Clear();
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_MousePosition = Vector3.zero;
		}
	}
}

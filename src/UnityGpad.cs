/*
 * Keeps a single live component that polls joystick names at a fixed interval, caching whether a
 * pad is present and the first pad's name. When either cached value changes it calls
 * InputManager.GamepadChanged_HACK. Static helpers answer either live, by asking Unity, or from
 * the cache, returning defaults when no instance exists.
 */
using UnityEngine;

public class UnityGpad : MonoBehaviour
{
	private static UnityGpad _Instance = null;
	
	private static UnityGpad Instance {
		get {
			return _Instance;
		}
	}
	
	// Temporary workaround for gamepad detection problems - recheck gamepads every 5 seconds
	private const float GPadCheckInterval = 5.0f; // seconds	

	private bool m_IsGpadConnected;
	private string m_GpadName;
	/// <summary>
	/// Starting one interval in the past makes the first Update poll at once.
	/// </summary>
	private float m_PrevGPadCheckTime = -GPadCheckInterval;
	
	private void Awake() {
		// A later instance destroys its own GameObject, so the first one stays the only poller.
		if(_Instance)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		} else {
			_Instance = this;
		}
	}
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
		if (Time.realtimeSinceStartup - m_PrevGPadCheckTime > GPadCheckInterval) {
			UpdateGpadStatus ();
			
			m_PrevGPadCheckTime = Time.realtimeSinceStartup;
		}
	}
	
	private void OnDestroy() {
		if(_Instance == this) {
			_Instance = null;
		}
	}
	
	public static string CurrentJoystickName() {
		string[] names = GetJoystickNames();
		if (names != null && names.Length > 0) {
			return names[0];
		}
		return null;
	}
	
	/// <summary>
	/// Gives null until a poll finds a pad and while none is connected, but an empty string when no
	/// instance exists.
	/// </summary>
	public static string GamepadNameCached() {
	  	if (Instance != null) {
	  		return Instance.m_GpadName;
	  	} else {
	  		return string.Empty;
	  	}
	}
	
	public static bool IsAppleExtendedGamepad() {
		return false;
	}
	
	public static bool IsAppleBasicGamepad() {
		return false;
	}

	public static bool IsGamepadConnected() {
		string[] names = GetJoystickNames();
		return (names != null && names.Length > 0);
	}
	
	public static bool IsGamepadConnectedCached() {
	  	if (Instance != null) {
	  		return Instance.m_IsGpadConnected;
	  	} else {
	  		return false;
	  	}
	}
	
	private void UpdateGpadStatus() {
		string[] names = GetJoystickNames(); 
		bool isConnected = names != null && names.Length > 0;
		string gpadName = isConnected ? names[0] : null;
		
		// Only a change in presence or name notifies; a first poll with no pad matches the initial
		// false and null state and sends nothing.
		if (isConnected != this.m_IsGpadConnected || gpadName != this.m_GpadName) {
			this.m_IsGpadConnected = isConnected;
			this.m_GpadName = gpadName;
			OnGpadChange(isConnected, gpadName);
		}
	}
	
	private void OnGpadChange(bool newConnected, string newName) {
		InputManager.GamepadChanged_HACK(newConnected);
 	}
 	
 	private static string[] GetJoystickNames() {
 		string[] names = Input.GetJoystickNames();
 		// On an Android TV device a single empty name is replaced by an empty array, so it counts
 		// as no pad.
 		if (DeviceInfo.IsTVDeviceWithAndroidOS() && names.Length == 1 && names[0] == string.Empty ) {
 			names = new string[0];
 		}
 		return names;
 	}
}

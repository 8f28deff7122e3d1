/*
 * Presents a static gamepad interface whose queries return fixed answers: never connected, never a
 * Pro model, axis 0.0 and key code 0 for any argument. Callers can subscribe to OnConnectionChange
 * and OnBatteryLowChange, which carry a connected flag and a low-battery flag.
 */
using UnityEngine;

public class MogaGpad : MonoBehaviour
{
    private const float UpdateFrequency = 1.5f;
    private const float REMIND_BATTERY = 90.0f;
    
    private static MogaGpad _Instance = null;
    
    private static MogaGpad Instance
    {
        get {
            return _Instance;
        }
    }
    
    public static bool IsConnected()
    {
        return false;
    }
    
    public static bool IsMogaPro()
    {
        return false;
    }
    
    public static float GetAxis(int axis)
    {
        return 0.0f;
    }
    
    public static int GetKeyCode(int keyCode)
    {
        return 0;
    }
    
    public delegate void ConnectionDelegate(bool connect);
    
    public static ConnectionDelegate OnConnectionChange;
    
    public delegate void BatteryDelegate(bool low);
    
    public static BatteryDelegate OnBatteryLowChange;
    
    private void Init()
    {
    }
}

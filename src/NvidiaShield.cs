/*
 * Checks once whether the first reported joystick name contains either known controller name, and
 * caches that answer.
 */
using UnityEngine;

public class NvidiaShield {
    public const string NameVersion1 = "nvidia_Corporation nvidia_joypad";
    public const string NameVersion2 = "NVIDIA Corporation NVIDIA Controller v01";

    private static bool m_ShieldCached = false;
    private static bool m_IsNvidiaShield;
	
	public static bool IsShield()
	{
	    if (!m_ShieldCached)
	    {
	        DetectShield();
	    }

	    return m_IsNvidiaShield;
	}

    private static void DetectShield()
    {
        string name = UnityGpad.CurrentJoystickName();
        // A null name, when no joystick is listed, counts as not a Shield; matching is a
        // case-sensitive substring test.
        m_IsNvidiaShield = name != null && (name.Contains(NameVersion1) || name.Contains(NameVersion2));
        
        // The cached answer is never recomputed, even if the joystick changes later.
        m_ShieldCached = true;
    }
}

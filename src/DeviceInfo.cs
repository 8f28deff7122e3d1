using System.Text.RegularExpressions;
using UnityEngine;

public static class DeviceInfo
{
	public enum Performance
	{
		Low,
		Medium,
		High,
		UltraHigh
	}

	// Graded by the memory the device reports (MB).
	public static Performance PerformanceGrade
	{
		get
		{
			int memory = SystemInfo.systemMemorySize;
			if (memory < 1024)
			{
				return Performance.Low;
			}
			if (memory < 2048)
			{
				return Performance.Medium;
			}
			if (memory < 3072)
			{
				return Performance.High;
			}
			return Performance.UltraHigh;
		}
	}

	// Android TV devices carry "TV" in their model name (e.g. "SHIELD Android TV").
	public static bool IsTVDeviceWithAndroidOS()
	{
		return Regex.IsMatch(SystemInfo.deviceModel, @"\bTV\b");
	}
}

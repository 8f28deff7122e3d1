using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Disable object if current device performance is higher than specified.
/// </summary>
[AddComponentMenu("Optimizations/Disable Based On Performance")]
public class DisableBasedOnPerformance: MonoBehaviour
{
	/// <summary>
	/// Shared registry of live instances, so PerformanceChanged can reach objects this component
	/// has already deactivated.
	/// </summary>
	private static List<DisableBasedOnPerformance> Objects;

	/// <summary>
	/// Effect will be applied only for devices of this performance grade.
	/// </summary>
	public DeviceInfo.Performance UseForDevicePerformance		= DeviceInfo.Performance.Medium;

	/// <summary>
	/// This option can be valueable in a case when we don't want to use higher quality settings for better devices e.g. for UltraHigh devices, in order
	/// to save battery.
	/// </summary>
	public DeviceInfo.Performance UpperPerformanceUseLimit		= DeviceInfo.Performance.UltraHigh;


	void Awake()
	{
		// Created by the first instance and set back to null in OnDestroy once the last instance
		// leaves.
		if (Objects == null)
		{
			Objects = new List<DisableBasedOnPerformance>(30);
		}
	}
	
	void Start()
	{
		// Applied before registering. The instance joins the list even if this call deactivates
		// it, so a later grade change can reactivate it.
		ApplyPerformance(DeviceInfo.PerformanceGrade);
		if (Objects == null)
		{
			Objects = new List<DisableBasedOnPerformance>(30);
		}
		Objects.Add(this);
	}

	void OnDestroy()
	{
		if (Objects != null)
		{
			Objects.Remove(this);
			// Dropping the empty list lets the next Awake start with a fresh one.
			if (Objects.Count == 0)
			{
				Objects = null;
			}
		}
	}

	public static void PerformanceChanged()
	{
		if (Objects == null)
			return;

		int count = Objects.Count;
		for (int i = 0; i < count; i++)
		{
			Objects[i].ApplyPerformance(DeviceInfo.PerformanceGrade);
		}
	}

	/// <summary>
	/// Applies performance preset on this object.
	/// </summary>
	void ApplyPerformance(DeviceInfo.Performance performance)
	{
		// If current device performance is higher than user limit, disable this object
		if (performance > UpperPerformanceUseLimit)
		{
			// Above the limit the object is off whatever UseForDevicePerformance says. The
			// comparison relies on Performance values rising with the grade.
			gameObject.SetActive(false);			
			return;
		}

		// Low has no case here, so for it only the upper limit can change the object's state.
		switch (UseForDevicePerformance)
		{
			case DeviceInfo.Performance.Medium:
			{
				if (performance == DeviceInfo.Performance.Low)
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);
				}
				break;
			}

			case DeviceInfo.Performance.High:
			{
				if (performance == DeviceInfo.Performance.Low || performance == DeviceInfo.Performance.Medium)
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);
				}
				break;
			}

			case DeviceInfo.Performance.UltraHigh:
			{
				if (performance == DeviceInfo.Performance.Low || performance == DeviceInfo.Performance.Medium || performance == DeviceInfo.Performance.High)
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);
				}
				break;
			}
		}
	}

}

// The device grades as numbers, matching DeviceInfo.Performance.
public enum DevicePerformanceGrade
{
	Low = (int)DeviceInfo.Performance.Low
}

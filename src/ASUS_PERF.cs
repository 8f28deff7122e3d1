// The device grades under the names the post effects use.
public static class ASUS_PERF
{
	public const DeviceInfo.Performance LOW = DeviceInfo.Performance.Low;
}

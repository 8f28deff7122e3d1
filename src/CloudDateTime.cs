using System;

/// <summary>
/// The date and time of the cloud: the server's, once an answer told it, else the machine's.
/// </summary>
public static class CloudDateTime
{
	static TimeSpan m_ServerOffset = TimeSpan.Zero;

	public static DateTime UtcNow
	{
		get { return DateTime.UtcNow + m_ServerOffset; }
	}

	// local date
	public static DateTime Today
	{
		get { return UtcNow.ToLocalTime().Date; }
	}

	public static void ServerTimeReceived(DateTime serverUtc)
	{
		m_ServerOffset = serverUtc - DateTime.UtcNow;
	}
}

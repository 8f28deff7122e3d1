using UnityEngine;

// Waits for the loopback server stand-in: frames run until a condition holds.
static class Host
{
	// Frames until done (each frame also waits a little real time for the loopback requests).
	public static bool RunUntil(Func<bool> done, float seconds = 30f)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < end)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}
		return done();
	}
}

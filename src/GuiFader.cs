using System.Collections;
using UnityEngine;

// The full-screen fade between scenes. FadeIn covers the screen (alpha to 1), FadeOut uncovers it
// (alpha to 0); each fade starts at once from the present alpha, and the returned routine, when
// yielded on in a coroutine, waits until the fade is done.
public static class GuiFader
{
	private const float DEFAULT_DURATION = 0.25f;

	private static float s_From;
	private static float s_To;
	private static float s_StartTime;
	private static float s_Duration;

	private static float Alpha
	{
		get
		{
			if (s_Duration <= 0)
			{
				return s_To;
			}
			return Mathf.Lerp(s_From, s_To, (Time.time - s_StartTime) / s_Duration);
		}
	}

	public static IEnumerator FadeIn(float duration = DEFAULT_DURATION)
	{
		return Fade(1f, duration);
	}

	public static IEnumerator FadeOut(float duration = DEFAULT_DURATION)
	{
		return Fade(0f, duration);
	}

	public static void FadeInNow()
	{
		Fade(1f, 0f);
	}

	private static IEnumerator Fade(float alpha, float duration)
	{
		s_From = Alpha;
		s_To = alpha;
		s_StartTime = Time.time;
		s_Duration = duration;
		return WaitUntil(s_StartTime + duration);
	}

	private static IEnumerator WaitUntil(float endTime)
	{
		while (Time.time < endTime)
		{
			yield return null;
		}
	}
}

using UnityEngine;

// The curves that interpolations follow.
namespace Interpolators
{
	public enum E_Curve
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public static class Curve
	{
		// The curve's value at t, both from 0 to 1.
		public static float Evaluate(E_Curve curve, float t)
		{
			t = Mathf.Clamp01(t);
			switch (curve)
			{
			case E_Curve.EaseIn: return t * t;
			case E_Curve.EaseOut: return t * (2f - t);
			case E_Curve.EaseInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			default: return t;
			}
		}
	}
}

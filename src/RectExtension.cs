using UnityEngine;

public static class RectExtension
{
	// The rect grown by amount on every side.
	public static Rect Inflate(this Rect rect, float amount)
	{
		return new Rect(rect.x - amount, rect.y - amount, rect.width + 2f * amount, rect.height + 2f * amount);
	}

	// The rect shrunk by amount on every side.
	public static Rect Deflate(this Rect rect, float amount)
	{
		return rect.Inflate(-amount);
	}
}

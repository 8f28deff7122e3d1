using UnityEngine;

public static class Quat
{
	// Scaled to unit length, as TRS needs; a zero quaternion gives identity.
	public static Quaternion Normalize(Quaternion q)
	{
		float length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
		if (length == 0f)
		{
			return Quaternion.identity;
		}
		return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
	}
}

using UnityEngine;

// The point of a shape closest to a given point.
public static class ClosestPoint
{
	// The ray starts at rayO and runs along rayD (any length).
	public static Vector3 PointRay(Vector3 point, Vector3 rayO, Vector3 rayD)
	{
		float lengthSquared = rayD.sqrMagnitude;
		if (lengthSquared == 0f)
		{
			return rayO;
		}
		float t = Mathf.Max(0f, Vector3.Dot(point - rayO, rayD) / lengthSquared);
		return rayO + rayD * t;
	}

	public static Vector3 PointSegment(Vector3 point, Vector3 s0, Vector3 s1)
	{
		Vector3 direction = s1 - s0;
		float lengthSquared = direction.sqrMagnitude;
		if (lengthSquared == 0f)
		{
			return s0;
		}
		float t = Mathf.Clamp01(Vector3.Dot(point - s0, direction) / lengthSquared);
		return s0 + direction * t;
	}
}

using UnityEngine;

// all of the algorithms (or will be one day) are described at
// http://realtimecollisiondetection.net/
public static class BoundingVolume
{
	// Ritter's algorithm, slightly modified -- find some extremes along the axes, and use
	// the longest span as the initial sphere;  adjust the sphere as points are encountered.
	// (described at http://www.realtimerendering.com/intersections.html
	// Computed radius squared at http://forum.unity3d.com/threads/18526-How-do-I-compute-a-bounding-sphere)
	public static bool Sphere(Vector3[] points, out Vector3 center, out float radius)
	{
		if (points == null || points.Length == 0)
		{
			center = Vector3.zero;
			radius = 0f;
			return false;
		}

		int count = points.Length;

		Vector3 sminX, smaxX, sminY, smaxY, sminZ, smaxZ;
		// Seeded with the first point, so a single point gives radius 0 at that point.
		sminX = sminY = sminZ = smaxX = smaxY = smaxZ = points[0];

		for (int i = 1; i < count; i++)
		{
			Vector3 p = points[i];
			if (p.x < sminX.x) sminX = p; else if (p.x > smaxX.x) smaxX = p;
			if (p.y < sminY.y) sminY = p; else if (p.y > smaxY.y) smaxY = p;
			if (p.z < sminZ.z) sminZ = p; else if (p.z > smaxZ.z) smaxZ = p;
		}

		float xSquared = (smaxX - sminX).sqrMagnitude;
		float ySquared = (smaxY - sminY).sqrMagnitude;
		float zSquared = (smaxZ - sminZ).sqrMagnitude;

		// Keep the axis whose extreme pair lies farthest apart. xSquared now holds the best span
		// so far.
		if (ySquared > xSquared)
		{
			sminX = sminY;
			smaxX = smaxY;
			xSquared = ySquared;
		}
		if (zSquared > xSquared)
		{
			sminX = sminZ;
			smaxX = smaxZ;
		}

		center = (sminX + smaxX) * 0.5f;
		float squaredRadius = (center - sminX).sqrMagnitude;
		radius = Mathf.Sqrt(squaredRadius);

		// Single pass. The sphere only grows and always contains the previous one, so every point
		// ends up inside. The result is not guaranteed minimal.
		for (int i = 0; i < count; i++)
		{
			Vector3 p = points[i];
			float distSquared = (p - center).sqrMagnitude;
			if (distSquared > squaredRadius)
			{
				float dist = Mathf.Sqrt(distSquared);
				radius = (radius + dist) * 0.5f;
				// Shifts the center toward p so p lands on the new surface. Center 0, radius 1, p
				// at 3 gives radius 2, center 1.
				center = (center * radius + p * (dist - radius)) / dist;
				squaredRadius = radius * radius;
			}
		}

		return true;
	}
}

using UnityEngine;

// Calculate a square distance between a point and various shapes.
public class SquareDistance
	{
		// Calculate a square distance between a point and a rectangle.
		public static float PointRectangle(Vector2 point, Rect rect)
		{
			// Stays 0 unless a branch adds a gap.
			float distance = 0.0f;
			float delta;

			delta = rect.xMin - point.x;
			if (delta > 0.0f)
			{
				// rect.xmin - point.x > 0
				// point.x < rect.xmin
				distance = delta * delta;
			}
			else
			{
				delta += rect.width;
				if (delta < 0.0f)
				{
					// 0 > rect.xmin + rect.width - point.x
					// point.x > rect.xmin + rect.width
					distance = delta * delta;
				}
			}

			delta = rect.yMin - point.y;
			if (delta > 0.0f)
			{
				distance += delta*delta;
			}
			else
			{
				delta += rect.height;
				if (delta < 0.0f)
				{
					distance += delta*delta;
				}
			}

			return distance;
		}

		// Calculate a square distance between a point and a ray.
		public static float PointRay(Vector3 point, Vector3 rayO, Vector3 rayD)
		{
			// Squared distances avoid a square root. Compare them against a squared threshold.
			Vector3 closestPoint = ClosestPoint.PointRay(point, rayO, rayD);
			Vector3 diff = point - closestPoint;
			return diff.sqrMagnitude;
		}
		
		// Calculate a square distance between a point and a line segment.
		public static float PointSegment(Vector3 point, Vector3 s0, Vector3 s1)
		{
			Vector3 closestPoint = ClosestPoint.PointSegment(point, s0, s1);
			Vector3 diff = point - closestPoint;
			return diff.sqrMagnitude;
		}
	}

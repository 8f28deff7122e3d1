/*
 * Builds a reflection in a plane and applies it to a transform matrix.
 */
using UnityEngine;

public static class Matrix
{
	// The transform mirrored in the plane through point with the given normal.
	public static Matrix4x4 ReflectMatrix(Matrix4x4 transform, Vector3 point, Vector3 normal)
	{
		Vector3 n = normal.normalized;
		// Moves the mirror plane off the origin: with point (0,2,0) and normal up, t is (0,4,0),
		// so y becomes 4 - y.
		Vector3 t = 2f * Vector3.Dot(point, n) * n;
		Matrix4x4 reflection = Matrix4x4.identity;
		reflection.SetColumn(0, new Vector4(1f - 2f * n.x * n.x, -2f * n.y * n.x, -2f * n.z * n.x, 0f));
		reflection.SetColumn(1, new Vector4(-2f * n.x * n.y, 1f - 2f * n.y * n.y, -2f * n.z * n.y, 0f));
		reflection.SetColumn(2, new Vector4(-2f * n.x * n.z, -2f * n.y * n.z, 1f - 2f * n.z * n.z, 0f));
		reflection.SetColumn(3, new Vector4(t.x, t.y, t.z, 1f));
		// The reflection comes last, mirroring the already transformed result.
		return reflection * transform;
	}
}

// Part of the Unity engine stand-in: a rotation quaternion; Euler angles in degrees, applied z, then x, then y.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n == Vector3.zero)
				return identity;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = MathF.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, MathF.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				// Rows of the rotation matrix Ry * Rx * Rz that give the three angles back.
				float m12 = 2f * (y * z - x * w);
				float ax, ay, az;
				if (MathF.Abs(m12) < 0.99999f)
				{
					ax = MathF.Asin(-m12);
					ay = MathF.Atan2(2f * (x * z + y * w), 1f - 2f * (x * x + y * y));
					az = MathF.Atan2(2f * (x * y + z * w), 1f - 2f * (x * x + z * z));
				}
				else
				{
					// Looking straight up or down: z is folded into y.
					ax = m12 < 0f ? MathF.PI * 0.5f : -MathF.PI * 0.5f;
					ay = MathF.Atan2(-2f * (x * z - y * w), 1f - 2f * (y * y + z * z));
					az = 0f;
				}
				return new Vector3(Degrees360(ax), Degrees360(ay), Degrees360(az));
			}
			set
			{
				this = Euler(value);
			}
		}

		static float Degrees360(float radians)
		{
			float d = radians * Mathf.Rad2Deg % 360f;
			if (d < 0f)
				d += 360f;
			// Adding zero turns -0 into 0.
			return d + 0f;
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// The rotation that turns the z axis onto forward and the y axis as near to up as it goes.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 fz = forward.normalized;
			if (fz == Vector3.zero)
				return identity;
			Vector3 fx = Vector3.Cross(upwards, fz);
			if (fx.sqrMagnitude < 1e-12f)
				fx = Vector3.Cross(MathF.Abs(fz.x) < 0.9f ? Vector3.right : Vector3.up, fz);
			fx = fx.normalized;
			Vector3 fy = Vector3.Cross(fz, fx);
			return FromAxes(fx, fy, fz);
		}

		// The quaternion of the rotation matrix whose columns are the axes a, b and c.
		static Quaternion FromAxes(Vector3 a, Vector3 b, Vector3 c)
		{
			float trace = a.x + b.y + c.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = MathF.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((b.z - c.y) / s, (c.x - a.z) / s, (a.y - b.x) / s, 0.25f * s);
			}
			else if (a.x > b.y && a.x > c.z)
			{
				float s = MathF.Sqrt(1f + a.x - b.y - c.z) * 2f;
				q = new Quaternion(0.25f * s, (b.x + a.y) / s, (c.x + a.z) / s, (b.z - c.y) / s);
			}
			else if (b.y > c.z)
			{
				float s = MathF.Sqrt(1f + b.y - a.x - c.z) * 2f;
				q = new Quaternion((b.x + a.y) / s, 0.25f * s, (c.y + b.z) / s, (c.x - a.z) / s);
			}
			else
			{
				float s = MathF.Sqrt(1f + c.z - a.x - b.y) * 2f;
				q = new Quaternion((c.x + a.z) / s, (c.y + b.z) / s, 0.25f * s, (a.y - b.x) / s);
			}
			return q;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n <= 0f)
				return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = MathF.Min(MathF.Abs(Dot(a, b)), 1f);
			return dot > 1f - 1e-6f ? 0f : MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		// Turns from a towards b along the shorter arc, at a constant rate.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = Dot(a, b);
			if (dot < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			float wa, wb;
			if (dot > 0.9995f)
			{
				wa = 1f - t;
				wb = t;
			}
			else
			{
				float angle = MathF.Acos(dot);
				float sin = MathF.Sin(angle);
				wa = MathF.Sin((1f - t) * angle) / sin;
				wb = MathF.Sin(t * angle) / sin;
			}
			Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
			float n = MathF.Sqrt(Dot(q, q));
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		// a * b turns by b first, then by a.
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		// Equal when they turn the same way, as the engine compares rotations.
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - 1e-6f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object other)
		{
			return other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z, w);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}

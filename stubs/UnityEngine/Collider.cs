// Unity engine stand-in: UnityEngine.Collider, BoxCollider and RaycastHit (a ray tested against the collider's world bounds; no physics).
namespace UnityEngine
{
	public struct RaycastHit
	{
	}

	public abstract class Collider : Component
	{
		internal abstract Bounds LocalBounds { get; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return Renderer.ToWorld(transform, LocalBounds).IntersectRay(ray, out float distance) && distance <= maxDistance;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}
}

// Unity engine stand-in: UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter (materials and world bounds; nothing is drawn).
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		Material m_Instance;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				Material[] materials = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
				materials[0] = value;
				m_Materials = materials;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); }
		}

		// Unity's instancing: the first read gives this renderer its own copy of the first material.
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared != null && shared != m_Instance)
				{
					m_Instance = new Material(shared);
					m_Instance.name = shared.name + " (Instance)";
					sharedMaterial = m_Instance;
				}
				return shared != null ? m_Instance : null;
			}
			set { sharedMaterial = m_Instance = value; }
		}

		internal virtual Mesh BoundsMesh { get { return null; } }

		public Bounds bounds
		{
			get
			{
				Mesh mesh = BoundsMesh;
				return mesh != null ? ToWorld(transform, mesh.bounds) : new Bounds(transform.position, Vector3.zero);
			}
		}

		// Local bounds carried into world space: the box around the eight transformed corners.
		internal static Bounds ToWorld(Transform t, Bounds local)
		{
			Vector3 min = local.min, max = local.max;
			Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
				world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
			return world;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Mesh BoundsMesh
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				return filter != null ? filter.sharedMesh : null;
			}
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];

		internal override Mesh BoundsMesh { get { return sharedMesh; } }
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Instance;

		public Mesh sharedMesh { get; set; }

		// Unity's instancing: the first read gives this filter its own copy of the shared mesh (or a new empty one).
		public Mesh mesh
		{
			get
			{
				if (m_Instance == null || sharedMesh != m_Instance)
				{
					m_Instance = sharedMesh != null ? Instantiate(sharedMesh) : new Mesh();
					sharedMesh = m_Instance;
				}
				return m_Instance;
			}
			set { sharedMesh = m_Instance = value; }
		}
	}
}

// Unity engine stand-in: UnityEngine.Mesh (vertex data and sub-mesh indices kept for real; arrays are copied in and out as Unity does).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology
	{
		Triangles = 0
	}

	public struct BoneWeight
	{
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color32[] m_Colors32 = new Color32[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		/// <summary>
		/// The setter is private here, unlike Unity, where bounds can be assigned; here it changes
		/// only through RecalculateBounds.
		/// </summary>
		public Bounds bounds { get; private set; }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = (Vector2[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = (Color32[])value.Clone(); } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = (BoneWeight[])value.Clone(); } }

		// All sub-meshes joined; setting makes a single sub-mesh and recalculates the bounds, as Unity does.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] indices in m_SubMeshes)
					all.AddRange(indices);
				return all.ToArray();
			}
			set
			{
				m_SubMeshes = new List<int[]> { (int[])value.Clone() };
				RecalculateBounds();
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > value)
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value)
					m_SubMeshes.Add(new int[0]);
			}
		}

		/// <summary>
		/// The topology argument is ignored. Unity stores the topology with each sub-mesh and does
		/// not grow the sub-mesh list for an index past subMeshCount, as this stub does.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh >= m_SubMeshes.Count)
				subMeshCount = submesh + 1;
			m_SubMeshes[submesh] = (int[])indices.Clone();
			RecalculateBounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// A hint for the GPU upload.
		public void MarkDynamic()
		{
		}
	}
}

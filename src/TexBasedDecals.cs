using System;
using System.Collections.Generic;
using UnityEngine;

// Stickers baked into a texture in the kit's UV space: each decal is a projection (ProjTM, world to
// clip space) of a sticker picture, drawn into every triangle of the meshes that it falls on. The
// kit's sticker materials read the texture (m_RTex) as their decal layer.
public class TexBasedDecals : MonoBehaviour
{
	public interface ITextureProvider
	{
		Texture2D GetTexture(string textureName);
	}

	public struct S_DecalMesh
	{
		public Mesh Mesh;
		public Matrix4x4 LocalToWorldMatrix;
		public int MaterialIndex;
		public Color Color;
	}

	public struct S_Decal
	{
		public string TexName;
		public Matrix4x4 ProjTM;
		public Color Color;
		// Erases what decals before it drew.
		public bool IsRubber;
		// Only faces turned towards the projector get it.
		public bool EnableBFCulling;
		// Only the surface nearest to the projector gets it.
		public bool EnableDepthTest;
		public object UserData;
		public bool Enabled;
	}

	private const int DepthGridSize = 128;
	private const float DepthTolerance = 0.01f;
	private const int PickSteps = 64;
	private const float PickAlpha = 0.1f;

	public RenderTexture m_RTex;

	private readonly List<S_Decal> m_Decals = new List<S_Decal>();
	private Texture2D m_Bake;

	public void InsertDecal(S_Decal decal)
	{
		m_Decals.Add(decal);
	}

	public void Clear()
	{
		m_Decals.Clear();
	}

	public S_Decal GetDecal(int index)
	{
		return m_Decals[index];
	}

	public void UpdateTexture(ITextureProvider provider, S_DecalMesh[] meshes)
	{
		if (m_RTex == null || meshes == null)
		{
			return;
		}

		int width = m_RTex.width;
		int height = m_RTex.height;
		if (m_Bake == null || m_Bake.width != width || m_Bake.height != height)
		{
			Destroy(m_Bake);
			m_Bake = new Texture2D(width, height, TextureFormat.ARGB32, false);
		}

		Color[] pixels = new Color[width * height];
		for (int i = 0; i < m_Decals.Count; i++)
		{
			S_Decal decal = m_Decals[i];
			Texture2D texture = decal.Enabled ? provider.GetTexture(decal.TexName) : null;
			if (texture == null)
			{
				continue;
			}

			float[] depth = decal.EnableDepthTest ? DepthGrid(decal, meshes) : null;
			for (int m = 0; m < meshes.Length; m++)
			{
				BakeMesh(decal, texture, meshes[m], depth, pixels, width, height);
			}
		}

		m_Bake.SetPixels(pixels);
		m_Bake.Apply();
		Graphics.Blit(m_Bake, m_RTex);
	}

	// The decal seen first along the pick projector's axis (pickTM: world to its clip space) where its
	// picture is not clear; -1 when none. Only decals that reach one of the meshes count.
	public int PickNearestDecal(Matrix4x4 pickTM, ITextureProvider provider, S_DecalMesh[] meshes)
	{
		if (meshes == null || meshes.Length == 0)
		{
			return -1;
		}

		Matrix4x4 inverse = pickTM.inverse;
		Vector3 near = inverse.MultiplyPoint(new Vector3(0f, 0f, -1f));
		Vector3 far = inverse.MultiplyPoint(new Vector3(0f, 0f, 1f));

		int nearest = -1;
		int nearestStep = PickSteps + 1;
		for (int i = 0; i < m_Decals.Count; i++)
		{
			S_Decal decal = m_Decals[i];
			Texture2D texture = provider.GetTexture(decal.TexName);
			if (texture == null || !ReachesMeshes(decal, meshes))
			{
				continue;
			}

			for (int step = 0; step <= PickSteps && step < nearestStep; step++)
			{
				Vector3 clip = decal.ProjTM.MultiplyPoint(Vector3.Lerp(near, far, (float)step / PickSteps));
				if (Inside(clip) && texture.GetPixelBilinear(clip.x * 0.5f + 0.5f, clip.y * 0.5f + 0.5f).a > PickAlpha)
				{
					nearest = i;
					nearestStep = step;
				}
			}
		}

		return nearest;
	}

	private void OnDestroy()
	{
		Destroy(m_Bake);
	}

	// Draws the decal into the mesh's triangles, walking them in UV space.
	private static void BakeMesh(S_Decal decal, Texture2D texture, S_DecalMesh decalMesh, float[] depth, Color[] pixels, int width, int height)
	{
		if (decalMesh.Mesh == null)
		{
			return;
		}

		Vector3[] vertices = decalMesh.Mesh.vertices;
		Vector2[] uvs = decalMesh.Mesh.uv;
		int[] triangles = decalMesh.Mesh.triangles;
		if (uvs.Length != vertices.Length)
		{
			return;
		}

		Matrix4x4 toClip = decal.ProjTM * decalMesh.LocalToWorldMatrix;
		Vector3[] clip = new Vector3[vertices.Length];
		for (int v = 0; v < vertices.Length; v++)
		{
			clip[v] = toClip.MultiplyPoint(vertices[v]);
		}

		for (int t = 0; t + 2 < triangles.Length; t += 3)
		{
			Vector3 c0 = clip[triangles[t]], c1 = clip[triangles[t + 1]], c2 = clip[triangles[t + 2]];
			if (Outside(c0, c1, c2) || (decal.EnableBFCulling && !FacesProjector(c0, c1, c2)))
			{
				continue;
			}

			Rasterize(Scale(uvs[triangles[t]], width, height), Scale(uvs[triangles[t + 1]], width, height),
				Scale(uvs[triangles[t + 2]], width, height), width, height, (x, y, w) =>
			{
				Vector3 c = c0 * w.x + c1 * w.y + c2 * w.z;
				if (!Inside(c) || (depth != null && c.z > DepthAt(depth, c) + DepthTolerance))
				{
					return;
				}

				Color sample = texture.GetPixelBilinear(c.x * 0.5f + 0.5f, c.y * 0.5f + 0.5f);
				int index = y * width + x;
				if (decal.IsRubber)
				{
					pixels[index] = Color.Lerp(pixels[index], Color.clear, sample.a);
				}
				else
				{
					Color color = sample * decal.Color;
					color.a = 1f;
					pixels[index] = Color.Lerp(pixels[index], color, sample.a);
				}
			});
		}
	}

	// The nearest depth under each cell of the projection, over all meshes.
	private static float[] DepthGrid(S_Decal decal, S_DecalMesh[] meshes)
	{
		float[] depth = new float[DepthGridSize * DepthGridSize];
		for (int i = 0; i < depth.Length; i++)
		{
			depth[i] = float.MaxValue;
		}

		for (int m = 0; m < meshes.Length; m++)
		{
			if (meshes[m].Mesh == null)
			{
				continue;
			}

			Matrix4x4 toClip = decal.ProjTM * meshes[m].LocalToWorldMatrix;
			Vector3[] vertices = meshes[m].Mesh.vertices;
			int[] triangles = meshes[m].Mesh.triangles;
			for (int t = 0; t + 2 < triangles.Length; t += 3)
			{
				Vector3 c0 = toClip.MultiplyPoint(vertices[triangles[t]]);
				Vector3 c1 = toClip.MultiplyPoint(vertices[triangles[t + 1]]);
				Vector3 c2 = toClip.MultiplyPoint(vertices[triangles[t + 2]]);
				if (!Outside(c0, c1, c2))
				{
					RasterizeDepth(c0, c1, c2, depth);
				}
			}
		}

		return depth;
	}

	private static void RasterizeDepth(Vector3 c0, Vector3 c1, Vector3 c2, float[] depth)
	{
		Rasterize(Cell(c0), Cell(c1), Cell(c2), DepthGridSize, DepthGridSize, (x, y, w) =>
		{
			int index = y * DepthGridSize + x;
			depth[index] = Mathf.Min(depth[index], c0.z * w.x + c1.z * w.y + c2.z * w.z);
		});
	}

	// Calls pixel with each cell of the grid whose centre lies in the triangle, and the centre's weights
	// of the three corners.
	private static void Rasterize(Vector2 p0, Vector2 p1, Vector2 p2, int width, int height, Action<int, int, Vector3> pixel)
	{
		float area = Cross(p1 - p0, p2 - p0);
		if (Mathf.Abs(area) < 1e-6f)
		{
			return;
		}

		int xMin = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(p0.x, Mathf.Min(p1.x, p2.x))));
		int xMax = Mathf.Min(width - 1, Mathf.CeilToInt(Mathf.Max(p0.x, Mathf.Max(p1.x, p2.x))));
		int yMin = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(p0.y, Mathf.Min(p1.y, p2.y))));
		int yMax = Mathf.Min(height - 1, Mathf.CeilToInt(Mathf.Max(p0.y, Mathf.Max(p1.y, p2.y))));

		for (int y = yMin; y <= yMax; y++)
		{
			for (int x = xMin; x <= xMax; x++)
			{
				Vector2 p = new Vector2(x + 0.5f, y + 0.5f);
				float w0 = Cross(p1 - p, p2 - p) / area;
				float w1 = Cross(p2 - p, p0 - p) / area;
				float w2 = 1f - w0 - w1;
				if (w0 >= 0f && w1 >= 0f && w2 >= 0f)
				{
					pixel(x, y, new Vector3(w0, w1, w2));
				}
			}
		}
	}

	private static float DepthAt(float[] depth, Vector3 clip)
	{
		Vector2 cell = Cell(clip);
		int x = Mathf.Clamp((int)cell.x, 0, DepthGridSize - 1);
		int y = Mathf.Clamp((int)cell.y, 0, DepthGridSize - 1);
		return depth[y * DepthGridSize + x];
	}

	// A decal reaches a mesh when a corner of the mesh's world box lies in its projection, or the
	// projection's middle lies in the box.
	private static bool ReachesMeshes(S_Decal decal, S_DecalMesh[] meshes)
	{
		Vector3 centre = decal.ProjTM.inverse.MultiplyPoint(Vector3.zero);
		for (int m = 0; m < meshes.Length; m++)
		{
			if (meshes[m].Mesh == null)
			{
				continue;
			}

			Bounds local = meshes[m].Mesh.bounds;
			Bounds world = TelrotroUtils.ComputeBoundsOfAABB(local, meshes[m].LocalToWorldMatrix);
			if (world.Contains(centre))
			{
				return true;
			}

			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? world.max.x : world.min.x, (i & 2) != 0 ? world.max.y : world.min.y, (i & 4) != 0 ? world.max.z : world.min.z);
				if (Inside(decal.ProjTM.MultiplyPoint(corner)))
				{
					return true;
				}
			}
		}
		return false;
	}

	private static bool Inside(Vector3 clip)
	{
		return clip.x >= -1f && clip.x <= 1f && clip.y >= -1f && clip.y <= 1f && clip.z >= -1f && clip.z <= 1f;
	}

	// All three corners beyond the same side of the projection.
	private static bool Outside(Vector3 c0, Vector3 c1, Vector3 c2)
	{
		return (c0.x < -1f && c1.x < -1f && c2.x < -1f) || (c0.x > 1f && c1.x > 1f && c2.x > 1f)
			|| (c0.y < -1f && c1.y < -1f && c2.y < -1f) || (c0.y > 1f && c1.y > 1f && c2.y > 1f)
			|| (c0.z < -1f && c1.z < -1f && c2.z < -1f) || (c0.z > 1f && c1.z > 1f && c2.z > 1f);
	}

	// Front faces wind clockwise as the projector sees them.
	private static bool FacesProjector(Vector3 c0, Vector3 c1, Vector3 c2)
	{
		return Cross(c1 - c0, c2 - c0) < 0f;
	}

	private static Vector2 Cell(Vector3 clip)
	{
		return new Vector2((clip.x * 0.5f + 0.5f) * DepthGridSize, (clip.y * 0.5f + 0.5f) * DepthGridSize);
	}

	private static Vector2 Scale(Vector2 uv, int width, int height)
	{
		return new Vector2(uv.x * width, uv.y * height);
	}

	private static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}
}

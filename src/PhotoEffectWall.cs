/*
 * Builds a quad that fills the orthographic view of the photo camera. Each Render call draws one
 * material pass into a target texture by assigning the material to the quad and the target to the
 * camera. Initialize must run before Render, because it stores the camera. The material assigned
 * in Render stays on the renderer after the call.
 */
using UnityEngine;

public class PhotoEffectWall : MonoBehaviour
{
	private Camera photoEffectCamera;

	public void Initialize(Camera effectCamera)
	{
		photoEffectCamera = effectCamera;
		photoEffectCamera.aspect = ItemPhoto.screenAspectRatio;
		float dist = 1f;
		// Placed one unit in front of the camera's world position, though assigned as a local
		// position.
		transform.localPosition = photoEffectCamera.transform.position + Vector3.forward * dist;
		transform.localEulerAngles = Vector3.zero;
		// The result depends only on the camera: half height is orthographicSize and half width is
		// that times aspect, e.g. size 5 and aspect 1.6 give halves of 8 and 5.
		Vector3 point = ScreenToPlane2D(new Vector2(1f, 1f), dist);
		float halfWidth = point.x;
		float halfHeight = point.y;
		float width = halfWidth * 2f;
		float height = halfHeight * 2f;

		// DRAW QUAD
		Vector3[] verticies = new Vector3[4];
		verticies[0] = new Vector3(-halfWidth, -halfHeight);
		verticies[1] = new Vector3(halfWidth, -halfHeight);
		verticies[2] = new Vector3(halfWidth, halfHeight);
		verticies[3] = new Vector3(-halfWidth, halfHeight);

		int[] tri = new int[6];
		tri[0] = 0;
		tri[1] = 3;
		tri[2] = 1;
		tri[3] = 1;
		tri[4] = 3;
		tri[5] = 2;

		BookHelper.RevertTriangles(tri);
		Vector3[] normals = new Vector3[verticies.Length];
		for (int i = 0, c = normals.Length; i < c; ++i)
		{
			// Normals face −z, toward the camera.
			normals[i] = new Vector3(0f, 0f, -1f);
		}
		
		Vector4[] tangents = new Vector4[verticies.Length];
		for (int i = 0, c = tangents.Length; i < c; ++i)
		{
			tangents[i] = new Vector4(1f, 0f, 0f, -1f);
		}
		
		Vector2[] uvs = new Vector2[verticies.Length];
		for (int i = 0, c = uvs.Length; i < c; ++i)
		{
			Vector3 v = verticies[i];
			Vector2 uv = uvs[i];
			// Maps corners to 0–1, e.g. (−halfWidth, −halfHeight) gives (0, 0) and (halfWidth,
			// halfHeight) gives (1, 1).
			uv.x = (v.x + halfWidth) / width;
			uv.y = (v.y + halfHeight) / height;
			uvs[i] = uv;
		}

		Mesh mesh = new Mesh();
		mesh.vertices = verticies;
		mesh.triangles = tri;
		mesh.tangents = tangents;
		mesh.normals = normals;
		mesh.uv = uvs;
		mesh.name = "PhotoEffectWall";
		mesh.RecalculateBounds();
		
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.mesh = mesh;
	}

	public void Render(Material material, Texture sourceTexture, RenderTexture targetTexture, float explicitAspectRatio = -1f)
	{
		// Because sharedMaterial is assigned, SetTexture writes into that material itself; a null
		// source leaves its existing _MainTex in place.
		GetComponent<Renderer>().sharedMaterial = material;
		if (null != sourceTexture)
		{
			GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", sourceTexture);
		}
		
		photoEffectCamera.targetTexture = targetTexture;
		// The viewport covers the whole target.
		photoEffectCamera.pixelRect = new Rect(0f, 0f, (float)targetTexture.width, (float)targetTexture.height);
		// A different aspect changes how much horizontal extent the camera sees relative to the
		// quad sized at Initialize.
		photoEffectCamera.aspect = (0f > explicitAspectRatio) ? ItemPhoto.screenAspectRatio : explicitAspectRatio;
		photoEffectCamera.Render();
	}

	private Vector3 ScreenToPlane2D(Vector2 inPointOnScreen, float distanceFromCamera)
	{
		Vector3 point = new Vector3(photoEffectCamera.orthographicSize, photoEffectCamera.orthographicSize);
		point.x *= photoEffectCamera.aspect;
		return point;
	}
}

/*
 * Distorts the camera image by drawing it as a texture on a screen-covering grid mesh, whose
 * vertices the shader moves using frequency and amplitude values. Awake builds the grid once and
 * binds the material reference it has then. Each OnRenderImage passes the source texture, aspect
 * data and wave parameters to the material and draws the grid into the destination. Without a
 * material the frame is copied unchanged.
 */
using UnityEngine;

[AddComponentMenu ("Image Effects/Underwater FX")]
public class UnderwaterFX : ImageEffectBase {
	UnityEngine.MeshFilter m_MeshFilter;
	UnityEngine.MeshRenderer m_MeshRenderer;
	UnityEngine.Mesh m_Mesh;
	UnityEngine.GameObject m_GameObj;
	/// <summary>
	/// Grid size in vertices; 30 by 25 gives 750 vertices and 29*24*2 = 1392 triangles, read only
	/// when Awake builds the mesh.
	/// </summary>
	int m_ScreenGridXRes = 30;
	int m_ScreenGridYRes = 25;
	
	/// <summary>
	/// Packed with m_Amplitude into _Params as (freq.x, freq.y, amp.x, amp.y).
	/// </summary>
	public Vector2 m_Freq = new Vector2(10.0f, 13.0f);
	public Vector2 m_Amplitude = new Vector2(0.02f, 0.03f);
	
	void Awake(){
		InitMeshes();
	}
	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// Just do a blit if we're lacking something
		if (!material) {
			Graphics.Blit (source, destination);
			return;
		}
	
		// DrawMeshNow draws into the active target, so the previous target is saved and restored
		// afterwards.
		RenderTexture prevActive = RenderTexture.active;
		RenderTexture.active = destination;
		
		Vector4 uvOffsAndScale = Vector4.zero;
		Vector4 paramsScaleFactor = Vector4.zero;
		
		//see comments in the shader, these are needed to keep the aspect
		uvOffsAndScale.x = (0.5f / source.width);
		uvOffsAndScale.y = (0.5f / source.height);
		uvOffsAndScale.z = 1.0f;
		// Height over width, e.g. 1080/1920 = 0.5625.
		uvOffsAndScale.w = (float)source.height / (float)source.width;
		
		paramsScaleFactor.x = m_Freq.x;
		paramsScaleFactor.y = m_Freq.y;
		paramsScaleFactor.z = m_Amplitude.x;
		paramsScaleFactor.w = m_Amplitude.y;
		
		material.mainTexture = source;
		material.SetVector("_UVOffsAndAspectScale", uvOffsAndScale);
		material.SetVector("_Params", paramsScaleFactor);
		
		material.SetPass(0);
		
		Graphics.DrawMeshNow(m_Mesh, Matrix4x4.identity);
		
		RenderTexture.active = prevActive;
	}
	
	private bool InitMeshes(){
		//create a grid of vertices (each connected to it's 4 neighbors), we'll move these around in the vertex shader to create the fishy-eye effect
		m_GameObj = new GameObject();
		m_MeshFilter = m_GameObj.AddComponent<MeshFilter>();
		m_MeshRenderer = m_GameObj.AddComponent<MeshRenderer>();
		m_MeshRenderer.material = material;
		m_MeshRenderer.enabled = true;
		m_MeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		m_MeshRenderer.receiveShadows = false;
		m_Mesh = m_MeshFilter.mesh;
		
		int numVertices = m_ScreenGridXRes * m_ScreenGridYRes;
		// Counts triangles; the index array below holds three entries for each.
		int numIndices = ((m_ScreenGridXRes-1) * (m_ScreenGridYRes-1)) * 2; //2 triangles per grid cell
		
		UnityEngine.Vector3[] vertices = new UnityEngine.Vector3[numVertices];
		UnityEngine.Vector2[] uvs = new UnityEngine.Vector2[numVertices];
		int[] indices = new int[numIndices*3];
		
		for(int j=0; j<m_ScreenGridYRes; j++){
			for(int jj=0; jj<m_ScreenGridXRes; jj++){
				// Row-major index, e.g. row 1, column 2 gives 1*30+2 = 32.
				int index = j * m_ScreenGridXRes + jj;
				vertices[index].x = (float)jj / (float)(m_ScreenGridXRes-1);
				vertices[index].y = (float)j / (float)(m_ScreenGridYRes-1);
				vertices[index].z = 0.0f;
				uvs[index].x = vertices[index].x;
				uvs[index].y = vertices[index].y;
			}
		}
		
		int addr = 0;
		for(int j=0; j<m_ScreenGridYRes-1; j++){
			for(int jj=0; jj<m_ScreenGridXRes-1; jj++){
				// a, b, c and d are a cell's corners in the order (jj,j), (jj+1,j), (jj+1,j+1),
				// (jj,j+1); both triangles share the d-b diagonal.
				int a = jj + j * m_ScreenGridXRes;
				int b = (jj + 1) + j * m_ScreenGridXRes;
				int c = (jj + 1) + (j + 1) * m_ScreenGridXRes;
				int d = jj + (j + 1) * m_ScreenGridXRes;
			
				//A
				indices[addr++] = d;
				indices[addr++] = b;
				indices[addr++] = a;
			
				//B
				indices[addr++] = d;
				indices[addr++] = c;
				indices[addr++] = b;
			}
		}
		
		m_Mesh.vertices = vertices;
		m_Mesh.uv = uvs;
		m_Mesh.triangles = indices;
		m_Mesh.name = "screenspace grid";
		
		
		return true;
	}
}

/*
 * A border step that lays a texture over the photo at a set strength, using a private copy of a
 * loaded material that it queues for rendering.
 */
using UnityEngine;

public class PhotoBorderProcedureOverlayTexture : PhotoBorderProcedureBase {

	#region SERIALIZE FIELDS

	public Texture2D m_OverlayTexture;

	/// <summary>
	/// Percent strength; PreparePXShader scales it to 0–1 for the shader.
	/// </summary>
	[Range (0.0f, 100.0f)]
	public float m_OverlayIntensity;

	#endregion

	#region PRIVATE MEMBERS

	private Material			m_Material;

	#endregion

	#region PROPERTIES

	static private string
		materialResourcePath {
		get { return "Materials/PhotoEditor/PhotoEffects/"; }
	}

	#endregion

	#region EVENTS AND METHODS

	/// <summary>
	/// If the material does not exist yet, this call only creates it and queues nothing; Start
	/// normally creates it first.
	/// </summary>
	public override void ProcessBorder () {
		if (null == m_Material) {
			Material _material = Resources.Load (materialResourcePath + "PhotoEffectOverlayTexture", typeof(Material)) as Material;
			m_Material = Instantiate (_material) as Material;
			Resources.UnloadAsset (_material);
		} else {
			PreparePXShader ();
			PhotoEditor.Instance.photoRenderManager.AddRenderCommand (m_Material);
		}
	}

	/// <summary>
	/// Instantiate copies the loaded material so that this component's texture and intensity stay
	/// private; the loaded asset is then unloaded.
	/// </summary>
	private void Start() {
		if (null == m_Material) {
			Material _material = Resources.Load(materialResourcePath + "PhotoEffectOverlayTexture", typeof(Material)) as Material;
			m_Material = Instantiate(_material) as Material;
			Resources.UnloadAsset(_material);
		}
	}

	private void PreparePXShader() {
		m_Material.SetTexture ("_OverlayTex", m_OverlayTexture);
		// For example, an intensity of 50 is sent as 0.5.
		m_Material.SetFloat ("_OverlayIntensity", m_OverlayIntensity * 0.01f);
	}

	#endregion

}

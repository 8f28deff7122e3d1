/*
 * A plain rectangular frame step that sets colour and thickness on a private material copy and
 * queues it for rendering.
 */
using UnityEngine;

public class PhotoBorderProcedureSimpleRect : PhotoBorderProcedureBase {

	#region SERIALIZE FIELDS

	[Range (0.0f, 5.0f)]
	public float
					m_Size;

	public Color	m_Color;

	#endregion

	#region PRIVATE MEMBERS

	private Material m_Material;

	#endregion

	#region PROPERTIES

	static private string
		materialResourcePath {
		get { return "Materials/PhotoEditor/PhotoBorders/"; }
	}

	#endregion

	#region EVENTS AND METHODS

	/// <summary>
	/// Instantiate makes a private copy, so per-component settings never change the shared asset,
	/// which is then unloaded.
	/// </summary>
	private void Start() {
		if (null == m_Material) {
			Material _material = Resources.Load(materialResourcePath + "PhotoBorderSimpleRect", typeof(Material)) as Material;
			m_Material = Instantiate(_material) as Material;
			Resources.UnloadAsset(_material);
		}
	}

	/// <summary>
	/// If the material does not exist yet, this call only creates it and queues nothing; later
	/// calls set the parameters and queue it.
	/// </summary>
	public override void ProcessBorder() {
		if (null == m_Material) {
			Material _material = Resources.Load(materialResourcePath + "PhotoBorderSimpleRect", typeof(Material)) as Material;
			m_Material = Instantiate(_material) as Material;
			Resources.UnloadAsset(_material);
		} else {
			PreparePXShader();
			PhotoEditor.Instance.photoRenderManager.AddRenderCommand(m_Material);
		}
	}

	private void PreparePXShader() {
		m_Material.SetColor("_Color", m_Color);
		// Size 0–5 becomes 0–0.05; for example, 2.5 becomes 0.025.
		m_Material.SetFloat("_Border", m_Size * 0.01f);
	}

	#endregion

}

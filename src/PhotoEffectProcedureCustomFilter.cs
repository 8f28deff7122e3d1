/*
 * Queues a filter pass with three kernel rows and a percentage intensity. The default rows add up
 * to 1 (−3 + 7 − 3), so flat areas keep their brightness.
 */
using UnityEngine;

public class PhotoEffectProcedureCustomFilter : PhotoEffectProcedureBase
{
	public Vector3 m_Line0 = new Vector3(-1f, -1f, -1f);
	public Vector3 m_Line1 = new Vector3(-1f, 9f, -1f);
	public Vector3 m_Line2 = new Vector3(-1f, -1f, -1f);

	private Material m_Material;
	[Range(0f, 100f)] public float m_Intensity = 100f;

	private static string materialResourcePath { get { return "Materials/PhotoEditor/PhotoEffects/"; } }

	public override void ProcessEffect()
	{
		PreparePXShader();
		PhotoEditor.Instance.photoRenderManager.AddRenderCommand(m_Material);
	}

	private void Start()
	{
		if (null == m_Material)
		{
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectCustomFilter", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void PreparePXShader()
	{
		// Each row is sent as a Vector4 with w fixed at 1.
		m_Material.SetVector("_Vector0", new Vector4(m_Line0.x, m_Line0.y, m_Line0.z, 1f));
		m_Material.SetVector("_Vector1", new Vector4(m_Line1.x, m_Line1.y, m_Line1.z, 1f));
		m_Material.SetVector("_Vector2", new Vector4(m_Line2.x, m_Line2.y, m_Line2.z, 1f));
		
		// Percentage converted to 0–1.
		m_Material.SetFloat("_Intensity", m_Intensity * 0.01f);
	}
}

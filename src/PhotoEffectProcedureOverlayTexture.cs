/*
 * Queues a pass that blends m_OverlayTexture over the image, with the intensity converted from a
 * percentage to 0–1.
 */
using UnityEngine;

public class PhotoEffectProcedureOverlayTexture : PhotoEffectProcedureBase
{
	public Texture2D m_OverlayTexture;
	[Range(0f, 100f)] public float m_OverlayIntensity;
	
	private Material m_Material;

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
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectOverlayTexture", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void PreparePXShader()
	{
		m_Material.SetTexture("_OverlayTex", m_OverlayTexture);
		m_Material.SetFloat("_OverlayIntensity", m_OverlayIntensity * 0.01f);
	}
}

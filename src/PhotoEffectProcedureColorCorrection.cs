/*
 * Queues a colour-correction pass whose material receives per-channel offsets given in 0–255
 * units.
 */
using UnityEngine;

public class PhotoEffectProcedureColorCorrection : PhotoEffectProcedureBase
{
	[Range(-256f, 256f)] public int m_ColorCorrectionR_Offset;
	[Range(-256f, 256f)] public int m_ColorCorrectionG_Offset;
	[Range(-256f, 256f)] public int m_ColorCorrectionB_Offset;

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
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectColorCorrection", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void PreparePXShader()
	{
		// Offsets are converted to the 0–1 colour scale, e.g. +51 becomes 0.2; the allowed ±256
		// slightly exceeds 1.
		m_Material.SetVector("_ColorCorrection", new Vector4(m_ColorCorrectionR_Offset / 255f, m_ColorCorrectionG_Offset / 255f, m_ColorCorrectionB_Offset / 255f, 0));
	}
}

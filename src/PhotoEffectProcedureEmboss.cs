/*
 * Queues an emboss pass with the integer X and Y shifts (1–10) passed to the shader as floats.
 */
using UnityEngine;

public class PhotoEffectProcedureEmboss : PhotoEffectProcedureBase
{
	private Material m_Material;

	[Range(1, 10)] public int m_EmbossShiftX = 1;
	[Range(1, 10)] public int m_EmbossShiftY = 1;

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
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectEmboss", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void PreparePXShader()
	{
		float shiftX = m_EmbossShiftX;
		float shiftY = m_EmbossShiftY;
		m_Material.SetVector("_EmbossShift", new Vector4(shiftX, shiftY, 0f, 0f));
	}
}

/*
 * Queues a contrast pass whose factor is derived from a percentage intensity.
 */
using UnityEngine;

public class PhotoEffectProcedureContrast : PhotoEffectProcedureBase
{
	[Range(-100f, 100f)] public float m_ContrastIntensity;
	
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
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectContrast", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void PreparePXShader()
	{
		// Maps −100…100 to a factor of 0…2, e.g. 0 gives 1 and 50 gives 1.5.
		m_Material.SetFloat("_Contrast", (100f + m_ContrastIntensity) / 100f);
	}
}

/*
 * Grayscale pass that queues a private copy of the BW material with the per-channel weights in
 * _Ratios.
 */
using UnityEngine;

public class PhotoEffectProcedureBW : PhotoEffectProcedureBase
{
	private Material m_Material;
	[Range(0f, 1f)] public float m_WeightR = 0.333333f;
	[Range(0f, 1f)] public float m_WeightG = 0.333333f;
	[Range(0f, 1f)] public float m_WeightB = 0.333333f;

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
			// Loads the asset, keeps an instantiated copy, then unloads the asset; the copy is
			// what gets queued.
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectBW", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void Update()
	{
		// Normalises the weights to sum 1 every frame, e.g. 0.5, 0.5, 0.5 becomes 0.333 each; all
		// zeros stay zero.
		float sum = m_WeightR + m_WeightG + m_WeightB;
		if (sum > 0f)
		{
			m_WeightR = m_WeightR / sum;
			m_WeightG = m_WeightG / sum;
			m_WeightB = m_WeightB / sum;
		}
	}

	private void PreparePXShader()
	{
		m_Material.SetVector("_Ratios", new Vector4(m_WeightR, m_WeightG, m_WeightB, 0f));
	}
}

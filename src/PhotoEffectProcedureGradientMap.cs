/*
 * Queues a gradient-map pass. Each call rebuilds a 256-entry colour ramp from two or three colours
 * and uploads it into a reused 256×1 texture. One of two shader keywords is chosen by
 * m_UseSeparateColors, and the intensity is passed as a 0–1 fraction.
 */
using UnityEngine;

public class PhotoEffectProcedureGradientMap : PhotoEffectProcedureBase
{
	public bool m_Use3GradientColors = false;
	public bool m_UseSeparateColors = false;
	[Range(0f, 100f)] public float m_GradientIntensity;
	public Color m_GradientColorLeft = Color.blue;
	public Color m_GradientColorRight = Color.green;
	public Color m_GradientColorMid = Color.yellow;
	
	private Material m_Material;
	private Texture2D gradientTexture;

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
			Material materialAsset = Resources.Load(materialResourcePath + "PhotoEffectGradientMap", typeof(Material)) as Material;
			m_Material = Instantiate(materialAsset) as Material;
			Resources.UnloadAsset(materialAsset);
		}
	}

	private void PreparePXShader()
	{
		// Both keywords are cleared first so exactly one stays enabled.
		m_Material.DisableKeyword("USE_GRADIENT_MAP_SINGLE");
		m_Material.DisableKeyword("USE_GRADIENT_MAP_MULTI");
		if (m_UseSeparateColors)
		{
			m_Material.EnableKeyword("USE_GRADIENT_MAP_MULTI");
		} else {
			m_Material.EnableKeyword("USE_GRADIENT_MAP_SINGLE");
		}
		Color[] gradient = new Color[256];
		ComputeGradient(gradient);
		// Created once and reused by later calls; clamping keeps lookups at the ends from
		// wrapping.
		if (null == gradientTexture)
		{
			gradientTexture = new Texture2D(256, 1);
			gradientTexture.name = "ProcedureGradientMap - gradient";
			gradientTexture.wrapMode = TextureWrapMode.Clamp;
		}
		gradientTexture.SetPixels(gradient);
		// Apply uploads the new pixels before the material uses them.
		gradientTexture.Apply();
		m_Material.SetTexture("_GradientTex", gradientTexture);
		m_Material.SetFloat("_GradientIntensity", m_GradientIntensity * 0.01f);
	}

	private void ComputeGradient(Color[] gradient)
	{
		if (m_Use3GradientColors)
		{
			float step = 0f;
			// 0.0078125 is 1/128, so each half runs from 0 to 127/128; index 127 is still 1/128
			// Left, and index 128 is exactly Mid.
			for (int i = 0; i < 128; ++i, step += 0.0078125f)
			{
				gradient[i] = m_GradientColorLeft * (1f - step) + m_GradientColorMid * step;
			}
			step = 0f;
			for (int i = 0; i < 128; ++i, step += 0.0078125f)
			{
				gradient[i + 128] = m_GradientColorMid * (1f - step) + m_GradientColorRight * step;
			}
		} else {
			float step = 0f;
			// 0.00390625 is 1/256, so the last entry is 255/256 Right and the right colour is
			// never reached exactly.
			for (int i = 0; i < 256; ++i, step += 0.00390625f)
			{
				gradient[i] = m_GradientColorLeft * (1f - step) + m_GradientColorRight * step;
			}
		}
	}
}

/*
 * Blurs the camera image by building a chain of successively halved copies, each made through a
 * five-tap blur material, then blending two neighbouring levels picked by m_BlurStrength through
 * the base class material. Awake must run before OnRenderImage, because it looks up the shaders
 * and creates the five-tap material.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/TALNOVIO blur")]
public class MFBlur : ImageEffectBase
{
	public float m_BlurStrength;

	Shader m_2TapBlurShader;
	Shader m_5TapBlurShader;

	Material m_BlurCone5TapMat;

	void Awake()
	{
		shader = Shader.Find("TALNOVIO/PostFX/Blur");

		m_5TapBlurShader = Shader.Find("TALNOVIO/PostFX/5TapBlur");
		m_2TapBlurShader = Shader.Find("TALNOVIO/PostFX/2TapBlur");
		
		m_BlurCone5TapMat = new Material(m_5TapBlurShader);
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination) 
	{
		int width = source.width;
		int height = source.height;

		int passes = 0;
		
		// Strengths below this threshold skip all work and copy the frame unchanged.
		if (m_BlurStrength < 0.0001f)
		{
			Graphics.Blit(source, destination);
			return;
		}		

		// Counts the levels whose halved size stays above 4 pixels on both axes; a 1024x768 source
		// stops at i=8, where 768>>8 is 3, giving 8 passes.
		for (int i=0; i<16; ++i)
		{
			if ((width>>i) <= 4 || (height>>i) <= 4) break;

			passes = i+1;
		}
		
		var rts = new RenderTexture[passes];
		bool fail = false;

		// Level 0 is the source itself, so it is never allocated or released here.
		rts[0] = source;

		for (int i=1; i<passes && !fail; ++i)
		{
			fail |= (rts[i] = RenderTexture.GetTemporary(width>>i, height>>i)) == null;
		}
			
		for (int i=0; i<passes-1; ++i) 
		{
			// One texel at level i, used to scale the tap offsets below.
			Vector4 size = new Vector4(1.0f/(width>>i), 1.0f/(height>>i), 0.0f, 0.0f);
			
			m_BlurCone5TapMat.SetVector("_UVOffs0", Vector4.zero);
			m_BlurCone5TapMat.SetVector("_UVOffs1", Vector4.Scale(new Vector4(+0.4f, -1.2f, 0.0f, 0.0f), size));
			m_BlurCone5TapMat.SetVector("_UVOffs2", Vector4.Scale(new Vector4(-0.4f, +1.2f, 0.0f, 0.0f), size));
			m_BlurCone5TapMat.SetVector("_UVOffs3", Vector4.Scale(new Vector4(-1.2f, -0.4f, 0.0f, 0.0f), size));
			m_BlurCone5TapMat.SetVector("_UVOffs4", Vector4.Scale(new Vector4(+1.2f, +0.4f, 0.0f, 0.0f), size));

			rts[i].filterMode = FilterMode.Bilinear;
			Graphics.Blit(rts[i], rts[i+1], m_BlurCone5TapMat);
		}
		
		// A strength of 0.5 with 8 passes gives 3.5, so level 3 is drawn with level 4 as _MainTex2
		// and 0.5 as the blend fraction.
		float clampedS = Math.Min(Math.Max(m_BlurStrength, 0.0f), 1.0f) * (passes - 1);
		int mipPasses = (int) Mathf.Floor(clampedS);

		material.SetVector ("_Params", new Vector4(clampedS - mipPasses, 0.0f, 0.0f, 0.0f));
		// The Min keeps the index in range when full strength selects the last level.
		material.SetTexture ("_MainTex2", rts [Math.Min (mipPasses + 1, passes - 1)]);

		if (mipPasses > 1)
		{
			// using this temp surface should hint TBDR GPUs to resolve from tile memory to VRAM at half the resolution

			RenderTexture temp = RenderTexture.GetTemporary(2 * rts[mipPasses].width, 2 * rts[mipPasses].height);
			
			if (temp)
			{
				Graphics.Blit (rts [mipPasses], temp, material);

				temp.filterMode = FilterMode.Bilinear;

				Graphics.Blit(temp, destination);

				RenderTexture.ReleaseTemporary(temp);
			}
			else
			{
				// fallback in case the temp RT allocation failed
				
				Graphics.Blit (rts [mipPasses], destination, material);

				Debug.LogWarning("Failed to allocate temporary RT - falling back to slow path");
			}			
		}
		else 
		{
			Graphics.Blit (rts [mipPasses], destination, material);			
		}

		for (int i=1; i<passes; ++i)
		{
			if (rts[i])
				RenderTexture.ReleaseTemporary(rts[i]);		
		}
	}
}

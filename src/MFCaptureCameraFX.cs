using UnityEngine;

[AddComponentMenu("")]
public sealed class MFCaptureCameraFX : MonoBehaviour
{
	/// <summary>
	/// Capture camera "in image effect" target texture
	/// </summary>
	public RenderTexture Target
	{
		get { return m_Target; }
		set
		{
			m_Target = value;
			SetEnabled();
		}
	}

	/// <summary>
	/// Material used for the final rendering
	/// </summary>
	/// <param name="material">Material.</param>
	/// <param name="pass">Pass.</param>
	public void SetBlitMaterial(Material material, int pass = -1)
	{
		m_BlitMaterial = material;
		// With no material the pass resets to -1, so a later material does not reuse a stale pass.
		m_BlitMaterialPass = material != null ? pass : -1;
	}

	void Start()
	{
		SetEnabled();
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// Copy image to device visible surface
		Graphics.Blit(source, destination);

		// The screen copy comes first, so the display still gets the image when no target is set.
		if (Target == null)
		{
			return;
		}

		RenderTexture input = source;

		// above resoluion passes
		for (int i = 0; i < m_TextureCache.Length; i++)
		{
			// Each step halves the gap to the target size. A 1920-wide source and 480-wide target
			// give 1200, then 840, then 480 in the final blit.
			var width = Target.width + (int)((input.width - Target.width) * 0.5f);
			var height = Target.height + (int)((input.height - Target.height) * 0.5f);

			var rt = RenderTexture.GetTemporary(width, height, Target.depth, Target.format);

			Graphics.Blit(input, rt);

			input = rt;
			m_TextureCache[i] = rt;
		}

		// to target resolution pass (with additional effect optinally)
		if (m_BlitMaterial != null)
		{
			Graphics.Blit(input, Target, m_BlitMaterial, m_BlitMaterialPass);
		}
		else
		{
			Graphics.Blit(input, Target);
		}

		for (int i = 0; i < m_TextureCache.Length; i++)
		{
			RenderTexture.ReleaseTemporary(m_TextureCache[i]);
			m_TextureCache[i] = null;
		}
	}

	void SetEnabled()
	{
		// The Target setter re-runs this, so assigning null disables the component.
		enabled = SystemInfo.supportsImageEffects && (Target != null);
	}

	RenderTexture m_Target;
	Material m_BlitMaterial;
	RenderTexture[] m_TextureCache = new RenderTexture[2];
	int m_BlitMaterialPass = -1;
}

/*
 * Applies a chain of material passes to an input photo, then copies the result into an optional
 * output texture. Callers set the input and output textures, queue materials with
 * AddRenderCommand, then call ExecuteRenderBatch. That method renders the first pass from the
 * input and each later pass from the previous pass's target, alternating between two shared render
 * textures. A last pass goes through the custom or print material into the output. Every pass is
 * drawn by PhotoEffectWall. After each batch the queue, output scale, ratio-correction global and
 * output material are reset, so per-batch settings must be made again before every run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotoEditorRenderManager : MonoBehaviour
{
	public Camera m_PhotoCamera;

	public Material m_TelrotroLogo;
	[Range(0f, 1f)] public float m_TelrotroLogoPosX;
	[Range(0f, 1f)] public float m_TelrotroLogoPosY;
	/// <summary>
	/// Scale is a percentage of the logo texture's pixel size, so 100 draws it at native size
	/// relative to the photo size.
	/// </summary>
	[Range(10, 1000)] public float m_TelrotroLogoScaleX = 100;
	[Range(10, 1000)] public float m_TelrotroLogoScaleY = 100;
	[Range(0f, 1f)] public float m_TelrotroLogoAlpha = 0.4f;
	public E_LogoAllign m_TelrotroLogoAllign = E_LogoAllign.Right;

	public Material m_ModelNameLogo;
	[Range(0f, 1f)] public float m_ModelNameLogoPosX;
	[Range(0f, 1f)] public float m_ModelNameLogoPosY;
	[Range(10, 1000)] public float m_ModelNameLogoScaleX = 100;
	[Range(10, 1000)] public float m_ModelNameLogoScaleY = 100;
	[Range(0f, 1f)] public float m_ModelNameLogoAlpha = 0.4f;
	public E_LogoAllign m_ModelNameLogoAllign = E_LogoAllign.Left;

	public bool m_RealtimeRender;

	/// <summary>
	/// Materials queued for the next ExecuteRenderBatch, run in insertion order; cleared at the end
	/// of every batch.
	/// </summary>
	private List<S_RenderCommand> m_RenderBatch;
	private Texture m_IntputTexture;
	private Texture m_OutputTexture;
	/// <summary>
	/// Static, so every Awake replaces the list and all instances then share the most recently
	/// created pair of photo-sized targets.
	/// </summary>
	private static List<RenderTexture> m_RenderTextures;
	/// <summary>
	/// Either 0 or 1: the render texture holding the latest pass result, which after a batch is the
	/// finished image.
	/// </summary>
	private int m_SourceRenderTextureIndex;
	private PhotoEffectWall m_PhotoWall;
	
	/// <summary>
	/// Private copy of the wall's material, used as the default final pass and restored after every
	/// batch.
	/// </summary>
	private Material m_PrintOutputMaterial;
	private Material m_CustomMaterial;

	private Material m_TelrotroLogoMaterial;

	private Material m_ModelNameMaterial;
	private string m_ModelNameTextureName;
	/// <summary>
	/// Assigning loads the named texture from Resources and positions the model-name logo;
	/// assigning null only releases the current texture.
	/// </summary>
	public string modelNameTextureName { get { return m_ModelNameTextureName; } set { SetModelNameLogoTextureName(value); } }
	private Texture m_ModelNameTexture;

	private static string nameLogoTextureResourcePath { get { return "Textures/ModelNameLogos/"; } }
	

	public void SetInputTexture(Texture inputTexture)
	{
		m_IntputTexture = inputTexture;
	}

	public void SetOutputTexture(Texture outputTexture)
	{
		m_OutputTexture = outputTexture;
	}

	/// <summary>
	/// Set before each batch: ExecuteRenderBatch resets the scale to 1 once it finishes.
	/// </summary>
	public void SetOutputScale(float scale)
	{
		m_PrintOutputMaterial.SetFloat("_Scale", scale);
	}

	/// <summary>
	/// Applies to the next batch only; afterwards the print output material is restored.
	/// </summary>
	public void SetOutputMaterial(Material mat)
	{
		m_CustomMaterial = mat;
	}

	public void AddRenderCommand(Material material)
	{
		m_RenderBatch.Add(new S_RenderCommand(material));
	}

	public void ExecuteRenderBatch(bool logos = true)
	{
		// A negative value makes the wall fall back to the screen aspect ratio.
		float explicitAspectRatio = -1f;
		// For square outputs the first pass gets an explicit aspect, e.g. photo size 1600×1000
		// with a 1000×1000 input gives 1.6 / 1 = 1.6.
		if (null != m_OutputTexture && m_OutputTexture.width == m_OutputTexture.height) {
			Shader.SetGlobalFloat("_TelrotroRatioCorrection", 2);
			explicitAspectRatio = (float)ItemPhoto.photoSizeX / (float)ItemPhoto.photoSizeY / ((float)m_IntputTexture.width / (float)m_IntputTexture.height);
		}
		if (logos)
		{
			// Recomputed here so the logo rectangle reflects the current input and output
			// textures, then queued last so it draws over every effect.
			SetTelrotroLogo();
			AddRenderCommand(m_TelrotroLogoMaterial);
		}
		m_SourceRenderTextureIndex = 0;
		// With an empty queue no pass runs, the index stays 0, and the output copy reads whatever
		// texture 0 last held.
		if (0 < m_RenderBatch.Count)
		{
			// Only the first pass reads the input texture and receives the explicit aspect ratio.
			m_PhotoWall.Render(m_RenderBatch[0].m_Material, m_IntputTexture, m_RenderTextures[m_SourceRenderTextureIndex], explicitAspectRatio);
			for (int i = 1, c = m_RenderBatch.Count; i < c; ++i)
			{
				// (index + 1) & 1 toggles between 0 and 1, so no pass reads and writes the same
				// texture; with three commands the passes go input→0, 0→1, 1→0, ending at index 0.
				int targetIndex = (m_SourceRenderTextureIndex + 1) & 1;
				m_PhotoWall.Render(m_RenderBatch[i].m_Material, m_RenderTextures[m_SourceRenderTextureIndex], m_RenderTextures[targetIndex]);
				m_SourceRenderTextureIndex = targetIndex;
			}
		}
		if (null != m_OutputTexture)
		{
			// The cast yields null when the output is not a RenderTexture.
			m_PhotoWall.Render(m_CustomMaterial, m_RenderTextures[m_SourceRenderTextureIndex], m_OutputTexture as RenderTexture);
		}
		m_RenderBatch.Clear();

		SetOutputScale(1.0f);
		Shader.SetGlobalFloat("_TelrotroRatioCorrection", 1);
		m_CustomMaterial = m_PrintOutputMaterial;
	}

	/// <summary>
	/// Meaningful after ExecuteRenderBatch: the final effect result before the output copy.
	/// </summary>
	public RenderTexture GetLastUsedRenderTarget()
	{
		return m_RenderTextures[m_SourceRenderTextureIndex];
	}

	private void Awake()
	{
		m_RenderBatch = new List<S_RenderCommand>();
		m_RenderTextures = new List<RenderTexture>();
		// Both targets have the photo size, no depth buffer and point filtering.
		m_RenderTextures.Add(new RenderTexture(ItemPhoto.photoSizeX, ItemPhoto.photoSizeY, 0, RenderTextureFormat.Default));
		m_RenderTextures.Add(new RenderTexture(ItemPhoto.photoSizeX, ItemPhoto.photoSizeY, 0, RenderTextureFormat.Default));
		m_RenderTextures[0].name = "EffectRenderTexture0";
		m_RenderTextures[1].name = "EffectRenderTexture1";
		m_RenderTextures[0].filterMode = FilterMode.Point;
		m_RenderTextures[1].filterMode = FilterMode.Point;
		m_RenderTextures[0].Create();
		m_RenderTextures[1].Create();

		m_PhotoWall = GetComponentInChildren<PhotoEffectWall>();
		if (null != m_PhotoWall)
		{
			m_PhotoWall.Initialize(m_PhotoCamera);

			// Instantiated so that setting _Scale changes a copy, not the wall's shared material
			// asset.
			m_PrintOutputMaterial = Instantiate(m_PhotoWall.GetComponent<Renderer>().sharedMaterial) as Material;
			m_CustomMaterial = m_PrintOutputMaterial;
		}

		// Copies keep per-instance rectangle and alpha values off the material assets.
		m_ModelNameMaterial = Instantiate(m_ModelNameLogo) as Material;
		m_TelrotroLogoMaterial = Instantiate(m_TelrotroLogo) as Material; 
		
		Shader.SetGlobalFloat("_TelrotroRatioCorrection", 1);
		// No input texture exists yet, so the aspect correction is 1 until ExecuteRenderBatch
		// recomputes it.
		SetTelrotroLogo();
	}

	private void OnDestroy()
	{
		// Goes through the setter, which unloads any loaded model-name texture.
		modelNameTextureName = null;
		if (null != m_RenderTextures[0])
		{
			Destroy(m_RenderTextures[0]);
		}
		if (null != m_RenderTextures[1])
		{
			Destroy(m_RenderTextures[1]);
		}
	}

	/// <summary>
	/// Unloads the previous texture first. If the new one cannot be loaded, the stored name is
	/// cleared, so the getter then returns null.
	/// </summary>
	private void SetModelNameLogoTextureName(string textureName)
	{
		if (null != m_ModelNameTexture)
		{
			Resources.UnloadAsset(m_ModelNameTexture);
		}
		m_ModelNameTextureName = textureName;

		if (null != m_ModelNameMaterial && textureName != null)
		{
			m_ModelNameTexture = Resources.Load(nameLogoTextureResourcePath + m_ModelNameTextureName, typeof(Texture)) as Texture;
			if (null != m_ModelNameTexture)
			{
				m_ModelNameMaterial.SetTexture("_LogoTex", m_ModelNameTexture);
				int textureWidth = m_ModelNameTexture.width;
				int textureHeight = m_ModelNameTexture.height;
				// Normalised width, e.g. a 200-pixel texture at scale 100 on a 1000-pixel-wide
				// photo gives 200 × 100 × 0.01 / 1000 = 0.2.
				float logoWidth = textureWidth * m_ModelNameLogoScaleX * 0.01f / ItemPhoto.photoSizeX;
				float logoHeight = textureHeight * m_ModelNameLogoScaleY * 0.01f / ItemPhoto.photoSizeY;
				Vector4 rect = Vector4.zero;
				// Right alignment measures PosX from the right edge: PosX 0.05 and width 0.2 give
				// x = 0.75. Center ignores PosX.
				switch (m_ModelNameLogoAllign)
				{
					case E_LogoAllign.Left:
						rect.x = m_ModelNameLogoPosX;
						break;
					case E_LogoAllign.Right:
						rect.x = 1f - m_ModelNameLogoPosX - logoWidth;
						break;
					case E_LogoAllign.Center:
						rect.x = 0.5f - 0.5f * logoWidth;
						break;
				}
				float aspectScale = 1f;
				if (null != m_IntputTexture)
				{
					aspectScale = (float)ItemPhoto.photoSizeX / (float)ItemPhoto.photoSizeY / ((float)m_IntputTexture.width / (float)m_IntputTexture.height);	//correction for center cropping of the original photo
				}
				rect.y = m_ModelNameLogoPosY;
				// Only the width is corrected; when the input has the photo's ratio, aspectScale
				// is 1.
				rect.z = logoWidth * aspectScale;
				rect.w = logoHeight;
				m_ModelNameMaterial.SetVector("_Rect", rect);
				m_ModelNameMaterial.SetFloat("_Alpha", m_ModelNameLogoAlpha);
			} else
			{
				m_ModelNameTextureName = null;
			}
		}
	}

	/// <summary>
	/// Same placement as the model-name logo, plus an extra width correction for square outputs.
	/// </summary>
	private void SetTelrotroLogo()
	{
		// Does nothing when the logo material has no _LogoTex.
		if (null != m_TelrotroLogoMaterial && null != m_TelrotroLogoMaterial.GetTexture("_LogoTex"))
		{
			float wallWidth = ItemPhoto.photoSizeX;
			float wallHeight = ItemPhoto.photoSizeY;
			int textureWidth = m_TelrotroLogoMaterial.GetTexture("_LogoTex").width;
			int textureHeight = m_TelrotroLogoMaterial.GetTexture("_LogoTex").height;
			float logoWidth = textureWidth * m_TelrotroLogoScaleX * 0.01f / wallWidth;
			float logoHeight = textureHeight * m_TelrotroLogoScaleY * 0.01f / wallHeight;
			Vector4 rect = Vector4.zero;
			switch (m_TelrotroLogoAllign)
			{
				case E_LogoAllign.Left:
					rect.x = m_TelrotroLogoPosX;
					break;
				case E_LogoAllign.Right:
					rect.x = 1f - m_TelrotroLogoPosX - logoWidth;
					break;
				case E_LogoAllign.Center:
					rect.x = 0.5f - 0.5f * logoWidth;
					break;
			}
			float aspectScale = 1f;
			if (null != m_IntputTexture)
			{
				aspectScale = (float)ItemPhoto.photoSizeX / (float)ItemPhoto.photoSizeY / ((float)m_IntputTexture.width / (float)m_IntputTexture.height);	//correction for center cropping of the original photo
			}
			if (null != m_OutputTexture && m_OutputTexture.width == m_OutputTexture.height)
			{
				// Multiplying by the input ratio cancels it, leaving aspectScale = photoSizeX /
				// photoSizeY for square outputs.
				aspectScale *= (float)m_IntputTexture.width / (float)m_IntputTexture.height;
			}
			rect.y = m_TelrotroLogoPosY;
			rect.z = logoWidth * aspectScale;
			rect.w = logoHeight;
			m_TelrotroLogoMaterial.SetVector("_Rect", rect);
			m_TelrotroLogoMaterial.SetFloat("_Alpha", m_TelrotroLogoAlpha);
		}
	}

	/// <summary>
	/// Wraps one queued material.
	/// </summary>
	private struct S_RenderCommand
	{
		public Material m_Material;

		public S_RenderCommand(Material material)
		{
			m_Material = material;
		}
	}

	public enum E_LogoAllign
	{
		Left,
		Right,
		Center
	}
}

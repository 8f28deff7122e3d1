/*
 * Finds which model part is under a screen point by rendering a hidden duplicate of the current
 * model. In the duplicate, each paintable material slot is drawn in its own flat color. The code
 * reads back the texel and decodes its red and green bytes to a part, sub-part and material slot.
 * Game model-change events build this duplicate (PrepareModel) and tear it down (CloseModel).
 * Before each render, PrepareTelrotroModelCurrentVisibility matches the duplicate's visibility,
 * transforms and bones to the real model, and Update hides it again once a frame counter runs out.
 * It also runs per-material shine highlights and measures how many texels of caller-supplied boxes
 * are visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ModelPartSelector : MonoBehaviour
{
	/// <summary>
	/// Screen coordinates are divided by this to index the detection textures, which DetectionModel
	/// creates at half the main camera's pixel size, so the two must agree. A tap at (801, 401)
	/// samples texel (400, 200).
	/// </summary>
	private const int RT_SCALE_DIV_FACTOR = 2; // Render texture should be 1 / 2 of the screen size.
	/// <summary>
	/// While true, Update re-renders the depth-carrying texture every frame and keeps resetting the
	/// hide counter, so the duplicate stays shown.
	/// </summary>
	public bool CardboardMode { get; set; }
	
	/// <summary>
	/// In/out record for CheckAdditionalPartsVisibility. The caller gives a transform and box size,
	/// and CountPixels adds one to m_VisiblePixels per matching texel. Nothing in this class resets
	/// the count, so callers start it at zero.
	/// </summary>
	public class AdditionalBound
	{
		public Transform m_Transform;
		/// <summary>
		/// World-space box size. It is divided by the 0.5 cube mesh size to get the proxy cube's
		/// local scale, so a size of 1 gives a scale of 2.
		/// </summary>
		public Vector3 m_Size = Vector3.zero;
		public int m_VisiblePixels = 0; // output
	}

	/// <summary>
	/// Template instantiated once per material slot of the duplicate. Its shader is the one
	/// PrepareTelrotroModelCurrentVisibility forces back onto every duplicate material.
	/// </summary>
	public	Material	m_SingleColorRenderMaterial	= null;
	/// <summary>
	/// Prototype cloned once per additional bound. Each clone gets its own copy of the material so
	/// it can carry its own color.
	/// </summary>
	public  GameObject	m_CubeObject				= null;
	private Model		m_CurrentModel				= null;
	/// <summary>
	/// Set to 2 by ResetHideHierarchyCounter and post-decremented by Update, so the hide runs on
	/// the third Update after a reset. The counter then goes negative and never hits 0 again until
	/// the next reset.
	/// </summary>
	private int			m_HideHierarchyCounter		= 0;  // If it is 0 means we can hide the Telrotro model hierarchy
	/// <summary>
	/// Lets HideTelrotroModel skip walking every renderer when the duplicate is already hidden.
	/// </summary>
	private bool		m_IsModelVisible			= false; // Because of using several RenderToTexture-s per frame, we
															 // don't want to waste time disabling/enabling the model Renderers.
	private ArrayList m_ShineEffects = null;
	/// <summary>
	/// Its constructor reads Camera.main to size the textures, so a main camera must exist when
	/// Awake runs.
	/// </summary>
	private DetectionModel m_DetectionModel;


	void Awake()
	{
        // Created before anything else, because the event handlers and Update all reach into it.
        m_DetectionModel = new DetectionModel();

		// Subscriptions are only made when Game.Instance exists at Awake. OnDestroy removes them
		// under the same check.
		if (null != Game.Instance)
		{
			Game.Instance.ModelPostChange   += ModelPostChange;
			Game.Instance.ModelPreChange    += ModelPreChange;
			Game.Instance.ShowPaintShop     += OnShowPaintShop;
			Game.Instance.PaintChanged		+= OnPaintChanged;
		}

		m_ShineEffects = new ArrayList();
	}

	void Start()
	{
		if (GameCamera.Instance != null)
		{
			// Subscribed in Start rather than Awake. After this, every camera transform update
			// marks the part-pick texture invalid.
			GameCamera.Instance.CameraTransformUpdate += OnCameraTransformUpdate;
		}
	}

	void OnDestroy()
	{
		if (null != Game.Instance)
		{
			Game.Instance.ModelPostChange -= ModelPostChange;
			Game.Instance.ModelPreChange  -= ModelPreChange;
			Game.Instance.ShowPaintShop -= OnShowPaintShop;
			Game.Instance.PaintChanged -= OnPaintChanged;
		}
		if (GameCamera.Instance != null)
		{
			GameCamera.Instance.CameraTransformUpdate -= OnCameraTransformUpdate;
		}
	}

	public static bool WriteMaterials = false;
	/// <summary>
	/// The order matters: effects advance first, then the optional cardboard render (which resets
	/// the hide counter), and only then the counter test that may hide the duplicate.
	/// </summary>
	void Update()
	{
		UpdateEffects();

		// When in cardboard mode, render the vision to a texture for magnet detection.
		if (CardboardMode)
		{
			Shader.SetGlobalFloat("_SingleColorAlpha", 0f); // Fully transparent above, visible detection below
			// This fills the texture that GetClosestPartAndWorldPos reads. That method checks no
			// validity flag, so in cardboard mode it reads this frame's render.
			GameCamera.Instance.RenderToTextureForColorPick(m_DetectionModel.m_RenderTexture2);
			ResetHideHierarchyCounter();
		}

		// Counter values 2 and 1 do nothing and 0 hides. So after three Updates with no new
		// render, the duplicate is switched off.
		if (m_HideHierarchyCounter-- == 0)
		{
			HideTelrotroModel();
		}
	}
	
	/// <summary>
	/// Returns null with subPart null in three cases: no model is loaded, the pick texture is
	/// marked invalid (a camera move since the last area-scan render), or the sampled color matches
	/// no registered color base.
	/// </summary>
	public Part GetClosestPart(Vector2 screenPos, out SubPart subPart)
	{
		Part foundPart = null;
		subPart = null;
		
		if (null!=m_CurrentModel && m_DetectionModel.IsRenderTextureValid())
		{
			ColorPartInfo foundColorPart = null;
			Color rawColor;
			if(FindPartThroughColorPick(screenPos,m_DetectionModel.m_RenderTexture,out foundColorPart, out rawColor))
			{
				foundPart = foundColorPart.m_SharedPartInfo.m_OrigPart;
				subPart   = foundColorPart.m_SharedPartInfo.m_OrigSubPart;
			}
		}
		return foundPart;
	}

	/// <summary>
	/// Same as the two-output overload, plus the slot index. The matched color base is searched for
	/// in the shared part's per-slot array, so a hit on the third material of a renderer yields 2.
	/// materialIndex stays -1 when nothing is found.
	/// </summary>
	public Part GetClosestPart(Vector2 screenPos, out SubPart subPart, out int materialIndex)
	{
		Part foundPart = null;
		subPart = null;
		materialIndex = -1;
		
		if (null!=m_CurrentModel && m_DetectionModel.IsRenderTextureValid())
		{
			ColorPartInfo foundColorPart = null;
			Color rawColor;
			if(FindPartThroughColorPick(screenPos,m_DetectionModel.m_RenderTexture,out foundColorPart, out rawColor))
			{
				foundPart = foundColorPart.m_SharedPartInfo.m_OrigPart;
				subPart   = foundColorPart.m_SharedPartInfo.m_OrigSubPart;	

				for(int i = 0, n = foundColorPart.m_SharedPartInfo.m_ColorBases.Length; i<n; ++i)
				{
					if(foundColorPart.m_ColorBase == foundColorPart.m_SharedPartInfo.m_ColorBases[i])
					{
						materialIndex = i;
						break;
					}
				}
			}
		}
		return foundPart;
	}

	/// <summary>
	/// Samples m_RenderTexture2, whose blue and alpha carry depth, and checks no validity stamp.
	/// The caller must make sure it was rendered for the current view, for example by cardboard
	/// mode, ComputeWorldPos or an area scan.
	/// </summary>
	public Part GetClosestPartAndWorldPos(Vector2 screenPos, out SubPart subPart, out int materialIndex, out Vector3 pos)
	{
		Part foundPart = null;
		subPart = null;
		materialIndex = -1;
		pos = Vector3.zero;

		if (null!=m_CurrentModel)
		{
			ColorPartInfo foundColorPart = null;
			Color rawColor;
			if(FindPartThroughColorPick(screenPos,m_DetectionModel.m_RenderTexture2,out foundColorPart,out rawColor))
			{
				foundPart = foundColorPart.m_SharedPartInfo.m_OrigPart;
				subPart   = foundColorPart.m_SharedPartInfo.m_OrigSubPart;

				// Depth is a 0..1 fraction of the far clip distance. With b = 0.5 and a = 0.25 it
				// decodes to 0.25196, so with a far plane of 1000 the distance is about 252.
				float foundDist = DecodeNormalizedDepthBA(new Vector2(rawColor.b,rawColor.a));
				pos.z = GameCamera.Instance.CurrentCamera.farClipPlane * foundDist;

				// ScreenToWorldPoint treats z as the distance from the camera, so the decoded
				// depth is placed in z and the whole of pos is replaced by the unprojected point.
				pos = GameCamera.Instance.CurrentCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, pos.z));
				
				// Linear search for the slot whose stored color base equals the picked one, so the
				// slot order matches the renderer's material order.
				for(int i = 0, n = foundColorPart.m_SharedPartInfo.m_ColorBases.Length; i<n; ++i)
				{
					if(foundColorPart.m_ColorBase == foundColorPart.m_SharedPartInfo.m_ColorBases[i])
					{
						materialIndex = i;
						break;
					}
				}
			}
		}

		return foundPart;
	}

	/// <summary>
	/// Shared sampler for the pick methods. It maps a screen pixel to a half-size texel, reads it,
	/// splits red and green into a 16-bit color base and searches the model's registered list.
	/// rawColor is filled even when nothing matches, and only model part entries are searched,
	/// never additional bounds.
	/// </summary>
	bool FindPartThroughColorPick(Vector2 screenPos, RenderTexture texture, out ColorPartInfo colorPartInfo, out Color rawColor)
	{
			bool found = false;
			colorPartInfo = null;

            // Get pixel
            int sampleX = (int)screenPos.x / RT_SCALE_DIV_FACTOR;
            int sampleY = (int)screenPos.y / RT_SCALE_DIV_FACTOR;
            // The cast truncates before the integer divide, and the clamps send taps outside the
            // texture to the nearest edge texel. x = -3 gives -1, which becomes 0.
            sampleX = Mathf.Clamp(sampleX, 0, texture.width - 1);
            sampleY = Mathf.Clamp(sampleY, 0, texture.height - 1);

			rawColor = RenderUtils.GetPixel(texture, sampleX, sampleY, true);
		
            // Find the part through the color
	        ushort pickedColorBase = m_DetectionModel.ConvertToColorBase(rawColor);
			// Linear search over every registered slot, so the cost grows with the number of
			// paintable materials in the model.
			colorPartInfo = m_DetectionModel.m_ColorPartInfo.Find(delegate(ColorPartInfo cpi)
            {
                return cpi.m_ColorBase == pickedColorBase;
            });
			
			if(null != colorPartInfo)
			{
				found = true;
			}

			return found;
	}

	public void PrepareRenderTextureForAreaScan(int framesWait = 0)
	{
		// Waits are limited to 0..20 end-of-frame yields. With 0, the coroutine reaches its render
		// inside StartCoroutine, so the texture is rendered at once.
		framesWait = Mathf.Clamp(framesWait, 0, 20);
		StartCoroutine(PrepareRenderTextureForAreaScanCoroutine(framesWait));
	}

	IEnumerator PrepareRenderTextureForAreaScanCoroutine(int framesWait)
	{
		while (framesWait-- > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// The duplicate must be made visible and posed like the real model before the render, or
		// the texture would show a stale or empty pose.
		PrepareTelrotroModelCurrentVisibility();
		GameCamera.Instance.RenderToTextureForColorPick(m_DetectionModel.m_RenderTexture);

		// Stamps the current frame. IsRenderTextureValid needs the stamp to be strictly below
		// frameCount, so the texture counts as valid only from the next frame.
		m_DetectionModel.SetRenderTextureValidity(true);
	}

	/// <summary>
	/// Tests a box of width by height texels (not screen pixels) centred on the tap's texel in the
	/// part-pick texture. Any texel with nonzero red or green counts, so unpaintable white slots
	/// register as hits too.
	/// </summary>
	public bool CheckModelHit(Vector2 screenPos, int width, int height)
	{
		bool hit = false;
		// Get pixel
		int xStart = (int)screenPos.x / RT_SCALE_DIV_FACTOR - width / 2;
		int yStart = (int)screenPos.y / RT_SCALE_DIV_FACTOR - height / 2;
		xStart = Mathf.Clamp(xStart, 0, m_DetectionModel.m_RenderTexture.width - 1);
		yStart = Mathf.Clamp(yStart, 0, m_DetectionModel.m_RenderTexture.height - 1);

		// The far edge is limited to the last column index. A width of 10 starting at 636 on a
		// 640-wide texture becomes min(646, 639) - 636 = 3.
		width  = Mathf.Min(xStart + width, m_DetectionModel.m_RenderTexture.width - 1) - xStart;
		height = Mathf.Min(yStart + height, m_DetectionModel.m_RenderTexture.height - 1) - yStart;
		
		Color[] pixels = RenderUtils.GetPixels(m_DetectionModel.m_RenderTexture, xStart, yStart, width, height, false);
        for (int i = 0, n = pixels.Length; i < n; ++i)
        {
            // Color bases come from red and green only. Blue and alpha hold depth or fixed values
            // and do not affect the test.
            if (pixels[i].r != 0 || pixels[i].g != 0)
            {
                hit = true;
                break;
            }
        }

        return hit;
	}
	
	/// <summary>
	/// Like GetClosestPartAndWorldPos, but it can render m_RenderTexture2 first. When renderers is
	/// given, only duplicates of those renderers are shown, so picks go through other parts. It
	/// returns no material index.
	/// </summary>
	public Part ComputeWorldPos(Vector2 screenPos, Renderer[] renderers, bool renderNewTexture, out Vector3 pos, out SubPart subPart)
	{
		RenderTexture backupRenderTexture = null;
		if (renderNewTexture)
		{
			// With renderers it hides the whole duplicate first and shows only the matching parts.
			// A null array shows everything.
			PrepareTelrotroModelCurrentVisibility(renderers);
			Shader.SetGlobalFloat("_SingleColorAlpha", 0f); // Fully transparent above, visible below
			// The active render texture is saved here and put back after the pixel read, so the
			// caller's render target is left as it was.
			backupRenderTexture = RenderTexture.active;
			RenderTexture.active = m_DetectionModel.m_RenderTexture2;
			GameCamera.Instance.RenderToTextureForColorPick(m_DetectionModel.m_RenderTexture2);
        }
		
		Part foundPart = null;
		subPart        = null;
		pos = Vector3.zero;

        // Get pixel
        int sampleX = (int)screenPos.x / RT_SCALE_DIV_FACTOR;
        int sampleY = (int)screenPos.y / RT_SCALE_DIV_FACTOR;
        sampleX = Mathf.Clamp(sampleX, 0, m_DetectionModel.m_RenderTexture2.width - 1);
        sampleY = Mathf.Clamp(sampleY, 0, m_DetectionModel.m_RenderTexture2.height - 1);
        Color pixel = RenderUtils.GetPixel(m_DetectionModel.m_RenderTexture2, sampleX, sampleY, true);
        
        if (renderNewTexture)
        {
            RenderTexture.active = backupRenderTexture;
        }

        // Find the part through the color
        ushort pickedColorBase = m_DetectionModel.ConvertToColorBase(pixel);
		ColorPartInfo foundColorPart = m_DetectionModel.m_ColorPartInfo.Find(delegate(ColorPartInfo cpi)
			{
				return cpi.m_ColorBase == pickedColorBase;
			});
		
		if(null != foundColorPart)
		{
			// Same depth decode as GetClosestPartAndWorldPos: blue plus alpha give a fraction of
			// the far clip plane.
			float foundDist = DecodeNormalizedDepthBA(new Vector2(pixel.b, pixel.a));

			pos.z = GameCamera.Instance.CurrentCamera.farClipPlane * foundDist;

			pos = GameCamera.Instance.CurrentCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, pos.z));
			
			foundPart = foundColorPart.m_SharedPartInfo.m_OrigPart;
			subPart   = foundColorPart.m_SharedPartInfo.m_OrigSubPart;			
		}
		return foundPart;
	}

	/// <summary>
	/// Alpha carries the coarse part and blue a fine step of 1/255. (b = 1, a = 0.5) gives 0.5 +
	/// 0.0039 = 0.5039.
	/// </summary>
	float DecodeNormalizedDepthBA(Vector2 v)
	{
		const float     cMaxBALevels = 255f;
		Vector2         scale2 = new Vector2(1 / cMaxBALevels, 1f);
		return Vector2.Dot(v, scale2);
	}

	/// <summary>
	/// Highlights every material of the sub-part when one is given, otherwise every material of the
	/// part, using the basic shine.
	/// </summary>
	public void ShineOnPart(Part inPart, SubPart subPart)
	{
		Material[] materials = (subPart == null) ?
			inPart.materials : subPart.materials;

		if (null != materials)
		{
			for (int i = 0, n = materials.Length; i < n; ++i)
			{
				ShineOnMaterial(materials[i]);
			}
		}
	}

	/// <summary>
	/// Does nothing without a loaded model. If the material belongs to a multi-material paint
	/// group, every instance in that group shines; otherwise only this material. A null
	/// shineMaterial gives the pulsing basic shine, and a non-null one copies that material's
	/// parameters in.
	/// </summary>
	public void ShineOnMaterial(Material inMaterial, Material shineMaterial = null)
	{
		if(null != m_CurrentModel)
		{
			List<Model.MultiMaterialPaintRecord> records = new List<Model.MultiMaterialPaintRecord>();
			if(m_CurrentModel.FindMultiMaterialGroupToPaint(inMaterial, ref records))
			{
				for(int i=records.Count; --i >= 0;)
				{
					ShineOnMaterialInternal(records[i].m_Instance, shineMaterial);
				}
			}
			else
			{	
				ShineOnMaterialInternal(inMaterial, shineMaterial);
			}
        }
	}

	/// <summary>
	/// A refresh only sets m_Shine, which keeps the effect alive for one more Update. An effect
	/// already running keeps its original shine type and paint material, and the shineMaterial
	/// passed now is ignored.
	/// </summary>
	private void ShineOnMaterialInternal(Material inMaterial, Material shineMaterial)
	{
		bool found = false;

		// refresh existing shine
		for (int i = 0, n = m_ShineEffects.Count; i<n; ++i)
		{
			ShineEffect effect = (ShineEffect)m_ShineEffects[i];
			if (inMaterial == effect.m_Material)
			{
				// already shining, refresh it
				effect.m_Shine = true;
				found = true;
				break;
			}
		}

		// do a new shine
		if (!found)
		{
			ShineEffect newEffect = new ShineEffect(inMaterial, shineMaterial);
			m_ShineEffects.Add(newEffect);
		}
	}

    /// <summary>
    /// Returns the coroutine so the caller can yield on it. m_VisiblePixels values are complete
    /// only after it finishes.
    /// </summary>
    public Coroutine CheckAdditionalPartsVisibility(List<AdditionalBound> additionalBounds)
    {
        return StartCoroutine(_CheckAdditionalPartsVisibility(additionalBounds));
    }
	/// <summary>
	/// Shows the duplicate, spawns one colored proxy cube per bound, renders m_RenderTexture2,
	/// waits for the end of the frame, counts texels per color and destroys the cubes.
	/// </summary>
	IEnumerator _CheckAdditionalPartsVisibility(List<AdditionalBound> additionalBounds)
	{
		PrepareTelrotroModelCurrentVisibility();

		m_DetectionModel.m_AdditionalColorPartInfo = new List<ColorPartInfo>(additionalBounds.Count);
		m_DetectionModel.m_AdditionalBoundInfos = new List<AdditionalBoundInfo>(additionalBounds.Count);

		// The bounds take color bases after the model's own, and then the counter is rewound. Each
		// scan reuses the same range instead of using up more bases.
		ushort colorBaseStart = m_DetectionModel.m_ColorBase;
		for (int i = 0, n = additionalBounds.Count; i < n; ++i)
		{
			AdditionalBoundInfo info = new AdditionalBoundInfo();
			info.m_AdditionalBound = additionalBounds[i];
			
			info.m_Object = Instantiate(m_CubeObject) as GameObject;
			info.m_Object.SetActive(true);
			info.m_Renderer = info.m_Object.GetComponent<Renderer>();
			// The material is copied so setting _Color on one clone does not change the prototype
			// or the other clones.
			info.m_Renderer.sharedMaterial = new Material(info.m_Renderer.sharedMaterial);

			info.m_Object.transform.rotation = info.m_AdditionalBound.m_Transform.rotation;
			info.m_Object.transform.position = info.m_AdditionalBound.m_Transform.position;
			// Position and rotation follow the bound's transform, but its scale is ignored; only
			// m_Size sets the cube's size.
			info.m_Object.transform.localScale = info.m_AdditionalBound.m_Size / 0.5f; // Cube Mesh is 0.5 size.
			
			info.m_ColorBase = m_DetectionModel.GetNextColoBaseColor();
			info.m_Renderer.sharedMaterial.SetColor("_Color", m_DetectionModel.ConvertFromColorBase(info.m_ColorBase));

			info.m_Renderer.enabled = true;
			
			ColorPartInfo colorPartInfo = new ColorPartInfo();
			colorPartInfo.m_ColorBase = info.m_ColorBase;
			colorPartInfo.m_AdditionalBoundInfo = info;
			
			m_DetectionModel.m_AdditionalColorPartInfo.Add(colorPartInfo);
			m_DetectionModel.m_AdditionalBoundInfos.Add(info);
		}
		// Rewinding here means bases handed out later by PrepareModel can equal these proxy bases.
		// They are only told apart because the proxies sit in a separate list.
		m_DetectionModel.m_ColorBase = colorBaseStart;
		
		GameCamera.Instance.RenderToTextureForColorPick(m_DetectionModel.m_RenderTexture2);
		// CountPixels runs after the end of this frame, reading the texture filled by the render
		// above.
		yield return new WaitForEndOfFrame();
		CountPixels();

		if (null != m_DetectionModel.m_AdditionalColorPartInfo)
		{
			// Proxy entries are cleared and cubes destroyed after counting, so
			// m_AdditionalColorPartInfo is empty between scans.
			m_DetectionModel.m_AdditionalColorPartInfo.Clear();
		}
		if (null != m_DetectionModel.m_AdditionalBoundInfos)
		{
			for (int i = 0, n = m_DetectionModel.m_AdditionalBoundInfos.Count; i < n; ++i)
			{
				Object.Destroy(m_DetectionModel.m_AdditionalBoundInfos[i].m_Object);
            }

            m_DetectionModel.m_AdditionalBoundInfos.Clear();
        }
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not skip the next entry. An effect whose Update returns
	/// false is reset, which restores its material, and then dropped.
	/// </summary>
	private void UpdateEffects()
	{
		for (int i = m_ShineEffects.Count; --i >= 0;)
		{
			ShineEffect effect = (ShineEffect)m_ShineEffects[i];
			if (!effect.Update())
			{
				effect.Reset();
				m_ShineEffects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Unlike UpdateEffects, this also destroys each effect object after restoring its material.
	/// </summary>
	public void StopAllEffects()
	{
		for (int i = 0, n = m_ShineEffects.Count; i<n; ++i)
		{
			ShineEffect effect = (ShineEffect)m_ShineEffects[i];
			effect.Reset();
			Object.Destroy(effect);
		}
		m_ShineEffects.Clear();
	}

	void OnShowPaintShop(bool show)
	{
		if (show)
		{
		}
	}
	
	void OnCameraTransformUpdate(Camera camera)
	{
		// Any camera movement invalidates only the part-pick texture. m_RenderTexture2 has no
		// validity stamp.
		m_DetectionModel.SetRenderTextureValidity(false);
	}
	
	void OnPaintChanged(Paint currentPaint)
	{
		// A paint change re-renders the part-pick texture at once (no frame wait), since paintable
		// slots may have changed.
		PrepareRenderTextureForAreaScan();
	}
	
	void ModelPreChange(Model oldModel, Model newModel)
	{
		// Effects are reset while the old materials still exist, and CloseModel runs before
		// m_CurrentModel is cleared because it acts only when a model is set.
		StopAllEffects();
		CloseModel();
		m_CurrentModel = null;
	}
	
	void ModelPostChange(Model newModel)
	{
		m_CurrentModel = newModel;
		PrepareModel();
	}
	
	/// <summary>
	/// Destroys the duplicate clones and any proxy cubes, clears every list and rewinds the color
	/// base counter. The next PrepareModel then hands out bases from 65527 again, while m_Root
	/// itself is kept and reused.
	/// </summary>
	public void CloseModel()
	{
		if (null!=m_CurrentModel)
		{
            if (null != m_DetectionModel.m_ColorPartInfo)
            {
                m_DetectionModel.m_ColorPartInfo.Clear();
            }

			for(int i = 0, n = m_DetectionModel.m_SharedPartInfo.Count; i<n; ++i)
            {
                Object.Destroy(m_DetectionModel.m_SharedPartInfo[i].m_Object);
            }

            m_DetectionModel.m_SharedPartInfo.Clear();

            if (null != m_DetectionModel.m_AdditionalColorPartInfo)
            {
                m_DetectionModel.m_AdditionalColorPartInfo.Clear();
            }

            if (null != m_DetectionModel.m_AdditionalBoundInfos)
            {
                for (int i = 0, n = m_DetectionModel.m_AdditionalBoundInfos.Count; i < n; ++i)
                {
					Object.Destroy(m_DetectionModel.m_AdditionalBoundInfos[i].m_Object);
                }
                m_DetectionModel.m_AdditionalBoundInfos.Clear();
            }

            m_DetectionModel.m_ColorBase = DetectionModel.MAX_COLOR_BASE;
		}
	}

	void PrepareModel()
	{
		// The empty-list check makes PrepareModel build only once per model. A second call without
		// CloseModel changes nothing.
		if(null!=m_CurrentModel && 0 == m_DetectionModel.m_ColorPartInfo.Count)
		{
            m_DetectionModel.m_Root.transform.position = m_CurrentModel.RootObject.transform.position;
            m_DetectionModel.m_Root.transform.rotation = m_CurrentModel.RootObject.transform.rotation;
            // m_Root has no parent, so copying lossyScale into localScale gives it the real model
            // root's world scale.
            m_DetectionModel.m_Root.transform.localScale = m_CurrentModel.RootObject.transform.lossyScale;
			for(int i = 0, imax = m_CurrentModel.AllParts.Count; i<imax; i++)
			{
                SharedPartInfo info = new SharedPartInfo();
				info.m_OrigPart = m_CurrentModel.AllParts[i];
				info.m_OrigSubPart = null;
				// A part's original renderer may be null. Such entries are skipped later in the
				// material setup and visibility passes.
				info.m_OrigRenderer = info.m_OrigPart.GetComponent<Part>().renderer;
				info.m_ParentInfo = null;
				info.m_Object = Instantiate(info.m_OrigPart.gameObject) as GameObject;

				// Destroy all other parts in it's hierarchy.
				Part part = info.m_Object.GetComponent<Part>();
				// Each part is cloned whole, so nested parts are stripped from the clone to leave
				// one part per entry.
				TelrotroUtils.DestroyOtherPartsInHierarchy(part);

				info.m_Renderer = info.m_Object.GetComponent<Part>().renderer;
				// Sub-part children with a renderer other than the part's own are removed, because
				// the second pass clones them separately. Going backwards keeps the child indices
				// valid.
				for(int k=info.m_Object.transform.childCount; --k>=0;)
				{
					if(null != part.SubParts.Find(delegate(SubPart subPart)
                        {
                            return subPart.gameObject == info.m_Object.transform.GetChild(k).gameObject;
                        })
                        &&info.m_Object.transform.GetChild(k).gameObject.GetComponent<Renderer>()!=info.m_Renderer)
					{
						Destroy(info.m_Object.transform.GetChild(k).gameObject);
					}

				}
                m_DetectionModel.m_SharedPartInfo.Add(info);
			}

			// imax is read before this pass adds sub-part entries, so only the first pass's part
			// entries are visited even though the list grows.
			for(int i = 0, imax = m_DetectionModel.m_SharedPartInfo.Count; i<imax; i++)
			{
				for(int j = 0, jmax = m_DetectionModel.m_SharedPartInfo[i].m_OrigPart.SubParts.Count; j<jmax; j++)
				{
					Part        origPart    = m_DetectionModel.m_SharedPartInfo[i].m_OrigPart;
					SubPart     subPartOrig = origPart.SubParts[j];

                    // Sub-parts listed in NoGhostSubParts get no duplicate and cannot be picked.
                    // Null entries in that list are ignored.
                    if (null == origPart.NoGhostSubParts.Find(delegate(GameObject x)
                    {
                        return x != null && x.gameObject == subPartOrig.gameObject;
                    }))
                    {
                        SharedPartInfo info = new SharedPartInfo();
                        info.m_OrigPart = origPart;
                        info.m_OrigSubPart = subPartOrig;
                        info.m_OrigRenderer = info.m_OrigSubPart.gameObject.GetComponent<Renderer>();
                        info.m_ParentInfo = m_DetectionModel.m_SharedPartInfo[i];
                        info.m_Object = Instantiate(subPartOrig.gameObject) as GameObject;
                        // Any nested Part under the sub-part clone is removed, since parts have
                        // their own entries.
                        for (int k = info.m_Object.transform.childCount; --k >= 0; )
                        {
                            if (null != info.m_Object.transform.GetChild(k).GetComponent<Part>())
                            {
                                Destroy(info.m_Object.transform.GetChild(k).gameObject);
                            }
                        }

                        info.m_Renderer = info.m_Object.GetComponent<Renderer>();
                        m_DetectionModel.m_SharedPartInfo.Add(info);
                    }
				}
			}

			for(int i = 0, imax = m_DetectionModel.m_SharedPartInfo.Count; i<imax; i++)
			{
				SharedPartInfo sharedInfo = m_DetectionModel.m_SharedPartInfo[i];
				if(null != sharedInfo.m_ParentInfo)
				{
					// Sub-part clones hang under their part's clone and part clones under m_Root,
					// so the duplicate keeps the model's two-level structure.
					sharedInfo.m_Object.transform.parent = sharedInfo.m_ParentInfo.m_Object.transform;
				}
				else
				{
					sharedInfo.m_Object.transform.parent = m_DetectionModel.m_Root.transform;
				}
				
				if(sharedInfo.m_OrigSubPart == null)
				{
					sharedInfo.m_Object.transform.position   = sharedInfo.m_OrigPart.gameObject.transform.position;
					sharedInfo.m_Object.transform.rotation   = sharedInfo.m_OrigPart.gameObject.transform.rotation;
					sharedInfo.m_Object.transform.localScale = sharedInfo.m_OrigPart.gameObject.transform.lossyScale;
				}
				else
				{
					sharedInfo.m_Object.transform.position   = sharedInfo.m_OrigSubPart.gameObject.transform.position;
					sharedInfo.m_Object.transform.rotation   = sharedInfo.m_OrigSubPart.gameObject.transform.rotation;
					sharedInfo.m_Object.transform.localScale = sharedInfo.m_OrigSubPart.gameObject.transform.localScale;
				}
				
				if(null!=sharedInfo.m_Renderer)
				{
					Material[] materials = new Material[sharedInfo.m_Renderer.sharedMaterials.Length];
					sharedInfo.m_ColorBases = new ushort[materials.Length];
					for(int k = 0, kmax = materials.Length; k<kmax; k++)
					{
						// A slot counts as paintable when the original material has a _Shine
						// property. Only those slots get a color base and a pick entry.
						bool isPaintable = sharedInfo.m_Renderer.sharedMaterials[k].HasProperty("_Shine");
                        materials[k] = Instantiate( m_SingleColorRenderMaterial ) as Material;
						
						// Paint material for pick table
						if(isPaintable)
						{
							ColorPartInfo colorPartInfo = new ColorPartInfo();
							// Bases count down by 8 from 65535. The first paintable slot gets
							// 65527 (red 255, green 247), and the second 65519 (red 255, green
							// 239).
							ushort colorBase   = m_DetectionModel.GetNextColoBaseColor();
							colorPartInfo.m_ColorBase = colorBase;
                            colorPartInfo.m_SharedPartInfo = sharedInfo;
                            m_DetectionModel.m_ColorPartInfo.Add(colorPartInfo);
							materials[k].SetColor("_Color",m_DetectionModel.ConvertFromColorBase(colorBase));
							sharedInfo.m_ColorBases[k] = colorBase;
						}
						else
						{
							// Unpaintable slots are drawn white and store MAX_COLOR_BASE, which is
							// why CheckModelHit still sees them but the slot-index lookup leaves
							// them out.
							materials[k].SetColor("_Color",Color.white);
							sharedInfo.m_ColorBases[k] = DetectionModel.MAX_COLOR_BASE;
						}
					}
					// The duplicate's renderer now owns these per-slot instances, so setting
					// colors on them never touches the real model's materials.
					sharedInfo.m_Renderer.sharedMaterials = materials;
				}				
			}
            // Moves the whole duplicate, root and every clone, onto the ColorPicker layer.
            m_DetectionModel.SetLayer("ColorPicker");
		}
	}
	
	public void ResetHideHierarchyCounter()
	{
		// With 2 here, Update hides the duplicate on the third Update after this call.
		m_HideHierarchyCounter = 2; // If it is 0 means we can hide the Telrotro model hierarchy
	}

	public void PrepareTelrotroModelCurrentVisibility(Renderer[] renderers = null)
	{
        int visibleParts = 0;

		// A filtered call hides everything first, so parts shown by an earlier call do not stay
		// visible.
		if(renderers != null)
		{
			HideTelrotroModel();
		}

		for(int i = 0, imax = m_DetectionModel.m_SharedPartInfo.Count; i<imax; i++)
		{
			SharedPartInfo sharedInfo = m_DetectionModel.m_SharedPartInfo[i];
			if(null==sharedInfo.m_Renderer)continue;
			if(null==sharedInfo.m_OrigRenderer)continue;
			
			// A duplicate shows only when its original renderer is enabled and its GameObject is
			// activeSelf. An inactive parent is not checked.
			if(sharedInfo.m_OrigRenderer.enabled && sharedInfo.m_OrigRenderer.gameObject.activeSelf)
			{
                // Show only renderers, given in "renderers".
                bool bFind = false;
                if (renderers != null)
                {
                    for (int j = 0; j < renderers.Length; j++)
                    {
                        if (sharedInfo.m_OrigRenderer == renderers[j])
                        {
                            bFind = true;
                            break;
                        }
                    }
                }
                else
                {
                    bFind = true;
                }

                if (bFind)
                {
                    visibleParts++;
                    sharedInfo.m_Renderer.enabled = true;

                    Material[] mats1 = sharedInfo.m_OrigRenderer.sharedMaterials;
                    Material[] mats2 = sharedInfo.m_Renderer.sharedMaterials;

                    bool    shaderChanged = false;
                    // Forces the single-color shader back onto every duplicate slot, undoing a
                    // Fully Transparent shader copied over on an earlier call.
                    for (int j = 0, jmax = mats2.Length; j < jmax; j++)
                    {
                        if (mats2[j].shader != m_SingleColorRenderMaterial.shader)
                        {
                            shaderChanged = true;
                            mats2[j].shader = m_SingleColorRenderMaterial.shader;
                        }
                    }

                    for (int j = 0, jmax = mats1.Length; j < jmax; j++)
                    {
                        // Original slots using this shader pass it to the duplicate slot at the
                        // same index, so transparent parts stay out of the pick render.
                        const string cFullyTransparentShaderName = "Telrotro/Fully Transparent";
                        Shader shader = mats1[j].shader;
                        if (cFullyTransparentShaderName == shader.name)
                        {
                            shaderChanged = true;
                            mats2[j].shader = mats1[j].shader;
                        }
                    }

                    // Update materials
                    if (shaderChanged)
                    {
                        // The materials are only reassigned when some shader was swapped.
                        sharedInfo.m_Renderer.sharedMaterials = mats2;
                    }

                    if (sharedInfo.m_OrigSubPart == null)
                    {
                        sharedInfo.m_Object.transform.position = sharedInfo.m_OrigPart.gameObject.transform.position;
                        sharedInfo.m_Object.transform.rotation = sharedInfo.m_OrigPart.gameObject.transform.rotation;
                        sharedInfo.m_Object.transform.localScale = sharedInfo.m_OrigPart.gameObject.transform.lossyScale;

                        Part part = sharedInfo.m_Object.GetComponent<Part>();
                        // Bones are copied by index, so the clone's bone list must line up with
                        // the original's.
                        if (null != part
                            && 0 < part.bones.Count)
                        {
                            for (int j = 0; j < part.bones.Count; ++j)
                            {
                                part.bones[j].transform.position = sharedInfo.m_OrigPart.bones[j].transform.position;
                                part.bones[j].transform.rotation = sharedInfo.m_OrigPart.bones[j].transform.rotation;
                                part.bones[j].transform.localScale = sharedInfo.m_OrigPart.bones[j].transform.localScale;
                            }
                        }
                    }
                    else
                    {
                        sharedInfo.m_Object.transform.position = sharedInfo.m_OrigSubPart.gameObject.transform.position;
                        sharedInfo.m_Object.transform.rotation = sharedInfo.m_OrigSubPart.gameObject.transform.rotation;
                        sharedInfo.m_Object.transform.localScale = sharedInfo.m_OrigSubPart.gameObject.transform.localScale;
                    }
                }
                else
                {
                    // A part that is visible on the real model but not in the filter is hidden, so
                    // it is not drawn in the pick render.
                    sharedInfo.m_Renderer.enabled = false;
                }
			}
			else
			{
				sharedInfo.m_Renderer.enabled = false;
            }
        }

		// Starts a fresh three-Update window before Update hides the duplicate again.
		ResetHideHierarchyCounter();
        m_IsModelVisible = true;
	}
	
	private void HideTelrotroModel()
	{
		// Skips the loop when already hidden. PrepareTelrotroModelCurrentVisibility sets the flag
		// again whenever it shows the duplicate.
		if (m_IsModelVisible)
		{
			for(int i = 0, imax = m_DetectionModel.m_SharedPartInfo.Count; i<imax; i++)
			{
				SharedPartInfo sharedInfo = m_DetectionModel.m_SharedPartInfo[i];
				if(null==sharedInfo.m_Renderer)continue;
				sharedInfo.m_Renderer.enabled = false;
			}
			m_IsModelVisible = false;
		}
    }

	private void CountPixels()
	{
		int width  = m_DetectionModel.m_RenderTexture2.width;
		int height = m_DetectionModel.m_RenderTexture2.height;
		// The whole texture is read in one call, so the cost grows with screen size.
		Color[] pixels = RenderUtils.GetPixels(m_DetectionModel.m_RenderTexture2, 0, 0, width, height, false);

		// Caches the last match so runs of same-colored texels skip the linear search. A miss
		// clears the cache.
		ushort        lastColorBase = DetectionModel.MAX_COLOR_BASE;
		ColorPartInfo lastColorPart = null;
		for (int i = 0; i < pixels.Length; ++i)
		{
			// Converting Color to Color32 rounds each channel to a byte before the color base is
			// decoded.
			Color32 pixel = pixels[i];
			ushort pickedColorBase = m_DetectionModel.ConvertToColorBase(pixel);
			if (lastColorBase == pickedColorBase && null != lastColorPart)
			{
				// same bound as the previous pixel
				lastColorPart.m_AdditionalBoundInfo.m_AdditionalBound.m_VisiblePixels++;
			}
			else
			{
				lastColorBase = DetectionModel.MAX_COLOR_BASE;
				lastColorPart = null;
				// Only proxy bound entries are searched. Texels of model parts or any other color
				// are not counted.
				ColorPartInfo colorPart = m_DetectionModel.m_AdditionalColorPartInfo.Find(delegate(ColorPartInfo cpi)
				{
					return cpi.m_ColorBase == pickedColorBase;
				});

				if (null != colorPart && null != colorPart.m_AdditionalBoundInfo)
				{
					colorPart.m_AdditionalBoundInfo.m_AdditionalBound.m_VisiblePixels++;
					lastColorBase = pickedColorBase;
					lastColorPart = colorPart;
				}
			}
		}
	}

    /// <summary>
    /// A highlight on one material. ShineBasic pulses the _Shine vector, ShineToMaterial blends
    /// colors toward the paint material, and SwapMaterials copies the paint material's parameters
    /// in and restores them from a backup on Reset. The constructor picks ShineBasic when no paint
    /// material is given and otherwise keeps SwapMaterials.
    /// </summary>
    class ShineEffect : Object
    {
		public enum E_ShineType
		{
			ShineBasic,
			ShineToMaterial,
			SwapMaterials,
		}
		public E_ShineType m_ShineType = E_ShineType.SwapMaterials;

        public Material m_Material;
		public Material m_PaintMaterial;
		public Material m_OrigMaterial;
        public float    m_Time;
        public float    m_EffectFactor;
        public bool     m_Shine;
        public Color    m_OrigColor;
		public Color    m_OrigColorAmb;
		public Color	m_OrigColorSpec;
		public Vector3	m_OrigSpecParams;
		public Vector3	m_OrigFresnelParams;
        /// <summary>
        /// Scaled by the 0..2 effect factor each Update, with w set to 1. At the peak, factor 2,
        /// the vector becomes (0.6, 0.6, 0.6, 1).
        /// </summary>
        public Vector4  m_ShineSource = new Vector4(0.3f, 0.3f, 0.3f, 0f);
		
		public ShineEffect(Material inMaterial,Material paintMaterial)
		{
			m_Material = inMaterial;
			m_PaintMaterial = paintMaterial;

			if (null == paintMaterial)
			{
				m_ShineType = E_ShineType.ShineBasic;
			}

            m_Time = 0f;
            m_EffectFactor = 0f;
            m_Shine        = true;

			switch(m_ShineType)
			{
			case E_ShineType.ShineToMaterial:
				m_OrigColor = m_Material.GetColor("_Color");
				m_OrigColorAmb = m_Material.GetColor("_AmbColor");
				m_OrigColorSpec = m_Material.GetColor("_SpecColor");
				if(m_Material.HasProperty("_SpecParams"))
				{
					m_OrigSpecParams = m_Material.GetVector("_SpecParams");
				}
				if(m_Material.HasProperty("_FresnelParams"))
				{
					m_OrigFresnelParams = m_Material.GetVector("_FresnelParams");
				}
				break;
			case E_ShineType.SwapMaterials:
				// A backup copy is made before the paint parameters overwrite the material, so
				// Reset can copy the originals back and then destroy the backup.
				m_OrigMaterial = new Material(m_Material);
				TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(m_Material,m_OrigMaterial,false);
				TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(m_PaintMaterial,m_Material,false);
				break;
			}
		}
		
		public void Reset()
		{
			// SwapMaterials restores from its backup. The other two types clear _Shine to zero
			// afterwards, and ShineToMaterial also restores its saved colors.
			switch(m_ShineType)
			{
			case E_ShineType.ShineToMaterial:
				m_Material.SetColor("_Color",m_OrigColor);
				m_Material.SetColor("_AmbColor",m_OrigColorAmb);
				m_Material.SetColor("_SpecColor",m_OrigColorSpec);
				if(m_Material.HasProperty("_SpecParams"))
				{
					m_Material.SetVector("_SpecParams",m_OrigSpecParams);
				}
				if(m_Material.HasProperty("_FresnelParams"))
				{
					m_Material.SetVector("_FresnelParams",m_OrigFresnelParams);
				}
				break;
			case E_ShineType.SwapMaterials:
				TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(m_OrigMaterial,m_Material,false);
				Destroy(m_OrigMaterial);
				break;
			}

			if(E_ShineType.ShineBasic == m_ShineType||E_ShineType.ShineToMaterial == m_ShineType)
			{
				m_Material.SetVector("_Shine",Vector4.zero);
			}
		}
		
        public bool Update()
        {
            // SwapMaterials stays alive only while it is refreshed every frame. The other types
            // keep pulsing after the last refresh until the factor drops to 0.1 or below.
            if (m_Shine || (m_EffectFactor > 0.1f && m_ShineType != E_ShineType.SwapMaterials))
            {
				if(m_ShineType != E_ShineType.SwapMaterials)
				{
					m_Time += Time.deltaTime;
					// The factor is sin(10t) + 1, a 0..2 pulse with a period of about 0.63 s.
					// Counted from t = 0, it first falls below 0.1 (sin < -0.9) near t = 0.43 s,
					// so one refresh gives roughly that long a pulse.
					m_EffectFactor = Mathf.Sin(m_Time * 10f) + 1f;
				}

				switch(m_ShineType)
				{
				case E_ShineType.ShineBasic:
					Vector4 currentSource = m_ShineSource * m_EffectFactor;
					currentSource.w = 1f;
					m_Material.SetVector("_Shine", currentSource);
					break;
				case E_ShineType.ShineToMaterial:
					// Halved to 0..1 for Lerp, so at the pulse's peak the colors fully reach the
					// paint material's.
					float factor = m_EffectFactor / 2f;
					m_Material.SetColor("_Color",Color.Lerp(m_OrigColor,m_PaintMaterial.GetColor("_Color"),factor));
					m_Material.SetColor("_AmbColor",Color.Lerp(m_OrigColorAmb,m_PaintMaterial.GetColor("_AmbColor"),factor));
					m_Material.SetColor("_SpecColor",Color.Lerp(m_OrigColorSpec,m_PaintMaterial.GetColor("_SpecColor"),factor));
					if(m_Material.HasProperty("_SpecParams") && m_PaintMaterial.HasProperty("_SpecParams"))
					{
						m_Material.SetVector("_SpecParams",Vector3.Lerp(m_OrigSpecParams,m_PaintMaterial.GetVector("_SpecParams"),factor));
					}
					if(m_Material.HasProperty("_FresnelParams") && m_PaintMaterial.HasProperty("_FresnelParams"))
					{
						m_Material.SetVector("_FresnelParams",Vector3.Lerp(m_OrigFresnelParams,m_PaintMaterial.GetVector("_FresnelParams"),factor));
					}
					break;
				}

                // Cleared so that only another ShineOnMaterial call, or a factor above 0.1 for
                // non-swap types, keeps the effect going.
                m_Shine = false;
                return true;
            }
            return false;
        }
    };

	class AdditionalBoundInfo
	{
		public AdditionalBound	m_AdditionalBound;
		public GameObject		m_Object;
		public Renderer			m_Renderer;
		/// <summary>
		/// 0xffff equals MAX_COLOR_BASE. The real base is set when the proxy cube is created.
		/// </summary>
		public ushort			m_ColorBase = 0xffff;
	};
	
	/// <summary>
	/// Links a color base to its target. Model slot entries set m_SharedPartInfo and proxy bound
	/// entries set m_AdditionalBoundInfo.
	/// </summary>
	class ColorPartInfo
	{
        public ushort               m_ColorBase;
        public SharedPartInfo       m_SharedPartInfo;
        public AdditionalBoundInfo  m_AdditionalBoundInfo;
    };

    /// <summary>
    /// One entry per duplicated part or sub-part. A null m_OrigSubPart marks a part entry,
    /// m_ParentInfo links a sub-part to its part, and m_ColorBases holds one base per material
    /// slot.
    /// </summary>
    class SharedPartInfo
    {
        public Part         m_OrigPart;
        public SubPart      m_OrigSubPart;
        public Renderer     m_OrigRenderer;
        public GameObject   m_Object;
        public Renderer     m_Renderer;
        public ushort[]     m_ColorBases;
        public SharedPartInfo m_ParentInfo;
    };

    class DetectionModel
    {
        public GameObject m_Root;
        /// <summary>
        /// Starting value for the base counter, and the marker stored for unpaintable slots.
        /// </summary>
        public const ushort MAX_COLOR_BASE = ushort.MaxValue;
        public ushort m_ColorBase;
        public List<SharedPartInfo> m_SharedPartInfo;
        public List<ColorPartInfo> m_ColorPartInfo;
		public List<AdditionalBoundInfo> m_AdditionalBoundInfos;
        public List<ColorPartInfo> m_AdditionalColorPartInfo;
		public RenderTexture m_RenderTexture;
        public RenderTexture m_RenderTexture2;
		/// <summary>
		/// Frame stamp for the part-pick texture. A high bit set by SetRenderTextureValidity(false)
		/// keeps it above frameCount, and -1 at construction counts as valid.
		/// </summary>
		public long m_RenderTextureInvalidFrame;
        public DetectionModel()
        {
            m_SharedPartInfo = new List<SharedPartInfo>();
            m_ColorPartInfo = new List<ColorPartInfo>();
		    m_ColorBase = MAX_COLOR_BASE;
            m_Root = new GameObject();
            m_Root.name = "ColorPickerRoot";
			// Both textures are half the main camera's size at construction and are not resized
			// here. ARGB32 gives one byte per channel, so color bases go in red and green and
			// depth in blue and alpha.
			m_RenderTexture = new RenderTexture((int)(Camera.main.pixelWidth * 0.5f), (int)(Camera.main.pixelHeight * 0.5f), 16, RenderTextureFormat.ARGB32);
			m_RenderTexture.name = "ModelPartSelector_MaterialOrPart";
			m_RenderTexture2 = new RenderTexture((int)(Camera.main.pixelWidth * 0.5f), (int)(Camera.main.pixelHeight * 0.5f), 16, RenderTextureFormat.ARGB32);
			m_RenderTexture2.name = "ModelPartSelector_TapPoints";
			m_RenderTextureInvalidFrame = -1;
        }

		static long TEXTURE_INVALID_MASK = 1L << 31;
		public void SetRenderTextureValidity(bool isValid)
		{
			long renderTextureFrameMask = 0L;
			// An invalidation in the same frame as a validation leaves the mask off, so the stamp
			// stays at that frame and the texture becomes valid next frame.
			if(!isValid && m_RenderTextureInvalidFrame != Time.frameCount)
			{
				renderTextureFrameMask = TEXTURE_INVALID_MASK;
			}

			long currentFrame = Time.frameCount;
			// Invalid case at frame 100: the stamp becomes 100 | 2^31, which stays above any
			// reachable frameCount until the next SetRenderTextureValidity(true).
			m_RenderTextureInvalidFrame = (currentFrame | renderTextureFrameMask);
		}

		public bool IsRenderTextureValid()
		{
			// Valid from the frame after a successful render, as long as no later invalidation has
			// set the high bit.
			return m_RenderTextureInvalidFrame < Time.frameCount;
		}

        public void SetLayer(string layerName)
        {
            // A layer name that does not exist gives -1, which is passed on to every object under
            // the root.
            int layer = LayerMask.NameToLayer(layerName);
            SetLayerRecursive(m_Root, layer);
        }

        void SetLayerRecursive(GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            for (int i = 0, n = gameObject.transform.childCount; i < n; ++i)
            {
                SetLayerRecursive(gameObject.transform.GetChild(i).gameObject, layer);
            }
        }

        public Color32 ConvertFromColorBase(ushort colorBase)
        {
            // The high byte goes to red and the low byte to green, with blue 0 and alpha 255, so
            // 65527 gives (255, 247, 0, 255). ConvertToColorBase reverses this.
            byte sepBA = (byte)((colorBase >> 8) & 0xff);
            byte sepGA = (byte)(colorBase       & 0xff);
            return new Color32(sepBA, sepGA, 0, 255);
        }

        public ushort ConvertToColorBase(Color32 color)
        {
            return (ushort)((color.r << 8) | color.g);
        }

        public ushort GetNextColoBaseColor()
        {
            // Decrements before returning, so the first call after a reset yields 65527 and each
            // base is 8 below the previous one.
            m_ColorBase -= 8;
            return m_ColorBase;
        }
	}
}

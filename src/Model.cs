/*
 * Holds the parts of one buildable product and runs its assembly. Awake gathers the parts,
 * multi-part and tap components, light map sets, drag shaders, multi-material groups and the box,
 * so it must run before StartAssembly. StartAssembly turns every part into its own Group, sorted
 * by volume, and creates one main work group. AddToWorkGroup moves groups into that work group,
 * and GetProgress turns the number of groups still outside it, plus box bags, into a percentage.
 * Save_Json writes each part's group, tap parts, paint, stickers and manual pages to JSON with
 * LitJson. Load_Json checks that data, destroys the current groups and rebuilds them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using MFramework.add_ons.io.gui.view_selector;

public class Model : ProductBase
{
	// group names
	public static readonly string nameWorkGroup	= "WorkGroup";

	//----------------------------
	// members derived from datablock
	public GameObject RootObject;
	public GameObject SecondaryMesh;
	public string BoxName;
	public string BoxContentRootName;
	/// <summary>
	/// Set by InitBox from BoxName through BoxManager; while it is null, hasBox is false and every
	/// bag-related branch is skipped.
	/// </summary>
	[HideInInspector] public Box Box;
	public Transform CameraDefault;
	public Material GhostMaterial;
	public string BackgroundTextureName;
	/// <summary>
	/// Starts as BackgroundTextureName in Awake and is replaced by the saved background in
	/// Load_Json.
	/// </summary>
	[HideInInspector] public string CurrentBackgroundTextureName;
	public int PlaylistIndex;
	public float CameraMinDistance		= 0.2f;
	/// <summary>
	/// Awake may swap this for the matching entry from the product index, keeping the original
	/// BoxArt; its PackageName also names the save.
	/// </summary>
	public ModelInfo AssetBundleInfo;
	public float BackgroundSkydomeScale = 1f;
	public E_AxisOfSymmetry AxisOfSymmetry = E_AxisOfSymmetry.AxisX;

	//----------------------------
	// members
	private Group						m_MainWorkGroup;
	/// <summary>
	/// Keyed by shader name plus suffixDragShader; a key is stored even when Shader.Find returns
	/// null, so later lookups for it give null without searching again.
	/// </summary>
	private Dictionary<string, Shader>	DragShaders = new Dictionary<string, Shader>();
	private AnimEventListener			m_AnimEventListener;
	/// <summary>
	/// While false, InitAnimator starts fresh default-state lists and records each layer's current
	/// state on every call.
	/// </summary>
	private bool						m_AnimatorDefaultStateInitialized;
	private List<LightMapSet>			LightMapSets;
	/// <summary>
	/// Sum of TapPoints.Count over the tap parts found in InitTapParts.
	/// </summary>
	private int							TapPointsTotalCount;
	/// <summary>
	/// Incremented by OnTapPointPlaced and set back to 0 by ResetParts and InitTapParts.
	/// </summary>
	private int							TapPointsCount;
	/// <summary>
	/// True after ShowHint(true, ...) was sent, so hide paths send ShowHint(false, 0) once and then
	/// clear it.
	/// </summary>
	private bool						IsShownHint;
	private List<int>					m_DefaultAnimations;
	private List<AnimParam>				m_DefaultAdditionalAnimParams;

	/// <summary>
	/// Adds a tap clip to the inherited sound set; DefaultSoundSetup backs the SnapSound,
	/// UnSnapSound, RotateSound and TapSound properties.
	/// </summary>
	[Serializable] public class SoundInfo : Part.SoundInfo
	{
		public AudioClip Tap;
	}

	const string				suffixDragShader	= " Drag";
	public 		SoundInfo			DefaultSoundSetup	= new SoundInfo();
	/// <summary>
	/// Applied stickers; cleared by ResetStickers, written by Save_Json and appended to by
	/// Load_Json.
	/// </summary>
	public		List<StickerRecord>	Stickers			= new List<StickerRecord>();

	/// <summary>
	/// A struct, so reading an element of Stickers gives a copy. Only the names and the camera,
	/// projector and flag values are saved; Sticker and Paint are looked up again by name on load.
	/// </summary>
	public struct StickerRecord
	{
		public struct CameraInfo
		{
			public float		Distance;
			public E_CameraAlign Align;

			public CameraInfo(float distance, E_CameraAlign align)
			{
				Distance	= distance;
				Align		= align;
			}
		}

		public struct ProjectorInfo
		{
			public Vector3		Position;
			public Quaternion	Rotation;
			public bool			IsTwin;
			public float		Size;

			/// <summary>
			/// IsTwin is always false from this constructor.
			/// </summary>
			public ProjectorInfo(Vector3 position, Quaternion rotation, float size)
			{
				Position	= position;
				Rotation	= rotation;
				IsTwin		= false;
				Size		= size;
			}
		}

		public string		StickerName;
		public Sticker		Sticker;

		public string		PaintName;
		public Paint		Paint;

		public ProjectorInfo Projector;
		public CameraInfo	Camera;

		public bool			PassThrough;
		public bool			Twins;
		public bool			Mirror;

		/// <summary>
		/// Not copied by Save_Sticker either, so it is never written to a save.
		/// </summary>
		[NonSerialized] public bool Temporary;
	}

	//----------------------------
	// accessors
	//
	public override ProductInfo ProductInfo { get { return AssetBundleInfo; } }

	public bool hasBox	
	{
		get
		{
			return (this.Box != null);
		}
	}

	public List<Part>		AllParts		{ get; private set; }
	public List<MultiPart>	MultiParts		{ get; private set; }
	public List<Group>		PartGroups		{ get; private set; }
	public List<TapPart>	TapParts		{ get; private set; }
	public List<AnimParamSetup>	AnimParams	{ get; private set; }

	public bool				celebrationOpen			{ get; set; }
	public bool				celebrationShouldBeOpened{ get; set; }

	/// <summary>
	/// Mathf.Approximately lets a float sum such as 99.99999 from GetProgress still count as
	/// complete.
	/// </summary>
	public bool				completed		{ get { return Mathf.Approximately(GetProgress(), 100.0f); }}
	public Group			WorkGroup		{ get { return m_MainWorkGroup; } }

	public AssemblyManualContent ManualContent	{ get; private set; }
	public List<Part>		ShadowReqParts		{ get; private set; }
	public GameObject		ShadowPlane			{ get; private set; }
	public LODGroup			LodManager			{ get; private set; }

	public Bounds			bounds			{ get; private set; }
	public bool				hasSkybox		{ get; private set; }
	public CrossSectionManager CrossSectionMgr	{ get; private set; }

	public Animator			Animator			{ get; private set; }

	public bool				WasBuiltEver			{ get; set; }
	public int				BuildNum				{ get; set; }
	public float			BuildStartedTime		{ get; set; }
	/// <summary>
	/// -1 while no build start was recorded (Awake sets -1). Otherwise the elapsed time is rounded
	/// up: timeSinceFirstRun 125.2 and start 100 give 26.
	/// </summary>
	public int				TimeSinceBuildStarted
	{
		get
		{
			if (BuildStartedTime <= 0)
			{
				return -1;
			}
			return Mathf.CeilToInt(PersistentInfo.Instance.timeSinceFirstRun - BuildStartedTime);
		}
	}

	private string saveName
	{
		// Falls back to the GameObject name when the package name is null or empty.
		get { return string.IsNullOrEmpty(AssetBundleInfo.PackageName) ? name : AssetBundleInfo.PackageName; }
	}

	GameObject				m_BoxContentRoot;
	/// <summary>
	/// Found lazily by child name and cached once found. If the name is empty or no child matches,
	/// it returns null and searches again on the next read.
	/// </summary>
	public GameObject boxContentRoot
	{
		get
		{
			if (m_BoxContentRoot == null && !string.IsNullOrEmpty(BoxContentRootName))
			{
				Transform root = transform.FindChildByName(BoxContentRootName);
				if (root != null)
				{
					m_BoxContentRoot = root.gameObject;
					return m_BoxContentRoot;
				}
			}
			return m_BoxContentRoot;
		}
	}

	public AudioClip SnapSound 
	{ 
		get { return DefaultSoundSetup.Snap; }
		private set { DefaultSoundSetup.Snap = value; }
	}

	public AudioClip UnSnapSound 
	{ 
		get { return DefaultSoundSetup.UnSnap; }
		private set { DefaultSoundSetup.UnSnap = value; }
	}

	public AudioClip RotateSound 
	{ 
		get { return DefaultSoundSetup.Rotate; }
		private set { DefaultSoundSetup.Rotate = value; }
	}

	public AudioClip TapSound 
	{ 
		get { return DefaultSoundSetup.Tap; }
		private set { DefaultSoundSetup.Tap = value; }
	}

	/// <summary>
	/// Order matters: InitMultiMaterils must run before InitSecondaryMesh, because
	/// InstantiateMaterialOrMultiMaterial walks ModelMultiMaterials. InitBox(false) only resolves
	/// the box and does not show its content.
	/// </summary>
	void Awake()
	{
		CurrentBackgroundTextureName	= BackgroundTextureName;

		CrossSectionMgr = GetComponentInChildren<CrossSectionManager>();

		if (ProductIndexLoader.Instance != null && ProductIndexLoader.Instance.isFullyLoaded)
		{
			// Only an index entry with the same PackageName that is also a ModelInfo replaces the
			// serialized info. The original BoxArt is copied back so the index entry doesn't drop
			// the texture.
			ProductInfo productInfo	= ProductIndexLoader.Instance.productInfo.Find(item => String.Equals(item.PackageName, AssetBundleInfo.PackageName));
			ModelInfo modelInfo = (productInfo != null && productInfo is ModelInfo ? productInfo as ModelInfo : null);
			Texture2D originalBoxArt = AssetBundleInfo.BoxArt;

			if ( modelInfo != null )
			{
				AssetBundleInfo = modelInfo;
				AssetBundleInfo.BoxArt = originalBoxArt;
			}
		}
		InitMultiMaterils();

		InitSecondaryMesh();
		GetAllParts();
		GetMultiParts();
		InitShaders();
		InitLightMapSets();
		InitTapParts();
		InitManual();
		InitShadowRequiredParts();

		InitSkybox();
		InitAnimParams();

		InitBox(false);

		WasBuiltEver			= false;
		BuildNum				= 0;
		BuildStartedTime		= -1.0f;

		// some events
		AnimParamChanged		+=	OnAnimParamChanged;
		TapPointPlaced			+=	OnTapPointPlaced;
	}

	/// <summary>
	/// Needs Awake's lists (AllParts, TapParts). It resets parts and stickers, shows box content,
	/// builds the default groups and records the animator's default state. The jukebox playlist
	/// changes only when it differs from PlaylistIndex.
	/// </summary>
	public void StartAssembly()
	{
		ResetParts();
		ResetStickers();

		InitBox(true);

		CreateDefaultGroups();

		InitAnimator();

		if (Game.Instance.Jukebox.currentPlaylist != PlaylistIndex)
		{
			Game.Instance.Jukebox.SetActivePlaylist(PlaylistIndex);
		}

		if (Game.Instance.AssemblyManual)
		{
			Game.Instance.AssemblyManual.LeftPageIndex = 0;
		}
	}

	/// <summary>
	/// CleanUp(true) destroys the main work group too, so the next StartAssembly creates a new one
	/// in CreateDefaultWorkGroup.
	/// </summary>
	public void StopAssembly()
	{
		DeinitBox();

		CleanUp(true);
	}

	/// <summary>
	/// Work-group bounds are animated only while it holds parts and some animator layer is in a
	/// state not tagged Idle.
	/// </summary>
	void Update()
	{
		if (WorkGroup == null)
		{
			return;
		}

		if (!WorkGroup.empty && IsPlayingAnimation())
		{
			WorkGroup.AnimateBounds();
		}
	}

	/// <summary>
	/// Each merge into the work group removes one group, so the share comes from the group count.
	/// With no box and 4 parts: at start there are 4 groups and an empty work group, giving 0.
	/// After one merge, 3 groups plus a non-empty work group give (4-4)*25+25 = 25. With one group
	/// left the result is (4-2)*25+25 = 75, and with none it is (4-1)*25+25 = 100.
	/// </summary>
	public float GetProgress()
	{
		if ((WorkGroup == null) || (AllParts == null) || (AllParts.Count == 0) || (PartGroups == null))
		{
			return 0.0f;
		}

		// A non-empty work group counts as one more group still standing.
		float wgCount		= WorkGroup.empty ? PartGroups.Count : PartGroups.Count+1;
		float bagCount		= hasBox ? Box.bags.Count : 0;
		float bagAssembled	= 0;

		// Adds one share for the work group itself. It is 0 only when the work group is empty and
		// every part is still its own group.
		float wgProgress = (WorkGroup.empty && (wgCount == AllParts.Count)) ? 0.0f : 100.0f / (AllParts.Count + bagCount);

		if (hasBox)
		{
			for (int i = 0; i < Box.bags.Count; i++)
			{
				// A bag counts as outstanding when it isn't assembled, or when it is assembled but
				// its work-group store still holds parts.
				if (!Box.bags[i].assembled || (Box.bags[i].assembled && !Box.bags[i].workGroupStore.empty))
				{
					bagAssembled++;
				}
			}
		}
		float progress = (AllParts.Count + bagCount - (wgCount + bagAssembled)) * (100.0f / (AllParts.Count + bagCount)) + wgProgress;

		return progress;
	}

	void GetAllParts()
	{
		// Includes inactive parts, and only those under RootObject; GetMultiParts searches the
		// whole model instead.
		Part[] allParts = RootObject.GetComponentsInChildren<Part>(true);
		AllParts = new List<Part>();
		AllParts.Capacity = allParts.Length;
		AllParts.AddRange(allParts);
	}

	void GetMultiParts()
	{
		MultiPart[] allMultiParts = GetComponentsInChildren<MultiPart>(true);
		MultiParts = new List<MultiPart>();
		MultiParts.Capacity = allMultiParts.Length;
		MultiParts.AddRange(allMultiParts);
	}

	// creates initial groups of parts each part =  one group
	public void CreateDefaultGroups()
	{
		PartGroups = new List<Group>();
		
		for (int j = 0; j < AllParts.Count; j++) 
		{
			Group tmpGroup = new Group(AllParts[j], "group: " + AllParts[j].name);
			// model keeps reference groups in the list
			PartGroups.Add(tmpGroup);
		}

		SortGroupsBySize();

		CreateDefaultWorkGroup();

		if (hasBox)
		{
			Box.CreateWorkGroups();
		}

		CalculateBounds();
	}

	/// <summary>
	/// Keeps an existing work group, so restarting assembly reuses it unless CleanUp(true) cleared
	/// it.
	/// </summary>
	void CreateDefaultWorkGroup()
	{
		if (m_MainWorkGroup != null)
		{
			return;
		}

		m_MainWorkGroup = new Group(nameWorkGroup, true);
		m_MainWorkGroup.position = RootObject.transform.position;
		m_MainWorkGroup.gameObject.layer = LayerMask.NameToLayer(nameWorkGroup);
	}

	/// <summary>
	/// A newly created group is not added to PartGroups here. Load_Json adds only non-work-group
	/// groups, so names ending in " (tmp_wg)" never match and each such part gets its own new
	/// group.
	/// </summary>
	Group FindOrCreateGroup(string groupName)
	{
		Group g = PartGroups.Find(p => p.name == groupName);
		if(g == null)
		{
			g = new Group(groupName);	
		}

		return g;
	}

	/// <summary>
	/// Needs TapParts from Awake.
	/// </summary>
	void ResetParts()
	{
		if (CrossSectionMgr)
		{
			CrossSectionMgr.ResetInjection();
		}

		for (int i = 0; i < AllParts.Count; i++)
		{
			AllParts[i].ResetPart();
		}

		for (int i = 0; i < TapParts.Count; i++)
		{
			TapParts[i].Reset();
		}

		TapPointsCount = 0;
	}

	/// <summary>
	/// After per-part paint resets, instances whose paint record has no part get the original
	/// material's parameters back.
	/// </summary>
	public void ResetPaints()
	{
		for (int i = 0; i < AllParts.Count; i++)
		{
			AllParts[i].ResetPaint();
		}

		ResetLonelyMultiMaterials();
	}

	public void ResetStickers()
	{
		Stickers.Clear();
		StickerShop.Clear();
	}

	public void RefreshStickers()
	{
		StickerShop.RefreshStickers();
	}

	void CalculateBounds()
	{
		// Starting from the root position with zero size keeps that position inside the result
		// even when the groups lie elsewhere.
		Bounds tempBounds = new Bounds(RootObject.transform.position, Vector3.zero);
		for (int i = 0; i < PartGroups.Count; i++)
		{
			TelrotroUtils.ExtendBounds(ref tempBounds, PartGroups[i].bounds);
		}
		bounds = tempBounds;
	}

	void OptimizeMaterials()
	{
		List<Material> materialsToHide = (CrossSectionMgr ? CrossSectionMgr.GetMaterialsToHide() : null);
		RootObject.OptimizeMaterials(materialsToHide);
	}

	/// <summary>
	/// Visits every shared material of every renderer, inactive ones included, so GetDragShader
	/// finds a drag shader for any material in the hierarchy.
	/// </summary>
	void InitShaders()
	{
		Renderer[] renderers = RootObject.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
			{
				string dragShaderName	= renderers[i].sharedMaterials[j].shader.name + suffixDragShader;

				if (DragShaders.ContainsKey(dragShaderName))
				{
					continue;
				}

				Shader dragShader	= Shader.Find(dragShaderName);
				DragShaders.Add(dragShaderName, dragShader);
			}
		}
	}

	/// <summary>
	/// Returns null when the name was never cached or Shader.Find found nothing.
	/// </summary>
	public Shader GetDragShader(Shader shader)
	{
		string dragShaderName = shader.name + suffixDragShader;
		
		Shader outDragShader = null;
		DragShaders.TryGetValue(dragShaderName, out outDragShader);
		
		return outDragShader;
	}

	void InitLightMapSets()
	{
		// Without the includeInactive argument, only sets on active objects are found;
		// InitTapParts works the same way.
		LightMapSet[] allSets = GetComponentsInChildren<LightMapSet>();

		LightMapSets = new List<LightMapSet>();
		LightMapSets.Capacity = allSets.Length;
		LightMapSets.AddRange(allSets);
	}

	/// <summary>
	/// With toDefault false, every part group and then the work group is passed to each set with
	/// false; PartGroups must not be null here.
	/// </summary>
	public void ResetLightMaps(bool toDefault)
	{
		for (int i = 0; i < LightMapSets.Count; i++)
		{
			if (toDefault)
			{
				LightMapSets[i].SetDefaultLightMap();
			} 
			else
			{
				for (int j = 0; j < PartGroups.Count; j++)
				{
					LightMapSets[i].SetActiveLightMap(PartGroups[j], false);
				}
				LightMapSets[i].SetActiveLightMap(WorkGroup, false);
			}
		}
	}

	void InitTapParts()
	{
		TapPointsCount = TapPointsTotalCount = 0;

		TapPart[] allTapParts = GetComponentsInChildren<TapPart>();
		
		TapParts = new List<TapPart>();
		TapParts.Capacity = allTapParts.Length;
		
		for (int i = 0; i < allTapParts.Length; i++)
		{
			TapParts.Add(allTapParts[i]);
			TapPointsTotalCount += allTapParts[i].TapPoints.Count;
		}
	}

	void InitAnimParams()
	{
		AnimParams = new List<AnimParamSetup>();
	}

	/// <summary>
	/// Each layer's weight is forced to 1. The full path hash of each layer's current state is
	/// recorded as the default that ResetToDefaultState plays back by layer index. Without an
	/// animator or controller the lists stay empty.
	/// </summary>
	void InitAnimator()
	{
		Animator				= RootObject.GetComponent<Animator>();
		m_AnimEventListener		= RootObject.GetComponent<AnimEventListener>();

		if (!m_AnimatorDefaultStateInitialized)
		{
			m_DefaultAnimations				= new List<int>();
			m_DefaultAdditionalAnimParams	= new List<AnimParam>();
		}

		if ((Animator == null) || (Animator.runtimeAnimatorController == null))
		{
			return;
		}

		for (int i = 0; i < Animator.layerCount; i++)
		{
			Animator.SetLayerWeight(i, 1.0f);

			if (!m_AnimatorDefaultStateInitialized)
			{
				AnimatorStateInfo stateInfo = Animator.GetCurrentAnimatorStateInfo(i);
				m_DefaultAnimations.Add(stateInfo.fullPathHash);
			}
		}

		if (!m_AnimatorDefaultStateInitialized)
		{
			AdditionalAnimParamsDefaults additionalDefaults = RootObject.GetComponent<AdditionalAnimParamsDefaults>();
			if (additionalDefaults != null)
			{
				// Replaces the empty list with the component's own list rather than copying it.
				m_DefaultAdditionalAnimParams = additionalDefaults.AnimParams;
			}
		}
	}

	/// <summary>
	/// False for an empty AnimParams list.
	/// </summary>
	public bool IsAnimationReady()
	{
		for (int i = 0; i < AnimParams.Count; i++)
		{
			if (AnimParams[i].isReadyToPlay)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Indexes m_DefaultAnimations by layer, so the animator must have as many layers as when
	/// InitAnimator ran. After stopping sounds and cross-sections it plays those states and
	/// switches every parameter off.
	/// </summary>
	public void ResetToDefaultState()
	{
		if (Animator == null)
		{
			return;
		}

		if (Player.Instance != null)
		{
			Player.Instance.StopSound();
		}

		if (m_AnimEventListener != null)
		{
			m_AnimEventListener.StopAllSounds();
		}

		if (CrossSectionMgr != null)
		{
			CrossSectionMgr.ShowCrossSection(false);
		}

		for (int i = 0; i < Animator.layerCount; i++)
		{
			Animator.Play(m_DefaultAnimations[i], i);
		}

		foreach (AnimParamSetup animParamSetup in AnimParams)
		{
			animParamSetup.AnimationParameter.SetOff(Animator);	
		}

		foreach (AnimParam animParam in m_DefaultAdditionalAnimParams)
		{
			animParam.SetOff(Animator);
		}

		Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(5);		
	}

	/// <summary>
	/// The threshold is never below 2: count 0 or 1 still needs two ready setups, and count 3 with
	/// 2 ready gives false.
	/// </summary>
	public bool AreAnimationsReady(int count)
	{
		int minCount = count;
		if (minCount < 2)
		{
			minCount = 2;
		}
		
		int readyCount = 0;
		for (int i = 0; i < AnimParams.Count; i++)
		{
			if (AnimParams[i].isReadyToPlay)
			{
				readyCount++;
			}
		}
		if (readyCount >= minCount)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Compared with tagHash, so "Idle" must be a state tag, not a state name.
	/// </summary>
	private static readonly int idleStateHash = Animator.StringToHash("Idle");
	public bool IsPlayingAnimation()
	{
		if ((Animator == null) || (Animator.runtimeAnimatorController == null))
		{
			return false;
		}
		
		for (int i = 0; i < Animator.layerCount; i++)
		{
			if (Animator.GetCurrentAnimatorStateInfo(i).tagHash != idleStateHash)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Runs only when the required state did not change. When the parameter is on, jukebox volume
	/// is halved from its original value; otherwise the default volume comes back.
	/// </summary>
	void OnAnimParamChanged(AnimParam param, bool requiredStateChanged)
	{
		if (!requiredStateChanged)
		{
			if (param.IsOn(Animator))
			{
				Game.Instance.Jukebox.SetVolume(Game.Instance.Jukebox.originalVolume / 2.0f, 0.2f);
			}
			else
			{
				Game.Instance.Jukebox.SetDefaultVolume(0.3f);
			}
		}
	}

	void OnTapPointPlaced(TapPart tapPart, TapPart.TapPoint tapPoint)
	{
		TapPointsCount++;
	}

	void InitManual()
	{
		ManualContent = GetComponent<AssemblyManualContent>();
	}

    /// <summary>
    /// Walks the content list backwards, so ShadowReqParts is in reverse order. Without the
    /// component, ShadowPlane and ShadowReqParts stay null.
    /// </summary>
    void InitShadowRequiredParts()
    {
		ShadowRequiredPartsContent	shadowReqContent	= gameObject.GetComponentInChildren<ShadowRequiredPartsContent>();
        if (null != shadowReqContent)
        {
            ShadowPlane			= shadowReqContent.gameObject;
            ShadowReqParts		= new List<Part>();

            int partsCount = shadowReqContent.Parts.Count;
            while (partsCount-- > 0)
            {
                ShadowReqParts.Add(shadowReqContent.Parts[partsCount].m_Part);
            }
        }
    }

	/// <summary>
	/// Each shared material of the secondary skinned mesh is swapped for an instance keyed by null
	/// part, null sub-part and index -1. Every use of one original therefore shares a single
	/// instance. LOD 0 is forced here; later steps force LOD 1 once the model is complete.
	/// </summary>
	void InitSecondaryMesh()
	{
		LodManager = null;

		if (null != SecondaryMesh)
		{
			SkinnedMeshRenderer skrMr = SecondaryMesh.GetComponent<SkinnedMeshRenderer>();
			if (null != skrMr)
			{
				Material[] materials = skrMr.sharedMaterials;
				for (int cnt = 0; cnt < materials.Length; cnt++)
				{
					materials[cnt] = InstantiateMaterialOrMultiMaterial(materials[cnt], null, null, -1);
				}
				skrMr.sharedMaterials = materials;
			}

			LodManager = gameObject.GetComponent<LODGroup>();
			if (null != LodManager)
			{
				LodManager.ForceLOD(0);
			}
		}
	}

	/// <summary>
	/// One colour group: every instance made for any of its originals, and one MultiMaterial per
	/// original.
	/// </summary>
	public class MultiMaterialsGroup
	{
		public List <Material>			m_InstancesInGroup;
		public List <MultiMaterial>		m_MultiMaterials;
		public MultiMaterialsGroup()
		{
			m_InstancesInGroup = new List <Material>();
			m_MultiMaterials = new List <MultiMaterial>();
		}
	}

	/// <summary>
	/// An original material and one paint record per distinct (part, sub-part, material index) that
	/// asked for an instance of it.
	/// </summary>
	public class MultiMaterial
	{
		public Material						m_Original;
		public List <MultiMaterialPaintRecord>	m_MMPaintRecords;
		public MultiMaterial()
		{
			if (m_MMPaintRecords == null)
			{
				m_MMPaintRecords = new List<MultiMaterialPaintRecord>();
			}
		}
		public MultiMaterial(Material orig)
		{
			m_Original = orig;
			if (m_MMPaintRecords == null)
			{
				m_MMPaintRecords = new List<MultiMaterialPaintRecord>();
			}
		}
	}

	/// <summary>
	/// m_Owner points back to the MultiMaterial whose list holds this record.
	/// </summary>
	public class MultiMaterialPaintRecord
	{
		public Material							m_Instance;
		public Part								m_Part;
		public SubPart							m_SubPart;
		public int 								m_MaterialIndex	= -1;
		public MultiMaterial					m_Owner;
		
		public MultiMaterialPaintRecord()
		{
		}
		public MultiMaterialPaintRecord(Material instance, Part part, SubPart subPart, int materialIndex, MultiMaterial owner)
		{
			m_Instance		= instance;
			m_Part			= part;
			m_SubPart		= subPart;
			m_MaterialIndex = materialIndex;
			m_Owner			= owner;
		}
	}

	private List<MultiMaterialsGroup>		ModelMultiMaterials;
	/// <summary>
	/// Both loops count down, so groups and their materials are stored in reverse order, and source
	/// groups with no materials are skipped.
	/// </summary>
	void InitMultiMaterils()
	{
		ModelMultiMaterials = new List<MultiMaterialsGroup>();

		MultiMaterials multiMaterialsContent	= gameObject.GetComponentInChildren<MultiMaterials>();
		if (null != multiMaterialsContent)
		{
			int groupsCount = multiMaterialsContent.MaterialGroups.Count;
			while (groupsCount-- > 0)
			{
				if (0 < multiMaterialsContent.MaterialGroups[groupsCount].Materials.Count)
				{
					MultiMaterialsGroup tmpGroup = new MultiMaterialsGroup();

					int materialsCount = multiMaterialsContent.MaterialGroups[groupsCount].Materials.Count;
					while (materialsCount-- > 0)
					{
						tmpGroup.m_MultiMaterials.Add(
							new MultiMaterial(multiMaterialsContent.MaterialGroups[groupsCount].Materials[materialsCount].Material)
							);
					}

					ModelMultiMaterials.Add(tmpGroup);
				}
			}
		}
	}

	/// <summary>
	/// The first group holding the original wins. A repeated key returns the stored instance: part
	/// P at index 0 first creates I1 and a record, a second call for P returns I1, and part Q gets
	/// a new I2. Materials in no group get a fresh, unrecorded instance on every call.
	/// </summary>
	public Material InstantiateMaterialOrMultiMaterial(Material materialToInstantiate, Part part, SubPart subPart, int materialIndex)
	{
		Material diversion = null;
		for (int i = 0; i < ModelMultiMaterials.Count; i++) 
		{ 
			int materialIndexInGroup = ModelMultiMaterials[i].m_MultiMaterials.FindIndex(x => x.m_Original == materialToInstantiate);
			if (0 <= materialIndexInGroup)
			{
				MultiMaterialPaintRecord		mmPaintRecord	= ModelMultiMaterials[i].m_MultiMaterials[materialIndexInGroup].m_MMPaintRecords.Find(
					x => (x.m_Part==part && x.m_SubPart==subPart && x.m_MaterialIndex==materialIndex));
				if (mmPaintRecord == null)
				{
					diversion = TelrotroUtils.InstantiateMaterial(materialToInstantiate);

					// extra registration
					ModelMultiMaterials[i].m_InstancesInGroup.Add(diversion);
					ModelMultiMaterials[i].m_MultiMaterials[materialIndexInGroup].m_MMPaintRecords.Add(new MultiMaterialPaintRecord(diversion, part, subPart, materialIndex, ModelMultiMaterials[i].m_MultiMaterials[materialIndexInGroup]));
				}
				else
				{
					diversion = mmPaintRecord.m_Instance;
				}
				break;
			}
		}

		// default material is different from those materials in multimaterials (usually it's just opt_env)
		if (null == diversion)
		{
			diversion = TelrotroUtils.InstantiateMaterial(materialToInstantiate);
		}

		return diversion;
	}

	/// <summary>
	/// When materialToCheck is an instance of some group, every record of every original in that
	/// first matching group is appended to the caller's list, which is not cleared, and true is
	/// returned.
	/// </summary>
	public bool FindMultiMaterialGroupToPaint(Material materialToCheck, ref List<MultiMaterialPaintRecord> group)
	{
		bool diversion = false;
		for (int i = 0; i < ModelMultiMaterials.Count; i++) 
		{ 
			if (null != ModelMultiMaterials[i].m_InstancesInGroup.Find(x => x == materialToCheck))
			{
				int materialsCount = ModelMultiMaterials[i].m_MultiMaterials.Count;
				while(materialsCount-- > 0)
				{
					int records = ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords.Count;

					while (records-- > 0)
					{
						group.Add(ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords[records]);
					}
				}
				diversion = true;
				break;
			}
		}
		return diversion;
	}

	// detect material instances which are present in just one paintRecord
	public void ResetLonelyMultiMaterials()
	{
		for (int i = 0; i < ModelMultiMaterials.Count; i++) 
		{
			int materialsCount = ModelMultiMaterials[i].m_MultiMaterials.Count;
			while(materialsCount-- > 0)
			{
				int records = ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords.Count;
				while (records-- > 0)
				{
					// if part is destroyed hence materialInstance is in lonely MultiMaterial, lost material instances are converted to original materials
					if (null == ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords[records].m_Part)
					{
						TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(
							ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_Original, 
							ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords[records].m_Instance
							);
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies from the most recently registered instance of the group into every part-less record.
	/// Load_Json calls it after restoring paint so the secondary mesh matches.
	/// </summary>
	public void SyncLonelyMultiMaterials()
	{
		for (int i = 0; i < ModelMultiMaterials.Count; i++) 
		{
			int materialsCount = ModelMultiMaterials[i].m_MultiMaterials.Count;
			while(materialsCount-- > 0)
			{
				int records = ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords.Count;
				while (records-- > 0)
				{
					// if part is not destroyed hence materialInstance is in lonely MultiMaterial, get it finally to shared materials
					if (null == ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords[records].m_Part)
					{
						TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(
							ModelMultiMaterials[i].m_InstancesInGroup[ModelMultiMaterials[i].m_InstancesInGroup.Count-1], 
							ModelMultiMaterials[i].m_MultiMaterials[materialsCount].m_MMPaintRecords[records].m_Instance
							);
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks only at direct children of the model, not deeper descendants.
	/// </summary>
	void InitSkybox()
	{
		int skyboxLayer = LayerMask.NameToLayer("Environment");	
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.layer == skyboxLayer)
			{
				hasSkybox = true;
				return;
			}
		}
		hasSkybox = false;
	}

	/// <summary>
	/// Box is looked up again only when the manager exists and BoxName is set; otherwise the
	/// earlier value stays. With no box, the content root is hidden. With includingContent, the box
	/// is shown, initialised on this transform and its content hidden.
	/// </summary>
	void InitBox(bool includingContent)
	{
		if (BoxManager.Instance != null && !string.IsNullOrEmpty(BoxName))
		{
			Box		= BoxManager.Instance.FindBox(BoxName);
		}

		if (Box == null)
		{
			if (boxContentRoot != null)
			{
				boxContentRoot.SetActive(false);
			}
			return;
		}

		Box.model		= this;

		if (includingContent)
		{
			if (boxContentRoot != null && !boxContentRoot.gameObject.activeSelf)
			{
				boxContentRoot.SetActive(true);
			}

			Box.SetActive(true);
			Box.Init(transform);
			Box.ShowContent(false);
		}
	}

	void DeinitBox()
	{
		if (!hasBox)
		{
			return;
		}

		Box.Deinit();
	}

	/// <summary>
	/// Skipped during an unfinished tutorial and in expert mode. Only an untouched bag's initial
	/// part is moved, by finding the group based on it. The LOD switch applies only when that move
	/// completes the model.
	/// </summary>
	public void TakeOutInitialPart(Bag bag)
	{
		if (SingletonMonoBehaviourPersistent<Tutorial>.Instance != null && !SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished)
		{
			return;
		}

		if (null != Game.Instance.AssemblyManual && Game.Instance.AssemblyManual.book.ExpertMode)
		{
			return;
		}

		// this is only for initial standalone parts!
		if (bag != null && bag.initialPart != null && bag.virgin)
		{
			Group group		= PartGroups.Find(g => g.basePart == bag.initialPart);
			if (group != null)
			{
				group.Show(E_ShowStyle.Normal);
				AddToWorkGroup(group, E_ChangeWG_Reason.InitPart);
			}
		}

		if (null != LodManager && completed)
		{
			LodManager.ForceLOD(1);
		}
	}

	public void ShowHierarchy(bool show)
	{
		Part[] allParts = RootObject.GetComponentsInChildren<Part>(true);
		foreach (Part part in allParts)
		{
			if (part.renderer != null)
			{
				part.Show(show ? E_ShowStyle.Normal : E_ShowStyle.Hide, true, false);
			}
		}
	}

	public void AddToWorkGroup(Group source, E_ChangeWG_Reason reason)
	{
		// The layer is set before the merge, and the work group is then recentred on its new
		// bounds.
		source.SetLayer(WorkGroup.gameObject.layer);

		WorkGroup.AddGroup(source);
		WorkGroup.gameObject.transform.position = WorkGroup.bounds.center;

		// hints
		if (!Game.LoadInProgress && null != Game.Instance && null != Game.Instance.AssemblyManual && !Game.Instance.AssemblyManual.book.HintsIcluded && source.single && source.basePart.Hint.TextID != 0)
		{
			// A hint appears only for a single-part group with a nonzero hint text, outside
			// loading, when the book doesn't include hints; any shown hint is closed first.
			if (IsShownHint)
			{
				if (ShowHint != null)
				{
					ShowHint(false, 0);
				}
				IsShownHint = false;
			}
			if (ShowHint != null)
			{
				ShowHint(true, source.basePart.Hint.TextID);
				IsShownHint = true;
				StartHideHint(source.basePart.Hint.TextID);
			}
		}

		// Removing an ordinary group from PartGroups is what makes AssembleAll's loops advance; a
		// work-group source, such as a bag store, is emptied instead.
		if (!source.isWorkGroup)
		{
			PartGroups.Remove(source);
		}
		else
		{
			source.RemoveAllParts();
		}

		Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);

		if (hasBox)
		{
			if (reason == E_ChangeWG_Reason.InitPart ||
				reason == E_ChangeWG_Reason.User ||
				reason == E_ChangeWG_Reason.AssembleAll ||
				reason == E_ChangeWG_Reason.AssemblePage )
			{
				Box.currentBag.UpdateShownParts();
			}
		}

		// Raised before the source is destroyed, so handlers can still read it.
		if (WorkGroupChanged != null)
		{
			WorkGroupChanged(WorkGroup, source, reason);
		}

		if (!source.isWorkGroup)
		{
			source.Destroy();
		}

		if (null != LodManager && completed)
		{
			if (	reason == E_ChangeWG_Reason.User || 
					reason == E_ChangeWG_Reason.AssemblePage || 
					reason == E_ChangeWG_Reason.AssembleAll)
			{
				LodManager.ForceLOD(1);
			}
		}
	}

	/// <summary>
	/// Cancels the pending hint timer, restores layers, hides the parts, empties the group, raises
	/// Clean with a null group and returns to LOD 0.
	/// </summary>
	public void CleanWorkGroup()
	{
		// hints
		if (null != Game.Instance && null != Game.Instance.AssemblyManual && !Game.Instance.AssemblyManual.book.HintsIcluded)
		{
			if (IsShownHint)
			{
				CancelInvoke("_HideHint");

				if (ShowHint != null)
				{
					ShowHint(false, 0);
				}
				IsShownHint = false;
			}
		}

		WorkGroup.SetOriginalLayer();
		WorkGroup.Show(E_ShowStyle.Hide, true);
		WorkGroup.RemoveAllParts();

		if (WorkGroupChanged != null)
		{
			WorkGroupChanged(WorkGroup, null, E_ChangeWG_Reason.Clean);
		}

		if (null != LodManager)
		{
			LodManager.ForceLOD(0);
		}
	}

	/// <summary>
	/// After this, PartGroups is null and GetProgress returns 0. With destroyWorkGroup false, the
	/// emptied main work group survives for Load_Json to reuse.
	/// </summary>
	public void CleanUp(bool destroyWorkGroup)
	{
		if (PartGroups != null)
		{
			for (int i = 0; i < PartGroups.Count; i++)
			{
				PartGroups[i].Destroy();
			}
			PartGroups.Clear();
			PartGroups = null;
		}

		if (WorkGroup != null)
		{
			CleanWorkGroup();

			if (destroyWorkGroup)
			{
				if (hasBox)
				{
					Box.DestroyWorkGroups();
				}

				m_MainWorkGroup.Destroy();
				m_MainWorkGroup = null;
			}
		}
	}

	//Function to check if the group is a multipart object or no
	public bool IsMultiGroup(Group group )
	{
		// An empty group counts as multipart, because no part fails the check.
		bool isMultipart = true;
		
		for (int i = 0; i < group.parts.Count; i++) {
			if(!group.parts[i].isMultiPart)
			{
				isMultipart = false;
				break;
			}
		}
		
		return isMultipart;
		
	}
	
	// place wg with its all parts to previus position in PartGroups
	public void PutWorkGroupBackToInventory()
	{
		if (WorkGroup.empty)
		{
			return;
		}

		bool isMultipart = IsMultiGroup(WorkGroup);
		string workgroupName = "group (w" + (isMultipart ? "m" : string.Empty) + "): " + WorkGroup.basePart.name + " + " + (WorkGroup.parts.Count - 1);
		
		Group newGroup			= new Group(workgroupName);
		newGroup.position		= WorkGroup.basePart.transform.position;
		
		// model keeps reference to groups in the list (putback)
		newGroup.AddGroup(WorkGroup);
		PartGroups.Add(newGroup);
		
		SortGroupsBySize();		
		Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);

		if (WorkGroupReturn != null)
		{
			WorkGroupReturn(newGroup);
		}
		
		// hints
		if (null != Game.Instance && null != Game.Instance.AssemblyManual && !Game.Instance.AssemblyManual.book.HintsIcluded)
		{
			if (IsShownHint)
			{
				CancelInvoke("_HideHint");

				if (ShowHint != null)
				{
					ShowHint(false, 0);
				}
				IsShownHint = false;
			}
		}

		CleanWorkGroup();
	}

	public void AssembleAll(bool currentPageOnly)
	{
		if (hasBox)
		{
			// The index advances only on skipped groups. An added group is removed from
			// PartGroups, so the next one moves into the same index.
			int partGroupsStartCnt = 0;
			while (partGroupsStartCnt < PartGroups.Count)
			{
				if (	PartGroups[partGroupsStartCnt].basePart.Bag != Box.currentBag || 
						(currentPageOnly && !PartGroups[partGroupsStartCnt].CanBePlaced(false)))
				{
					partGroupsStartCnt++;
					continue;
				}
				PartGroups[partGroupsStartCnt].Show(E_ShowStyle.Normal);
				AddToWorkGroup(PartGroups[partGroupsStartCnt], currentPageOnly ? E_ChangeWG_Reason.AssemblePage : E_ChangeWG_Reason.AssembleAll);
			}
			for (int i = 0; i < TapParts.Count; i++)
			{
				// With a box, a tap part places its points only once its required parts are in.
				if (TapParts[i].CheckRequiredParts())
				{
					TapParts[i].PlaceAll();
				}
			}
		} 
		else
		{
			// Each AddToWorkGroup removes PartGroups[0], so the loop ends when the list is empty.
			while (PartGroups.Count > 0)
			{
				PartGroups[0].Show(E_ShowStyle.Normal);
				AddToWorkGroup(PartGroups[0], E_ChangeWG_Reason.AssembleAll);
			}
			for (int i = 0; i < TapParts.Count; i++)
			{
				TapParts[i].PlaceAll();
			}
		}
	}
	
	/// <summary>
	/// Sorts descending by volume: volumes 5 and 2 give -1, so the larger group comes first.
	/// </summary>
	static int CompareGroupSize(Group group1 , Group group2)
	{
		float vol1	= group1.volume;
		float vol2	= group2.volume;
		if (vol1 < vol2)
		{
			return 1;
		}
		else if (vol1 > vol2)
		{
			return -1;
		}
		else
		{
			return 0;
		}
	}
	
	void SortGroupsBySize()
	{
		//must be sorted by size
		PartGroups.Sort(CompareGroupSize);
	}

	/// <summary>
	/// The slot, default -1, and BuildNum go to GameSave with the JSON.
	/// </summary>
	public void Save_Json(int slot = -1)
	{
		Save_Model model = new Save_Model(this);
		string modelJson = JsonMapper.ToJson(model);

		GameSave.SaveModel(saveName, slot, modelJson, BuildNum);
	}

	/// <summary>
	/// Public fields and parameterless constructors let JsonMapper.ToObject rebuild these save
	/// classes.
	/// </summary>
	private class Save_Model
	{
		public string m_ModelName;
		public string m_CurrentBag;
		public int m_ManualChapter;
		public bool m_ManualExpertMode;
		public List<ChaptersPages> m_ChaptersPages;
		public string m_Background;
		public List<Save_Group> 	m_PartGroups;
		public List<TapPart.Save_TapPart>		m_TapParts;
		public List<Save_Paint>					m_PartPaint;
		public List<Save_Sticker>		m_Stickers;
		public bool m_WasBuiltEver;
		public float m_BuildStartedTime;

		public Save_Model() {}

		public Save_Model(Model model)
		{
			m_ModelName	= model.name;
			m_ChaptersPages = new List<ChaptersPages>();
			m_PartGroups	= new List<Save_Group>();
			m_TapParts		= new List<TapPart.Save_TapPart>();
			m_PartPaint		= new List<Save_Paint>();
			m_Stickers		= new List<Save_Sticker>();

			CollectData(model);
		}

		/// <summary>
		/// Writes one group entry per part, not per group; Load_Json regroups parts by the saved
		/// group names.
		/// </summary>
		private void CollectData(Model model)
		{
			if (model.hasBox && model.Box.currentBag != null)
			{
				m_CurrentBag		= model.Box.currentBag.name;
			}
			// m_ManualChapter is needed for restoring even if there's no manual
			m_ManualChapter		= (Game.Instance.AssemblyManual != null) ? Game.Instance.AssemblyManual.manualChapter : 0;
			m_ManualExpertMode	= (Game.Instance.AssemblyManual != null) ? Game.Instance.AssemblyManual.book.ExpertMode : false;
			if (Game.Instance.AssemblyManual != null)
			{
				AssemblyManualContent	manualContent	= Game.Instance.AssemblyManual.ManualContent;
				for (int i = 0; i < Game.Instance.AssemblyManual.manualChaptersCount; i++)
				{
					// A finished page past the reached page raises it to finished+1: finished 4
					// and reached 2 give 5, while finished 1 and reached 3 keep 3.
					int reachedPageIndex = manualContent.Chapters[i].finishedPageIndex > manualContent.Chapters[i].reachedPageIndex
						? manualContent.Chapters[i].finishedPageIndex + 1
						: manualContent.Chapters[i].reachedPageIndex;

					m_ChaptersPages.Add(new ChaptersPages(i, manualContent.Chapters[i].leftPageIndex, manualContent.Chapters[i].finishedPageIndex, reachedPageIndex));
				}
			}

			// The background is read from the camera, not from CurrentBackgroundTextureName.
			m_Background	= GameCamera.Instance.Background.BackgroundTextureName;
			m_WasBuiltEver	= model.WasBuiltEver;
			m_BuildStartedTime = model.BuildStartedTime;

			for (int i = 0; i < model.AllParts.Count; i++)
			{
				m_PartGroups.Add(new Save_Group(model, model.AllParts[i]));
			}

			for (int i = 0; i < model.TapParts.Count; i++)
			{
				m_TapParts.Add(model.TapParts[i].GetSaveData_Json());
			}

			for (int i = 0; i < model.AllParts.Count; i++)
			{
				if (model.AllParts[i].paintMemory.Count == 0)
				{
					continue;
				}
				m_PartPaint.Add(new Save_Paint(model.AllParts[i]));
			}

			for (int i = 0, iend = model.Stickers.Count; i != iend; ++i)
			{
				StickerRecord sticker = model.Stickers[i];
				m_Stickers.Add(new Save_Sticker(sticker));
			}
		}
	}

	private class ChaptersPages
	{
		public int m_Chapter;
		public int m_PageIndex;
		public int m_FinishedPageIndex;
		public int m_ReachedPageIndex;

		public ChaptersPages() {}

		public ChaptersPages(int chapter, int pageIndex, int finishedPageIndex, int reachedPageIndex)
		{
			m_Chapter				= chapter;
			m_PageIndex				= pageIndex;
			m_FinishedPageIndex 	= finishedPageIndex;
			m_ReachedPageIndex		= reachedPageIndex;
		}
	}

	private class Save_Group
	{
		public string m_PartName;
		public string m_GroupName;
		public string m_BagName;

		public Save_Group() {}

		/// <summary>
		/// Parts of the current bag, once that bag is assembled, are saved under the bag's
		/// work-group store name instead of their own group.
		/// </summary>
		public Save_Group(Model model, Part part)
		{
			string groupName = part.Group.name;
			if (part.Bag != null && part.Bag == model.Box.currentBag && model.Box.currentBag.assembled)
			{
				groupName	= part.Bag.workGroupStore.name;
			}

			m_PartName	= part.name;
			m_GroupName = groupName;
			m_BagName	= part.Bag != null ? part.Bag.name : string.Empty;
		}
	}

	private class Save_Paint
	{
		public string m_PartName;
		public List<Save_PaintMaterial> m_PaintMaterials;

		public Save_Paint() {}

		public Save_Paint(Part part)
		{
			m_PartName	= part.name;
			m_PaintMaterials = new List<Save_PaintMaterial>();
			for (int i = 0; i < part.paintMemory.Count; i++)
			{
				m_PaintMaterials.Add(new Save_PaintMaterial(part.paintMemory[i]));
			}
		}
	}

	private class Save_PaintMaterial
	{
		public string m_SubPartName;
		public int m_Index;
		public string m_PaintName;
		
		public Save_PaintMaterial() {}
		
		public Save_PaintMaterial(Part.PaintRecord paintRecord)
		{
			// A null sub-part is saved as a null name, which Load_Json reads as the whole part.
			m_SubPartName	= (paintRecord.subPart != null) ? paintRecord.subPart.gameObject.name : null;
			m_Index			= paintRecord.index;
			m_PaintName		= paintRecord.paint.name;
		}
	}

	private class Save_Sticker
	{
		public string m_StickerName;
		public string m_PaintName;
		public StickerRecord.CameraInfo m_Camera;
		public StickerRecord.ProjectorInfo m_Projector;
		public bool m_PassThrough;
		public bool m_Twins;
		public bool m_Mirror;

		public Save_Sticker() {}

		public Save_Sticker(StickerRecord record)
		{
			m_StickerName	= record.StickerName;
			m_PaintName		= record.PaintName;

			m_Camera		= record.Camera;
			m_Projector		= record.Projector;
			m_PassThrough	= record.PassThrough;
			m_Twins			= record.Twins;
			m_Mirror		= record.Mirror;
		}
	}

	/// <summary>
	/// BuildNum is set even when loading fails. Both false returns happen before any state changes;
	/// after the check, groups are destroyed and rebuilt from the save.
	/// </summary>
	public bool Load_Json()
	{
		int buildNum = 0;
		string saveData		= GameSave.LoadModel(saveName, ref buildNum);
		BuildNum			= buildNum;

		if (string.IsNullOrEmpty(saveData))
		{
			return false;
		}

		Save_Model saveModel = JsonMapper.ToObject<Save_Model>(saveData);

		if (!CheckSave_Json(saveModel))
		{
			return false;
		}

		CleanUp(false); // destroy any default groups etc.

		// restore manual stuff
		if (Game.Instance != null && Game.Instance.AssemblyManual != null && saveModel.m_ChaptersPages != null)
		{
			AssemblyManualContent manualContent = Game.Instance.AssemblyManual.ManualContent;
			if (null != manualContent)
			{
				// Saved entries beyond the manual's chapter count are ignored. Each entry writes
				// into the chapter named by its own m_Chapter, and the next assembly page is
				// finished+1.
				int lastChapter = Mathf.Min(saveModel.m_ChaptersPages.Count, manualContent.Chapters.Count);
				for (int i = 0; i < lastChapter; i++)
				{
					manualContent.Chapters[saveModel.m_ChaptersPages[i].m_Chapter].finishedPageIndex = saveModel.m_ChaptersPages[i].m_FinishedPageIndex;
					manualContent.Chapters[saveModel.m_ChaptersPages[i].m_Chapter].nextAssemblyPageIndex = saveModel.m_ChaptersPages[i].m_FinishedPageIndex+1;
					manualContent.Chapters[saveModel.m_ChaptersPages[i].m_Chapter].leftPageIndex = saveModel.m_ChaptersPages[i].m_PageIndex;
					manualContent.Chapters[saveModel.m_ChaptersPages[i].m_Chapter].reachedPageIndex = saveModel.m_ChaptersPages[i].m_ReachedPageIndex;
				}
			}
			Game.Instance.AssemblyManual.book.ExpertMode = saveModel.m_ManualExpertMode;
			Game.Instance.AssemblyManual.SetManualChapter(saveModel.m_ManualChapter, false);
		}
		CurrentBackgroundTextureName = saveModel.m_Background;
		WasBuiltEver			= saveModel.m_WasBuiltEver;
		BuildStartedTime		= saveModel.m_BuildStartedTime;

		// restore groups (standalone)
		PartGroups = new List<Group>();
		for (int i = 0; i < saveModel.m_PartGroups.Count; ++i)
		{
			string partName		= saveModel.m_PartGroups[i].m_PartName;
			string groupName	= saveModel.m_PartGroups[i].m_GroupName;

			// Work-group entries are looked up under a " (tmp_wg)" name so they never merge with a
			// regular group of the same name.
			bool isWorkgroup = groupName.StartsWith(nameWorkGroup);
			string wgMask		= groupName + " (tmp_wg)";
			Group group						= FindOrCreateGroup(isWorkgroup ? wgMask : groupName);
			Part partToAdd					= AllParts.Find(part => part.name == partName);

			if (group == null || partToAdd == null)
				continue;

			group.AddPart(partToAdd);

			if (!isWorkgroup)
			{
				PartGroups.AddUnique(group);
			}
			else if (hasBox)
			{
				// The bag is chosen by its store's name first, then by the saved bag name. Parts
				// of a matching store go back into that store and the temporary group is
				// destroyed; others join the main work group.
				Bag bag = Box.bags.Find(b => b.workGroupStore.name == groupName);
				if(bag == null)
					bag = Box.bags.Find(b => b.name == saveModel.m_PartGroups[i].m_BagName);

				if(bag == null)
					continue;

				if (groupName == bag.workGroupStore.name)
				{
					bag.workGroupStore.AddGroup(group);
					group.Destroy();
				}
				else
				{
					AddToWorkGroup(group, E_ChangeWG_Reason.Load);
				}
			}
			else
			{
				AddToWorkGroup(group, E_ChangeWG_Reason.Load);
			}
		}

		// restore tap stuff
		for (int i = 0; i < saveModel.m_TapParts.Count; i++)
		{
			string tapPartName = saveModel.m_TapParts[i].m_TapPartName;
			TapPart tapPart = TapParts.Find(tp => tp.name == tapPartName);
			if (tapPart == null)
			{
				continue;
			}

			tapPart.Load_Json(saveModel.m_TapParts[i]);
		}

		// restore paint
		for (int i = 0; i < saveModel.m_PartPaint.Count; i++)
		{
			string partName = saveModel.m_PartPaint[i].m_PartName;
			Part part = AllParts.Find(p => p.name == partName);
			if (part == null)
			{
				continue;
			}

			for (int j = 0; j < saveModel.m_PartPaint[i].m_PaintMaterials.Count; j++)
			{
				string paintName	= saveModel.m_PartPaint[i].m_PaintMaterials[j].m_PaintName;
				// Missing paints, parts and tap parts are skipped, not treated as errors.
				Paint paint			= PaintShop.Instance.paintManager.FindPaint(paintName);
				if (paint == null)
				{
					continue;
				}

				string subPartName = saveModel.m_PartPaint[i].m_PaintMaterials[j].m_SubPartName;
				SubPart subPart		= !string.IsNullOrEmpty(subPartName) ? part.SubParts.Find(sp => sp.gameObject.name == subPartName) : null;
				part.PaintMaterial(subPart, saveModel.m_PartPaint[i].m_PaintMaterials[j].m_Index, paint);
			}
		}

		// Must follow the paint restore so part-less multi-material instances copy the
		// just-painted parameters.
		SyncLonelyMultiMaterials();

		// MARKER RESTORE
		if (saveModel.m_Stickers != null)
		{
			Stickers.Capacity = saveModel.m_Stickers.Count;

			for (int i = 0, iend = saveModel.m_Stickers.Count; i != iend; ++i)
			{
				Save_Sticker record = saveModel.m_Stickers[i];
				StickerRecord sticker = new StickerRecord()
				{
					StickerName		= record.m_StickerName,
					Sticker			= StickerShop.FindSticker(record.m_StickerName),

					PaintName		= record.m_PaintName,
					Paint			= PaintShop.Instance.paintManager.FindPaint(record.m_PaintName),

					Camera			= record.m_Camera,
					Projector		= record.m_Projector,
					PassThrough		= record.m_PassThrough,
					Twins			= record.m_Twins,
					Mirror			= record.m_Mirror,
				};

				Stickers.Add(sticker);

				if (Game.Instance.Model.ApplySticker != null)
				{
					Game.Instance.Model.ApplySticker(sticker);
				}
			}
		}
		else
		{
			Stickers.Capacity = 0;
		}

		// Groups were added in save order, so they are sorted by size again, then the work group's
		// layer is reapplied and listeners are told the load finished.
		SortGroupsBySize();

		WorkGroup.SetLayer(WorkGroup.gameObject.layer);

		Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);

		if (WorkGroupChanged != null)
		{
			WorkGroupChanged(WorkGroup, null, E_ChangeWG_Reason.Load);
		}

		return true;
	}

	/// <summary>
	/// Rejects missing lists, a part count other than AllParts.Count, unknown part names and, with
	/// a box, work-group entries whose bag is unknown. Manual pages and stickers may be missing.
	/// </summary>
	private bool CheckSave_Json(Save_Model save_model)
	{
		// check nulls
		if (save_model == null || save_model.m_PartGroups == null ||
			save_model.m_TapParts == null || save_model.m_PartPaint == null)
		{
			return false;
		}

		if (save_model.m_PartGroups.Count != AllParts.Count)
		{
			return false;
		}

		for (int i = 0; i < save_model.m_PartGroups.Count; ++i)
		{
			string partName		= save_model.m_PartGroups[i].m_PartName;
			string groupName	= save_model.m_PartGroups[i].m_GroupName;
			bool isWorkgroup	= groupName.StartsWith(nameWorkGroup);

			if (AllParts.Find(part => part.name == partName) == null)
			{
				return false;
			}

			if (isWorkgroup)
			{
				Bag bag = (hasBox) ? Box.bags.Find(b => b.name == save_model.m_PartGroups[i].m_BagName) : null;

				if (hasBox && bag == null)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Any shown hint is hidden and its timer cancelled first. The hide timer starts only when a
	/// ShowHint listener exists.
	/// </summary>
	public void ShowHintByTextId(int textId)
	{
		HideHint();

		// show hint
		if (ShowHint != null)
		{
			ShowHint(true, textId);
			IsShownHint = true;

			StartHideHint(textId);
		}
	}

	public void HideHint()
	{
		CancelInvoke("_HideHint");

		_HideHint();
	}

	void StartHideHint(int textId)
	{
		// Duration is INIT_DURATION plus WORD_DURATION per space-separated word: 10 words give 3 +
		// 10*0.3 = 6 seconds.
		int wordCount = TextDatabase.Localize[textId].Split(new [] { ' ' }).Length;
		// Invoke and CancelInvoke refer to the method by name, so "_HideHint" must match the
		// method name.
		Invoke("_HideHint", INIT_DURATION + wordCount*WORD_DURATION);
	}

	private void _HideHint()
	{
		// hide current shown hint (if any)
		if (IsShownHint)
		{
			if (ShowHint != null)
			{
				ShowHint(false, 0);
			}
			IsShownHint = false;
		}
	}

	private const		float					WORD_DURATION 	= 0.3f;
	private const		float					INIT_DURATION 	= 3.0f;

	/// <summary>
	/// Awake subscribes OnAnimParamChanged and OnTapPointPlaced to two of these fields; this class
	/// raises WorkGroupChanged, WorkGroupReturn, ShowHint and ApplySticker.
	/// </summary>
	public delegate void						WorkGroupChangedDelegate(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason);
	public delegate void						WorkGroupReturnDelegate(Group newGroup);
	public delegate void						TapPointPlacedDelegate(TapPart tapPart, TapPart.TapPoint tapPoint);
	public delegate void						AnimParamChangedDelegate(AnimParam param, bool requiredStateChanged);
	public delegate void						PartTappedDelegate(Part part, SubPart subPart, int materialIndex);
	public delegate void						AnimPlayDelegate(Part part, bool on);
	public delegate void						CrossSectionChangedDelegate(CrossSection active);
	public delegate void						PaintPartDelegate(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint);
	public delegate void						ApplyStickerDelegate(StickerRecord sticker);
	public delegate void						ShowHintDelegate(bool show, int textId);

	public		WorkGroupChangedDelegate		WorkGroupChanged;
	public		WorkGroupReturnDelegate			WorkGroupReturn;
	public		TapPointPlacedDelegate			TapPointPlaced;
	public		AnimParamChangedDelegate		AnimParamChanged;
	public		PartTappedDelegate				PartTapped;
	public		AnimPlayDelegate				AnimPlay;
	public		CrossSectionChangedDelegate		CrossSectionChanged;
	public 		PaintPartDelegate				PaintPart;
	public 		ApplyStickerDelegate			ModifySticker;
	public 		ApplyStickerDelegate			ApplySticker;
	public 		ApplyStickerDelegate			DeleteSticker;
	public		ShowHintDelegate				ShowHint;
}

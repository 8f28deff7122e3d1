/*
 * Holds the scene's single active model, switches between the workbench, paint, sticker, photo and
 * game modes, and drives model loading through coroutines that move a loading screen's progress
 * bar. Awake registers the instance and deactivates every product found under the scene root
 * except the current model. Start then shows the loading screen and calls SetStartupModel, which
 * picks or loads the product named in PersistentInfo and hands it to _InitializeModel. That
 * coroutine raises ModelPreChange, swaps the active model, restores saved JSON state and then
 * either raises ModelPostChange or opens the box view. Other components react by subscribing to
 * the public delegate fields, and progress is saved on quit and on focus loss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Awake fetches Options with GetComponent, and this attribute makes sure it exists; Jukebox,
/// ModelPartSelector and CardboardManager are not required, so their properties may be null.
/// </summary>
[RequireComponent(typeof(Options))]
public class Game : TelrotroBase
{
	/// <summary>
	/// Box is the starting mode, and SetMode has no case for it, so nothing is hidden or shown when
	/// entering or leaving Box.
	/// </summary>
	public enum E_Mode
	{
		Workbench,
		PaintShop,
		StickerShop,
		PhotoStudio,
		GameMode,
		Box,
	}

	public delegate void ModelPostChangeDelegate(Model newModel);
	public delegate void ModelPreChangeDelegate(Model oldModel, Model newModel);
	/// <summary>
	/// _OpenBoxView passes its computed showBoxView as reallyOpen, so listeners learn whether the
	/// box view was actually opened.
	/// </summary>
	public delegate void ModelShowBoxDelegate(Model newModel, bool reallyOpen = true);
	public delegate void PaintChangedDelegate(Paint currentPaint);
	public delegate void PaintDragBeginsDelegate(Paint currentPaint);
	public delegate void PaintDragEndsDelegate(Paint currentPaint);
	public delegate void PreLoadSceneDelegate(string sceneName);
	public delegate void ShowGameModeDelegate(bool show);
	public delegate void ShowPaintShopDelegate(bool show);
	public delegate void ShowPhotoStudioDelegate(bool show);
	public delegate void ShowStickerShopDelegate(bool show);
	public delegate void ShowWorkbenchDelegate(bool show);

	[SerializeField]
	ProductBase			m_Model				= null;
	public ParticleSystem m_AttractorParticle;
	public bool			m_WriteMaterials	=	false;

	[HideInInspector] public Manual AssemblyManual;

	/// <summary>
	/// Every product found under the scene root; SetActiveModel walks it, so it must be filled
	/// before the first SetActiveModel call and refreshed whenever a product is added.
	/// </summary>
	List<ProductBase>	Models;
	E_Mode				m_Mode				= E_Mode.Box;

	GuiViewLoadingScreen m_LoadingScreen;
	/// <summary>
	/// Set by Start during a scene transition so that Update opens the loading screen on a later
	/// frame instead of Start.
	/// </summary>
	bool				m_HaveToShowLoadingScreen;

	/// <summary>
	/// Plain delegate fields; every call site checks for null because a delegate may have no
	/// subscribers.
	/// </summary>
	public ModelPreChangeDelegate  ModelPreChange;
	public ModelPostChangeDelegate ModelPostChange;
	public ModelShowBoxDelegate    ModelShowBox;
	public ShowWorkbenchDelegate   ShowWorkbench;
	public ShowPaintShopDelegate   ShowPaintShop;
	public ShowPhotoStudioDelegate ShowPhotoStudio;
	public ShowStickerShopDelegate ShowStickerShop;
	public ShowGameModeDelegate	   ShowGameMode;
	public PaintChangedDelegate    PaintChanged;
	public PaintDragBeginsDelegate PaintDragBegins;
	public PaintDragEndsDelegate   PaintDragEnds;
	public PreLoadSceneDelegate    PreLoadScene;

	/// <summary>
	/// Set true in Awake before any screen is shown and cleared near the end of _InitializeModel,
	/// in HideLoadingScreen, or in OnDestroy.
	/// </summary>
	public static bool LoadingScreenActive { get; private set; }

	// properties
	public static Game		Instance				{ get; private set; }

	/// <summary>
	/// True while a downloadable product is loading, or while _InitializeModel or _ReloadModel is
	/// between stopping the old assembly and finishing.
	/// </summary>
	public static bool		LoadInProgress			{ get; private set; }

	public Options			Options					{ get; private set; }

	public Jukebox			Jukebox					{ get; private set; }

	public Model			Model
	{
		get { return TelrotroUtils.GetModel(m_Model); }
	}

	public ParticleSystem	attractorParticle
	{
		get { return m_AttractorParticle; }
	}

	public E_Mode mode
	{
		get { return m_Mode; }
	}

	public ModelPartSelector ModelPartSelector { get; private set; }

	public CardboardManager CardboardManager { get; private set; }

	/// <summary>
	/// A second Game destroys its own object and returns before touching static state, so the first
	/// instance stays registered; base.Awake still runs for it.
	/// </summary>
	void Awake()
	{
		base.Awake();

		if (Instance)
		{
			Destroy(gameObject);
			return;
		}

		LoadingScreenActive = true;

		JsonHelpers.Register();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Instance = this;
		Options = GetComponent<Options>();
		Jukebox = GetComponent<Jukebox>();
		ModelPartSelector = GetComponent<ModelPartSelector>();
		CardboardManager = GetComponent<CardboardManager>();
		m_Mode = E_Mode.Box;

		// Filled before SetActiveModel, which iterates this list; passing the serialized model
		// deactivates every other product.
		Models = TelrotroUtils.GetAvailableModels(transform.root);
		SetActiveModel(Model);
	}

	IEnumerator Start()
	{
		// A loading screen appears only when a model is queued in PersistentInfo or one is already
		// set.
		if (PersistentInfo.Instance.hasModelToLoad || Model != null)
		{
			WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
			// Outside a scene transition it fades in at once, shows the loading screen a frame
			// later, then waits for a 0.15 s fade out; during a transition Update shows the screen
			// instead.
			if (!PersistentInfo.Instance.isSceneTransition)
			{
				GuiFader.FadeInNow();
				yield return endOfFrame;
				ShowLoadingScreen();
				yield return endOfFrame;
				yield return GuiFader.FadeOut(0.15f);
			}
			else
			{
				m_HaveToShowLoadingScreen = true;
				yield return endOfFrame;
			}
		}

		SetStartupModel();
	}

	/// <summary>
	/// GameSave.Write also runs when a duplicate is destroyed; only the registered instance clears
	/// the static flags.
	/// </summary>
	void OnDestroy()
	{
		GameSave.Write();
		if (Instance != this)
		{
			return;
		}
		LoadingScreenActive = false;
		LoadInProgress = false;
		Instance = null;
	}

	/// <summary>
	/// Callback subscribed to the DLC package in SetStartupModel. Only a null parent or asset is
	/// treated as failure: the model is cleared and the loading screen hidden.
	/// </summary>
	private void AssetLoaded(GameObject parent, UnityEngine.Object asset, string url, bool failed)
	{
		if (parent == null || asset == null)
		{
			m_Model = null;
			HideLoadingScreen();
			GuiFader.FadeOut(0.25f);
			return;
		}

		// Rebuilt so the list includes the product created for the download before SetActiveModel
		// walks it.
		Models = TelrotroUtils.GetAvailableModels(transform.root);
		Model model = (asset as GameObject).GetComponent<Model>();
		LoadInProgress = false;
		InitializeModel(model, true);
	}

	/// <summary>
	/// The queued ModelInfo is cleared as soon as it is read, so it is only acted on once. A
	/// downloadable package is handed to a ProductDlc, and AssetLoaded continues from there.
	/// Otherwise, when a different model is active, Models is searched by main asset or package
	/// name; when none is active, the tutorial or a built-in model is instantiated under the root.
	/// If the active model already matches, product stays null and the current model is
	/// re-initialized.
	/// </summary>
	public void SetStartupModel()
	{
		ProductBase product = null;

		// load model from PersistentInfo
		if (PersistentInfo.Instance.hasModelToLoad)
		{
			ModelInfo modelInfoToLoad = PersistentInfo.Instance.modelInfo;
			PersistentInfo.Instance.modelInfo = null;

			if (modelInfoToLoad.IsDownloadable)
			{
				LoadInProgress = true;
				ProductDlc productDlc = TelrotroUtils.CreateProductDlc(transform.root, modelInfoToLoad);
				productDlc.dlcPackage.AssetLoaded += AssetLoaded;
				productDlc.Load(false);
				return;
			}
			else
			{
				if (Model != null && Model.name != modelInfoToLoad.MainAssetName && Model.name != modelInfoToLoad.PackageName)
				{
					for (int i = 0; i < Models.Count; ++i)
					{
						// Example: active model "A", queued info names "B", and "B" is a cooked-in
						// entry in Models, so product becomes that entry; the break after the
						// switch stops at the first name match.
						if (Models[i].name == modelInfoToLoad.MainAssetName || Models[i].name == modelInfoToLoad.PackageName)
						{
							switch (TelrotroUtils.GetModelNature(Models[i]))
							{
								case E_ModelNature.CookedIn:
									product = Models[i];
									break;

								case E_ModelNature.Downloadable:
									product = Models[i];
									(product as ProductDlc).Load(false);
									break;
							}

							break;
						}
					}
				}

				// does not exist in current models assets ?
				else if (Model == null)
				{
					Model model = null;

					// load tutorial model ?
					if (TelrotroUtils.IsTutorialModel(modelInfoToLoad))
					{
						model = TelrotroUtils.LoadTutorialModel();
					}
					// load builtin ?
					else if (SingletonMonoBehaviourPersistent<BuiltInProducts>.Instance.ContainsModel(modelInfoToLoad.MainAssetName))
					{
						model = TelrotroUtils.LoadBuiltInModel(modelInfoToLoad.MainAssetName);
					}

					// When neither the tutorial nor a built-in model applies, product stays null
					// and model2 falls back to Model, which is null on this path.
					product = model ? (ProductBase)Instantiate(model) : null;
					if (product != null)
					{
						product.transform.parent = transform.root;
						product.gameObject.SetActive(true);
					}
				}
			}
		}

		// set model
		Model model2 = product ? TelrotroUtils.GetModel(product) : Model;
		InitializeModel(model2, true);
	}

	/// <summary>
	/// Returns the Coroutine so callers such as _ResetModel can yield until initialization
	/// finishes.
	/// </summary>
	Coroutine InitializeModel(Model model, bool load)
	{
		return StartCoroutine(_InitializeModel(model, load));
	}

	/// <summary>
	/// Each step is separated by end-of-frame waits and moves the progress bar from 0.625 through
	/// 0.75 and 0.875 to 1. With load false, saved JSON is skipped and lightmaps are reset, which
	/// _ResetModel uses to rebuild a model from scratch.
	/// </summary>
	IEnumerator _InitializeModel(Model model, bool load)
	{
		WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

		yield return endOfFrame;

		// Model still refers to the outgoing model here, so listeners receive the old and new
		// models.
		if (ModelPreChange != null)
		{
			ModelPreChange(Model, model);
		}

		if (m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(0.625f);
		}
		yield return endOfFrame;

		if (null != AssemblyManual)
		{
			AssemblyManual.book.ExpertMode = false;
		}

		LoadInProgress = true;

		if (Model != null)
		{
			Model.StopAssembly();
		}
		yield return endOfFrame;

		// Swapped only after the old model's assembly has stopped; a null model deactivates
		// everything and ends the coroutine below.
		SetActiveModel(model);

		if (Model == null)
		{
			LoadInProgress = false;
			yield break;
		}

		if (m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(0.75f);
		}
		yield return endOfFrame;

		if (!load)
		{
			Model.ResetLightMaps(true);
		}

		Model.StartAssembly();
		Model.ShowHierarchy(false);

		if (m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(0.875f);
		}
		yield return endOfFrame;

		bool loaded = false;
		// The loader is polled every frame until it reports no load in progress, before Load_Json
		// runs.
		if (load)
		{
			// for some reason we have to wait until paint shop is completely done loading
			// otherwise we'll get graphic corruptions !?
			ProductLoader paintLoader = GameObject.Find("/Game/PaintShop_PaintInstances").GetComponent<ProductLoader>();
			while (paintLoader != null && paintLoader.IsLoadInProgress)
			{
				yield return endOfFrame;
			}

			loaded = Model.Load_Json();
		}

		// Lightmaps are reset with false only when saved state was actually restored.
		if (loaded)
		{
			Model.ResetLightMaps(false);
		}
		yield return endOfFrame;

		// With no saved state and no box, the work group is hidden here and shown again once the
		// load finishes.
		if (!loaded && !Model.hasBox)
		{
			Model.WorkGroup.Show(E_ShowStyle.Hide, true);
		}

		// handle first assembly log or user reset
		if (model != null	&&
			model.AssetBundleInfo != null &&
			model.AssetBundleInfo.PackageName == SingletonMonoBehaviourPersistent<Tutorial>.Instance.startModel &&
		    SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished == false		&&
			SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.BoxClosed			&&
			Model.GetProgress() > 0.001f)
		{
			model.ResetToDefaultState();
			yield return ResetModel();
			yield break;
		}

		GC.Collect();

		LoadInProgress = false;
		GameSave.CurrentModel = Model.AssetBundleInfo.PackageName;

		if (m_LoadingScreen)
		{
			m_LoadingScreen.progressBar.SetValue(1);
		}
		yield return endOfFrame;
		yield return endOfFrame;

		// A model without a box goes straight to its work group; one with a box waits for the
		// whole box-view flow in OpenBoxView.
		if (!Model.hasBox)
		{
			if (ModelPostChange != null)
			{
				ModelPostChange(Model);
			}

			Model.WorkGroup.Show(E_ShowStyle.Normal, true);
		}
		else
		{
			yield return OpenBoxView();
		}

		if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished &&
		    SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.BoxClosed)
		{
			SingletonMonoBehaviourPersistent<Tutorial>.Instance.Advance(true, true, true);
		}

		// The static flag clears two frames before the screen itself is hidden.
		LoadingScreenActive = false;
		yield return endOfFrame;
		yield return endOfFrame;
		HideLoadingScreen();
		Player.Instance.BlackBoard.Desire.OrbitCamera.HideModel = false;
		ModelPartSelector.PrepareTelrotroModelCurrentVisibility(null);
	}
	
	public Coroutine ReloadModel()
	{
		return StartCoroutine(_ReloadModel());
	}

	/// <summary>
	/// Reloads the current model's saved state in place: ModelPreChange receives the same model
	/// twice, the box is deactivated, and shown parts are refreshed after the JSON load.
	/// </summary>
	IEnumerator _ReloadModel()
	{
		WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

		yield return endOfFrame;

		if (ModelPreChange != null)
		{
			ModelPreChange(Model, Model);
		}

		LoadInProgress = true;

		if (Model != null)
		{
			Model.StopAssembly();
		}
		yield return endOfFrame;
		yield return endOfFrame;

		Model.ResetLightMaps(true);

		Model.StartAssembly();
		Model.Box.Deactivate();
		Model.ShowHierarchy(false);

		yield return endOfFrame;

		bool loaded = false;
		loaded = Model.Load_Json();
		Model.Box.UpdateShownParts();

		if (loaded)
		{
			Model.ResetLightMaps(false);
		}
		yield return endOfFrame;

		GC.Collect();

		LoadInProgress = false;

		yield return endOfFrame;
		yield return endOfFrame;

		if (ModelPostChange != null)
		{
			ModelPostChange(Model);
		}

		// Example: with an empty work group and completedBagChapterIndex -1, bag 0 is chosen; with
		// index 3, bag 3 is chosen.
		if (Model.WorkGroup.empty || Model.Box.currentBag == null)
		{
			// we completed the assembly or a user reset but have no workgroup to work with anymore so open box....
			if (Model.Box.completedBagChapterIndex >= 0)
			{
				Model.Box.SetCurrentBag(Model.Box.completedBagChapterIndex);
			}
			else
			{
				Model.Box.SetCurrentBag(0);
			}
		}

		Model.WorkGroup.Show(E_ShowStyle.Normal, true);

		if (AssemblyManual != null)
		{
			AssemblyManual.manualChapter = Model.Box.currentBag.chapterIndex;
		}

		// LOD 1 is forced for a completed model, and LOD 0 otherwise.
		if (null != Model.LodManager)
		{
			if (Model.completed)
			{
				Model.LodManager.ForceLOD(1);
			}
			else
			{
				Model.LodManager.ForceLOD(0);
			}
		}
	}

	/// <summary>
	/// Returns false when there is nothing to load, which tells Update to stop retrying.
	/// </summary>
	bool ShowLoadingScreen()
	{
		if (PersistentInfo.Instance.hasModelToLoad || Model != null)
		{
			m_LoadingScreen	= GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();
			LoadingScreenActive = true;
			return true;
		}
		return false;
	}

	void PopAllViews()
	{
		GuiFrontendTelrotro.CloseAll(true);
	}

	/// <summary>
	/// Acts only while a screen reference is held, so a second call does nothing.
	/// </summary>
	void HideLoadingScreen()
	{
		if (m_LoadingScreen)
		{
			m_LoadingScreen = null;
			GuiFrontendTelrotro.HideScreen<GuiViewLoadingScreen>();
			LoadingScreenActive = false;
		}
	}

	/// <summary>
	/// While the tutorial is advancing the call is ignored; at the StartAssembly step the tutorial
	/// is advanced first. A progress of exactly zero counts as a new build and stamps its start
	/// time.
	/// </summary>
	public void StartBagAssembly(Bag bag, bool animate = true)
	{
		if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished)
		{
			if (SingletonMonoBehaviourPersistent<Tutorial>.Instance.advancing)
			{
				return;
			}

			if (SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.StartAssembly)
			{
				SingletonMonoBehaviourPersistent<Tutorial>.Instance.Advance(true, false, true);
			}
		}

		StartCoroutine(_StartBagAssembly(bag, animate));

		if (Model.GetProgress() == 0.0f)
		{
			++Model.BuildNum;
			Model.BuildStartedTime = PersistentInfo.Instance.timeSinceFirstRun;
		}
	}

	/// <summary>
	/// The box animation plays only when animate is set and the tutorial is finished or at or
	/// before StartAssembly. Without a current bag the coroutine stops after ModelPostChange,
	/// before the manual chapter is set or a part is taken out.
	/// </summary>
	IEnumerator _StartBagAssembly(Bag bag, bool animate)
	{
		if (animate)
		{
			if (SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished ||
				SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress <= Tutorial.E_Progress.StartAssembly)
			{
				yield return Model.Box.AnimateBox(true);
			}
		}

		Model.Box.Deactivate();

		yield return new WaitForEndOfFrame();

		if (ModelPostChange != null)
		{
			ModelPostChange(Model);
		}

		if (Model.Box.currentBag == null)
		{
			yield break;
		}

		Game.Instance.AssemblyManual.SetManualChapter(Model.Box.currentBag.chapterIndex, false);
		Model.TakeOutInitialPart(Model.Box.currentBag);

		Model.WorkGroup.Show(E_ShowStyle.Normal, true);
	}

	public Coroutine ResetModel()
	{
		return StartCoroutine(_ResetModel());
	}

	/// <summary>
	/// Re-initializes without loading JSON, then saves one frame later so the reset state replaces
	/// the saved one.
	/// </summary>
	IEnumerator _ResetModel()
	{
		yield return InitializeModel(Model, false);
		yield return null;
		Model.Save_Json(-1);
	}

	public Coroutine OpenBoxView()
	{
		return StartCoroutine(_OpenBoxView());
	}

	/// <summary>
	/// The box view is shown only for an incomplete model with unassembled bags, with the tutorial
	/// finished or at or before StartAssembly, outside VR mode. Otherwise the box is deactivated
	/// and assembly resumes directly at the completed bag's chapter, or at bag 0, with no
	/// animation.
	/// </summary>
	IEnumerator _OpenBoxView()
	{
		if (!Model.hasBox)
		{
			yield break;
		}

		Model.Box.Activate();

		bool showBoxView =	!Model.completed
						&&	!Model.Box.allBagsAssembled
						&&	(SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished ||
							 SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress <= Tutorial.E_Progress.StartAssembly)
						&& !TelrotroBase.VRMode;

		if (showBoxView)
		{
			if (Model.WorkGroup != null)
			{
				Model.WorkGroup.Show(E_ShowStyle.Hide, true);
			}

			if (GameCamera.Instance != null && GameCamera.Instance.autoRotate != null)
			{
				GameCamera.Instance.autoRotate.ResetInputParams();
			}
		}
		else
		{
			Model.Box.Deactivate();
		}

		if (ModelShowBox != null)
		{
			ModelShowBox(Model, showBoxView);
		}

		if (showBoxView)
		{
			yield return Model.Box.AnimateBox(false);

			if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished &&
				SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.StartAssembly)
			{
				yield return Model.Box.OpenCloseCover(true, false);
			}

			// Entering Box hides the previous mode through SetMode.
			SetMode(E_Mode.Box);
		}
		else
		{
			if (Model.Box.completedBagChapterIndex >= 0)
			{
				Model.Box.SetCurrentBag(Model.Box.completedBagChapterIndex);
			}
			else
			{
				Model.Box.SetCurrentBag(0);
			}

			StartBagAssembly(Model.Box.currentBag, false);
		}
	}

	/// <summary>
	/// Every product, including a DLC's loaded model and each box, is deactivated before the new
	/// model is activated. A null model leaves everything inactive.
	/// </summary>
	public void SetActiveModel(Model model)
	{
		m_Model = model;

		for (int i = 0; i < Models.Count; ++i)
		{
			Models[i].gameObject.SetActive(false);

			Box box = null;
			if (TelrotroUtils.GetModelNature(Models[i]) == E_ModelNature.Downloadable)
			{
				if ((Models[i] as ProductDlc).model)
				{
					(Models[i] as ProductDlc).model.gameObject.SetActive(false);
					box = (Models[i] as ProductDlc).model.Box;
				}
			}
			else
			{
				box = (Models[i] as Model).Box;
			}

			if (box != null)
			{
				box.SetActive(false);
			}
		}

		if (Model != null)
		{
			Model.gameObject.SetActive(true);
			if (Model.hasBox)
			{
				Model.Box.SetActive(true);
				Model.Box.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Ignored while a level is already loading; VR mode is switched off before cleanup starts.
	/// </summary>
	public void LoadScene(string sceneName)
	{
		if (Application.isLoadingLevel)
		{
			return;
		}

		CardboardManager.VRModeActive = false;

		StartCoroutine(_CleanupAndLoadScene(sceneName));
	}

	/// <summary>
	/// Listeners get a frame to react, the screen fades for 0.15 s and all views close. Coroutines
	/// and pending invokes on the camera, player and GUI singletons are then stopped before the
	/// scene is loaded.
	/// </summary>
	IEnumerator _CleanupAndLoadScene(string sceneName)
	{
		if (PreLoadScene != null)
		{
			PreLoadScene(sceneName);
			yield return new WaitForEndOfFrame();
		}

		yield return GuiFader.FadeIn(0.15f);

		PopAllViews();
		yield return new WaitForEndOfFrame();

		if (GameCamera.Instance)
		{
			GameCamera.Instance.StopAllCoroutines();
			GameCamera.Instance.CancelInvoke();
		}

		if (Player.Instance)
		{
			Player.Instance.StopAllCoroutines();
			Player.Instance.CancelInvoke();
		}

		if (GameGui.Instance)
		{
			GameGui.Instance.StopAllCoroutines();
			GameGui.Instance.CancelInvoke();
		}

		PersistentInfo.LoadScene(sceneName, null, true);
	}

	public void OpenWorkbench()
	{
		SetMode(E_Mode.Workbench);
	}

	public void OpenPaintShop()
	{
		SetMode(E_Mode.PaintShop);
	}

	public void OpenStickerShop()
	{
		SetMode(E_Mode.StickerShop);
	}

	public void OpenPhotoStudio()
	{
		SetMode(E_Mode.PhotoStudio);
	}

	public void OpenGameMode()
	{
		// Progress is saved before switching into game mode.
		Model.Save_Json(-1);
		SetMode(E_Mode.GameMode);
	}

	/// <summary>
	/// Renders the main camera into a temporary texture through its capture component and stores
	/// the PNG under the package name, or the model name if that is empty, at the save index from
	/// GameSave.
	/// </summary>
	public void SaveModelThumb()
	{
		MFCaptureCameraFX captureCam = Camera.main.GetComponent<MFCaptureCameraFX>();
		if (captureCam == null)
		{
			return;
		}

		const int width = 200;
		// Keeps the screen's aspect ratio: at 1920x1080 the height is 200 * 0.5625 = 112.5,
		// truncated to 112.
		int height = (int)(width * ((float)Screen.height / (float)Screen.width));
		RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.Default);
		captureCam.Target = rt;

		Camera.main.Render();

		Texture2D img = RenderUtils.RenderTextureToTexture2D(rt, TextureFormat.RGB24);
		captureCam.Target = null;

		RenderTexture.ReleaseTemporary(rt);
		rt = null;

		string packageName = !string.IsNullOrEmpty(Model.AssetBundleInfo.PackageName) ? Model.AssetBundleInfo.PackageName : Model.name;
		int index, cycle;
		GameSave.GetModelSavesInfo(packageName, out index, out cycle);
		GameSave.SaveModelThumb(packageName, index, img.EncodeToPNG());
		// A Texture2D is a native Unity object, so it is destroyed explicitly after encoding.
		Destroy(img);
	}

	/// <summary>
	/// Does nothing for the current mode; otherwise it hides the old mode, then records and shows
	/// the new one.
	/// </summary>
	void SetMode(E_Mode mode)
	{
		if (mode == m_Mode)
		{
			return;
		}

		switch (m_Mode)
		{
			case E_Mode.Workbench:		if (ShowWorkbench != null)		ShowWorkbench(false); break;
			case E_Mode.PaintShop:		if (PaintShop.Instance != null)	PaintShop.Instance.Show(false); if (ShowPaintShop != null) ShowPaintShop(false); break;
			case E_Mode.StickerShop:	StickerShop.Show(false);		if (ShowStickerShop != null) ShowStickerShop(false); break;
			case E_Mode.PhotoStudio:	if (PhotoStudio.Instance != null)	PhotoStudio.Instance.Show(false); if (ShowPhotoStudio != null) ShowPhotoStudio(false); break;
			case E_Mode.GameMode:		if (ShowGameMode != null) ShowGameMode(false); break;
		}

		m_Mode = mode;

		switch (mode)
		{
			case E_Mode.Workbench:		if (ShowWorkbench != null)		ShowWorkbench(true); break;
			case E_Mode.PaintShop:		if (PaintShop.Instance != null)	PaintShop.Instance.Show(true); if(ShowPaintShop != null) ShowPaintShop(true);	break;
			case E_Mode.StickerShop:	StickerShop.Show(true);			if (ShowStickerShop != null) ShowStickerShop(true); break;
			case E_Mode.PhotoStudio:	if (PhotoStudio.Instance != null)	PhotoStudio.Instance.Show(true);  if (ShowPhotoStudio != null) ShowPhotoStudio(true); break;
			case E_Mode.GameMode:		if (ShowGameMode != null) ShowGameMode(true); break;
		}
	}

	void Update()
	{
		// Retried every frame until a screen exists, which is then set to 0.5; the flag is dropped
		// if there is nothing to load.
		if (m_HaveToShowLoadingScreen)
		{
			if (ShowLoadingScreen())
			{
				if (m_LoadingScreen != null)
				{
					m_LoadingScreen.progressBar.SetValue(0.5f);
					m_HaveToShowLoadingScreen = false;
				}
			}
			else
			{
				m_HaveToShowLoadingScreen = false;
			}
		}

		Vector4 vshaderVec = Vector4.zero;
		// x is 1 when antialiasing is enabled and 0 otherwise; the other components stay zero.
		vshaderVec.x = QualitySettings.antiAliasing > 0 ? 1 : 0;
		Shader.SetGlobalVector("GlobalSwitches", vshaderVec);

		// Accumulated play time, written to GameSave on quit.
		PersistentInfo.Instance.timeSinceFirstRun += Time.deltaTime;
	}

	void OnApplicationQuit()
	{
		GameSave.TimeSinceFirstRun = PersistentInfo.Instance.timeSinceFirstRun;

		// save mod although tutorial is not completed = force progress saving
		if (Model != null)
		{
			Model.Save_Json(-1);
		}
	}

	/// <summary>
	/// Regaining focus does nothing; losing it saves the model's progress.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			return;
		}

		// save mod although tutorial is not completed = force progress saving
		if (Model != null)
		{
			Model.Save_Json(-1);
		}
	}
}

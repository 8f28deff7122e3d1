/*
 * Runs the hub scene of the app as a single MonoBehaviour. Awake claims a static singleton and
 * subscribes to BoxArtLoader events. The Start coroutine drives a loading screen through fixed
 * progress steps while it downloads the product index and picks the current model. Update then
 * turns a tap on the box mesh into loading the "dlc" scene, and it keeps the box art texture
 * resolved frame by frame. SetMode hides the old mode's objects and raises its Show delegate with
 * false before it shows the new one. The LoadInProgress flag makes Update ignore touches and skip
 * model resolution while Start is still running.
 */
using CALRIRO;
using CALRIRO.Plugins;
using CALRIRO.Plugins.PushNotifications;

using System.Collections;

using UnityEngine;

public sealed class Hub : TelrotroBase
{
    #region Delegates

    /// <summary>
    /// Each Show delegate is raised by SetMode with false when its mode is left and with true when
    /// it is entered; a null delegate is skipped.
    /// </summary>
    public delegate void ShowHubDelegate( bool show );
    public delegate void ShowShopDelegate( bool show );
    public delegate void ShowCollectionDelegate( bool show );
    public delegate void ShowSocialClubDelegate( bool show );
    public delegate void ShowPhotoAlbumDelegate( bool show );

    public delegate void StartTutorialDelegate( bool show );

    #endregion

    [SerializeField]
    private Transform m_CameraTarget = null;

    [SerializeField]
    private Transform m_BoxDummy = null;

    [SerializeField]
    private MeshRenderer m_BoxMesh = null;

    [SerializeField]
    private Transform m_ModelDummy = null;

	[SerializeField]
	private Material m_LoadingBoxMaterial;

    /// <summary>
    /// Init is the mode before the first SetMode call; it has no show or hide handler, so leaving
    /// Init hides nothing.
    /// </summary>
    private E_Mode m_Mode = E_Mode.Init;

    private ModelInfo m_ModelInfo = null;

    private Material m_BoxMaterial = null;

    private GuiViewLoadingScreen m_LoadingScreen = null;

    /// <summary>
    /// Set by Start when the scene was reached through a scene transition; Update then shows the
    /// loading screen and retries every frame until ShowScreen returns a screen.
    /// </summary>
    private bool m_HaveToShowLoadingScreen = false;

    /// <summary>
    /// Mouse position at the last button press, kept so that a release can be checked for drag
    /// distance.
    /// </summary>
    private Vector3 m_TouchPos = Vector3.zero;

    /// <summary>
    /// Static, so it survives scene loads and InitPlugins runs its setup at most once per process,
    /// even when a new Hub is created.
    /// </summary>
    private static bool m_PluginsInitialized = false;

    private BoxArt m_BoxArt = null;

    public ShowHubDelegate ShowHub;

    public ShowShopDelegate ShowShop;

    public ShowCollectionDelegate ShowCollection;

    public ShowSocialClubDelegate ShowSocialClub;

    public ShowPhotoAlbumDelegate ShowPhotoAlbum;      

    public static Hub hub = null;

    public static string MainMenurenwu;

    public static Hub Instance
    {
        get;
        private set;
    }

    public Transform cameraTarget
    {
        get { return m_CameraTarget; }
    }

    public E_Mode mode
    {
        get { return m_Mode; }
    }

    public Options Options
    {
        get;
        private set;
    }

    public Jukebox Jukebox
    {
        get;
        private set;
    }

    /// <summary>
    /// True from Awake until Start finishes; while set, Update returns before it handles touches,
    /// sets shader switches or resolves the model.
    /// </summary>
    public bool LoadInProgress
    {
        get;
        private set;
    }

    public enum E_Mode
    {
        Init,
        Hub,
        Shop,
        Collection,
        SocialClub,
        PhotoAlbum,
    }

    /// <summary>
    /// A second Hub destroys its own object and returns before it touches Instance or subscribes to
    /// any events. The first Hub keeps the screen awake and runs the one-time plugin setup. It also
    /// subscribes to the box art events that OnDestroy unsubscribes from.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        hub = this;

        if (Instance)
        {
            Destroy( gameObject );

            return;
        }
        LoadInProgress = true;

        Instance = this;

        m_Mode = E_Mode.Init;

        Options = GetComponent<Options>();
        Jukebox = GetComponent<Jukebox>();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        InitPlugins();

        Plugins.Manager.InitPlugins();

        BoxArtLoader.Instance.BoxArtLoaded += OnBoxArtLoaded;
        BoxArtLoader.Instance.CacheWillBeReleased += OnArtsCacheWillBeReleased;
        BoxArtLoader.Instance.CacheReleased += OnArtsCacheReleased;

    }

    /// <summary>
    /// Loads the hub in steps. The steps are language setup, the loading screen, the cache check,
    /// the product index download, an optional tutorial redirect, music, the current model, the
    /// dome and the download view. Each UpdateLoadingScreen call moves the progress bar from 0.5 to
    /// 1.0.
    /// </summary>
    private IEnumerator Start()
    {
        var endOfFrame = new WaitForEndOfFrame();

        // The text provider is only replaced when it is not already the Telrotro one. When the
        // selected language is AsDevice, the language is mapped from Application.systemLanguage.
        if (!( TextDatabase.DataProvider is TextDatabaseTelrotroDataProvider ))
        {
            TextDatabase.DataProvider = new TextDatabaseTelrotroDataProvider( false );

            TextDatabase.Language = ( ((Options.E_Language)global::Options.Instance.SelectedLanguage == Options.E_Language.AsDevice) ) ?
                Application.systemLanguage.ToGameLanguage() : global::Options.Instance.SelectedLanguage;
        }

        // On a cold start the loading screen is shown here behind a fade, with the Tutorial target
        // while the tutorial is unfinished. After a scene transition, showing it is left to
        // Update.
        if (!PersistentInfo.Instance.isSceneTransition)
        {
            GuiFader.FadeInNow();

            yield return endOfFrame;

            GuiViewLoadingScreen.SetLoadingTarget( Tutorial.Instance.finished ?
                                                   GuiViewLoadingScreen.E_LoadingTarget.Hub :
                                                   GuiViewLoadingScreen.E_LoadingTarget.Tutorial, true );

            m_LoadingScreen = GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();

            yield return endOfFrame;

            yield return GuiFader.FadeOut( 0.15f );

            yield return endOfFrame;
        } 
        else
        {
            m_HaveToShowLoadingScreen = true;

            yield return endOfFrame;
        }

        yield return endOfFrame;

        // CleanCache and the index download need Caching.ready, so the coroutine waits frame by
        // frame until the cache is ready.
        while (! Caching.ready)
        {
            yield return endOfFrame;
        }

        Caching.CleanCache();

        yield return ProductIndexLoader.Instance.Download();

        yield return endOfFrame;

        // When the tutorial is unfinished and its model exists, the "dlc" scene loads with no fade
        // and the coroutine ends here, so LoadInProgress stays true.
        if (OpenTutorialModel())
        {
            yield break;
        }

        yield return UpdateLoadingScreen( 0.5f, endOfFrame );


        if (Jukebox.enabled && !Jukebox.isPlaying && Options.Instance.EnableMusic)
        {
            Jukebox.Play( true );
        }

        yield return UpdateLoadingScreen( 0.55f, endOfFrame );


        // The loading material stands on the box until a real texture arrives.
        if (m_ModelInfo == null || m_ModelInfo.BoxArt == null)
		{
			SetBoxArt(m_LoadingBoxMaterial);
		}

        // LoadCurrentModel does its work before it returns null, so this yield only waits one
        // frame.
        yield return LoadCurrentModel();

        yield return UpdateLoadingScreen( 0.6f, endOfFrame );

        DomeLoader.Instance.Init();

        yield return UpdateLoadingScreen( 0.7f, endOfFrame );

        var view = GuiFrontendTelrotro.GetScreen<GuiViewDownloads>();
        if (view != null)
        {
            view.InitializeAnims();
        }

        yield return UpdateLoadingScreen( 0.8f, endOfFrame );

        yield return UpdateLoadingScreen( 0.9f, endOfFrame );

        // Only a shown loading screen is driven to 1.0 and hidden; LoadInProgress is cleared here
        // so input works before the vouchers and the review request.
        if (m_LoadingScreen)
        {
            yield return UpdateLoadingScreen ( 1.0f, endOfFrame );

            yield return endOfFrame;

            m_LoadingScreen = null;

            GuiFrontendTelrotro.HideScreen<GuiViewLoadingScreen>();

            LoadInProgress = false;

            yield return endOfFrame;
        }

        VoucherManager.Instance.UpdateVouchers();

        if (GameSave.AnyModelWasBuiltEver)
        {
            TelrotroUtils.AskForReview();
        }

        LoadInProgress = false;
    }

    /// <summary>
    /// Unsubscribing only happens while the loader still exists. The save is written and the
    /// instanced box material is destroyed here as well.
    /// </summary>
    private void OnDestroy()
    {	
        if (BoxArtLoader.Instance != null)
        {
	        if ( m_BoxArt != null )
	        {
	            BoxArtLoader.Instance.DeleteBoxArt( m_BoxArt );

	            m_BoxArt = null;
	        }

	        BoxArtLoader.Instance.BoxArtLoaded -= OnBoxArtLoaded;
	        BoxArtLoader.Instance.CacheWillBeReleased -= OnArtsCacheWillBeReleased;
	        BoxArtLoader.Instance.CacheReleased -= OnArtsCacheReleased;
        }

        GameSave.Write();

        ReleaseBoxArt();

        if (m_ModelInfo != null)
        {
            m_ModelInfo = null;
        }

        DeinitPlugins();
    }

    /// <summary>
    /// Runs every frame. It shows a deferred loading screen and, after loading, handles box taps.
    /// It also sets the global shader switch and advances the box art state for the current model.
    /// </summary>
    private void Update()
    {
        if (m_HaveToShowLoadingScreen)
        {
            m_LoadingScreen = GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();

            if (m_LoadingScreen != null)
            {
                m_LoadingScreen.progressBar.SetValue( 0.5f );

                m_HaveToShowLoadingScreen = false;
            }
        }

        if (LoadInProgress)
        {
            return;
        }

        // A tap counts only in Hub mode, with a model and a box mesh present, and only when the
        // hub screen is the top GUI screen.
        if (mode == E_Mode.Hub &&
            m_ModelInfo != null &&
            m_BoxMesh != null)
        {
            RememberTouchPoint();

            if (CheckBoxTouch())
            {
                var topScreen = GuiFrontendTelrotro.TopScreen();

                bool hubOpened = false;

                if ( topScreen )
                {
                    hubOpened = topScreen.name == GuiFrontendTelrotro.viewName_ScreenHub;
                }

                if ( hubOpened )
                {
                    TryToBuildModel(GameSave.CurrentModel);
                }
            }
        }

        var vector = Vector4.zero;

        // The x component of GlobalSwitches is 1 with any antialiasing level above 0 and 0 without
        // it, for example 1 at 4x MSAA.
        vector.x = QualitySettings.antiAliasing > 0 ? 1 : 0;

        Shader.SetGlobalVector("GlobalSwitches", vector);

        // Box art moves through states over frames. With no BoxArt, one is created and the loading
        // material shown. With a BoxArt but no texture yet, a download is requested. With no model
        // info, one is chosen below.
        if (m_ModelInfo != null)
        {

            if (m_BoxArt != null)
            {
                if (m_ModelInfo.BoxArt == null)
                {
                    BoxArtLoader.Instance.DownloadBoxArt(m_BoxArt, false);
                }
            }
            else
            {
                m_BoxArt = new BoxArt ( ProductIndexLoader.Instance.GetRawIndex( m_ModelInfo ), m_ModelInfo.ProductType );

				SetBoxArt(m_LoadingBoxMaterial);
            }
        }
        else if (string.IsNullOrEmpty(GameSave.CurrentModel) || GameSave.CurrentModel == Tutorial.Instance.startModel)
        {
            // An empty current model or the tutorial start model resolves to the tutorial model.
            m_ModelInfo = PersistentInfo.Instance.tutorialModelInfo;
        }
        else
        {
	        // Only Model-type products match here. A product that is missing, an index that is not
	        // fully loaded, or a product not in the cache also falls back to the tutorial model.
	        var productInfo = ProductIndexLoader.Instance.productInfo.Find(mi => mi.PackageName == GameSave.CurrentModel && mi.ProductType == E_ProductType.Model);

	        if ( productInfo == null || !ProductIndexLoader.Instance.isFullyLoaded || !ProductIndexLoader.Instance.IsInCache( productInfo ) )
	        {
	            m_ModelInfo = PersistentInfo.Instance.tutorialModelInfo;
	        }
	        else
	        {
	            m_ModelInfo = productInfo as ModelInfo;
	        }

        }

        // Play time accumulates every frame after loading and is written to
        // GameSave.TimeSinceFirstRun on quit.
        PersistentInfo.Instance.timeSinceFirstRun += Time.deltaTime;
    }

    private void OnApplicationQuit()
    {
        GameSave.TimeSinceFirstRun = PersistentInfo.Instance.timeSinceFirstRun;
    }

    private void OnApplicationFocus( bool pause )
    {
        // The cache limit becomes the free disk space plus what the cache already uses. For
        // example, 2 GB free and 1 GB cached gives a 3 GB limit.
        Caching.maximumAvailableDiskSpace = NativeUtils.GetFreeDiskspace() + Caching.spaceOccupied;
    }

    public void OpenHub()
    {
        SetMode( E_Mode.Hub );
    }

    public void OpenShop()
    {
        SetMode( E_Mode.Shop );
    }

    public void OpenCollection()
    {
        SetMode( E_Mode.Collection );
    }

    public void OpenPhotoGallery()
    {
        SetMode( E_Mode.PhotoAlbum );
    }

    /// <summary>
    /// Coroutines and pending Invoke calls on the hub camera and player are stopped first, so none
    /// of them keep running while PersistentInfo loads the scene.
    /// </summary>
    public void LoadScene(string scene, ModelInfo modelInfo, bool fadeIn = true)
    {
        if ( HubCamera.Instance )
        {
            HubCamera.Instance.StopAllCoroutines();
            HubCamera.Instance.CancelInvoke();
        }

        if (Player.Instance)
        {
            Player.Instance.StopAllCoroutines();
            Player.Instance.CancelInvoke();
        }

        PersistentInfo.LoadScene( scene, modelInfo, fadeIn );
    }

    /// <summary>
    /// An empty name returns. Otherwise the first DLC whose package name matches is passed on,
    /// which is null when none matches.
    /// </summary>
    public void TryToBuildModel(string modelName)
    {
        if (string.IsNullOrEmpty( modelName ))
        {
            return;
        }

        var modelDlc = ProductIndexLoader.Instance.productDlcs.Find( mdlc => mdlc.ProductInfo.PackageName == modelName );

        TryToBuildModel( modelDlc );
    }

    public void TryToBuildModel(ProductDlc modelDlc)
    { 
        // Records the package name of the hub's current model in MainMenurenwu before a null DLC
        // is rejected.
        MainMenurenwu = m_ModelInfo.PackageName;

        if (null == modelDlc)
        {
            return;
        }

        OpenWorkbenchWithModel( modelDlc );
    }

    /// <summary>
    /// Performs the cloud init, settings load, push registration, badge and notification clearing,
    /// and restores saved play time, guarded by the static flag.
    /// </summary>
    private void InitPlugins()
    {
        if (m_PluginsInitialized)
        {
            return;
        }
        m_PluginsInitialized = true;

        CloudTelrotro.Init();
        GameSettings.Load();

        PushNotificationsMgr.RegisterForPushNotifications();

        PushNotificationsMgr.ClearApplicationIconBadgeNumber();
        PushNotificationsMgr.ClearNotificationCenter();

        PersistentInfo.Instance.timeSinceFirstRun = GameSave.TimeSinceFirstRun;
    }

    private void DeinitPlugins()
    {
    }

    /// <summary>
    /// Returns the frame wait it was given, so a caller can set the bar and yield in one statement.
    /// </summary>
    private WaitForEndOfFrame UpdateLoadingScreen(float value, WaitForEndOfFrame endOfFrame = null)
    {
        if (m_LoadingScreen != null)
        {
            m_LoadingScreen.progressBar.SetValue( value );
        }

        return endOfFrame;
    }

    /// <summary>
    /// Returns true only when it has started loading the tutorial scene; Start then stops.
    /// </summary>
    private bool OpenTutorialModel()
    { 
        if (Tutorial.Instance.finished)
        {
            return false;
        }

        if (PersistentInfo.Instance.tutorialModelInfo == null)
        {
            return false;
        }

        LoadScene( "dlc", PersistentInfo.Instance.tutorialModelInfo, false );

        return true;
    }

    /// <summary>
    /// Any previous BoxArt is deleted first. Then the current model is picked by the same rules as
    /// in Update, except that any product type matches here. A fallback to the tutorial model also
    /// writes its package name back to GameSave.CurrentModel.
    /// </summary>
    private Coroutine LoadCurrentModel()
    {
		if ( m_BoxArt != null )
		{
			BoxArtLoader.Instance.DeleteBoxArt( m_BoxArt );

			m_BoxArt = null;
		}

        if (string.IsNullOrEmpty( GameSave.CurrentModel ) || GameSave.CurrentModel == Tutorial.Instance.startModel)
        {
            m_ModelInfo = PersistentInfo.Instance.tutorialModelInfo;

			m_BoxArt = new BoxArt( ProductIndexLoader.Instance.GetRawIndex( m_ModelInfo ), m_ModelInfo.ProductType );

            SetBoxArt( m_ModelInfo.BoxArt );

            return null;
        }

        var productInfo = ProductIndexLoader.Instance.productInfo.
                                             Find(mi => mi.PackageName == GameSave.CurrentModel);

        if (productInfo == null || !ProductIndexLoader.Instance.isFullyLoaded || !ProductIndexLoader.Instance.IsInCache( productInfo ) )
        {
            m_ModelInfo = PersistentInfo.Instance.tutorialModelInfo;

            GameSave.CurrentModel = m_ModelInfo.PackageName;

			m_BoxArt = new BoxArt( ProductIndexLoader.Instance.GetRawIndex( m_ModelInfo ), m_ModelInfo.ProductType );

            SetBoxArt( m_ModelInfo.BoxArt );

            return null;
        } 

        m_ModelInfo = productInfo as ModelInfo;

		m_BoxArt = new BoxArt( ProductIndexLoader.Instance.GetRawIndex( productInfo ), productInfo.ProductType );

        // The box texture is applied later by OnBoxArtLoaded once this download finishes.
        BoxArtLoader.Instance.DownloadBoxArt(m_BoxArt, true);

        return null;
    }

    /// <summary>
    /// Only an event whose index and type match the current BoxArt is handled. If the model still
    /// has no texture, the loading material is shown and m_BoxArt is dropped, so Update creates a
    /// new BoxArt on the next frame.
    /// </summary>
    private void OnBoxArtLoaded(int index, E_ProductType type)
    {
	    if ( m_BoxArt != null )
	    {
	        if (m_BoxArt.index == index && m_BoxArt.type == type)
	        {
	            if (m_ModelInfo.BoxArt == null)
	            {
					SetBoxArt(m_LoadingBoxMaterial);

	                m_BoxArt = null;
	            }
	            else
	            {
	                SetBoxArt(m_ModelInfo.BoxArt);
	            }
	        }
        }
    }

    /// <summary>
    /// A null texture falls back to the loading material. The same texture as the current instanced
    /// material is a no-op. Otherwise the old instance is released and a new copy of the renderer's
    /// current shared material is given the texture.
    /// </summary>
    private void SetBoxArt(Texture2D boxArt)
    {
        if (boxArt == null)
        {
	        SetBoxArt( m_LoadingBoxMaterial );

            return;
        }

        if (m_BoxMesh)
        {
            if (m_BoxMaterial != null && m_BoxMaterial.mainTexture == boxArt)
            {
                return;
            }

            var meshRenderer = m_BoxMesh.GetComponent<Renderer>();

            ReleaseBoxArt();

            m_BoxMaterial = meshRenderer.sharedMaterial.InstantiateMaterial();
            m_BoxMaterial.mainTexture = boxArt;
            meshRenderer.sharedMaterial = m_BoxMaterial;
        }
    }

    /// <summary>
    /// The material is assigned as given, without instancing, and m_BoxMaterial keeps any earlier
    /// instance until ReleaseBoxArt.
    /// </summary>
    private void SetBoxArt(Material boxArtMat)
    {
        if (m_BoxMesh && boxArtMat)
        {
            var meshRenderer = m_BoxMesh.GetComponent<Renderer>();

            meshRenderer.sharedMaterial = boxArtMat;
        }
    }

    /// <summary>
    /// The texture is cleared before Destroy, so the destroyed material holds no reference to it.
    /// </summary>
    private void ReleaseBoxArt()
    {
        if (m_BoxMaterial != null)
        {
            m_BoxMaterial.mainTexture = null;

            Destroy(m_BoxMaterial);

            m_BoxMaterial = null;
        }
    }

    private void OpenWorkbenchWithModel(ProductDlc modelDlc)
    {
        if (null == modelDlc)
        {
            return;
        }

        LoadScene( "dlc", modelDlc.ProductInfo as ModelInfo, true );
    }

    /// <summary>
    /// Returns early when the mode is unchanged, so no handler runs twice. Otherwise the old mode's
    /// handler runs with false before m_Mode changes and the new mode's handler with true.
    /// SocialClub has no handler either way.
    /// </summary>
    private void SetMode(E_Mode mode)
    {
        if (m_Mode == mode)
        {
            return;
        }

        switch (m_Mode)
        {
            case E_Mode.Hub:
            {
                SetMode_Hub( false );
            }
            break;

            case E_Mode.Shop:
            {
                SetMode_Shop( false );
            }
            break;

            case E_Mode.Collection:
            {
                SetMode_Collection( false );
            }
            break;

            case E_Mode.SocialClub:
                break;

            case E_Mode.PhotoAlbum:
            {
                SetMode_PhotoGallery(false);
            }
            break;
                
        }

        m_Mode = mode;

        switch ( m_Mode )
        {
            case E_Mode.Hub:
            {
                SetMode_Hub( true );
            }
            break;

            case E_Mode.Shop:
            {
                SetMode_Shop( true );
            }
            break;

            case E_Mode.Collection:
            {
                SetMode_Collection( true );
            }
            break;

            case E_Mode.SocialClub:
                break;

            case E_Mode.PhotoAlbum:
            {
                SetMode_PhotoGallery(true);
            }
            break;

        }
    }

    /// <summary>
    /// Toggles the model and box dummies together with the ShowHub delegate.
    /// </summary>
    private void SetMode_Hub(bool show)
    {
        if (m_ModelDummy != null)
        {
            m_ModelDummy.gameObject.SetActive( show );
        }

        if (m_BoxDummy != null)
        {
            m_BoxDummy.gameObject.SetActive( show );
        }

        if ( ShowHub != null )
        {
            ShowHub( show );
        }
    }

    private void SetMode_Shop(bool show)
    {
        if ( ShowShop != null )
        {
            ShowShop( show );
        }
    }

    private void SetMode_Collection(bool show)
    {

        if (ModelCollection.Instance != null)
        {
            ModelCollection.Instance.Show( show );
        }

        if ( ShowCollection != null )
        {
            ShowCollection( show );
        }
    }

    private void SetMode_PhotoGallery(bool show)
    {
        if (PhotoAlbum.Instance != null)
        {
            PhotoAlbum.Instance.Show( show );
        }

        if (ShowPhotoAlbum != null)
        {
            ShowPhotoAlbum( show );
        }
    }

    private void RememberTouchPoint()
    {
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            m_TouchPos = Input.mousePosition;
        }
    }

    /// <summary>
    /// Drag distance is measured from the press point, with a threshold of 5 converted by
    /// GameGui.ToDpi.
    /// </summary>
    private bool HasTouchMoved()
    {
        if ( Vector3.Distance( m_TouchPos, Input.mousePosition ) > GameGui.ToDpi(5.0f) )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A tap is a button release that has not moved past the threshold and whose camera ray hits
    /// the box collider within 100 units.
    /// </summary>
    private bool CheckBoxTouch()
    {
        if ( !Input.GetMouseButtonUp( 0 ) )
        {
            return false;
        }

        if ( HasTouchMoved() )
        {
            return false;
        }

        Vector3 pos = Input.mousePosition;

        Ray ray = HubCamera.Instance.mainCamera.ScreenPointToRay( pos );

        RaycastHit hit;

        if (m_BoxMesh.GetComponent<Collider>().Raycast( ray, out hit, 100.0f ))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deletes this hub's BoxArt before the loader releases its cache and drops the reference.
    /// </summary>
    private void OnArtsCacheWillBeReleased()
    {
    	if ( m_BoxArt != null )
    	{
			if ( BoxArtLoader.Instance != null )
			{
				BoxArtLoader.Instance.DeleteBoxArt( m_BoxArt );
			}

			m_BoxArt = null;
		}
    }

    /// <summary>
    /// After the release, a BoxArt is recreated for the current model once the index is fully
    /// loaded and the model is found. Update then requests its download.
    /// </summary>
    private void OnArtsCacheReleased()
    {
        if (ProductIndexLoader.Instance == null)
        {
           return;
        }

        if (!ProductIndexLoader.Instance.isFullyLoaded)
        {
            return;
        }

    	var productInfo = ProductIndexLoader.Instance.productInfo.Find(mi => mi.PackageName == GameSave.CurrentModel);

        if (productInfo == null)
        {
            return;
        }

        m_ModelInfo = productInfo as ModelInfo;

        m_BoxArt = new BoxArt ( ProductIndexLoader.Instance.GetRawIndex( m_ModelInfo ), m_ModelInfo.ProductType );
    }
}

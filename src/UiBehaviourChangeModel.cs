/*
 * Shows a grid of buttons, one per cached model product, and lets the user switch the active model
 * by clicking one. Enabling the component subscribes to model-change events and to a nested
 * box-art loader, clones a hidden template button for each model, then marks the current model's
 * button as selected; disabling unsubscribes, shuts the loader down and destroys the clones along
 * with their textures. The nested loader supplies each button's thumbnail from a JPG cache on
 * disk, by shrinking box art already in memory, or by queueing a download that Update keeps
 * requesting every frame. Every button lookup goes by name: the prefix plus the package name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public sealed class UiBehaviourChangeModel : UiBehaviourBase
{
	/// <summary>
	/// Clone names are this prefix plus the package name; every m_Grid.GetChild lookup in this
	/// class depends on the two matching.
	/// </summary>
	const string BUTTON_ITEM_PREFIX = "ButtonItem#";
	const string IMAGE_SELECTION = "ImageSelection";
	const string IMAGE_SHADOW = "Shadow";

	/// <summary>
	/// How far the raw image moves toward the viewer on pointer enter; it is applied as a negative
	/// local z and reset to 0 on pointer exit.
	/// </summary>
	[Range(0, 200)]
	[SerializeField]
	float m_ItemHighlightZAmount = 50;
	
    [SerializeField]
	Color m_ItemShadowColorSelected = new Color32(165, 165, 165, 255);	

	Text m_TextTitle;
    GridLayoutGroup m_Grid;
	Button m_ButtonItem;
	/// <summary>
	/// Unselected shadow color, read from the template in Awake and restored on the previously
	/// selected button in _ChangeModel.
	/// </summary>
	Color m_ItemShadowColor;

    BoxArtCachedLoader m_BoxArtCachedLoader = new BoxArtCachedLoader();	
	
	/// <summary>
	/// Package name of the active model, set by UpdateSelection; used by the click guard and to
	/// find the button to deselect.
	/// </summary>
	string m_CurrentPackageName;
	

	
	protected override void Awake()
	{
		base.Awake();
	
		m_TextTitle = GetChild<Text>("TextTitle");
		m_TextTitle.text = TextDatabase.Localize[2007];

		m_Grid = GetChild<GridLayoutGroup>("Grid");
		
		m_ButtonItem = GetChild<Button>("ButtonItem");
		// The template stays inactive so it never shows as an item; DestroyItems skips it by
		// reference.
		m_ButtonItem.gameObject.SetActive(false);
		// Read from the untouched template, so it holds the default color before any clone is
		// restyled.
		m_ItemShadowColor = m_ButtonItem.GetChild<Image>(IMAGE_SHADOW).color;
	}
	
	
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	

	
	protected override void OnEnable()
	{
		base.OnEnable();
		// Every enable rebuilds the grid from scratch, and every disable tears it down.
		OnVRModeEntered();
	}
	
	
	
	protected override void OnDisable()
	{
		OnVRModeLeft();
		base.OnDisable();
	}
	
	
	
	void Update()
	{
		// Keeps the loader's queued downloads going; it only does work while items are pending.
		m_BoxArtCachedLoader.Update();
	}
	
	
	
	void OnVRModeEntered()
	{
		Game.Instance.ModelPostChange += OnModelPostChange;
		
		m_BoxArtCachedLoader.Init();
		// Subscribed before CreateItems because LoadBoxArt can raise BoxArtAvailable at once for
		// cached thumbnails; subscribing later would miss those.
		m_BoxArtCachedLoader.BoxArtAvailable += OnBoxArtAvailable;
	
		CreateItems();

		// Must run after CreateItems, since it finds the current model's button by name.
		UpdateSelection();
	}	
	
	
		
	void OnVRModeLeft()
	{
		// Drops any Invoke calls still pending on this component.
		CancelInvoke();

		Game.Instance.ModelPostChange -= OnModelPostChange;
		
		m_BoxArtCachedLoader.BoxArtAvailable -= OnBoxArtAvailable;
		// Clears the pending download queue and unsubscribes from BoxArtLoader before the buttons
		// go away.
		m_BoxArtCachedLoader.Destroy();		

		DestroyItems();
	}
	
	
	
	void OnBoxArtAvailable(string packageName, Texture2D boxArt)
	{
		// Results that arrive after teardown, or with no texture, are ignored.
		if (m_Grid == null || boxArt == null)
		{
			return;
		}
		
        Button button = m_Grid.GetChild<Button>(BUTTON_ITEM_PREFIX + packageName);
		RawImage image = button.GetComponentInChildren<RawImage>();
		Text text = button.GetComponentInChildren<Text>();
		
		image.texture = boxArt;
		// The name label shown by CreateItem is hidden once a picture replaces it.
		text.enabled = false;
	}
	
	
	
	void OnModelPostChange(Model newModel)
	{
		// Center curved grid (when switching to a new model / scene, because it doesn't see the original view direction)
		Game.Instance.CardboardManager.Recenter();

		// Fades out the overlay that _ChangeModel faded in before the load began.
		GuiFader.FadeOut(0.25f);

        UpdateSelection();
	}



	void CreateItems()
	{
		int productCount = ProductIndexLoader.Instance.productInfo.Count;
		// Walks the list from last to first; with a count of 3 it visits indices 2, 1 and 0. Only
		// products that are in cache and of type Model get a button.
		while (productCount-- > 0 )
		{
			ProductInfo productInfo = ProductIndexLoader.Instance.productInfo[productCount];
			
			if (ProductIndexLoader.Instance.IsInCache(productInfo))
			{
				if (productInfo.ProductType == E_ProductType.Model)
				{
					ModelInfo modelInfo = productInfo as ModelInfo;
					// CreateItem returns early when the cast yields null.
					CreateItem(modelInfo);
					
					m_BoxArtCachedLoader.LoadBoxArt(modelInfo);
				}
			}
		}
	}
	
	
		
	// Create a custom selection button for given model, which will be added to the selection grid
	void CreateItem(ModelInfo modelInfo)
	{
		if (modelInfo == null)
		{
			return;
		}

		// worldPositionStays false makes the clone keep its local layout values under the grid.
		GameObject go = GameObject.Instantiate(m_ButtonItem.gameObject) as GameObject;
		go.name = BUTTON_ITEM_PREFIX + modelInfo.PackageName;
		go.GetComponent<RectTransform>().SetParent(m_Grid.gameObject.transform, false);

		Button button = go.GetComponent<Button>();
		
		// The clone is still inactive here, so the search has to include inactive children.
		Text text = go.GetComponentInChildren<Text>(true);

		Image selection = button.GetChild<Image>(IMAGE_SELECTION);
		selection.enabled = false;

		text.text = TextDatabase.Localize[modelInfo.DisplayNameId];
		text.enabled = true;

		// Each lambda captures this call's modelInfo, so every button reports its own model.
		button.onClick.AddListener(
			() => 
			{
				OnModelButtonClick(modelInfo);
			}
		);

		// The template's EventTrigger must already contain PointerEnter and PointerExit entries;
		// Find returns null for a missing one.
		button.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerEnter).callback.AddListener(
			(BaseEventData evtData) => 
			{
				OnModelButtonPointerEnter(modelInfo);
			}
		);

		button.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerExit).callback.AddListener(
			(BaseEventData evtData) => 
			{
				OnModelButtonPointerExit(modelInfo);
			}
		);

		// Activated only after naming, parenting and wiring are done.
		go.SetActive(true);
	}
	
	
	
	void DestroyItems()
	{
		// Includes inactive children, which may include the template, so the loop skips it.
		Button[] buttons = m_Grid.GetComponentsInChildren<Button>(true);
		for (int i = 0; i < buttons.Length; i++)
        {
        	Button button = buttons[i];
			if (button == m_ButtonItem)
			{
				continue;
			}
			
			// Thumbnails are textures created at runtime, so each one is destroyed explicitly;
			// destroying the GameObject does not free them.
			Texture texture = button.gameObject.GetComponentInChildren<RawImage>(true).texture;
			if (texture != null)
			{
				Destroy(texture);
			}	

			Destroy(button.gameObject);
		}
	}
	
	
		
	void OnModelButtonClick(ModelInfo modelInfo)
	{
		// Clicks on the model already shown, or during a load, do nothing.
		if (modelInfo.PackageName == m_CurrentPackageName || Game.LoadInProgress)
		{
			return;
		}
			
		StartCoroutine(_ChangeModel(modelInfo));
	}
	
	
	
	void OnModelButtonPointerEnter(ModelInfo modelInfo)
	{
        Button button = m_Grid.GetChild<Button>(BUTTON_ITEM_PREFIX + modelInfo.PackageName);
		RectTransform rectTransform = button.GetComponentInChildren<RawImage>().GetComponent<RectTransform>();
		// Only z changes; x and y keep their layout position.
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, -m_ItemHighlightZAmount);
	}
	
	
	
	void OnModelButtonPointerExit(ModelInfo modelInfo)
	{
        Button button = m_Grid.GetChild<Button>(BUTTON_ITEM_PREFIX + modelInfo.PackageName);
		RectTransform rectTransform = button.GetComponentInChildren<RawImage>().GetComponent<RectTransform>();
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
	}
	
	
	
	void UpdateSelection()
	{
		m_CurrentPackageName = Game.Instance.Model.AssetBundleInfo.PackageName;

        Button button = m_Grid.GetChild<Button>(BUTTON_ITEM_PREFIX + m_CurrentPackageName);
		Image selection = button.GetChild<Image>(IMAGE_SELECTION);
		Image shadow = button.GetChild<Image>(IMAGE_SHADOW);

		// Disabling the Button component blocks clicks on the current item; _ChangeModel enables
		// it again when the selection moves.
		button.enabled = false;
		selection.enabled = true;
		shadow.color = m_ItemShadowColorSelected;
	}
	
	
	
	IEnumerator _ChangeModel(ModelInfo modelToLoad)
	{	
		if (Game.Instance == null)
		{
			yield break;
		}

        // Restores the old button's look: clickable again, no selection image, and the default
        // shadow color.
        Button btnCurrent = m_Grid.GetChild<Button>(BUTTON_ITEM_PREFIX + m_CurrentPackageName);
        Image selCurrent = btnCurrent.GetChild<Image>(IMAGE_SELECTION);
        Image shadowCurrent = btnCurrent.GetChild<Image>(IMAGE_SHADOW);
        btnCurrent.enabled = true;
        selCurrent.enabled = false;
        shadowCurrent.color = m_ItemShadowColor;

        Button btnToLoad = m_Grid.GetChild<Button>(BUTTON_ITEM_PREFIX + modelToLoad.PackageName);
        // Blocks repeat clicks on the target while the load runs.
        btnToLoad.enabled = false;

		TelrotroBase.VRMode = true;

		// Waits for the fade-in to finish before any scene changes, so they happen behind the
		// overlay.
		yield return GuiFader.FadeIn(0.25f);
        GuiInspiration.Reinit(modelToLoad.PackageName);

		Game.Instance.Model.ResetToDefaultState();
		Player.Instance.BlackBoard.Desire.OrbitCamera.HideModel = true;
		
		// Wait for the orbit camera to pass the minimum zoom distance before switching to avoid flicker
		WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
		yield return endOfFrame;
		yield return endOfFrame;

		// The active model is cleared, and the target is stored in PersistentInfo before the
		// unload and SetStartupModel.
		Game.Instance.SetActiveModel(null);
		PersistentInfo.Instance.modelInfo = modelToLoad;
		PersistentInfo.Instance.packageName = (modelToLoad != null ? modelToLoad.PackageName : string.Empty);
		
		// Unload unused assets
		AsyncOperation statusUnload = Resources.UnloadUnusedAssets();
		// Polled once per frame until the unload completes.
		while (statusUnload.isDone == false)
		{
			yield return null;
		}			
		yield return endOfFrame;
		
		Game.Instance.SetStartupModel();
	}
	
	


	/// <summary>
	/// Finds a thumbnail for each model and reports it through BoxArtAvailable. It is owned by the
	/// panel, which calls Init when enabled, Destroy when disabled and Update every frame.
	/// </summary>
	private sealed class BoxArtCachedLoader
	{
	    public System.Action<string, Texture2D> BoxArtAvailable;		
		
		/// <summary>
		/// Items waiting for a download; an entry is removed only in OnBoxArtLoaded, and Destroy
		/// clears the list.
		/// </summary>
		private List<BoxArt> m_BoxArtsToLoad = new List<BoxArt>();
		
		/// <summary>
		/// Integer divisor for thumbnail size; a 1024x512 box art becomes 256x128.
		/// </summary>
		private const int TEXTURE_RESIZE_DIV_FACTOR = 4;
		private const string CACHE_DIRECTORY_NAME = "BoxArtThumbnails";
		
		
	
		public void Init()
		{
			if (BoxArtLoader.Instance != null)
			{
				BoxArtLoader.Instance.BoxArtLoaded += OnBoxArtLoaded;
			}
		}

	
	
		public void Destroy()
		{
			m_BoxArtsToLoad.Clear();

			if (BoxArtLoader.Instance != null)
			{
				BoxArtLoader.Instance.BoxArtLoaded -= OnBoxArtLoaded;
				
				BoxArtLoader.Instance.ReleaseCache();
			}
		}

		
	
		/// <summary>
		/// Order of checks: disk cache, then box art already in memory (shrunk and saved to disk),
		/// and otherwise the item is queued for download. The first two report the texture
		/// immediately.
		/// </summary>
		public void LoadBoxArt(ModelInfo modelInfo)
		{
			string packageName = modelInfo.PackageName;
			Texture2D textureBoxArt = null;
				
			// 1) Check disk		
			if (IsCached(packageName))
			{
				textureBoxArt = LoadFromCache(packageName);
			}
				
			// 2.1) If not on disk, check if we have a remote resource
			if (textureBoxArt == null && modelInfo.BoxArt != null)
			{
				// Resize box art
				textureBoxArt = ResizeBoxArt(modelInfo.BoxArt, TEXTURE_RESIZE_DIV_FACTOR);
				
				SaveToCache(packageName, textureBoxArt);
			}

			
				
			// 3) If the thumbnail is available use it
			if (textureBoxArt != null)
			{
				if (BoxArtAvailable != null)
				{
					BoxArtAvailable(packageName, textureBoxArt);
				}
			}
			else // 4) Download box art
			{
				// Queued by raw index and product type, the pair OnBoxArtLoaded matches on.
				int index = ProductIndexLoader.Instance.GetRawIndex(modelInfo);
				m_BoxArtsToLoad.Add(new BoxArt(index, E_ProductType.Model));
			}
		}


		public void Update()
		{
			// Every frame, a download is requested again for each queued item whose box art is
			// still null.
			for (int i = 0; i < m_BoxArtsToLoad.Count; ++i)
			{
				BoxArt boxArt = m_BoxArtsToLoad[i];
                if (ProductIndexLoader.Instance.GetRawItem(boxArt.index, boxArt.type).BoxArt == null)
				{
					BoxArtLoader.Instance.DownloadBoxArt(boxArt, false);
				}
			}
		}
		
		
		 
		private void OnBoxArtLoaded(int idx, E_ProductType productType)
		{
			// Load events for items this loader did not queue are ignored.
			BoxArt boxArt = m_BoxArtsToLoad.Find(item => item.index==idx && item.type==productType);
			if (boxArt == null)
			{
				return;
			}

			ProductInfo productInfo = ProductIndexLoader.Instance.GetRawItem(idx, productType);
			if (productInfo != null && productInfo.BoxArt != null)
            {
                string packageName = productInfo.PackageName;
				Texture2D textureThumbnail = ResizeBoxArt(productInfo.BoxArt, TEXTURE_RESIZE_DIV_FACTOR);
					
				// Remove temporarily saved box art
	            BoxArtLoader.Instance.DeleteBoxArt(boxArt);
				// Removing the entry stops Update from requesting it again.
				m_BoxArtsToLoad.Remove(boxArt);
				
	            // Store / Update thumbnail to disk
				SaveToCache(packageName, textureThumbnail);
					
				if (BoxArtAvailable != null)
				{
					BoxArtAvailable(packageName, textureThumbnail);
				}
			}
		}
		 
		
		
		
        /// <summary>
        /// Returns null when the read fails, decoding fails, or the image is not larger than 8
        /// pixels in both dimensions; an 8x8 image is rejected, a 9x9 one accepted.
        /// </summary>
        static Texture2D LoadFromCache(string packageName)
		{
			byte[] bytes = null;
			
			// Check if we have a cached (compressed) version
			string cachePathCached = GetCachePath(packageName, false);
			try
			{
				bytes = System.IO.File.ReadAllBytes(cachePathCached);
			}
			catch (System.Exception)
			{
			}

			if (bytes != null)
			{
                // The 1x1 size is only a starting point; LoadImage resizes the texture to the
                // decoded image.
                Texture2D boxArt_RWdisabled = new Texture2D(1, 1, TextureFormat.RGB24, false);
				// Try to load bytes into boxArt_RWdisabled, use it if it's big enough
				if (boxArt_RWdisabled.LoadImage(bytes))
				{
					if (boxArt_RWdisabled.width > 8 && boxArt_RWdisabled.height > 8)
					{
						return boxArt_RWdisabled;
					}
				}
			}

			return null;
		}
		
		
		
		static bool SaveToCache(string packageName, Texture2D boxArt)
		{
			// Encodes as JPG at quality 90, and asks GetCachePath to create the directory first.
			byte[] bytes = boxArt.EncodeToJPG(90);

			string cachePath = GetCachePath(packageName, true);		

			try
			{
				File.WriteAllBytes(cachePath, bytes);
			}
			catch (System.Exception)
			{
				return false;
			}
			
			return true;
		}
		
		
		
		static Texture2D ResizeBoxArt(Texture2D boxArt_RWdisabled, int scaleDiv = 4)
		{
			// Integer division: 1000x600 with a divisor of 4 gives 250x150. Blit scales the source
			// into a temporary render texture, which is read back as RGB24 and then released.
			int width = boxArt_RWdisabled.width / scaleDiv;
			int height = boxArt_RWdisabled.height / scaleDiv;
            RenderTexture texTemp = RenderTexture.GetTemporary(width, height);

            Graphics.Blit(boxArt_RWdisabled, texTemp);

            Texture2D boxArtResized = RenderUtils.RenderTextureToTexture2D(texTemp, TextureFormat.RGB24);
            RenderTexture.ReleaseTemporary(texTemp);
						
            return boxArtResized;
        }

		
		///////// Cache related methods		
			
			
		// Use on demand if it's really needed
		static bool IsCached(string packageName)
		{
			// Does not create the directory, so a missing directory simply reports false.
			return File.Exists( GetCachePath( packageName ) );
		}
			
			
		
		static string GetCachePath(string packageName, bool createDir = false)
		{
			// Produces "<cache dir>/<package name>.jpg".
			return string.Format("{0}/{1}.jpg", GetCacheDir(createDir), packageName);
		}
		
		
		
		static string GetCacheDir(bool create = false)
        {
			// Only writers pass create=true, so reads never create the directory.
			string dirPath = Application.temporaryCachePath + "/" + CACHE_DIRECTORY_NAME;
			
			if (create)
			{
				DirectoryInfo dir = new DirectoryInfo(dirPath);
				if (!dir.Exists)
				{
					dir.Create();
				}
			}
			
            return dirPath;
        }		
	}
}

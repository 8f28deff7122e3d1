/*
 * Runs the photo studio's background picker as the data provider for a GuiScroller. Entries are
 * ItemBackground objects built from the PhotoStudio background manager and sorted by id. Selecting
 * an entry applies a live photo background, a plane texture, a model skydome, or a gallery image.
 * OnInitialize hooks scroller and Android album-chooser events, and OnDeinitialize unhooks the
 * same handlers and restores the camera far clip. Model entries are listed only once DomeLoader
 * reports every download finished for the current model package. m_CurrentSkydome and
 * m_SkydomeButtonIndex track the loaded dome so it can be refreshed on Show or switched on a
 * second tap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GuiPhotoBackgroudsInventory : MonoBehaviour, IGuiListDataProvider
{
    /// <summary>
    /// Sentinel meaning no selection, used both for the scroller selection and for
    /// m_SkydomeButtonIndex.
    /// </summary>
    const int invalidIndex = -1;

    GuiScroller m_Scroller;
    GuiPhotoBackgroudsRenderer m_CurrentItem;
    GuiTransform m_GuiTransform;

    List<ItemBackground>        m_Items = new List<ItemBackground>();

    /// <summary>
    /// Index in m_Items of the model background whose dome was last shown successfully; reset for
    /// photo and plane backgrounds.
    /// </summary>
    private int                 m_SkydomeButtonIndex = invalidIndex;

    /// <summary>
    /// Dome object handed out by DomeLoader; HideDome drops this reference before
    /// DomeLoader.ReleaseDome destroys it.
    /// </summary>
    private GameObject          m_CurrentSkydome;

    private GuiMenuPhotoStudio  GuiPhotoStudio;
 
    #region Properties

    /// <summary>
    /// Indexes m_Items directly, so the scroller must request only indices below ItemsCount.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiPhotoBackgroudsRenderer item = renderer as GuiPhotoBackgroudsRenderer;
        if (null != item)
        {
            ItemBackground data = m_Items[index];            
            item.Data = data;
        }
    }

    int IGuiListDataProvider.ItemsCount { get { return m_Items.Count; } }

    /// <summary>
    /// Buttons are square, each side as wide as the scroller.
    /// </summary>
    float btnWidth { get { return m_Scroller.GuiTransform.Position.width; } }
    float btnHeight { get { return btnWidth; } }

    public GuiTransform GuiTransform { get { return m_GuiTransform; } }
    public GuiPhotoBackgroudsRenderer currentItem { get { return m_CurrentItem; } }
    public GuiScroller scroller { get { return m_Scroller; } }

    #endregion


    #region MonoBehaviour

    private void Start()
    {
        m_GuiTransform = GetComponent<GuiTransform>();     
    }

    private void OnDestroy()
    {
    }

    #endregion
    #region Initialization and creation

    public void OnInitialize()
    {
        if (null == m_Scroller)
        {
            m_Scroller = GetComponent<GuiScroller>();
        }

        m_Scroller.DataProvider = this;
        // ItemChanged drives background selection, while ItemReleased catches taps on the active
        // model entry to cycle its dome.
        m_Scroller.ItemChanged += OnBackgroundChanged;
        m_Scroller.ItemReleased += OnItemClicked;
        m_Scroller.Selection = invalidIndex;

        // May be null; ChangeBackground checks before calling the menu.
        GuiPhotoStudio = transform.parent.GetComponent<GuiMenuPhotoStudio>();

        CreateItems();

        EtceteraAndroidManager.albumChooserSucceededEvent += OnBackgroundPickerSucceeded;
        EtceteraAndroidManager.albumChooserCancelledEvent += OnBackgroundPickerCancelled;
    }

    public void OnDeinitialize()
    {
        GuiPhotoStudio = null;

        // Undoes the far-clip enlargement made by AssignSkydomeData.
        if (GameCamera.Instance != null && Player.Instance != null)
        {
            GameCamera.Instance.CurrentCamera.farClipPlane = Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange;
        }

        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnBackgroundChanged;
        m_Scroller.ItemReleased -= OnItemClicked;

        // Cleared before DomeLoader.ReleaseDome runs below, so no reference to the destroyed dome
        // survives.
        m_CurrentSkydome = null;

        DestroyItems();

        if (DomeLoader.Instance != null)
        {
            DomeLoader.Instance.ReleaseDome();
        }

        EtceteraAndroidManager.albumChooserSucceededEvent -= OnBackgroundPickerSucceeded;
        EtceteraAndroidManager.albumChooserCancelledEvent -= OnBackgroundPickerCancelled;
    }

    void OnBackgroundChanged(GuiWidget widget, int prevValue, int currValue)
    {
        // Ignores -1, out-of-range values and re-selection of the same entry.
        if (0 <= currValue && m_Items.Count > currValue && prevValue != currValue) // no deselect state possible
        {
            if (m_Items[currValue].background.category == BackgroundBase.E_Category.E_CUserImage)
            {
                m_Scroller.Selection = prevValue;  // restore previously selected background as the main one, later it will be updated
                // The picker is asynchronous, so the background changes only in
                // OnBackgroundPickerSucceeded.
                PickBackgroundFromGallery();
            }
            else
            {
                ChangeBackground(currValue);
            }
        }
    }

    void ChangeBackground(int index)
    {
        if (index < 0 || index >= m_Items.Count)
        {
            return;
        }

        // Set before HideDome so the category checks below read the new selection.
        PhotoStudio.Instance.selectedBackground = m_Items[index];

        // Any held dome is released first, so reselecting a model entry always prepares a fresh
        // dome in ShowDome.
        HideDome();

        if (PhotoStudio.Instance.selectedBackground.background.category == BackgroundBase.E_Category.E_CPhoto)
        {
            // Reflection lightness is 0 for photos, model domes and custom images, and 1 for plane
            // textures.
            ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 0f;
            // Switches to live only when it is not already on and the menu was found.
            if (GameCamera.Instance.Background.IsLiveBackgroundOn() == false && null != GuiPhotoStudio)
            {
                GuiPhotoStudio.DisableResetFOV();
                GuiPhotoStudio.SwitchToLiveBackground(true, false);
            }

            m_SkydomeButtonIndex = invalidIndex;
        }
        else
        {
            // Every non-photo category turns the live background off before applying its own
            // content.
            GameCamera.Instance.Background.TurnOnLiveBackground(false, false);

            switch (PhotoStudio.Instance.selectedBackground.background.category)
            {
                case BackgroundBase.E_Category.E_CPlane:
                    GameCamera.Instance.Background.BackgroundTextureName = PhotoStudio.Instance.selectedBackground.background.textureFullName;
                    ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 1f;
                    m_SkydomeButtonIndex = invalidIndex;
                    break;

                case BackgroundBase.E_Category.E_CModel:
                    // On failure m_SkydomeButtonIndex keeps its previous value.
                    if (ShowDome())
                    {
                        m_SkydomeButtonIndex = index;
                    }
                    break;

                case BackgroundBase.E_Category.E_CUserImage:
                    m_SkydomeButtonIndex = invalidIndex;
                    break;
            }
        }
    }

    void CreateItems()
    {
        // Each call starts from a new list; entries are re-read from the background manager.
        m_Items = new List<ItemBackground>();
        if (PhotoStudio.Instance != null)
        {
            bool allDowloaded = false;
            if (Game.Instance.Model != null)
            {
                // With no model loaded, allDowloaded stays false and all model-category
                // backgrounds are skipped.
                allDowloaded = DomeLoader.Instance.HasAllDownloaded(Game.Instance.Model.AssetBundleInfo.PackageName);
            }

            for (int i = 0; i < PhotoStudio.Instance.backgroundManager.backgrounds.Count; i++)
            {
                if ((PhotoStudio.Instance.backgroundManager.backgrounds[i].category != BackgroundBase.E_Category.E_CModel) || (allDowloaded == true))
                {
                    m_Items.Add(new ItemBackground(PhotoStudio.Instance.backgroundManager.backgrounds[i]));
                }
            }
            // Sorting by id keeps the order independent of the manager's list order; AddModelItems
            // sorts again after appending.
            m_Items.Sort((ItemBackground p1, ItemBackground p2) => { return p1.background.id.CompareTo(p2.background.id); });
        }

        // Invalidate makes the scroller re-query ItemsCount and refresh its renderers.
        m_Scroller.Invalidate();
    }
	
    public void DestroyItems()
    {
        if (m_Items != null && m_Items.Count > 0)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                 m_Items[i].Destroy();
            }
            m_Items.Clear();
        }

        m_Scroller.Invalidate();
    }

    private void AddModelItems()
    {
        if (PhotoStudio.Instance != null)
        {
            // Stops early if any model entry already exists, so repeated Show(true) calls do not
            // add duplicates.
            bool hasModelItems = false;
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].background.category == BackgroundBase.E_Category.E_CModel)
                {
                    hasModelItems = true;
                    break;
                }
            }

            if (!hasModelItems && null != Game.Instance.Model)
            {
                bool allDowloaded = DomeLoader.Instance.HasAllDownloaded(Game.Instance.Model.AssetBundleInfo.PackageName);
                if (allDowloaded)
                {
                    for (int i = 0; i < PhotoStudio.Instance.backgroundManager.backgrounds.Count; i++)
                    {
                        if (PhotoStudio.Instance.backgroundManager.backgrounds[i].category == BackgroundBase.E_Category.E_CModel)
                        {
                            m_Items.Add(new ItemBackground(PhotoStudio.Instance.backgroundManager.backgrounds[i]));
                        }
                    }
                    m_Items.Sort((ItemBackground p1, ItemBackground p2) => { return p1.background.id.CompareTo(p2.background.id); });
                }
            }
        }

        m_Scroller.Invalidate();
    }

    private void RemoveModelItems()
    {
        if (m_Items != null && m_Items.Count > 0)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (m_Items[i].background.category == BackgroundBase.E_Category.E_CModel)
                {
                    m_Items[i].Destroy();
                    m_Items.RemoveAt(i);
                    // Steps back because RemoveAt shifts later entries down. For example, with
                    // [Plane, Model, Model], removing at 1 moves the second Model to 1, which is
                    // checked again.
                    i--;
                }
            }
        }

        m_Scroller.Invalidate();
    }
    #endregion


    #region Interface

    public void Show(bool show)
    {
        if (show)
        {
            // Adds model entries whose downloads finished after the list was created.
            AddModelItems();
        }
        else if (DomeLoader.Instance != null)
        {
            // Releases the dome but keeps m_SkydomeButtonIndex, so the next Show(true) reloads the
            // same dome.
            HideDome();
        }

        if (m_Scroller.IsVisible != show)
        {
			m_Scroller.IsVisible = show;
			// Selection is reset only when visibility actually changes.
			m_Scroller.Selection = invalidIndex;
		}

        if ((show == true) && (m_SkydomeButtonIndex != invalidIndex))
        {
            //refresh the HDR skydome
            ChangeBackground(m_SkydomeButtonIndex);
        }
    }

    public void TouchEndOnItem()
    {
        // Clears the pressed flag on every entry, not just the touched one.
        for(int i = 0; i < m_Items.Count; i++)
        {
            m_Items[i].isPressed = false;
        }
    }
    #endregion

    #region Logic
    private void OnItemClicked(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        // Handles a second tap on the active model entry by asking DomeLoader for another dome.
        // Because the argument is an out parameter, m_CurrentSkydome is overwritten even when
        // SwitchDome returns false.
        if ((PhotoStudio.Instance.selectedBackground != null) && (PhotoStudio.Instance.selectedBackground.background.category == BackgroundBase.E_Category.E_CModel) 
            && (m_SkydomeButtonIndex == index) && (DomeLoader.Instance.SwitchDome(out m_CurrentSkydome) == true))
        {                    
            AssignSkydomeData();
        }
    }

    private void AssignSkydomeData()
    {
        // Places the dome at the model's position, 0.015 units lower, scaled by the model's
        // BackgroundSkydomeScale.
        m_CurrentSkydome.transform.position = Game.Instance.Model.transform.position +  Vector3.down * 0.015f;
        m_CurrentSkydome.transform.localScale = Vector3.one * Game.Instance.Model.BackgroundSkydomeScale;

        //Obtain the min conservative far clip size we need in order to encapsulate the dome from center, include some margin 1.0x
        float scale = 2.0f;
        Renderer skydomeRenderer = m_CurrentSkydome.gameObject.GetComponentInChildren<Renderer>();
        if (null != skydomeRenderer)
        {
            // Example: bounds diagonal 300 with FarClipRange 100 gives scale 3 and far clip 300. A
            // diagonal of 50 gives 0.5, which is clamped to 1. With no renderer, the scale stays
            // 2.
            float skydomeSize = skydomeRenderer.bounds.size.magnitude;
            scale = skydomeSize / Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange;
            scale = Mathf.Max(1.0f, scale);
        }
        GameCamera.Instance.CurrentCamera.farClipPlane = Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange * scale;
    }
    
    private bool ShowDome()
    {
        ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 0f;

        // Prepares a dome only when none is held; returns false if one exists or PrepareDome
        // fails.
        if (m_CurrentSkydome == null && DomeLoader.Instance.PrepareDome(Game.Instance.Model.AssetBundleInfo.PackageName, out m_CurrentSkydome))
        {
            AssignSkydomeData();
            return true;
        }

        return false;
    }

    private bool HideDome()
    {
        if (null != m_CurrentSkydome)
        {
			m_CurrentSkydome = null; // destroyed inside of DomeLoader.Instance.ReleaseDome(), we don't need another reference to it
			DomeLoader.Instance.ReleaseDome();
            // Restores the far clip that AssignSkydomeData enlarged.
            GameCamera.Instance.CurrentCamera.farClipPlane = Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange;
            return true;
        }

        return false;
    }

    private void SetCustomBackground(Texture2D texture)
    {
        ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 0f;  //custom background
        HideDome();
        GameCamera.Instance.Background.BackgroundTexture = texture;
    }

    private void PickBackgroundFromGallery()
    {
        EtceteraAndroid.promptForPictureFromAlbum("pickerImage");
    }

    private void OnBackgroundPickerSucceeded(string fullPath)
    {
        try
        {
            // Shrinks the file on disk before loading. Any exception shows toast 1057 and abandons
            // the image.
            ResizeImageAtPath(fullPath);
        }
        catch (Exception)
        {
            GuiViewPopupToast toast = GuiFrontendTelrotro.GetScreen<GuiViewPopupToast>();
            if (toast != null)
            {
                toast.ShowToast(1057);	// Unable to use this image
            }
            return;
        }

        byte[] fileData = null;
        Texture2D tex = null;

        try
        {
            // Read failures are swallowed and leave fileData null, which leads to the toast below.
            fileData = System.IO.File.ReadAllBytes(fullPath);
        }
        catch (Exception)
        {
        }

        if (fileData != null)
        {
            // Starts as a 1x1 placeholder; LoadImage resizes it to the decoded image. Images 8
            // pixels or less in either dimension are rejected and destroyed.
            tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
            if (tex.LoadImage(fileData) == false || tex.width <= 8 || tex.height <= 8)
            {
                Destroy(tex);
                tex = null;
            }
        }

        if (tex != null)
        {
            // A gallery image is not in the list, so both the selection and the skydome index are
            // cleared.
            m_Scroller.Selection = invalidIndex;
            m_SkydomeButtonIndex = invalidIndex;

            // Replaces tex with a cropped copy when GetDesiredCrop returns true; the original
            // texture is destroyed.
            CropTexture(ref tex);
            SetCustomBackground(tex);
        }
        else
        {	
            GuiViewPopupToast toast = GuiFrontendTelrotro.GetScreen<GuiViewPopupToast>();
            if (toast != null)
            {
                toast.ShowToast(1057);	// Unable to use this image
            }
        }
    }

    private void OnBackgroundPickerCancelled()
    {
        GuiViewPopupToast toast = GuiFrontendTelrotro.GetScreen<GuiViewPopupToast>();
        if (toast != null)
        {
			toast.ShowToast(1058);	// No image selected
        }
    }
    private void ResizeImageAtPath(string path)
    {
        Vector2 imageSize = GetImageSize(path);
        float scale = GetDesiredScale(imageSize);

        // Scales only downward, so images narrower than the photo width stay untouched.
        if (scale < 1.0f)
        {
            EtceteraAndroid.scaleImageAtPath(path, scale);
        }
    }

    /// <summary>
    /// In-memory counterpart of ResizeImageAtPath. Scales bilinearly into a new RGB24 texture,
    /// destroys the old one and returns the new one through ref.
    /// </summary>
    private void ResizeTexture(ref Texture2D tex)
    {
        Vector2 imageSize = new Vector2(tex.width, tex.height);
        float scale = GetDesiredScale(imageSize);

        if (scale < 1.0f)
        {
            Vector2 imageSizeTarget = imageSize * scale;
            Texture2D tex2 = new Texture2D((int)imageSizeTarget.x, (int)imageSizeTarget.y, TextureFormat.RGB24, false);
            TextureScale.Bilinear(tex, (int)imageSizeTarget.x, (int)imageSizeTarget.y, tex2);
            Destroy(tex);
            tex = tex2;
        }
    }

    private void CropTexture(ref Texture2D tex)
    {
        Rect cropRect;
        if (GetDesiredCrop(new Vector2(tex.width, tex.height), out cropRect))
        {
            Texture2D tex2 = RenderUtils.CropTexture(tex, cropRect);
            Destroy(tex);
            tex = tex2;
        }
    }

    /// <summary>
    /// Only width is considered. An image twice as wide as photoSizeX yields 0.5, and anything at
    /// or below that width yields 1.
    /// </summary>
    private float GetDesiredScale(Vector2 imageSize)
    {
        float backgroundSize = ItemPhoto.photoSizeX;

        if (imageSize.x > backgroundSize)
        {
            return backgroundSize / imageSize.x;
        }

        return 1.0f;
    }

    private Vector2 GetImageSize(string path)
    {
        return EtceteraAndroid.getImageSizeAtPath(path);
    }

    #endregion
}

/*
 * Holds the widgets of one product tile and decides whether a press on it counts. Init must be
 * called with the tile group first. It finds the images, button and state groups by path, hides
 * all of them except the loading image, gives both images the default material, resets the item
 * and hooks the button. ReleasedAction returns the tile's ProductInfo from ProductIndexLoader, or
 * null while the scroller is dragging, the loading image is visible or the downloading group is
 * shown. SwitchGroup does nothing here, so showing state groups is left to overrides.
 */
using UnityEngine;

public class GuiProductInfoBase
{
    /// <summary>
    /// Each value is a distinct bit, so states can be combined; All is the OR of every flag.
    /// </summary>
    public enum E_ProductStatus
    {
        None        = 0,
        Free        = 1,        // free (show FREE button) 
        Ready       = 2,        // ready to use, downloaded and saved in memory
        Buy         = 4,        // buy (show VIP button) 
        Downloading = 8,        // download progress
        Get         = 16,       // get (show GET button) 
        Update      = 32,       // update available
        Soon        = 64,       // coming soon
        All         = 127       // mask (1+2+4+8+16+32+64)
    }

    private const string MODEL_IMAGE = "Box/ModelImage";
    private const string MODEL_BUTTON = "Box/Button";
    private const string MODEL_LOADING_IMAGE = "Box/LoadingImg";
    private const string NON_MODEL_IMAGE = "Box/StickersImage";

    private const string MODEL_READY = "/Ready";
    private const string MODEL_DOWNLOADING = "/Downloading";
    private const string MODEL_GET = "/Get";
    private const string NEW_STATUS = "/New";

    public GuiGroup      m_Group;
    public GuiButton     m_Button;
    public GuiImage      m_ModelImage;
    public GuiImage      m_OtherImage;
    public GuiImage      m_LoadingImage;
    public GuiImage      m_NewBadge;

    /// <summary>
    /// Invalidate sets this to -1, meaning no item is bound yet.
    /// </summary>
    public int           m_ItemIndex;  // index from model index list
    public E_ProductType m_Type = E_ProductType.None;

    protected GuiScrollingList m_Scroller;
    protected GuiGroup         m_ReadyGroup;
    protected GuiGroup         m_DownloadingGroup;  
    protected GuiGroup         m_GetGroup;
    protected E_ProductStatus  m_ActualState = E_ProductStatus.None;

    public virtual void Init(GuiGroup group, GuiScrollingList scroller, Material defMat)
    {
        m_Group = group;
        m_Group.IsVisible = false;

        m_ModelImage = m_Group.GetChild<GuiImage>(MODEL_IMAGE, false);
        m_ModelImage.IsVisible = false;
        m_ModelImage.Material = defMat;

        m_OtherImage = m_Group.GetChild<GuiImage>(NON_MODEL_IMAGE, false);
        m_OtherImage.IsVisible = false;
        m_OtherImage.Material = defMat;

        m_Button = m_Group.GetChild<GuiButton>(MODEL_BUTTON, false);

        m_Scroller = scroller;

        m_LoadingImage = m_Group.GetChild<GuiImage>(MODEL_LOADING_IMAGE, false);
        // The loading image starts visible, and ReleasedAction ignores presses while it is shown,
        // so the tile refuses presses until something hides it.
        m_LoadingImage.IsVisible = true;

        m_ReadyGroup = m_Group.GetChild<GuiGroup>(MODEL_READY, false);
        m_ReadyGroup.IsVisible = false;

        m_DownloadingGroup = m_Group.GetChild<GuiGroup>(MODEL_DOWNLOADING, false);
        m_DownloadingGroup.IsVisible = false;

        m_NewBadge = m_Group.GetChild<GuiImage>(NEW_STATUS, false);
        m_NewBadge.IsVisible = false;

        m_GetGroup = m_Group.GetChild<GuiGroup>(MODEL_GET, false);
        m_GetGroup.IsVisible = false;

        // Invalidate, and through it the virtual SwitchGroup, runs after every widget is looked up
        // but before the button handler is attached.
        Invalidate();
        m_Button.Released += OnButtonReleased;
        m_Button.InputOpacity = E_InputOpacity.Transparent;
    }

    public virtual void Invalidate()
    {
        m_ItemIndex = -1;
        m_Type = E_ProductType.None;
        SwitchGroup();
    }

    // match to ModelState
    public virtual void SwitchGroup(E_ProductStatus st = E_ProductStatus.None)
    {
    }

    //======================================== SUPPORT ========================================
    protected virtual ProductInfo ReleasedAction()
    {
        if (m_Scroller.IsDragging)
        {
            return null;
        }

        // don't click while loading...
        if (m_LoadingImage.IsVisible)
        {
            return null;
        }

        // don't click while downloading...
        if (m_DownloadingGroup.IsVisible)
        {
            return null;
        }

        return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(m_ItemIndex, m_Type);
    }

    private void OnButtonReleased(GuiButton button)
    {
        // The returned info is discarded here; because ReleasedAction is virtual, an override
        // decides what a press does with it.
        ReleasedAction();
    }
}

/*
 * Renders one background tile for GuiPhotoBackgroudsInventory. Assigning Data gives each
 * ItemBackground its own material, cloned once from the image's material, cached on the item and
 * textured with textureGui. Labels show only for photo-category backgrounds. Touch events set and
 * clear ItemBackground.isPressed, and the tile group is enlarged while the item is pressed.
 * OnInitialize must run before Data is set, and the parent must carry the inventory component.
 */
using UnityEngine;

public class GuiPhotoBackgroudsRenderer : GuiListItemRenderer
{
    #region Members

    ItemBackground              m_Data;

    GuiImage                    m_Image;
    
    GuiText                     m_LabelTop;
    GuiText                     m_LabelBottom;

    GuiGroup                    m_ItemGroup;
    /// <summary>
    /// Layout captured at initialization; pressed sizing always starts from it, so inflation never
    /// compounds.
    /// </summary>
    Rect                        m_OriginalLocalRect;

    GuiPhotoBackgroudsInventory m_Inventory;

    /// <summary>
    /// Static counter shared by all renderers; it gives each cloned material a distinct name
    /// suffix.
    /// </summary>
    static long backgroundPostfixCounter = 0;

    #endregion

    #region Properties

    public ItemBackground Data
    {
        get { return m_Data; }
        set
        {
            m_Data = value;
            OnData();
        }
    }

    #endregion

    #region Implementation

    protected override void OnClearData()
    {
        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        
        m_Image = GetChild<GuiImage>(false);
        m_ItemGroup = GetChild<GuiGroup>("Item", false);
        m_LabelTop = GetChild<GuiText>("LabelTop", false);
        m_LabelBottom = GetChild<GuiText>("LabelBottom", false);
        m_Inventory = Parent.GetComponent<GuiPhotoBackgroudsInventory>();

        m_OriginalLocalRect = m_ItemGroup.GuiTransform.LocalPosition;
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }
    #endregion

    #region Logic
    private void UpdateRect()
    {
        if (m_Data.isPressed == true)
        {
            // While pressed, the group uses the saved rect inflated by 10. On release, the saved
            // rect is restored exactly.
            Rect guiRect = m_OriginalLocalRect.Inflate(10f);
            m_ItemGroup.GuiTransform.LocalPosition = guiRect;
        }
        else
        {
            m_ItemGroup.GuiTransform.LocalPosition = m_OriginalLocalRect;
        }
    }
    #endregion
    #region Events
    protected override void OnHandleEvent()
    {
        switch (GuiEvent.Current.EventType)
        {
            case GuiEvent.Type.TouchBegin:
                // Only the first TouchBegin inflates; repeated begin events leave the rect alone.
                if (m_Data.isPressed == false)
                {
                    m_Data.isPressed = true;
                    UpdateRect();
                }
                break;
            case GuiEvent.Type.TouchCanceled:
            case GuiEvent.Type.TouchEnd:
                // Every entry's flag is cleared first, then this item's, and only this renderer's
                // rect is updated.
                m_Inventory.TouchEndOnItem();
                m_Data.isPressed = false;
                UpdateRect();
                break;
        }
        base.OnHandleEvent();
    }
    #endregion

    #region Methods
    private void OnData()
    {
        if (m_Data != null)
        {
            if (null != m_Image.Material)
            {
                // Created once per ItemBackground and reused when renderers are recycled, so the
                // texture is bound only on first display.
                if (null == m_Data.m_Material)
                {
                    m_Data.m_Material = new Material(m_Image.Material);
                    m_Data.m_Material.name += "_" + backgroundPostfixCounter;
                    ++backgroundPostfixCounter;
                    m_Data.m_Material.mainTexture = m_Data.background.textureGui;
                }
                m_Image.Material = m_Data.m_Material;
            }
            m_Image.IsVisible = true;

            if (m_Data.background.category != BackgroundBase.E_Category.E_CPhoto)
            {
                if (null != m_LabelTop)
                {
                    m_LabelTop.IsVisible = false;
                }
                if (null != m_LabelBottom)
                {
                    m_LabelBottom.IsVisible = false;
                }
            }
            else
            {
                if (null != m_LabelTop)
                {
                    m_LabelTop.IsVisible = true;
                }
                if (null != m_LabelBottom)
                {
                    m_LabelBottom.IsVisible = true;
                }
            }
            UpdateRect();
        }
    }
  #endregion
}

/*
 * Shows one of three child images for a list entry: a loading placeholder, a model box-art image
 * or a non-model image. Assigning data runs OnData, which looks up the product from the first
 * box-art entry and picks the image, giving it the page's first material. Clearing, hiding and
 * deinitializing all reset data to null. OnInitialize must run before any display call, since
 * those use the image fields it fills.
 */
using UnityEngine;

public class GuiProductModelRenderer : GuiListItemRenderer
{
    #region CONSTANTS

    private const string NAME_BOXART_IMG_MODEL      = "/Box/BoxArt";
    private const string NAME_BOXART_IMG_LOAD       = "/Box/LoadingImg";
    private const string NAME_BOXART_IMG_NON_MODEL  = "/Box/StickersImage";
    
    #endregion //CONSTANTS

    #region MEMBERS

    // Images
    private GuiImage m_BoxArtModel;
    private GuiImage m_BoxArtLoad;
    private GuiImage m_BoxArtNonModel;

    // Other
    private Material m_DefaultMaterial;

    private PageData m_Data;

    #endregion //MEMBERS

    #region PROPERTY

    /// <summary>
    /// Setting a value refreshes the shown image at once, but a null value changes no image, so
    /// callers follow it with DisplayLoadImage.
    /// </summary>
    public PageData data
    {
        protected get
        {
            return m_Data;
        }
        set
        {
            m_Data = value;
            this.OnData();
        }
    }

    #endregion //PROPERTY

    #region OVERWRITE

    protected override void OnClearData()
    {
        this.data = null;
        this.DisplayLoadImage();
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_BoxArtModel = this.GetChild<GuiImage>(NAME_BOXART_IMG_MODEL, false);
        m_BoxArtModel.IsVisible = false;
        m_BoxArtLoad = this.GetChild<GuiImage>(NAME_BOXART_IMG_LOAD, false);
        m_BoxArtLoad.IsVisible = true;
        m_BoxArtNonModel = this.GetChild<GuiImage>(NAME_BOXART_IMG_NON_MODEL, false);
        m_BoxArtNonModel.IsVisible = false;

        // The model image's starting material is kept so DisplayLoadImage can put both images back
        // on it.
        m_DefaultMaterial = m_BoxArtModel.Material;

    }

    protected override void OnDeinitialize()
    {
        // Assigning null runs OnData, which returns at once, so no image is touched before the
        // references are dropped.
        this.data = null;

        m_BoxArtModel = null;
        m_BoxArtLoad = null;
        m_BoxArtNonModel = null;

        m_DefaultMaterial = null;
        base.OnDeinitialize();
    }

    protected override void OnHidden()
    {
        this.data = null;
        this.DisplayLoadImage();
    }

    #endregion //OVERWRITE

    #region METHODS

    private void OnData()
    {
        if (this.data == null) { return; }

        // Only index 0 of the material and art lists is read, and a null in either one falls back
        // to the loading image.
        if (this.data.m_Materials[0] != null && this.data.m_Arts[0] != null)
        {
            BoxArt ba = this.data.m_Arts[0];
            ProductInfo pinfo = ProductIndexLoader.Instance.GetRawItem(ba.index, ba.type);

            // A Model product that has box art shows the model image, and any other product type
            // shows the non-model one.
            if (pinfo.BoxArt != null)
            {
                // Change images
                if (pinfo.ProductType == E_ProductType.Model)
                {
                    this.DisplayModelImage();
                }
                else
                {
                    this.DisplayNonModelImage();
                }
            }
            else
            {
                this.DisplayLoadImage();
            }
        }
        else // Init
        {
            this.DisplayLoadImage();
        }
    }

    protected virtual void DisplayLoadImage()
    {
        m_BoxArtNonModel.IsVisible = false;
        m_BoxArtModel.IsVisible = false;
        
        m_BoxArtNonModel.Material = m_DefaultMaterial;
        m_BoxArtModel.Material = m_DefaultMaterial;

        m_BoxArtLoad.IsVisible = true;
    }
    private void DisplayModelImage()
    {
        m_BoxArtNonModel.IsVisible = false;
        DisplayModel(m_BoxArtModel);
    }
    private void DisplayNonModelImage()
    {
        m_BoxArtModel.IsVisible = false;
        DisplayModel(m_BoxArtNonModel);
    }

    protected virtual void DisplayModel(GuiImage img)
    {
        // The material is assigned only when it differs, but the image is shown and the loading
        // image hidden either way.
        if (img.Material != this.data.m_Materials[0])
        {
            img.Material = this.data.m_Materials[0];
        }
        img.IsVisible = true;
        m_BoxArtLoad.IsVisible = false;
    }
    #endregion //METHODS
}

/*
 * Renders one row of a downloadable-product list: the product name, either its box art or a
 * loading image, and its download status. Data sets the product, and DataP sets the page whose
 * first material and art choose the image. While a product is set, OnUpdate refreshes the status
 * widgets every frame and refreshes progress and remaining time at most once per UPDATE_TIMEOUT
 * seconds. It also enables the row only for models that are not loading. Releasing a model row may
 * play a use sound, and for a cached model it opens the product detail popup.
 */
using System;
using UnityEngine;


public class GuiDownloadRenderer : GuiListItemRenderer
{
	private const float UPDATE_TIMEOUT = 1.0f;
	/// <summary>
	/// Key into TextDatabase.Localize for the format string of the remaining-time text.
	/// </summary>
	private const int REMAINING_TIME = 4202;
	/// <summary>
	/// Upper bound in seconds for the shown remaining time.
	/// </summary>
	private const int MAX_TIME = 3600;

	[SerializeField]	private AudioClip m_UseSound;

    private GuiImage m_Image;
    private GuiImage m_LoadImage;
    private GuiText m_Time;
    private GuiText m_Name;
    private GuiProgressBar m_Progress;
    private GuiText m_Done;
    private GuiText m_Failed;
    private GuiText m_Pending;

    private ProductDlc m_Data;
    private Material m_BoxArtMaterial = null;
    private Material m_DefaultMaterial = null;
    private float m_LastUpdateTime;
    private PageData m_PageData;
    public ProductDlc Data
    {
        set
        { OnData(value); }
    }

    public PageData DataP
    {
        set { OnPageData(value); }
    }

    /// <summary>
    /// Resets the row to its empty look: default material, loading image shown, every status widget
    /// hidden and both data references cleared. m_DefaultMaterial is set in OnInitialize only after
    /// the children are fetched, so the early return keeps this from touching widgets before then.
    /// </summary>
    private void Invalidate()
    {
        if (m_DefaultMaterial == null)
        {
            return;
        }
        
        m_Image.Material = m_DefaultMaterial;
        m_Image.IsVisible = false;
        m_LoadImage.IsVisible = true;
        m_Time.IsVisible = false;
        m_Progress.IsVisible = false;
        m_Done.IsVisible = false;
        m_Failed.IsVisible = false;
        m_Pending.IsVisible = false;

        m_Data = null;
        m_PageData = null;
    }


    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Image = GetChild<GuiImage>("ModelImage");
        m_LoadImage = GetChild<GuiImage>("LoadingImage");
        m_Time = GetChild<GuiText>("Time");
        m_Name = GetChild<GuiText>("Name");
        m_Progress = GetChild<GuiProgressBar>("ProgressBar");
        m_Done = GetChild<GuiText>("DownloadDone");
        m_Failed = GetChild<GuiText>("DownloadFailed");
        m_Pending = GetChild<GuiText>("DownloadPending");

        InputOpacity = E_InputOpacity.Transparent;
        ((IGuiListItemRenderer)this).Released += OnButtonReleased;
        // The image's starting material is kept so DisplayLoadImage and Invalidate can restore it
        // after box art has been shown.
        m_DefaultMaterial = m_Image.Material;
        Invalidate();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (m_Data == null)
        {
            return;
        }

        ShowProgress();
        // Real time is used, so this throttle does not depend on the time scale.
        if (Time.realtimeSinceStartup - m_LastUpdateTime >= UPDATE_TIMEOUT)
        {
            UpdateItem();
            m_LastUpdateTime = Time.realtimeSinceStartup;
        }

        IsEnabled = (m_Data.ProductInfo.ProductType == E_ProductType.Model) && !m_Data.dlcPackage.isLoadInProgress;

        // While progress is visible the widget is marked changed each frame so the bar keeps
        // redrawing.
        if (m_Progress != null && m_Progress.IsVisible)
        {
            SetHasChanged();
        }
    }

    protected override void OnDeinitialize()
    {
        // Invalidate must run before m_DefaultMaterial is cleared, because it returns early when
        // that material is null.
        Invalidate();
        m_DefaultMaterial = null;
        ((IGuiListItemRenderer)this).Released -= OnButtonReleased;
        base.OnDeinitialize();
    }

    private void OnData(ProductDlc data)
    {
        // A null product is ignored, leaving the previous data in place.
        if (null == data)
        {
            return;
        }
        
        m_Data = data;
        m_Name.TextID = m_Data.ProductInfo.DisplayNameId;
    }

	private void OnPageData(PageData pd)
	{
        if(pd == null)
        {
            return;
        }
			
		m_PageData = pd;	
        // Only the first material and art are used; box art is shown only when both exist and the
        // indexed product info has BoxArt, otherwise the loading image is shown.
        if (m_PageData.m_Materials[0] != null && m_PageData.m_Arts[0] != null)
        {
            var ba = m_PageData.m_Arts[0];
            ProductInfo pif = ProductIndexLoader.Instance.GetRawItem(ba.index, ba.type);
            if (pif.BoxArt != null)
            {
                DisplayModelImage();
            }
            else
            {
                DisplayLoadImage();
            }
        }
        else
        {
            DisplayLoadImage();
        }
	}

    /// <summary>
    /// Status priority: loading wins over pending, pending over cached, and anything else is shown
    /// as failed.
    /// </summary>
    private void ShowProgress()
    {
        if (m_Data.dlcPackage.isLoadInProgress)
        {
            m_Progress.IsVisible = true;
            m_Time.IsVisible = true;
            m_Done.IsVisible = false;
            m_Failed.IsVisible = false;
            m_Pending.IsVisible = false;
        }
        else if (m_Data.pending == true)
        {
            m_Progress.IsVisible = false;
            m_Time.IsVisible = false;
            m_Done.IsVisible = false;
            m_Failed.IsVisible = false;
            m_Pending.IsVisible = true;
        }
        else if (m_Data.dlcPackage.isCached)
        {
            m_Progress.IsVisible = false;
            m_Time.IsVisible = false;
            m_Done.IsVisible = true;
            m_Failed.IsVisible = false;
            m_Pending.IsVisible = false;
        }
        else
        {
            m_Progress.IsVisible = false;
            m_Time.IsVisible = false;
            m_Done.IsVisible = false;
            m_Failed.IsVisible = true;
            m_Pending.IsVisible = false;
        }
    }

    private void UpdateItem()
    {
        // Example: progress 25 gives p 0.25; after 10 seconds of loading, 10 / 0.25 - 10 = 30
        // seconds remain. Negative estimates or estimates above MAX_TIME are shown as MAX_TIME.
        float p = m_Data.dlcPackage.progress / 100.0f;
        m_Progress.Value = p;
        float seconds = Time.realtimeSinceStartup - m_Data.dlcPackage.loadStartTime;
        TimeSpan remaining = TimeSpan.FromSeconds(Mathf.CeilToInt((seconds / p) - seconds));
        if (remaining.TotalSeconds < 0 || remaining.TotalSeconds > MAX_TIME)
        {
            remaining = TimeSpan.FromSeconds(MAX_TIME);
        }
        m_Time.Text = string.Format(TextDatabase.Localize[REMAINING_TIME], remaining.ToAdaptiveString(GeoRegion.Europe));
    }


    protected void OnButtonReleased(IGuiListItemRenderer rend)
    {
        if (m_Data == null)
        {
            return;
        }

        // Release does nothing while the loading image is shown, so a row without box art cannot
        // be used.
        if (m_LoadImage.IsVisible)
        {
            return;
        }

        if (m_Data.ProductInfo == null)
        {
            return;
        }

        if (m_Data.ProductInfo.ProductType != E_ProductType.Model)
        {
            return;
        }

        // An uncached model that is not loading only plays the sound here; while it loads, nothing
        // happens.
        if (!m_Data.dlcPackage.isCached)
        {
            if (!m_Data.dlcPackage.isLoadInProgress)
            {
                PlayUseSound();
            }
        }
        else
        {
            PlayUseSound();
            // The callback builds the model through Hub and returns false when its product is in
            // the cache, and returns true otherwise.
            Func<bool> pf = () =>
            {
                if (ProductIndexLoader.Instance.IsInCache(m_Data.ProductInfo))
                {
                    Hub.Instance.TryToBuildModel(m_Data);
                    return false;
                }
                else
                {
                    return true;
                }
            };
            GuiFrontendTelrotro.DisplayProductDetailPopup(m_Data.ProductInfo, pf, false);
        }
    }

    private void PlayUseSound()
    {
        if (m_UseSound == null)
        {
            return;
        }

        View.Frontend.PlayOneShot(m_UseSound);
    }

    private void DisplayLoadImage()
    {
        m_Image.Material = m_DefaultMaterial;
        m_Image.IsVisible = false;
        m_LoadImage.IsVisible = true;
    }

    private void DisplayModelImage()
    {
        // Material and visibility are switched only when the page's material differs from the one
        // shown.
        if (m_Image.Material != m_PageData.m_Materials[0])
        {
            m_Image.Material = m_PageData.m_Materials[0];
            m_Image.IsVisible = true;
            m_LoadImage.IsVisible = false;
        }
    }
}

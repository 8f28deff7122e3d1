/*
 * Shop variant of the product menu, listing every product rather than only purchased ones. It
 * shows one background image per product type before the base repaint, and stores its page size
 * under the shop key in GameSave. Badges use the shop flag: they are counted on activation and
 * cleared on close. An offline panel with a retry button restarts the product index download. Time
 * in the shop and whether the page finished loading are recorded on open and deactivation.
 */
using UnityEngine;
using System.Collections;

public sealed class GuiMenuProductShop : GuiMenuProductBase
{
    private const string BUNDLES_BG = "/BgBundles";
    private const string MODELS_BG = "/BgModels";
    private const string PAINTS_BG = "/BgPaints";
    private const string STICKERS_BG = "/BgStickers";
    private const string JINBI_BG = "/BgJinBi"; // jinbi
    private const string OFFLINE = "/Offline";
    private const string RETRY = "/Offline/RetryButton";

    GuiImage m_BundlesBg;
    GuiImage m_ModelsBg;
    GuiImage m_PaintsBg;
    GuiImage m_StickersBg;
    GuiImage m_JinBiBg;

    GuiImage m_Offline;
    GuiButton m_Retry;

    /// <summary>
    /// Records whether the active page was fully loaded at deactivation. It is reset to false on
    /// each activation.
    /// </summary>
    bool m_OnQuitFullyLoadedFlag;
    float m_TimeSpentInShop;

    public GuiMenuProductShop() { }

    protected override void OnInitialize()
    {
        m_OnlyPurchased = false;

        m_BundlesBg = GetChild<GuiImage>(BUNDLES_BG);
        m_ModelsBg = GetChild<GuiImage>(MODELS_BG);
        m_PaintsBg = GetChild<GuiImage>(PAINTS_BG);
        m_StickersBg = GetChild<GuiImage>(STICKERS_BG);
        m_JinBiBg = GetChild<GuiImage>(JINBI_BG);

        m_Offline = GetChild<GuiImage>(OFFLINE);
        m_Retry = GetChild<GuiButton>(RETRY);

        m_Retry.Released += RetryConnection;

        // Time since level load, taken at init and again on each open.
        m_TimeSpentInShop = Time.timeSinceLevelLoad;
        m_ItemsPerPage = GameSave.ItemsPerPageShop;

        base.OnInitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        Hub.Instance.OpenShop();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override void OnDeactivated()
    {
        // Check on Shop images
        m_OnQuitFullyLoadedFlag = m_ProductsActive.PageFullyLoaded();
        base.OnDeactivated();
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        m_OnQuitFullyLoadedFlag = false;
        UpdateCategoryBadges(true);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // Marks the shop bubble as shown in GameSave whenever the shop opens.
        GameSave.ShopBubbleShown = true;

        m_TimeSpentInShop = Time.timeSinceLevelLoad;
    }

    protected override void OnClosed()
    {
        ClearNewsBadges(true);
        base.OnClosed();
    }

    protected override void OnProductChanged(E_ProductType cat, bool scrollToSTart = true)
    {


        // Shows exactly one background per type. Any other value leaves the backgrounds as they
        // were.
        if (cat == E_ProductType.Model)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = true;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = false;
            m_JinBiBg.IsVisible = false;
        }
        else if (cat == E_ProductType.Bargain)
        {
            m_BundlesBg.IsVisible = true;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = false;
            m_JinBiBg.IsVisible = false;
        }
        else if (cat == E_ProductType.Sticker)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = true;
            m_JinBiBg.IsVisible = false;
        }
        else if (cat == E_ProductType.Paint)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = true;
            m_StickersBg.IsVisible = false;
            m_JinBiBg.IsVisible = false;
        }
        else if (cat == E_ProductType.JinBi)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = false;
            m_JinBiBg.IsVisible = true;
        }
        else
        { }

        base.OnProductChanged(cat, scrollToSTart);
    }

    protected override void OnCountChanged(int count)
    {
        base.OnCountChanged(count);
        GameSave.ItemsPerPageShop = m_ItemsPerPage;
    }

    protected override void UpdateCategoryBadges()
    {
        UpdateCategoryBadges(true);
    }

    /// <summary>
    /// Replaces the base version so the offline panel is hidden along with the status overlays.
    /// </summary>
    protected override void ShowContent()
    {
        m_Models.IsVisible = true;
        m_Offline.IsVisible = false;
        m_Connecting.IsVisible = false;
        m_Restoring.IsVisible = false;
    }

    /// <summary>
    /// Hides the products and offline panel, shows the connecting overlay, then restarts the
    /// download.
    /// </summary>
    private void RetryConnection(GuiButton b)
    {
        m_Models.IsVisible = false;
        m_Offline.IsVisible = false;
        m_Connecting.IsVisible = true;
        StartCoroutine(_RetryConnection());
    }

    private IEnumerator _RetryConnection()
    {
        // Yields whatever Download returns, so Unity waits on it.
        yield return ProductIndexLoader.Instance.Download();
    }
}

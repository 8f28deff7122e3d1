/*
 * Drives the shared product menu for the shop and collection screens. Top toggles pick a product
 * type, gallery toggles pick one of three item scrollers, and a category scroller narrows Model
 * items. Each toggle action updates the toggle visuals and raises ProductChanged or CountChanged.
 * This menu subscribes to both events itself, so the handlers rebuild m_FilterCategories, swap the
 * active GuiProductItemBase and call RepaintPage, which filters ProductIndexLoader.Instance before
 * refreshing the visible scrollers and the "new" badges. OnInitialize must run before OnOpen,
 * because OnOpen replays the stored category and page size through the same toggle actions.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class GuiMenuProductBase : GuiMenu, IGuiListDataProvider
{
    /// <summary>
    /// Badge cap: for example 150 new items show as "99+", while 99 shows as "99".
    /// </summary>
    private const int MAX_NEWS_BADGE_COUNT = 99;
    private const string SCROLLER_NAME = "scroller_ModelCategory";
    private const string TG_ONE_NAME = "/GallerySize/Border/OneBoxPage_Toggle";
    private const string TG_FOUR_NAME = "/GallerySize/Border/FourBoxPage_Toggle";
    private const string TG_NINE_NAME = "/GallerySize/Border/NineBoxPage_Toggle";
    private const string TG_MODELS_NAME = "/TopNavigation/Border/Models_Toggle";
    private const string TG_BUNDLES_NAME = "/TopNavigation/Border/Bundles_Toggle";
    private const string TG_PAINTS_NAME = "/TopNavigation/Border/Paints_Toggle";
    private const string TG_STICKERS_NAME = "/TopNavigation/Border/Stickers_Toggle";
    private const string COMMON_LABEL_NAME = "/Label";
    private const string GUI_PRODUCT_NAME_ONE = "/Models/scroller_ProductsOne";
    private const string GUI_PRODUCT_NAME_TWO = "/Models/scroller_ProductsTwo";
    private const string GUI_PRODUCT_NAME_THREE = "/Models/scroller_ProductsThree";
    private const string NEWS_LABEL_NAME = "/News/Label";
    private const string BT_RESTORE_IAPS = "/RestoreIAP";
    private const string CONNECTING = "/ConnectingStore";
    private const string RESTORING = "/RestoringTransactions";
    private const string MODELS = "/Models";

    GuiScroller m_ItemCatScroller;

    GuiToggle m_ToggleOneBox;
    GuiToggle m_ToggleFourBox;
    GuiToggle m_ToggleNineBox;

    GuiToggle m_ToggleBundles;
    GuiToggle m_TogglePaints;
    GuiToggle m_ToggleModels;
    GuiToggle m_ToggleStickers;

    GuiButton m_ButtonRestoreIAPs;

    GuiText m_LabelBundles;
    GuiText m_LabelPaints;
    GuiText m_LabelModels;
    GuiText m_LabelStickers;

    GuiText m_NewBundles;
    GuiText m_NewPaints;
    GuiText m_NewModels;
    GuiText m_NewStickers;

    List<string> m_FilterCategories;

    /// <summary>
    /// Page-size code, not an item count: 1 selects the one-box scroller, 2 the four-box and 3 the
    /// nine-box. Subclasses overwrite it from GameSave before calling base.OnInitialize, and OnOpen
    /// applies it.
    /// </summary>
    protected int m_ItemsPerPage = 2;
    /// <summary>
    /// Updated by every RepaintPage and replayed by OnOpen, so the menu reopens on the last type
    /// shown. It starts as Model.
    /// </summary>
    protected E_ProductType m_lastMainCategory;

    protected GuiImage m_Connecting;
    protected GuiImage m_Restoring;

    protected GuiGroup m_Models;

    /// <summary>
    /// GuiProductItemBase of whichever item scroller is visible. It is set to null in
    /// OnDeinitialize and rebuilt when CountChanged fires again.
    /// </summary>
    protected GuiProductItemBase m_ProductsActive;

    protected GuiScrollingList m_ScrollerProductsOne;
    protected GuiScrollingList m_ScrollerProductsTwo;
    protected GuiScrollingList m_ScrollerProductsThree;

    /// <summary>
    /// Subclasses set this before base.OnInitialize. It is passed to every ProductIndexLoader
    /// query, so true restricts both categories and items to purchased products.
    /// </summary>
    protected bool m_OnlyPurchased;

    /// <summary>
    /// Type last passed to OnProductChanged. taozhuang repaints with it.
    /// </summary>
    public E_ProductType cat1;

    /// <summary>
    /// Assigned in Start, so it holds whichever instance ran Start most recently.
    /// </summary>
    public static GuiMenuProductBase gmpb;

    protected GuiMenuProductBase() { }

    /// <summary>
    /// Fills one category row. Indices at or past the end of m_FilterCategories show "All", and
    /// renderers of other types are left unchanged.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiProductCategoryRendererBase productRenderer = renderer as GuiProductCategoryRendererBase;

        if (productRenderer == null)
        {
            return;
        }

        productRenderer.data = index < m_FilterCategories.Count ? m_FilterCategories[index] : "All";
    }

    int IGuiListDataProvider.ItemsCount { get { return m_FilterCategories.Count; } }

    /// <summary>
    /// Routes through the toggle actions, so the toggles update and ProductChanged fires. Any type
    /// without a case, including None, falls back to Models.
    /// </summary>
    public void SetProductCategory(E_ProductType pcategory)
    {
        switch (pcategory)
        {
            case E_ProductType.Model:
                ToggleModelsAction();
                break;
            case E_ProductType.Bargain:
                ToggleBundlesAction();
                break;
            case E_ProductType.Paint:
                TogglePaintsAction();
                break;
            case E_ProductType.Sticker:
                ToggleStickersAction();
                break;
            default:
                ToggleModelsAction();
                break;
        }
    }

    /// <summary>
    /// Takes the page-size code: 1 selects one box, 3 selects nine, and any other value such as 0
    /// or 4 selects four.
    /// </summary>
    public void SetProductCount(int count)
    {
        switch (count)
        {
            case 1:
                ToggleOneAction();
                break;
            case 2:
                ToggleFourAction();
                break;
            case 3:
                ToggleNineAction();
                break;
            default:
                ToggleFourAction();
                break;
        }
    }

    /// <summary>
    /// This happens mid way between menu init and setting trigger state
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Set views
        m_ScrollerProductsOne = GetChild<GuiScroller>(GUI_PRODUCT_NAME_ONE);
        // Only the middle scroller starts visible and becomes m_ProductsActive, matching the
        // default m_ItemsPerPage of 2. This gives InvalidateScrollers a target before OnOpen
        // applies the stored size.
        m_ScrollerProductsTwo = GetChild<GuiScroller>(GUI_PRODUCT_NAME_TWO);
        m_ScrollerProductsThree = GetChild<GuiScroller>(GUI_PRODUCT_NAME_THREE);

        m_ScrollerProductsOne.IsVisible = false;
        m_ScrollerProductsTwo.IsVisible = true;
        m_ScrollerProductsThree.IsVisible = false;
        m_ProductsActive = m_ScrollerProductsTwo.GetComponent<GuiProductItemBase>();
        m_ProductsActive.OnInitialize();

        m_ItemCatScroller = GetChild<GuiScroller>(SCROLLER_NAME);
        // The category rows come from this menu through IGuiListDataProvider. Selecting a row runs
        // OnItemChanged.
        m_ItemCatScroller.DataProvider = this;
        m_ItemCatScroller.ItemChanged += OnItemChanged;
        m_ItemCatScroller.Selection = -1; // set no selection yet

        m_Models = GetChild<GuiGroup>(MODELS);

        m_ToggleOneBox = GetChild<GuiToggle>(TG_ONE_NAME);
        m_ToggleFourBox = GetChild<GuiToggle>(TG_FOUR_NAME);
        m_ToggleNineBox = GetChild<GuiToggle>(TG_NINE_NAME);

        m_ToggleOneBox.Released = button => { ToggleOneAction(); };//设置一个
        m_ToggleFourBox.Released = button => { ToggleFourAction(); };
        m_ToggleNineBox.Released = button => { ToggleNineAction(); };

        m_ToggleBundles = GetChild<GuiToggle>(TG_BUNDLES_NAME);
        m_TogglePaints = GetChild<GuiToggle>(TG_PAINTS_NAME);
        m_ToggleModels = GetChild<GuiToggle>(TG_MODELS_NAME);
        m_ToggleStickers = GetChild<GuiToggle>(TG_STICKERS_NAME);

        // The bundles toggle and label may be absent from the layout, so they are tested with
        // Unity's object truth check. The other toggles are used without a check.
        if (m_ToggleBundles)
        {
            m_ToggleBundles.Released = button => { ToggleBundlesAction(); };
        }

        m_TogglePaints.Released = button => { TogglePaintsAction(); };
        m_ToggleModels.Released = button => { ToggleModelsAction(); };
        m_ToggleStickers.Released = button => { ToggleStickersAction(); };

        m_ButtonRestoreIAPs = GetChild<GuiButton>(BT_RESTORE_IAPS);
        m_ButtonRestoreIAPs.Released = button => { ShouldRestoreIAPs(); };
        m_ButtonRestoreIAPs.IsVisible = false;

        m_LabelBundles = GetChild<GuiText>(TG_BUNDLES_NAME + COMMON_LABEL_NAME);
        m_LabelPaints = GetChild<GuiText>(TG_PAINTS_NAME + COMMON_LABEL_NAME);
        m_LabelModels = GetChild<GuiText>(TG_MODELS_NAME + COMMON_LABEL_NAME);
        m_LabelStickers = GetChild<GuiText>(TG_STICKERS_NAME + COMMON_LABEL_NAME);

        m_NewBundles = GetChild<GuiText>(TG_BUNDLES_NAME + NEWS_LABEL_NAME);
        m_NewPaints = GetChild<GuiText>(TG_PAINTS_NAME + NEWS_LABEL_NAME);
        m_NewModels = GetChild<GuiText>(TG_MODELS_NAME + NEWS_LABEL_NAME);
        m_NewStickers = GetChild<GuiText>(TG_STICKERS_NAME + NEWS_LABEL_NAME);

        if (m_LabelBundles)
        {
            m_LabelBundles.TextID = 4021;
        }

        m_LabelPaints.TextID = 4022;
        m_LabelModels.TextID = 4020;
        m_LabelStickers.TextID = 4023;

        m_Connecting = GetChild<GuiImage>(CONNECTING);
        m_Restoring = GetChild<GuiImage>(RESTORING);

        // The menu listens to its own events, so every toggle action reaches OnProductTypeChanged
        // and OnCountChanged, including any subclass overrides.
        ProductChanged += OnProductTypeChanged;
        CountChanged += OnCountChanged;

        // Empty until the first ProductChanged, so the category scroller reports zero items.
        m_FilterCategories = new List<string>(1);
        m_lastMainCategory = E_ProductType.Model;
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        // Uses the subclass version of ShowContent, which reveals the product group and hides the
        // status overlays.
        ShowContent();
    }

    /// <summary>
    /// This happens between OnVisible and OnActivate
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();

        // Category is applied first and page size second. Each call raises its event, so content
        // is filtered, then the scroller is swapped and filtered again on every open.
        SetProductCategory(m_lastMainCategory);
        SetProductCount(m_ItemsPerPage);

        // set no selection yet
        m_ItemCatScroller.ScrollPosition = 0;
        m_ItemCatScroller.Selection = -1;
        // These subscriptions are paired with the removals in OnClosed. Without that pairing,
        // reopening would stack duplicate handlers.
        DlcManager.ProductDownloadEnd += HandleDownloadEnd;
        DlcManager.ProductDownloadStart += HandleDownloadStart;
        ProductIndexLoader.Instance.ProductIndexChanged += OnPiChanged;
    }

    protected override void OnClosed()
    {
        DlcManager.ProductDownloadEnd -= HandleDownloadEnd;
        DlcManager.ProductDownloadStart -= HandleDownloadStart;

        if (ProductIndexLoader.Instance != null)
            ProductIndexLoader.Instance.ProductIndexChanged -= OnPiChanged;

        // Frees the pages built by the active component. The component itself stays assigned until
        // OnDeinitialize.
        if (m_ProductsActive != null)
        {
            m_ProductsActive.DestroyPages();
        }

        if (BoxArtLoader.Instance != null)
        {
            BoxArtLoader.Instance.ClearFailed();
        }

        // Returns to the hub before the base close runs.
        Hub.Instance.OpenHub();
        base.OnClosed();
    }

    protected override void OnActivated()
    { base.OnActivated(); }

    protected override void OnDeactivated()
    {
        // Stops any running scroll motion in the visible item scrollers before the base
        // deactivation.
        StopScrollers();
        base.OnDeactivated();
    }

    protected override bool OnEscape()
    {
        return false;
    }

    protected override void OnDeinitialize()
    {
        if (m_ProductsActive != null)
        {
            m_ProductsActive.OnDeinitialize();
            // Clearing the reference lets a later OnCountChanged skip deinitializing a component
            // that is already torn down, and lets RepaintPage rebuild through SetProductCount.
            m_ProductsActive = null;
        }

        ProductChanged -= OnProductTypeChanged;
        CountChanged -= OnCountChanged;
        // Undoes the data provider and handler wiring from OnInitialize.
        m_ItemCatScroller.DataProvider = null;
        m_ItemCatScroller.ItemChanged -= OnItemChanged;

        base.OnDeinitialize();
    }

    // Update is called once per frame
    protected override void OnUpdate()
    {

    }



    /// <summary>
    /// Event adapter that always resets the category scroller to the start.
    /// </summary>
    private void OnProductTypeChanged(E_ProductType cat)
    {
        OnProductChanged(cat, true);
    }

    /// <summary>
    /// Only Model gets a sub-category list from the loader; any other type gets an empty list, so
    /// the category scroller shows no rows. With scrollToSTart false, the scroll position and
    /// selection are kept, but the repaint still uses "All".
    /// </summary>
    protected virtual void OnProductChanged(E_ProductType cat, bool scrollToSTart = true)
    {
        cat1 = cat;
        if (cat == E_ProductType.Model)
        {
            m_FilterCategories = ProductIndexLoader.Instance.GetAvailableItemsCategories(cat, m_OnlyPurchased);
        }
        else
        {
            m_FilterCategories = new List<string>(1);
        }

        // Reload
        m_ItemCatScroller.Invalidate();
        if (scrollToSTart)
        {
            // set no selection yet
            m_ItemCatScroller.ScrollPosition = 0;
            m_ItemCatScroller.Selection = -1;
        }

        RepaintPage("All", cat, scrollToSTart);
    }

    /// <summary>
    /// Swaps the item layout. The old component is deinitialized, one scroller is shown, and its
    /// component is initialized, sized and filtered from the start. For a count outside 1 to 3, no
    /// scroller changes and the previous component is reinitialized with that count.
    /// </summary>
    protected virtual void OnCountChanged(int count)
    {
        if (m_ProductsActive != null)
        {
            // Disable current selection
            m_ProductsActive.OnDeinitialize();
        }

        // Change style
        if (count == 1)
        {
            m_ScrollerProductsOne.IsVisible = true;
            m_ScrollerProductsTwo.IsVisible = false;
            m_ScrollerProductsThree.IsVisible = false;
            m_ProductsActive = m_ScrollerProductsOne.GetComponent<GuiProductItemBase>();
        }
        else if (count == 2)
        {
            m_ScrollerProductsOne.IsVisible = false;
            m_ScrollerProductsTwo.IsVisible = true;
            m_ScrollerProductsThree.IsVisible = false;
            m_ProductsActive = m_ScrollerProductsTwo.GetComponent<GuiProductItemBase>();
        }
        else if (count == 3)
        {
            m_ScrollerProductsOne.IsVisible = false;
            m_ScrollerProductsTwo.IsVisible = false;
            m_ScrollerProductsThree.IsVisible = true;
            m_ProductsActive = m_ScrollerProductsThree.GetComponent<GuiProductItemBase>();
        }

        // Init new components
        m_ProductsActive.OnInitialize();
        m_ProductsActive.itemsPerPage = count;
        // FilterItems(true) rebuilds pages from the start after itemsPerPage is set.
        m_ProductsActive.FilterItems(true);
        InvalidateScrollers();
    }

    protected virtual void HandleDownloadEnd(ProductDlc obj)
    {
        // When a download ends, the visible scrollers and badges are refreshed at once.
        InvalidateScrollers();
    }

    protected virtual void HandleDownloadStart(ProductDlc obj)
    {
        // When a download starts, the refresh is deferred two frames through _InvalidateContent.
        StartCoroutine(_InvalidateContent());
    }

    /// <summary>
    /// Repaints scroller content. Needs to be called from the shop or the collection repainting
    /// </summary>
    protected void RepaintPage(string icat, E_ProductType pcat, bool scrollToStart = true)
    {
        // The shared loader is filtered first, then the active component refilters and the visible
        // scrollers are invalidated.
        ProductIndexLoader.Instance.FilterItems(icat, pcat, m_OnlyPurchased);

        m_lastMainCategory = pcat;

        // Showing title
        if (m_ProductsActive != null)
        {
            m_ProductsActive.FilterItems(scrollToStart);
            InvalidateScrollers();
        }
        else
        {
            // With no active component, for example after OnDeinitialize, this raises CountChanged
            // so OnCountChanged creates and filters one.
            SetProductCount(m_ItemsPerPage);
        }
    }

    protected virtual void ShowContent()
    {
        m_Models.IsVisible = true;
        m_Connecting.IsVisible = false;
        m_Restoring.IsVisible = false;
    }

    /// <summary>
    /// Counts new products per type and writes each badge. The shop flag chooses shop or collection
    /// status. For example, 0 hides the badge, 5 shows "5", and 150 shows "99+".
    /// </summary>
    protected void UpdateCategoryBadges(bool shop)
    {
        Dictionary<E_ProductType, int> productTypeToNewCount = new Dictionary<E_ProductType, int>();

        // Every enum value starts at 0, so a type with no new items gets its badge hidden rather
        // than keeping old text. This also means the increment below always finds its key.
        foreach (E_ProductType type in Enum.GetValues(typeof(E_ProductType)))
        {
            productTypeToNewCount[type] = 0;
        }

        if (ProductIndexLoader.Instance.productDlcs != null)
        {
            List<ProductDlc> dlcs = ProductIndexLoader.Instance.productDlcs;
            for (int i = 0; i < dlcs.Count; ++i)
            {
                // The shop flag selects whether the shop or collection status is counted.
                if (dlcs[i].IsNew(shop))
                {
                    productTypeToNewCount[dlcs[i].ProductInfo.ProductType]++;
                }
            }
        }

        foreach (KeyValuePair<E_ProductType, int> kvp in productTypeToNewCount)
        {
            GuiText text = null;
            switch (kvp.Key)
            {
                // None and All have no badge, and any type without a case, such as JinBi, is
                // skipped.
                case E_ProductType.None:
                case E_ProductType.All:
                    break;
                case E_ProductType.Model:
                    text = m_NewModels;
                    break;
                case E_ProductType.Bargain:
                    text = m_NewBundles;
                    break;
                case E_ProductType.Paint:
                    text = m_NewPaints;
                    break;
                case E_ProductType.Sticker:
                    text = m_NewStickers;
                    break;
                default:
                    break;
            }

            if (text != null)
            {
                text.Text = kvp.Value > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", kvp.Value);
                // The badge's parent is the element that gets hidden, so a zero count removes the
                // whole badge.
                text.Parent.IsVisible = kvp.Value > 0;
            }
        }
    }

    /// <summary>
    /// Subclasses bind this to the shop or collection flag. InvalidateScrollers calls it on each
    /// refresh.
    /// </summary>
    protected abstract void UpdateCategoryBadges();

    /// <summary>
    /// Clears the "new" flag on every product for one side and saves the statuses through GameSave.
    /// Subclasses call it when closing.
    /// </summary>
    protected void ClearNewsBadges(bool shop)
    {
        if (ProductIndexLoader.Instance != null && ProductIndexLoader.Instance.productDlcs != null)
        {
            List<ProductDlc> dlcs = ProductIndexLoader.Instance.productDlcs;
            for (int i = 0; i < dlcs.Count; ++i)
            {
                dlcs[i].ClearNew(shop);
            }

            GameSave.SaveNewStatuses(ProductIndexLoader.Instance.productDlcs);
        }
    }

    /// <summary>
    /// Only visible scrollers are invalidated. Badges are recounted on every refresh.
    /// </summary>
    protected void InvalidateScrollers()
    {
        if (m_ScrollerProductsOne.IsVisible)
            m_ScrollerProductsOne.Invalidate();

        if (m_ScrollerProductsTwo.IsVisible)
            m_ScrollerProductsTwo.Invalidate();

        if (m_ScrollerProductsThree.IsVisible)
            m_ScrollerProductsThree.Invalidate();

        UpdateCategoryBadges();
    }

    protected void StopScrollers()
    {
        if (m_ScrollerProductsOne.IsVisible)
            m_ScrollerProductsOne.StopScrolling();

        if (m_ScrollerProductsTwo.IsVisible)
            m_ScrollerProductsTwo.StopScrolling();

        if (m_ScrollerProductsThree.IsVisible)
            m_ScrollerProductsThree.StopScrolling();
    }

    /// <summary>
    /// Raised only by the Toggle*Action methods. Each raise is null-checked.
    /// </summary>
    public event System.Action<int> CountChanged;

    public event System.Action<E_ProductType> ProductChanged;


    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
        // Same fallback as UpdateRenderer: an index with no category, -1 (no selection) included,
        // means "All".
        string filterCategory = currValue >= 0 && currValue < m_FilterCategories.Count ? m_FilterCategories[currValue] : "All";
        // The main type comes from the loader's currentMainCategory, not from cat1.
        RepaintPage(filterCategory, ProductIndexLoader.Instance.currentMainCategory);
    }

    /// <summary>
    /// The One, Four and Nine actions store codes 1, 2 and 3 respectively, not item counts.
    /// </summary>
    private void ToggleOneAction()
    {
        ToggleProductCount(true, false, false);
        m_ItemsPerPage = 1;
        if (CountChanged != null)
        {
            CountChanged(m_ItemsPerPage);
        }
    }

    private void ToggleFourAction()
    {
        ToggleProductCount(false, true, false);
        m_ItemsPerPage = 2;
        if (CountChanged != null)
        {
            CountChanged(m_ItemsPerPage);
        }
    }

    private void ToggleNineAction()
    {
        ToggleProductCount(false, false, true);
        m_ItemsPerPage = 3;
        if (CountChanged != null)
        {
            CountChanged(m_ItemsPerPage);
        }
    }

    private void ToggleBundlesAction()
    {
        ToggleProductType(true, false, false, false);
        E_ProductType prod = E_ProductType.Bargain;
        if (ProductChanged != null)
        {
            ProductChanged(prod);
        }
    }

    private void ToggleModelsAction()
    {
        ToggleProductType(false, false, true, false);
        E_ProductType prod = E_ProductType.Model;
        if (ProductChanged != null)
        {
            ProductChanged(prod);
        }

    }

    private void TogglePaintsAction()
    {
        ToggleProductType(false, true, false, false);
        E_ProductType prod = E_ProductType.Paint;
        if (ProductChanged != null)
        {
            ProductChanged(prod);
        }
    }

    private void ToggleStickersAction()
    {
        ToggleProductType(false, false, false, true);
        E_ProductType prod = E_ProductType.Sticker;
        if (ProductChanged != null)
        {
            ProductChanged(prod);
        }
    }

    /// <summary>
    /// Arguments are ordered bundles, paints, models, stickers. The chosen toggle is switched on
    /// and disabled so it cannot be pressed again, and the rest are enabled.
    /// </summary>
    private void ToggleProductType(bool t1, bool t2, bool t3, bool t4)
    {
        if (m_ToggleBundles) m_ToggleBundles.Value = t1;
        m_TogglePaints.Value = t2;
        m_ToggleModels.Value = t3;
        m_ToggleStickers.Value = t4;

        if (m_ToggleBundles) m_ToggleBundles.IsEnabled = !t1;
        m_TogglePaints.IsEnabled = !t2;
        m_ToggleModels.IsEnabled = !t3;
        m_ToggleStickers.IsEnabled = !t4;
    }

    private void ToggleProductCount(bool t1, bool t2, bool t3)
    {
        m_ToggleOneBox.Value = t1;
        m_ToggleFourBox.Value = t2;
        m_ToggleNineBox.Value = t3;

        m_ToggleOneBox.IsEnabled = !t1;
        m_ToggleFourBox.IsEnabled = !t2;
        m_ToggleNineBox.IsEnabled = !t3;
    }

    // Hacker's way to refresh content to prevent one pixel offsets
    private IEnumerator _InvalidateContent()
    {
        // Waits two frames before invalidating.
        yield return null;
        yield return null;
        InvalidateScrollers();
    }

    /// <summary>
    /// Unity runs this as a coroutine. Losing focus does nothing, and regaining it waits one frame
    /// before calling OnShopInit.
    /// </summary>
    private IEnumerator OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            yield break;
        }

        yield return null;

        OnShopInit();
    }

    private void ShouldRestoreIAPs()
    {

    }

    private void OnShopInit()
    {
        // Repaints with the loader's current sub-category and main type, shows the content, then
        // invalidates again. RepaintPage may already have invalidated once.
        RepaintPage(ProductIndexLoader.Instance.currentCategory, ProductIndexLoader.Instance.currentMainCategory);
        ShowContent();
        InvalidateScrollers();
    }

    private void OnPiChanged()
    {
        // Runs when the product index changes while the menu is open, subscribed in OnOpen.
        OnShopInit();
    }

    private void Start()
    {
        gmpb = this;
    }
    public void taozhuang()
    {
        // Repaints all items of cat1 and scrolls to the start.
        RepaintPage("All" , cat1);
    }
}

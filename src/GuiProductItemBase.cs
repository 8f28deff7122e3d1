/*
 * A scrolling product list that acts as its GuiScroller's data provider and hands the paging work
 * to a GuiListProductProvider. OnInitialize creates that provider with the scroller, the default
 * material and the page size, then registers with the scroller. FilterItems rebuilds the pages,
 * sizing them from ProductIndexLoader's filtered count. Every frame, Update passes the current
 * filtered products to the provider, and UpdateRenderer gives each list renderer its page data and
 * page size. OnDeinitialize disposes the provider, while OnDisable only destroys its pages.
 */
using UnityEngine;

public abstract class GuiProductItemBase : MonoBehaviour, IGuiListDataProvider
{
    /// <summary>
    /// These values are assigned to itemsPerPage, which GetPageCount divides by;
    /// FOUR_PAGE_ITEM_COUNT therefore counts pages of 2 items.
    /// </summary>
    public const int ONE_PAGE_ITEM_COUNT = 1;
    public const int FOUR_PAGE_ITEM_COUNT = 2;
    public const int NINE_PAGE_ITEM_COUNT = 3;

    [SerializeField]
    protected Material DefaultMaterial;

    private GuiScrollingList m_Scroller;
    private GuiListProductProvider<GuiProductItemRendererBase> m_DataProvider;
    /// <summary>
    /// Defaults to one item per page until a caller sets itemsPerPage.
    /// </summary>
    private int m_ActualPageItemCount = ONE_PAGE_ITEM_COUNT;

    protected abstract void BaseOnEnable();
    protected abstract void BaseOnDisable();

    //======================================== PROPERTIES ========================================
    public int itemsPerPage
    {
        private get { return m_ActualPageItemCount; }

        // A value set before OnInitialize is only stored; OnInitialize passes it on when it
        // creates the provider.
        set
        {
            m_ActualPageItemCount = value;
            if (m_DataProvider != null)
            {
                m_DataProvider.itemsPerPage = m_ActualPageItemCount;
            }
        }
    }

    //======================================== METHODS ========================================
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiProductItemRendererBase item = renderer as GuiProductItemRendererBase;
        if (item == null)
        {
            return;
        }

        if (m_DataProvider == null)
        {
            return;
        }

        // The page size is assigned before the data because the data setter calls OnData right
        // away, which may read itemsPerPage.
        PageData pageData = m_DataProvider.UpdateRenderer(index, item);
        item.itemsPerPage = itemsPerPage; 
        item.data = pageData;
    }

    int IGuiListDataProvider.ItemsCount
    {
        // Reports 0 before OnInitialize and after OnDeinitialize, so the scroller shows no items
        // then.
        get { return m_DataProvider != null
                  ? m_DataProvider.ItemsCount
                  : 0;
        }
    }

    private void Start()
    {
        // Without a default material the component removes itself.
        if (DefaultMaterial == null)
        {
            Destroy(this);
        }
    }

    private void OnEnable()
    {
        BaseOnEnable();
    }

    private void OnDisable()
    {
        if (m_DataProvider != null)
        {
            // Only the pages are destroyed here; the provider itself survives until
            // OnDeinitialize.
            m_DataProvider.DestroyPages();
        }

        BaseOnDisable();
    }

    private void Update()
    {
        if (m_DataProvider == null)
        {
            return;
        }

        // Fetches the product list unfiltered by type, once every frame, whenever a provider
        // exists.
        ProductInfo[] animsInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetFilteredItems(E_ProductType.None);
        m_DataProvider.Update(animsInfo);
    }

    //======================================== INTERNAL METHODS ========================================
    public virtual void OnInitialize()
    {
        if (m_Scroller == null)
        {
            m_Scroller = GetComponent<GuiScroller>();
        }

        m_DataProvider = new GuiListProductProvider<GuiProductItemRendererBase>();
        m_DataProvider.scroller = m_Scroller;
        m_DataProvider.defaultMaterial = DefaultMaterial;
        m_DataProvider.itemsPerPage = m_ActualPageItemCount;

        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnItemChanged;
        m_Scroller.Selection = -1;
    }

    public virtual void OnDeinitialize()
    {
        if (m_DataProvider != null)
        {
            m_DataProvider.Dispose();
            m_DataProvider = null;
        }

        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnItemChanged;
    }

    public virtual void FilterItems(bool scrollToStart = true)
    {
        m_Scroller.StopScrolling();
        DestroyItems();
        CreateItems();

        if (scrollToStart)
        {
            // With scrollToStart false, the pages are rebuilt but the scroll position and
            // selection are kept.
            m_Scroller.ScrollPosition = 0 /* hard coded offset to the start of scroller */;
            m_Scroller.Selection = -1 /* no hard coded items. */;
        }
    }

    public void DestroyPages()
    {
        if (m_DataProvider != null)
        {
            m_DataProvider.DestroyPages();
        }
    }

    public bool PageFullyLoaded()
    {
        return (m_DataProvider != null) ? m_DataProvider.IsPageLoaded() : false;
    }

    //======================================== SUPPORT ========================================
    protected virtual void CreateItems()
    {
        // m_DataProvider is used without a null check, so this requires OnInitialize to have run.
        m_DataProvider.CreatePages(GetPageCount());
    }

    protected virtual void DestroyItems()
    {
        m_DataProvider.DestroyPages();
    }

    private int GetPageCount()
    {
        int theItemCount = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetFilteredCount(E_ProductType.None);
        // Rounds up so a partial page still counts: 10 products at 3 per page give 10 / 3.0 =
        // 3.33, so 4 pages; 0 products give 0 pages.
        return Mathf.CeilToInt(theItemCount / (float)itemsPerPage);
    }

    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
    }
}

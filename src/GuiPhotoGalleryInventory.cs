/*
 * Builds the photo gallery: the saved photos of each model become one entry, and entries are
 * packed into rows of up to three, each row being one scroller item. RefreshItems drives it when
 * the scroller is visible: it destroys the old rows, loads every PhotoMeta, sorts them by model
 * name in descending order, drops those with no photos or no matching product, and packs the rest.
 * It then shows the "EmptyGallery" label if no rows remain. OnInitialize must run first, since it
 * fetches the scroller and that label. Show stores the frontend that row renderers later pass to
 * PhotoEditor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/** GuiGalleryInventory is used to create scroller item for Camera Gallery Photos */
public class GuiPhotoGalleryInventory : MonoBehaviour, IGuiListDataProvider
{
    /// <summary>
    /// Set by Show and read by GuiPhotoGalleryRenderer when a thumbnail is pressed.
    /// </summary>
    [HideInInspector]
    public GuiFrontend Frontend;           // further use for ScreenShot form

    /// <summary>
    /// The row width, used both when packing entries here and when the renderer sizes its slot
    /// array, so the two always agree.
    /// </summary>
    public const int GALLERY_ITEMS_PER_LINE = 3;

    // further usages
    private GuiTransform m_GuiTransform;
    private GuiScroller m_Scroller;
    private GuiGroup m_Empty;               // text label "No photos shot"

    private GuiPhotoGalleryRenderer m_CurrentItem;
    /// <summary>
    /// Starts as an empty list so ItemsCount and DestroyItems work before CreateItems has ever run.
    /// </summary>
    private List<ItemPhotos> m_Items = new List<ItemPhotos>(); 
    
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiPhotoGalleryRenderer item = renderer as GuiPhotoGalleryRenderer;
        if (null != item) {
            ItemPhotos itemData = m_Items[index];
            item.Data = itemData;
        }
    }

    int IGuiListDataProvider.ItemsCount
    {
        get { return m_Items.Count; }
    }

    // accessors
    public GuiTransform GuiTransform
    {
        get { return m_GuiTransform; }
    }

    public GuiPhotoGalleryRenderer currentItem
    {
        get { return m_CurrentItem; }
    }    

    public GuiScroller scroller
    {
        get { return m_Scroller; }
    }

    // incapsulated methods
    private void Start()
    {
        m_GuiTransform = GetComponent<GuiTransform>();
    }

    private void OnDestroy()
    {
    }

    public void OnInitialize()
    {
        if (null == m_Scroller) {
            m_Scroller = GetComponent<GuiScroller>();
        }

        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnItemChanged;
        m_Scroller.Selection = -1;

        m_Empty = m_Scroller.GetChild<GuiGroup>("/EmptyGallery", false);
    }

    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnItemChanged;
        DestroyItems();
    }

    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
        if (0 <= currValue && m_Items.Count > currValue)
        {
        }
    }

    private float btnWidth
    { 
        get { return m_Scroller.GuiTransform.Position.width; }
    }

    private float btnHeight
    {
        get { return btnWidth; }
    }

    /// <summary>
    /// One gallery slot: a photo for the thumbnail, the product's display-name text id, the package
    /// name used to open the editor, and the photo count shown under the image.
    /// </summary>
    public class GallerySubItem
    {
        public ItemPhoto m_ItemPhoto;   // photo data
        public int m_ModelNameId;       // ModelName, looks like PackageName, but filled from model,productIndex
        public string m_PackageName;    // filled from productIndex
        public int m_PhotosCount;       // current photos count

        public GallerySubItem(ItemPhoto itemPhoto, int modelNameId, string packageName, int photosCount)
        {
            m_ItemPhoto = itemPhoto;
            m_ModelNameId = modelNameId;
            m_PackageName = packageName;
            m_PhotosCount = photosCount;
        }
    }

    public class ItemPhotos
    {
        /// <summary>
        /// Every row has GALLERY_ITEMS_PER_LINE entries except possibly the last, which may be
        /// shorter.
        /// </summary>
        public List<GallerySubItem> m_GallerySubItems; // GALLERY_ITEMS_PER_LINE galleryItems 

        public ItemPhotos(List<GallerySubItem> subItems)
        {
            m_GallerySubItems = subItems;
        }
    }


    /// <summary>
    /// Compares y against x, which gives descending ordinal order; for x = "A" and y = "B" the
    /// result is positive, so "B" comes first.
    /// </summary>
    private static Comparison<PhotoMeta> OwnedModelsSortPredicate = delegate(PhotoMeta x, PhotoMeta y)
    {
       return string.CompareOrdinal(y.ModelName, x.ModelName);
    };

    private void CreateItems()
    {
        DestroyItems();

        // Prepare model photos info array and sort it (inverse order by ModelName) in order to show photos by owned models 
        PhotoMeta[] photoMetas = PhotoMeta.LoadAll();
        m_Items = new List<ItemPhotos>(photoMetas.Length);
        ContainersUtils.SortAndRandomizeEqual(photoMetas, OwnedModelsSortPredicate);

        List<GallerySubItem> galleryItems = new List<GallerySubItem>();
        for (int i = 0, last = photoMetas.Length; i < last; ++i)
        {
            PhotoMeta photoMeta = photoMetas[i];
            // Folders with no photos are skipped, so they neither take a slot nor count toward a
            // row.
            if (photoMeta.ItemsCount() == 0) {  // skip empty folders
                continue;
            }

            // find product for photoMeta.ModelName
            string packageName = photoMeta.ModelName;
            // A linear search of the product list for a package name equal to the meta's
            // ModelName; metas with no matching product are left out of the gallery.
            ProductDlc productDlc = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.Find(
                delegate(ProductDlc mdlc) {
                    return mdlc.ProductInfo.PackageName == packageName; } );
            if (null == productDlc) {   // skip if not found
                continue;
            }
            // add the item
            if (0 < photoMeta.ItemsCount()) {
                // The thumbnail is built from the existing item at position 0, and the count shown
                // is the total number of items.
                galleryItems.Add(new GallerySubItem(
                    new ItemPhoto(photoMeta.GetExistingItem(0), packageName), productDlc.ProductInfo.DisplayNameId, packageName, photoMeta.ItemsCount()));
            }

            // if 3 galleryItems - start next itemPhotox array
            if (galleryItems.Count >= GALLERY_ITEMS_PER_LINE) {
                // A full row is stored and a fresh list is started, because the stored row keeps a
                // reference to the old one. For example, seven usable metas give rows of 3 and 3
                // here, and the last row of 1 is added after the loop.
                m_Items.Add(new ItemPhotos(galleryItems));
                galleryItems = new List<GallerySubItem>();
            }
        }

        // add rest of galleryItems if it is not empty
        if (0 < galleryItems.Count) {
            m_Items.Add(new ItemPhotos(galleryItems));
        }

        m_Scroller.Invalidate();
    }

    public void DestroyItems()
    {
        // Destroy is called on each sub-item's ItemPhoto before the lists are cleared.
        if (null != m_Items &&
            0 < m_Items.Count) {
            for (int i = 0; i < m_Items.Count; ++i) {
                for (int j = 0, last2 = m_Items[i].m_GallerySubItems.Count; j < last2; ++j) {
                    m_Items[i].m_GallerySubItems[j].m_ItemPhoto.Destroy();
                }
                m_Items[i].m_GallerySubItems.Clear();
            }
            m_Items.Clear();
        }

        // Invalidate runs even when nothing was removed, so the scroller re-reads ItemsCount after
        // every call.
        m_Scroller.Invalidate();
    }

    public void Show(bool show, GuiFrontend frontend)
    {
        Frontend = frontend;

        // Selection is reset only when showing; hiding leaves the current selection in place.
        if (show) {
            m_Scroller.Selection = -1;
        }

        if (m_Scroller.IsVisible != show) {
            m_Scroller.IsVisible = show;
        }
    }

    public void RefreshItems()
    {
        // While the scroller is hidden the rows are not rebuilt, and the empty label below is
        // judged from the list as it already stands.
        if (null != scroller &&
            m_Scroller.IsVisible) {
            CreateItems();
            scroller.Invalidate();
        }


        // Relies on OnInitialize having found the EmptyGallery group.
        m_Empty.IsVisible = m_Items.Count == 0;
    }
}

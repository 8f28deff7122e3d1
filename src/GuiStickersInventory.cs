/*
 * Feeds a GuiScrollingList with sticker items from StickerShop, filtered to one category and drawn
 * with the current tint color. ItemSticker objects are built lazily and reused by matching
 * sticker, and m_FilteredItems is the subset the list indexes into, so every list index is an
 * index into that array. The last real selection per category is kept in m_CachedSelections and
 * restored by SelectLastOrDefault. Drag callbacks from the list become Dragging and Dragged events
 * carrying the ItemSticker. OnInitialize must run before any member that touches m_List.
 */
using System;
using UnityEngine;

public sealed class GuiStickersInventory : MonoBehaviour, IGuiListDataProvider
{
    [SerializeField]
    private SoundInfo m_SoundSetup;

    public event Action SelectionChanged;

    public event Action<ItemSticker> Dragging;

    public event Action<ItemSticker> Dragged;

    /// <summary>
    /// Reports 0 until a category has been set and the filtered array exists.
    /// </summary>
    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            return m_FilteredItems != null ? m_FilteredItems.Length : 0;
        }
    }

    /// <summary>
    /// Renderers of any other type are left untouched.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiStickerRenderer guiStickerRenderer = renderer as GuiStickerRenderer;
        if (guiStickerRenderer == null)
        {
            return;
        }

        guiStickerRenderer.SetData(m_FilteredItems[index], m_Color);
    }

    public AudioClip SoundDragStart
    {
        get
        {
            return m_SoundSetup.DragStart;
        }
    }

    public AudioClip SoundDragCancel
    {
        get
        {
            return m_SoundSetup.DragCancel;
        }
    }

    /// <summary>
    /// Maps to the DragPlace clip; this clip is also played when a drag ends in OnItemDragged.
    /// </summary>
    public AudioClip SoundDragEnd
    {
        get
        {
            return m_SoundSetup.DragPlace;
        }
    }

    /// <summary>
    /// Write-only; assigning the current category again does nothing.
    /// </summary>
    public Category Category
    {
        set
        {
            SetCategory(value);
        }
    }

    public Color Color
    {
        get
        {
            return m_Color;
        }
        set
        {
            SetColor(value);
        }
    }

    public bool IsEnabled
    {
        get
        {
            return m_List.IsEnabled;
        }
        set
        {
            m_List.IsEnabled = value;
        }
    }

    public bool IsVisible
    {
        get
        {
            return m_List.IsVisible;
        }
        set
        {
            m_List.IsVisible = value;
        }
    }

    public GuiTransform GuiTransform
    {
        get
        {
            return m_List.GuiTransform;
        }
    }

    public GuiButton CloseButton
    {
        get
        {
            return m_CloseButton;
        }
    }

    /// <summary>
    /// A list selection of -1 means nothing is selected. The setter switches to the item's category
    /// first and raises no SelectionChanged event.
    /// </summary>
    public ItemSticker Selected
    {
        get
        {
            return m_List.Selection != -1 && m_FilteredItems != null ? m_FilteredItems[m_List.Selection] : null;
        }
        set
        {
            SetSelection(value, false);
        }
    }

    /// <summary>
    /// Selection starts at -1 so the list opens with nothing selected.
    /// </summary>
    public void OnInitialize()
    {
        m_List = gameObject.GetComponent<GuiScrollingList>();
        m_CloseButton = m_List.GetChild<GuiButton>("CloseButton", true);
        m_List.DataProvider = this;
        m_List.Selection = -1;
        m_List.ItemChanged += OnItemChanged;
        m_List.ItemDragging += OnItemDragging;
        m_List.ItemDragged += OnItemDragged;
    }

    /// <summary>
    /// Searches all items, not just the current category, and returns null when no item wraps the
    /// sticker. Items are rebuilt here only if the shop's sticker count changed.
    /// </summary>
    public ItemSticker Find(Sticker sticker)
    {
        CreateItems(false);
        return Array.Find(m_Items, obj => obj.Sticker == sticker);
    }

    /// <summary>
    /// Clearing to -1 is not cached, so the category's remembered selection survives and
    /// SelectLastOrDefault can restore it.
    /// </summary>
    public void UnselectAll()
    {
        m_List.ScrollToIndex(m_List.FirstVisible);
        SetSelection(-1, true);
    }

    /// <summary>
    /// With no remembered index for the category, selects index 0, the first item of the filtered
    /// list.
    /// </summary>
    public void SelectLastOrDefault()
    {
        int num;
        if (!m_CachedSelections.TryGetValue(m_Category, out num))
        {
            num = 0;
        }
        SetSelection(num, true);
    }

    /// <summary>
    /// The selected sticker is captured before rebuilding so it can be found again in the new
    /// arrays; FindIndex gives -1 when it is gone, leaving nothing selected. SelectionChanged is
    /// not raised here.
    /// </summary>
    public void Invalidate()
    {
        Sticker selected = Selected != null ? Selected.Sticker : null;
        CreateItems(true);
        m_FilteredItems = Array.FindAll(m_Items, obj => obj.Category == m_Category);
        m_List.Selection = Array.FindIndex(m_FilteredItems, obj => obj.Sticker == selected);
        m_List.Invalidate();
    }

    private void OnDestroy()
    {
        if (m_List != null)
        {
            m_List.DataProvider = null;
            m_List.ItemChanged -= OnItemChanged;
        }
        DestroyItems();
    }

    /// <summary>
    /// Unity calls OnApplicationQuit before objects are disabled during shutdown, so the flag skips
    /// the unselect work while quitting.
    /// </summary>
    private void OnDisable()
    {
        if (m_IsQuitting)
        {
            return;
        }
        UnselectAll();
    }

    private void OnApplicationQuit()
    {
        m_IsQuitting = true;
    }

    /// <summary>
    /// Only real indices are cached; a -1 keeps the previous entry for the category.
    /// </summary>
    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
        if (currValue != -1)
        {
            m_CachedSelections[m_Category] = currValue;
        }
        if (SelectionChanged != null)
        {
            SelectionChanged();
        }
    }

    private void OnItemDragging(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        if (index < 0 || index >= m_FilteredItems.Length)
        {
            return;
        }
        if (Dragging != null)
        {
            Dragging(m_FilteredItems[index]);
        }
    }

    /// <summary>
    /// The drop sound plays before Dragged is raised.
    /// </summary>
    private void OnItemDragged(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        if (index < 0 || index >= m_FilteredItems.Length)
        {
            return;
        }
        if (SoundDragEnd != null)
        {
            m_List.View.Frontend.PlayOneShot(SoundDragEnd);
        }
        if (Dragged != null)
        {
            Dragged(m_FilteredItems[index]);
        }
    }

    /// <summary>
    /// With refresh false, the rebuild happens only when the sticker count changed. Existing
    /// ItemSticker objects are reused by matching sticker, so references held elsewhere stay valid
    /// across rebuilds; for example, if the shop grows from 5 to 6 stickers, the 5 old objects keep
    /// their identity and one new item is created.
    /// </summary>
    private void CreateItems(bool refresh)
    {
        StickerShop.Enumerable enumerable = StickerShop.Stickers;
        int count = enumerable.Count;
        if (m_Items != null && m_Items.Length == count && !refresh)
        {
            return;
        }
        ItemSticker[] array = new ItemSticker[count];
        for (int i = 0; i < count; i++)
        {
            Sticker sticker = StickerShop.Stickers[i];
            ItemSticker itemSticker = null;
            if (m_Items != null)
            {
                itemSticker = Array.Find(m_Items, obj => obj.Sticker == sticker);
            }
            array[i] = (itemSticker ?? new ItemSticker(sticker));
        }
        m_Items = array;
    }

    /// <summary>
    /// Calls Destroy on every item, then drops both arrays so ItemsCount falls back to 0.
    /// </summary>
    private void DestroyItems()
    {
        if (m_Items == null)
        {
            return;
        }
        if (m_Items.Length == 0)
        {
            return;
        }
        Array.ForEach(m_Items, delegate(ItemSticker obj)
        {
            obj.Destroy();
        });
        m_Items = null;
        m_FilteredItems = null;
    }

    /// <summary>
    /// Items must exist before filtering. The selection is reset to -1 without an event, because
    /// the old index would point into the previous category's array.
    /// </summary>
    private void SetCategory(Category category)
    {
        if (m_Category == category)
        {
            return;
        }
        CreateItems(false);
        m_Category = category;
        m_FilteredItems = Array.FindAll(m_Items, obj => obj.Category == m_Category);
        SetSelection(-1, false);
        m_List.Invalidate();
    }

    /// <summary>
    /// The list is invalidated so renderers are redrawn with the new tint through UpdateRenderer.
    /// </summary>
    private void SetColor(Color color)
    {
        if (m_Color == color)
        {
            return;
        }
        m_Color = color;
        m_List.Invalidate();
    }

    /// <summary>
    /// The category is switched first so that IndexOf searches the item's own filtered array; an
    /// item that is not there gives -1.
    /// </summary>
    private void SetSelection(ItemSticker item, bool emitSignal)
    {
        if (item != null)
        {
            SetCategory(item.Category);
        }
        int num = m_FilteredItems != null && item != null ? Array.IndexOf(m_FilteredItems, item) : -1;
        SetSelection(num, emitSignal);
    }

    /// <summary>
    /// The event is raised with the value the list reports after the assignment, and only when it
    /// differs from the old selection.
    /// </summary>
    private void SetSelection(int newSelection, bool emitSignal)
    {
        int selection = m_List.Selection;
        m_List.Selection = newSelection;
        if (emitSignal && selection != m_List.Selection)
        {
            OnItemChanged(m_List, selection, m_List.Selection);
        }
    }

    private Category m_Category = global::Category.None;

    private Color m_Color = Color.white;

    private ItemSticker[] m_Items;

    private FastDictionary<Category, int> m_CachedSelections = new FastDictionary<Category, int>();

    private ItemSticker[] m_FilteredItems;

    private GuiScrollingList m_List;

    private GuiButton m_CloseButton;

    private bool m_IsQuitting;

    /// <summary>
    /// Clips are assigned in the inspector; DragStart and DragCancel are only exposed through
    /// properties here.
    /// </summary>
    [Serializable]
    public class SoundInfo
    {
        public AudioClip DragStart;

        public AudioClip DragCancel;

        public AudioClip DragPlace;
    }
}

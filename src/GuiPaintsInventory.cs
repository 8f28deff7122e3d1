/*
 * Drives a scrolling list of paint swatches for a paint shop. It wraps the paint manager's paints
 * in ItemPaint entries and filters them by category into m_FilteredItems, which the scroller reads
 * through IGuiListDataProvider. List selection, taps and drag gestures become painting of model
 * parts: a drag moves an airbrush icon whose crosshair picks the closest part, highlights it, and
 * paints it on release. Every paint change records the material's previous paint in a nested undo
 * manager that groups whole-model painting into one step. Model paint and sticker events keep
 * "used" entries, shown under the "Recent" category, in step with the current model. OnInitialize
 * must run first, since it caches the scroller and creates the undo manager.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Provides inventory data and logic for GUI paint lists.
/// </summary>
public class GuiPaintsInventory : MonoBehaviour, IGuiListDataProvider
{
    #region Fields

	/// <summary>
	/// Cached from the same GameObject in OnInitialize; nearly every method reads it, so none of
	/// them should run before initialization.
	/// </summary>
	private GuiScrollingList m_Scroller = null;
    /// <summary>
    /// The entries actually shown, rebuilt by FilterCategory. Scroller indices and drag indices
    /// refer to this list, not to m_Items.
    /// </summary>
    private List<ItemPaint> m_FilteredItems = new List<ItemPaint>();
    /// <summary>
    /// Current filter. FilterCategory compares each paint's category to it by equality, so a null
    /// filter matches only paints whose category is null.
    /// </summary>
    private Category m_FilterCategory = null;
    private ItemPaint m_DefaultPaint = null;
    /// <summary>
    /// Last item chosen in each category, written by SetSelectedPaint and read by
    /// SelectLastSelectedPaint so returning to a category restores its swatch.
    /// </summary>
    private Dictionary<Category, ItemPaint> m_CategorySelection = new Dictionary<Category, ItemPaint>();
    /// <summary>
    /// Index in m_FilteredItems of the swatch being dragged, or invalidIndex when no drag is
    /// active; isDragging is derived from it.
    /// </summary>
    private int m_DraggedButtonIndex = invalidIndex;
    /// <summary>
    /// Last touch position from a dragging event; OnColorsDragged paints at this stored position
    /// when the drag ends.
    /// </summary>
    private Vector2 m_CurrentDragPosition = Vector2.zero;
    private const int invalidIndex = -1;
    /// <summary>
    /// Which kind of use this inventory tracks. It decides which model events OnModelPreChange
    /// subscribes to and which flag new used entries receive.
    /// </summary>
    public ItemPaint.UseMask UseMask = ItemPaint.UseMask.Paint;
    /// <summary>
    /// When true, pressing the swatch that is already selected clears the selection.
    /// </summary>
    public bool AllowUnselectItem = true;
    /// <summary>
    /// Raised whenever used entries are added, removed or have their flags changed.
    /// </summary>
    public System.Action UsedPaintCountChanged;

    /// <summary>
    /// Inspector-set clips for drag start, drag cancel and painting, read through the three
    /// properties below.
    /// </summary>
    [System.Serializable]
    public class SoundInfo
    {
        public AudioClip DragStart;
        public AudioClip DragCancel;
        public AudioClip DragPaint;
    }

    public SoundInfo SoundSetup = new SoundInfo();

    public AudioClip SoundDragStart => SoundSetup.DragStart; 
    public AudioClip SoundDragCancel => SoundSetup.DragCancel;
    public AudioClip SoundDragPaint => SoundSetup.DragPaint;

    public GuiTransform GuiTransform => m_Scroller.GuiTransform;
    public bool isDragging => m_DraggedButtonIndex != invalidIndex;
    public Category filterCategory => m_FilterCategory;

    public bool isAnyPaintUsed
    {
        get
        {
            // Tests the shared item list, so it also sees entries flagged by other instances,
            // since m_Items is static.
            return m_Items.Exists(item => item.useMask.HasFlag(this.UseMask));
        }
    }

    /// <summary>
    /// Optional airbrush widget that follows the finger during a drag. When it is null,
    /// UpdateAirBrush reports the crosshair at the zero vector.
    /// </summary>
    public GuiImage m_AirBrushIcon = null;
    private GuiImage m_AirBrushPaint = null;
    private GuiImage m_AirBrushCross = null;
    private GuiImage m_AirBrushBody = null;
    /// <summary>
    /// Child paths under m_AirBrushIcon, passed to GetChild in OnInitialize.
    /// </summary>
    private const string AIRBRUSH_PAINT = "/Image";
    private const string AIRBRUSH_CROSS = "/Crosshair";
    private const string AIRBRUSH_BODY = "/Body";

    #endregion

    #region Methods
    private void OnDestroy()
    {
    }

    /// <summary>
    /// Initializes the paints inventory. Called by PaintShop.OnInitialize()
    /// </summary>
    public void OnInitialize()
    {
        // fields caching
        if (m_Scroller == null)
        {
            m_Scroller = GetComponent<GuiScrollingList>();
        }

        // set up scroller contents
        m_Scroller.DataProvider = this;
        // These four handlers are removed again in OnDeinitialize; the two calls must stay paired
        // so handlers are not added twice.
        m_Scroller.ItemChanged += OnColorsChanged;
        m_Scroller.ItemPressed += OnColorsPressed;
        m_Scroller.ItemDragging += OnColorsDragging;
        m_Scroller.ItemDragged += OnColorsDragged;
        // The list starts with no swatch selected.
        m_Scroller.Selection = invalidIndex;

        if (m_AirBrushIcon != null)
        {
            m_AirBrushPaint = m_AirBrushIcon.GetChild<GuiImage>(AIRBRUSH_PAINT);
            m_AirBrushCross = m_AirBrushIcon.GetChild<GuiImage>(AIRBRUSH_CROSS);
            m_AirBrushBody = m_AirBrushIcon.GetChild<GuiImage>(AIRBRUSH_BODY);
            // Body and paint images start hidden; BeginDrag tints the paint image with the dragged
            // colour.
            m_AirBrushBody.IsVisible = false;
            m_AirBrushPaint.IsVisible = false;
        }

        // Returns without adding anything when no PaintShop instance exists yet.
        CreateItems();


        // Model swaps are only tracked when a Game instance exists at initialization.
        if (Game.Instance != null)
        {
            Game.Instance.ModelPreChange += OnModelPreChange;
        }

        // Undo replays a record through PaintOrUnpaintPart rather than PaintPart, so undoing adds
        // no new record. A null stored paint means the material was unpainted, so it is reset as
        // thinner would.
        paintUndoManager = new PaintUndoManager((u, sound) =>
        {
            PaintOrUnpaintPart(u.part, u.subPart, u.materialIndex, u.paint, u.paint == null, sound);
        });
    }

    /// <summary>
    /// Deinitializes the paints inventory. Called by PaintShop.OnDeinitialize()
    /// </summary>
    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;

        m_Scroller.ItemChanged -= OnColorsChanged;
        m_Scroller.ItemPressed -= OnColorsPressed;
        m_Scroller.ItemDragging -= OnColorsDragging;
        m_Scroller.ItemDragged -= OnColorsDragged;

        // DestroyItems ends by invalidating the scroller, so it runs here while m_Scroller is
        // still cached.
        DestroyItems();
        if (Game.Instance != null)
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
        }
    }

    /// <summary>
    /// Selects the first paint of the filtered list. Called by PaintShop.ApplyTemplate at the moment a new template is selected.
    /// </summary>
    public void SelectDefaultColor()
    {
        // Does nothing when the current filter left the list empty.
        if (m_FilteredItems.Count > 0)
        {
            SetSelectedPaint(m_FilteredItems[0]);
        }
    }

    /// <summary>
    /// Gets the category of default color. This is the category of the color marked as "Base" type.
    /// </summary>
    public Category GetDefaultColorCategory()
    {
        // Resolved lazily on first call; stays null when no entry matches.
        if (m_DefaultPaint == null)
        {
            LoadDefaultPaint();
        }
        if (m_DefaultPaint != null)
        {
            return m_DefaultPaint.paint.category;
        }
        return null;
    }

    private void LoadDefaultPaint()
    {
        // Matches on the ItemPaint's name, whereas FilterCategory matches the same string against
        // the paint's name.
        const string DEFAULT_COLOR = "BaseWhite";
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].name == DEFAULT_COLOR)
            {
                m_DefaultPaint = m_Items[i];
                break;
            }
        }
    }

    /// <summary>
    /// Moves event handlers from the old model to the new one. Paint and sticker events are only
    /// subscribed when UseMask contains the matching flag, while PartTapped is always subscribed.
    /// </summary>
    private void OnModelPreChange(Model oldModel, Model newModel)
    {
        if (oldModel != null)
        {
            oldModel.PaintPart -= OnPaintPart;
            oldModel.ApplySticker -= OnApplySticker;
            oldModel.DeleteSticker -= OnDeleteSticker;
            oldModel.PartTapped -= OnPartTapped;
        }

        if (newModel != null)
        {
            if (UseMask.HasFlag(ItemPaint.UseMask.Paint)) 
            {
                newModel.PaintPart += OnPaintPart;
            }
            if (UseMask.HasFlag(ItemPaint.UseMask.Sticker))
            {
                newModel.ApplySticker += OnApplySticker;
                newModel.DeleteSticker += OnDeleteSticker;
            }
            newModel.PartTapped += OnPartTapped;
        }

        // Only on a swap between two real models are the undo history and used entries dropped,
        // since they describe the old model; the list is then refiltered with the current
        // category. The first model load keeps them.
        if (oldModel != null && newModel != null)
        {
            paintUndoManager.Reset();
            DiscardUsedPaints();
            FilterCategory(this.m_FilterCategory);
        }
    }

    private void OnColorsChanged(GuiWidget widget, int prevValue, int currValue)
    {
        // Maps the scroller index to an entry; an out-of-range index, such as -1 when nothing is
        // selected, becomes a null selection.
        SetSelectedPaint(currValue >= 0 && currValue < m_FilteredItems.Count ? m_FilteredItems[currValue] : null);
    }

    private void OnColorsPressed(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        if(AllowUnselectItem)
        {
            GuiPaintsRenderer paintsRenderer = renderer as GuiPaintsRenderer;
            // Pressing an already selected swatch clears PaintShop's selected paint as well as the
            // scroller selection.
            if (paintsRenderer.IsSelected)
            {
                SetSelectedPaint((ItemPaint)null);
            }
        }
    }

    private void OnColorsDragging(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        // The current GUI input event is read as a touch to get its screen position.
        TouchEvent touch = (TouchEvent)(GuiEvent.Current.InputEvent);
        m_CurrentDragPosition = touch.Position;
        // The first dragging event starts the drag on the pressed swatch; later events only move
        // the airbrush and update the highlight.
        if (!isDragging)
        {
            BeginDrag(m_CurrentDragPosition, index);
        }
        else
        {
            UpdateDrag(m_CurrentDragPosition, false);
        }
    }

    private void OnColorsDragged(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        // One last update with paintPartNow set paints the part under the last recorded position,
        // then the drag state is cleared.
        UpdateDrag(m_CurrentDragPosition, true);
        EndDrag();
    }

    private void OnPartTapped(Part part, SubPart subPart, int materialIndex)
    {
        // Tapping paints only while the list is visible, a swatch is selected and the game is in
        // paint shop mode.
        if (!m_Scroller.IsVisible || m_Scroller.Selection == invalidIndex)
            return;

        if (Game.Instance == null || Game.Instance.mode != Game.E_Mode.PaintShop)
            return;

        PaintPart(part, subPart, materialIndex, PaintShop.Instance.selectedPaint.paint);
    }

    /// <summary>
    /// Static, so every instance shares it, and it persists between initializations until
    /// DestroyItems clears it. It holds catalog entries (no use flags) together with used entries
    /// (with flags) that back the "Recent" category.
    /// </summary>
    static List<ItemPaint> m_Items = new List<ItemPaint>();
    /// <summary>
    /// Calls can repeat from Show, OnPaintPart and OnApplySticker, so entries are added with
    /// AddUnique. showSeparator marks an entry whose category differs from the one at i - 1 in
    /// m_Items; for paints A1, A2, B1 only B1 gets a separator.
    /// </summary>
    private void CreateItems()
    {
        if (PaintShop.Instance == null)
            return;

        if (m_Items == null)
        {
            m_Items = new List<ItemPaint>();
        }

        for (int i = 0; i < PaintShop.Instance.paintManager.paints.Count; i++)
        {
            ItemPaint item = new ItemPaint(PaintShop.Instance.paintManager.paints[i]);
            m_Items.AddUnique(item);
            item.showSeparator = i > 0 && m_Items[i - 1].paint.category != item.paint.category;
        }
    }

    private void DestroyItems()
    {
        if (m_Items != null && m_Items.Count > 0)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].Destroy();
            }
            m_Items.Clear();
        }

        m_FilteredItems.Clear();

        // The default paint is destroyed but the reference is kept.
        if (m_DefaultPaint != null)
        {
            m_DefaultPaint.Destroy();
        }

        // Cancels any drag in progress.
        m_DraggedButtonIndex = invalidIndex;

        m_Scroller.Invalidate();
    }

    /// <summary>
    /// Shows or hide the paint list
    /// </summary>
    /// <param name="show">If set to <c>true</c> shows.</param>
    public void Show(bool show)
    {
        // Repeated calls with the same state return early, so they do not reset the selection.
        if (m_Scroller.IsVisible == show)
            return;

        m_Scroller.IsVisible = show;

        // Items are recreated when the shared count differs from the paint manager's, for example
        // after DestroyItems emptied the list.
        if (show && PaintShop.Instance.paintManager.paints.Count != m_Items.Count)
        {
            CreateItems();
        }

        if (show)
        {
            // Showing restores the category's remembered swatch. Hiding clears only the scroller
            // selection; PaintShop keeps its selected paint.
            SelectLastSelectedPaint(this.m_FilterCategory);
        }
        else
        {
            m_Scroller.Selection = invalidIndex;
        }
    }

    /// <summary>
    /// Sets the selected paint.
    /// </summary>
    public void SetSelectedPaint(Paint paint)
    {
        // Found by Paint reference within the filtered list only, so a paint outside the current
        // filter is silently ignored.
        ItemPaint itemPaint = m_FilteredItems.Find(obj => obj.paint == paint);
        if (itemPaint == null)
        {
            return;
        }

        m_Scroller.Selection = m_FilteredItems.IndexOf(itemPaint);
        if (PaintShop.Instance.selectedPaint != itemPaint)
        {
            PaintShop.Instance.selectedPaint = itemPaint;
            if (Game.Instance.PaintChanged != null)
            {
                Game.Instance.PaintChanged(paint);
            }
        }

        // Unlike the ItemPaint overload, this always records the item for the current filter
        // category, even when the selection did not change.
        m_CategorySelection[this.m_FilterCategory] = itemPaint;
    }

    /// <summary>
    /// Sets the selected paint.
    /// </summary>
    public void SetSelectedPaint(ItemPaint item, bool saveSelection = true)
    {
        // IndexOf returns -1 for null or an unlisted item, which leaves the scroller with nothing
        // selected.
        m_Scroller.Selection = m_FilteredItems.IndexOf(item);
        if (PaintShop.Instance.selectedPaint == item)
        {
            // Returning here means PaintChanged fires only on a real change, and the per-category
            // memory is not rewritten.
            return;
        }

        PaintShop.Instance.selectedPaint = item;
        if (Game.Instance.PaintChanged != null)
        {
            Game.Instance.PaintChanged(item != null ? item.paint : null);
        }

        // Restores pass saveSelection false so that restoring a swatch does not overwrite the
        // remembered choice.
        if (item != null && saveSelection && this.m_FilterCategory != null)
        {
            m_CategorySelection[this.m_FilterCategory] = item;
        }
    }

    private void BeginDrag(Vector3 screenPos, int index)
    {
        m_DraggedButtonIndex = index;

        // Selects the dragged swatch before the begin event, so PaintDragBegins reports the paint
        // being dragged.
        SetSelectedPaint(index >= 0 && index < m_FilteredItems.Count ? m_FilteredItems[index] : null);

        if (m_AirBrushPaint != null)
        {
            m_AirBrushPaint.Color = m_FilteredItems[index].color;
        }

        if (Game.Instance.PaintDragBegins != null)
        {
            Game.Instance.PaintDragBegins(PaintShop.Instance.selectedPaint.paint);
        }

        Player.Instance.PlaySound(SoundDragStart);
    }

    private void UpdateDrag(Vector2 screenPos, bool paintPartNow)
    {
        // Does nothing when no drag is active, for example after EndDrag.
        if (!isDragging)
            return;

        Vector3 crossPos;
        // The icon stays visible while moving; on release it is hidden, but the crosshair position
        // is still computed first.
        UpdateAirBrush(!paintPartNow, screenPos, out crossPos);

        int materialIndex;
        SubPart subPart;
        // The part is chosen by the crosshair's screen position, not the finger's, because the
        // crosshair sits offset inside the icon.
        Part part = Game.Instance.ModelPartSelector.GetClosestPart(crossPos, out subPart, out materialIndex);

        if (!paintPartNow)
        {
            // Just shine the part
            if (part != null)
            {
                Material m = TelrotroUtils.GetMaterial(part, subPart, materialIndex);
                // Thinner previews the material's original look from its paint record, so an
                // unpainted material shows no highlight while dragging thinner.
                if (PaintShop.Instance.selectedPaint.paint.name == "Thinner")
                {
                    Part.PaintRecord paintRecord = part.GetPaintRecord(subPart, materialIndex);
                    if (paintRecord != null)
                    {
                        Game.Instance.ModelPartSelector.ShineOnMaterial(m, paintRecord.originalMaterial);
                    }
                }
                else
                {
                    Game.Instance.ModelPartSelector.ShineOnMaterial(m, PaintShop.Instance.selectedPaint.paint.material);
                }
            }
        }
        else
        {
            // Paint the part
            if (part != null)
            {
                // Effects are stopped first so the preview highlight does not stay on the freshly
                // painted part.
                Game.Instance.ModelPartSelector.StopAllEffects();
                PaintPart(part, subPart, materialIndex, PaintShop.Instance.selectedPaint.paint);
            }
        }
    }

    private void EndDrag()
    {
        // Drag state is cleared before the end event, so handlers already see isDragging as false.
        m_DraggedButtonIndex = invalidIndex;
        if (Game.Instance != null && Game.Instance.PaintDragEnds != null && PaintShop.Instance != null)
        {
            ItemPaint itemPaint = PaintShop.Instance.selectedPaint;
            Game.Instance.PaintDragEnds(itemPaint.paint);
        }
    }

    public bool ScrollToCategory(Category category)
    {
        if (PaintShop.Instance == null)
            return false;

        int index = -1;
        // For a normal category the index is the first position of that category in the paint
        // manager's list, which is applied directly as the scroller selection.
        if (category.Id != "Recent")
        {
            index = PaintShop.Instance.paintManager.paints.FindIndex(p=>p.category == category);
        }
        else if (m_FilteredItems[0].useMask.HasFlag(UseMask))
        {
            index = 0;
        }

        if ( index < 0 )
        {
            return false;
        }
 
        m_Scroller.Selection = index;
        m_Scroller.Invalidate();
        return true;
    }

    public bool FilterCategory(Category category)
    {
        if (PaintShop.Instance == null)
            return false;

        // The list is normally reused and cleared, so scroller indices from before this call no
        // longer apply.
        if (m_FilteredItems == null)
        {
            m_FilteredItems = new List<ItemPaint>(m_Items.Count);
        }
        else
        {
            m_FilteredItems.Clear();
        }

        ItemPaint defaultItemPaint = m_Items.Find(ip => ip.paint.name.Equals("BaseWhite"));
        // Sticker inventories always show the BaseWhite entry first; the loop below skips it so it
        // appears only once.
        if (UseMask.HasFlag(ItemPaint.UseMask.Sticker))
        {
            m_FilteredItems.Add(defaultItemPaint);
        }

        Debug.Log("" + m_Items.Count);

        for (int i = 0; i < m_Items.Count; i++)
        {
            // Under "Recent" every entry with any use flag is taken; otherwise only catalog
            // entries (no flags) whose category equals the argument. A used BaseWhite entry under
            // "Recent" is taken unless this is a sticker inventory.
            if ( (category != null && category.Id == "Recent" && m_Items[i].useMask.HasAny()) ||
                (category == m_Items[i].paint.category && !m_Items[i].useMask.HasAny()))
            {
                if (!UseMask.HasFlag(ItemPaint.UseMask.Sticker) || !m_Items[i].Equals(defaultItemPaint))
                {
                    m_FilteredItems.Add(m_Items[i]);
                }
            }
        }

        // Switching between two real categories restores that category's remembered swatch;
        // switching from or to null clears the selection. The new filter is stored only after the
        // selection is updated.
        if (m_FilterCategory != category)
        {
            if (m_FilterCategory != null && category != null)
            {
                SelectLastSelectedPaint(category);
            }
            else
            {
                m_Scroller.Selection = invalidIndex;
            }
            m_FilterCategory = category;
        }
        else
        {
            // Refiltering "Recent" can shrink it or shift entries, since used paints are inserted
            // at index 1. A selection past the end is clamped, e.g. selection 4 with 3 items
            // becomes 2; otherwise it follows the selected paint's new index.
            if (category != null && category.Id == "Recent" && m_Scroller.Selection != invalidIndex)
            {
                if (m_Scroller.Selection >= m_FilteredItems.Count)
                {
                    m_Scroller.Selection = m_FilteredItems.Count - 1;
                }
                else if (PaintShop.Instance.selectedPaint != null)
                {
                    m_Scroller.Selection = m_FilteredItems.IndexOf(PaintShop.Instance.selectedPaint);
                }
            }
        }
        m_Scroller.Invalidate();
        // Tells the caller whether anything is shown.
        return (m_FilteredItems.Count > 0);
    }

    /// <summary>
    /// Converts the touch to canvas space, centres the icon there, then converts the crosshair
    /// child's centre back to screen space for part picking. When hiding, the icon is moved to
    /// (-100, -100) after the crosshair position has been read.
    /// </summary>
    private void UpdateAirBrush(bool show, Vector2 screenPos, out Vector3 crossPos)
    {
        if (m_AirBrushIcon != null)
        {
            if (!m_AirBrushIcon.IsVisible)
            {
                m_AirBrushIcon.IsVisible = true;
            }

            Vector2 newPos = m_AirBrushIcon.GuiTransform.Canvas.ScreenToCanvasPoint(screenPos);
            m_AirBrushIcon.GuiTransform.MoveCenterTo(newPos.x, newPos.y);

            Vector2 localCrossPos = m_AirBrushCross.GuiTransform.Position.center;
            crossPos = m_AirBrushCross.GuiTransform.Canvas.CanvasToScreenPoint(localCrossPos);

            if (!show)
            {
                m_AirBrushIcon.GuiTransform.MoveCenterTo(-100, -100);
            }
        }
        else
        {
            crossPos = Vector3.zero;
        }
    }

    /// <summary>
    /// Created in OnInitialize; methods that paint assume it exists.
    /// </summary>
    public PaintUndoManager paintUndoManager { get; private set; }

    /// <summary>
    /// Undo history of paint changes. Each step is a list of records holding the paint a material
    /// had before a change, with null meaning unpainted. Single paints push a one-record step;
    /// records made between NotifyPaintAllBegin and NotifyPaintAllEnd form one step. At most
    /// MAX_UNDO_STEPS steps are kept.
    /// </summary>
    public sealed class PaintUndoManager
    {
        public sealed class PaintUndoRecord
        {
            public Part part;
            public SubPart subPart;
            public int materialIndex;
            public Paint paint;

            public PaintUndoRecord(Part part, SubPart subPart, int materialIndex, Paint paint)
            {
                this.part = part;
                this.subPart = subPart;
                this.materialIndex = materialIndex;
                this.paint = paint;
            }
        }

        /// <summary>
        /// AddRecord and NotifyPaintAllEnd raise it only when the stack count differs after the
        /// push; UndoPaint always raises it.
        /// </summary>
        public System.Action UndoPaintCountChanged;

        private const int MAX_UNDO_STEPS = 3;

        private System.Action<PaintUndoRecord, bool> m_PaintAction;
        private FastList<PaintUndoRecord> m_PaintAllList;
        private LimitedSizeStack<FastList<PaintUndoRecord>> m_PaintUndo = new LimitedSizeStack<FastList<PaintUndoRecord>>(MAX_UNDO_STEPS);

        public PaintUndoManager(System.Action<PaintUndoRecord, bool> paintAction)
        {
            m_PaintAction = paintAction;
        }

        public bool isUndoAvailable { get { return m_PaintUndo.Count > 0; } }

        public void AddRecord(Part part, SubPart subPart, int materialIndex, Paint paint)
        {
            var record = new PaintUndoRecord(part, subPart, materialIndex, paint);
            // Outside a paint-all batch, each record becomes its own undo step.
            if (m_PaintAllList == null)
            {
                var undoStackCount = m_PaintUndo.Count;
                m_PaintUndo.Push(new FastList<PaintUndoRecord> { record });
                if (m_PaintUndo.Count != undoStackCount)
                {
                    OnUndoPaintCountChanged();
                }
            }
            else
            {
                m_PaintAllList.Add(record);
            }
        }

        public void NotifyPaintAllBegin()
        {
            m_PaintAllList = new FastList<PaintUndoRecord>();
        }

        public void NotifyPaintAllEnd()
        {
            // An empty batch, such as painting a model that already has that paint everywhere,
            // adds no step.
            if (m_PaintAllList != null && m_PaintAllList.Count > 0)
            {
                var undoStackCount = m_PaintUndo.Count;
                m_PaintUndo.Push(m_PaintAllList);
                if (m_PaintUndo.Count != undoStackCount)
                {
                    OnUndoPaintCountChanged();
                }
            }
            m_PaintAllList = null;
        }

        /// <summary>
        /// Pops the newest step and replays every record. Only the first record asks for a sound,
        /// so undoing a whole-model paint plays one sound.
        /// </summary>
        public void UndoPaint()
        {
            if (m_PaintUndo.Count == 0)
                return;

            var records = m_PaintUndo.Pop();
            for (int i = 0; i < records.Count; ++i)
            {
                if (m_PaintAction != null)
                {
                    m_PaintAction(records[i], i == 0);
                }
            }
            OnUndoPaintCountChanged();
        }

        /// <summary>
        /// Drops all steps; listeners are told only when there was something to drop.
        /// </summary>
        public void Reset()
        {
            var undoStackCount = m_PaintUndo.Count;
            m_PaintUndo.Clear();
            if (undoStackCount > 0)
            {
                OnUndoPaintCountChanged();
            }
        }

        private void OnUndoPaintCountChanged()
        {
            if (UndoPaintCountChanged != null)
            {
                UndoPaintCountChanged();
            }
        }
    }

    /// <summary>
    /// Skips materials already in the requested state, records the previous paint for undo, then
    /// applies the change. Whole-model painting passes playSound false.
    /// </summary>
    private void PaintPart(Part part, SubPart subPart, int materialIndex, Paint paint, bool playSound = true)
    {
        bool isThinnerPaint = paint.name == "Thinner";
        Part.PaintRecord paintRecord = part.GetPaintRecord(subPart, materialIndex);
        if (PaintRecordEquals(paintRecord, subPart, materialIndex, paint, isThinnerPaint))
            return;

        paintUndoManager.AddRecord(part, subPart, materialIndex, paintRecord != null ? paintRecord.paint : null);
        PaintOrUnpaintPart(part, subPart, materialIndex, paint, isThinnerPaint, playSound);
    }

    /// <summary>
    /// Thinner resets the material and then prunes used entries that no longer apply; any other
    /// paint is applied as is.
    /// </summary>
    private void PaintOrUnpaintPart(Part part, SubPart subPart, int materialIndex, Paint paint, bool isThinnerPaint, bool playSound = true)
    {
        if (isThinnerPaint)
        {
            MultiPaint(part, subPart, materialIndex, null);
            if (RemoveUnusedPaint())
            {
                FilterCategory(m_FilterCategory);
                if (UsedPaintCountChanged != null)
                {
                    UsedPaintCountChanged();
                }
            }
        }
        else
        {
            MultiPaint(part, subPart, materialIndex, paint);
        }

        if (playSound)
        {
            Player.Instance.PlaySound(SoundDragPaint);
        }
    }

    /// <summary>
    /// If the model reports a multi-material group for the material, every member is painted or
    /// reset, walking from last to first. Members without a Part get shader parameters copied from
    /// the paint's material, or from the owner's original when resetting. Otherwise only the single
    /// material changes.
    /// </summary>
    private void MultiPaint(Part part, SubPart subPart, int materialIndex, Paint paint)
    {
        Material assMat = null;

        if (subPart != null)
        {
            assMat = subPart.materials[materialIndex];
        }
        else
        {
            assMat = part.materials[materialIndex];
        }

        List<Model.MultiMaterialPaintRecord> materialsToPaint = new List<Model.MultiMaterialPaintRecord>();
        if (model.FindMultiMaterialGroupToPaint(assMat, ref materialsToPaint))
        {
            for (int i = materialsToPaint.Count; i-- > 0; )
            {
                if (materialsToPaint[i].m_Part != null)
                {
                    if (null == paint)
                    {
                        materialsToPaint[i].m_Part.ResetPaint(materialsToPaint[i].m_SubPart, materialsToPaint[i].m_MaterialIndex);
                    }
                    else
                    {
                        materialsToPaint[i].m_Part.PaintMaterial(materialsToPaint[i].m_SubPart, materialsToPaint[i].m_MaterialIndex, paint);
                    }
                }
                else
                {
                    if (null == paint)
                    {
                        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(materialsToPaint[i].m_Owner.m_Original, materialsToPaint[i].m_Instance);
                    }
                    else
                    {
                        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, materialsToPaint[i].m_Instance);
                    }
                }
            }
        }
        else
        {
            if (null == paint)
            {
                part.ResetPaint(subPart, materialIndex); 
            }
            else
            {
                part.PaintMaterial(subPart, materialIndex, paint);
            }
        }
    }

    /// <summary>
    /// With a record, true means the same subpart, index and paint are already applied. Without one
    /// the material is unpainted, so only thinner counts as no change; thinner on a never-painted
    /// material returns true and PaintPart skips it.
    /// </summary>
    private bool PaintRecordEquals(Part.PaintRecord paintRecord, SubPart subPart, int materialIndex, Paint paint, bool isThinnerPaint)
    {
        return (paintRecord != null)
            ? paintRecord.subPart == subPart && paintRecord.index == materialIndex && paintRecord.paint == paint
            : isThinnerPaint;
    }

    private void OnPaintPart(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint)
    {
        string paint_name = paint.name;
        // Matched by paint name; if the entry is missing, items are recreated once and searched
        // again before giving up.
        ItemPaint paintItem = m_Items.Find(ip => ip.paint.name == paint_name);
        if (paintItem == null)
        { 
            CreateItems(); 
            paintItem = m_Items.Find(ip => { return ip.paint.name == paint_name; });
            if (paintItem == null)
                return;
        }

        AddUsedPaint(paintItem);
    }

    private void OnApplySticker(Model.StickerRecord record)
    {
        // Stickers are matched by Paint reference, unlike paint events which match by name.
        ItemPaint paintItem = m_Items.Find(ip => ip.paint == record.Paint);
        if (paintItem == null)
        {
            CreateItems();
            paintItem = m_Items.Find(ip => { return ip.paint == record.Paint; });
            if (paintItem == null)
                return;
        }

        // Thinner is never recorded as a used paint.
        if (paintItem.paint.name != "Thinner")
        {
            AddUsedPaint(paintItem);
        }
    }

    private void OnDeleteSticker(Model.StickerRecord record)
    {
        // Deleting a sticker can leave a used entry with no remaining sticker, so the list is
        // refiltered when pruning changed something.
        if (RemoveUnusedPaint())
        {
            FilterCategory(m_FilterCategory);
        }
    }

    /// <summary>
    /// Adds or flags the used entry, then prunes; the list is refiltered only when either step
    /// changed something.
    /// </summary>
    private bool AddUsedPaint(ItemPaint itemPaint)
    {
        bool needUpdateSelf = false;
        needUpdateSelf |= AddUsedPaint(itemPaint.paint);
        needUpdateSelf |= RemoveUnusedPaint();
        if (needUpdateSelf)
        {
            FilterCategory(m_FilterCategory);
        }
        return needUpdateSelf;
    }

    /// <summary>
    /// Used entries are separate ItemPaint objects, told apart from catalog entries by a non-empty
    /// use mask. A new one is inserted at index 1, not at the front, and gets this inventory's
    /// flag.
    /// </summary>
    private bool AddUsedPaint(Paint paint)
    {
        ItemPaint paintItem = m_Items.Find(ip => ip.useMask.HasAny() && ip.paint.name == paint.name);
        if (paintItem == null) // Insert new recently used paint item
        {
            var useItem = new ItemPaint(paint);
            useItem.useMask |= this.UseMask;
            int itemCount = m_Items.Count;
            m_Items.Insert(1, useItem);
            if (itemCount < m_Items.Count && UsedPaintCountChanged != null)
            {
                UsedPaintCountChanged();
            }
            return true;
        }

        // An existing used entry from the other kind of use just gains this inventory's flag.
        if (!paintItem.useMask.HasFlag(this.UseMask))
        {
            paintItem.useMask |= this.UseMask;
            if (UsedPaintCountChanged != null)
            {
                UsedPaintCountChanged();
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Walks the shared list backwards and recomputes each used entry's flags: Paint if any part's
    /// paint memory holds a paint of that name, Sticker if any sticker uses that Paint reference.
    /// It returns after the first entry that changed, either removed when no use remains or given
    /// narrowed flags, so one call corrects at most one entry.
    /// </summary>
    private bool RemoveUnusedPaint()
    {
        for (int i = m_Items.Count - 1; i >= 0; i--)
        {
            ItemPaint item = m_Items[i];
            if(!item.useMask.HasAny())
            {
                continue;
            }

            ItemPaint.UseMask useMask = ItemPaint.UseMask.None;
            if (item.useMask.HasFlag(ItemPaint.UseMask.Paint))
            {
                for (int j = 0; j < model.AllParts.Count; j++)
                {
                    List<Part.PaintRecord> paintMemory = model.AllParts[j].paintMemory;
                    for (int k = 0; k < paintMemory.Count; k++)
                    {
                        Paint paint = paintMemory[k].paint;
                        if (paint.name == item.paint.name)
                        {
                            useMask |= ItemPaint.UseMask.Paint;
                            break;
                        }
                    }
                    if (useMask.HasFlag(ItemPaint.UseMask.Paint))
                        break;
                }
            }

            if (item.useMask.HasFlag(ItemPaint.UseMask.Sticker))
            {
                for (int j = 0; j < model.Stickers.Count; j++)
                {
                    if (model.Stickers[j].Paint == item.paint)
                    {
                        useMask |= ItemPaint.UseMask.Sticker;
                        break;
                    }
                }
            }

            if (!useMask.HasAny())
            {
                m_Items.RemoveAt(i);
                return true;
            }
            else if(item.useMask != useMask)
            {
                item.useMask = useMask;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// By default every used entry is removed. With false, only paint use is dropped: entries also
    /// used by stickers keep the sticker flag, paint-only entries are removed. The event is raised
    /// in either case once the list was not empty.
    /// </summary>
    private void DiscardUsedPaints(bool discardStickerPaints = true)
    {
        if (m_Items == null || m_Items.Count == 0)
        {
            return;
        }
        if (discardStickerPaints)
        {
            m_Items.RemoveAll(item => item.useMask.HasAny());
        }
        else
        {
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                ItemPaint item = m_Items[i];
                if (item.useMask.HasFlag(ItemPaint.UseMask.Paint))
                {
                    if (item.useMask.HasFlag(ItemPaint.UseMask.Sticker))
                    {
                        item.useMask = item.useMask.RemoveFlag(ItemPaint.UseMask.Paint);
                    }
                    else
                    {
                        m_Items.RemoveAt(i);
                    }
                }
            }
        }
        if (m_Items.Count > 0)
        {
            // The first remaining entry never shows a separator.
            m_Items[0].showSeparator = false;
        }
        if (UsedPaintCountChanged != null)
        {
            UsedPaintCountChanged();
        }
    }

    /// <summary>
    /// Deletes all paint from the model.
    /// </summary>
    public void UnpaintModel()
    {
        // Whole-model painting with the manager's "Thinner" paint resets every paintable material.
        PaintWholeModel( PaintShop.Instance.paintManager.paints.Find(p=>p.name=="Thinner") );
        Player.Instance.PlaySound(SoundDragPaint);
    }

    /// <summary>
    /// Paints the whole model.
    /// </summary>
    public void PaintWholeModelCurrentColor()
    {
        Paint paint = PaintShop.Instance.selectedPaint.paint;
        PaintWholeModel(paint);
        Player.Instance.PlaySound(SoundDragPaint);
    }

    /// <summary>
    /// Paints every paintable material of each subpart and of each part in the work group, without
    /// per-material sounds. Wrapping it in begin and end makes the whole operation one undo step.
    /// </summary>
    private void PaintWholeModel(Paint paint)
    {
        paintUndoManager.NotifyPaintAllBegin();

        List<int> paintableIndexes = new List<int>();
        List<Part> parts = model.WorkGroup.parts;
        for (int i = 0; i < parts.Count; i++)
        {
            for (int j = 0; j < parts[i].SubParts.Count; j++)
            {
                // The index list is reused for every subpart and part, so it is cleared before
                // each fill.
                paintableIndexes.Clear();
                parts[i].SubParts[j].GetPaintableMaterials(paintableIndexes);
                for (int k = 0; k < paintableIndexes.Count; k++)
                {
                    PaintPart(parts[i], parts[i].SubParts[j], paintableIndexes[k], paint, false);
                }
            }

            paintableIndexes.Clear();
            parts[i].GetPaintableMaterials(paintableIndexes);
            for (int k = 0; k < paintableIndexes.Count; k++)
            {
                PaintPart(parts[i], null, paintableIndexes[k], paint, false);
            }
        }

        paintUndoManager.NotifyPaintAllEnd();
    }

    /// <summary>
    /// Restores the category's remembered item if it is still in the filtered list, otherwise the
    /// first entry, without updating the memory. An empty list or null category clears the
    /// selection.
    /// </summary>
    private void SelectLastSelectedPaint(Category category)
    {
        if (m_FilteredItems.Count > 0 && category != null)
        {
            ItemPaint itemPaint = null;
            m_CategorySelection.TryGetValue(category, out itemPaint);
            if (itemPaint != null && m_FilteredItems.Contains(itemPaint))
            {
                SetSelectedPaint(itemPaint, false);
            }
            else
            {
                SetSelectedPaint(m_FilteredItems[0], false);
            }
        }
        else
        {
            m_Scroller.Selection = invalidIndex;
        }
    }
    #endregion

    #region IGuiListDataProvider implementation

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiPaintsRenderer paintsRenderer = renderer as GuiPaintsRenderer;
        // Renderers of another type are left untouched.
        if (paintsRenderer == null)
        {
            return;
        }

        ItemPaint ip = m_FilteredItems[index];
        // The renderer also receives the active filter category along with its entry.
        paintsRenderer.Category = m_FilterCategory;
        paintsRenderer.Data = ip;
    }

    int IGuiListDataProvider.ItemsCount
    {
        // The scroller sizes itself from the filtered list, not from the shared list.
        get { return m_FilteredItems.Count; }
    }

    #endregion

    #region Properties

    private Model model
    {
        get
        {
            // Null when no Game instance exists; callers that walk model parts use it without a
            // null check.
            return (Game.Instance) ? Game.Instance.Model : null;
        }
    }

    private float btnWidth
    {
        get { return m_Scroller.GuiTransform.Position.width; }
    }
    private float btnHeight
    {
        // Buttons are square: height equals the scroller's width.
        get { return btnWidth; }
    }
    #endregion
}

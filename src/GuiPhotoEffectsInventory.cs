/*
 * Feeds the photo-effect list to the GuiScroller on the same object and turns the scroller's
 * selection into an effect choice in PhotoEditor. OnInitialize must run before the other calls. It
 * registers this object as the scroller's data provider, hooks ItemChanged and takes the effect
 * list from PhotoEditor's photoEffectManager, which UpdateRenderer then hands out by index.
 * OnDeinitialize removes the provider and the event hook.
 */
using System.Collections.Generic;
using UnityEngine;

/** GuiPhotoEffectsInventory is used to create scroller item for PhotoEffects (in ExportFB or ExportScreenshot */
public class GuiPhotoEffectsInventory : MonoBehaviour, IGuiListDataProvider
{
    private GuiScroller m_Scroller;
    private GuiPhotoEffectsRenderer m_CurrentItem;
    private List<ItemPhotoEffect> m_Items;    // List of effect items (photoEffect and its material, if any created)
    
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiPhotoEffectsRenderer item = renderer as GuiPhotoEffectsRenderer;
        if (null != item) {
            // The index comes straight from the scroller and is not checked here, so it must lie
            // in 0..ItemsCount-1.
            ItemPhotoEffect itemData = m_Items[index];
            item.Data = itemData;
        }
    }

    int IGuiListDataProvider.ItemsCount
    {
        get { return m_Items.Count; }
    }

    // accessors
    public GuiPhotoEffectsRenderer currentItem
    {
        get { return m_CurrentItem; }
    }

    public GuiScroller scroller
    {
        get { return m_Scroller; }
    }

    public List<ItemPhotoEffect> items
    {
        get { return m_Items; }
    }

    // incapsulated methods
    private void Start()
    {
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
        m_Scroller.ItemChanged += OnPhotoEffectChanged;
        m_Scroller.Selection = -1;

        // This stores a reference to the manager's list itself, not a copy, so any change the
        // manager makes to it shows up in ItemsCount and UpdateRenderer.
        m_Items = PhotoEditor.Instance.photoEffectManager.photoEffects;
    }

    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnPhotoEffectChanged;
    }

    private void OnPhotoEffectChanged(GuiWidget widget, int prevValue, int currValue)
    {
        // switch to new photoEffect
        if (0 <= currValue && m_Items.Count > currValue) {
            // Only reached for an in-range index; the -1 that OnInitialize and Show assign to
            // Selection, or any value past the end, selects nothing.
            PhotoEditor.Instance.SelectPhotoEffect(currValue);
        }
    }

    public void Show(bool show)
    {
        if (m_Scroller.IsVisible != show) {
            m_Scroller.IsVisible = show;
            // Selection is cleared on every visibility change, so a list shown again starts with
            // no effect highlighted.
            m_Scroller.Selection = -1;
        }
    }

    public void SelectScrollerItemByEffectId(int effectId)
    {
        // A linear search in which the first effect with a matching id wins; if no id matches, the
        // scroller's selection is left as it was.
        for (int i = 0, last = m_Items.Count; i < last; ++i) {
            if (m_Items[i].photoEffect.id == effectId) {
                m_Scroller.SetSelection(i, false);
                break;
            }
        }
    }
}

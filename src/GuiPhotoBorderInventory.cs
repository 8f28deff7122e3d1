/*
 * Acts as the data provider for the photo editor's border scroller. The item list comes from
 * PhotoEditor.photoEffectManager, a selection is forwarded to PhotoEditor.SelectPhotoBorder, and
 * an entry can be selected by border id. OnInitialize must run before Show, ItemsCount or
 * SelectScrollerItemByBorderId, because it fetches the scroller and the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiPhotoBorderInventory : MonoBehaviour, IGuiListDataProvider
{
    GuiScroller m_Scroller;
    GuiPhotoBorderRenderer m_CurrentItem;

    List<ItemPhotoBorder>        m_Items;

    #region Properties

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiPhotoBorderRenderer item = renderer as GuiPhotoBorderRenderer;
        if (null != item)
        {
            ItemPhotoBorder data = m_Items[index];
            item.Data = data;
        }
    }

    int IGuiListDataProvider.ItemsCount { get { return m_Items.Count; } }

    public GuiPhotoBorderRenderer currentItem { get { return m_CurrentItem; } }
    public GuiScroller scroller { get { return m_Scroller; } }

    #endregion

    #region MonoBehaviour

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    #endregion

    #region Initialization and creation

    public void OnInitialize()
    {
        if (null == m_Scroller)
        {
            m_Scroller = GetComponent<GuiScroller>();
        }

        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnPhotoBorderChanged;
        m_Scroller.Selection = -1; 

        m_Items = PhotoEditor.Instance.photoEffectManager.photoBorders;
    }

    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnPhotoBorderChanged;
    }

    void OnPhotoBorderChanged(GuiWidget widget, int prevValue, int currValue)
    {

        // Ignores -1 and out-of-range values. Unlike the backgrounds inventory, it forwards
        // re-selection of the same index too.
        if (0 <= currValue && m_Items.Count > currValue) // no deselect state possible
        {
            PhotoEditor.Instance.SelectPhotoBorder(currValue);
        }
    }
    #endregion


    #region Interface

    public void Show(bool show)
    {
        if (m_Scroller.IsVisible != show)
        {
            m_Scroller.IsVisible = show;
            m_Scroller.Selection = -1;
        }
    }

    public void SelectScrollerItemByBorderId(int borderId)
    {
        // Selects the first entry with a matching id; if no id matches, the selection is left
        // unchanged.
        for (int i = 0, iLn = m_Items.Count; i < iLn; ++i)
        {
            if (m_Items[i].photoBorder.id == borderId)
            {
                m_Scroller.SetSelection(i, false);
                break;
            }
        }
    }

    #endregion
}

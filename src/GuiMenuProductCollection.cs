/*
 * Collection variant of the product menu. It lists only purchased products, loads and saves its
 * page size under the collection key in GameSave, and shows and clears "new" badges with the shop
 * flag set to false.
 */
using UnityEngine;

public sealed class GuiMenuProductCollection : GuiMenuProductBase
{
    public GuiMenuProductCollection() { }

    protected override void OnInitialize()
    {
        // Both values must be set before base.OnInitialize, which reads them.
        m_OnlyPurchased = true;
        m_ItemsPerPage = GameSave.ItemsPerPageCollection;

        base.OnInitialize();
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        Hub.Instance.OpenCollection();
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        UpdateCategoryBadges(false);
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override void OnClosed()
    {
        ClearNewsBadges(false);
        base.OnClosed();
    }

    protected override void OnCountChanged(int count)
    {
        base.OnCountChanged(count);
        GameSave.ItemsPerPageCollection = m_ItemsPerPage;
    }

    protected override void UpdateCategoryBadges()
    {
        UpdateCategoryBadges(false);
    }
}

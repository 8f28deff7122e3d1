/*
 * Adds "Owned" and "Free" badges on the box art to the product model renderer; both start hidden.
 * After the base class displays a model image, the first art entry of the data is looked up in
 * ProductIndexLoader and at most one badge is shown. While the loading image is displayed, both
 * badges stay hidden.
 */
using UnityEngine;

public sealed class GuiProductBundleRenderer : GuiProductModelRenderer
{
    private const string NAME_BOXART_GROUP_OWNED = "/Box/Owned";
    private const string NAME_BOXART_GROUP_FREE = "/Box/Free";

    private GuiGroup m_OwnedGroup;
    private GuiGroup m_FreeGroup;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_OwnedGroup = this.GetChild<GuiGroup>(NAME_BOXART_GROUP_OWNED, false);
        m_OwnedGroup.IsVisible = false;

        m_FreeGroup = this.GetChild<GuiGroup>(NAME_BOXART_GROUP_FREE, false);
        m_FreeGroup.IsVisible = false;
    }

    protected override void OnDeinitialize()
    {
        m_OwnedGroup = null;
        m_FreeGroup = null;
        base.OnDeinitialize();
    }

    protected override void DisplayModel(GuiImage img)
    {
        base.DisplayModel(img);
        // Both badges are cleared before deciding, so a reused renderer does not keep the previous
        // product's badge.
        m_OwnedGroup.IsVisible = false;
        m_FreeGroup.IsVisible = false;

        // Badges appear only when the base class left the model image visible.
        if (img.IsVisible) {
            ProductIndexLoader theLoader = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance;
            // Only the first entry of m_Arts is checked, so m_Arts needs at least one element
            // here.
            ProductInfo theArtInfo = theLoader.GetRawItem(data.m_Arts[0].index, data.m_Arts[0].type);
            if (theArtInfo != null) {
                // Purchased takes precedence, so a product that is both purchased and free shows
                // only Owned.
                if (theLoader.IsPurchased(theArtInfo)) {
                    m_OwnedGroup.IsVisible = true;
                } else if (theLoader.IsFree(theArtInfo)) {
                    m_FreeGroup.IsVisible = true;
                }
            }
        }
    }

    protected override void DisplayLoadImage()
    {
        m_OwnedGroup.IsVisible = false;
        m_FreeGroup.IsVisible = false;
        base.DisplayLoadImage();
    }
}

/*
 * Sets the status of each collection item after the base class has updated its badge. Missing box
 * art or a product already in the cache gives None, so no status group is shown. A product not in
 * the cache gives Get while it is not downloading, and Downloading while it is.
 */
using UnityEngine;

public sealed class GuiProductItemRendererCollection : GuiProductItemRendererBase<GuiProductInfoCollection>
{
    #region OVERWRITE

    protected override void OnItemData(ProductInfo pinfo, int index, bool shop = false)
    {
        base.OnItemData(pinfo, index, false);
        if (pinfo.BoxArt == null)
        {
            m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
            return;
        }

        bool downloading = false;
        // Looks up the cache by the index and type that OnData copied from the art entry, and also
        // reports through the out value whether a download is running.
        bool ready = ProductIndexLoader.Instance.IsInCache(
            m_ActualPage[index].m_ItemIndex,
            m_ActualPage[index].m_Type,
            out downloading);

            if (ready)
            {
               m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
            }
            else if (!downloading)
            {
               m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Get);
            }
            else
            {
               m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Downloading);
            }
        
    }

    #endregion //OVERWRITE
}

/*
 * Sets the status and stickers of each shop item after the base class has updated its new badge. A
 * product with no box art gets None. A product that is purchased or free loses the offer sticker
 * and shows the gift sticker when IsGift holds. It then shows Downloading while a download runs,
 * Ready when it is cached or of type Bargain, and otherwise Free or Get. A product that is neither
 * purchased nor free is given the Free status.
 */
using UnityEngine;

public sealed class GuiProductItemRendererShop : GuiProductItemRendererBase<GuiProductInfoShop>
{

    #region OVERRIDE

    protected override void OnItemData(ProductInfo pinfo, int index, bool shop = true)
    {
        base.OnItemData(pinfo, index, true);
        if (pinfo.BoxArt == null)
        {
            m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
        }
        else
        {
            bool downloading = false;
            bool ready = ProductIndexLoader.Instance.IsInCache(
                m_ActualPage[index].m_ItemIndex,
                m_ActualPage[index].m_Type,
                out downloading);

            bool free = ProductIndexLoader.Instance.IsFree(pinfo);
            // Example: a purchased, non-free Model that is not cached and not downloading gets
            // SwitchGroup(Get).
            if (ProductIndexLoader.Instance.IsPurchased(pinfo) || free)
            {
                m_ActualPage[index].SetOffer(false);

                m_ActualPage[index].SetGift(ProductIndexLoader.Instance.IsGift(pinfo));

                // Downloading is checked before the Bargain test, so it wins for every product
                // type.
                if (downloading)
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Downloading);
                }
                else if (pinfo.ProductType != E_ProductType.Bargain)
                {
                    if (ready)
                    {
                        m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Ready);
                    }
                    else if (free)
                    {
                        m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Free);
                    }
                    else
                    {
                        m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Get);
                    }
                }
                else
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Ready);
                }
            }
            else
            {
                m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Free);
            }
        }
    }

    #endregion //OVERRIDE
}

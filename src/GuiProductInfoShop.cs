/*
 * Drives one item in the shop list. Init looks up five child groups by path under the item's group
 * and hides them all. SwitchGroup then shows at most one of six status groups (price, free, ready,
 * downloading, get, soon) and remembers the status in m_ActualState. The offer and gift stickers
 * do not depend on status; SetOffer and SetGift turn them on and off, and Invalidate hides only
 * the offer sticker and resets m_Price. On release it opens the product detail popup with a buy
 * action that builds a cached model or reports an error.
 */
using UnityEngine;
using System;

/*
 * The class have to process some actions with shops items 
 * in the shop list
 */
public sealed class GuiProductInfoShop : GuiProductInfoBase
{
    #region CONSTANTS

    /// <summary>
    /// Child paths are relative to m_Group. MODEL_PRICE_LABEL joins two of them into
    /// "/Price/Label".
    /// </summary>
    private const string MODEL_PRICE        = "/Price";
    private const string MODEL_PRICE_LABEL  = MODEL_PRICE + "/Label";
    private const string MODEL_FREE         = "/Free";
    private const string MODEL_SOON         = "/Soon";
    private const string MODEL_OFFER        = "/Offer";
    /// <summary>
    /// The gift sticker group is found under "/Expert".
    /// </summary>
    private const string MODEL_GIFT         = "/Expert";

    #endregion //CONSTANTS

    #region MEMBER

    /// <summary>
    /// Gui representation of price
    /// </summary>
    public GuiText m_PriceText;
    /// <summary>
    /// Stored price for offers
    /// </summary>
    public float m_Price;

    /// <summary>
    /// nested object groups
    /// </summary>
    private GuiGroup m_PriceGroup;
    private GuiGroup m_FreeGroup;
    private GuiGroup m_SoonGroup;
    private GuiGroup m_OfferGroup;
    private GuiGroup m_GiftGroup;

    #endregion //MEMBER

    #region CONSTUCTORS & INITIALIZATORS

    public GuiProductInfoShop()
    { }

    #endregion //CONSTUCTORS & INITIALIZATORS
    #region OVERWRITTEN

    /// <summary>
    /// The lookups read m_Group, so they must run after base.Init. Every group starts hidden until
    /// SwitchGroup or a setter shows it.
    /// </summary>
    public override void Init(GuiGroup group, GuiScrollingList scroller, Material defMat)
    {
        base.Init(group, scroller, defMat);
        m_PriceText = m_Group.GetChild<GuiText>(MODEL_PRICE_LABEL, false);

        m_PriceGroup = m_Group.GetChild<GuiGroup>(MODEL_PRICE, false);
        m_PriceGroup.IsVisible = false;

        m_FreeGroup = m_Group.GetChild<GuiGroup>(MODEL_FREE, false);
        m_FreeGroup.IsVisible = false;

        m_SoonGroup = m_Group.GetChild<GuiGroup>(MODEL_SOON, false);
        m_SoonGroup.IsVisible = false;

        m_OfferGroup = m_Group.GetChild<GuiGroup>(MODEL_OFFER, false);
        m_OfferGroup.IsVisible = false;
        
        m_GiftGroup = m_Group.GetChild<GuiGroup>(MODEL_GIFT, false);
        m_GiftGroup.IsVisible = false;
    }

    /// <summary>
    /// Unity's bool conversion on m_OfferGroup is false for a null or destroyed object. This lets
    /// Invalidate run before Init without touching the group.
    /// </summary>
    public override void Invalidate()
    {
        base.Invalidate();

        // Reset price
        m_Price = -1;

        // CHange state to 'Invisible state'
        if (m_OfferGroup)
        {
            m_OfferGroup.IsVisible = false;
        }
    }

    /// <summary>
    /// Unlike the collection item, a product that is not cached shows ShopNotInitializedYet instead
    /// of doing nothing, and the popup gets true as its last argument.
    /// </summary>
    protected override ProductInfo ReleasedAction()
    {
        ProductInfo pi = base.ReleasedAction();

        if (pi == null)
        {
            return null;
        }

        // Every branch returns false. Only a cached Model triggers TryToBuildModel.
        Func<bool> buyOperation = new Func<bool>(() =>
            {
                if (ProductIndexLoader.Instance.IsInCache(pi))
                {
                    if (pi.ProductType == E_ProductType.Model)
                    {
                        Hub.Instance.TryToBuildModel(pi.PackageName);
                    }
                    return false;;
                }
                else
                {
                    GuiFrontendTelrotro.ShowError(E_Error.ShopNotInitializedYet);
                    return false;
                }
            });

            GuiFrontendTelrotro.DisplayProductDetailPopup(pi, buyOperation, true);
        return null;
    }

    /// <summary>
    /// Switch group properties by its states
    /// </summary>
    public override void SwitchGroup(E_ProductStatus st = E_ProductStatus.None)
    {
        // Same status means no work. Each case sets all six groups, so no earlier group stays
        // visible. The offer and gift stickers are never touched here.
        if (m_ActualState == st) { return; }
        switch (st)
        {
            case E_ProductStatus.Ready: // Change visible renderer elements
                {
                    m_PriceGroup.IsVisible          = false;
                    m_FreeGroup.IsVisible           = false;
                    m_ReadyGroup.IsVisible          = true;
                    m_DownloadingGroup.IsVisible    = false;
                    m_GetGroup.IsVisible            = false;
                    m_SoonGroup.IsVisible           = false;
                }
                break;
            case E_ProductStatus.Buy:
                {
                    m_PriceGroup.IsVisible          = true;
                    m_FreeGroup.IsVisible           = false;
                    m_ReadyGroup.IsVisible          = false;
                    m_DownloadingGroup.IsVisible    = false;
                    m_GetGroup.IsVisible            = false;
                    m_SoonGroup.IsVisible           = false;
                }
                break;
            case E_ProductStatus.Free:
                {
                    m_PriceGroup.IsVisible          = false;
                    m_FreeGroup.IsVisible           = true;
                    m_ReadyGroup.IsVisible          = false;
                    m_DownloadingGroup.IsVisible    = false;
                    m_GetGroup.IsVisible            = false;
                    m_SoonGroup.IsVisible           = false;
                }
                break;
            case E_ProductStatus.Downloading:
                {
                    m_PriceGroup.IsVisible          = false;
                    m_FreeGroup.IsVisible           = false;
                    m_ReadyGroup.IsVisible          = false;
                    m_DownloadingGroup.IsVisible    = true;
                    m_GetGroup.IsVisible            = false;
                    m_SoonGroup.IsVisible           = false;
                }
                break;
            case E_ProductStatus.Get:
                {
                    m_PriceGroup.IsVisible          = false;
                    m_FreeGroup.IsVisible           = false;
                    m_ReadyGroup.IsVisible          = false;
                    m_DownloadingGroup.IsVisible    = false;
                    m_GetGroup.IsVisible            = true;
                    m_SoonGroup.IsVisible           = false;
                }
                break;
            case E_ProductStatus.Soon:
                {
                    m_PriceGroup.IsVisible          = false;
                    m_FreeGroup.IsVisible           = false;
                    m_ReadyGroup.IsVisible          = false;
                    m_DownloadingGroup.IsVisible    = false;
                    m_GetGroup.IsVisible            = false;
                    m_SoonGroup.IsVisible           = true;
                }
                break;
            // Covers None and any status without its own case, such as Update.
            default: // Hide all elements
                {
                    m_PriceGroup.IsVisible          = false;
                    m_FreeGroup.IsVisible           = false;
                    m_ReadyGroup.IsVisible          = false;
                    m_DownloadingGroup.IsVisible    = false;
                    m_GetGroup.IsVisible            = false;
                    m_SoonGroup.IsVisible           = false;
                }
                break;
        }

        m_ActualState = st;
    }

    #endregion //OVERWRITTEN

    #region MESSAGES

    // General changing

    /// <summary>
    /// Hide/Show 'Offer' sticker
    /// </summary>
    /// <param name="val">'true' to show sticker</param>
    public void SetOffer(bool val)
    {
        // Compares before writing, so an unchanged value is not assigned again.
        if (m_OfferGroup.IsVisible != val)
        {
            m_OfferGroup.IsVisible = val;
        }
    }

    /// <summary>
    /// Hide/Show 'Gift' sticker
    /// </summary>
    /// <param name="val">'true' to show sticker</param>
    public void SetGift(bool val)
    {
        // Works the same way as SetOffer, for the gift sticker group.
        if (m_GiftGroup.IsVisible != val)
        {
            m_GiftGroup.IsVisible = val;
        }
    }

    #endregion //MESSAGES
}

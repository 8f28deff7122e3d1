/*
 * Drives one item in a collection list: it picks which of the ready, downloading and get groups is
 * visible for a product status, and opens a detail popup when the item is released. Init and
 * Invalidate only forward to the base class. SwitchGroup stores the last status in m_ActualState,
 * so asking for the same status again changes nothing. The Update status and any status without
 * its own case hide all three groups.
 */
using UnityEngine;
using System;

/*
 * The class have to process some actions with nested invisible items 
 * in the shop list
 */
public sealed class GuiProductInfoCollection : GuiProductInfoBase
{
    #region CONSTUCTORS & INITIALIZATORS
	
    public GuiProductInfoCollection()
    { }
	
	#endregion //CONSTUCTORS & INITIALIZATORS
	#region OVERWRITTEN
	
    public override void Init(GuiGroup group, GuiScrollingList scroller, Material defMat)
    {
        base.Init(group, scroller, defMat);
    }
	
	public override void Invalidate()
    {
        base.Invalidate();
    }
	
	/// <summary>
	/// Gets the product from the base release handling, or stops when there is none, and always
	/// returns null once the popup has been shown.
	/// </summary>
	protected override ProductInfo ReleasedAction()
    {
        ProductInfo pi = base.ReleasedAction();

        if (pi == null)
        {
            return null;
        }

            // The lambda captures pi and returns false on every path. Only a cached product of
            // type Model starts a build through the hub. A product that is not cached gets no
            // action and no message.
            Func<bool> buyOperation = new Func<bool>(() =>
                {
                    if (ProductIndexLoader.Instance.IsInCache(pi))
                    {
                        if (pi.ProductType == E_ProductType.Model)
                        {
                            Hub.Instance.TryToBuildModel(pi.PackageName);
                        }
                        return false;
                    }
                    return false;
                });
            // Passes false as the last argument where the shop item passes true.
            GuiFrontendTelrotro.DisplayProductDetailPopup(pi, buyOperation, false);
        return null;
    }

    /// <summary>
    /// Switch group properties by its states
    /// </summary>
    public override void SwitchGroup(E_ProductStatus st = E_ProductStatus.None)
    {
        // The early return relies on m_ActualState being written only after the switch below has
        // run.
        if (m_ActualState == st) { return; }
        switch (st)
        {
            case E_ProductStatus.Ready: // Change visible renderer elements
                                        {
                                                m_ReadyGroup.IsVisible = true;
                                                m_DownloadingGroup.IsVisible = false;
                                                m_GetGroup.IsVisible = false;
                                            }
                break;
            case E_ProductStatus.Downloading:
                {
                    m_ReadyGroup.IsVisible = false;
                    m_DownloadingGroup.IsVisible = true;
                    m_GetGroup.IsVisible = false;
                }
                break;
            case E_ProductStatus.Get:
                {
                    m_ReadyGroup.IsVisible = false;
                    m_DownloadingGroup.IsVisible = false;
                    m_GetGroup.IsVisible = true;
                }
                break;
            // Update is handled like the default case: no group is visible.
            case E_ProductStatus.Update:
                {
                    m_ReadyGroup.IsVisible = false;
                    m_DownloadingGroup.IsVisible = false;
                    m_GetGroup.IsVisible = false;
                }
                break;
            default: // Hide all elements
                     {
                         m_ReadyGroup.IsVisible = false;
                         m_DownloadingGroup.IsVisible = false;
                         m_GetGroup.IsVisible = false;
                     }
                break;
        }

        m_ActualState = st;
    }

    #endregion //OVERWRITTEN
}

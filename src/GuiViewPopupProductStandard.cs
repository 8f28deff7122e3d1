/*
 * Shows a single product. AboutProduct labels the parts count according to the product type, sets
 * m_ToLoad to just that product, and creates one data-provider page. Because there is only one
 * page, OnInitialize suspends and disables the scroller.
 */
using UnityEngine;

public sealed class GuiViewPopupProductStandard : GuiViewPopupProductBase<GuiProductModelRenderer>
{
    //----------------------------------------------------------------------------------------------
    #region Overriden GuiViewPopupProduct<ModelRenderer> members

    //----------------------------------------------------------------------------------------------
    protected override void AboutProduct(ProductInfo inf)
    {
        // Model selects text 4101, Bargain selects 4104, and any other product type selects 4103.
        m_PartsLabel.Text = TextDatabase.Localize[inf.ProductType == E_ProductType.Model ? 4101 : (inf.ProductType == E_ProductType.Bargain ? 4104 : 4103)];
  		m_PartsCount.Text = inf.NumberOfItems.ToString();
        int i = 1;
        // m_ToLoad always holds exactly one entry here, matching the single page created below.
        m_ToLoad = new ProductInfo[i];
        m_ToLoad[i - 1] = inf;
        m_DataProvider.CreatePages(i);
    }

    // Called by unity after Awake
    //
    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Scroller.IsSuspended = true;
        m_Scroller.IsEnabled = false;
        m_Initialized = true;
    }

    // Called by unity before destroy
    //
    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    #region Buttons

    //----------------------------------------------------------------------------------------------
    private void OnUpdateReleased(GuiButton button)
    {
        // Closes the popup when the button bound to this handler is released.
        Close();
    }

    #endregion
}

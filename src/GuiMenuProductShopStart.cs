/*
 * Start page of the shop. Each of four buttons pushes the shop view, opens it on Models, Bundles
 * (Bargain), Paints or Stickers, and closes this page.
 */
using UnityEngine;

/// <summary>
/// 选择具体的商店种类的页面 
/// </summary>
public sealed class GuiMenuProductShopStart : GuiMenu
{
    GuiButton m_buttonModels;
    GuiButton m_buttonBundles;
    GuiButton m_buttonPaints;
    GuiButton m_buttonStickers;

    public GuiMenuProductShopStart() { }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_buttonModels = GetChild<GuiButton>("buttons/button_models");
        m_buttonBundles = GetChild<GuiButton>("buttons/button_bundles");
        m_buttonPaints = GetChild<GuiButton>("buttons/button_paints");
        m_buttonStickers = GetChild<GuiButton>("buttons/button_stickers");

        m_buttonModels.Released = button => { OpenShopCategory(E_ProductType.Model); }; // Send to Models
        m_buttonBundles.Released = button => { OpenShopCategory(E_ProductType.Bargain); };
        m_buttonPaints.Released = button => { OpenShopCategory(E_ProductType.Paint); };
        m_buttonStickers.Released = button => { OpenShopCategory(E_ProductType.Sticker); };
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override bool OnEscape()
    {
        return false;
    }

    private void OpenShopCategory(E_ProductType cat)
    {
        // 打开商店页面
        GuiView view = Frontend.PushView(GuiFrontendHub.viewName_ScreenShop);
        GuiMenuProductShop shop = view as GuiMenuProductShop;

        if (shop)
        {
            // Setting the category after the push runs the toggle action, which raises
            // ProductChanged on the shop.
            shop.SetProductCategory(cat);
            Close();
        }
    }
}

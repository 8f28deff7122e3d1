/*
 * Category row renderer with an optional shop image: OnInitialize finds and hides the image, and
 * showShopImage toggles it when it exists.
 */
using UnityEngine;

public class GuiPaintCategoryRenderer : GuiCategoryRenderer
{
	public bool showShopImage
	{
		set
		{
			if (this.m_ShopImage != null)
			{
				this.m_ShopImage.IsVisible = value;
			}
		}
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		this.m_ShopImage = base.GetChild<GuiImage>("/Item/ShopImage", false);
		this.m_ShopImage.IsVisible = false;
	}

	private const string IMG_SHOP = "/Item/ShopImage";

	private GuiImage m_ShopImage;
}

/// <summary>
/// Holds the category entry for a sticker shop list, with a shop image child that starts hidden and
/// can be shown or hidden through showShopImage once initialized.
/// </summary>
public sealed class GuiStickerCategoryRenderer : GuiCategoryRenderer
{
	private const string IMG_SHOP = "/Item/ShopImage";

	private GuiImage m_ShopImage;

	public bool showShopImage
	{
		set
		{
			if (m_ShopImage != null)
			{
				m_ShopImage.IsVisible = value;
			}
		}
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_ShopImage = GetChild<GuiImage>("/Item/ShopImage");
		m_ShopImage.IsVisible = false;
	}
}

using UnityEngine;

/// <summary>
/// The buy button of the sticker shop's locked sticker set prompt ("NoBuy"): buys the set that
/// GuiStickerCategories named, at its price tier.
/// </summary>
public class taozhuang3 : MonoBehaviour
{
	public static string packname;

	// price tier: 1 = fine stickers, 2 = deluxe stickers
	public static int jiazhi;

	void Start()
	{
		GetComponent<GuiButton>().Released = button => Plugin_Miririo.Buy(jiazhi == 2 ? "豪华贴纸" : "精美贴纸", null, packname);
	}
}

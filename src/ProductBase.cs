using UnityEngine;

/// <summary>
/// The component a product carries: a kit (Model), a sticker set (StickerSet) or a downloadable
/// product (ProductDlc).
/// </summary>
public abstract class ProductBase : MonoBehaviour
{
	public abstract ProductInfo ProductInfo { get; }
}

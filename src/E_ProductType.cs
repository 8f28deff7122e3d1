using System;

/// <summary>
/// Kind of a product. Flags, so ProductInfo.IsType can test a combination.
/// </summary>
[Flags]
public enum E_ProductType
{
	None	= 0,
	Model	= 1 << 0,
	Bargain	= 1 << 1,
	Paint	= 1 << 2,
	Sticker	= 1 << 3,
	// coins of the phone build's shop page
	JinBi	= 1 << 4,
	All		= Model | Bargain | Paint | Sticker | JinBi,
}

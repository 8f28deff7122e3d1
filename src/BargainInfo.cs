using System;
using System.Collections.Generic;

/// <summary>
/// A bundle: several products sold together.
/// </summary>
[Serializable]
public sealed class BargainInfo : ProductInfo
{
	[Serializable]
	public class Item
	{
		public E_ProductType ItemType;
		public string PackageName;
	}

	public List<Item> BargainItemInfo = new List<Item>();

	public override E_ProductType ProductType
	{
		get { return E_ProductType.Bargain; }
	}
}

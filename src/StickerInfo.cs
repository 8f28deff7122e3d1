/*
 * Sticker set product record, optionally built from a category id and a localized name id.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

[Serializable]
public sealed class StickerInfo : ProductInfo
{
	public override E_ProductType ProductType { 
		get { return E_ProductType.Sticker; } 
	}

	public StickerInfo()
	{
	}
	
	
	/// <summary>
	/// Strips an optional stickers_ prefix and _prefab suffix, so stickers_animals_prefab yields
	/// the package stickerSet_animals. Keywords split the localized name before inner capitals, so
	/// CuteAnimals becomes cute,animals.
	/// </summary>
	public StickerInfo(string categoryId, int categoryNameId) : this()
	{
		// string format needs to be stickers_xyz_prefab
		int startIndex = categoryId.FastStartsWith("stickers_") ? "stickers_".Length : 0;
		int endIndex = categoryId.FastEndsWith("_prefab") ? categoryId.Length - "_prefab".Length : categoryId.Length;
		int indexLen = endIndex - startIndex;
		
		string[] SearchWords = Regex.Split(TextDatabase.Localize[categoryNameId], @"(?<!^)(?=[A-Z])");
		
		PackageName = "stickerSet_" + categoryId.Substring(startIndex, indexLen);
		MainAssetName = categoryId;
		DisplayNameId = categoryNameId;
		Category = categoryId;
		SearchKeywords = string.Join(",", SearchWords).ToLower();
	}
	
	public StickerInfo(StickerInfo source) : base(source)
	{
	}
}

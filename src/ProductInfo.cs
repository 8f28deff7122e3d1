using UnityEngine;
using System;

[Serializable]
public abstract class ProductInfo
{
	public bool Visible       = false;

    public bool Free          = false;
    public bool ComingSoon    = false;
	public bool HasVoucher	  = false;
	
	// Index Version this product is compatible with
    public int      Version;  

	// unity asset bundle
	public string PackageName;    
	public string MainAssetName;


	// -------------------- Begin GUI ---------------------
	[Header("GUI")]

	// Localized text IDs
    [LocalizedTextID(false)]
    public int DisplayNameId;
	[LocalizedTextID(false)]
	public int DescriptionId;

	public string Category;

	public Texture2D BoxArt;


	[Header("Shop")]
	// How much cash this costs
	public float Price;
	// Product identifier, what gets sent to Google Play store
	public string ProductIdGooglePlay;
	// above but for Apple's App Store
	public string ProductIdAppleAppStore;
	// search keywords in the shop
	public string SearchKeywords;

	public int NumberOfItems;


	// -------------------- End GUI ---------------------
	
	// -------------------- Begin display only ---------------------

	public abstract E_ProductType ProductType { get; }

	[Serializable]
	public struct PackageSizeInfo
	{
		public int Uncompressed;
		public int Compressed;
	}
	
	[HideInInspector]
	public PackageSizeInfo PackageSize;

	
	[HideInInspector]
	public PackageSizeInfo BoxArtSize;

	
	public bool IsDownloadable
	{
		// Version 0 or less means not downloadable; UpdateVersion takes 0 to 1, making it
		// downloadable.
		get {  return Version > 0; }
	}
	
	// same as packageName, but with a more accurate name	
	public string ProductId
	{
		// Alias of PackageName, so changing either changes the id the index uses.
		get { return PackageName; }
	}

	// ---------------- End display only ------------------
	
	public ProductInfo(ProductInfo source)
	{
		Visible                     = source.Visible;
		Free                        = source.Free;
		ComingSoon                  = source.ComingSoon;
        HasVoucher                  = source.HasVoucher;
        Version                     = source.Version;
		PackageName                 = source.PackageName;
		MainAssetName               = source.MainAssetName;
		DisplayNameId               = source.DisplayNameId;
        DescriptionId               = source.DescriptionId;
        Category                    = source.Category;
        // The texture reference is shared, not duplicated.
        BoxArt                      = source.BoxArt;
		Price                       = source.Price;
		ProductIdGooglePlay         = source.ProductIdGooglePlay;
		ProductIdAppleAppStore      = source.ProductIdAppleAppStore;
        SearchKeywords              = source.SearchKeywords;
		NumberOfItems				= source.NumberOfItems;

		PackageSize                 = source.PackageSize;
		BoxArtSize                  = source.BoxArtSize;
	}

	protected ProductInfo()
	{
	}

	public void UpdateVersion()
	{
		Version++;
	}

    // Checks whether flags contains all bits of specific. Example:
    // IsType(E_ProductType.BargainPack, E_ProductType.BargainPack)
    public static bool IsType(E_ProductType flags, E_ProductType specific)
    {
        // True only when every bit of specific is set in flags, e.g. flags Model|Paint with
        // specific Paint gives true, and specific 0 always gives true.
        return (flags & specific) == specific;
    }
}

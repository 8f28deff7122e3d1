/// <summary>
/// Addresses of the downloadable content, all under the setting GameSettings.Generic.DLCPublicURLRoot:
/// the version file at the root, everything else under a folder per DLC version.
/// </summary>
public static class DLC
{
	public const string productIndexName = "ProductIndex.unity3d";

	static string root
	{
		get
		{
			string url = GameSettings.Generic.DLCPublicURLRoot;
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	public static string versionFileUrl
	{
		get { return root + "version.json"; }
	}

	public static string GetUrl(int dlcVersion, string fileName)
	{
		return root + dlcVersion + "/" + fileName;
	}

	public static string GetProductUrl(int dlcVersion, ProductInfo info)
	{
		return GetUrl(dlcVersion, info.PackageName + ".unity3d");
	}

	// a PNG: the bundle holds one texture named after the product's main asset
	public static string GetProductBoxArtUrl(int dlcVersion, ProductInfo info)
	{
		return GetUrl(dlcVersion, "BoxArts/" + info.MainAssetName + ".png");
	}

	public static string GetInspirationImageUrl(int dlcVersion, string packageName, string fileName)
	{
		return GetUrl(dlcVersion, "Inspirations/" + packageName + "/" + fileName);
	}
}

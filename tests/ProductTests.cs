using System.Reflection;
using Server;
using UnityEngine;
using Xunit;

public class ProductTests
{
	// The product index as the hub loads it: the version file, then the index bundle.
	static ProductIndexLoader LoadIndex()
	{
		bool? fromNet = null;
		ProductIndexLoader pil = ProductIndexLoader.Instance;
		pil.ProductIndexLoaded += net => fromNet = net;
		pil.Download();
		Assert.True(Host.RunUntil(() => fromNet != null));
		Assert.True(fromNet.Value);
		return pil;
	}

	static string[] Names(ProductInfo[] items)
	{
		return items.Select(p => p.PackageName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
	}

	// Loads a product as Game.SetStartupModel does; returns what AssetLoaded handed over (null on failure).
	static GameObject Load(ProductDlc dlc, out bool failed)
	{
		bool done = false, f = false;
		GameObject asset = null;
		dlc.dlcPackage.AssetLoaded += (parent, a, url, fail) => { done = true; f = fail; asset = a as GameObject; };
		dlc.Load(false);
		Assert.True(Host.RunUntil(() => done));
		failed = f;
		return asset;
	}

	[Fact]
	public void IndexDownloadsAndFiltersByTypeAndOwnership()
	{
		Unity.Start();
		using (GameServer.Start())
		{
			ProductIndexLoader pil = LoadIndex();
			Assert.True(pil.isFullyLoaded);
			Assert.Equal(1, pil.dlcVersion);
			Assert.Equal(1, GameSave.dlcVersion);
			Assert.Equal(pil.productInfo.Count, pil.productDlcs.Count);

			// the shop: visible downloadable kits not owned yet (this build counts paid products as owned)
			pil.FilterItems(ProductIndexLoader.CategoryAll, E_ProductType.Model);
			Assert.Equal(new[] { "AlternateRotation" }, Names(pil.GetFilteredItems(E_ProductType.Model)));
			// its categories name the free kit's while the kit is not downloaded
			Assert.Contains("Mechanisms", pil.GetAvailableItemsCategories(E_ProductType.Model));
			// the collection: owned kits with the tutorial kit, and the free one
			pil.FilterItems(ProductIndexLoader.CategoryAll, E_ProductType.Model, onlyPurchased: true);
			Assert.Equal(new[] { "AlternateRotation", "DodgeViper_prefab", "Hammer" }, Names(pil.GetFilteredItems(E_ProductType.Model)));
			// another type: its own products with the built-in set; the kits' filter is dropped
			pil.FilterItems(ProductIndexLoader.CategoryAll, E_ProductType.Sticker, onlyPurchased: true);
			string[] stickers = Names(pil.GetFilteredItems(E_ProductType.Sticker));
			Assert.Equal(20, stickers.Length);
			Assert.Contains("stickerSet_Letters", stickers);
			Assert.Contains("stickers_BasicShapes_prefab", stickers);
			Assert.Null(pil.GetFilteredItems(E_ProductType.Model));
		}
	}

	[Fact]
	public void BoxArtDownloadsOnceThenComesFromTheCache()
	{
		Unity.Start();
		using (GameServer server = GameServer.Start())
		{
			ProductIndexLoader pil = LoadIndex();
			int hammer = pil.GetRawIndex(pil.productInfo.Find(p => p.PackageName == "Hammer"));
			var loaded = new List<(int, E_ProductType)>();
			BoxArtLoader.Instance.BoxArtLoaded += (index, type) => loaded.Add((index, type));

			BoxArtLoader.Instance.DownloadBoxArt(new BoxArt(hammer, E_ProductType.Model), true);
			Assert.True(Host.RunUntil(() => loaded.Contains((hammer, E_ProductType.Model))));
			Assert.Equal(16, pil.GetRawItem(hammer, E_ProductType.Model).BoxArt.width);

			// the next view that shows it gets it at once, with the host gone
			server.Stop();
			loaded.Clear();
			BoxArtLoader.Instance.DownloadBoxArt(new BoxArt(hammer, E_ProductType.Model));
			Assert.Contains((hammer, E_ProductType.Model), loaded);
		}
	}

	[Fact]
	public void KitDownloadsIntoTheCacheAndAWrongVersionFails()
	{
		Unity.Start();
		GameServer server = GameServer.Start();
		try
		{
			ProductIndexLoader pil = LoadIndex();
			ProductDlc kit = pil.productDlcs.Find(p => p.ProductInfo.PackageName == "AlternateRotation");
			Assert.False(kit.dlcPackage.isCached);

			bool failed;
			GameObject model = Load(kit, out failed);
			Assert.False(failed);
			// a live copy of the kit, left inactive beside the product
			Assert.Same(model.GetComponent<Model>(), kit.model);
			Assert.False(model.activeSelf);
			Assert.Same(pil.transform, model.transform.parent);
			Assert.Equal(4, kit.model.AllParts.Count);
			Assert.True(kit.dlcPackage.isCached);
			Assert.Equal(1, GameSave.GetProductCachedVersion(kit.ProductInfo.ProductId));

			// the next load comes from the cache: the host is gone
			server.Stop();
			ProductDlc again = TelrotroUtils.CreateProductDlc(new GameObject("Root").transform, kit.ProductInfo);
			Assert.NotNull(Load(again, out failed));
			Assert.False(failed);
			Assert.NotSame(kit.model, again.model);

			// a DLC version the host does not have: the download fails and nothing is recorded
			server = GameServer.Start();
			typeof(ProductIndexLoader).GetField("m_DLCVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pil, 2);
			ProductInfo hammer = pil.productInfo.Find(p => p.PackageName == "Hammer");
			ProductDlc missing = TelrotroUtils.CreateProductDlc(new GameObject("Root2").transform, hammer);
			Assert.Null(Load(missing, out failed));
			Assert.True(failed);
			Assert.Null(missing.model);
			Assert.False(missing.dlcPackage.isCached);
			Assert.Equal(-1, GameSave.GetProductCachedVersion(hammer.ProductId));
		}
		finally
		{
			server.Stop();
		}
	}
}

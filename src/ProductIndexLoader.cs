/*
 * Loads the product catalogue, keeps it in sorted per-type arrays and answers shop queries about
 * ownership, cache state, bundles and offers. Download runs two coroutines in order: the first
 * fetches the version from the server, falling back to saved values on error, and the second loads
 * the index asset bundle. Either AssetLoadedNet or AssetLoadedCache then hands the result to
 * CreateProductIndex, which adds built-in products and calls SetProductIndex to rebuild every
 * derived list. FilterItems must be called again after any rebuild, because SetProductIndex clears
 * the filtered arrays. Voucher unlock and cloud sync callbacks reveal hidden products and raise
 * ProductIndexChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Debug = UnityEngine.Debug;

public sealed class ProductIndexLoader : SingletonMonoBehaviourPersistent<ProductIndexLoader>
{
	/// <summary>
	/// Raised after an index is installed by either load handler; the argument is true when the
	/// bundle was not already cached and the versions were saved, false when the cached copy was
	/// used.
	/// </summary>
	public event Action<bool> ProductIndexLoaded = null;
	/// <summary>
	/// Raised only when an unlock or cloud sync actually made at least one hidden product visible.
	/// </summary>
	public event Action ProductIndexChanged = null;


	#region Data

	public bool isFullyLoaded
	{
		// Stricter than isLoaded: it also needs the combined info list and the per-product DLC
		// list, which SetProductIndex builds after the index is assigned.
		get { return isLoaded && m_ProductInfo != null && m_ProductDlcs != null; }
	}

	public int dlcVersion
	{
		get { return m_DLCVersion; }
	}

	public List<ProductInfo> productInfo
	{
		get { return m_ProductInfo; }
	}

	public List<ProductDlc> productDlcs
	{
		get { return m_ProductDlcs; }
	}

	public string currentCategory
	{
		get { return m_CurrentItemCateg; }
	}

	public E_ProductType currentMainCategory
	{
		get { return m_CurrentProductCateg; }
	}

	public const string CategoryAll = "All";

	//
	string m_CurrentItemCateg = ProductIndexLoader.CategoryAll;
	/// <summary>
	/// Also used by SelectProducts as the type whenever a caller passes E_ProductType.None.
	/// </summary>
	E_ProductType m_CurrentProductCateg = E_ProductType.Model;
	DlcPackage m_ProductDlcPackage = null;

	//
	BargainInfo[] m_FilteredBargainInfo = null;
	/// <summary>
	/// Filtered arrays: FilterItems fills only the array of the selected type and sets the other
	/// three to null, so counts for other types read 0.
	/// </summary>
	ModelInfo[] m_FilteredModelInfo = null;
	StickerInfo[] m_FilteredStickerInfo = null;
	PaintInfo[] m_FilteredPaintInfo = null;

	//
	BargainInfo[] m_RawBargainInfo = null;
	/// <summary>
	/// Raw arrays hold every product of one type in shop display order, as built by
	/// SortProductInfos; these are empty, not null, while the index is incomplete.
	/// </summary>
	ModelInfo[] m_RawModelInfo = null;
	StickerInfo[] m_RawStickerInfo = null;
	PaintInfo[] m_RawPaintInfo = null;

	//
	ProductIndex m_ProductIndex = null;
	/// <summary>
	/// All four product types concatenated; index i here matches index i in m_ProductDlcs, which
	/// ReShowProductsInShop relies on.
	/// </summary>
	List<ProductInfo> m_ProductInfo = null;
	List<ProductDlc> m_ProductDlcs = null;

	//
	bool m_FilteredOnlyPurchased = false;
	/// <summary>
	/// -1 until a version is read from the server or from GameSave.
	/// </summary>
	long m_ProductIndexVersion = -1;
	int m_DLCVersion = -1;

	//
	int m_UpdatedCount = 0;

	#endregion


	#region AwakeOnEnable

	protected override void BaseAwake()
	{
		// An empty index plus built-in products is installed at once, so queries work before any
		// download finishes.
		CreateProductIndex();

		GameSettings.Changed += OnSettingsChanged;
		// The VoucherManager handlers only take effect once isFullyLoaded is true; earlier unlocks
		// are applied by SetProductIndex instead.
		VoucherManager.Instance.NewModelUnlocked += OnModelUnlocked;
		VoucherManager.Instance.DataSynced += OnCloudData;
		VoucherManager.Instance.DataUpdated += OnCloudData;
	}

	protected override void BaseDestroy()
	{
		GameSettings.Changed -= OnSettingsChanged;
		// The VoucherManager handlers are removed only while its instance still exists.
		if(VoucherManager.Instance != null)
		{
			VoucherManager.Instance.NewModelUnlocked -= OnModelUnlocked;
			VoucherManager.Instance.DataSynced -= OnCloudData;
			VoucherManager.Instance.DataUpdated -= OnCloudData;
		}

		ClearInternalProducts();
	}

	#endregion


	#region DataHandling

	/// <summary>
	/// Callers can yield on the returned Coroutine to wait until both the version and the index
	/// bundle have been requested.
	/// </summary>
	public Coroutine Download()
	{
		return StartCoroutine(_Download());
	}

	bool isLoaded
	{
		get { return m_ProductIndex != null
						&& m_ProductIndex.modelInfo != null
						&& m_ProductIndex.bargainInfo != null
						&& m_ProductIndex.stickerInfo != null
						&& m_ProductIndex.paintInfo != null;
		}
	}

	/// <summary>
	/// Does nothing until the index is loaded; afterwards the chosen category, type and purchase
	/// flag are stored so SelectProducts can fall back to this type.
	/// </summary>
	public void FilterItems(string filterCategory, E_ProductType mainCategory = E_ProductType.Model, bool onlyPurchased = false)
	{
		if(!isLoaded) { return; }

		//
		m_CurrentItemCateg = filterCategory;
		m_FilteredOnlyPurchased = onlyPurchased;
		m_CurrentProductCateg = mainCategory;

		//
		switch(m_CurrentProductCateg)
		{
			case E_ProductType.Model:
				m_FilteredModelInfo = FilterSubCategory<ModelInfo>(m_CurrentItemCateg, m_RawModelInfo, m_FilteredOnlyPurchased);
				m_FilteredBargainInfo = null;
				m_FilteredPaintInfo = null;
				m_FilteredStickerInfo = null;
				break;
			case E_ProductType.Bargain:
				m_FilteredBargainInfo = FilterSubCategory<BargainInfo>(m_CurrentItemCateg, m_RawBargainInfo, m_FilteredOnlyPurchased);
				m_FilteredModelInfo = null;
				m_FilteredPaintInfo = null;
				m_FilteredStickerInfo = null;
				break;
			case E_ProductType.Paint:
				m_FilteredPaintInfo = FilterSubCategory<PaintInfo>(m_CurrentItemCateg, m_RawPaintInfo, m_FilteredOnlyPurchased);
				m_FilteredModelInfo = null;
				m_FilteredBargainInfo = null;
				m_FilteredStickerInfo = null;
				break;
			case E_ProductType.Sticker:
				m_FilteredStickerInfo = FilterSubCategory<StickerInfo>(m_CurrentItemCateg, m_RawStickerInfo, m_FilteredOnlyPurchased);
				m_FilteredModelInfo = null;
				m_FilteredBargainInfo = null;
				m_FilteredPaintInfo = null;
				break;
		}
	}

	/// <summary>
	/// Builds the category list for one type: "All" is added when any product qualifies, then each
	/// distinct category; after Sort, "All" takes its alphabetical place rather than staying first.
	/// </summary>
	public List<string> GetAvailableItemsCategories(E_ProductType mainCategory = E_ProductType.None, bool onlyPurchased = false)
	{
		List<string> res = new List<string>();

		if(!isLoaded) { return res; }

		// A None type resolves to the current main category; an unknown type gives null and an
		// empty list.
		ProductInfo[] rawInfo = SelectRawProducts(mainCategory);
		if(rawInfo == null) { return res; }

		ProductInfo[] tmpItemInfo = Array.FindAll(
			rawInfo,
			delegate(ProductInfo item)
			{
				// Owned mode keeps purchased items and free items already cached; shop mode keeps
				// visible, non-tutorial, non-built-in items, and free ones only while their DLC is
				// not cached.
				return
						!string.IsNullOrEmpty(item.ProductId)
					&&	!string.IsNullOrEmpty(item.Category)
					&&	(onlyPurchased ?
						(
							IsPurchased(item) || ((IsFree(item) && IsInCache(item)))
						)
						:
						(
								!TelrotroUtils.IsTutorialModel(item)
							&&	!TelrotroUtils.IsBuiltInProduct(item)
							&&	item.Visible
							&& (IsFree(item) ? (!IsInCache(m_ProductDlcs.Find(p => p.ProductInfo.ProductId == item.ProductId))) : true)
						)
					);
			}
		);
		if(tmpItemInfo == null) { return res; }

		if(tmpItemInfo.Length > 0) { res.Add(ProductIndexLoader.CategoryAll); }
		for(int i = 0; i < tmpItemInfo.Length; ++i)
		{
			ContainersUtils.AddUnique(
				res,
				string.IsNullOrEmpty(tmpItemInfo[i].Category) ?
					TextDatabase.Localize[tmpItemInfo[i].DisplayNameId] : tmpItemInfo[i].Category
			);
		}

		res.Sort();

		return res;
	}

	public int GetFilteredCount(E_ProductType mainCategory = E_ProductType.None)
	{
		var pinfs = SelectFilteredProducts(mainCategory);
		return pinfs != null ? pinfs.Length : 0;
	}

	/// <summary>
	/// Returns the position within the sorted raw array of the product's own type, matched by
	/// ProductId, or -1; the value is meant for GetRawItem and the index-based overloads.
	/// </summary>
	public int GetRawIndex(ProductInfo inf)
	{
		if(inf == null) { return -1; }

		ProductInfo[] rawInfo = SelectRawProducts(inf.ProductType);
		if(rawInfo == null) { return -1; }

		return Array.FindIndex(rawInfo, item => { return item.ProductId == inf.ProductId; });
	}

	public ProductInfo[] GetFilteredItems(E_ProductType mainCategory = E_ProductType.None)
	{
		return SelectFilteredProducts(mainCategory);
	}

	public ProductInfo[] GetRawItems(E_ProductType mainCategory = E_ProductType.None)
	{
		return SelectRawProducts(mainCategory);
	}

	/// <summary>
	/// Out-of-range indices, including negatives, return null instead of throwing.
	/// </summary>
	public ProductInfo GetRawItem(int index, E_ProductType mainCategory = E_ProductType.None)
	{
		ProductInfo[] rawProducts = SelectRawProducts(mainCategory);
		return
			rawProducts != null
			&& index < rawProducts.Length
			&& index >= 0 ?
				rawProducts[index] : null;
	}

	public bool IsPurchased(ProductDlc productDlc)
	{
		return productDlc != null ? IsPurchased(productDlc.ProductInfo) : false;
	}

	public bool IsPurchased(int index, E_ProductType type)
	{
		return IsPurchased(GetRawItem(index, type));
	}

	/// <summary>
	/// Order matters: tutorial and built-in products are always owned, voucher products are owned
	/// only when their package name is in the unlocked list, free products report false, and every
	/// other product reports true.
	/// </summary>
	public bool IsPurchased(ProductInfo inf)
	{
		if(inf == null) { return false; }

		//
		if(TelrotroUtils.IsTutorialModel(inf))
		{
			return true;
		}

		//
		if(TelrotroUtils.IsBuiltInProduct(inf))
		{
			return true;
		}

		//
		bool ispurchased = true;

		if(inf.HasVoucher)
		{
			if(Array.Exists(VoucherManager.Instance.UnlockedModels, item => { return string.Equals(item, inf.PackageName); }))
			{
				return true;
			}
			return false;
		}

		// Free items are not counted as purchased, which is why filters add IsFree && IsInCache as
		// a second way to be owned.
		if(inf.Free) { return false; }

		//

		return ispurchased;
	}

	public bool IsInCache(ProductInfo inf)
	{
		bool downloadInProgress = false;
		return IsInCache(inf, out downloadInProgress);
	}

	/// <summary>
	/// Looks only at product rules, not at the download package: tutorial and built-in are cached,
	/// voucher items follow the unlock list, anything else is true; downloadInProgress is always
	/// left false here.
	/// </summary>
	public bool IsInCache(ProductInfo inf, out bool downloadInProgress)
	{
		downloadInProgress = false;

		//
		if(TelrotroUtils.IsTutorialModel(inf))
		{
			return true;
		}

		//
		if(TelrotroUtils.IsBuiltInProduct(inf))
		{
			return true;
		}

		//
		if(inf.HasVoucher)
		{
			if(Array.Exists(VoucherManager.Instance.UnlockedModels, item => { return string.Equals(item, inf.PackageName); }))
			{
				return true;
			}
			return false;
		}

		//
		return true;
	}

	public bool IsInCache(int index, E_ProductType type)
	{
		return IsInCache(GetRawItem(index, type));
	}

	public bool IsInCache(int index, E_ProductType type, out bool downloadInProgress)
	{
		return IsInCache(GetRawItem(index, type), out downloadInProgress);
	}

	/// <summary>
	/// Finds the product's DLC by ProductId; a product with no DLC entry is never new.
	/// </summary>
	public bool IsNew(ProductInfo pinfo, bool inShop)
	{
		ProductDlc dlc = m_ProductDlcs.Find((ProductDlc p) =>
			p.ProductInfo.ProductId == pinfo.ProductId
		);
		return dlc == null ? false : dlc.IsNew(inShop);
	}

	/// <summary>
	/// Returns true if any bundle lists the item passed in and that item exists in the raw lists;
	/// a bundle itself is never part of a bundle.
	/// </summary>
	public bool IsPartOfBundle(ProductInfo inf)
	{
		if(inf == null) { return false; }
		if(!isLoaded) { return false; }
		// No bundles, or a product that is itself a bundle, means it cannot be part of one.
		if(m_ProductIndex.bargainInfo.Count <= 0) { return false; }
		if(inf.ProductType == E_ProductType.Bargain) { return false; }

		bool isPart = false;

		// Each bundle entry is looked up by package name in the raw array of its item type, and
		// counts only when that found product has the same type and package name as inf.
		for(int i = 0; i < m_ProductIndex.bargainInfo.Count; ++i)
		{
			BargainInfo binf = m_ProductIndex.bargainInfo[i];

			for(int j = 0; j < binf.BargainItemInfo.Count; ++j)
			{
				var items = GetRawItems(binf.BargainItemInfo[j].ItemType);
				ProductInfo pinf = Array.Find(items, item => { return (	item.PackageName == binf.BargainItemInfo[j].PackageName); });
				if(pinf != null && pinf.ProductType == inf.ProductType && pinf.PackageName == inf.PackageName)
				{
					isPart = true;
					// This break leaves only the inner loop; later bundles are still scanned, but
					// the result stays true.
					break;
				}
			}
		}

		return isPart;
	}

	/// <summary>
	/// An empty bundle returns false; each entry must resolve to a raw product that is purchased or
	/// free, so an entry missing from the raw lists makes the result false.
	/// </summary>
	public bool AllInBundlePurchased(BargainInfo bi)
	{
		if(bi == null || bi.BargainItemInfo.Count <= 0) { return false; }
		if(!isLoaded) { return false; }

		bool isAllPurchased = true;

		for(int j = 0; j < bi.BargainItemInfo.Count; ++j)
		{
			var items = GetRawItems(bi.BargainItemInfo[j].ItemType);
			ProductInfo pinf = Array.Find(items, item => { return (	item.PackageName == bi.BargainItemInfo[j].PackageName); });
			if(!IsPurchased(pinf) && !IsFree(pinf))
			{
				isAllPurchased = false;
				break;
			}
		}

		return isAllPurchased;
	}


	public bool IsFree(ProductInfo inf)
	{
		if(inf == null) { return false; }

		return inf.Free;
	}

	public bool IsGift(ProductInfo inf)
	{
		if(inf == null)
		{
			return false;
		}

		return inf.HasVoucher;
	}

	public bool IsComingSoon(ProductInfo inf)
	{
		if(inf == null)
		{
			return false;
		}

		return inf.ComingSoon;
	}

	public bool HasValidOffer(ProductInfo inf)
	{
		ShopSettings.ProductOffer offer;
		return HasValidOffer(inf, out offer);
	}

	/// <summary>
	/// The first offer whose package name matches and whose expiry is strictly after local now is
	/// returned; the result is true only when that offer has a non-empty package name.
	/// </summary>
	public bool HasValidOffer(ProductInfo inf, out ShopSettings.ProductOffer offer)
	{
		//
		var offers = GameSettings.Shop.Offers;

		//
		DateTime now = DateTime.Now;
		offer = Array.Find(
			offers,
			delegate(ShopSettings.ProductOffer item)
			{
				return
						DateTime.Compare(item.ExpiresDate, now) > 0
					&&	string.Equals(inf.PackageName, item.PackageName);
			}
		);
		return string.IsNullOrEmpty(offer.PackageName) ? false : true;
	}

	#endregion


	#region Helpers
	/// <summary>
	/// The version step must finish first because DownloadProductIndex builds its URL from
	/// m_DLCVersion.
	/// </summary>
	IEnumerator _Download()
	{
		yield return DownloadVersion();
		yield return DownloadProductIndex();
	}

	//------------------------------------
	Coroutine DownloadVersion()
	{
		return StartCoroutine(_DownloadVersion());
	}

	IEnumerator _DownloadVersion()
	{
		WWW www = new WWW(DLC.versionFileUrl);
		yield return www;

		// On a network error the versions saved by the last successful load are reused, so the
		// index bundle is still requested.
		if(!string.IsNullOrEmpty(www.error))
		{
			//
			www.Dispose();
			www = null;

			//
			m_ProductIndexVersion = GameSave.ProductIndexVersion;
			m_DLCVersion = GameSave.dlcVersion;

			//
			yield break;
		}

		ProductIndexVersion serverPiv = ProductIndexVersion.FromJson(www.text);

		// Both version fields are set from the same server value.
		m_ProductIndexVersion = serverPiv.m_Version;
		m_DLCVersion = serverPiv.m_Version;
	}

	//------------------------------------
	Coroutine DownloadProductIndex()
	{
		//
		string url = DLC.GetUrl(m_DLCVersion, DLC.productIndexName);

		//
		if(m_ProductDlcPackage != null)
		{
			// Both handlers are removed from any previous package before it is replaced, so an old
			// package cannot trigger a second install.
			m_ProductDlcPackage.AssetLoaded -= AssetLoadedNet;
			m_ProductDlcPackage.AssetLoaded -= AssetLoadedCache;
		}
		m_ProductDlcPackage = new DlcPackage(url, m_DLCVersion, gameObject);
		// The handler is chosen now: a cached bundle version installs through AssetLoadedCache,
		// otherwise through AssetLoadedNet, which also persists the versions.
		if(Caching.IsVersionCached(m_ProductDlcPackage.url, m_ProductDlcPackage.version))
		{
			m_ProductDlcPackage.AssetLoaded += AssetLoadedCache;
		}
		else
		{
			m_ProductDlcPackage.AssetLoaded += AssetLoadedNet;
		}
		//
		return StartCoroutine(m_ProductDlcPackage._DownloadAssetBundle(false, null));
	}

	//------------------------------------
	IEnumerator DownloadProductIndexFromCloud()
	{
		//
		m_ProductIndexVersion = GameSave.ProductIndexVersion;
		m_DLCVersion = GameSave.dlcVersion;

		//
		CloudAction.ProductIndex.Fetch fetchProductIndex = new	CloudAction.ProductIndex.Fetch(
																	m_ProductIndexVersion);

		//
		yield return fetchProductIndex.SendImmediateExt();

		bool downloaded = false;

		//
		if(fetchProductIndex.IsSuccess)
		{
			//
			if(m_ProductIndexVersion != fetchProductIndex.Version)
			{
				// The cloud index replaces the four lists only when its version differs from the
				// saved one; otherwise the saved index is loaded from GameSave.
				m_ProductIndex.m_BargainInfo = fetchProductIndex.BargainInfo;
				m_ProductIndex.m_ModelInfo = fetchProductIndex.ModelInfo;
				m_ProductIndex.m_PaintInfo = fetchProductIndex.PaintInfo;
				m_ProductIndex.m_StickerInfo = fetchProductIndex.StickerInfo;
				m_ProductIndexVersion = fetchProductIndex.Version;
				m_DLCVersion = fetchProductIndex.DLCVersion;

				//
				GameSave.SaveProductIndex(m_ProductIndex);

				downloaded = true;
			}
		}

		if(downloaded)
		{
			AssetLoadedNet(null, gameObject, null, false);
		}
		else
		{
			if(GameSave.LoadProductIndex(m_ProductIndex))
			{
				AssetLoadedCache(null, gameObject, null, false);
			}
		}
	}

	//------------------------------------
	void CreateProductIndex(ProductIndex pi = null)
	{
		// Create local Product Index locally
		ProductIndex locpi = pi;
		// With no index supplied, a new empty ProductIndex component is added to this object.
		if(locpi == null)
		{
			locpi = gameObject.AddComponent<ProductIndex>();
		}

		//
		if(locpi == null)
		{
			throw new UnityException(
				"ProductIndexLoader::CreateProductIndexLocally() - cannot create local ProductIndex !!!"
			);
		}

		//
		AddBuiltInProductInfos(locpi);

		//
		SetProductIndex(locpi);
	}

	//------------------------------------
	void AssetLoadedNet(	GameObject parent,
							UnityEngine.Object asset,
							string url = null,
							bool failed = false)
	{
		ProductIndex pi = null;
		// A null asset means the index is read from the package's own asset bundle main asset.
		if(asset == null)
		{
			if(m_ProductDlcPackage != null)
			{
				if(	m_ProductDlcPackage != null
					&&	m_ProductDlcPackage.assetBundle != null
					&&	m_ProductDlcPackage.assetBundle.mainAsset != null)
				{
					pi = (m_ProductDlcPackage.assetBundle.mainAsset as GameObject).GetComponent<ProductIndex>();
				}
				if(pi != null)
				{
					CreateProductIndex(pi);

					//
					m_ProductDlcPackage.UnloadAssetBundle(false);
					m_ProductDlcPackage.AssetLoaded -= AssetLoadedNet;
					m_ProductDlcPackage = null;
				}
			}
		}
		else
		{
			pi = (asset as GameObject).GetComponent<ProductIndex>();
			CreateProductIndex(pi);
		}

		// The versions are stored and the event is raised even when no ProductIndex component was
		// found.
		GameSave.ProductIndexVersion = m_ProductIndexVersion;
		GameSave.DLCVersion = m_DLCVersion;

		if(ProductIndexLoaded != null)
		{
			ProductIndexLoaded(true);
		}
	}

	//------------------------------------
	void AssetLoadedCache(	GameObject parent,
							UnityEngine.Object asset,
							string url = null,
							bool failed = false)
	{
		ProductIndex pi = null;
		if(asset == null)
		{
			if(m_ProductDlcPackage != null)
			{
				if(	m_ProductDlcPackage != null)
				{
					// Unlike the network path, this reads mainAsset as soon as the package exists.
					pi = (m_ProductDlcPackage.assetBundle.mainAsset as GameObject).GetComponent<ProductIndex>();
				}
				if(pi != null)
				{
					CreateProductIndex(pi);

					//
					m_ProductDlcPackage.UnloadAssetBundle(false);
					m_ProductDlcPackage.AssetLoaded -= AssetLoadedCache;
					m_ProductDlcPackage = null;
				}
			}
		}
		else
		{
			pi = (asset as GameObject).GetComponent<ProductIndex>();
			CreateProductIndex(pi);
		}

		// No versions are saved on this path because the cached bundle already matched them.
		if(ProductIndexLoaded != null)
		{
			ProductIndexLoaded(false);
		}
	}

	//------------------------------------
	void AddBuiltInProductInfos(ProductIndex pi)
	{
		//
		if(PersistentInfo.Instance.tutorialModelInfo != null)
		{
			string tutModelName = PersistentInfo.Instance.tutorialModelInfo.PackageName;
			// The tutorial model is added only when no model with the same package name exists.
			if(!pi.modelInfo.Exists(mi => { return mi.PackageName == tutModelName; }))
			{
				ContainersUtils.AddUnique(pi.modelInfo, PersistentInfo.Instance.tutorialModelInfo);
			}
		}

		//
		for(int i = 0; i < BuiltInProducts.Instance.productNames.Count; ++i)
		{
			if(string.IsNullOrEmpty(BuiltInProducts.Instance.productNames[i])) { continue; }

			// Each built-in product is loaded by name and placed in the list matching its type;
			// entries of other types are skipped.
			ProductInfo inf = TelrotroUtils.LoadBuiltInProduct(BuiltInProducts.Instance.productNames[i]);

			if(inf != null)
			{
				switch(inf.ProductType)
				{
					case E_ProductType.Model:
						ContainersUtils.AddUnique(pi.modelInfo, (ModelInfo)inf);
					break;
					case E_ProductType.Bargain:
						ContainersUtils.AddUnique(pi.bargainInfo, (BargainInfo)inf);
					break;
					case E_ProductType.Paint:
						ContainersUtils.AddUnique(pi.paintInfo, (PaintInfo)inf);
					break;
					case E_ProductType.Sticker:
						ContainersUtils.AddUnique(pi.stickerInfo, (StickerInfo)inf);
					break;
				}
			}
		}
	}

	void SetProductIndex(ProductIndex pi)
	{
		//
		if(m_ProductInfo != null)
		{
			m_ProductInfo.Clear();
		}

		//
		m_ProductInfo = new List<ProductInfo>();

		//
		m_ProductIndex = pi;

		// clear all old ones
		ClearInternalProducts();

		//
		PrepareRawProducts();

		//
		if(m_ProductIndex != null)
		{
			// Concatenation order is model, bargain, paint, sticker, and m_ProductDlcs below is
			// built in the same order.
			m_ProductInfo.AddRange(m_ProductIndex.modelInfo.Cast<ProductInfo>());
			m_ProductInfo.AddRange(m_ProductIndex.bargainInfo.Cast<ProductInfo>());
			m_ProductInfo.AddRange(m_ProductIndex.paintInfo.Cast<ProductInfo>());
			m_ProductInfo.AddRange(m_ProductIndex.stickerInfo.Cast<ProductInfo>());
		}

		// clear container
		if(m_ProductDlcs != null)
		{
			for(int i = 0; i < m_ProductDlcs.Count; ++i)
			{
				if(m_ProductDlcs[i] != null)
				{
					// Old DLC objects are destroyed before new ones are created under this
					// transform.
					Destroy(m_ProductDlcs[i].gameObject);
				}
			}

			m_ProductDlcs = null;
		}

		// update container
		m_ProductDlcs = new List<ProductDlc>(m_ProductInfo.Count);
		for(int i = 0; i < m_ProductInfo.Count; ++i)
		{
			ProductDlc dlc = TelrotroUtils.CreateProductDlc(gameObject.transform, m_ProductInfo[i]);
			m_ProductDlcs.Add(dlc);
		}

		//
		GameSave.LoadProductFlagsAndCacheStatus(m_ProductDlcs);

		ReShowProductsInShop();

		//
		Array.ForEach(VoucherManager.Instance.UnlockedModels, SetUnlockedNewStatuses);
	}

	void ClearInternalProducts()
	{
		ClearFilteredProducts();
		ClearRawProducts();
	}

	void ClearFilteredProducts()
	{
		m_FilteredModelInfo = null;
		m_FilteredBargainInfo = null;
		m_FilteredPaintInfo = null;
		m_FilteredStickerInfo = null;
	}

	void ClearRawProducts()
	{
		m_RawModelInfo = null;
		m_RawBargainInfo = null;
		m_RawPaintInfo = null;
		m_RawStickerInfo = null;
	}

	void PrepareRawProducts()
	{
		//
		bool isLoaded = this.isLoaded;

		//
		m_RawModelInfo =	isLoaded ?
							SortProductInfos<ModelInfo>(m_ProductIndex.modelInfo.ToArray()) :
							new ModelInfo[0];
		m_RawBargainInfo =	isLoaded ?
							SortProductInfos<BargainInfo>(m_ProductIndex.bargainInfo.ToArray()) :
							new BargainInfo[0];
		m_RawPaintInfo = 	isLoaded ?
							SortProductInfos<PaintInfo>(m_ProductIndex.paintInfo.ToArray()) :
							new PaintInfo[0];
		m_RawStickerInfo = 	isLoaded ?
							SortProductInfos<StickerInfo>(m_ProductIndex.stickerInfo.ToArray()) :
							new StickerInfo[0];
	}

	/// <summary>
	/// Sorts by Category, then PackageName, then moves names listed in SortOrderByPackageName to
	/// the front in list order. Example: (A,"b"), (A,"c"), (B,"a") with order ["c"] gives c, b, a.
	/// Listed names with no matching item are skipped.
	/// </summary>
	T[] SortProductInfos<T>(T[] sourceInfo) where T : ProductInfo
	{
		var orderedCategory = sourceInfo.OrderBy(x => x.Category);
		var ordered = orderedCategory.ThenBy(x => x.PackageName);
		var leftInfo = ordered.ToList();

		string[] newWorldOrder = GameSettings.Shop.SortOrderByPackageName;
		if(newWorldOrder.Length <= 0) { return leftInfo.ToArray(); }

		List<T> orderedInfo = new List<T>(sourceInfo.Length);

		// first based on order
		for(int i = 0; i < newWorldOrder.Length; ++i)
		{
			T match = leftInfo.FirstOrDefault(item => { return string.Equals(item.PackageName, newWorldOrder[i]); });
			if(match != null)
			{
				orderedInfo.Add(match);
				leftInfo.Remove(match);
			}
		}

		// then the rest of the items
		return orderedInfo.Concat(leftInfo).ToArray();
	}

	ProductInfo[] SelectRawProducts(E_ProductType mainCategory = E_ProductType.None)
	{
		return SelectProducts(mainCategory, true);
	}

	ProductInfo[] SelectFilteredProducts(E_ProductType mainCategory = E_ProductType.None)
	{
		return SelectProducts(mainCategory, false);
	}

	/// <summary>
	/// Shared by the raw and filtered selectors; None resolves through the singleton's current main
	/// category, and any type outside the four known ones yields null.
	/// </summary>
	ProductInfo[] SelectProducts(E_ProductType mainCategory = E_ProductType.None, bool raw = true)
	{
		if(mainCategory == E_ProductType.None)
		{
			mainCategory = ProductIndexLoader.Instance.currentMainCategory;
		}

		ProductInfo[] res;

		switch(mainCategory)
		{
			case E_ProductType.Model:
				res = raw? m_RawModelInfo : m_FilteredModelInfo;
			break;
			case E_ProductType.Bargain:
				res = raw? m_RawBargainInfo : m_FilteredBargainInfo;
			break;
			case E_ProductType.Paint:
				res = raw? m_RawPaintInfo : m_FilteredPaintInfo;
			break;
			case E_ProductType.Sticker:
				res = raw? m_RawStickerInfo : m_FilteredStickerInfo;
			break;
			default:
				res = null;
			break;
		}

		return res;
	}

	/// <summary>
	/// "All" skips the category test; any other value must equal the item's Category exactly.
	/// </summary>
	T[] FilterSubCategory<T>(string filterCategory, T[] sourceInfo, bool onlyPurchased = false) where T : ProductInfo
	{
		T[] resInfo;

		switch(filterCategory)
		{
			case ProductIndexLoader.CategoryAll:
			{
				resInfo = Array.FindAll(
					sourceInfo,
					delegate(T item)
					{
						// In shop mode an item must also be flagged showInShop on its DLC, so
						// cached or owned items drop out.
						return
								!string.IsNullOrEmpty(item.ProductId)
							&&	(onlyPurchased ?
								(
									IsPurchased(item) || ((IsFree(item) && IsInCache(item)))
								)
								:
								(
										!TelrotroUtils.IsTutorialModel(item)
									&&	!TelrotroUtils.IsBuiltInProduct(item)
									&&	item.Visible
									&&	ShowProductInShop(item)
								)
							);
					}
				);
			}
			break;
			default:
			{
				resInfo = Array.FindAll(
					sourceInfo,
					delegate(T item)
					{
						return
								!string.IsNullOrEmpty(item.ProductId)
							&&	!string.IsNullOrEmpty(item.Category)
							&&	item.Category == filterCategory
							&&	(onlyPurchased ?
								(
									IsPurchased(item) || ((IsFree(item) && IsInCache(item)))
								)
								:
								(
										!TelrotroUtils.IsTutorialModel(item)
									&&	!TelrotroUtils.IsBuiltInProduct(item)
									&&	item.Visible
									&&	ShowProductInShop(item)
								)
							);
					}
				);
			}
			break;
		}

		return resInfo;
	}

	//------
	bool ShowProductInShop(ProductInfo pinfo)
	{
		// A product without a matching DLC entry is never shown in the shop.
		ProductDlc dlc = m_ProductDlcs.Find((ProductDlc p) =>
			p.ProductInfo.ProductId == pinfo.ProductId
		);
		return dlc != null ? dlc.showInShop : false;
	}

	void ClearProductInShop(ProductInfo pinfo)
	{
		ProductDlc dlc = m_ProductDlcs.Find((ProductDlc p) =>
			p.ProductInfo.ProductId == pinfo.ProductId
		);
		if(dlc != null)
		{
			dlc.showInShop = false;
		}
	}

	/// <summary>
	/// An item is shown in the shop only while its DLC package is not cached and the product is not
	/// purchased; this uses the shared index between m_ProductDlcs and m_ProductInfo.
	/// </summary>
	void ReShowProductsInShop()
	{
		if(!isFullyLoaded) { return; }

		for(int i = 0; i < m_ProductDlcs.Count; ++i)
		{
			m_ProductDlcs[i].showInShop =
											(IsInCache(m_ProductDlcs[i]) || IsPurchased(m_ProductInfo[i])) ?
											false : true;
		}
	}
	#endregion


	#region Callbacks

	void OnSettingsChanged()
	{
		if(!GameSettings.IsSynchronized) { return; }
	}

	void OnModelUnlocked(string pname)
	{
		if(!isFullyLoaded) { return; }

		if(string.IsNullOrEmpty(pname)) { return; }

		// The counter is reset so the event fires only when this unlock changed a product.
		m_UpdatedCount = 0;
		SetUnlockedNewStatuses(pname);

		if(m_UpdatedCount == 0) { return; }

		GameSave.SaveNewStatuses(m_ProductDlcs);

		if(ProductIndexChanged != null)
		{
			ProductIndexChanged();
		}
	}

	void OnCloudData(bool synced)
	{
		if(!isFullyLoaded) { return; }
		if(!synced) { return; }
		// Every unlocked model is applied again; products already visible are not counted, so
		// repeated syncs save nothing.
		if(VoucherManager.Instance.UnlockedModels.Length <= 0) { return; }

		m_UpdatedCount = 0;
		Array.ForEach(VoucherManager.Instance.UnlockedModels, SetUnlockedNewStatuses);

		if(m_UpdatedCount == 0) { return; }

		GameSave.SaveNewStatuses(m_ProductDlcs);

		if(ProductIndexChanged != null)
		{
			ProductIndexChanged();
		}
	}

	void SetUnlockedNewStatuses(string pName)
	{
		// A product is matched by package name; one that is already visible, or has no DLC entry,
		// is left alone and not counted.
		ProductInfo inf = m_ProductInfo.Find(item => { return string.Equals(item.PackageName, pName); });
		if(inf == null) { return; }

		// if already visible
		if(inf.Visible) { return; }

		//
		ProductDlc productDlc = m_ProductDlcs.Find(p => { return string.Equals(p.ProductInfo.PackageName, inf.PackageName); });
		if(productDlc != null)
		{
			inf.Visible = true;
			m_UpdatedCount++;
		}
	}

	#endregion

	bool IsInCache(ProductDlc dlc)
	{
		bool downloadInProgress = false;
		return IsInCache(dlc, out downloadInProgress);
	}

	/// <summary>
	/// Reads the download package's state; a missing DLC or package counts as not cached and not
	/// downloading.
	/// </summary>
	bool IsInCache(ProductDlc dlc, out bool downloadInProgress)
	{
		downloadInProgress = false;

		if(dlc != null && dlc.dlcPackage != null)
		{
			downloadInProgress = dlc.dlcPackage.isLoadInProgress;
			return dlc.dlcPackage.isCached;
		}

		return false;
	}
}

using System;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// A downloadable product (kit, paint set, sticker set or bundle) under the scene root or the
/// product index loader: its bundle, its "new" flags and the loaded kit or sticker set.
/// </summary>
public sealed class ProductDlc : ProductBase
{
	[Flags]
	public enum E_NewStatus
	{
		None = 0,
		NewInShop = 1 << 0,
		NewInCollection = 1 << 1,
	}

	ProductInfo m_ProductInfo;
	DlcPackage m_DlcPackage;
	bool m_Activate;

	public override ProductInfo ProductInfo
	{
		get { return m_ProductInfo; }
	}

	public E_NewStatus NewStatus { get; set; }

	public bool showInShop { get; set; }

	// waiting in DlcManager's download queue
	public bool pending { get; set; }

	public Model model { get; private set; }

	public StickerSet stickerSet { get; private set; }

	/// <summary>
	/// Loaded assets are put under this object's parent.
	/// </summary>
	public DlcPackage dlcPackage
	{
		get
		{
			if (m_DlcPackage == null)
			{
				int dlcVersion = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.dlcVersion;
				m_DlcPackage = new DlcPackage(DLC.GetProductUrl(dlcVersion, m_ProductInfo), m_ProductInfo.Version, transform.parent.gameObject);
				m_DlcPackage.cachedVersion = GameSave.GetProductCachedVersion(m_ProductInfo.ProductId);
				m_DlcPackage.AssetLoaded += AssetLoaded;
			}
			return m_DlcPackage;
		}
	}

	public void Initialize(ProductInfo info)
	{
		m_ProductInfo = info;
	}

	/// <summary>
	/// Loads the product from the cache, or downloads it, and instantiates its main asset, left
	/// active or not; the asset goes to dlcPackage.AssetLoaded.
	/// </summary>
	public Coroutine Load(bool activate)
	{
		m_Activate = activate;
		return StartCoroutine(dlcPackage._DownloadAssetBundle(true, m_ProductInfo.MainAssetName));
	}

	/// <summary>
	/// Loads one asset of the product's bundle and hands it to loaded (null when missing).
	/// </summary>
	public Coroutine Load(string assetName, Action<Object> loaded, bool instantiate, bool keepBundleLoaded)
	{
		return StartCoroutine(dlcPackage._LoadAsset(assetName, instantiate, keepBundleLoaded, loaded));
	}

	/// <summary>
	/// Queues the download of the product into the cache (DlcManager).
	/// </summary>
	public void Download()
	{
		SingletonMonoBehaviourPersistent<DlcManager>.Instance.Enqueue(this);
	}

	public bool IsNew()
	{
		return NewStatus != E_NewStatus.None;
	}

	public bool IsNew(bool inShop)
	{
		return (NewStatus & (inShop ? E_NewStatus.NewInShop : E_NewStatus.NewInCollection)) != 0;
	}

	public void SetNew(bool isNew)
	{
		NewStatus = isNew ? E_NewStatus.NewInShop | E_NewStatus.NewInCollection : E_NewStatus.None;
	}

	public void ClearNew(bool inShop)
	{
		NewStatus &= ~(inShop ? E_NewStatus.NewInShop : E_NewStatus.NewInCollection);
	}

	void OnDestroy()
	{
		if (m_DlcPackage != null)
		{
			m_DlcPackage.Release(false);
		}
	}

	void AssetLoaded(GameObject parent, Object asset, string url, bool failed)
	{
		if (failed)
		{
			return;
		}
		GameSave.SetProductCachedVersion(m_ProductInfo.ProductId, m_DlcPackage.version);

		GameObject go = asset as GameObject;
		if (go == null)
		{
			return;
		}
		go.SetActive(m_Activate);
		go.transform.parent = parent.transform;
		model = go.GetComponent<Model>();
		stickerSet = go.GetComponent<StickerSet>();
	}
}

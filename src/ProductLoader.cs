/*
 * Loads the downloadable products of one type that the player may use and attaches each loaded
 * asset under this object. Start picks the products and begins loading them, the AssetLoaded
 * handler reparents and activates what arrives, and OnDestroy unsubscribes. m_Products stays null
 * if the index loader or its list is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductLoader : MonoBehaviour {

	public E_ProductType m_ProductType;
	List<ProductDlc> m_Products;

	/// <summary>
	/// True while any selected product that has a package is still loading; false before Start has
	/// picked products.
	/// </summary>
	public bool IsLoadInProgress {
		get {
			if (m_Products == null) return(false);
			for (int i = 0; i < m_Products.Count; i++) {
				if (m_Products[i].dlcPackage != null && m_Products[i].dlcPackage.isLoadInProgress) return(true);
			}
			return(false);
		}
	}

	void Start() {
		if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance == null || SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs == null) return;
		// A product is kept when its type matches and it is purchased, or free and not a gift, or
		// a free gift whose reward the voucher manager reports as owned.
		m_Products = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.FindAll (p => p.ProductInfo.ProductType == m_ProductType &&
			(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsPurchased(p)||
			 (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsFree(p.ProductInfo)&&!SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsGift(p.ProductInfo)) ||
			 (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsFree(p.ProductInfo)&&SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsGift(p.ProductInfo)&& SingletonMonoBehaviourPersistent<VoucherManager> .Instance.RewardOwned(p.ProductInfo.PackageName))
			)
		);
		for (int i = 0; i < m_Products.Count; i++) {
			// Built-in products are neither subscribed nor loaded.
			if (TelrotroUtils.IsBuiltInProduct (m_Products [i].ProductInfo)) {
				continue;
			}
			// The handler is attached before Load so that any AssetLoaded raised during Load
			// reaches it.
			m_Products[i].dlcPackage.AssetLoaded += OnAssetLoaded;
			m_Products[i].Load(false);
		}
	}

	void OnDestroy() {
		if (m_Products == null) return;
		for (int i = 0; i < m_Products.Count; i++) {
			if (m_Products[i].dlcPackage == null) continue;
			m_Products[i].dlcPackage.AssetLoaded -= OnAssetLoaded;
		}
	}

	/// <summary>
	/// Assets that are missing or are not GameObjects are ignored; the rest become active children
	/// of this object.
	/// </summary>
	void OnAssetLoaded(GameObject parent, Object asset, string url, bool failed){
		if(!asset)return;
		GameObject go = asset as GameObject;
		if(!go)return;
		go.transform.parent = transform;
		go.SetActive(true);
	}
}

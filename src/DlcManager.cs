using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads products into the cache one after another, in the order asked, and keeps this
/// session's downloads for the downloads view.
/// </summary>
public sealed class DlcManager : SingletonMonoBehaviourPersistent<DlcManager>
{
	public static event Action<ProductDlc> ProductDownloadStart;
	public static event Action<ProductDlc> ProductDownloadEnd;

	readonly List<ProductDlc> m_Downloads = new List<ProductDlc>();
	bool m_Running;

	/// <summary>
	/// This session's downloads: pending, running, done and failed.
	/// </summary>
	public ProductDlc[] GetDownloadQueue()
	{
		// products of a replaced product index are gone
		m_Downloads.RemoveAll(item => item == null);
		return m_Downloads.ToArray();
	}

	public long GetCacheFreeSpace()
	{
		return Caching.spaceFree;
	}

	public void Enqueue(ProductDlc product)
	{
		if (product.pending || product.dlcPackage.isLoadInProgress)
		{
			return;
		}
		m_Downloads.Remove(product);
		m_Downloads.Add(product);
		product.pending = true;

		if (!m_Running)
		{
			StartCoroutine(DownloadPending());
		}
	}

	IEnumerator DownloadPending()
	{
		m_Running = true;
		ProductDlc product;
		while ((product = m_Downloads.Find(item => item != null && item.pending)) != null)
		{
			product.pending = false;
			if (ProductDownloadStart != null)
			{
				ProductDownloadStart(product);
			}

			yield return StartCoroutine(product.dlcPackage._DownloadAssetBundle(false, null));

			// the bundle is only wanted in the cache
			if (product != null)
			{
				product.dlcPackage.UnloadAssetBundle(false);
			}
			if (ProductDownloadEnd != null)
			{
				ProductDownloadEnd(product);
			}
		}
		m_Running = false;
	}

	protected override void BaseAwake()
	{
	}

	protected override void BaseDestroy()
	{
	}
}

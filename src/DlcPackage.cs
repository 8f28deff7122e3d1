using System;
using System.Collections;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// One asset bundle of the downloadable content: loaded from the engine's cache when that version
/// is there, else downloaded and cached (WWW.LoadFromCacheOrDownload).
/// </summary>
public sealed class DlcPackage
{
	/// <summary>
	/// Raised when a load ends: asset is the loaded (or instantiated) main asset, or null when the
	/// bundle was only loaded (it is then kept in assetBundle) or the load failed.
	/// </summary>
	public event Action<GameObject, Object, string, bool> AssetLoaded;

	GameObject m_Parent;
	WWW m_WWW;

	public DlcPackage(string url, int version, GameObject parent)
	{
		this.url = url;
		this.version = version;
		m_Parent = parent;
		cachedVersion = -1;
	}

	public string url { get; private set; }
	public int version { get; private set; }

	/// <summary>
	/// The version last downloaded, as recorded by the game (GameSave); -1 for none.
	/// </summary>
	public int cachedVersion { get; set; }

	public bool isCached
	{
		get { return cachedVersion == version && Caching.IsVersionCached(url, version); }
	}

	public bool isLoadInProgress { get; private set; }

	// 0 to 100
	public float progress
	{
		get { return m_WWW != null ? m_WWW.progress * 100.0f : (isLoadInProgress ? 0.0f : 100.0f); }
	}

	public float loadStartTime { get; private set; }

	public AssetBundle assetBundle { get; private set; }

	public bool isReady
	{
		get { return assetBundle != null; }
	}

	/// <summary>
	/// Loads the bundle. With instantiate, the main asset (the asset named mainAsset, else the
	/// bundle's main asset) is loaded, instantiated when it is a GameObject, handed to AssetLoaded,
	/// and the bundle is unloaded; without, the bundle stays loaded in assetBundle.
	/// </summary>
	public IEnumerator _DownloadAssetBundle(bool instantiate, string mainAsset)
	{
		yield return LoadBundle();

		if (assetBundle == null)
		{
			RaiseAssetLoaded(null, true);
			yield break;
		}

		if (!instantiate)
		{
			RaiseAssetLoaded(null, false);
			yield break;
		}

		Object asset = LoadAsset(mainAsset, true);
		UnloadAssetBundle(false);
		RaiseAssetLoaded(asset, asset == null);
	}

	/// <summary>
	/// Loads one named asset of the bundle for the caller, without raising AssetLoaded.
	/// </summary>
	public IEnumerator _LoadAsset(string assetName, bool instantiate, bool keepBundleLoaded, Action<Object> loaded)
	{
		yield return LoadBundle();

		Object asset = assetBundle != null ? LoadAsset(assetName, instantiate) : null;
		if (assetBundle != null && !keepBundleLoaded)
		{
			UnloadAssetBundle(false);
		}
		loaded(asset);
	}

	public void UnloadAssetBundle(bool unloadAllLoadedObjects)
	{
		if (assetBundle != null)
		{
			assetBundle.Unload(unloadAllLoadedObjects);
			assetBundle = null;
		}
	}

	/// <summary>
	/// Stops a running download and unloads the bundle.
	/// </summary>
	public void Release(bool unloadAllLoadedObjects)
	{
		if (m_WWW != null)
		{
			m_WWW.Dispose();
			m_WWW = null;
		}
		isLoadInProgress = false;
		UnloadAssetBundle(unloadAllLoadedObjects);
	}

	IEnumerator LoadBundle()
	{
		// one download at a time: a second request waits for the first one's bundle
		while (isLoadInProgress)
		{
			yield return null;
		}
		if (assetBundle != null)
		{
			yield break;
		}

		isLoadInProgress = true;
		loadStartTime = Time.realtimeSinceStartup;
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		m_WWW = www;
		yield return www;

		// released meanwhile
		if (m_WWW != www)
		{
			yield break;
		}

		if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
		{
			assetBundle = www.assetBundle;
			cachedVersion = version;
		}
		else
		{
			Debug.LogWarning("DlcPackage: cannot load " + url + " (version " + version + "): " + www.error);
		}
		www.Dispose();
		m_WWW = null;
		isLoadInProgress = false;
	}

	Object LoadAsset(string assetName, bool instantiate)
	{
		Object asset = string.IsNullOrEmpty(assetName) ? assetBundle.mainAsset : assetBundle.LoadAsset(assetName);
		if (instantiate && asset is GameObject)
		{
			asset = Object.Instantiate(asset);
		}
		return asset;
	}

	void RaiseAssetLoaded(Object asset, bool failed)
	{
		if (AssetLoaded != null)
		{
			AssetLoaded(m_Parent, asset, url, failed);
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The photo studio's sky domes, downloaded as products: each dome of the gameplay settings
/// (GameSettings.Gameplay.Domes) is a bundle of the downloadable content that stays loaded; a kit
/// can show the domes that list it, one at a time.
/// </summary>
public sealed class DomeLoader : SingletonMonoBehaviourPersistent<DomeLoader>
{
	readonly Dictionary<string, DlcPackage> m_Domes = new Dictionary<string, DlcPackage>();
	readonly List<string> m_ShownDomes = new List<string>();
	int m_DomeIndex = -1;
	GameObject m_Dome;

	/// <summary>
	/// Starts loading the domes, once.
	/// </summary>
	public void Init()
	{
		if (m_Domes.Count == 0)
		{
			StartCoroutine(LoadDomes());
		}
	}

	/// <summary>
	/// True when the kit has domes and all of them are loaded.
	/// </summary>
	public bool HasAllDownloaded(string packageName)
	{
		List<string> domes = DomesOf(packageName);
		return domes.Count > 0 && domes.TrueForAll(dome => m_Domes.ContainsKey(dome) && m_Domes[dome].isReady);
	}

	/// <summary>
	/// Shows the kit's first dome.
	/// </summary>
	public bool PrepareDome(string packageName, out GameObject dome)
	{
		ReleaseDome();
		m_ShownDomes.Clear();
		m_ShownDomes.AddRange(DomesOf(packageName).FindAll(name => m_Domes.ContainsKey(name) && m_Domes[name].isReady));
		m_DomeIndex = -1;
		return SwitchDome(out dome);
	}

	/// <summary>
	/// Replaces the shown dome with the kit's next one.
	/// </summary>
	public bool SwitchDome(out GameObject dome)
	{
		dome = null;
		if (m_ShownDomes.Count == 0)
		{
			return false;
		}
		ReleaseDome();
		m_DomeIndex = (m_DomeIndex + 1) % m_ShownDomes.Count;
		m_Dome = (GameObject)Instantiate(m_Domes[m_ShownDomes[m_DomeIndex]].assetBundle.mainAsset);
		m_Dome.SetActive(true);
		dome = m_Dome;
		return true;
	}

	public void ReleaseDome()
	{
		if (m_Dome != null)
		{
			Destroy(m_Dome);
			m_Dome = null;
		}
	}

	List<string> DomesOf(string packageName)
	{
		List<string> domes = new List<string>();
		foreach (GameplaySettings.DomeSpec spec in GameSettings.Gameplay.Domes)
		{
			if (System.Array.IndexOf(spec.SupportedModels, packageName) >= 0)
			{
				domes.Add(spec.DomeName);
			}
		}
		return domes;
	}

	IEnumerator LoadDomes()
	{
		int dlcVersion = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.dlcVersion;
		foreach (GameplaySettings.DomeSpec spec in GameSettings.Gameplay.Domes)
		{
			if (m_Domes.ContainsKey(spec.DomeName))
			{
				continue;
			}
			DlcPackage package = new DlcPackage(DLC.GetUrl(dlcVersion, spec.DomeName + ".unity3d"), dlcVersion, gameObject);
			m_Domes[spec.DomeName] = package;
			yield return StartCoroutine(package._DownloadAssetBundle(false, null));
		}
	}

	protected override void BaseAwake()
	{
	}

	protected override void BaseDestroy()
	{
		ReleaseDome();
		foreach (DlcPackage package in m_Domes.Values)
		{
			package.Release(false);
		}
	}
}

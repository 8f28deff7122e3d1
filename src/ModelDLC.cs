/*
 * Wraps one downloadable model package as a component. Version, package name, main asset name and
 * download url all come from modelInfo. The DlcPackage is built on first access from that url, the
 * version and this object's parent. Load and Download run the package's asset-bundle coroutine on
 * this component, and the package's AssetLoaded event stores the loaded object's Model and parents
 * it under the given object. Enabling or disabling this object also shows or hides the loaded
 * model.
 */
using UnityEngine;
using System;

[Obsolete("ModelDLC has been marked deprecated. Use ProductDlc instead.")]
public class ModelDLC : ProductBase
{
	DlcPackage		m_DlcPackage;

	public ModelDLC() {}

	public int version			{ get { return modelInfo.Version; } }
	public string packageName	{ get { return modelInfo.PackageName; } }
	public string mainAssetName	{ get { return modelInfo.MainAssetName; } }
	public string url			{ get { return DLC.GetProductUrl(GameSave.dlcVersion, modelInfo); } }
    public Model model			{ get; private set; }
    public ModelInfo modelInfo  { get; set; }
	public override ProductInfo ProductInfo { get { return modelInfo; } }
	public DlcPackage dlcPackage
	{
		get
		{
			if(m_DlcPackage == null)
			{
				m_DlcPackage = new DlcPackage(url, version, gameObject.transform.parent.gameObject);
				m_DlcPackage.AssetLoaded += AssetLoaded;
			}
			return m_DlcPackage;
		}
		private set { m_DlcPackage = value; }
	}

	void OnDestroy()
	{
		dlcPackage.Release(false);
		dlcPackage = null;
	}

	void OnEnable()
	{
		if(model)
		{
			model.gameObject.SetActive(true);
		}
	}

	void OnDisable()
	{
		if(model)
		{
			model.gameObject.SetActive(false);
		}
	}

	public Coroutine Load()
	{
		// Load only starts when the package reports it is cached, and then always instantiates;
		// otherwise it returns null instead of a coroutine.
		if(!dlcPackage.isCached)
		{
			return null;
		}
		return StartCoroutine(dlcPackage._DownloadAssetBundle(instantiate:true, mainAsset:mainAssetName));
	}

	public Coroutine Download(bool instantiate)
	{
		// StartCoroutine cannot run on an inactive object, so Download activates the object first.
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		return StartCoroutine(dlcPackage._DownloadAssetBundle(instantiate, mainAsset:mainAssetName));
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////
	// PRIVATE
	//////////////////////////////////////////////////////////////////////////////////////////////////

	private void AssetLoaded(GameObject parent, UnityEngine.Object asset, string url, bool failed)
	{
		if(!asset) { return; }

		var go = asset as GameObject;
		model = go.GetComponent<Model>();
		go.transform.parent = parent.transform;
	}
}

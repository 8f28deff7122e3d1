using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads a bought kit from the product popup (GuiViewPopupProductBase) and, once the bundle is
/// in the cache, sets the PlayerPrefs flag that marks the kit downloaded.
/// </summary>
public class impormodel : MonoBehaviour
{
	public static impormodel ipl;

	// the flag to set; the caller names it right after DonwLoadModel
	public static string downModelPN;

	void Awake()
	{
		ipl = this;
	}

	// file: the kit's bundle file name, e.g. "Fokker.unity3d"
	public void DonwLoadModel(string file)
	{
		StartCoroutine(DownloadModel(file));
	}

	IEnumerator DownloadModel(string file)
	{
		yield return null;
		string flag = downModelPN;

		ProductDlc product = ProductIndexLoader.Instance.productDlcs.Find(item => item.dlcPackage.url.EndsWith("/" + file));
		if (product == null)
		{
			Debug.LogWarning("impormodel: no product has the bundle " + file);
			yield break;
		}

		product.Download();
		while (product != null && (product.pending || product.dlcPackage.isLoadInProgress))
		{
			yield return null;
		}

		if (product != null && product.dlcPackage.isCached)
		{
			PlayerPrefs.SetInt(flag, 1);
		}
	}
}

using UnityEngine;

/// <summary>
/// The price of a bundle in the product popup, closed once the bundle is bought
/// (Plugin_Miririo.BuySuccess).
/// </summary>
public class taozhuangannv : MonoBehaviour
{
	public static taozhuangannv tzgn;

	void Awake()
	{
		tzgn = this;
	}

	public void closeTGprice()
	{
		gameObject.SetActive(false);
	}
}

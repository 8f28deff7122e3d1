using UnityEngine;

/// <summary>
/// A locked set prompt ("NoBuy" of the paint and sticker shops); the one shown last is closed
/// once its set is bought (Plugin_Miririo.BuySuccess).
/// </summary>
public class clearbuy : MonoBehaviour
{
	public static clearbuy clear;

	void OnEnable()
	{
		clear = this;
	}

	public void clearBuy()
	{
		gameObject.SetActive(false);
	}
}

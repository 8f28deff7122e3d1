using UnityEngine;

/// <summary>
/// The buy button of the paint shop's locked paint set prompt ("NoBuy"): buys the set that
/// GuiPaintCategories named.
/// </summary>
public class taozhuang1 : MonoBehaviour
{
	public static string packname;

	void Start()
	{
		GetComponent<GuiButton>().Released = button => Plugin_Miririo.Buy("颜料", null, packname);
	}
}

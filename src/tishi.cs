using UnityEngine;

/// <summary>
/// The photo editor's prompt for a locked photo effect or frame: shows which kind is locked and
/// buys it (the PlayerPrefs key that unlocks it) through Plugin_Miririo.Buy. The prompt object
/// starts active so that this registers, and hides itself.
/// </summary>
public class tishi : MonoBehaviour
{
	public static tishi ti;

	// children of the prompt that tell the kind: "effect", "border"
	public GameObject effect;
	public GameObject border;

	string m_Key;

	void Awake()
	{
		ti = this;
		GetComponentInChildren<GuiButton>().Released = button => Plugin_Miririo.Buy("装饰", null, m_Key);
		gameObject.SetActive(false);
	}

	public void tishi1(string kind, string key)
	{
		m_Key = key;
		effect.SetActive(kind == "effect");
		border.SetActive(kind == "border");
		gameObject.SetActive(true);
	}

	public void tishi2()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Binds its GuiButton's release to showing an interstitial ad, then deactivates the parent object
 * in Start.
 */
using UnityEngine;

public class ShowInterstitialAdButton : MonoBehaviour
{
	private GuiButton   m_button;
	
    void Awake()
    {
        // Start requires a GuiButton on the same object.
        m_button = GetComponent<GuiButton>();
    }
	
	void Start()
	{
		m_button.Released = (GuiButton button) =>
		{
			ShowInterstitialAd();
		};
		
		GameObject parent = transform.parent != null ? transform.parent.gameObject : null;
		if(null != parent)
		{
			parent.SetActive(false);
		}
	}
	
	private void ShowInterstitialAd()
	{
		Advertisement.Instance.ShowInterstitialAd(true);
	}
}

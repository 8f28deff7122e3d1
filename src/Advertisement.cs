/*
 * Gates and shows interstitial ads. ShowInterstitialAd needs at least one of the ChartBoost,
 * m_ALInitialized or m_IAInitialized flags set, a finished tutorial, and a passed next-ad time,
 * which GameSave stores as a string. It then starts one coroutine, which waits for the game model
 * and stops for a model whose product info is not free, unless that product is built-in or a
 * tutorial model. Each static Initialize method runs its body at most once, guarded by a static
 * flag. m_TryingShowAd stops a second coroutine from starting while one is still running.
 */
using UnityEngine;
using System.Collections;

public class Advertisement : MonoBehaviour
{
    private static Advertisement m_Instance = null;
    /// <summary>
    /// Creates a persistent GameObject carrying this component on first access. The setter replaces
    /// the reference, so a later get builds a new object only when it was set to null.
    /// </summary>
    public static Advertisement Instance {
        get {
            if (null == m_Instance) {
                GameObject go = new GameObject("Advertisement");
                DontDestroyOnLoad(go);

                m_Instance = go.AddComponent<Advertisement>();
            }
            return m_Instance;
        }

        set { m_Instance = value; }
    }

    private static bool m_AFInitialized = false;    // appsflyer
    private static bool m_CBInitialized = false;    // chartboost
    private static bool m_ALInitialized = false;    // applovin
    private static bool m_IAInitialized = false;    // innerActive
    private static bool m_TryingShowAd = false;

    public static void InitializeChartboost()
    {
        if (m_CBInitialized) return;

        // ChartBoost is enabled only when its configured weight is at least 0.01. The callback
        // copies the enabled state into InputManager and flushes pending input first when input is
        // switched off.
        ChartBoost.Init(GameSettings.Generic.ChartboostWeight >= 0.01f, (enabled) => 
        {
            if (!enabled) 
            {
                InputManager.FlushInput();
            }

            InputManager.Enabled = enabled;
        });
        
        // Set only after Init returns, so a call that throws leaves the flag false and a later
        // call runs Init again.
        m_CBInitialized = true;
    }

    public static void InitializeAppLovin()
    {
        if (m_ALInitialized) return;

        m_ALInitialized = true;
    }
	
    public static void InitializeAppsFlyer()
    {
		if (m_AFInitialized) return;
		
		// Set before the settings check, so with UseAppsFlyerOnAndroid off, later calls return at
		// the first check without tracking.
		m_AFInitialized = true;
        
        if( !GameSettings.Generic.UseAppsFlyerOnAndroid ) return;
        
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.trackAppLaunch();
	}
	
    /// <summary>
    /// Never returns null: it returns an empty string when tracking is off in settings and when the
    /// SDK returns null.
    /// </summary>
    public static string GetAppsFlyerUID()
    {
        string returnValue = string.Empty;
        
        if( GameSettings.Generic.UseAppsFlyerOnAndroid ) {
            returnValue = AppsFlyer.getAppsFlyerUID();
            if (returnValue==null) returnValue=string.Empty;
        }
        return returnValue;
    }

    public static void InitializeInnerActive()
    {
        if (m_IAInitialized) return ;

        m_IAInitialized = true;
    }
	
    public void ShowInterstitialAd(bool overrideTimeRestriction = false)
    {
        // The AppsFlyer flag plays no part here; one of these three flags must be set.
        if (!m_CBInitialized && 
            !m_ALInitialized && 
            !m_IAInitialized) 
        {
            return;
        }

        if (!Tutorial.Instance.finished)
        {
            return;
        }

        // overrideTimeRestriction skips only the next-ad time check. The m_TryingShowAd guard
        // still applies and is cleared when the coroutine finishes or leaves early.
        if (overrideTimeRestriction || CanShowInterstitialAd())
        {
            if (!m_TryingShowAd)
            {
                m_TryingShowAd = true;
                StartCoroutine(ShowAd_Coroutine());
            }
        }
    }

    private IEnumerator ShowAd_Coroutine()
    {
        bool isChartBoostAvailable = ChartBoost.IsEnabled;
        int loadDelaySeconds = GameSettings.Generic.GetInnerActiveLoadDelay;
        
        // Checks once per frame until Game.Instance.Model is non-null, because the free-model
        // check below reads it.
        yield return StartCoroutine(WaitForModel());
        // The flag must be reset before leaving, otherwise ShowInterstitialAd could never start
        // another coroutine.
        if (!AssemblingFreeModel()) { m_TryingShowAd = false; yield break; }
        
        E_AdvertisementPlatform platformToShowAd = E_AdvertisementPlatform.None;
        // Requests an interstitial into the cache when none is ready, so one can load during the
        // waits below.
        if (isChartBoostAvailable && !ChartBoost.HasCachedInterstitial(null))
        {
            ChartBoost.CacheInterstitial(null);
        }
        if (!isChartBoostAvailable)
        {	// if chartboost is not available skip delay time
            loadDelaySeconds = 0;
        }

        yield return new WaitForSeconds(0.5f);

        // Polls up to five times, two seconds apart, so with no platform chosen the coroutine
        // lasts 0.5 + 5 × 2 = 10.5 seconds. Once a platform is chosen, setting i to 5 ends the
        // loop after this pass's wait, and SetNextAdTime moves the next allowed ad forward before
        // the ad is shown.
        for (int i = 0; i < 5; ++i)
        {
            if (platformToShowAd != E_AdvertisementPlatform.None)
            {
                i = 5;
                SetNextAdTime();
                switch (platformToShowAd)
                {
                    case E_AdvertisementPlatform.Chartboost: ChartBoost.ShowInterstitial(null); break;
                    case E_AdvertisementPlatform.AppLovin: break;
                    case E_AdvertisementPlatform.InnerActive: break;
                }
            }
            
            yield return new WaitForSeconds(2);
        }

        m_TryingShowAd = false;
    }

    private IEnumerator WaitForModel() { 
        while(null == Game.Instance.Model)  yield return null;
    }

    private static bool AssemblingFreeModel() {
        Model model = Game.Instance.Model;
        if(model != null && model.ProductInfo != null) {
            if (TelrotroUtils.IsBuiltInProduct(model.ProductInfo) 
                || TelrotroUtils.IsTutorialModel(model.ProductInfo))
                return true;
            return model.ProductInfo.Free; 
        }
        return true;
    }

    private static bool CanShowInterstitialAd()
    {
        System.DateTime now = System.DateTime.Now;
        System.DateTime nextAdTime = new System.DateTime();

        // Returns true when the stored text cannot be parsed: the FormatException is caught and
        // the result stays true.
        string nextAdTimeAsString = GameSave.NextAdTime;

        bool canShowInterstitialAd = true;
        
        try
        {
            nextAdTime = System.DateTime.Parse(nextAdTimeAsString);
            if (now < nextAdTime)
            {
                Debug.Log("ADS: Next ad " + nextAdTimeAsString);
                // A stored time more than twice the delay ahead is rewritten to now plus one
                // delay. Example: with a 60 second delay, a time 3 minutes ahead becomes 60
                // seconds ahead, so a distant value cannot block ads for longer.
                if (nextAdTime > now + System.TimeSpan.FromSeconds(2.0f * GameSettings.Generic.NextInterstitialAdDelaySeconds))
                {
                    SetNextAdTime();
                }
                canShowInterstitialAd = false;
            }
        }
        catch (System.FormatException)
        {
        }

        return canShowInterstitialAd;
    }

    private static void SetNextAdTime()
    {
        // ToString and the DateTime.Parse in CanShowInterstitialAd both use the current culture.
        GameSave.NextAdTime =
            (System.DateTime.Now + System.TimeSpan.FromSeconds(GameSettings.Generic.NextInterstitialAdDelaySeconds)).ToString();
    }

    private enum E_AdvertisementPlatform
    {
        None = 0,
        Chartboost,
        AppLovin,
        InnerActive,
    }

    private static E_AdvertisementPlatform GetAdvertisementPlatform(bool isChartBoostAvailable, bool isAppLovinAvailable, bool isInnerActiveAvailable)
    {
        // cbWs takes ChartboostWeight only when ChartBoost is available, the weight is at least
        // 0.01 and an interstitial is cached, and 0 otherwise.
        float cbWs = isChartBoostAvailable && 
                     (GameSettings.Generic.ChartboostWeight >= 0.01f) &&
                     ChartBoost.HasCachedInterstitial(null) ?
                     GameSettings.Generic.ChartboostWeight : 0f;
        return E_AdvertisementPlatform.None;
    }
}

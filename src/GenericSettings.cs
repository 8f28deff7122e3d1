using System;
using System.Linq;

/// <summary>
/// Generic settings
/// </summary>
[Serializable]
public class GenericSettings
{
    /// <summary>
    /// Weight of ChartBoost ad
    /// </summary>
    public float ChartboostWeightAndroid;
    /// <summary>
    /// Both platform fields are carried in the cloud JSON, and the unsuffixed getter returns the
    /// Android value.
    /// </summary>
    public float ChartboostWeightIOS;
    public float ChartboostWeight
    {
        get
        {
            return ChartboostWeightAndroid;
        }
    }

    /// <summary>
    /// Weight of AppLovin ad
    /// </summary>
    public float AppLovinWeightAndroid;
    /// <summary>
    /// As with the other weights, the getter below returns the Android field.
    /// </summary>
    public float AppLovinWeightIOS;
    public float AppLovinWeight
    {
        get
        {
            return AppLovinWeightAndroid;
        }
    }
    /// <summary>
    /// Weight of InnerActive ad
    /// </summary>
    public float InnerActiveWeightAndroid;
    /// <summary>
    /// As with the other weights, the getter below returns the Android field.
    /// </summary>
    public float InnerActiveWeightIOS;
    public float InnerActiveWeight
    {
        get
        {
            return InnerActiveWeightAndroid;
        }
    }

    /// <summary>
    /// How long to wait after app launch until new attempts to show interstitial AD 
    /// </summary>
    public float NextInterstitialAdDelaySeconds = 86400.0f;

    /// <summary>
    /// Time in seconds to wait before making next request to InnetActive SDK
    /// </summary>
    public int InnerActiveLoadDelay;

    /// <summary>
    /// This getter returns the same seconds value as InnerActiveLoadDelay.
    /// </summary>
    public int GetInnerActiveLoadDelay
    {
        get
        {
            return InnerActiveLoadDelay;
        }
    }
    
    /// <summary>
    /// Should try to show interstitial when user switches from collection to game mode
    /// </summary>
    public bool TickInterstitialAdOnGameMode;

    /// <summary>
    /// Minimum memory requirement to offer custom background
    /// </summary>
    public int CustomBackgroundRequiredMemoryMB_Android = 1500;
    /// <summary>
    /// Thresholds are in megabytes, with defaults of 1500 for Android and 640 for iOS. The getter
    /// below returns the Android value.
    /// </summary>
    public int CustomBackgroundRequiredMemoryMB_iOS = 640;
    public int CustomBackgroundRequiredMemoryMB
    {
        get
        {
            return CustomBackgroundRequiredMemoryMB_Android;
        }
    }

    /// <summary>
    /// Base URL to custom backgrounds
    /// </summary>
    public string DLCPublicURLRoot = string.Empty;

    /// <summary>
    /// URL to tips and tricks
    /// </summary>
    public string URLTipsAndTricks = string.Empty;

    /// <summary>
    /// URL to contest
    /// </summary>
    public string URLContest = string.Empty;

    /// <summary>
    /// URL to ModelOfTheDay
    /// </summary>
    public string URLModelOfTheDay = string.Empty;

    /// <summary>
    /// Email with world wide contest related topics
    /// </summary>
    public string EmailContest = string.Empty;

    /// <summary>
    /// Email support/help
    /// </summary>
    public string EmailSupport = string.Empty;

    /// <summary>
    /// FB page ID
    /// </summary>
    public string FacebookPageID = string.Empty;

    /// <summary>
    /// FB page name, for slug ( fb://page/<FacebookPageName> )
    /// </summary>
    public string FacebookPageName = string.Empty;

    /// <summary>
    /// Use AppsFlyer on Android devices
    /// </summary>
    public bool UseAppsFlyerOnAndroid;
    /// <summary>
    /// The iOS flag is kept alongside the Android one in the same JSON object.
    /// </summary>
    public bool UseAppsFlyerOnIOS;
}

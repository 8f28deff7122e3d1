/*
 * Keeps four groups of game settings and the user's country code in static fields, filling them
 * from locally stored copies and then refreshing them from the cloud. Any public getter runs Load
 * when its field is still null. Load accepts a stored group only when the same build version wrote
 * it and it carries a cloud version; otherwise it uses a default instance. Load then starts
 * SyncFromCloud as a coroutine. SyncFromCloud sends one batch with the known version numbers,
 * replaces and re-saves each group whose fetched version differs, stores the region code, and
 * raises Changed once if anything was replaced.
 */
using System.Collections;
using System;
using UnityEngine;
using CloudAction;
using Settings = CloudAction.Settings;
using Common = CloudAction.Common;
using LitJson;

/// <summary>
/// Provides access to settings fetched from cloud
/// </summary>
public class GameSettings
{
    /// @cond private

    const long INVALID_VER = -1;
    /// <summary>
    /// Keys inside each stored GlobalSettings record: the build version that wrote it, the cloud
    /// version number, and the settings serialized as JSON.
    /// </summary>
    const string APP_VER = "appVersion";
    const string VERSION = "version";
    const string DATA = "data";

    /// <summary>
    /// Names passed to GlobalSettings.Load: one stored record per settings group, plus one for the
    /// user's country.
    /// </summary>
    const string GENERIC_FILE = "generic";
    const string GAMEPLAY_FILE = "gameplay";
    const string SHOP_FILE = "shop";
    const string SOCIAL_FILE = "social";
    const string USER_FILE = "user";
    /// <summary>
    /// Key and fallback value for the country code in the user record; the fallback is also stored
    /// when the region service answers "ZZ".
    /// </summary>
    const string COUNTRY = "country";
    const string INVALID_COUNTRY_CODE = "O1";

    /// <summary>
    /// Cached settings objects. They are null until Load runs, which fills each with either stored
    /// data or a default instance.
    /// </summary>
    static GenericSettings m_GenericSettings;
    static GameplaySettings m_GameplaySettings;
    static ShopSettings m_ShopSettings;
    static SocialSettings m_SocialSettings;
    static string m_CountryCode;

    /// <summary>
    /// Cloud version of each cached group, sent with the fetch request and compared against the
    /// fetched version. It stays INVALID_VER until a usable stored copy or a fetched one supplies a
    /// number.
    /// </summary>
    static long m_GenericVersion = INVALID_VER;
    static long m_GameplayVersion = INVALID_VER;
    static long m_ShopVersion = INVALID_VER;
    static long m_SocialVersion = INVALID_VER;

    /// @endcond 

    /// <summary>
    /// Current <see cref="GenericSettings"/>
    /// </summary>
    public static GenericSettings Generic
    {
        // Loads lazily on first access. The other getters repeat this pattern, so whichever one is
        // read first triggers loading of every group.
        get
        {
            if (m_GenericSettings == null)
                Load();
            return m_GenericSettings;
        }
    }

    /// <summary>
    /// Current <see cref="GameplaySettings"/>
    /// </summary>
    public static GameplaySettings Gameplay
    {
        get
        {
            if (m_GameplaySettings == null)
                Load();
            return m_GameplaySettings;
        }
    }

    /// <summary>
    /// Current <see cref="ShopSettings"/>
    /// </summary>
    public static ShopSettings Shop
    {
        get
        {
            if (m_ShopSettings == null)
                Load();
            return m_ShopSettings;
        }
    }

    /// <summary>
    /// Current <see cref="SocialSettings"/>
    /// </summary>
    public static SocialSettings Social
    {
        get
        {
            if (m_SocialSettings == null)
                Load();
            return m_SocialSettings;
        }
    }

    /// <summary>
    /// Country code of current user
    /// </summary>
    public static string CountryCode
    {
        get
        {
            if (m_CountryCode == null)
                Load();
            return m_CountryCode;
        }
    }

    /// <summary>
    /// Is settings synchronized with cloud?
    /// </summary>
    public static bool IsSynchronized
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Event fired when settings are changed from cloud
    /// </summary>
    public static event Action Changed;

    /// <summary>
    /// Loads last known settings that are not invalidated by cloud response
    /// </summary>
    public static void Load()
    {
        // don't overwrite loaded settings
        if (m_GenericSettings != null &&
            m_ShopSettings != null &&
            m_GameplaySettings != null &&
            m_SocialSettings != null)
            return;

        // load
        string INVALID_VER_STR = INVALID_VER.ToString();

        // generic
        GlobalSettings load_generic = GlobalSettings.Load(GENERIC_FILE);
        // A stored record counts only when its appVersion equals the running build's version, so
        // records written by another build are set aside in favour of defaults.
        string version = load_generic.GetString(APP_VER, string.Empty);
        bool isUsable = BuildInfo.Version.Version().Equals(version);
        if (isUsable)
        {
            // A missing version key yields INVALID_VER_STR, which parses back to -1 and marks the
            // record unusable; a stored "42", for example, sets m_GenericVersion to 42 and lets
            // the data be read.
            m_GenericVersion = long.Parse(load_generic.GetString(VERSION, INVALID_VER_STR));
            isUsable = m_GenericVersion != INVALID_VER;
            if (isUsable)
            {
                string str = load_generic.GetString(DATA, null);
                try
                {
                    // Deserializes the stored JSON; a parse failure is caught and switches the
                    // group to defaults instead of stopping the load.
                    m_GenericSettings = JsonMapper.ToObject<GenericSettings>(str);
                }
                catch (Exception)
                {
                    isUsable = false;
                }
            }
        }
        // Reached when the build differs, the version is missing or the JSON failed; each of those
        // cases ends with a default instance.
        if (!isUsable)
            m_GenericSettings = new GenericSettings();


        // gameplay
        GlobalSettings loaded_gameplay = GlobalSettings.Load(GAMEPLAY_FILE);
        // Same three checks as for generic: matching build version, present cloud version,
        // parseable JSON.
        version = loaded_gameplay.GetString(APP_VER, string.Empty);
        isUsable = BuildInfo.Version.Version().Equals(version);
        if (isUsable)
        {
            m_GameplayVersion = long.Parse(loaded_gameplay.GetString(VERSION, INVALID_VER_STR));
            isUsable = m_GameplayVersion != INVALID_VER;
            if (isUsable)
            {
                string str = loaded_gameplay.GetString(DATA, null);
                try
                {
                    m_GameplaySettings = JsonMapper.ToObject<GameplaySettings>(str);
                }
                catch (Exception)
                {
                    isUsable = false;
                }
            }
        }
        if (!isUsable)
            m_GameplaySettings = new GameplaySettings();

        // shop
        GlobalSettings loaded_shop = GlobalSettings.Load(SHOP_FILE);
        version = loaded_shop.GetString(APP_VER, string.Empty);
        isUsable = BuildInfo.Version.Version().Equals(version);
        if (isUsable)
        {
            m_ShopVersion = long.Parse(loaded_shop.GetString(VERSION, INVALID_VER_STR));
            isUsable = m_ShopVersion != INVALID_VER;
            if (isUsable)
            {
                string str = loaded_shop.GetString(DATA, null);
                try
                {
                    m_ShopSettings = JsonMapper.ToObject<ShopSettings>(str);
                }
                catch (Exception)
                {
                    isUsable = false;
                }
            }
        }
        if (!isUsable)
            m_ShopSettings = new ShopSettings();

        // social
        GlobalSettings loaded_social = GlobalSettings.Load(SOCIAL_FILE);
        version = loaded_social.GetString(APP_VER, string.Empty);
        isUsable = BuildInfo.Version.Version().Equals(version);
        if (isUsable)
        {
            m_SocialVersion = long.Parse(loaded_social.GetString(VERSION, INVALID_VER_STR));
            isUsable = m_SocialVersion != INVALID_VER;
            if (isUsable)
            {
                string str = loaded_social.GetString(DATA, null);
                try
                {
                    m_SocialSettings = JsonMapper.ToObject<SocialSettings>(str);
                }
                catch (Exception)
                {
                    isUsable = false;
                }
            }
        }
        if (!isUsable)
            m_SocialSettings = new SocialSettings();


        // user
        GlobalSettings loaded_user = GlobalSettings.Load(USER_FILE);
        // The country code needs no version check; a missing key gives INVALID_COUNTRY_CODE.
        m_CountryCode = loaded_user.GetString(COUNTRY, INVALID_COUNTRY_CODE);
        // The loaded records are handed to the coroutine so fetched data is written back into the
        // same objects and saved. Each Load that gets past the early return starts another sync.
        Coroutines.Start(SyncFromCloud(load_generic, loaded_gameplay, loaded_shop, loaded_social, loaded_user));
    }

    // synchronize cloud settings and request user region code
    static IEnumerator SyncFromCloud(
        GlobalSettings currentGeneric,
        GlobalSettings currentGameplay,
        GlobalSettings currentShop,
        GlobalSettings currentSocial,
        GlobalSettings currentUser)
    {
        // All five requests go out together in one batch.
        Batch api = new Batch("settings", -1f, 5);
        // Each fetch carries the version already held, so a cloud version that matches it leaves
        // that group untouched below.
        Settings.Fetch<GenericSettings> generic = new Settings.Fetch<GenericSettings>(m_GenericVersion);
        Settings.Fetch<GameplaySettings> gameplay = new Settings.Fetch<GameplaySettings>(m_GameplayVersion);
        Settings.Fetch<ShopSettings> shop = new Settings.Fetch<ShopSettings>(m_ShopVersion);
        Settings.Fetch<SocialSettings> social = new Settings.Fetch<SocialSettings>(m_SocialVersion);
        Common.GetRegionInfo regionInfo = new Common.GetRegionInfo();

        // BreakAllOnError is cleared on every request, and each result is checked on its own
        // below, so one group can update while another fails.
        generic.BreakAllOnError = gameplay.BreakAllOnError = shop.BreakAllOnError = social.BreakAllOnError = regionInfo.BreakAllOnError = false;

        api.Add(generic);
        api.Add(gameplay);
        api.Add(shop);
        api.Add(social);
        api.Add(regionInfo);

        // Suspends the coroutine until the batch finishes; nothing below runs before that.
        yield return api.SendQueuedExt();

        bool changed = false;

        // A group is replaced only when its request succeeded, returned a different version and
        // carried settings. For example, held version 7 and fetched 8 replaces it, while fetched 7
        // keeps the cached copy.
        if(generic.IsSuccess && generic.Version != m_GenericVersion && generic.Settings != null)
        {
            changed = true;
            m_GenericSettings = generic.Settings;
            m_GenericVersion = generic.Version;
            // Writing the running build's version makes the next Load accept this record; a build
            // with another version will ignore it and start from defaults.
            currentGeneric.SetString(APP_VER, BuildInfo.Version.Version());
            currentGeneric.SetString(VERSION, generic.Version.ToString());
            // The data is stored re-serialized from the fetched object, in the JSON form that Load
            // reads back with JsonMapper.
            currentGeneric.SetString(DATA, JsonMapper.ToJson(m_GenericSettings));
            currentGeneric.Save();
            // Only the generic group is logged after a sync.
            Debug.Log("CLOUD SYNC - GenericSettings:" + JsonMapper.ToJson(m_GenericSettings));
        }

        // Gameplay, shop and social follow the same replace-and-save steps as generic.
        if (gameplay.IsSuccess && gameplay.Version != m_GameplayVersion && gameplay.Settings != null)
        {
            changed = true;
            m_GameplaySettings = gameplay.Settings;
            m_GameplayVersion = gameplay.Version;
            currentGameplay.SetString(APP_VER, BuildInfo.Version.Version());
            currentGameplay.SetString(VERSION, gameplay.Version.ToString());
            currentGameplay.SetString(DATA, JsonMapper.ToJson(m_GameplaySettings));
            currentGameplay.Save();
        }

        if (shop.IsSuccess && shop.Version != m_ShopVersion && shop.Settings != null)
        {
            changed = true;
            m_ShopSettings = shop.Settings;
            m_ShopVersion = shop.Version;
            currentShop.SetString(APP_VER, BuildInfo.Version.Version());
            currentShop.SetString(VERSION, shop.Version.ToString());
            currentShop.SetString(DATA, JsonMapper.ToJson(m_ShopSettings));
            currentShop.Save();
        }

        if(social.IsSuccess && social.Version != m_SocialVersion && social.Settings != null)
        {
            changed = true;
            m_SocialSettings = social.Settings;
            m_SocialVersion = social.Version;
            currentSocial.SetString(APP_VER, BuildInfo.Version.Version());
            currentSocial.SetString(VERSION, social.Version.ToString());
            currentSocial.SetString(DATA, JsonMapper.ToJson(m_SocialSettings));
            currentSocial.Save();
        }

        // A failed region request leaves the cached country code and the user record as they were.
        if(regionInfo.IsSuccess)
        {
            // Compares the raw response with the cached code before "ZZ" is mapped, so a "ZZ"
            // answer while INVALID_COUNTRY_CODE is cached still counts as a change.
            changed |= !regionInfo.CoutryCode.Equals(m_CountryCode);
            // A response of "ZZ" is stored as INVALID_COUNTRY_CODE; any other code is stored as
            // received.
            m_CountryCode = "ZZ".Equals(regionInfo.CoutryCode) ? INVALID_COUNTRY_CODE : regionInfo.CoutryCode;
            currentUser.SetString(COUNTRY, m_CountryCode);
            currentUser.Save();
        }

        // Changed fires at most once per sync, after all groups and the country code have been
        // updated, so listeners see the whole new set.
        if (Changed != null && changed)
            Changed();
    }
}

/*
 * Text database provider that loads the default provider's records, then appends records from text
 * assets supplied by statically registered delegates, and downloads language texts from the cloud
 * in a coroutine. The delegate list is static, so every instance shares it and registrations last
 * until it is cleared.
 */
using System;
using System.Collections;

using UnityEngine;

public sealed class TextDatabaseTelrotroDataProvider : TextDatabaseCloudDataProviderBase
{
    static private FastList<TextDatabaseAssetDelegate> m_TextAssetDelegates = new FastList<TextDatabaseAssetDelegate>();

    public TextDatabaseTelrotroDataProvider(bool storeDiffOnly)
        : base(storeDiffOnly)
    { }

    protected override bool GetRecords(RuntimePlatform platform, GameLanguage language,
        bool preloadDefaultLanguage, out TextDatabase.Record[] records)
    {
        // On failure the list stays empty, so records comes back as an empty array; the return
        // value reflects only the default provider, not the delegate pass.
        FastList<TextDatabase.Record> recordList = new FastList<TextDatabase.Record>();
        bool result = TextDatabase.DefaultDataProvider.GetRecords(platform, language,
            preloadDefaultLanguage, out records);
        if (result)
        {
            recordList.AddRange(records);
            ProcessTextAssetDelegates(platform, language, preloadDefaultLanguage, ref recordList);
        }
        records = recordList.ToArray();
        return result;
    }

    /// <summary>
    /// Downloads the texts of the language from the cloud.
    /// </summary>
    protected override Coroutine FetchRecords(string id, long crc, Action<TextDatabase.Record[], long> callback)
    {
        return Coroutines.Start(FetchRecordsCoroutine(id, crc, callback));
    }

    #region Public Functions
    /// <summary>
    /// Adds a callback to the currently registered callbacks.
    /// </summary>
    /// <param name="del">The callback to register.</param>
    static public bool RegisterTextAssetDelegate(TextDatabaseAssetDelegate del)
    {
        // Returns true only when a new non-null delegate was added; duplicates are rejected.
        if (del == null)
        {
            return false;
        }
        else if (m_TextAssetDelegates.Contains(del))
        {
            return false;
        }
        m_TextAssetDelegates.Add(del);
        return true;
    }

    /// <summary>
    /// Removes a callback from the currently registered callbacks.
    /// </summary>
    /// <param name="del">The callback to remove.</param>
    static public bool UnregisterTextAssetDelegate(TextDatabaseAssetDelegate del)
    {
        // Returns false for null or for a delegate that is not registered.
        if (del == null)
        {
            return false;
        }
        else if (m_TextAssetDelegates.Contains(del) == false)
        {
            return false;
        }
        m_TextAssetDelegates.Remove(del);
        return true;
    }

    static public void ClearTextAssetDelegates()
    {
        m_TextAssetDelegates.Clear();
    }
    #endregion

    #region Private Functions
    private IEnumerator FetchRecordsCoroutine(string id, long crc, Action<TextDatabase.Record[], long> callback)
    {
        var action = new CloudAction.Translations.Download(id, crc, -1f, 5, null);

        // After the send finishes, the callback receives the downloaded records and CRC; a null
        // callback is skipped.
        yield return action.SendImmediateExt();

        if (callback != null)
        {
            callback(action.Records, action.CRC);
        }
    }

    private bool ProcessTextAssetDelegates(RuntimePlatform inPlatform,
        GameLanguage inLanguage, bool preloadDefaultLanguage, ref FastList<TextDatabase.Record> inList)
    {
        // The four postfixes decide recordOnly for ProcessTextAsset: it is true when the platform
        // postfix equals the generic one, the asset is null, or the asset's name lacks the
        // platform-specific postfix.
        string defaultPostfix, platformPostfix, languagePostfix, platformLanguagePostfix;
        TextDatabaseUtility.GetFilePostfix(out defaultPostfix);
        TextDatabaseUtility.GetFilePostfix(inPlatform, out platformPostfix);
        TextDatabaseUtility.GetFilePostfix(inLanguage, out languagePostfix);
        TextDatabaseUtility.GetFilePostfix(inPlatform, inLanguage, out platformLanguagePostfix);
        bool hasNoError = true;
        for (int i = 0; i < m_TextAssetDelegates.Count; i++)
        {
            var del = m_TextAssetDelegates[i];

            // When preloading, each delegate's English asset is processed first, so its records
            // precede those of the requested language; a failure here stops the loop and makes the
            // method return false.
            if (preloadDefaultLanguage)
            {
                var defaultTA = del(inPlatform, GameLanguage.English);
                bool recordOnly = (platformPostfix == defaultPostfix) || defaultTA == null || !defaultTA.name.FastEndsWith(platformPostfix);
                if (TextDatabaseUtility.ProcessTextAsset(
                    defaultTA, inList, recordOnly) == false)
                {
                    hasNoError = false;
                    break;
                }
            }

            // With preloading on and English requested, English was already handled above, so the
            // second lookup is skipped.
            if (!(preloadDefaultLanguage &&
                inLanguage == GameLanguage.English))
            {
                var ta = del(inPlatform, inLanguage);
                bool recordOnly;
                if (!preloadDefaultLanguage)
                {
                    recordOnly = (platformLanguagePostfix == languagePostfix) || ta == null || !ta.name.FastEndsWith(platformLanguagePostfix);
                }
                else
                {
                    // While preloading, the requested language is always processed with recordOnly
                    // false.
                    recordOnly = false;
                }

                if (!TextDatabaseUtility.ProcessTextAsset(ta, inList, recordOnly))
                {
                    // Without preloading, a failed language asset falls back to the English one,
                    // processed with recordOnly true; a failure there does not change the return
                    // value.
                    if (!preloadDefaultLanguage)
                    {
                        ta = del(inPlatform, GameLanguage.English);
                        recordOnly = (platformPostfix == defaultPostfix) || ta == null || !ta.name.FastEndsWith(platformPostfix);
                        bool result = TextDatabaseUtility.ProcessTextAsset(
                            ta, inList, true);
                    }
                }
            }
        }
        return hasNoError;
    }
    #endregion
}

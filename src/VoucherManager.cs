/*
 * Tracks stars earned by completing expert models and, once three stars are achieved, unlocks a
 * random free voucher product. It mirrors all of this state into GameSave and into a Play Games
 * cloud slot. Public calls change the cached arrays and counters, write them to GameSave, then
 * push an encoded snapshot through UpdateCloudData. SyncVouchers pulls the cloud snapshot, which
 * DecodeData merges when it is newer. GPGManager callbacks raise DataUpdated and DataSynced, whose
 * handlers clear the in-progress flags, so those flags stay set until the platform reports back.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class VoucherManager : SingletonMonoBehaviourPersistent<VoucherManager>
{
    /// <summary>
    /// Cloud key for the voucher snapshot; success callbacks for any other key are ignored.
    /// </summary>
    public const int VOUCHER_CLOUD_ID = 1;

    /// <summary>
    /// Raised with the unlocked product's package name, or with an empty string when three stars
    /// are reached but no free voucher product is left to unlock.
    /// </summary>
    public Action<string> NewModelUnlocked;

    /// <summary>
    /// Both are invoked without null checks; BaseAwake subscribes the flag handlers, so they are
    /// non-null while the component lives.
    /// </summary>
    public Action<bool> DataSynced;
    public Action<bool> DataUpdated;

    /// <summary>
    /// Stars needed for one unlock; RewardSeen spends exactly this many.
    /// </summary>
    private const int STARS_UCOUNT = 3;

    /// <summary>
    /// The encoded layout is timestamp@total@achieved@completed@unlocked, with each model list
    /// joined by '%'; SEPARED_COUNT is the number of '@' fields.
    /// </summary>
    private const char PNAME_SEPARATOR = '%';
    private const char DATA_SEPARATOR = '@';

    private const int SEPARED_COUNT = 5;
    /// <summary>
    /// Length of the yyyyMMddHHmmssffff stamp: 4+2+2+2+2+2+4 = 18 characters.
    /// </summary>
    private const int TIMESTAMP_LENGTH = 18;

    /// <summary>
    /// True when the last upload succeeded; it starts true, so the parameterless UpdateVouchers
    /// stays idle until an upload has been attempted.
    /// </summary>
    private bool m_Updated;
    private bool m_Synced;

    private bool m_SyncInProgress;
    private bool m_UpdateInProgress;

    private string[] m_CompleteExpertModels;
    private string[] m_UnlockedModels;

    private string m_LocalTimestamp;
    private string m_CloudTimestamp;

    public int AchievedStars { get; private set; }
    public int TotalStars { get; private set; }

    public string[] UnlockedModels
    {
        get { return m_UnlockedModels; }
    }

    protected override void BaseAwake()
    {
        DataUpdated += OnDataUpdated;
        DataSynced += OnDataSynced;

        RegisterCloudCallbacks();

        m_Updated = true;
        m_Synced = false;

        m_SyncInProgress = false;

        // Cached state is loaded once here; afterwards the fields are the working copy and
        // GameSave is rewritten after each change.
        m_CompleteExpertModels = GameSave.CompletedExperdModels;
        m_UnlockedModels = GameSave.UnlockedModels;

        AchievedStars = GameSave.AchievedStars;
        TotalStars = GameSave.TotalStars;

        m_LocalTimestamp = GameSave.LocalTimestamp;
        m_CloudTimestamp = GameSave.CloudTimestamp;
    }

    protected override void BaseDestroy()
    {
        DataUpdated -= OnDataUpdated;
        DataSynced -= OnDataSynced;

        UnregisterCloudCallbacks();
    }

    public void SyncVouchers()
    {
        // Once a load has succeeded no further loads are made; a failed load clears
        // m_SyncInProgress and leaves m_Synced false, so the call can be retried.
        if (m_Synced)
            return;

        if (m_SyncInProgress)
            return;

        m_SyncInProgress = true;

        SyncCloudData();
    }

    /// <summary>
    /// Records pName as a completed expert model, awards a star and uploads; returns false without
    /// changes when the name is empty or already recorded, or while three or more stars are still
    /// unspent.
    /// </summary>
    public bool UpdateVouchers(string pName)
    {
        if (AchievedStars >= STARS_UCOUNT)
            return false;

        if (String.IsNullOrEmpty(pName))
            return false;

        string completedExpert = Array.Find(m_CompleteExpertModels, (item) => { return String.Equals(item, pName); });
        if (completedExpert != null)
            return false;

        // The list grows by copying into an array one longer, e.g. 2 names become 3 with pName
        // last.
        int length = m_CompleteExpertModels.Length;

        string[] clone = new string[length + 1];

        Array.Copy(m_CompleteExpertModels, clone, length);

        clone[length] = pName;

        m_CompleteExpertModels = clone;

        GameSave.CompletedExperdModels = m_CompleteExpertModels;

        CheckAchievedStars();

        UpdateCloudData();

        return true;
    }

    /// <summary>
    /// Retries the upload only when the last one did not report success and neither an upload nor a
    /// sync is pending.
    /// </summary>
    public void UpdateVouchers()
    {
        if (m_Updated || m_UpdateInProgress || m_SyncInProgress)
            return;

        UpdateCloudData();
    }

    /// <summary>
    /// Spends three stars once the named model is in the unlocked list, e.g. 4 achieved stars
    /// become 1; with fewer than three, nothing is saved or uploaded.
    /// </summary>
    public void RewardSeen(string pName)
    {
        if (String.IsNullOrEmpty(pName))
            return;

        string unlocked = Array.Find(m_UnlockedModels, (item) => { return String.Equals(item, pName); });
        if (unlocked == null)
            return;

        if (AchievedStars >= STARS_UCOUNT)
        {
            AchievedStars -= STARS_UCOUNT;
        }
        else
        {
            return;
        }

        GameSave.AchievedStars = AchievedStars;

        UpdateCloudData();
    }

    public bool RewardOwned(string pName)
    {
        if (String.IsNullOrEmpty(pName))
            return false;

        string unlocked = Array.Find(m_UnlockedModels, (item) => { return String.Equals(item, pName); });

        return unlocked == null ? false : true;
    }

    /// <summary>
    /// Failures are reported for any key, unlike the success callbacks, which check the key.
    /// </summary>
    private void UploadFailedEvent(string d)
    {
        DataUpdated(false);
    }

    private void UploadSuccessEvent(int k, string d)
    {
        if (k != VOUCHER_CLOUD_ID)
            return;

        DataUpdated(true);
    }

    private void LoadFailedEvent(string d)
    {
        DataSynced(false);
    }

    private void LoadSuccessEvent(int k, string d)
    {
        if (k != VOUCHER_CLOUD_ID)
            return;

        // The loaded snapshot is merged before the sync is reported as done.
        DecodeData(d);

        DataSynced(true);
    }

    /// <summary>
    /// Adopts the cloud snapshot only when its stamp is newer than the last adopted cloud stamp and
    /// differs from the local stamp; an empty stored cloud stamp makes CompareTimestamps fail, so
    /// nothing is merged.
    /// </summary>
    private void DecodeData(string data)
    {
        if (String.IsNullOrEmpty(data))
            return;

        string[] splitted = data.Split(DATA_SEPARATOR);
        if (splitted == null)
            return;

        if (splitted.Length < SEPARED_COUNT)
            return;

        // CompareTimestamps yields 1 when the stored stamp is older than the cloud one, 0 when
        // they are equal and -1 when it is newer.
        long timestampC;
        if (!CompareTimestamps(m_CloudTimestamp, splitted[0], out timestampC))
            return;

        long timestampL;
        if (!CompareTimestamps(m_LocalTimestamp, splitted[0], out timestampL))
            return;

        if (timestampC > 0 && timestampL != 0)
        {
            int starsTotal;
            if (!Int32.TryParse(splitted[1], out starsTotal))
                return;

            int starsAchieved;
            if (!Int32.TryParse(splitted[2], out starsAchieved))
                return;

            // An empty list field splits into one empty string, so these lengths are at least 1.
            string[] completed = splitted[3].Split(PNAME_SEPARATOR);
            if (completed == null)
                return;

            string[] unlocked = splitted[4].Split(PNAME_SEPARATOR);
            if (unlocked == null)
                return;

            // Any difference in counters or model lists counts as a conflict; total stars and list
            // lengths are compared only when the cloud values are positive.
            if ((starsTotal != TotalStars && starsTotal > 0) ||
                (completed.Length != m_CompleteExpertModels.Length && completed.Length > 0) ||
                (unlocked.Length != m_UnlockedModels.Length && unlocked.Length > 0) ||
                (starsAchieved != AchievedStars) ||
                !Array.TrueForAll(m_CompleteExpertModels, (item) => { return Array.Exists(completed, (newItem) => { return string.Equals(newItem, item); }); }) ||
                !Array.TrueForAll(m_UnlockedModels, (item) => { return Array.Exists(unlocked, (newItem) => { return string.Equals(newItem, item); }); }))
            {
                // With local progress present, the player chooses: accepting replaces local state
                // with the cloud snapshot, declining overwrites the cloud with local state.
                // Without local progress, the cloud state is adopted silently.
                if (TotalStars > 0 || m_CompleteExpertModels.Length > 0)
                {
                    GuiViewPopupAppCloudSynced appCloudSyncedPopup = GuiFrontendTelrotro.ShowScreen<GuiViewPopupAppCloudSynced>();
                    if (appCloudSyncedPopup != null)
                        appCloudSyncedPopup.WaitForUserResponse += (bool state) =>
                        {
                            if (state)
                                SyncAll(starsTotal, starsAchieved, completed, unlocked, splitted[0]);
                            else
                                UpdateCloudData();
                        };
                }
                else
                    SyncAll(starsTotal, starsAchieved, completed, unlocked, splitted[0]);
            }
        }
    }

    /// <summary>
    /// Replaces every counter and list with the given values and persists them; stamp becomes the
    /// last adopted cloud stamp, so the same snapshot is not merged again.
    /// </summary>
    private void SyncAll(int tstars, int astars, string[] compmods, string[] unmod, string stamp)
    {
        int k = tstars;
        TotalStars = k;
        GameSave.TotalStars = k;

        k = astars;
        AchievedStars = k;
        GameSave.AchievedStars = k;

        m_CompleteExpertModels = new string[compmods.Length];
        Array.Copy(compmods, m_CompleteExpertModels, compmods.Length);
        GameSave.CompletedExperdModels = m_CompleteExpertModels;

        m_UnlockedModels = new string[unmod.Length];
        Array.Copy(unmod, m_UnlockedModels, unmod.Length);
        GameSave.UnlockedModels = m_UnlockedModels;

        m_CloudTimestamp = stamp;
        GameSave.CloudTimestamp = m_CloudTimestamp;

        DataSynced(true);
    }

    /// <summary>
    /// Also refreshes the local stamp, so each upload carries its encoding time; e.g. total 4,
    /// achieved 1, completed a and b, unlocked c gives stamp@4@1@a%b@c.
    /// </summary>
    private string EncodeData()
    {
        GameSave.LocalTimestamp = m_LocalTimestamp = GetTimestamp(DateTime.UtcNow);

        return String.Format("{0}{5}{1}{5}{2}{5}{3}{5}{4}",
            m_LocalTimestamp.ToString(),
            TotalStars.ToString(),
            AchievedStars.ToString(),
            String.Join(PNAME_SEPARATOR.ToString(), m_CompleteExpertModels),
            String.Join(PNAME_SEPARATOR.ToString(), m_UnlockedModels),
            DATA_SEPARATOR
        );
    }

    /// <summary>
    /// Adds a star to both counters; at three or more achieved stars it tries to unlock one random
    /// free voucher product that is not unlocked yet.
    /// </summary>
    private void CheckAchievedStars()
    {
        ++AchievedStars;

        int k = ++TotalStars;
        GameSave.TotalStars = k;

        if (AchievedStars >= STARS_UCOUNT)
        {
            // Without the product index, the stars are saved and nothing unlocks; the count stays
            // at three or more, so UpdateVouchers(pName) refuses models until RewardSeen spends
            // them.
            if (!ProductIndexLoader.Instance.isFullyLoaded)
            {
                GameSave.AchievedStars = AchievedStars;
                return;
            }

            System.Collections.Generic.List<ProductInfo> productVouchers = ProductIndexLoader.Instance.productInfo.FindAll((item) =>
            {
                return item.HasVoucher && item.Free;
            });

            System.Collections.Generic.List<ProductInfo> unlockableVouchers = productVouchers.FindAll((item) =>
            {
                return Array.Find(m_UnlockedModels, (unlocked) => { return String.Equals(unlocked, item.PackageName); }) == null;
            });

            if (unlockableVouchers.Count > 0)
            {
                ProductInfo product = null;

                if (unlockableVouchers.Count > 1)
                {
                    // Random.Range with int arguments excludes the upper bound, so any index from
                    // 0 to Count - 1 can be picked.
                    int productIndex = UnityEngine.Random.Range(0, unlockableVouchers.Count);

                    product = unlockableVouchers[productIndex];
                }
                else
                {
                    product = unlockableVouchers[0];
                }

                int length = m_UnlockedModels.Length;

                string[] clone = new string[length + 1];

                Array.Copy(m_UnlockedModels, clone, length);

                clone[length] = product.PackageName;

                m_UnlockedModels = clone;

                GameSave.UnlockedModels = m_UnlockedModels;

                if (NewModelUnlocked != null)
                    NewModelUnlocked(product.PackageName);

                PersistentInfo.Instance.openGiftPopup = true;
                PersistentInfo.Instance.giftedProduct = product.PackageName;
            }
            else
            {
                if (NewModelUnlocked != null)
                    NewModelUnlocked(String.Empty);
            }
        }

        GameSave.AchievedStars = AchievedStars;
    }

    private void KeyValueStoreDidChangeEvent(List<object> v)
    {

    }

    private void RegisterCloudCallbacks()
    {
        GPGManager.updateCloudDataForKeyFailedEvent += UploadFailedEvent;
        GPGManager.updateCloudDataForKeySucceededEvent += UploadSuccessEvent;

        GPGManager.loadCloudDataForKeyFailedEvent += LoadFailedEvent;
        GPGManager.loadCloudDataForKeySucceededEvent += LoadSuccessEvent;
    }

    private void UnregisterCloudCallbacks()
    {
        GPGManager.updateCloudDataForKeyFailedEvent -= UploadFailedEvent;
        GPGManager.updateCloudDataForKeySucceededEvent -= UploadSuccessEvent;

        GPGManager.loadCloudDataForKeyFailedEvent -= LoadFailedEvent;
        GPGManager.loadCloudDataForKeySucceededEvent -= LoadSuccessEvent;
    }

    /// <summary>
    /// Marks an upload as pending; when signed out, only the local stamp is refreshed and the
    /// update is reported as successful at once.
    /// </summary>
    private void UpdateCloudData()
    {
        m_UpdateInProgress = true;

        if (PlayGameServices.isSignedIn())
        {
            m_Updated = false;

            string data = EncodeData();

            // The snapshot is set for the key first, then the upload is requested; its result
            // arrives through the GPGManager callbacks.
            PlayGameServices.setStateData(data, VOUCHER_CLOUD_ID);
            PlayGameServices.updateCloudDataForKey(VOUCHER_CLOUD_ID, true);
        }
        else
        {
            GameSave.LocalTimestamp = m_LocalTimestamp = GetTimestamp(DateTime.UtcNow);

            DataUpdated(true);
        }
    }

    private void SyncCloudData()
    {
        if (PlayGameServices.isSignedIn())
            PlayGameServices.loadCloudDataForKey(VOUCHER_CLOUD_ID, true);
        else
            DataSynced(false);
    }

    private void OnDataSynced(bool synced)
    {
        m_SyncInProgress = false;
        m_Synced = synced;
    }

    private void OnDataUpdated(bool updated)
    {
        m_UpdateInProgress = false;
        m_Updated = updated;
    }

    private static string GetTimestamp(DateTime time)
    {
        return time.ToString("yyyyMMddHHmmssffff");
    }

    /// <summary>
    /// Fails unless both stamps are 18 characters long and parse as longs; on failure value stays
    /// 0.
    /// </summary>
    private static bool CompareTimestamps(string t1, string t2, out long value)
    {
        value = 0;

        if (String.IsNullOrEmpty(t1) || String.IsNullOrEmpty(t2))
            return false;

        if (t1.Length != TIMESTAMP_LENGTH || t2.Length != TIMESTAMP_LENGTH)
            return false;

        return SelectSubDatePart(t1, t2, ref value);
    }

    /// <summary>
    /// E.g. 5 and 7 give 1, 7 and 5 give -1.
    /// </summary>
    private static long CompareInts(long v1, long v2)
    {
        return (v1 == v2) ? 0 : ((v1 < v2) ? 1 : -1);
    }

    private static bool SelectSubDatePart(string s1, string s2, ref long value)
    {
        long v1;
        if (!long.TryParse(s1, out v1))
            return false;

        long v2;
        if (!long.TryParse(s2, out v2))
            return false;
        value = CompareInts(v1, v2);
        return true;
    }
}

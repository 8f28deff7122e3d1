/*
 * Keeps local achievement progress in percent, merges it with the Achievements service and saves
 * it as JSON through GameSave. On first access the singleton loads the saved JSON, keeps the
 * larger of in-memory and saved progress for each id, then repairs ids and ranges.
 * ReportAchievement writes a value locally, forwards it to the service as a 0–1 fraction, uploads,
 * saves, and can show a popup on completion. SyncLocalAchievements takes the larger of local and
 * service progress for each entry and writes it to both sides.
 */
using UnityEngine;

using System;

public class GameAchievements : ScriptableObject
{
    private const float MAX_ACHIEVEMENT_PROGRESS = 100.0f;
    private const float MIN_DIFF_TO_COMPLETE_ACHIEVEMENT = 0.001f;
    private const string SAVE_ACHIEVEMENTS_KEY = "Al";

    private static GameAchievements m_Instance = null;
    public static GameAchievements Instance
    {
        get
        {
            if (null == m_Instance)
            {
                m_Instance = GameAchievements.CreateInstance<GameAchievements>();
                // m_Instance is already set, so reading Instance here returns the new object and
                // does not recurse. Loading finishes before the getter returns.
                Instance.LoadLocalAchievements();
                DontDestroyOnLoad(m_Instance);
            }
            return m_Instance;
        }
    }

    public class AchievementsData
    {
        public AchievementValue[] Values;

        public AchievementsData()
        {
            // Entry i gets the id cast from i, so indexes match ids while the enum values run from
            // 0 to n-1.
            int achievementsSize = Enum.GetValues(typeof(E_AchievementID)).Length;
            Values = new AchievementValue[achievementsSize];
            for (int valueIndex = 0; valueIndex < Values.Length; ++valueIndex)
            {
                Values[valueIndex] = new AchievementValue((E_AchievementID)valueIndex, 0);
            }
        }

        public bool SetAchievementProgress(E_AchievementID id, float percent)
        {
            bool hasBeenSet = false;
            // Array.Find returns null when no entry has the id, so an unknown id changes nothing.
            AchievementValue foundV = Array.Find(Values, obj => obj.D == id);
            if (foundV != null) foundV.SetValue(percent);

            return hasBeenSet;
        }

        /// <summary>
        /// Returns 0 for undefined id
        /// </summary>
        public float GetAchievementProgress(E_AchievementID id)
        {
            float achievementP = 0.0f;
            AchievementValue foundV = Array.Find(Values, obj => obj.D == id);
            if (foundV != null) achievementP = foundV.GetValue();
            return achievementP;
        }

        public bool ExistAchievement(E_AchievementID id)
        {
            bool found = false;
            AchievementValue foundV = Array.Find(Values, obj => obj.D == id);
            if (foundV != null) found = true;
            return found;
        }

        public int GetAchievementsCount()
        {
            return Values.Length;
        }

        public void RepairConsistency()
        {
            for (int c = 0; c < GetAchievementsCount(); ++c)
            {
                // An entry whose id differs from its index gets the index's id and progress 0,
                // which keeps the array indexed by id after loading.
                if((int)Values[c].D != c) { // not right index => repair it
                    Values[c].D = (E_AchievementID)c;
                    Values[c].SetValue(0.0f); // store 0 as safest init value
                }
                // The upper limit is 100.9, so a saved 100.5 is kept while 101 or -1 is reset.
                if(Values[c].GetValue() > 100.9f || Values[c].GetValue() < 0.0f) { // out of range save
                    Values[c].SetValue(0.0f); // store 0 as safest init value
                }
            }
        }

        public class AchievementValue
        {
            public E_AchievementID D;
            public float V;
            public AchievementValue()
            {
                D = E_AchievementID.CreatePhoto;
                V = 0;
            }
            public AchievementValue(E_AchievementID id, float percent)
            {
                D = id;
                SetValue(percent);
            }

            public float GetValue()
            {
                return V;
            }
            public void SetValue(float value)
            {
                V = value;
            }
            public E_AchievementID GetID() { return D; }
        }
    }

    private AchievementsData m_Achievements = new AchievementsData();

    /// <summary>
    /// Logs in when no user is logged in. A logged-in user logs in again only when service progress
    /// has not been downloaded. When neither case applies, callback is not called.
    /// </summary>
    public void AttemptToLogUser(Action<bool> callback)
    {
        if (!Achievements.IsUserLogged())
        {
            Achievements.Init();
            Achievements.LogUser(callback);
        }
        else if (!Achievements.IsDownloadedAchievementsProgresses())
        {
            Achievements.LogUser(callback);
        }
    }

    public bool IsUserLogged()
    {
        return Achievements.IsUserLogged();
    }

    /// <summary>
    /// Returns 0 for no achievement progress
    /// </summary>
    public float GetAchievementProgress(E_AchievementID achievementID)
    {
        return m_Achievements.GetAchievementProgress(achievementID);
    }

    public bool IsAchievementUnlocked(E_AchievementID achievementID)
    {
        // Once service progress is downloaded, the service decides. Otherwise local progress
        // counts as unlocked within 0.001 of 100: 99.9995 does, 99.99 does not.
        return Achievements.IsDownloadedAchievementsProgresses() ? Achievements.IsAchievementUnlocked(achievementID) : Mathf.Abs(GetAchievementProgress(achievementID) - MAX_ACHIEVEMENT_PROGRESS) < MIN_DIFF_TO_COMPLETE_ACHIEVEMENT;
    }

    public void ReportAchievement(E_AchievementID achievementID, float progress, GuiFrontend frontend, bool clamp = true)
    {
        // With clamp false, values outside 0–100 reach local data. On the next load,
        // RepairConsistency resets anything outside 0–100.9.
        if (clamp)
            progress = Mathf.Clamp(progress, 0.0f, MAX_ACHIEVEMENT_PROGRESS);

        m_Achievements.SetAchievementProgress(achievementID, progress);
        Achievements.SetAchievementProgress(achievementID, progress / MAX_ACHIEVEMENT_PROGRESS);
        Achievements.UploadAchievements(true, false);
        SaveLocalAchievements();

        // The popup appears only when progress exceeds 99.999 and the achievement has a name id
        // other than -1.
        if (null != frontend && (MAX_ACHIEVEMENT_PROGRESS - MIN_DIFF_TO_COMPLETE_ACHIEVEMENT) < progress && GameAchievementsNames.GetAchievementName(achievementID) != -1)
        {
            GuiViewPopUpAchievement viewPopUp = frontend.GetView<GuiViewPopUpAchievement>(true);
            if (!viewPopUp.FastIsNull()) viewPopUp.ShowPopUpAchievement(GameAchievementsNames.GetAchievementName(achievementID));
        }
    }

    public void SaveLocalAchievements()
    {
        string serStr = LitJson.JsonMapper.ToJson(m_Achievements);
        GameSave.SaveAchievementsMeta(SAVE_ACHIEVEMENTS_KEY, serStr);
    }

    public void LoadLocalAchievements()
    {
        string serStr = GameSave.LoadAchievementsMeta(SAVE_ACHIEVEMENTS_KEY);
        if(!string.IsNullOrEmpty(serStr)) 
        {
            AchievementsData loadAchievements = new AchievementsData();
            loadAchievements = LitJson.JsonMapper.ToObject<AchievementsData>(serStr);

            // Only ids present in both sets take part. For each, the larger progress wins, so a
            // saved 40 does not lower an in-memory 60.
            for (int achKey = 0; achKey < loadAchievements.GetAchievementsCount(); ++achKey)
            {
                E_AchievementID foundID = loadAchievements.Values[achKey].D;
                if (m_Achievements.ExistAchievement(foundID))
                {
                    float thisProg = m_Achievements.GetAchievementProgress(foundID);
                    float otherProg = loadAchievements.GetAchievementProgress(foundID);
                    if (thisProg < otherProg)
                        m_Achievements.SetAchievementProgress(foundID, otherProg);
                }
            }
        }

        // in any case each time achievements are initialized
        m_Achievements.RepairConsistency();
    }
    
    public void SyncLocalAchievements()
    {
        if( !Achievements.IsDownloadedAchievementsProgresses() )
            Achievements.UploadAchievements(true, false);

        for(int a = 0; a < m_Achievements.GetAchievementsCount(); ++ a)
        {
            E_AchievementID achId = m_Achievements.Values[a].D;
            float achProg     = m_Achievements.Values[a].GetValue();
            // Service progress is a 0–1 fraction scaled to percent: 0.75 becomes 75 and replaces a
            // local 50.
            float gpsAchProg  = Achievements.GetAchievementProgress(achId) * MAX_ACHIEVEMENT_PROGRESS;
            if(gpsAchProg > achProg)
                achProg = gpsAchProg;
            // Entries at 0 on both sides are neither written locally nor pushed.
            if( achProg > 0.0f ) 
            {
                m_Achievements.SetAchievementProgress(achId, achProg);
                Achievements.SetAchievementProgress(achId, achProg / MAX_ACHIEVEMENT_PROGRESS);
            }
        }
        Achievements.UploadAchievements(true, false);
        SaveLocalAchievements();
    }

    private void OnDestroy()
    {
        // Only the registered singleton shuts down the Achievements service.
        if (m_Instance == this)
        {
            Achievements.Done();
        }
    }
}

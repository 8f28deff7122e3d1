/*
 * Keeps player preferences in memory as three typed dictionaries and replaces PlayerPrefs-style
 * access for cloud saving. The dictionaries are loaded at construction from the JSON under
 * CloudDataReslover.JSON_KEY. Setters and deletes only change memory. Save serialises all three
 * maps with the current time as version, hands the JSON to a subclass's SaveDataToCloud, then
 * stores the same JSON locally, which is the version CloudDataReslover later compares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public abstract class StoreToCloud
{
    #region Constants
    /// <summary>
    /// Positions of the floats, ints and strings members in the JSON built by SerializePrefsToJson,
    /// after version at 0; reordering the anonymous type's fields would break loading.
    /// </summary>
    protected const int FLOAT_PREFS_INDEX = 1;
    protected const int INT_PREFS_INDEX = 2;
    protected const int STRING_PREFS_INDEX = 3;
    #endregion

    #region Getters
    protected abstract void SaveDataToCloud(string json);
    #endregion

    #region Fields
    private IDictionary<string, float> floatPrefs = new Dictionary<string, float>();
    private IDictionary<string, int> intPrefs = new Dictionary<string, int>();
    private IDictionary<string, string> stringPrefs = new Dictionary<string, string>();
    #endregion
    #region Startup/Destroy

    public StoreToCloud()
    {
        var json = PlayerPrefs.GetString(CloudDataReslover.JSON_KEY);
        InitPrefsData(json);

    }

    #endregion

    #region Methods

    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        if (floatPrefs.ContainsKey(key))
            return floatPrefs[key];

        return defaultValue;
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        if (intPrefs.ContainsKey(key))
            return intPrefs[key];

        return defaultValue;
    }

    public string GetString(string key, string defaultValue = "")
    {
        if (stringPrefs.ContainsKey(key))
            return stringPrefs[key];

        return defaultValue;
    }

    public void SetFloat(string key, float val)
    {
        if (floatPrefs.ContainsKey(key))
            floatPrefs[key] = val;
        else
            floatPrefs.Add(key, val);

        // A key lives in one map at a time, so setting it as a float drops any int or string value
        // and GetInt then returns its default.
        intPrefs.Remove(key);
        stringPrefs.Remove(key);

    }

    public void SetInt(string key, int val)
    {
        if (intPrefs.ContainsKey(key))
            intPrefs[key] = val;
        else
            intPrefs.Add(key, val);

        floatPrefs.Remove(key);
        stringPrefs.Remove(key);
    }

    public void SetString(string key, string val)
    {
        if (stringPrefs.ContainsKey(key))
            stringPrefs[key] = val;
        else
            stringPrefs.Add(key, val);

        floatPrefs.Remove(key);
        intPrefs.Remove(key);

    }

    public bool HasKey(string key)
    {
        return intPrefs.ContainsKey(key) || floatPrefs.ContainsKey(key) || stringPrefs.ContainsKey(key);
    }

    public void Save()
    {
        // The local time string doubles as the version, so two saves within the same second
        // produce equal versions.
        var dateString = DateTime.Now.ToString();
        var json = SerializePrefsToJson(dateString, floatPrefs, intPrefs, stringPrefs);
        // Save Data to Cloud
        SaveDataToCloud(json);

        PlayerPrefs.SetString(CloudDataReslover.JSON_KEY, json);
    }

    public void DeleteKey(string key)
    {
        floatPrefs.Remove(key);
        intPrefs.Remove(key);
        stringPrefs.Remove(key);
    }



    /// <summary>
    /// Clears memory only; PlayerPrefs keeps the old JSON until Save.
    /// </summary>
    public void DeleteAll()
    {
        floatPrefs.Clear();
        intPrefs.Clear();
        stringPrefs.Clear();
    }
    #endregion

    #region HelperMethods
    public static string SerializePrefsToJson(string version,IDictionary<string, float> fPrefs, IDictionary<string, int> iPrefs, IDictionary<string, string> sPrefs) {
        var data = new
        {
            version= version,
            floats = fPrefs,
            ints = iPrefs,
            strings = sPrefs
        };

        return JsonMapper.ToJson(data);
    }

    private void InitPrefsData(string json)
    {
        // Empty or missing stored JSON leaves the three maps empty, as on a first run before
        // FirstTimeInit.
        if (!string.IsNullOrEmpty(json))
        {
            var data = JsonMapper.ToObject(json);
            floatPrefs = JsonMapper.ToObject<Dictionary<string, float>>(data[FLOAT_PREFS_INDEX].ToJson());
            intPrefs = JsonMapper.ToObject<Dictionary<string, int>>(data[INT_PREFS_INDEX].ToJson());
            stringPrefs = JsonMapper.ToObject<Dictionary<string, string>>(data[STRING_PREFS_INDEX].ToJson());
        }
    }
 #endregion
}

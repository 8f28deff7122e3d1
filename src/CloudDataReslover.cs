/*
 * Decides which saved player data to keep when cloud saves are enabled. Local data lives as one
 * JSON string under JSON_KEY in PlayerPrefs, and a subclass supplies the cloud copy. FirstTimeInit
 * packs existing loose PlayerPrefs into that JSON. Init compares the version field of both copies
 * and either marks itself initialised or returns false so the caller can ask the user.
 * MergeByUserChoice then finishes the process and may overwrite the local copy with the cloud one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public abstract class CloudDataReslover
{
    #region Constants
    public const string JSON_KEY = "JsonData";
    /// <summary>
    /// The version string is the first member SerializePrefsToJson writes, so it is read back by
    /// position 0.
    /// </summary>
    const int VERSION_INDEX = 0;
    #endregion

    #region Fields
    bool IsInit;
    #endregion

    #region GetterMethods
    protected abstract string GetDataFromCloud();

    #endregion

    #region Methods
    public bool NeedInit() {
        // если уже флаг чекнул то не надо по второму кругу
        return !IsInit;
    }

    public bool IsFirstTimeLogin() {
        return !PlayerPrefs.HasKey(JSON_KEY);
    }

    public void FirstTimeInit(IEnumerable<string> allGameKeys) {
        var floatPrefs = new Dictionary<string, float>();
        var intPrefs = new Dictionary<string, int>();
        var stringPrefs = new Dictionary<string, string>();

        // Each key is typed by the first getter that returns a non-default value: float, then int,
        // then string. A key whose value is 0 or an empty string is dropped.
        foreach (var key in allGameKeys)
        {
            if (PlayerPrefs.HasKey(key))
            {
                float floatVal = PlayerPrefs.GetFloat(key);
                if (floatVal != 0)
                {
                    floatPrefs.Add(key, floatVal);
                } else
                {
                    int intVal = PlayerPrefs.GetInt(key);
                    if (intVal != 0)
                        intPrefs.Add(key, intVal);
                    else
                    {
                        string String = PlayerPrefs.GetString(key);
                        if (String != string.Empty)
                            stringPrefs.Add(key, String);
                    }

                }

            }
        }

        var json = StoreToCloud.SerializePrefsToJson(DateTime.Now.ToString(), floatPrefs, intPrefs, stringPrefs);
        PlayerPrefs.SetString(JSON_KEY, json);


    }

    public bool Init()
    {
        var cloudData = GetDataFromCloud();       
        var cloudVersion = GetVersion(cloudData);
        // An empty cloud version, from missing or unparsable cloud data, counts as no cloud save,
        // so the local data wins and Init succeeds.
        var isValidVersion = IsValidVersion(cloudVersion);

        var localData = PlayerPrefs.GetString(JSON_KEY);
        var localVersion = GetVersion(localData);

        // если версии не срошлись - отдаем данные об этом в класс ячейки, чтобы предложить пользователю выбрать из имеющихся вариантов сохранений
        if (isValidVersion && cloudVersion != localVersion)
        {
            return false;
        }

        IsInit = true;
        return true;
    }

    public void MergeByUserChoice(bool useCloudDataOverLocalData) {
        // Both choices end the pending conflict, so NeedInit turns false.
        IsInit = true;

        if (useCloudDataOverLocalData) {
            var json = GetDataFromCloud();
            PlayerPrefs.SetString(JSON_KEY, json);
        }        
    }

    public static string GetVersion(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            JsonData jVer = null;
            try
            {
                var data = JsonMapper.ToObject(json);
                jVer = data[VERSION_INDEX];
            }
            catch (JsonException) { }
            if (jVer != null)
                return jVer.ToString();
        }
        return string.Empty;
    }

    private bool IsValidVersion(string version)
    {
        return !string.IsNullOrEmpty(version);
    }
    #endregion
}

public static class CloudDataResloverAbstractFactory
{
    public static CloudDataReslover Get()
    {
        if (PlayerPrefs.GetInt("SocialLoginEnabled") == 1)
        {
        }
        return null;
    }
}

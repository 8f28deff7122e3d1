/*
 * Stores ints, floats and strings in Unity's PlayerPrefs, passing both the key and the value
 * through CryptoUtils base64 routines keyed by the device ID read once in the constructor. The
 * typed setters turn values into strings and go through Set. The typed getters read through Get
 * and return their default when the decrypted text is empty; otherwise they parse it.
 */
using UnityEngine;
using System;

public class PlayerPrefsCrypto
{
    /// <summary>
    /// Key for every Encrypt and Decrypt call, so entries written under one device ID are looked up
    /// under different names on another.
    /// </summary>
    private string m_UniqueDeviceID;

    public PlayerPrefsCrypto()
    {
        m_UniqueDeviceID = SysUtils.GetUniqueDeviceID();
    }

    public void SetInt(string key, int value)
    {
        Set(key, value.ToString());
    }

    public void SetFloat(string key, float value)
    {
        Set(key, value.ToString());
    }

    public void SetString(string key, string value)
    {
        Set(key, value);
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        string str = Get(key);
        // An empty decrypted string counts as missing, so a stored empty value also yields
        // defaultValue.
        if (str.Length == 0) return defaultValue;
        // Convert.ToInt32 throws FormatException when the stored text is not an integer.
        return Convert.ToInt32(str);
    }

    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        string str = Get(key);
        if (str.Length == 0) return defaultValue;

        return Convert.ToSingle(str);
    }

    public string GetString(string key, string defaultValue = "")
    {
        string str = Get(key);
        if (str.Length == 0) return defaultValue;

        return str;
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Encrypt(key));
    }

    public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(Encrypt(key));
    }

    public void DeleteAll()
    {
        // Clears every PlayerPrefs entry, including ones not written through this class.
        PlayerPrefs.DeleteAll();
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    private void Set(string key, string value)
    {
        PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
    }

    private string Get(string key)
    {
        return Decrypt(PlayerPrefs.GetString(Encrypt(key)));
    }

    private string Encrypt(string value)
    {
        return CryptoUtils.ToBase64(value, m_UniqueDeviceID);
    }

    private string Decrypt(string encrypted)
    {
        return CryptoUtils.FromBase64(encrypted, m_UniqueDeviceID);
    }
}

/*
 * Keeps string pairs in memory and reads or writes them as one JSON object under
 * persistentDataPath. Only Load and Save touch the disk, so changes made by SetString, SetInt or
 * DeleteKey are lost unless Save follows. Integers are stored as invariant-culture text, so GetInt
 * reads back what SetInt wrote whatever the device locale.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;
using UnityEngine;

// A file of string keys and values under persistentDataPath, kept as one JSON object.
public class DictionaryFile
{
	private readonly string m_Path;
	private Dictionary<string, string> m_Values = new Dictionary<string, string>();

	public DictionaryFile(string relativePath)
	{
		m_Path = Path.Combine(Application.persistentDataPath, relativePath);
	}

	// A missing file loads as empty.
	public void Load()
	{
		m_Values = File.Exists(m_Path)
			? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(m_Path))
			: new Dictionary<string, string>();
	}

	public void Save()
	{
		// The folder is created first because WriteAllText fails when it is missing.
		Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
		File.WriteAllText(m_Path, JsonMapper.ToJson(m_Values));
	}

	public string GetString(string key, string defaultValue)
	{
		string value;
		return m_Values.TryGetValue(key, out value) ? value : defaultValue;
	}

	public void SetString(string key, string value)
	{
		m_Values[key] = value;
	}

	public int GetInt(string key, int defaultValue)
	{
		int value;
		// A missing key passes null, which TryParse rejects, so defaultValue is returned; a stored
		// "12x" also gives defaultValue.
		return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public void SetInt(string key, int value)
	{
		m_Values[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public void DeleteKey(string key)
	{
		m_Values.Remove(key);
	}
}

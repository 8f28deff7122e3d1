/*
 * Holds one user's string settings in memory: Load reads the JSON file, GetString, HasKey and
 * SetString work only on the dictionary, and nothing reaches disk until Save writes the whole
 * dictionary back.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

// A user's named settings file: string values by key, kept as JSON under persistentDataPath/Users/<user>/.
public class UserSettings
{
	private readonly string m_Path;
	private readonly Dictionary<string, string> m_Values;

	private UserSettings(string path, Dictionary<string, string> values)
	{
		m_Path = path;
		m_Values = values;
	}

	public static UserSettings Load(string user, string fileName)
	{
		string path = Path.Combine(Application.persistentDataPath, "Users", user, fileName + ".json");
		// A file not yet written loads as an empty set, so every GetString returns its default.
		Dictionary<string, string> values = File.Exists(path)
			? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(path))
			: new Dictionary<string, string>();
		return new UserSettings(path, values);
	}

	public bool HasKey(string key)
	{
		return m_Values.ContainsKey(key);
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

	public void Save()
	{
		// A new user's folder may not exist yet, and WriteAllText would fail without it.
		Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
		File.WriteAllText(m_Path, JsonMapper.ToJson(m_Values));
	}
}

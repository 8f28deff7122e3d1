using System.IO;

// A named settings file (see DictionaryFile) in the Settings folder under persistentDataPath.
public sealed class GlobalSettings : DictionaryFile
{
	private const string FOLDER = "Settings";

	private GlobalSettings(string name) : base(Path.Combine(FOLDER, name))
	{
	}

	public static GlobalSettings Load(string name)
	{
		GlobalSettings settings = new GlobalSettings(name);
		settings.Load();
		return settings;
	}
}

// Unknown (0) also stands for "as the device" in the saved options.
public enum GameLanguage
{
	Unknown,
	English,
	German,
	French,
	Italian,
	Spanish,
	Portuguese,
	Russian,
	Japanese,
	Chinese,
	Korean,
	Czech
}

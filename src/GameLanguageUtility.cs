using System;
using UnityEngine;

public static class GameLanguageUtility
{
	public static readonly GameLanguage[] AllLanguages =
	{
		GameLanguage.English, GameLanguage.German, GameLanguage.French, GameLanguage.Italian,
		GameLanguage.Spanish, GameLanguage.Portuguese, GameLanguage.Russian, GameLanguage.Japanese,
		GameLanguage.Chinese, GameLanguage.Korean, GameLanguage.Czech
	};

	// ISO 639-1 codes, in the order of AllLanguages; the text files end in them ("texts.en").
	private static readonly string[] ABBREVIATIONS = { "en", "de", "fr", "it", "es", "pt", "ru", "ja", "zh", "ko", "cs" };

	// Empty for Unknown.
	public static string GetAbbreviation(this GameLanguage language)
	{
		int index = Array.IndexOf(AllLanguages, language);
		return index < 0 ? string.Empty : ABBREVIATIONS[index];
	}

	public static GameLanguage AbbreviationToGameLanguage(string abbreviation)
	{
		int index = Array.IndexOf(ABBREVIATIONS, abbreviation.ToLowerInvariant());
		return index < 0 ? GameLanguage.Unknown : AllLanguages[index];
	}

	// The device languages carry the same names as the game's; any other gives Unknown.
	public static GameLanguage ToGameLanguage(this SystemLanguage language)
	{
		GameLanguage result;
		return Enum.TryParse(language.ToString(), out result) ? result : GameLanguage.Unknown;
	}
}

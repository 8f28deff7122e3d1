/*
 * Loads localized text records for a platform and language from TextAssets in the Resources
 * "Texts" folder. GetRecords calls Reload, and if that fails it calls Reload again with no default
 * preload. Reload first has PrepareTextFiles turn asset names into file-name templates. It then
 * fills each template with the default or the requested language postfix and passes the assets to
 * TextDatabaseUtility.ProcessTextAsset. All files feed one list, so a later record with the same
 * index replaces an earlier one. AvailableLanguages scans the same folder once for language
 * extensions.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;


public sealed class TextDatabaseLocalDataProvider : ITextDatabaseDataProvider
{
	/// <summary>
	/// Templates such as "Texts/Menu{0}", built once by PrepareTextFiles and reused for every later
	/// Reload on this instance.
	/// </summary>
	private string[] m_TextFiles = null;
	/// <summary>
	/// Static, so every instance shares it; filled on the first AvailableLanguages read.
	/// </summary>
	private static GameLanguage[] m_AvailableLanguages = null;

	public TextDatabaseLocalDataProvider() {}

	void ITextDatabaseDataProvider.Invalidate() {}

	bool ITextDatabaseDataProvider.GetRecords(RuntimePlatform platform, GameLanguage language, bool preloadDefaultLanguage, out TextDatabase.Record[] records)
	{
		if (Reload(platform, language, preloadDefaultLanguage, out records)) return true;
		// Second attempt passes GameLanguage.Unknown; Reload switches to English and the default
		// postfixes whenever GetFilePostfix rejects a language.
		return Reload(platform, GameLanguage.Unknown, false, out records);
	}

	public static GameLanguage[] AvailableLanguages
	{
		get
		{
			PrepareAvailableLanguages();
			return m_AvailableLanguages;
		}
	}

	/// <summary>
	/// Returns false only when the default postfix is rejected or a preloaded default file fails to
	/// load; a missing requested-language file is tolerated.
	/// </summary>
	private bool Reload(RuntimePlatform inPlatform, GameLanguage inLanguage, bool preloadDefaultLanguage, out TextDatabase.Record[] records)
	{
		string defaultLangPostfix;
		if (!TextDatabaseUtility.GetFilePostfix(out defaultLangPostfix)) { records = new TextDatabase.Record[0]; return false; }

		string defaultCustomLangPostfix;
		TextDatabaseUtility.GetFilePostfix(inPlatform, out defaultCustomLangPostfix);

		string customLangPostfix;
		string customCustomLangPostfix;

		// An unsupported language is treated as English with the default postfixes, so the loads
		// below read the default files.
		if (!TextDatabaseUtility.GetFilePostfix(inLanguage, out customLangPostfix)) {
			inLanguage = GameLanguage.English;
			customLangPostfix = defaultLangPostfix;
			customCustomLangPostfix = defaultCustomLangPostfix;
		} else {
			TextDatabaseUtility.GetFilePostfix(inPlatform, inLanguage, out customCustomLangPostfix);
		}

		FastList<TextDatabase.Record> recordsList = new FastList<TextDatabase.Record>();
		// The platform only matters on the first call, because the template list is cached.
		PrepareTextFiles(inPlatform);

		foreach (string textFile in m_TextFiles)
		{
			bool logDuplicity = false;

			if (preloadDefaultLanguage)
			{
				string resourceFileName = string.Format(textFile, defaultLangPostfix);
				// Flag is true unless the platform postfix differs from the plain one and this
				// file name carries the platform postfix.
				logDuplicity = defaultCustomLangPostfix == defaultLangPostfix || !resourceFileName.FastEndsWith(defaultCustomLangPostfix);
				if (!LoadTextFile(resourceFileName, recordsList, logDuplicity))
				{
					records = new TextDatabase.Record[0];
					return false;
				}
			}

			// When preloading, English needs no second pass because its records are already loaded
			// as the default.
			if (!preloadDefaultLanguage || inLanguage != GameLanguage.English)
			{
				string resourceFileName = string.Format(textFile, customLangPostfix);

				if (!preloadDefaultLanguage)
				{
					logDuplicity = customCustomLangPostfix == customLangPostfix || !resourceFileName.FastEndsWith(customCustomLangPostfix);
				}
				else
				{
					// Requested-language records are expected to replace preloaded default ones.
					logDuplicity = false;
				}

				// Falls back to the default file only without preload; with preload, the default
				// records already fill gaps left by a missing translation.
				if (!LoadTextFile(resourceFileName, recordsList, logDuplicity) && !preloadDefaultLanguage)
				{
					resourceFileName = string.Format(textFile, defaultLangPostfix);
					logDuplicity = defaultCustomLangPostfix == defaultLangPostfix || !resourceFileName.FastEndsWith(defaultCustomLangPostfix);
					if (LoadTextFile(resourceFileName, recordsList, true))
					{
					}
				}
			}
		}

		records = recordsList.ToArray();
		return true;
	}

	private bool LoadTextFile(string inFileName, FastList<TextDatabase.Record> inList, bool logDuplicity)
	{
		// Resources.Load returns null for a missing asset; the name is a path relative to a
		// Resources folder.
		TextAsset asset = (TextAsset)Resources.Load(inFileName, typeof(TextAsset));
		if (asset == null)
		{
			return false;
		}

		return TextDatabaseUtility.ProcessTextAsset(asset, inList, logDuplicity);
	}

	private void PrepareTextFiles(RuntimePlatform platform)
	{
		if (m_TextFiles != null) return;

		string defaultLangPostfix;
		string customLangPostfix;

		TextDatabaseUtility.GetFilePostfix(out defaultLangPostfix);
		TextDatabaseUtility.GetFilePostfix(platform, out customLangPostfix);

		List<string> filesList = new List<string>();

		UnityEngine.Object[] objects = Resources.LoadAll(TextDatabaseUtility.TEXTS_FOLDER, typeof(TextAsset));
		// An asset named "Menu" plus the default postfix becomes "Texts/Menu{0}". Replace swaps
		// every occurrence of the postfix.
		filesList.AddRange(objects.Where(obj => obj.name.FastEndsWith(defaultLangPostfix)).Select(obj => string.Format("{0}/{1}", TextDatabaseUtility.TEXTS_FOLDER, obj.name.Replace(defaultLangPostfix, "{0}"))));
		if (defaultLangPostfix != customLangPostfix)
		{
			filesList.AddRange(objects.Where(obj => obj.name.FastEndsWith(customLangPostfix)).Select(obj => string.Format("{0}/{1}", TextDatabaseUtility.TEXTS_FOLDER, obj.name.Replace(defaultLangPostfix, "{0}"))));
		}

		m_TextFiles = filesList.ToArray();
	}

	private static void PrepareAvailableLanguages()
	{
		if (m_AvailableLanguages != null)
		{
			return;
		}

		UnityEngine.Object[] objects = Resources.LoadAll(TextDatabaseUtility.TEXTS_FOLDER, typeof(TextAsset));

		FastList<GameLanguage> languages = new FastList<GameLanguage>(GameLanguageUtility.AllLanguages.Length);
		foreach (UnityEngine.Object obj in objects)
		{
			// GetExtension keeps the leading dot, which Substring(1) drops; names without a dot
			// are skipped.
			string extension = Path.GetExtension(obj.name);
			if (string.IsNullOrEmpty(extension))
			{
				continue;
			}

			GameLanguage language = GameLanguageUtility.AbbreviationToGameLanguage(extension.Substring(1));
			if (language == GameLanguage.Unknown)
			{
				continue;
			}

			// Several files share a language, so each language is added only once.
			if (languages.Contains(language))
			{
				continue;
			}
			languages.Add(language);
		}

		m_AvailableLanguages = languages.ToArray();

		// Sorting by enum value makes the order independent of asset load order.
		Array.Sort(m_AvailableLanguages, (x, y) =>
			{
				return (x.CompareTo(y));
			}
		);
	}
}

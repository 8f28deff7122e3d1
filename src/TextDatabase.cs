using System;
using System.Collections.Generic;
using UnityEngine;

// Every text of the game by its number (TextDatabase.Localize[4200]) in the current language. The
// records come from DataProvider (the local files under Resources/Texts until Hub installs its
// provider), the default language first with the current language's records over it.
public static class TextDatabase
{
	public struct Record
	{
		public int Index;
		public string Text;
	}

	public sealed class Localizer
	{
		// An ID with no text shows as "<ID>".
		public string this[int textID]
		{
			get
			{
				string text;
				return Texts.TryGetValue(textID, out text) ? text : "<" + textID + ">";
			}
		}
	}

	public static readonly Localizer Localize = new Localizer();

	public static event Action LanguageChanged;

	private static GameLanguage m_Language = GameLanguage.Unknown;
	private static ITextDatabaseDataProvider m_DataProvider;
	private static ITextDatabaseDataProvider m_DefaultDataProvider;
	private static Dictionary<int, string> m_Texts;

	// Unknown reads the default language's texts.
	public static GameLanguage Language
	{
		get { return m_Language; }
		set
		{
			m_Language = value;
			Reload();
			if (LanguageChanged != null)
			{
				LanguageChanged();
			}
		}
	}

	// The languages that have text files.
	public static GameLanguage[] Languages
	{
		get { return TextDatabaseLocalDataProvider.AvailableLanguages; }
	}

	public static ITextDatabaseDataProvider DefaultDataProvider
	{
		get
		{
			if (m_DefaultDataProvider == null)
			{
				m_DefaultDataProvider = new TextDatabaseLocalDataProvider();
			}
			return m_DefaultDataProvider;
		}
	}

	public static ITextDatabaseDataProvider DataProvider
	{
		get { return m_DataProvider ?? DefaultDataProvider; }
		set
		{
			m_DataProvider = value;
			DataProvider.Invalidate();
			Reload();
		}
	}

	public static bool Contains(int textID)
	{
		return Texts.ContainsKey(textID);
	}

	// Drops the loaded texts; the next look-up reads them again from the provider.
	public static void Reload()
	{
		m_Texts = null;
	}

	private static Dictionary<int, string> Texts
	{
		get
		{
			if (m_Texts == null)
			{
				m_Texts = new Dictionary<int, string>();
				TextDatabase.Record[] records;
				if (!DataProvider.GetRecords(TextDatabaseUtility.DEFAULT_PLATFORM, m_Language, true, out records))
				{
					Debug.LogError("TextDatabase: no texts for " + m_Language);
				}
				foreach (Record record in records)
				{
					m_Texts[record.Index] = record.Text;
				}
			}
			return m_Texts;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A data provider whose texts can be updated from the cloud: the records fetched for a language
// are kept in a local file (TextDatabaseUtility.StoreLocally) and laid over the provider's own
// records. With storeDiffOnly, only the fetched records that differ from the own ones are kept.
public abstract class TextDatabaseCloudDataProviderBase : ITextDatabaseDataProvider
{
	private readonly bool m_StoreDiffOnly;

	protected TextDatabaseCloudDataProviderBase(bool storeDiffOnly)
	{
		m_StoreDiffOnly = storeDiffOnly;
	}

	protected abstract bool GetRecords(RuntimePlatform platform, GameLanguage language,
		bool preloadDefaultLanguage, out TextDatabase.Record[] records);

	// Starts fetching the records of text kind id newer than crc; the callback gets them (null
	// when the local copy is current) and the new crc. Null when no fetch was started.
	protected abstract Coroutine FetchRecords(string id, long crc, Action<TextDatabase.Record[], long> callback);

	void ITextDatabaseDataProvider.Invalidate()
	{
		GameLanguage language = StoredLanguage(TextDatabase.Language);
		FetchRecords(language.GetAbbreviation(), TextDatabaseUtility.GetChecksum(language),
			(records, crc) => Store(language, records, crc));
	}

	bool ITextDatabaseDataProvider.GetRecords(RuntimePlatform platform, GameLanguage language,
		bool preloadDefaultLanguage, out TextDatabase.Record[] records)
	{
		if (!GetRecords(platform, language, preloadDefaultLanguage, out records))
		{
			return false;
		}

		TextDatabase.Record[] stored;
		long checksum;
		if (TextDatabaseUtility.RestoreLocal(StoredLanguage(language), out stored, out checksum) > 0)
		{
			Dictionary<int, TextDatabase.Record> merged = new Dictionary<int, TextDatabase.Record>();
			foreach (TextDatabase.Record record in records.Concat(stored))
			{
				merged[record.Index] = record;
			}
			records = merged.Values.ToArray();
		}
		return true;
	}

	// Unknown reads the default language's texts, so it keeps that language's fetched records.
	private static GameLanguage StoredLanguage(GameLanguage language)
	{
		return language == GameLanguage.Unknown ? TextDatabaseUtility.DEFAULT_LANGUAGE : language;
	}

	private void Store(GameLanguage language, TextDatabase.Record[] records, long checksum)
	{
		if (records == null)
		{
			return;
		}

		if (m_StoreDiffOnly)
		{
			TextDatabase.Record[] own;
			GetRecords(TextDatabaseUtility.DEFAULT_PLATFORM, language, true, out own);
			records = records.Except(own).ToArray();
		}
		TextDatabaseUtility.StoreLocally(language, records, checksum);
		TextDatabase.Reload();
	}
}

using UnityEngine;

// Where TextDatabase takes its records from.
public interface ITextDatabaseDataProvider
{
	// The provider's texts may have changed (TextDatabase calls this when it installs the provider).
	void Invalidate();

	// With preloadDefaultLanguage, the default language's records come first and the language's
	// own replace them, so an ID the language lacks keeps the default text.
	bool GetRecords(RuntimePlatform platform, GameLanguage language, bool preloadDefaultLanguage, out TextDatabase.Record[] records);
}

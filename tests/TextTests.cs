/*
 * Checks the text database: local language files with English filling gaps, the language-index
 * lookups of the settings' switch, a formatted label that follows a language change, and cloud
 * texts stored locally and read back with their checksum. Each test starts a fresh engine with an
 * empty data folder.
 */
using Xunit;

public class TextTests
{
	// The texts of Assets/Resources/Texts through the local provider (Hub installs the cloud one).
	static void UseLocalTexts(GameLanguage language)
	{
		Unity.Start();
		TextDatabase.DataProvider = null;
		TextDatabase.Language = language;
	}

	[Fact]
	public void LocalFilesGiveTheChosenLanguageOverEnglish()
	{
		UseLocalTexts(GameLanguage.English);
		// Only English and German have files, English first, so index 0 is English.
		Assert.Equal(new[] { GameLanguage.English, GameLanguage.German }, TextDatabase.Languages);
		Assert.Equal("Models", TextDatabase.Localize[4020]);
		Assert.Equal("Downloads (3)", string.Format(TextDatabase.Localize[4200], 3));

		TextDatabase.Language = GameLanguage.German;
		Assert.Equal("Modelle", TextDatabase.Localize[4020]);
		// An ID the German file lacks shows the English text.
		Assert.Equal("d MMMM yyyy", TextDatabase.Localize[99900004]);

		// A language with no file: the settings' switch selects nothing, or English when asked to.
		Assert.Equal(-1, TextDatabaseUtility.GetIndexOfLanguage(GameLanguage.French, false));
		Assert.Equal(0, TextDatabaseUtility.GetIndexOfLanguage(GameLanguage.French, true));
		Assert.Equal(0, TextDatabaseUtility.GetIndexOfLanguage(GameLanguage.Unknown, false));
		// German is current here, so its index maps back to German.
		Assert.Equal(GameLanguage.German, TextDatabaseUtility.GetLanguageAtIndex(TextDatabaseUtility.GetIndexOfCurrentLanguage()));

		// A language without a file reads English.
		TextDatabase.Language = GameLanguage.French;
		Assert.Equal("Models", TextDatabase.Localize[4020]);
	}

	[Fact]
	public void FormattedLabelFollowsALanguageChange()
	{
		UseLocalTexts(GameLanguage.English);
		var label = Unity.Spawn("Label : GuiText GuiTextFormatter\n  m_Text = \"Hammer\"\n")[0];
		var text = label.GetComponent<GuiText>();
		label.GetComponent<GuiTextFormatter>().TextID = 1068;
		// The formatter puts the label's own text into text 1068.
		Assert.Equal("My model: Hammer", text.Formatter(text.Text));

		TextDatabase.Language = GameLanguage.German;
		// No refresh call comes between, so each formatting reads the current language.
		Assert.Equal("Mein Modell: Hammer", text.Formatter(text.Text));
		UnityEngine.Object.DestroyImmediate(label);
	}

	[Fact]
	public void CloudTextsStoredLocallyReadBack()
	{
		Unity.Start();
		// A fresh data folder holds no stored German texts, so the checksum is 0.
		Assert.Equal(0, TextDatabaseUtility.GetChecksum(GameLanguage.German));
		var records = new[]
		{
			new TextDatabase.Record { Index = 107, Text = "Shop \"closed\"\nlater" },
			new TextDatabase.Record { Index = 4020, Text = "Modelle \\ Bausätze" },
		};
		// The quote, newline and backslash in these records must survive the round trip.
		TextDatabaseUtility.StoreLocally(GameLanguage.German, records, 1234);

		Assert.Equal(1234, TextDatabaseUtility.GetChecksum(GameLanguage.German));
		// The restored records come back in no set order, so they are sorted by Index before
		// comparing.
		Assert.Equal(2, TextDatabaseUtility.RestoreLocal(GameLanguage.German, out var restored, out long checksum));
		Assert.Equal(1234, checksum);
		Assert.Equal(records, restored.OrderBy(r => r.Index));
	}
}

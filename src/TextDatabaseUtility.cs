/*
 * Helpers for the text database. They map languages to positions in TextDatabase.Languages and
 * build file postfixes from a language abbreviation and a per-platform format. They also store and
 * restore records as JSON in GlobalSettings files, one per language. ProcessTextAsset reads an
 * asset line by line through ProcessLine and merges the results into a shared list by text index.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

public static class TextDatabaseUtility
{
	public const GameLanguage DEFAULT_LANGUAGE = GameLanguage.English;
	public const RuntimePlatform DEFAULT_PLATFORM = RuntimePlatform.Android;
	public const string TEXTS_FOLDER = "Texts";
	public const string TEXTS_ID_FORMAT = TEXTS_FOLDER + "{0}";

	public static int GetIndexOfCurrentLanguage()
	{
		return GetIndexOfLanguage(TextDatabase.Language, false);
	}

	/// <summary>
	/// Unknown counts as English. The result is -1 when the language is absent from Languages,
	/// unless useDefaultIfUnsupported is set; then English's index is returned, which is still -1
	/// if English is absent too.
	/// </summary>
	public static int GetIndexOfLanguage(GameLanguage language, bool useDefaultIfUnsupported)
	{
		if (language == GameLanguage.Unknown) language = DEFAULT_LANGUAGE;
		int result = Array.IndexOf(TextDatabase.Languages, language);

		if (result == -1 && useDefaultIfUnsupported && language != DEFAULT_LANGUAGE)
		{
			result = Array.IndexOf(TextDatabase.Languages, DEFAULT_LANGUAGE);
		}

		return result;
	}

	/// <summary>
	/// Out-of-range indices give Unknown instead of throwing.
	/// </summary>
	public static GameLanguage GetLanguageAtIndex(int index)
	{
		if (index < 0 || index >= TextDatabase.Languages.Length)
		{
			return GameLanguage.Unknown;
		}

		return TextDatabase.Languages[index];
	}

	public static bool GetFilePostfix(out string postfix)
	{
		return GetFilePostfix(DEFAULT_PLATFORM, DEFAULT_LANGUAGE, out postfix);
	}

	public static bool GetFilePostfix(GameLanguage language, out string postfix)
	{
		return GetFilePostfix(DEFAULT_PLATFORM, language, out postfix);
	}

	public static bool GetFilePostfix(RuntimePlatform platform, out string postfix)
	{
		return GetFilePostfix(platform, DEFAULT_LANGUAGE, out postfix);
	}

	/// <summary>
	/// On an empty abbreviation this returns false but still fills the postfix with the default
	/// language's abbreviation, so callers always get a usable string.
	/// </summary>
	public static bool GetFilePostfix(RuntimePlatform platform, GameLanguage language, out string postfix)
	{
		bool result = true;

		postfix = language.GetAbbreviation();
		if (string.IsNullOrEmpty(postfix))
		{
			postfix = DEFAULT_LANGUAGE.GetAbbreviation();
			result = false;
		}

		// Every platform gets ".{0}", so the postfix is a dot followed by the abbreviation.
		postfix = string.Format(GetFilePostfixFormat(platform), postfix);

		return result;
	}

	/// <summary>
	/// A missing "crc" entry yields 0; a stored value that is not a number makes long.Parse throw.
	/// </summary>
	public static long GetChecksum(GameLanguage language)
	{
		GlobalSettings settings = GlobalSettings.Load(DeduceFilename(language));
		return long.Parse(settings.GetString("crc", "0"));
	}

	public static void StoreLocally(GameLanguage language, TextDatabase.Record[] records, long checksum)
	{
		GlobalSettings settings = GlobalSettings.Load(DeduceFilename(language));

		settings.SetString("crc", checksum.ToString());
		settings.SetString("data", ToJson(records));
		settings.Save();
	}

	/// <summary>
	/// Returns the record count. Missing "data" becomes "{}" and gives an empty array.
	/// </summary>
	public static int RestoreLocal(GameLanguage language, out TextDatabase.Record[] records, out long checksum)
	{
		GlobalSettings settings = GlobalSettings.Load(DeduceFilename(language));

		checksum = long.Parse(settings.GetString("crc", "0"));
		records = FromJson(settings.GetString("data", "{}"));

		return records.Length;
	}

	/// <summary>
	/// Every key must parse as an int, or int.Parse throws.
	/// </summary>
	public static TextDatabase.Record[] FromJson(string json)
	{
		Dictionary<string, string> jsonContent = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(json);
		return jsonContent.Select(obj => new TextDatabase.Record() { Index = int.Parse(obj.Key), Text = obj.Value }).ToArray();
	}

	/// <summary>
	/// Records with indices 3 and 7 give {"3":"…","7":"…"}, and an empty array gives "{}", which
	/// FromJson reads back as no records.
	/// </summary>
	public static string ToJson(TextDatabase.Record[] records)
	{
		List<string> csv = new List<string>(records.Length);
		foreach (TextDatabase.Record record in records)
		{
			csv.Add(string.Format("\"{0}\":\"{1}\"", record.Index, record.Text.Escape()));
		}

		// Doubled braces are string.Format's escape for literal braces.
		return string.Format("{{{0}}}", string.Join(",", csv.ToArray()));
	}

	/// <summary>
	/// Returns false for a null or empty asset, and otherwise true. Unparsable lines are skipped. A
	/// repeated index replaces the earlier text in place, keeping its position in the list.
	/// </summary>
	public static bool ProcessTextAsset(TextAsset asset, FastList<TextDatabase.Record> records, bool logDuplicity)
	{
		if (asset == null)
		{
			return false;
		}

		if (string.IsNullOrEmpty(asset.text))
		{
			return false;
		}

		using (StringReader reader = new StringReader(asset.text))
		{
			int textID;
			string line;

			int lineID = 0;
			while ((line = reader.ReadLine()) != null)
			{
				lineID++;

				string text;
				if (!ProcessLine(line, out textID, out text))
				{
					continue;
				}

				// Comment and blank lines report success with id -1, so they are dropped here.
				if (textID < 0)
				{
					continue;
				}

				// A linear search for every line, so the cost grows with the list size times the
				// line count.
				int index = records.FindIndex(obj => obj.Index == textID);
				if (logDuplicity && index != -1)
				{
				}

				if (index == -1)
				{
					records.Add(new TextDatabase.Record() { Index = textID, Text = text });
				}
				else
				{
					records[index] = new TextDatabase.Record() { Index = textID, Text = text };
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Any '#' starts a comment, so texts cannot contain one. Example: "12  Hello  # note" gives id
	/// 12 and text "Hello". A line holding only an id gives empty text.
	/// </summary>
	private static bool ProcessLine(string inLine, out int outTextID, out string outText)
	{
		outTextID = -1;
		outText = string.Empty;

		int commentIndex = inLine.IndexOf('#');
		if (commentIndex == 0) // Entire line is a comment.
		{
			return true;
		}

		if (commentIndex > 0) // Remove the end-of-line comment.
		{
			inLine = inLine.Remove(commentIndex);
		}

		inLine = inLine.Trim();

		if (inLine.Length == 0) // The line is empty.
		{
			return true;
		}

		char[] whitespace = new char[] { ' ', '\t', '\n', '\r' };
		int whitespaceIndex = inLine.IndexOfAny(whitespace);

		// After Trim the index cannot be 0, so this branch means the line has no whitespace.
		if (whitespaceIndex <= 0) // Single value (illegal or text-id).
		{
			if (!int.TryParse(inLine, out outTextID))
			{
				return false;
			}
		}
		else // Id and text separated by whitespace.
		{
			string textID = inLine.Substring(0, whitespaceIndex).Trim();
			if (!int.TryParse(textID, out outTextID))
			{
				return false;
			}

			outText = inLine.Substring(whitespaceIndex).Trim().Unescape();
		}
		
		outText = RemoveSpacesAroundNewLine(outText);

		return true;
	}

	/// <summary>
	/// Builds the settings name: "texts", the platform directory separator, then the abbreviation.
	/// </summary>
	private static string DeduceFilename(GameLanguage language)
	{
		return string.Format("texts{0}{1}", Path.DirectorySeparatorChar, language.GetAbbreviation());
	}

	private static string GetFilePostfixFormat(RuntimePlatform platform)
	{
		switch (platform)
		{
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
			case RuntimePlatform.LinuxPlayer:
			return ".{0}";

			default:
			return ".{0}";
		}
	}
	
	private static string RemoveSpacesAroundNewLine(string inText)
	{
		return inText.CollapseWhiteSpaces();
	}
}

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class DateTimeExtension
{
	// DateTime
	public const int NOW = 99900500;
	public const int X_Y_AGO = 99900501;
	public const int TODAY = 99900502;
	public const int YESTERDAY = 99900503;
	public const int TOMORROW = 99900504;
	public const int SECOND = 99900505;
	public const int SECONDS = 99900506;
	public const int MINUTE = 99900507;
	public const int MINUTES = 99900508;
	public const int HOUR = 99900509;
	public const int HOURS = 99900510;
	public const int DAY = 99900511;
	public const int DAYS = 99900512;
	public const int WEEK = 99900513;
	public const int WEEKS = 99900514;
	public const int MONTH = 99900515;
	public const int MONTHS = 99900516;
	public const int DAY_AGO = 99900517;
	public const int DAYS_AGO = 99900518;
	public const int WEEK_AGO = 99900519;
	public const int WEEKS_AGO = 99900520;
	public const int MONTH_AGO = 99900521;
	public const int MONTHS_AGO = 99900522;
	public const int YEAR_AGO = 99900523;
	public const int YEARS_AGO = 99900524;
	public const int SUNDAY = 99900600;
	public const int MONDAY = 99900601;
	public const int TUESDAY = 99900602;
	public const int WEDNESDAY = 99900603;
	public const int THURSDAY = 99900604;
	public const int FRIDAY = 99900605;
	public const int SATURDAY = 99900606;

	public static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static double ToEpoch(this DateTime @this)
	{
		return (@this - EpochStart).TotalSeconds;
	}

	public static DateTime FromEpoch(double epoch)
	{
		return EpochStart + TimeSpan.FromSeconds(epoch);
	}

#if !NETFX_CORE
	// DateTime
	public const int TIME_INVARIANT = 99900200;
	public const int TIME_ENGLISH_EUROPE = 99900201;
	public const int TIME_ENGLISH_AMERICA = 99900202;
	public const int TIME_GERMAN = 99900203;
	public const int TIME_FRENCH_EUROPE = 99900204;
	public const int TIME_FRENCH_CANADA = 99900205;
	public const int TIME_ITALIAN = 99900206;
	public const int TIME_SPANISH_EUROPE = 99900207;
	public const int TIME_SPANISH_AMERICA = 99900208;
	public const int TIME_RUSSIAN = 99900209;
	public const int TIME_JAPANESE = 99900210;
	public const int TIME_CHINESE = 99900211;
	public const int TIME_KOREAN = 99900212;
	
	public static readonly int[] DATE_INVARIANT = { 99900000, 99900100 };
	public static readonly int[] DATE_ENGLISH_EUROPE = { 99900001, 99900101 };
	public static readonly int[] DATE_ENGLISH_AMERICA = { 99900002, 99900102 };
	public static readonly int[] DATE_GERMAN = { 99900003, 99900103 };
	public static readonly int[] DATE_FRENCH_EUROPE = { 99900004, 99900104 };
	public static readonly int[] DATE_FRENCH_CANADA = { 99900005, 99900105 };
	public static readonly int[] DATE_ITALIAN = { 99900006, 99900106 };
	public static readonly int[] DATE_SPANISH_EUROPE = { 99900007, 99900107 };
	public static readonly int[] DATE_SPANISH_AMERICA = { 99900008, 99900108 };
	public static readonly int[] DATE_RUSSIAN = { 99900009, 99900109 };
	public static readonly int[] DATE_JAPANESE = { 99900010, 99900110 };
	public static readonly int[] DATE_CHINESE = { 99900011, 99900111 };
	public static readonly int[] DATE_KOREAN = { 99900012, 99900112 };
	
	public static string ToLongString(this DateTime @this, bool showTime = true, GeoRegion region = GeoRegion.Europe)
	{
		if (showTime)
			return string.Format("{0}, {1}", @this.ToDateString(true, region), @this.ToTimeString(region));
		else
			return @this.ToDateString(true, region);
	}
	
	public static string ToShortString(this DateTime @this, bool showTime = true, GeoRegion region = GeoRegion.Europe)
	{
		if (showTime)
			return string.Format("{0}, {1}", @this.ToDateString(false, region), @this.ToTimeString(region));
		else
			return @this.ToDateString(false, region);
	}

	public static string ToDateString(this DateTime @this, bool longDate, GeoRegion region = GeoRegion.Europe)
	{
		return @this.ToString(DateFormatString(TextDatabase.Language, longDate, region));
	}
	
	public static string ToTimeString(this DateTime @this, GeoRegion region = GeoRegion.Europe)
	{
		return @this.ToString(TimeFormatString(TextDatabase.Language, region));
	}
	
	public static string ToDaysString(this DateTime @this)
	{
		int dayDiff = Mathf.RoundToInt((float)(@this.Date - CloudDateTime.Today).TotalDays);
		if (dayDiff >= -7 && dayDiff < -1)
		{
			return TextDatabase.Localize[SUNDAY + (int)@this.DayOfWeek];
		}
		if (dayDiff == -1)
		{
			return TextDatabase.Localize[YESTERDAY];
		}
		if (dayDiff == 0)
		{
			return TextDatabase.Localize[TODAY];
		}
		if (dayDiff == 1)
		{
			return TextDatabase.Localize[TOMORROW];
		}
		if (dayDiff > 1 && dayDiff <= 7)
		{
			return TextDatabase.Localize[SUNDAY + (int)@this.DayOfWeek];
		}
		return @this.ToShortString(false);
	}
	
	public static string ToTimeUnitsAgoString(this DateTime @this)
	{
		int diffDays = (int)(CloudDateTime.Today - @this.Date).TotalDays;
		if (diffDays <= 0)
		{
			return TextDatabase.Localize[TODAY];
		}
		else if (diffDays < 7)
		{
			if (diffDays > 1)
			{
				return String.Format(TextDatabase.Localize[DAYS_AGO], diffDays);
			}
			return String.Format(TextDatabase.Localize[DAY_AGO], diffDays);
		}
		else if (diffDays < 28)
		{
			int weeks = Mathf.Clamp(diffDays / 7, 1, 4);
			if (weeks > 1)
			{
				return String.Format(TextDatabase.Localize[WEEKS_AGO], weeks);
			}
			return String.Format(TextDatabase.Localize[WEEK_AGO], weeks);
		}
		else if (diffDays < 365)
		{
			int months = Mathf.Clamp(diffDays / 30, 1, 11);
			if (months > 1)
			{
				return String.Format(TextDatabase.Localize[MONTHS_AGO], months);
			}
			return String.Format(TextDatabase.Localize[MONTH_AGO], months);
		}
		else
		{
			int years = diffDays / 365;
			if (years > 1)
			{
				return String.Format(TextDatabase.Localize[YEARS_AGO], years);
			}
			return String.Format(TextDatabase.Localize[YEAR_AGO], years);
		}
	}
	
	public static string ToTimeOrDateString(this DateTime @this, GeoRegion region = GeoRegion.Europe)
	{
		int dayDiff = Mathf.RoundToInt((float)(@this.Date - CloudDateTime.Today).TotalDays);
		if (dayDiff == 0)
		{
			return @this.ToTimeString(region);
		}
		return @this.ToDateString(false, region);
	}
	
	public static string ToTimeFromNowString(this DateTime @this, GeoRegion region = GeoRegion.Europe)
	{
		return @this.ToTimeFromDateString(CloudDateTime.UtcNow, region);
	}
	
	public static string ToTimeFromDateString(this DateTime @this, DateTime date, GeoRegion region = GeoRegion.Europe)
	{
		bool isFuture = (@this > date);
		TimeSpan timeFromDate = isFuture ? (@this - date) : (date - @this);
		return timeFromDate.ToAdaptiveString(region);
	}
	
	public static string DateFormatString(GameLanguage language, bool longDate, GeoRegion region = GeoRegion.Europe)
	{
		int index = longDate ? 0 : 1;
		int[] constantSet;
		switch (language)
		{
			case GameLanguage.English:
				constantSet = (region == GeoRegion.Europe) ? DATE_ENGLISH_EUROPE : DATE_ENGLISH_AMERICA;
				break;
			case GameLanguage.German:
				constantSet = DATE_GERMAN;
				break;
			case GameLanguage.French:
				constantSet = (region == GeoRegion.Europe) ? DATE_FRENCH_EUROPE : DATE_FRENCH_CANADA;
				break;
			case GameLanguage.Italian:
				constantSet = DATE_ITALIAN;
				break;
			case GameLanguage.Spanish:
				constantSet = (region == GeoRegion.Europe) ? DATE_SPANISH_EUROPE : DATE_SPANISH_AMERICA;
				break;
			case GameLanguage.Portuguese:
				constantSet = (region == GeoRegion.Europe) ? DATE_SPANISH_EUROPE : DATE_SPANISH_AMERICA;
				break;
			case GameLanguage.Russian:
				constantSet = DATE_RUSSIAN;
				break;
			case GameLanguage.Japanese:
				constantSet = DATE_JAPANESE;
				break;
			case GameLanguage.Chinese:
				constantSet = DATE_CHINESE;
				break;
			case GameLanguage.Korean:
				constantSet = DATE_KOREAN;
				break;
			case GameLanguage.Czech:
				constantSet = (region == GeoRegion.Europe) ? DATE_ENGLISH_EUROPE : DATE_ENGLISH_AMERICA;
				break;
			default:
				constantSet = DATE_INVARIANT;
				break;
		}

		int constant = constantSet[index];
		return TextDatabase.Localize[constant];
	}
	
	public static string TimeFormatString(GameLanguage language, GeoRegion region = GeoRegion.Europe)
	{
		int constant;
		switch (language)
		{
			case GameLanguage.English:
				constant = (region == GeoRegion.Europe) ? TIME_ENGLISH_EUROPE : TIME_ENGLISH_AMERICA;
				break;
			case GameLanguage.German:
				constant = TIME_GERMAN;
				break;
			case GameLanguage.French:
				constant = (region == GeoRegion.Europe) ? TIME_FRENCH_EUROPE : TIME_FRENCH_CANADA;
				break;
			case GameLanguage.Italian:
				constant = TIME_ITALIAN;
				break;
			case GameLanguage.Spanish:
				constant = (region == GeoRegion.Europe) ? TIME_SPANISH_EUROPE : TIME_SPANISH_AMERICA;
				break;
			case GameLanguage.Portuguese:
				constant = (region == GeoRegion.Europe) ? TIME_SPANISH_EUROPE : TIME_SPANISH_AMERICA;
				break;
			case GameLanguage.Russian:
				constant = TIME_RUSSIAN;
				break;
			case GameLanguage.Japanese:
				constant = TIME_JAPANESE;
				break;
			case GameLanguage.Chinese:
				constant = TIME_CHINESE;
				break;
			case GameLanguage.Korean:
				constant = TIME_KOREAN;
				break;
			case GameLanguage.Czech:
				constant = (region == GeoRegion.Europe) ? TIME_ENGLISH_EUROPE : TIME_ENGLISH_AMERICA;
				break;
			default:
				constant = TIME_INVARIANT;
				break;
		}
		return TextDatabase.Localize[constant];
	}
#endif
}

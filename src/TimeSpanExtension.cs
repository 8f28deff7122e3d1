using System;

public static class TimeSpanExtension
{
	// The span in its largest whole unit, e.g. "3 minutes" or "1 day", from the texts of
	// DateTimeExtension. The numbers read the same in every region.
	public static string ToAdaptiveString(this TimeSpan @this, GeoRegion region)
	{
		if (@this.TotalMinutes < 1.0)
		{
			return Units((int)@this.TotalSeconds, DateTimeExtension.SECOND, DateTimeExtension.SECONDS);
		}
		if (@this.TotalHours < 1.0)
		{
			return Units((int)@this.TotalMinutes, DateTimeExtension.MINUTE, DateTimeExtension.MINUTES);
		}
		if (@this.TotalDays < 1.0)
		{
			return Units((int)@this.TotalHours, DateTimeExtension.HOUR, DateTimeExtension.HOURS);
		}
		if (@this.TotalDays < 7.0)
		{
			return Units((int)@this.TotalDays, DateTimeExtension.DAY, DateTimeExtension.DAYS);
		}
		if (@this.TotalDays < 30.0)
		{
			return Units((int)@this.TotalDays / 7, DateTimeExtension.WEEK, DateTimeExtension.WEEKS);
		}
		return Units((int)@this.TotalDays / 30, DateTimeExtension.MONTH, DateTimeExtension.MONTHS);
	}

	private static string Units(int count, int singularTextID, int pluralTextID)
	{
		return string.Format(TextDatabase.Localize[count == 1 ? singularTextID : pluralTextID], count);
	}
}

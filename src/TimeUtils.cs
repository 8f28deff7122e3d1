using UnityEngine;
using System;

public sealed class TimeUtils {
	private TimeUtils() {
		//Class should not be instantiated since all attributes and functions are static
	}
	
	/// <summary>
	/// Given a TimeSpan value return a string ready to be shown over a GUI Text in a human way
	/// </summary>
	/// <param name="sp">Target TimeSpan value.</param>
	public static string FormatTimeSpan( TimeSpan sp ) {
		// Above one day the result shows days and hours, above one hour hours and minutes,
		// otherwise minutes and seconds. Each string starts with a space, and exactly 1 day or 1
		// hour drops to the smaller unit pair. For example, 90 minutes gives " 01h:30m".
		if( sp.TotalDays > 1d ) {
			return string.Format( " {0:00d}:{1:00h}", sp.Days, sp.Hours );
		}
		if( sp.TotalHours > 1d ) {
			return string.Format( " {0:00h}:{1:00m}", sp.Hours, sp.Minutes );
		}
		return string.Format( " {0:00m}:{1:00s}", sp.Minutes, sp.Seconds );
	}
}

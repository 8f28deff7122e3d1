using System;

/// <summary>
/// Settings for social module
/// </summary>
[Serializable]
public class SocialSettings
{
    /// <summary>
    /// This is a 24-hour pattern with no offset, and the two-date constructor writes values in UTC.
    /// </summary>
    const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// If set to 1 it will open the social screen by default on each launch instead of the main menu
    /// </summary>
    public int NewsInSocialClub;

    /// <summary>
    /// Contest start date and time
    /// </summary>
    [UnityEngine.SerializeField]
    public string ContestStarts;

    /// <summary>
    /// Contest end date and time
    /// </summary>
    [UnityEngine.SerializeField]
    public string ContestEnds;

    /// <summary>
    /// Construct default instance
    /// </summary>
    public SocialSettings()
    {
        // Empty strings make the date getters return default(DateTime) instead of throwing.
        this.ContestStarts = string.Empty;
        this.ContestEnds = string.Empty;
    }

    /// <summary>
    /// Construct instance with start and end contest dates
    /// </summary>
    public SocialSettings(DateTime start, DateTime end)
    {
        // Both dates are converted to UTC before formatting, so equal instants produce equal
        // strings regardless of local time zone.
        this.ContestStarts = start.ToUniversalTime().ToString(DATE_TIME_FORMAT);
        this.ContestEnds = end.ToUniversalTime().ToString(DATE_TIME_FORMAT);
    }

    /// <summary>
    /// Contest start date and time as <see cref="DateTime"/>
    /// </summary>
    public DateTime ContestStartsDate
    {
        get
        {
            // The parsed value is cached after the first call. The string carries no offset, so
            // the result has no time zone attached.
            if (m_ContestStartsDate == default(DateTime) && !string.IsNullOrEmpty(ContestStarts))
                m_ContestStartsDate = DateTime.Parse(ContestStarts);
            return m_ContestStartsDate;
        }
    }

    /// <summary>
    /// Contest end date and time as <see cref="DateTime"/>
    /// </summary>
    public DateTime ContestEndsDate
    {
        get
        {
            // Parsing and caching work the same way as for the start date.
            if (m_ContestEndsDate == default(DateTime) && !string.IsNullOrEmpty(ContestEnds))
                m_ContestEndsDate = DateTime.Parse(ContestEnds);
            return m_ContestEndsDate;
        }
    }

    /// <summary>
    /// Contest start date and time as string
    /// </summary>
    public string ContestStart
    {
        // This returns the raw stored text, not the parsed date.
        get
        {
            return ContestStarts;
        }
    }
    
    /// <summary>
    /// Contest end date and time as string
    /// </summary>
    public string ContestEnd
    {
        get
        {
            return ContestEnds;
        }
    }

    /// @cond private
    DateTime m_ContestStartsDate;
    DateTime m_ContestEndsDate;
    /// @endcond
}

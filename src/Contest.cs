using System;
using UnityEngine;

/// <summary>
/// The photo contest scheduled by the social settings (GameSettings.Social): whether it runs now,
/// and events when it starts or finishes while the game runs.
/// </summary>
public sealed class Contest : SingletonMonoBehaviourPersistent<Contest>
{
	public event Action ContestStarted;
	public event Action ContestFinished;

	DateTime m_LastCheck;

	public bool IsActiveNow
	{
		get
		{
			// the settings' dates are UTC
			DateTime now = CloudDateTime.UtcNow;
			SocialSettings social = GameSettings.Social;
			return social.ContestStartsDate != default(DateTime)
				&& now >= social.ContestStartsDate
				&& now < social.ContestEndsDate;
		}
	}

	/// <summary>
	/// Raises ContestStarted or ContestFinished when the scheduled start or end has come since the
	/// last check, and tells whether the contest runs now.
	/// </summary>
	public bool Check()
	{
		DateTime now = CloudDateTime.UtcNow;
		SocialSettings social = GameSettings.Social;
		Action changed = null;
		if (m_LastCheck < social.ContestStartsDate && IsActiveNow)
		{
			changed = ContestStarted;
		}
		else if (m_LastCheck < social.ContestEndsDate && social.ContestEndsDate <= now)
		{
			changed = ContestFinished;
		}
		m_LastCheck = now;
		if (changed != null)
		{
			changed();
		}
		return IsActiveNow;
	}

	void Update()
	{
		Check();
	}

	protected override void BaseAwake()
	{
		m_LastCheck = CloudDateTime.UtcNow;
	}

	protected override void BaseDestroy()
	{
	}
}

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

	bool m_Active;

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
	/// Compares the schedule with the last check, raises ContestStarted or ContestFinished on a
	/// change and tells whether the contest runs now.
	/// </summary>
	public bool Check()
	{
		bool active = IsActiveNow;
		if (active != m_Active)
		{
			m_Active = active;
			Action changed = active ? ContestStarted : ContestFinished;
			if (changed != null)
			{
				changed();
			}
		}
		return active;
	}

	void Update()
	{
		Check();
	}

	protected override void BaseAwake()
	{
		m_Active = IsActiveNow;
	}

	protected override void BaseDestroy()
	{
	}
}

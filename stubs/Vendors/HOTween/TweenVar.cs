// Stand-in for the HOTween tweening library: a free-standing eased value that its owner advances by hand.
using System;

namespace Holoville.HOTween
{
	public sealed class TweenVar
	{
		private readonly float m_Start;
		private readonly float m_End;
		private readonly float m_Duration;
		private readonly EaseType m_Ease;

		public TweenVar(float start, float end, float duration, EaseType ease)
		{
			m_Start = start;
			m_End = end;
			m_Duration = duration;
			m_Ease = ease;
			value = start;
		}

		public float elapsed { get; private set; }

		public float value { get; private set; }

		public void Update(float deltaTime)
		{
			elapsed = Math.Min(elapsed + deltaTime, m_Duration);
			value = m_Start + (m_End - m_Start) * HOTween.Ease(m_Ease, m_Duration > 0 ? elapsed / m_Duration : 1f);
		}
	}
}

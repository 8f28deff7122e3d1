// Stand-in for the HOTween tweening library: a sequence plays its appended tweens one after the other; it starts paused until Play.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public sealed class Sequence : TweenBase
	{
		private readonly List<Tweener> m_Tweens = new List<Tweener>();
		private float m_Duration;

		public Sequence()
		{
			Pause();
			HOTween.Add(this);
		}

		internal override float Duration
		{
			get { return m_Duration; }
		}

		// The tween runs as a part of the sequence from then on, no longer on its own.
		public void Append(Tweener tween)
		{
			HOTween.Remove(tween);
			m_Tweens.Add(tween);
			m_Duration += tween.Duration;
		}

		internal override void Goto(float position)
		{
			float start = 0;
			foreach (Tweener tween in m_Tweens)
			{
				if (position < start) break;
				tween.Goto(Math.Min(position - start, tween.Duration));
				start += tween.Duration;
			}
		}
	}
}

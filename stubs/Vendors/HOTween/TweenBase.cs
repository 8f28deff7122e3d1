// Stand-in for the HOTween tweening library, its core: what tweens and sequences share - elapsed time, loops, pause, kill and callbacks.
using System;
using Holoville.HOTween;

namespace Holoville.HOTween.Core
{
	public abstract class TweenBase
	{
		private float m_Elapsed;
		private int m_LoopsDone;
		private Action m_OnStepComplete;
		private Action m_OnComplete;

		// -1 loops for ever.
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public bool autoKillOnComplete = true;

		public bool isPaused { get; private set; }
		public bool isComplete { get; private set; }

		public float fullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : Duration * loops; }
		}

		public float fullElapsed
		{
			get { return m_Elapsed; }
		}

		// Length of one loop.
		internal abstract float Duration { get; }

		internal virtual bool IsTargetDestroyed
		{
			get { return false; }
		}

		// Sets the tweened values to the given time within one loop.
		internal abstract void Goto(float position);

		public void ApplyCallback(CallbackType type, Action callback)
		{
			if (type == CallbackType.OnComplete)
				m_OnComplete = callback;
			else
				m_OnStepComplete = callback;
		}

		public void Play()
		{
			isPaused = false;
		}

		public void Pause()
		{
			isPaused = true;
		}

		public void Kill()
		{
			HOTween.Remove(this);
		}

		public void Rewind()
		{
			m_Elapsed = 0;
			m_LoopsDone = 0;
			isComplete = false;
			Goto(0);
		}

		internal void Step(float deltaTime)
		{
			if (isPaused || isComplete) return;

			m_Elapsed += deltaTime;
			if (loops >= 0 && m_Elapsed >= fullDuration)
			{
				Finish();
				return;
			}

			float duration = Duration;
			if (duration <= 0) return;

			// Restart loops: each loop that ends reaches the end values, then the next one starts over.
			int loop = (int)(m_Elapsed / duration);
			for (; m_LoopsDone < loop; ++m_LoopsDone)
			{
				Goto(duration);
				if (m_OnStepComplete != null) m_OnStepComplete();
			}
			Goto(m_Elapsed - loop * duration);
		}

		internal void Finish()
		{
			m_Elapsed = fullDuration;
			Goto(Duration);
			isComplete = true;
			if (autoKillOnComplete) Kill();

			if (m_OnStepComplete != null) m_OnStepComplete();
			if (m_OnComplete != null) m_OnComplete();
		}
	}
}

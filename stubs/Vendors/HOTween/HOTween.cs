// Stand-in for the HOTween tweening library: HOTween.To/From/Complete; the registered tweens advance by Time.deltaTime on each frame of the engine's loop.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseOutQuad,
		EaseOutSine
	}

	public enum LoopType
	{
		Restart
	}

	public enum CallbackType
	{
		OnStepComplete,
		OnComplete
	}

	public static class HOTween
	{
		private static readonly List<TweenBase> s_Tweens = new List<TweenBase>();

		static HOTween()
		{
			VendorLoop.Frame += Update;
			VendorLoop.Started += s_Tweens.Clear;
		}

		// Tweens the named property or field of the target from its value when the tween starts to endValue.
		public static Tweener To(object target, float duration, string property, object endValue)
		{
			Tweener tween = new Tweener(target, duration, property, endValue, false);
			Add(tween);
			return tween;
		}

		// Sets the named property or field to startValue at once and tweens it back to the value it had.
		public static Tweener From(object target, float duration, string property, object startValue)
		{
			Tweener tween = new Tweener(target, duration, property, startValue, true);
			Add(tween);
			return tween;
		}

		// Jumps to the end and raises the callbacks; an endless tween has no end and is left running.
		public static void Complete(Tweener tween)
		{
			if (tween.isComplete || tween.loops < 0) return;
			tween.Finish();
		}

		internal static void Add(TweenBase tween)
		{
			VendorLoop.Run();
			s_Tweens.Add(tween);
		}

		internal static void Remove(TweenBase tween)
		{
			s_Tweens.Remove(tween);
		}

		internal static float Ease(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.EaseOutQuad: return t * (2f - t);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI * 0.5);
				default: return t;
			}
		}

		private static void Update()
		{
			foreach (TweenBase tween in s_Tweens.ToArray())
			{
				// A tween killed by another one's callback this frame is not stepped any more.
				if (!s_Tweens.Contains(tween)) continue;
				if (tween.IsTargetDestroyed)
				{
					Remove(tween);
					continue;
				}
				tween.Step(Time.deltaTime);
			}
		}
	}
}

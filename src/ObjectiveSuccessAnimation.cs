/*
 * Plays a one-shot success animation on a GUI widget, driven by elapsed time. The widget fades in
 * while scaling from a start scale to 1, pulses up and back, holds, then fades out and hides.
 * Start arms it, the owner calls Update with the frame time, and IsActive reports whether the
 * timer runs, where -1 means idle.
 */
using UnityEngine;

public class ObjectiveSuccessAnimation
{
	private GuiDisplayObject m_Widget;
	private float m_Timer;

	private float FADE_IN_SCALE;
	private float PULSE_SCALE;

	private float FADE_IN_DURATION;
	private float PULSE_START;
	private float PULSE_DURATION;
	private float HOLD_START;
	private float HOLD_DURATION;
	private float FADE_OUT_START;
	private float FADE_OUT_DURATION;
	private float FADE_OUT_END;

	ObjectiveSuccessAnimation()
	{
	}

	public ObjectiveSuccessAnimation(GuiDisplayObject widget, float fadeInDuration, float pulseDuration, float holdDuration, float fadeOutDuration, float fadeInScale, float pulseScale)
	{
		FADE_IN_DURATION = fadeInDuration;
		PULSE_DURATION = pulseDuration;
		HOLD_DURATION = holdDuration;
		FADE_OUT_DURATION = fadeOutDuration;
		FADE_IN_SCALE = fadeInScale;
		PULSE_SCALE = pulseScale;
		
		// Phase boundaries are cumulative: durations 0.2, 0.4, 1 and 0.3 put the pulse at 0.2, the
		// hold at 0.6, the fade-out at 1.6 and the end at 1.9 seconds.
		PULSE_START = FADE_IN_DURATION;
		HOLD_START = PULSE_START + PULSE_DURATION;
		FADE_OUT_START = HOLD_START + HOLD_DURATION;
		FADE_OUT_END = FADE_OUT_START + FADE_OUT_DURATION;

		m_Timer = -1f;
		m_Widget = widget;
		m_Widget.FadeAlpha = 0;
		m_Widget.IsVisible = false;
	}

	public void Start()
	{
		m_Widget.FadeAlpha = 0;
		m_Widget.IsVisible = true;
		m_Widget.GuiTransform.LocalScale = new Vector2(FADE_IN_SCALE, FADE_IN_SCALE);
		m_Timer = 0f;
	}

	public bool IsActive()
	{
		return m_Timer >= 0f;
	}

	public void Update(float deltaTime)
	{
		if (m_Timer >= 0f)
		{
			m_Timer += deltaTime;
			if (m_Timer < PULSE_START)
			{
				float fadeIn = Sinerp(m_Timer / FADE_IN_DURATION);
				m_Widget.FadeAlpha = fadeIn;
				// Blends from FADE_IN_SCALE at alpha 0 to a scale of 1 at alpha 1.
				float scale = fadeIn + FADE_IN_SCALE * (1f - fadeIn);
				m_Widget.GuiTransform.LocalScale = new Vector2(scale, scale);
			}
			else if (m_Timer < HOLD_START)
			{
				m_Widget.FadeAlpha = 1f;
				float pulse = m_Timer - PULSE_START;
				// Turns pulse progress into a triangle rising from 0 to 1 at the halfway point and
				// back, so the scale peaks at 1 plus PULSE_SCALE.
				float doublePulse = pulse / PULSE_DURATION;
				if (doublePulse > 0.5f)
					doublePulse = 2.0f - 2.0f * doublePulse;
				else
					doublePulse *= 2f;
				doublePulse = Sinerp(doublePulse);
				float scale = 1f + doublePulse * PULSE_SCALE;
				m_Widget.GuiTransform.LocalScale = new Vector2(scale, scale);
			}
			else if (m_Timer < FADE_OUT_START)
			{
				m_Widget.GuiTransform.LocalScale = Vector2.one;
			}
			else if (m_Timer < FADE_OUT_END)
			{
				float fadeOut = m_Timer - FADE_OUT_START;
				float alpha = Sinerp(fadeOut / FADE_OUT_DURATION);
				m_Widget.FadeAlpha = 1f - alpha;
			}
			else
			{
				// Past the end, the widget hides and the timer returns to idle.
				m_Widget.FadeAlpha = 0;
				m_Widget.IsVisible = false;
				m_Timer = -1;
			}
		}
	}

	/// <summary>
	/// Returns a float value between 0 and 1 such that when fed into
	/// a lerp function, creates an effect similar to ease-in/ease-out.
	///
	/// This is simply a way to smooth out an input that was previously linear (i.e., 0.0, 0.5, 1.0).
	/// </summary>
	private float Sinerp(float val01)
	{
		// Maps 0 to 0, 0.5 to about 0.71 and 1 to 1.
		return Mathf.Sin((Mathf.PI / 2.0f) * val01);
	}
}

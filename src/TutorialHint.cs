/*
 * Drives a tutorial hint bubble through the states IsHide, FadeIn, IsShow, FadeOut and GreenTime
 * while its background and glow pulse in scale every frame. Show is the entry point. Immediately
 * switches at once and fires the callback directly. Other show types play the hint's interpolator
 * forward to show it or in reverse to hide it. A GreenFade hide first runs the success animation
 * and one large pulse for m_GreenTime seconds. The interpolator handlers detach themselves, so
 * each play fires its callback once.
 */
using System;
using UnityEngine;

public sealed class TutorialHint : MonoBehaviour
{
	public delegate void TutorialHintDoneDelegate();

	public delegate void TutorialHintIsShownDelegate();

	public enum E_TutorialHintState
	{
		IsShow,
		IsHide,
		FadeIn,
		FadeOut,
		GreenTime
	}

	public enum E_ShowType
	{
		Immediately,
		GreenFade,
		NormalFade,
		// How Tutorial hides a step's hint: at once when the step is skipped over, with the green
		// celebration when it is done, faded when it is not.
		Progress = Immediately,
		Success = GreenFade,
		Failure = NormalFade,
	}

	/// <summary>
	/// Pulse phase speed in radians per second. Because |sin| repeats every π, the defaults give a
	/// pulse of about 0.52 s that grows the scale up to 1.25 times.
	/// </summary>
	[SerializeField]
	private float m_PulseEffectSpeed = 6f;

	[SerializeField]
	private float m_PulseEffectScale = 0.25f;

	/// <summary>
	/// Peak extra scale for the single pulse on success; the default gives up to 2.5 times the base
	/// scale.
	/// </summary>
	[SerializeField]
	private float m_BigPulseEffectScale = 1.5f;

	[SerializeField]
	private float m_GreenTime = 0.8f;

	private GuiGroup m_Hint;

	private GuiImage m_Background;

	private GuiText m_HintText;

	private GuiTransformInterpolator m_HintAnimation;

	/// <summary>
	/// Base scales that the pulse multiplies. They are recaptured when the big pulse starts and
	/// reset to the first-seen scales after a text change.
	/// </summary>
	private Vector2 m_HintOriginalScale;

	private Vector2 m_HintGlowOriginalScale;

	private bool m_HintOriginalRectIsValid;

	private float m_PulseEffectTime;

	private string m_Text;

	private int m_TextId = -1;

	private Color m_DefaultBackgroundColor;

	private float m_GreenTimer;

	private GuiBehaviour m_Behaviour;

	private bool m_Initialized;

	private E_TutorialHintState m_ETutorialHintState = E_TutorialHintState.IsHide;

	private GuiImage m_Glow;

	private GuiImage m_ObjectiveSuccess;

	private ObjectiveSuccessAnimation m_ObjectiveCompleted;

	private bool m_DoBigPulse;

	private bool m_RectInitialized;

	private Vector2 m_HintOriginalScaleInit;

	private Vector2 m_HintGlowOriginalScaleInit;

	public int textId
	{
		get
		{
			return m_TextId;
		}
		set
		{
			SetTextId(value);
		}
	}

	public E_TutorialHintState hintState
	{
		get
		{
			return m_ETutorialHintState;
		}
	}

	public GuiGroup guiHint
	{
		get
		{
			return m_Hint;
		}
	}

	public GuiBehaviour Behaviour
	{
		get
		{
			if (object.Equals(m_Behaviour, null))
			{
				m_Behaviour = base.gameObject.GetComponent<GuiBehaviour>();
			}
			return m_Behaviour;
		}
	}

	public TutorialHintDoneDelegate TutorialHintDone;

	public TutorialHintIsShownDelegate TutorialHintIsShown;

	private void Awake()
	{
		m_Hint = Behaviour.GetChild<GuiGroup>("tutorial_Hint");
		m_Background = m_Hint.GetChild<GuiImage>("Background");
		m_DefaultBackgroundColor = m_Background.Color;
		m_HintText = m_Hint.GetChild<GuiText>("Label");
		m_HintAnimation = m_Hint.GetComponent<GuiTransformInterpolator>();
		m_Glow = m_Hint.GetChild<GuiImage>("Glow");
		m_ObjectiveSuccess = m_Hint.GetChild<GuiImage>("ObjectiveSuccess");
		// The first four arguments are fractions of m_GreenTime that add up to it, e.g. 0.24 + 0 +
		// 0.4 + 0.16 = 0.8 s with the default.
		m_ObjectiveCompleted = new ObjectiveSuccessAnimation(m_ObjectiveSuccess, m_GreenTime * 0.3f, m_GreenTime * 0f, m_GreenTime * 0.5f, m_GreenTime * 0.2f, 15f, 0.2f);
		if (null != m_HintAnimation)
		{
			m_HintAnimation.Initialize();
		}
		ResetHintStates();
		// The hint starts fully transparent, and the -1 lets the first non-negative id pass
		// SetTextId's duplicate check.
		Behaviour.FadeAlpha = 0f;
		m_TextId = -1;
		m_Initialized = true;
	}

	private void OnDestroy()
	{
		if (null != m_HintAnimation)
		{
			m_HintAnimation.Stop();
		}
		m_Initialized = false;
	}

	private void Update()
	{
		// The base scale is re-read on the first frame and after each text change, which clears
		// this flag.
		if (!m_HintOriginalRectIsValid)
		{
			SaveLastRect(true);
			m_HintOriginalRectIsValid = true;
		}
		if (m_HintOriginalRectIsValid)
		{
			if (m_DoBigPulse)
			{
				OneBigPulse();
			}
			else
			{
				Pulse();
			}
		}
		if (m_ETutorialHintState == E_TutorialHintState.GreenTime)
		{
			float deltaTime = Time.deltaTime;
			m_ObjectiveCompleted.Update(deltaTime);
			m_GreenTimer -= deltaTime;
			// When the green time runs out, the reverse play fades the hint out and OnHideHint
			// fires the done callback.
			if ((0f > m_GreenTimer) && null != m_HintAnimation)
			{
				m_HintAnimation.InterpolatorReverseDone += OnHideHint;
				m_HintAnimation.Play(true);
				m_ETutorialHintState = E_TutorialHintState.FadeOut;
			}
		}
	}

	private void OneBigPulse()
	{
		// This runs only up to half a period, so the scale swells once and then keeps its last
		// value. With the defaults the speed is 6 / (0.8 × 0.7) ≈ 10.7 rad/s, which gives about
		// 0.29 s.
		if (!(m_PulseEffectTime > (float)Math.PI))
		{
			UpdatePulse(m_BigPulseEffectScale);
			m_PulseEffectTime += Time.deltaTime * (m_PulseEffectSpeed / (m_GreenTime * 0.7f));
		}
	}

	private void Pulse()
	{
		UpdatePulse(m_PulseEffectScale);
		// On the first frame in GreenTime the small pulse hands over to the big one, which grows
		// from the scale reached at this moment.
		if (m_ETutorialHintState == E_TutorialHintState.GreenTime)
		{
			m_DoBigPulse = true;
			m_PulseEffectTime = 0f;
			SaveLastRect();
		}
		else
		{
			UpdatePulseTime();
		}
	}

	private void UpdatePulse(float ownScale)
	{
		Vector2 vector = m_HintOriginalScale;
		Vector2 vector2 = m_HintGlowOriginalScale;
		// Factor = 1 + |sin t| × scale, e.g. t = π/2 with scale 0.25 gives 1.25.
		float num = 1f + Mathf.Abs(Mathf.Sin(m_PulseEffectTime)) * ownScale;
		vector *= num;
		vector2 *= num;
		m_Background.GuiTransform.LocalScale = vector;
		m_Glow.GuiTransform.LocalScale = vector2;
	}

	private void UpdatePulseTime()
	{
		m_PulseEffectTime += Time.deltaTime * m_PulseEffectSpeed;
		// Wrapping at 2π keeps the value small without a visible jump, since |sin| repeats every
		// π.
		if (m_PulseEffectTime > (float)Math.PI * 2f)
		{
			m_PulseEffectTime -= (float)Math.PI * 2f;
		}
	}

	private void SaveLastRect(bool takeInit = false)
	{
		if (!m_RectInitialized)
		{
			m_HintOriginalScaleInit = m_Background.GuiTransform.LocalScale;
			m_HintGlowOriginalScaleInit = m_Glow.GuiTransform.LocalScale;
			m_RectInitialized = true;
		}
		if (takeInit)
		{
			m_HintOriginalScale = m_HintOriginalScaleInit;
			m_HintGlowOriginalScale = m_HintGlowOriginalScaleInit;
		}
		else
		{
			m_HintOriginalScale = m_Background.GuiTransform.LocalScale;
			m_HintGlowOriginalScale = m_Glow.GuiTransform.LocalScale;
		}
	}

	public void Show(bool on, E_ShowType showType = E_ShowType.GreenFade)
	{
		if (!m_Initialized)
		{
			return;
		}
		if (showType == E_ShowType.Immediately)
		{
			if (null != m_HintAnimation)
			{
				// Detaching both handlers and stopping ends any pending fade without its callback;
				// the callback for the immediate switch fires here instead.
				m_HintAnimation.InterpolatorDone -= OnShowHint;
				m_HintAnimation.InterpolatorReverseDone -= OnHideHint;
				m_HintAnimation.Stop();
			}
			if (on)
			{
				m_ETutorialHintState = E_TutorialHintState.IsShow;
				Behaviour.FadeAlpha = 1f;
				m_Background.Color = m_DefaultBackgroundColor;
				if (this.TutorialHintIsShown != null)
				{
					this.TutorialHintIsShown();
				}
			}
			else
			{
				m_ETutorialHintState = E_TutorialHintState.IsHide;
				Behaviour.FadeAlpha = 0f;
				if (this.TutorialHintDone != null)
				{
					this.TutorialHintDone();
				}
			}
			m_Hint.IsVisible = on;
		}
		else if (on)
		{
			m_Hint.IsVisible = on;
			m_Background.Color = m_DefaultBackgroundColor;
			if (null != m_HintAnimation)
			{
				// OnShowHint sets IsShow and detaches itself when the forward play finishes.
				m_HintAnimation.InterpolatorDone += OnShowHint;
				m_HintAnimation.Play();
				m_ETutorialHintState = E_TutorialHintState.FadeIn;
			}
		}
		else if (showType == E_ShowType.NormalFade)
		{
			if (null != m_HintAnimation)
			{
				m_HintAnimation.InterpolatorReverseDone += OnHideHint;
				m_HintAnimation.Play(true);
				m_ETutorialHintState = E_TutorialHintState.FadeOut;
			}
		}
		else if (m_ETutorialHintState != E_TutorialHintState.GreenTime)
		{
			if (null != m_HintAnimation)
			{
				m_HintAnimation.Stop();
			}
			m_GreenTimer = m_GreenTime;
			m_ObjectiveSuccess.IsVisible = true;
			m_ObjectiveCompleted.Start();
			m_Glow.IsVisible = true;
			m_ETutorialHintState = E_TutorialHintState.GreenTime;
		}
	}

	private void OnShowHint(GuiTransformInterpolator interpolator)
	{
		m_ETutorialHintState = E_TutorialHintState.IsShow;
		m_HintAnimation.InterpolatorDone -= OnShowHint;
		if (this.TutorialHintIsShown != null)
		{
			this.TutorialHintIsShown();
		}
	}

	private void OnHideHint(GuiTransformInterpolator interpolator)
	{
		m_HintAnimation.InterpolatorReverseDone -= OnHideHint;
		if (this.TutorialHintDone != null)
		{
			this.TutorialHintDone();
		}
		ResetHintStates();
	}

	private void SetTextId(int textId)
	{
		// Negative ids and the current id are ignored, so setting the same id twice does not reset
		// the pulse base.
		if (textId < 0 || textId == m_TextId)
		{
			return;
		}
		m_HintOriginalRectIsValid = false;
		m_TextId = textId;
		m_HintText.TextID = textId;
		Behaviour.SetHasChanged(true);
	}

	private void ResetHintStates()
	{
		m_ETutorialHintState = E_TutorialHintState.IsHide;
		m_PulseEffectTime = 0f;
		m_DoBigPulse = false;
		// Visibility is changed only when all three objects exist; the state and pulse are reset
		// regardless.
		if ((bool)m_Hint && (bool)m_Glow && (bool)m_ObjectiveSuccess)
		{
			m_Hint.IsVisible = false;
			m_Glow.IsVisible = false;
			m_ObjectiveSuccess.IsVisible = false;
		}
	}
}

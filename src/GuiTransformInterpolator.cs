using System;
using Interpolators;
using UnityEngine;

// A named interpolation of the widget on the same object between two states: the start, taken
// when it is initialized (rect, scale, rotation, alpha), and the target: the start moved by
// m_Offset (or the rect given to SetTargetPos), scaled by m_Scale, turned by m_Rotation, with
// alpha m_Alpha. Play runs from where the widget is to the target, or back to the start when
// reversed; InterpolatorDone / InterpolatorReverseDone tell the end.
public sealed class GuiTransformInterpolator : MonoBehaviour
{
	public delegate void InterpolatorDoneDelegate(GuiTransformInterpolator interpolator);
	public delegate void InterpolatorReverseDoneDelegate(GuiTransformInterpolator interpolator);

	private struct State
	{
		public Rect Rect;
		public Vector2 Scale;
		public float Rotation;
		public float Alpha;
	}

	[SerializeField] private string m_Name;
	[SerializeField] private float m_Duration = 0.25f;
	[SerializeField] private E_Curve m_Curve = E_Curve.EaseInOut;
	[SerializeField] private Vector2 m_Offset;
	[SerializeField] private Vector2 m_Scale = Vector2.one;
	[SerializeField] private float m_Rotation;
	[SerializeField] private float m_Alpha = 1f;

	[NonSerialized] private bool m_Initialized;
	[NonSerialized] private State m_Start;
	[NonSerialized] private State m_Target;
	[NonSerialized] private State m_From;
	[NonSerialized] private State m_To;
	[NonSerialized] private bool m_Playing;
	[NonSerialized] private bool m_Reverse;
	[NonSerialized] private float m_Time;
	[NonSerialized] private GuiBehaviour m_Behaviour;

	public InterpolatorDoneDelegate InterpolatorDone;
	public InterpolatorReverseDoneDelegate InterpolatorReverseDone;

	public GuiBehaviour Behaviour
	{
		get
		{
			if (m_Behaviour == null)
			{
				m_Behaviour = GetComponent<GuiBehaviour>();
			}
			return m_Behaviour;
		}
	}

	public bool initialized
	{
		get { return m_Initialized; }
	}

	public float duration
	{
		get { return m_Duration; }
	}

	// The reverse flag of the last Play.
	public bool lastPlayedParam
	{
		get { return m_Reverse; }
	}

	// The interpolator of that name on the widget, or null.
	public static GuiTransformInterpolator FindByName(GuiBehaviour behaviour, string name)
	{
		if (behaviour == null)
		{
			return null;
		}
		foreach (GuiTransformInterpolator interpolator in behaviour.GetComponents<GuiTransformInterpolator>())
		{
			if (interpolator.m_Name == name)
			{
				return interpolator;
			}
		}
		return null;
	}

	// Takes the widget's present state as the start.
	public void Initialize()
	{
		m_Playing = false;
		m_Start = Capture();
		m_Target = new State
		{
			Rect = new Rect(m_Start.Rect.x + m_Offset.x, m_Start.Rect.y + m_Offset.y, m_Start.Rect.width, m_Start.Rect.height),
			Scale = new Vector2(m_Start.Scale.x * m_Scale.x, m_Start.Scale.y * m_Scale.y),
			Rotation = m_Start.Rotation + m_Rotation,
			Alpha = m_Alpha,
		};
		m_Initialized = true;
	}

	public void SetTargetPos(Rect rect)
	{
		if (!m_Initialized)
		{
			Initialize();
		}
		m_Target.Rect = rect;
	}

	public void Play(bool reverse = false, bool immediately = false)
	{
		if (!m_Initialized)
		{
			Initialize();
		}
		m_Reverse = reverse;
		m_From = Capture();
		m_To = reverse ? m_Start : m_Target;
		m_Time = 0;
		m_Playing = true;
		if (immediately || m_Duration <= 0)
		{
			Finish();
		}
	}

	// Stops where it is, without the done notice.
	public void Stop()
	{
		m_Playing = false;
	}

	private void Update()
	{
		if (!m_Playing)
		{
			return;
		}
		m_Time += Time.deltaTime;
		if (m_Time >= m_Duration)
		{
			Finish();
			return;
		}
		Apply(Curve.Evaluate(m_Curve, m_Time / m_Duration));
	}

	private void Finish()
	{
		Apply(1f);
		m_Playing = false;
		if (m_Reverse)
		{
			if (InterpolatorReverseDone != null)
			{
				InterpolatorReverseDone(this);
			}
		}
		else if (InterpolatorDone != null)
		{
			InterpolatorDone(this);
		}
	}

	private State Capture()
	{
		GuiTransform t = Behaviour.GuiTransform;
		return new State
		{
			Rect = t.LocalPosition,
			Scale = t.LocalScale,
			Rotation = t.LocalRotation,
			Alpha = Behaviour.FadeAlpha,
		};
	}

	private void Apply(float f)
	{
		GuiTransform t = Behaviour.GuiTransform;
		t.LocalPosition = new Rect(
			Mathf.Lerp(m_From.Rect.x, m_To.Rect.x, f),
			Mathf.Lerp(m_From.Rect.y, m_To.Rect.y, f),
			Mathf.Lerp(m_From.Rect.width, m_To.Rect.width, f),
			Mathf.Lerp(m_From.Rect.height, m_To.Rect.height, f));
		t.LocalScale = new Vector2(Mathf.Lerp(m_From.Scale.x, m_To.Scale.x, f), Mathf.Lerp(m_From.Scale.y, m_To.Scale.y, f));
		t.LocalRotation = Mathf.Lerp(m_From.Rotation, m_To.Rotation, f);
		Behaviour.FadeAlpha = Mathf.Lerp(m_From.Alpha, m_To.Alpha, f);
	}
}

using System;
using UnityEngine;

public delegate void GuiButtonHandler(GuiButton button);

// A control that is pressed and released by touch: Pressed on touch down, Released on a touch
// that ends on it, Repeated while it is held. Its text is the GuiText child named LABEL. The scene
// may name the Released handler (a public method of a component that takes the button), as a debug
// view hooks a tool's method; the code's own handler replaces it.
public class GuiButton : GuiControl
{
	public const string LABEL = "Label";

	private const float REPEAT_DELAY = 0.5f;
	private const float REPEAT_INTERVAL = 0.1f;

	public GuiButtonHandler Released;
	public GuiButtonHandler Pressed;
	public GuiButtonHandler Repeated;

	[SerializeField] private MonoBehaviour m_ReleasedTarget;
	[SerializeField] private string m_ReleasedMethod;

	[NonSerialized] private bool m_IsDown;
	[NonSerialized] private float m_NextRepeatTime;

	public string Text
	{
		get { return GetText(LABEL); }
		set { SetText(LABEL, value); }
	}

	public int TextID
	{
		get { return GetTextID(LABEL); }
		set { SetTextID(LABEL, value); }
	}

	protected override string CurrentState
	{
		get { return (m_IsDown && IsEnabled) ? STATE_DOWN : base.CurrentState; }
	}

	protected GuiText GetLabel(string labelName)
	{
		return GetChild<GuiText>(labelName);
	}

	protected string GetText(string labelName)
	{
		GuiText label = GetLabel(labelName);
		return label != null ? label.Text : string.Empty;
	}

	protected int GetTextID(string labelName)
	{
		GuiText label = GetLabel(labelName);
		return label != null ? label.TextID : 0;
	}

	protected void SetText(string labelName, string text)
	{
		GuiText label = GetLabel(labelName);
		if (label != null)
		{
			label.Text = text;
		}
	}

	protected void SetTextID(string labelName, int textID)
	{
		GuiText label = GetLabel(labelName);
		if (label != null)
		{
			label.TextID = textID;
		}
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		if (m_ReleasedTarget != null)
		{
			Released = (GuiButtonHandler)Delegate.CreateDelegate(typeof(GuiButtonHandler), m_ReleasedTarget, m_ReleasedMethod);
		}
	}

	protected override void OnHandleEvent()
	{
		base.OnHandleEvent();

		GuiEvent evt = GuiEvent.Current;
		switch (evt.EventType)
		{
		case GuiEvent.Type.TouchBegin:
			SetDown(true);
			m_NextRepeatTime = Time.time + REPEAT_DELAY;
			if (Pressed != null)
			{
				Pressed(this);
			}
			break;

		case GuiEvent.Type.TouchMoved:
		case GuiEvent.Type.TouchStationary:
			SetDown(Contains_Internal(evt.Point));
			break;

		case GuiEvent.Type.TouchEnd:
			{
				bool released = m_IsDown && IsEnabled && Contains_Internal(evt.Point);
				SetDown(false);
				if (released && Released != null)
				{
					Released(this);
				}
				break;
			}

		case GuiEvent.Type.TouchCanceled:
			SetDown(false);
			break;

		default:
			return;
		}

		if (InputOpacity != E_InputOpacity.Transparent)
		{
			evt.Used = true;
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (m_IsDown && Repeated != null && Time.time >= m_NextRepeatTime)
		{
			m_NextRepeatTime = Time.time + REPEAT_INTERVAL;
			Repeated(this);
		}
	}

	protected override void OnHidden()
	{
		// The touch is lost with the button; its state children are switched on the next refresh.
		m_IsDown = false;
		base.OnHidden();
	}

	private void SetDown(bool down)
	{
		if (m_IsDown == down)
		{
			return;
		}
		m_IsDown = down;
		Refresh_Internal(true);
	}
}

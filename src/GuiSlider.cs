using System;
using UnityEngine;

// A value from 0 to 1 set by touching along the slider: left to right, or bottom to top when the
// slider is taller than wide.
public class GuiSlider : GuiControl
{
	[SerializeField] private float m_Value;

	// (slider, previous value, new value)
	public Action<GuiWidget, float, float> ValueChanged;

	public float Value
	{
		get { return m_Value; }
		set { SetValue(value); }
	}

	public void SetValue(float value)
	{
		value = Mathf.Clamp01(value);
		if (value == m_Value)
		{
			return;
		}
		float previous = m_Value;
		m_Value = value;
		if (ValueChanged != null)
		{
			ValueChanged(this, previous, value);
		}
	}

	protected override void OnHandleEvent()
	{
		base.OnHandleEvent();

		GuiEvent evt = GuiEvent.Current;
		switch (evt.EventType)
		{
		case GuiEvent.Type.TouchBegin:
		case GuiEvent.Type.TouchMoved:
		case GuiEvent.Type.TouchEnd:
			{
				Rect rect = GuiTransform.Position;
				if (rect.width >= rect.height)
				{
					SetValue(rect.width > 0 ? (evt.Point.x - rect.xMin) / rect.width : 0);
				}
				else
				{
					SetValue(rect.height > 0 ? (rect.yMax - evt.Point.y) / rect.height : 0);
				}
				break;
			}

		case GuiEvent.Type.TouchStationary:
		case GuiEvent.Type.TouchCanceled:
			break;

		default:
			return;
		}

		if (InputOpacity != E_InputOpacity.Transparent)
		{
			evt.Used = true;
		}
	}
}

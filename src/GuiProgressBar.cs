/*
 * Stores a progress value, clamped to 0..1 by Value and SetValue.
 */
using UnityEngine;

// Shows a progress from 0 to 1.
public class GuiProgressBar : GuiWidget
{
	[SerializeField] private float m_Value;

	public float Value
	{
		get { return m_Value; }
		set { SetValue(value); }
	}

	public void SetValue(float value)
	{
		// So 1.5 is stored as 1.
		m_Value = Mathf.Clamp01(value);
	}
}

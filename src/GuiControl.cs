using System;
using UnityEngine;

// A widget that takes input. The frontend hands it the events of the touches that begin on it,
// then to the controls above it as their InputOpacity lets them through.
public class GuiControl : GuiWidget, IGuiEventListener
{
	[NonSerialized] private bool m_IsEnabled = true;

	public E_InputOpacity InputOpacity { get; set; } = E_InputOpacity.SemiTransparent;

	public bool IsFocusable { get; set; } = true;

	// Scales the touch area around the centre of the rect.
	public virtual Vector2 TouchAreaScale { get; set; } = Vector2.one;

	public bool IsEnabled
	{
		get { return m_IsEnabled; }
		set
		{
			if (m_IsEnabled == value)
			{
				return;
			}
			m_IsEnabled = value;
			Refresh_Internal(true);
		}
	}

	protected override string CurrentState
	{
		get { return m_IsEnabled ? base.CurrentState : STATE_DISABLED; }
	}

	protected virtual bool OnCanHandleEvent(ref Vector2 point)
	{
		return true;
	}

	protected virtual bool OnAllowGainFocus(GuiControl control)
	{
		return true;
	}

	protected virtual void OnHandleEvent()
	{
	}

	internal virtual bool CanMoveFocus_Internal(E_GuiFocusDirection dir)
	{
		return true;
	}

	// Clears the shown contents and, with updateLayout, refreshes the widgets below this one.
	protected new void SetHasChanged(bool clearContents, bool updateLayout)
	{
		base.SetHasChanged(clearContents, updateLayout);
	}

	void IGuiEventListener.HandleEvent()
	{
		OnHandleEvent();
	}

	internal bool Contains_Internal(Vector2 point)
	{
		Rect rect = GuiTransform.Position;
		Vector2 scale = TouchAreaScale;
		Vector2 center = rect.center;
		rect.size = new Vector2(rect.width * scale.x, rect.height * scale.y);
		rect.center = center;
		return rect.Contains(point);
	}

	internal bool CanHandleEvent_Internal(Vector2 point)
	{
		return OnCanHandleEvent(ref point);
	}

	internal bool AllowGainFocus_Internal(GuiControl control)
	{
		return OnAllowGainFocus(control);
	}
}

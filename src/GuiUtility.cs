/*
 * Closes a view when an unused touch begins outside the named child frame, then marks the event
 * used; with mustBeTopView false, the top view is closed instead of the given one.
 */
using System;
using UnityEngine;

public static class GuiUtility
{
	#region Methods

	public static void TryCloseViewOnTap(GuiView view, string frameName, bool mustBeTopView)
	{
		if (view == null)
		{
			return;
		}

		if (GuiEvent.Current.Used)
		{
			return;
		}

		if (GuiEvent.Current.EventType != GuiEvent.Type.TouchBegin)
		{
			return;
		}

		if (mustBeTopView && view.Frontend.TopView != view)
		{
			return;
		}

		GuiBehaviour child = view.GetChild(frameName, true);
		if (child.GuiTransform.Position.Contains(GuiEvent.Current.Point))
		{
			return;
		}

		if (mustBeTopView)
		{
			view.Close();
		}
		else
		{
			view.Frontend.TopView.Close();
		}

		GuiEvent.Current.Used = true;
		// Bubbling continues only for transparent views.
		GuiEvent.Current.Bubbles &= (view.InputOpacity == E_InputOpacity.Transparent);
	}

	#endregion
}

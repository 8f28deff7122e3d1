/*
 * Routes pointer input to registered GUI widgets. Each Update refreshes the mouse and touch
 * sources and picks one InputState. That state is offered to the press, release or drag handler of
 * every widget, and the result reports whether any widget consumed it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GuiController : ControllerBase
{
	MouseGuiControl MouseControl = new MouseGuiControl();
	TouchGuiControl TouchControl = new TouchGuiControl();

	List<GuiWidgetBase> Widgets = new List<GuiWidgetBase>();

	/// <summary>
	/// Duplicate registrations are ignored, so a widget receives each event once.
	/// </summary>
	public void RegisterWidget(GuiWidgetBase widget)
	{
		if (Widgets.Contains(widget))
			return;

		Widgets.Add(widget);
	}

	public void UnregisterWidget(GuiWidgetBase widget)
	{
		if (!Widgets.Contains(widget))
			return;

		Widgets.Remove(widget);
	}

	private bool HandleInput()
	{
		bool consumed = false;
		InputState inputState;
		InputState emptyState = new InputState();

		// A default InputState means nothing is pressed or touched; touch takes precedence while
		// it changed or is not at default.
		if (TouchControl.Changed || TouchControl.State != emptyState)
			inputState = TouchControl.State;
		else if (MouseControl.Changed || MouseControl.State != emptyState)
			inputState = MouseControl.State;
		else
			return false;

		// Every widget is offered the input even after one consumed it, and one state can fire
		// several handlers, e.g. button 0 Down with button 1 Pressed calls both OnPress and
		// OnDrag.
		for(int i = 0; i < Widgets.Count; ++i)
		{
			if (inputState.Press0_State == E_PressState.Down || inputState.Press1_State == E_PressState.Down)
				consumed |= Widgets[i].OnPress(inputState);

			if(inputState.Press0_State == E_PressState.Up || inputState.Press1_State == E_PressState.Up)
				consumed |= Widgets[i].OnRelease(inputState);

			if (inputState.Press0_State == E_PressState.Pressed || inputState.Press1_State == E_PressState.Pressed)
				consumed |= Widgets[i].OnDrag(inputState);
		}

		return consumed;
	}

	public override bool Update(bool inputConsumed)
	{
		if (inputConsumed)
			return false;

		MouseControl.Update();
		TouchControl.Update();

		return HandleInput();
	}
}

/*
 * Keeps the last event for each touch id and turns touch 0 into an InputState that holds its press
 * state and position. HandleInput passes that state to each registered widget through OnPress,
 * OnRelease or OnDrag. Only touch 0 events lead to a dispatch; other ids are only stored. The
 * result is true when any widget reports that it took a press or drag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GuiInputController : InputController
{
	private InputState m_State;

	/// <summary>
	/// Indexed by touch id. Initialize seeds the slots as Canceled, and ids of 10 or more are
	/// dropped.
	/// </summary>
	private TouchEvent[] m_Touches = new TouchEvent[10];
	private List<GuiWidgetBase> m_Widgets = new List<GuiWidgetBase>();

	public GuiInputController()
	{

	}

	public void Initialize()
	{
		InputManager.Register(this);
		CaptureInput = true;
		Opacity = E_InputOpacity.SemiTransparent;
		for (int i = 0; i < m_Touches.Length; i++) {
			m_Touches[i].Id = i;
			m_Touches[i].Phase = TouchPhase.Canceled;
		}
	}

	public void Deinitialize()
	{
		InputManager.Unregister(this);
	}

	protected override void OnActivate()
	{
	}

	protected override void OnDeactivate()
	{
	}

	protected override bool OnProcess(ref IInputEvent evt)
	{
		switch (evt.Kind)
		{
		case E_EventKind.Touch: return ProcessTouch(ref evt);
		case E_EventKind.Mouse: return false;
		case E_EventKind.Key: return false;
		case E_EventKind.Char: return false;
		case E_EventKind.Axis: return false;
		default: throw new IndexOutOfRangeException();
		}
	}

	private bool ProcessTouch(ref IInputEvent evt)
	{
		TouchEvent touch = (TouchEvent)evt;

		if (touch.Id >= m_Touches.Length)
			return false;

		// Save event
		m_Touches[touch.Id] = touch;

		return (touch.Id == 0) ? HandleInput( touch ) : false;
	}

	/// <summary>
	/// A widget already in the list is not added again, so it receives each callback only once.
	/// </summary>
	public void RegisterWidget(GuiWidgetBase widget)
    {
        if(m_Widgets.Contains(widget))
            return;

        m_Widgets.Add(widget);
    }

    public void UnregisterWidget(GuiWidgetBase widget)
    {
        if (!m_Widgets.Contains(widget))
            return;

        m_Widgets.Remove(widget);
    }

	/// <summary>
	/// Maps Began to Down, Ended or Canceled to Up, and Moved or Stationary to Pressed. An
	/// out-of-range id or any other phase gives Released.
	/// </summary>
	private E_PressState GetTouchState(int id)
	{
		if (id < 0 || id >= m_Touches.Length)
		{
			return E_PressState.Released;
		}

		if (m_Touches[id].Phase == TouchPhase.Began)
		{
			return E_PressState.Down;
		}

		if (m_Touches[id].Phase == TouchPhase.Ended || m_Touches[id].Phase == TouchPhase.Canceled)
		{
			return E_PressState.Up;
		}

		if (m_Touches[id].Phase == TouchPhase.Stationary || m_Touches[id].Phase == TouchPhase.Moved)
		{
			return E_PressState.Pressed;
		}

		return E_PressState.Released;
	}

	/// <summary>
	/// Only the touch 0 fields are filled; the Press1 fields keep their default values.
	/// </summary>
	private InputState GetInputState()
	{
		InputState inputState = new InputState()
		{
			Press0_State = GetTouchState(0),
			Press0_Position = m_Touches[0].Position
		};

		return inputState;
	}

	private bool HandleInput( TouchEvent touch )
	{
		bool isActive = false;

		InputState emptyInputState = new InputState();

		// Handle state changes
		InputState newState = GetInputState();
		// Dispatch is skipped only when the new state equals the stored one and that stored state
		// is the empty default. Repeated Pressed states are therefore dispatched on every event.
		if (newState != m_State || m_State != emptyInputState)
		{
			m_State = newState;
		}
		else
        {
			return false;
        }

        // Every widget is called in list order, even after one has returned true, because the OR
        // assignment evaluates both sides. The result of OnRelease is not counted.
        for(int i = 0; i < m_Widgets.Count; i++)
        {
            if((newState.Press0_State == E_PressState.Down) || (newState.Press1_State == E_PressState.Down))
            {
                isActive |= m_Widgets[i].OnPress(newState);
            }

            if((newState.Press0_State == E_PressState.Up) || (newState.Press1_State == E_PressState.Up))
            {
                m_Widgets[i].OnRelease(newState);
            }

            if((newState.Press0_State == E_PressState.Pressed) || (newState.Press1_State == E_PressState.Pressed))
            {
                isActive |= m_Widgets[i].OnDrag(newState);
            }
        }

		return isActive;
	}

}

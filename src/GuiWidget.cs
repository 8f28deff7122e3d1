using System;
using System.Collections.Generic;
using UnityEngine;

// A widget with a state (idle, down, disabled, highlight...). Each state may have a child object
// named after it (State_Idle, State_Down...); the child of the current state is shown and the
// others are hidden, State_Idle standing in for a state that has no child.
public class GuiWidget : GuiBehaviour
{
	public const string STATE_IDLE = "State_Idle";
	public const string STATE_DOWN = "State_Down";
	public const string STATE_DISABLED = "State_Disabled";
	public const string STATE_HOVER = "State_Hover";
	public const string STATE_FOCUS = "State_Focus";
	public const string STATE_HIGHLIGHT = "State_Highlight";

	// (widget, previous state, new state)
	public Action<GuiWidget, string, string> StateChanged;

	[NonSerialized] private string m_State;
	[NonSerialized] private bool m_IsHighlighted;

	public bool IsHighlighted
	{
		get { return m_IsHighlighted; }
		set
		{
			m_IsHighlighted = value;
			Refresh_Internal(true);
		}
	}

	// The state before ModifyState.
	protected virtual string CurrentState
	{
		get { return m_IsHighlighted ? STATE_HIGHLIGHT : STATE_IDLE; }
	}

	protected virtual string ModifyState(string state)
	{
		return state;
	}

	// The states whose children this widget switches.
	protected virtual List<string> OnCollectStates()
	{
		return new List<string> { STATE_IDLE, STATE_DOWN, STATE_DISABLED, STATE_HOVER, STATE_FOCUS, STATE_HIGHLIGHT };
	}

	protected bool HasState(string state)
	{
		return FindStateChild(state) != null;
	}

	// Runs once, when the widget is destroyed.
	protected virtual void OnFinalCleanup()
	{
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		Refresh_Internal(false);
	}

	internal override void Refresh_Internal(bool signal)
	{
		string state = ModifyState(CurrentState);
		string shown = HasState(state) ? state : STATE_IDLE;
		List<string> states = OnCollectStates();
		if (states != null)
		{
			foreach (string name in states)
			{
				Transform child = FindStateChild(name);
				if (child != null)
				{
					child.gameObject.SetActive(name == shown);
				}
			}
		}

		if (state == m_State)
		{
			return;
		}
		string previous = m_State;
		m_State = state;
		if (signal && StateChanged != null)
		{
			StateChanged(this, previous, state);
		}
	}

	internal override void OnDestroyed_Internal()
	{
		OnFinalCleanup();
	}

	private Transform FindStateChild(string state)
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.name == state)
			{
				return child;
			}
		}
		return null;
	}
}

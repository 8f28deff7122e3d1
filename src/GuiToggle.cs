using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Gui/Widget/GuiToggle")]
public class GuiToggle : GuiButton
{
	public const string STATE_ACTIVE = "State_Active";
	public const string STATE_ACTIVE_DOWN = "State_ActiveDown";
	public const string STATE_ACTIVE_DISABLED = "State_ActiveDisabled";

	[SerializeField] private bool m_Value;

	public GuiToggleHandler ValueChanged;
	
	#region Accessors

	public bool Value
	{
		get { return m_Value; }
		set { SetValue(value); }
	}

	#endregion

	#region GuiButton implementation

	/// <summary>
	/// While on, down and disabled map to their active variants if the widget defines them. Hover,
	/// focus and highlight pass through, and any other state becomes State_Active.
	/// </summary>
	protected override string ModifyState(string state)
	{
		// apply the base modifications to the state
		state = base.ModifyState(state);

		// don't change state if we are not active
		if (!this.Value) return state;

		switch (state)
		{
		case STATE_DOWN:
			return this.HasState(STATE_ACTIVE_DOWN) ? STATE_ACTIVE_DOWN : state;

		case STATE_DISABLED:
			return this.HasState(STATE_ACTIVE_DISABLED) ? STATE_ACTIVE_DISABLED : state;

		case STATE_HOVER:
		case STATE_FOCUS:
		case STATE_HIGHLIGHT:
			return state;
		}

		return STATE_ACTIVE;
	}

	protected override List<string> OnCollectStates()
	{
		List<string> states = base.OnCollectStates() ?? new List<string>();
		states.AddRange(new string[] { STATE_ACTIVE, STATE_ACTIVE_DOWN, STATE_ACTIVE_DISABLED });
		return states;
	}

	#endregion

	#region GuiWidget implementation

	protected override void OnInitialize()
	{
		base.OnInitialize();

		this.Released += this.OnReleased;
	}

	protected override void OnFinalCleanup()
	{
		this.ValueChanged = null;
		base.OnFinalCleanup();
	}

	#endregion

	#region Handlers

	private void OnReleased(GuiButton button)
	{
		this.Value = !this.Value;
	}

	#endregion

	#region Helpers

	/// <summary>
	/// No event when the widget is gone or the value is unchanged. GuiTabBar relies on that no-op
	/// to stop its handler from looping.
	/// </summary>
	private void SetValue(bool value)
	{
		// bail out if the instance was destroyed
		if (this.View == null) return;

		// do not signal a change if the value is not new
		if (m_Value == value) return;

		m_Value = value;

		// notify the widget of the change
		if (this.ValueChanged != null)
		{
			// Listeners run before the visual state is refreshed.
			this.ValueChanged(this);
		}

		this.SetHasChanged(localSignal: false, recursively: true);
	}

	#endregion
}

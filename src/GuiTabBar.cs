using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers every child toggle whose name starts with "Toggle_" and opens the matching "Screen_"
/// view when one is selected. Only one tab stays selected, and it is disabled while selected.
/// </summary>
public class GuiTabBar : GuiWidget
{
	private const string SCREEN_FORMAT = "Screen_{0}";
	private const string TOGGLE_PREFIX = "Toggle_";

	[SerializeField] private bool m_ActivateFirstOnVisible;

	private string m_Active;
	private GuiToggle m_LastToggle = null;

	private List<GuiToggle> m_Toggles = new List<GuiToggle>();
	
	/// <summary>
	/// Setting Value on a toggle inside ToggleHandler raises ValueChanged again and re-enters the
	/// handler. This flag makes those nested calls return at once.
	/// </summary>
	private bool m_Switching = false;

	public event Action<GuiView> Changed;

	public Func<string, GuiView> HandleChange;

	#region Accessors

	public bool ActivateFirstOnVisible
	{
		get { return m_ActivateFirstOnVisible; }
	}

	#endregion

	#region GuiTabBar interface

	/// <summary>
	/// Needs at least one toggle. With none, the clamp yields an index outside the list and the
	/// indexer throws. With 5 toggles, Open(9) selects index 4.
	/// </summary>
	public void Open(int pageIdx)
	{
		// verify index
		pageIdx = Mathf.Clamp(pageIdx, 0, m_Toggles.Count - 1);

		m_Toggles[pageIdx].Value = true;
	}

	public void Open(string pageName)
	{
		// find a toggle with a matching name
		int idx = m_Toggles.FindIndex(obj => { return obj.Name == pageName; });
		if (idx != -1)
		{
			this.Open(idx);
		}
	}

	#endregion

	#region GuiWidget implementation

	protected override void OnInitialize()
	{
		base.OnInitialize();

		GuiToggle[] toggles = this.GetChildren<GuiToggle>(true);
		foreach (GuiToggle toggle in toggles)
		{
			if (toggle.Name.StartsWith(TOGGLE_PREFIX))
			{
				m_Toggles.Add(toggle);
				toggle.ValueChanged += this.ToggleHandler;
			}
		}

		// sort it
		bool isHorizontal = this.GuiTransform.LocalPosition.width >= this.GuiTransform.LocalPosition.height;
		// Orders tabs along the bar's longer side, so index 0 is the first tab used by Open(int)
		// and by the fallback in GetActiveToggle.
		m_Toggles.Sort((x, y) =>
			{
				return isHorizontal
					? x.GuiTransform.LocalPosition.x.CompareTo(y.GuiTransform.LocalPosition.x)
					: x.GuiTransform.LocalPosition.y.CompareTo(y.GuiTransform.LocalPosition.y);
			});
	}

	protected override void OnVisible()
	{
		base.OnVisible();

		GuiToggle activeToggle = this.GetActiveToggle();
		if (activeToggle != null)
		{
			activeToggle.Value = true;
		}
	}

	/// <summary>
	/// Re-enabling before clearing Value makes the resulting ToggleHandler call match none of its
	/// branches. Clearing Value lets the next OnVisible set it to true as a real change, so the
	/// screen is pushed again.
	/// </summary>
	protected override void OnHidden()
	{
		if (m_LastToggle != null)
		{
			m_LastToggle.IsEnabled = true;
			m_LastToggle.Value = false;
			m_LastToggle = null;
		}

		base.OnHidden();

	}

	protected override void OnDeinitialize()
	{
		foreach (GuiToggle toggle in m_Toggles)
		{
			toggle.ValueChanged -= this.ToggleHandler;
		}

		base.OnDeinitialize();
	}

	#endregion

	#region Handlers
	
	private void ToggleHandler(GuiToggle toggle)
	{
		// bail out if we are in the middle of a switch
		if (m_Switching)
		{
			return;
		}
		
		m_Switching = true;
		
		// Example: toggle "Toggle_Shop" opens "Screen_Shop". Only prefixed toggles are registered,
		// so the Substring cannot fail.
		string name = string.Format(SCREEN_FORMAT, toggle.Name.Substring(TOGGLE_PREFIX.Length));

		// is the toggle being selected?
		if (toggle.IsEnabled && toggle.Value)
		{
			// re-enable the last toggle
			if (m_LastToggle != null)
			{
				// m_Switching is already set, so this change does not re-enter the handler for the
				// old toggle.
				m_LastToggle.Value = false;
				m_LastToggle.IsEnabled = true;
			}
			
			// store this as the last selected toggle
			m_LastToggle = toggle;

			// disable the toggle, so that we don't wipe the UI navigation while the screen is loaded
			toggle.IsEnabled = false;

			// load the new screen
			this.View.Frontend.PopViewsUntil(this.View, inclusively: true);
			
			// HandleChange may supply the view; a null result falls back to pushing the view by
			// name.
			GuiView newView = (this.HandleChange != null) ? this.HandleChange(name) : null;
			if (newView == null)
			{
				newView = this.View.Frontend.PushView(name);
			}
			
			if (newView is IGuiTabbedView)
			{
				((IGuiTabbedView)newView).Owner = this;
			}
			
			// signal out so that tutorial can grab it
			if (newView != null && this.Changed != null)
			{
				Changed(newView);
			}

			// Remembered so OnVisible can reselect this tab unless ActivateFirstOnVisible is set.
			m_Active = toggle.Name;
		}
		// is the toggle being unselected?
		else if (!toggle.IsEnabled && m_LastToggle == toggle)
		{
			// prevent unselecting
			toggle.Value = true;
		}
		// toggle is being unselected by some one else..?
		else if (!toggle.IsEnabled && m_LastToggle != toggle)
		{
			// unselect the toggle
			toggle.Value = false;
		}

		m_Switching = false;
	}

	/// <summary>
	/// Returns null only when the bar has no toggles.
	/// </summary>
	private GuiToggle GetActiveToggle()
	{
		GuiToggle result = null;
		
		// always activate the first tab?
		if (!m_ActivateFirstOnVisible)
		{
			result = m_Toggles.Find(obj => { return obj.Name == m_Active; });
		}

		// fallback - first tab
		if (result == null && m_Toggles.Count > 0)
		{
			result = m_Toggles[0];
		}

		return result;
	}
	
	#endregion
}

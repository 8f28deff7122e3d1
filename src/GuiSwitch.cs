using System;
using System.Collections.Generic;
using UnityEngine;

// Picks one of a list of items; a tap moves on to the next item. The current item is shown by the
// GuiText child named Label.
public class GuiSwitch : GuiControl
{
	private const string LABEL = "Label";

	[NonSerialized] private List<string> m_Items = new List<string>();
	[NonSerialized] private int m_Selection = -1;

	// (switch, previous index, new index)
	public Action<GuiWidget, int, int> SelectionChanged;

	public int Selection
	{
		get { return m_Selection; }
		set
		{
			if (m_Selection == value)
			{
				return;
			}
			int previous = m_Selection;
			m_Selection = value;
			ShowSelection();
			if (SelectionChanged != null)
			{
				SelectionChanged(this, previous, value);
			}
		}
	}

	// The items become the names of the game's languages, at most maxCount of them.
	public void FillWithGameLanguages(int maxCount)
	{
		m_Items.Clear();
		foreach (GameLanguage language in TextDatabase.Languages)
		{
			if (m_Items.Count >= maxCount)
			{
				break;
			}
			m_Items.Add(language.ToString());
		}
		ShowSelection();
	}

	protected override void OnHandleEvent()
	{
		base.OnHandleEvent();

		GuiEvent evt = GuiEvent.Current;
		switch (evt.EventType)
		{
		case GuiEvent.Type.TouchEnd:
			if (m_Items.Count > 0 && Contains_Internal(evt.Point))
			{
				Selection = (m_Selection + 1) % m_Items.Count;
			}
			break;

		case GuiEvent.Type.TouchBegin:
		case GuiEvent.Type.TouchMoved:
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

	private void ShowSelection()
	{
		GuiText label = GetChild<GuiText>(LABEL);
		if (label != null)
		{
			label.Text = (m_Selection >= 0 && m_Selection < m_Items.Count) ? m_Items[m_Selection] : string.Empty;
		}
	}
}

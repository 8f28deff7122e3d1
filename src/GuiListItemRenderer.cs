using System;

// A renderer of one item of a list: ItemIndex is the item it shows (-1 for none). It shows the
// down state while pressed and the highlight state while its item is selected.
public class GuiListItemRenderer : GuiControl, IGuiListItemRenderer
{
	[NonSerialized] private int m_ItemIndex = -1;
	[NonSerialized] private bool m_IsPressed;
	[NonSerialized] private Action<IGuiListItemRenderer> m_Released;

	event Action<IGuiListItemRenderer> IGuiListItemRenderer.Released
	{
		add { m_Released += value; }
		remove { m_Released -= value; }
	}

	public int ItemIndex
	{
		get { return m_ItemIndex; }
		internal set { m_ItemIndex = value; }
	}

	public bool IsPressed
	{
		get { return m_IsPressed; }
	}

	// True while the item shown is the list's selection.
	public bool IsSelected
	{
		get
		{
			GuiCoreList list = transform.parent != null ? transform.parent.GetComponent<GuiCoreList>() : null;
			return list != null && m_ItemIndex >= 0 && list.Selection == m_ItemIndex;
		}
	}

	protected override string CurrentState
	{
		get { return (m_IsPressed && IsEnabled) ? STATE_DOWN : base.CurrentState; }
	}

	// The renderer lets go of its item's data; it is filled again or left unused after this.
	protected virtual void OnClearData()
	{
	}

	internal void ClearData_Internal()
	{
		OnClearData();
	}

	internal void SetPressed_Internal(bool pressed)
	{
		m_IsPressed = pressed;
		Refresh_Internal(true);
	}

	internal void RaiseReleased_Internal()
	{
		if (m_Released != null)
		{
			m_Released(this);
		}
	}
}

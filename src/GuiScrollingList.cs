using System;
using UnityEngine;

// A list whose items scroll along it under a dragging finger. A draggable item dragged across the
// list, or out of its side, raises ItemDragging for each move and ItemDragged when the finger
// lifts, instead of scrolling.
public class GuiScrollingList : GuiCoreList
{
	// How far a finger moves before it counts as scrolling or dragging, in canvas units.
	private const float DRAG_THRESHOLD = 10f;

	[NonSerialized] private float m_ScrollPosition;
	[NonSerialized] private bool m_IsDragging;
	[NonSerialized] private bool m_IsDraggingItem;
	[NonSerialized] private bool m_Decided;
	[NonSerialized] private Vector2 m_StartPoint;
	[NonSerialized] private Vector2 m_LastPoint;

	public Action<GuiCoreList, GuiBehaviour, int> ItemDragging;
	public Action<GuiCoreList, GuiBehaviour, int> ItemDragged;
	// Each step of a finger scrolling the list.
	public Action Scrolling;
	// The end of a finger scrolling the list.
	public Action Scrolled;

	// While suspended the list takes no input.
	public bool IsSuspended { get; set; }

	// True while a finger scrolls the list.
	public bool IsDragging
	{
		get { return m_IsDragging; }
	}

	public float ScrollPosition
	{
		get { return m_ScrollPosition; }
		set
		{
			m_ScrollPosition = Mathf.Clamp(value, 0, ScrollEndPosition);
			Layout();
		}
	}

	// The largest scroll position: the items' length less the list's.
	public float ScrollEndPosition
	{
		get { return Mathf.Max(0, ItemsCount * ItemStep - ViewLength); }
	}

	public int FirstVisible
	{
		get
		{
			float step = ItemStep;
			return (step > 0 && ItemsCount > 0) ? Mathf.Clamp(Mathf.FloorToInt(m_ScrollPosition / step), 0, ItemsCount - 1) : 0;
		}
	}

	public int LastVisible
	{
		get
		{
			float step = ItemStep;
			if (step <= 0 || ItemsCount == 0)
			{
				return ItemsCount - 1;
			}
			return Mathf.Clamp(Mathf.CeilToInt((m_ScrollPosition + ViewLength) / step) - 1, 0, ItemsCount - 1);
		}
	}

	private float ViewLength
	{
		get
		{
			Rect rect = GuiTransform.LocalPosition;
			return IsHorizontal ? rect.width : rect.height;
		}
	}

	public void ScrollToIndex(int index)
	{
		ScrollPosition = index * ItemStep;
	}

	// Ends the scrolling by the finger now on the list.
	public void StopScrolling()
	{
		m_IsDragging = false;
		m_Decided = true;
	}

	// Selects the item; signal raises ItemChanged even when it was selected already and redraws the
	// items, scrollTo scrolls it into view.
	public void SetSelection(int index, bool signal = true, bool scrollTo = false)
	{
		Select(index, signal, signal);
		if (signal)
		{
			Invalidate();
		}
		if (scrollTo)
		{
			ScrollToIndex(index);
		}
	}

	internal override Vector2 ItemOffset(int index)
	{
		Vector2 offset = base.ItemOffset(index);
		if (IsHorizontal)
		{
			offset.x -= m_ScrollPosition;
		}
		else
		{
			offset.y -= m_ScrollPosition;
		}
		return offset;
	}

	protected override void OnHandleEvent()
	{
		if (IsSuspended)
		{
			return;
		}

		GuiEvent evt = GuiEvent.Current;
		switch (evt.EventType)
		{
		case GuiEvent.Type.TouchBegin:
			m_StartPoint = evt.Point;
			m_LastPoint = evt.Point;
			m_Decided = false;
			m_IsDragging = false;
			m_IsDraggingItem = false;
			base.OnHandleEvent();
			return;

		case GuiEvent.Type.TouchMoved:
		case GuiEvent.Type.TouchStationary:
			Move(evt.Point);
			break;

		case GuiEvent.Type.TouchEnd:
		case GuiEvent.Type.TouchCanceled:
			if (m_IsDraggingItem)
			{
				int index = PressedIndex;
				Press(-1);
				m_IsDraggingItem = false;
				if (ItemDragged != null)
				{
					ItemDragged(this, RendererAt(index), index);
				}
			}
			else if (m_IsDragging)
			{
				Press(-1);
				m_IsDragging = false;
				if (Scrolled != null)
				{
					Scrolled();
				}
			}
			else
			{
				base.OnHandleEvent();
				return;
			}
			break;

		default:
			return;
		}
		UseEvent();
	}

	private void Move(Vector2 point)
	{
		GuiListDraggableItemRenderer item = RendererAt(PressedIndex) as GuiListDraggableItemRenderer;
		bool draggable = item != null && item.IsDraggable;
		if (!m_Decided && Vector2.Distance(point, m_StartPoint) > DRAG_THRESHOLD)
		{
			m_Decided = true;
			Vector2 moved = point - m_StartPoint;
			bool across = IsHorizontal ? Mathf.Abs(moved.y) > Mathf.Abs(moved.x) : Mathf.Abs(moved.x) > Mathf.Abs(moved.y);
			if (across && draggable)
			{
				m_IsDraggingItem = true;
			}
			else
			{
				m_IsDragging = true;
			}
		}
		// A finger that scrolled the list and leaves it across its side drags the item it pressed.
		Rect rect = GuiTransform.Position;
		if (m_IsDragging && draggable && (IsHorizontal ? point.y < rect.yMin || point.y > rect.yMax : point.x < rect.xMin || point.x > rect.xMax))
		{
			m_IsDragging = false;
			m_IsDraggingItem = true;
		}

		if (m_IsDraggingItem)
		{
			if (ItemDragging != null)
			{
				ItemDragging(this, RendererAt(PressedIndex), PressedIndex);
			}
		}
		else if (m_IsDragging)
		{
			Vector2 delta = m_LastPoint - point;
			ScrollPosition += IsHorizontal ? delta.x : delta.y;
			if (Scrolling != null)
			{
				Scrolling();
			}
		}
		m_LastPoint = point;
	}
}

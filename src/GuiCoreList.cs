using System;
using System.Collections.Generic;
using UnityEngine;

// A list of items shown by renderers made from a template: m_ItemRenderer, or else the child
// named ItemRenderer, which stays hidden. Invalidate makes one renderer per item of the data
// provider (named after the template plus the index: ItemRenderer0, ItemRenderer1...), lays them
// out one after the other from the template's rect (in a row when the list is wider than high,
// else in a column) and lets the provider fill them. A tap on an item raises ItemReleased, then
// selects it: a handler of the release still sees the selection the tap started from.
public class GuiCoreList : GuiControl
{
	private const string ITEM_RENDERER = "ItemRenderer";

	[SerializeField] private GuiBehaviour m_ItemRenderer;

	[NonSerialized] private IGuiListDataProvider m_DataProvider;
	[NonSerialized] private readonly List<GuiBehaviour> m_Renderers = new List<GuiBehaviour>();
	[NonSerialized] private int m_ItemsCount;
	[NonSerialized] private int m_Selection = -1;
	[NonSerialized] private int m_PressedIndex = -1;
	[NonSerialized] private bool m_RebuildPending;

	// (list, previous selection, new selection)
	public Action<GuiWidget, int, int> ItemChanged;
	// (list, renderer, item index)
	public Action<GuiCoreList, GuiBehaviour, int> ItemPressed;
	public Action<GuiCoreList, GuiBehaviour, int> ItemReleased;

	public IGuiListDataProvider DataProvider
	{
		get { return m_DataProvider; }
		set
		{
			m_DataProvider = value;
			Invalidate();
		}
	}

	// The template of the renderers.
	public GuiBehaviour ItemRenderer
	{
		get
		{
			if (m_ItemRenderer == null)
			{
				for (int i = 0; i < transform.childCount; ++i)
				{
					Transform child = transform.GetChild(i);
					if (child.name == ITEM_RENDERER)
					{
						m_ItemRenderer = child.GetComponent<GuiBehaviour>();
						break;
					}
				}
			}
			return m_ItemRenderer;
		}
	}

	public int Selection
	{
		get { return m_Selection; }
		set { Select(value, true, false); }
	}

	internal Transform TemplateTransform
	{
		get { return ItemRenderer != null ? ItemRenderer.transform : null; }
	}

	// The data provider's items, also while a hidden list waits for its rebuild (a list scrolls to
	// an item before it is shown).
	internal int ItemsCount
	{
		get { return (m_DataProvider != null && ItemRenderer != null) ? m_DataProvider.ItemsCount : 0; }
	}

	// The distance from one item to the next.
	internal float ItemStep
	{
		get
		{
			Rect slot = ItemRenderer != null ? ItemRenderer.GuiTransform.LocalPosition : new Rect();
			return IsHorizontal ? slot.width : slot.height;
		}
	}

	internal bool IsHorizontal
	{
		get
		{
			Rect rect = GuiTransform.LocalPosition;
			return rect.width >= rect.height;
		}
	}

	// Rebuilds the renderers from the data provider at the list's next update, once for the
	// changes made meanwhile and after the caller's handler has returned (the handlers of a
	// tutorial step's advance invalidate, and the renderers' own events advance the next step); a
	// hidden list (a view being initialized) rebuilds once it is shown, as providers may set up
	// their items after handing themselves over. The item count and the layout follow at once.
	public void Invalidate()
	{
		m_RebuildPending = true;
		if (gameObject.activeInHierarchy && (View == null || View.IsVisible))
		{
			Resize();
		}
	}

	private int Resize()
	{
		int count = ItemsCount;
		while (m_Renderers.Count < count)
		{
			m_Renderers.Add(CreateRenderer(ItemRenderer, m_Renderers.Count));
		}
		m_ItemsCount = count;
		Layout();
		return count;
	}

	private void Rebuild()
	{
		m_RebuildPending = false;
		int count = Resize();
		for (int i = 0; i < m_Renderers.Count; ++i)
		{
			GuiBehaviour renderer = m_Renderers[i];
			GuiListItemRenderer item = renderer as GuiListItemRenderer;
			if (item != null)
			{
				item.ClearData_Internal();
				item.ItemIndex = i < count ? i : -1;
			}
			if (i < count)
			{
				m_DataProvider.UpdateRenderer(i, renderer);
			}
			renderer.IsVisible = i < count;
		}
		Layout();
		UpdateHighlights();
	}

	// The canvas rect of the item at the index.
	public Rect GetItemPosition(int index)
	{
		Rect rect = ItemRenderer != null ? ItemRenderer.GuiTransform.LocalPosition : new Rect();
		rect.position += ItemOffset(index);
		Vector2 origin = GuiTransform.Position.position;
		return new Rect(origin.x + rect.x, origin.y + rect.y, rect.width, rect.height);
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		if (ItemRenderer != null)
		{
			ItemRenderer.IsVisible = false;
		}
	}

	// A list that shows refills its renderers (they may drop their data while hidden) at its next
	// update, after its view has set up the items in its own OnVisible.
	protected override void OnVisible()
	{
		base.OnVisible();
		Invalidate();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_RebuildPending)
		{
			Rebuild();
		}
	}

	protected override void OnHandleEvent()
	{
		base.OnHandleEvent();

		GuiEvent evt = GuiEvent.Current;
		switch (evt.EventType)
		{
		case GuiEvent.Type.TouchBegin:
			Press(IndexAt(evt.Point));
			break;

		case GuiEvent.Type.TouchEnd:
			Release(evt.Point);
			break;

		case GuiEvent.Type.TouchCanceled:
			Press(-1);
			break;

		case GuiEvent.Type.TouchMoved:
		case GuiEvent.Type.TouchStationary:
			break;

		default:
			return;
		}
		UseEvent();
	}

	// Offset of the item's rect from the template's.
	internal virtual Vector2 ItemOffset(int index)
	{
		float distance = index * ItemStep;
		return IsHorizontal ? new Vector2(distance, 0) : new Vector2(0, distance);
	}

	internal void Select(int index, bool signal, bool always)
	{
		if (index == m_Selection && !always)
		{
			return;
		}
		int previous = m_Selection;
		m_Selection = index;
		UpdateHighlights();
		if (signal && ItemChanged != null)
		{
			ItemChanged(this, previous, index);
		}
	}

	internal void Layout()
	{
		if (ItemRenderer == null)
		{
			return;
		}
		Rect slot = ItemRenderer.GuiTransform.LocalPosition;
		for (int i = 0; i < m_ItemsCount; ++i)
		{
			Rect rect = slot;
			rect.position += ItemOffset(i);
			m_Renderers[i].GuiTransform.LocalPosition = rect;
		}
	}

	// The index of the enabled item at the canvas point, or -1.
	internal int IndexAt(Vector2 point)
	{
		for (int i = 0; i < m_ItemsCount; ++i)
		{
			GuiBehaviour renderer = m_Renderers[i];
			GuiControl control = renderer as GuiControl;
			if ((control == null || control.IsEnabled) && renderer.GuiTransform.Position.Contains(point))
			{
				return i;
			}
		}
		return -1;
	}

	internal bool IsItemRenderer_Internal(Transform t)
	{
		return m_Renderers.Exists(renderer => renderer.transform == t);
	}

	internal GuiBehaviour RendererAt(int index)
	{
		return (index >= 0 && index < m_ItemsCount) ? m_Renderers[index] : null;
	}

	internal int PressedIndex
	{
		get { return m_PressedIndex; }
	}

	internal void Press(int index)
	{
		SetPressed(m_PressedIndex, false);
		m_PressedIndex = index;
		SetPressed(index, true);
		if (index >= 0 && ItemPressed != null)
		{
			ItemPressed(this, m_Renderers[index], index);
		}
	}

	// A touch that ends on the item it began on taps that item.
	internal void Release(Vector2 point)
	{
		int index = m_PressedIndex;
		Press(-1);
		if (index < 0 || IndexAt(point) != index)
		{
			return;
		}

		GuiBehaviour renderer = m_Renderers[index];
		if (ItemReleased != null)
		{
			ItemReleased(this, renderer, index);
		}
		Select(index, true, false);
		GuiListItemRenderer item = renderer as GuiListItemRenderer;
		if (item != null)
		{
			item.RaiseReleased_Internal();
		}
	}

	internal void UseEvent()
	{
		if (InputOpacity != E_InputOpacity.Transparent)
		{
			GuiEvent.Current.Used = true;
		}
	}

	private void SetPressed(int index, bool pressed)
	{
		GuiListItemRenderer item = RendererAt(index) as GuiListItemRenderer;
		if (item != null)
		{
			item.SetPressed_Internal(pressed);
		}
	}

	private void UpdateHighlights()
	{
		for (int i = 0; i < m_ItemsCount; ++i)
		{
			GuiWidget widget = m_Renderers[i] as GuiWidget;
			if (widget != null)
			{
				widget.IsHighlighted = i == m_Selection;
			}
		}
	}

	private GuiBehaviour CreateRenderer(GuiBehaviour template, int index)
	{
		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(template.gameObject);
		copy.name = template.name + index;
		copy.transform.parent = transform;
		copy.SetActive(false);
		GuiBehaviour.InitializeTree(copy.transform);
		return copy.GetComponent<GuiBehaviour>();
	}
}

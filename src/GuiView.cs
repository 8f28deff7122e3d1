using System;
using System.Collections;
using UnityEngine;

// A screen or popup: a child object of a GuiFrontend, pushed on and popped off its stack. The
// frontend calls, for every view and in this order:
//   OnInitialize (once, at the frontend's start, after the view's widgets),
//   OnOpen (pushed), OnVisible (shown), OnActivated (on top of the stack), OnUpdate (each frame
//   while shown), OnDeactivated (no longer on top), OnHidden (hidden), OnClosed (popped),
//   OnDeinitialize (once, when the frontend or the view is destroyed).
// OnOpen and the pop calls happen at once; OnVisible, OnActivated and the calls for views that
// another push covers or a pop uncovers come when the frontend next updates.
public class GuiView : MonoBehaviour
{
	[NonSerialized] private GuiFrontend m_Frontend;
	[NonSerialized] private GuiBehaviour m_Root;
	[NonSerialized] private bool m_Initialized;
	[NonSerialized] private bool m_IsOpen;
	[NonSerialized] private bool m_IsVisible;
	[NonSerialized] private bool m_IsActive;

	public GuiFrontend Frontend
	{
		get { return m_Frontend; }
	}

	// Opaque hides the events that hit one of its widgets from the views below (a GuiViewModal
	// hides them all), SemiTransparent the events it used, Transparent none.
	public E_InputOpacity InputOpacity { get; set; } = E_InputOpacity.SemiTransparent;

	// Serialized: a view's scene may set it over the default that its class gives.
	[SerializeField] private E_GuiStackModifier m_StackModifier = E_GuiStackModifier.None;

	public E_GuiStackModifier StackModifier
	{
		get { return m_StackModifier; }
		set { m_StackModifier = value; }
	}

	// The widget on the view's own object; a GuiGroup is added when there is none.
	public GuiBehaviour Root
	{
		get
		{
			if (m_Root == null)
			{
				m_Root = GetComponent<GuiBehaviour>();
				if (m_Root == null)
				{
					m_Root = gameObject.AddComponent<GuiGroup>();
				}
			}
			return m_Root;
		}
	}

	// True while the view is on the stack.
	public bool IsOpen
	{
		get { return m_IsOpen; }
	}

	public bool IsVisible
	{
		get { return m_IsVisible; }
	}

	// True while the view is on top of the stack.
	public bool IsActive
	{
		get { return m_IsActive; }
	}

	internal bool IsInitialized
	{
		get { return m_Initialized; }
	}

	// Pops the view; force pops it even when the frontend would keep it.
	public void Close(bool force = false)
	{
		if (m_Frontend != null)
		{
			m_Frontend.PopView(this, force);
		}
	}

	// A view that is not shown has its object inactive, where Unity starts no coroutine; one that it
	// starts then (the workbench's celebration of a kit that the paint shop's Assemble completes)
	// runs on its frontend.
	public new Coroutine StartCoroutine(IEnumerator routine)
	{
		if (gameObject.activeInHierarchy || m_Frontend == null)
		{
			return base.StartCoroutine(routine);
		}
		return m_Frontend.StartCoroutine(routine);
	}

	public T GetChild<T>(string path, bool recursive = true, bool includeInvisible = true) where T : GuiBehaviour
	{
		return Root.GetChild<T>(path, recursive, includeInvisible);
	}

	public T GetChild<T>(bool recursive = true) where T : GuiBehaviour
	{
		return Root.GetChild<T>(recursive);
	}

	public GuiBehaviour GetChild(string path, bool recursive = true, bool includeInvisible = true)
	{
		return Root.GetChild(path, recursive, includeInvisible);
	}

	protected virtual void OnInitialize()
	{
	}

	protected virtual void OnDeinitialize()
	{
	}

	protected virtual void OnOpen()
	{
	}

	protected virtual void OnClosed()
	{
	}

	protected virtual void OnActivated()
	{
	}

	protected virtual void OnDeactivated()
	{
	}

	protected virtual void OnVisible()
	{
	}

	protected virtual void OnHidden()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	// Gets each touch event that reaches the view, after its controls.
	protected virtual void OnHandleEvent()
	{
	}

	// The Escape key (the back button) while the view is on top; true when the view used it. By
	// default the view closes on key up.
	protected virtual bool OnEscape()
	{
		if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
		{
			Close();
		}
		return true;
	}

	internal void Initialize_Internal(GuiFrontend frontend)
	{
		m_Frontend = frontend;
		m_Initialized = true;
		GuiBehaviour root = Root;
		GuiBehaviour.InitializeTree(root.transform);
		OnInitialize();
	}

	internal void Deinitialize_Internal()
	{
		if (!m_Initialized)
		{
			return;
		}
		OnDeinitialize();
		GuiBehaviour.DeinitializeTree(transform);
		m_Initialized = false;
	}

	internal void Open_Internal()
	{
		m_IsOpen = true;
		OnOpen();
	}

	internal void Close_Internal()
	{
		m_IsOpen = false;
		OnClosed();
	}

	internal void Show_Internal()
	{
		m_IsVisible = true;
		gameObject.SetActive(true);
		OnVisible();
	}

	internal void Hide_Internal()
	{
		m_IsVisible = false;
		OnHidden();
		gameObject.SetActive(false);
	}

	internal void Activate_Internal()
	{
		m_IsActive = true;
		OnActivated();
	}

	internal void Deactivate_Internal()
	{
		m_IsActive = false;
		OnDeactivated();
	}

	internal void HandleEvent_Internal()
	{
		OnHandleEvent();
	}

	internal bool Escape_Internal()
	{
		return OnEscape();
	}

	private void Update()
	{
		if (m_Initialized && m_IsVisible)
		{
			OnUpdate();
		}
	}

	private void OnDestroy()
	{
		Deinitialize_Internal();
	}
}

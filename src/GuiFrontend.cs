using System;
using System.Collections.Generic;
using UnityEngine;

// Holds a stack of views: its views are its child objects that carry a GuiView. At Start it
// initializes them (hidden from its first update on), then itself, then shows itself (OnShow) and
// pushes the views that the scene names to start with (the game's frontends push theirs
// themselves). It takes the input through an InputController registered with InputManager: a touch
// goes to the control under it in the top view and to the controls above that one, then down the
// stack as each view's InputOpacity allows; the control that gets a touch's begin gets the rest of
// that touch. Escape goes to the top view's OnEscape, other keys to the control touched last.
public class GuiFrontend : MonoBehaviour
{
	private const int MAX_STATE_PASSES = 32;

	private sealed class FrontendInput : InputController
	{
		private readonly GuiFrontend m_Frontend;

		public FrontendInput(GuiFrontend frontend)
		{
			m_Frontend = frontend;
			// Ahead of the game's own controllers, which use 0 and up.
			Priority = -1;
			Opacity = E_InputOpacity.SemiTransparent;
			CaptureInput = true;
		}

		protected override void OnActivate()
		{
		}

		protected override void OnDeactivate()
		{
		}

		protected override bool OnProcess(ref IInputEvent evt)
		{
			return m_Frontend.ProcessInput(evt);
		}
	}

	[SerializeField] private GuiView[] m_StartViews = new GuiView[0];

	[NonSerialized] private readonly List<GuiView> m_Views = new List<GuiView>();
	[NonSerialized] private readonly List<GuiView> m_Stack = new List<GuiView>();
	[NonSerialized] private readonly Dictionary<int, List<GuiControl>> m_Captures = new Dictionary<int, List<GuiControl>>();
	[NonSerialized] private GuiView m_ActiveView;
	[NonSerialized] private GuiControl m_FocusedControl;
	[NonSerialized] private bool m_StatesDirty;
	[NonSerialized] private bool m_ProcessingStates;
	[NonSerialized] private bool m_Initialized;
	[NonSerialized] private bool m_ViewsHidden;
	[NonSerialized] private GuiCanvas m_Canvas;
	[NonSerialized] private FrontendInput m_Input;
	[NonSerialized] private AudioSource m_Audio;

	public GuiCanvas Canvas
	{
		get
		{
			if (m_Canvas == null)
			{
				m_Canvas = new GuiCanvas();
			}
			return m_Canvas;
		}
	}

	public GuiView TopView
	{
		get { return m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1] : null; }
	}

	private AudioSource Audio
	{
		get
		{
			if (m_Audio == null)
			{
				m_Audio = GetComponent<AudioSource>();
				if (m_Audio == null)
				{
					m_Audio = gameObject.AddComponent<AudioSource>();
				}
			}
			return m_Audio;
		}
	}

	#region Stack

	public GuiView PushView(string name)
	{
		return PushView(FindView(name));
	}

	public T PushView<T>() where T : GuiView
	{
		return PushView(m_Views.Find(view => view.GetType() == typeof(T))) as T;
	}

	// Puts the view on top of the stack; a view already on the stack moves to the top.
	public GuiView PushView(GuiView view)
	{
		if (view == null)
		{
			return null;
		}

		int index = m_Stack.IndexOf(view);
		if (index >= 0)
		{
			if (index != m_Stack.Count - 1)
			{
				m_Stack.RemoveAt(index);
				m_Stack.Add(view);
				m_StatesDirty = true;
			}
			return view;
		}

		if (!OnAllowPushView(view))
		{
			return null;
		}

		m_Stack.Add(view);
		view.Open_Internal();
		m_StatesDirty = true;
		OnViewPushed(view);
		return view;
	}

	// Takes the view off the stack, wherever it is; without force only if OnAllowPopView lets it.
	public void PopView(GuiView view, bool force = false)
	{
		if (view == null || !m_Stack.Contains(view))
		{
			return;
		}
		if (!force && !OnAllowPopView(view))
		{
			return;
		}

		m_Stack.Remove(view);
		if (m_ActiveView == view)
		{
			m_ActiveView = null;
			view.Deactivate_Internal();
		}
		if (view.IsVisible)
		{
			view.Hide_Internal();
		}
		view.Close_Internal();
		m_StatesDirty = true;
		OnViewPopped(view);
	}

	public void PopView(string name)
	{
		PopView(FindStacked(view => view.name == name));
	}

	public void PopView<T>() where T : GuiView
	{
		PopView(FindStacked(view => view.GetType() == typeof(T)));
	}

	public void PopAllViews(bool force = false)
	{
		List<GuiView> stack = new List<GuiView>(m_Stack);
		for (int i = stack.Count - 1; i >= 0; --i)
		{
			PopView(stack[i], force);
		}
	}

	// Pops the views above the given one, and that one too when inclusively; nothing when it is
	// not on the stack.
	public void PopViewsUntil(GuiView view, bool inclusively = false)
	{
		int index = m_Stack.LastIndexOf(view);
		if (index < 0)
		{
			return;
		}

		List<GuiView> above = m_Stack.GetRange(index + 1, m_Stack.Count - index - 1);
		for (int i = above.Count - 1; i >= 0; --i)
		{
			PopView(above[i]);
		}
		if (inclusively)
		{
			PopView(view);
		}
	}

	public void PopViewsUntil(string name, bool inclusively = false)
	{
		PopViewsUntil(FindStacked(view => view.name == name), inclusively);
	}

	public void PopViewsUntil<T>(bool inclusively = false) where T : GuiView
	{
		PopViewsUntil(FindStacked(view => view.GetType() == typeof(T)), inclusively);
	}

	// A view of type T (or derived from T, when inherited), the topmost stacked one first.
	public T GetView<T>(bool inherited = false) where T : GuiView
	{
		Predicate<GuiView> match = view => IsOfType<T>(view, inherited);
		GuiView result = FindStacked(match);
		return (result != null ? result : m_Views.Find(match)) as T;
	}

	public bool Contains(string name)
	{
		return FindStacked(view => view.name == name) != null;
	}

	public bool Contains<T>(bool inherited = false) where T : GuiView
	{
		return FindStacked(view => IsOfType<T>(view, inherited)) != null;
	}

	#endregion

	#region Sound

	public void SetVolume(float volume)
	{
		Audio.volume = volume;
	}

	public void PlayOneShot(AudioClip clip)
	{
		if (clip != null)
		{
			Audio.PlayOneShot(clip);
		}
	}

	#endregion

	#region Overridables

	protected virtual void OnInitialize()
	{
	}

	protected virtual void OnDeinitialize()
	{
	}

	protected virtual void OnShow()
	{
	}

	protected virtual void OnHide()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void OnViewPushed(GuiView view)
	{
	}

	// Called when the view is off the stack and closed.
	protected virtual void OnViewPopped(GuiView view)
	{
	}

	protected virtual bool OnAllowPushView(GuiView view)
	{
		return true;
	}

	protected virtual bool OnAllowPopView(GuiView view)
	{
		return true;
	}

	// Asked for a view that a view above it would hide (E_GuiStackModifier.HideUnderlayingViews).
	protected virtual bool OnAllowHideView(GuiView view)
	{
		return true;
	}

	#endregion

	#region MonoBehaviour

	private void Start()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			GuiView view = transform.GetChild(i).GetComponent<GuiView>();
			if (view != null)
			{
				m_Views.Add(view);
			}
		}
		foreach (GuiView view in m_Views)
		{
			view.Initialize_Internal(this);
		}

		m_Input = new FrontendInput(this);
		InputManager.Register(m_Input);

		m_Initialized = true;
		OnInitialize();
		OnShow();
		foreach (GuiView view in m_StartViews)
		{
			PushView(view);
		}
	}

	private void Update()
	{
		if (!m_Initialized)
		{
			return;
		}
		// The views that are not shown stay as the scene woke them until the first update, so that
		// they get their Start as the scene's other objects do; then they are hidden.
		if (!m_ViewsHidden)
		{
			m_ViewsHidden = true;
			foreach (GuiView view in m_Views)
			{
				if (!view.IsVisible)
				{
					view.gameObject.SetActive(false);
				}
			}
		}
		ProcessViewStates();
		Canvas.Update();
		OnUpdate();
	}

	private void LateUpdate()
	{
		if (m_Initialized)
		{
			ProcessViewStates();
		}
	}

	private void OnDestroy()
	{
		if (!m_Initialized)
		{
			return;
		}
		m_Initialized = false;
		InputManager.Unregister(m_Input);
		// The views still open close with their frontend, so that their OnClosed handlers leave the objects that stay.
		for (int i = m_Stack.Count - 1; i >= 0; --i)
		{
			m_Stack[i].Close_Internal();
		}
		m_Stack.Clear();
		OnHide();
		OnDeinitialize();
		for (int i = m_Views.Count - 1; i >= 0; --i)
		{
			m_Views[i].Deinitialize_Internal();
		}
	}

	#endregion

	#region View states

	// Brings the views' visible and active states in line with the stack: views below one that
	// hides the underlaying views are hidden (if OnAllowHideView lets them), the others shown, and
	// the top view is the active one.
	private void ProcessViewStates()
	{
		if (m_ProcessingStates)
		{
			return;
		}
		m_ProcessingStates = true;
		// A view's callback that throws must not stop the states for good: the rest follows next time.
		try
		{
			for (int pass = 0; m_StatesDirty && pass < MAX_STATE_PASSES; ++pass)
			{
				m_StatesDirty = false;

				if (m_ActiveView != null && m_ActiveView != TopView)
				{
					GuiView previous = m_ActiveView;
					m_ActiveView = null;
					previous.Deactivate_Internal();
				}

				List<GuiView> stack = new List<GuiView>(m_Stack);
				bool[] visible = new bool[stack.Count];
				bool covered = false;
				for (int i = stack.Count - 1; i >= 0; --i)
				{
					visible[i] = !covered || !OnAllowHideView(stack[i]);
					covered |= stack[i].StackModifier == E_GuiStackModifier.HideUnderlayingViews;
				}
				for (int i = stack.Count - 1; i >= 0; --i)
				{
					if (!visible[i] && stack[i].IsVisible && m_Stack.Contains(stack[i]))
					{
						stack[i].Hide_Internal();
					}
				}
				for (int i = 0; i < stack.Count; ++i)
				{
					if (visible[i] && !stack[i].IsVisible && m_Stack.Contains(stack[i]))
					{
						stack[i].Show_Internal();
					}
				}

				GuiView top = TopView;
				if (top != null && top != m_ActiveView && top.IsVisible)
				{
					m_ActiveView = top;
					top.Activate_Internal();
				}
			}
		}
		catch
		{
			m_StatesDirty = true;
			throw;
		}
		finally
		{
			m_ProcessingStates = false;
		}
	}

	#endregion

	#region Input

	private bool ProcessInput(IInputEvent evt)
	{
		ProcessViewStates();
		switch (evt.Kind)
		{
		case E_EventKind.Touch: return ProcessTouch((TouchEvent)evt, evt);
		case E_EventKind.Key: return ProcessKey((KeyEvent)evt, evt);
		default: return false;
		}
	}

	private bool ProcessTouch(TouchEvent touch, IInputEvent evt)
	{
		GuiEvent.Type type;
		switch (touch.Phase)
		{
		case TouchPhase.Began: type = GuiEvent.Type.TouchBegin; break;
		case TouchPhase.Moved: type = GuiEvent.Type.TouchMoved; break;
		case TouchPhase.Stationary: type = GuiEvent.Type.TouchStationary; break;
		case TouchPhase.Ended: type = GuiEvent.Type.TouchEnd; break;
		default: type = GuiEvent.Type.TouchCanceled; break;
		}
		bool ended = type == GuiEvent.Type.TouchEnd || type == GuiEvent.Type.TouchCanceled;

		GuiEvent current = new GuiEvent(type, evt, Canvas.ScreenToCanvasPoint(touch.Position));
		GuiEvent.SetCurrent(current);

		List<GuiControl> captured;
		if (type == GuiEvent.Type.TouchBegin)
		{
			m_Captures.Remove(touch.Id);
		}
		if (m_Captures.TryGetValue(touch.Id, out captured))
		{
			Deliver(current, captured, null);
		}
		else
		{
			DeliverToViews(current, touch.Id);
		}

		if (ended)
		{
			m_Captures.Remove(touch.Id);
		}
		else if (current.TakenOverBy != null)
		{
			m_Captures[touch.Id] = new List<GuiControl> { current.TakenOverBy };
		}
		return current.Used;
	}

	private bool ProcessKey(KeyEvent key, IInputEvent evt)
	{
		GuiEvent.Type type = key.State == E_KeyState.Released ? GuiEvent.Type.KeyUp : GuiEvent.Type.KeyDown;
		GuiEvent current = new GuiEvent(type, evt, Vector2.zero);
		GuiEvent.SetCurrent(current);

		if (key.Code == E_KeyCode.Escape)
		{
			GuiView top = TopView;
			if (top != null && top.IsVisible)
			{
				current.Used |= top.Escape_Internal();
			}
		}
		else if (m_FocusedControl != null && m_FocusedControl.gameObject.activeInHierarchy && m_FocusedControl.IsEnabled)
		{
			((IGuiEventListener)m_FocusedControl).HandleEvent();
		}
		return current.Used;
	}

	// Hands the event to the shown views from the top down. A touch begin goes first to the
	// control it hits in the view and the controls above that one; those that got it get the rest
	// of the touch.
	private void DeliverToViews(GuiEvent current, int touchId)
	{
		List<GuiView> stack = new List<GuiView>(m_Stack);
		for (int i = stack.Count - 1; i >= 0; --i)
		{
			GuiView view = stack[i];
			if (!view.IsVisible)
			{
				continue;
			}

			bool widgetHit = false;
			GuiControl target = HitTest(view.transform, current.Point, ref widgetHit);
			bool stopped = false;
			if (target != null && current.EventType == GuiEvent.Type.TouchBegin)
			{
				List<GuiControl> chain = new List<GuiControl>();
				for (GuiBehaviour b = target; b != null && b.View == view; b = b.Parent)
				{
					GuiControl control = b.GetComponent<GuiControl>();
					if (control != null && !chain.Contains(control))
					{
						chain.Add(control);
					}
				}
				if (current.OriginalTarget == null)
				{
					current.OriginalTarget = target;
					SetFocus(chain);
				}

				List<GuiControl> delivered;
				if (!m_Captures.TryGetValue(touchId, out delivered))
				{
					delivered = new List<GuiControl>();
					m_Captures[touchId] = delivered;
				}
				stopped = Deliver(current, chain, delivered);
			}

			// A view that its controls closed gets no more of the event.
			if (view.IsVisible)
			{
				view.HandleEvent_Internal();
			}

			if (stopped || !current.Bubbles)
			{
				break;
			}
			if (view.InputOpacity == E_InputOpacity.Opaque && (widgetHit || view is GuiViewModal))
			{
				break;
			}
			if (view.InputOpacity == E_InputOpacity.SemiTransparent && current.Used)
			{
				break;
			}
		}
	}

	// Hands the event to the controls in turn until one's InputOpacity stops it; true if stopped.
	private static bool Deliver(GuiEvent current, List<GuiControl> controls, List<GuiControl> delivered)
	{
		foreach (GuiControl control in controls.ToArray())
		{
			if (control == null || !control.gameObject.activeInHierarchy)
			{
				continue;
			}
			if (delivered != null)
			{
				delivered.Add(control);
			}
			((IGuiEventListener)control).HandleEvent();

			if (control.InputOpacity == E_InputOpacity.Opaque)
			{
				current.Used = true;
				return true;
			}
			if (control.InputOpacity == E_InputOpacity.SemiTransparent && current.Used)
			{
				return true;
			}
		}
		return false;
	}

	// The deepest shown, enabled control whose rect holds the point (later siblings lie on top; the
	// children of a disabled control keep their touches); widgetHit tells whether the point is on
	// any widget of the subtree. A list's item renderers are only hit inside the list's rect.
	private static GuiControl HitTest(Transform t, Vector2 point, ref bool widgetHit)
	{
		GuiControl control = t.GetComponent<GuiControl>();
		GuiCoreList list = control as GuiCoreList;
		bool outsideList = list != null && !list.Contains_Internal(point);

		for (int i = t.childCount - 1; i >= 0; --i)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeSelf || (outsideList && list.IsItemRenderer_Internal(child)))
			{
				continue;
			}
			GuiControl hit = HitTest(child, point, ref widgetHit);
			if (hit != null)
			{
				return hit;
			}
		}

		GuiBehaviour behaviour = t.GetComponent<GuiBehaviour>();
		if (behaviour == null)
		{
			return null;
		}
		Rect rect = behaviour.GuiTransform.Position;
		if (rect.width > 0 && rect.height > 0 && rect.Contains(point))
		{
			widgetHit = true;
		}
		if (control != null && control.IsEnabled && control.Contains_Internal(point) && control.CanHandleEvent_Internal(point))
		{
			widgetHit = true;
			return control;
		}
		return null;
	}

	// The deepest focusable control of the chain that the controls above it let take the focus.
	private void SetFocus(List<GuiControl> chain)
	{
		m_FocusedControl = null;
		for (int i = 0; i < chain.Count && m_FocusedControl == null; ++i)
		{
			if (!chain[i].IsFocusable)
			{
				continue;
			}
			bool allowed = true;
			for (int j = i + 1; j < chain.Count && allowed; ++j)
			{
				allowed = chain[j].AllowGainFocus_Internal(chain[i]);
			}
			if (allowed)
			{
				m_FocusedControl = chain[i];
			}
		}
	}

	#endregion

	#region Helpers

	private GuiView FindView(string name)
	{
		GuiView view = m_Views.Find(v => v.name == name);
		if (view == null)
		{
			Debug.LogWarning(this.name + " has no view named " + name);
		}
		return view;
	}

	private GuiView FindStacked(Predicate<GuiView> match)
	{
		for (int i = m_Stack.Count - 1; i >= 0; --i)
		{
			if (match(m_Stack[i]))
			{
				return m_Stack[i];
			}
		}
		return null;
	}

	private static bool IsOfType<T>(GuiView view, bool inherited) where T : GuiView
	{
		return inherited ? view is T : view.GetType() == typeof(T);
	}

	#endregion
}

using System;
using System.Collections.Generic;
using UnityEngine;

// Base of every widget. A widget is initialized with its view (or when it is added to an
// initialized view), is visible while its GameObject is active, and gets OnUpdate each frame it is
// visible. Its rect is the GuiTransform on the same GameObject.
public class GuiBehaviour : MonoBehaviour
{
	[NonSerialized] private bool m_Initialized;
	[NonSerialized] private bool m_Quitting;
	[NonSerialized] private GuiTransform m_GuiTransform;
	[NonSerialized] private float m_FadeAlpha = 1f;

	public GuiTransform GuiTransform
	{
		get
		{
			if (m_GuiTransform == null)
			{
				m_GuiTransform = GetComponent<GuiTransform>();
				if (m_GuiTransform == null)
				{
					m_GuiTransform = gameObject.AddComponent<GuiTransform>();
				}
			}
			return m_GuiTransform;
		}
	}

	public string Name
	{
		get { return gameObject.name; }
		set { gameObject.name = value; }
	}

	public bool IsVisible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public float FadeAlpha
	{
		get { return m_FadeAlpha; }
		set { m_FadeAlpha = value; }
	}

	// The nearest widget above this one.
	public GuiBehaviour Parent
	{
		get { return FindAbove(transform.parent); }
	}

	// The view this widget belongs to.
	public GuiView View
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				GuiView view = t.GetComponent<GuiView>();
				if (view != null)
				{
					return view;
				}
			}
			return null;
		}
	}

	public GuiAnimation[] Animations
	{
		get { return GetComponents<GuiAnimation>(); }
	}

	protected bool HasActiveAnimation
	{
		get
		{
			foreach (GuiAnimation animation in Animations)
			{
				if (animation.IsPlaying)
				{
					return true;
				}
			}
			return false;
		}
	}

	// True once the application is quitting.
	protected bool IsQuitting
	{
		get { return m_Quitting; }
	}

	internal bool IsInitialized
	{
		get { return m_Initialized; }
	}

	// A copy of this widget beside it, initialized when it lands in an initialized view.
	public GuiBehaviour Instantiate()
	{
		GameObject copy = (GameObject)UnityEngine.Object.Instantiate(gameObject);
		copy.transform.parent = transform.parent;
		GuiBehaviour result = copy.GetComponent<GuiBehaviour>();
		result.OnAttached_Internal();
		return result;
	}

	// Destroys the widget's object now.
	public void DestroyImmediate()
	{
		UnityEngine.Object.DestroyImmediate(gameObject);
	}

	// Finds a widget by path below this one: "a/b/c" names the objects on the way. A leading '/'
	// makes the first name a direct child; otherwise it is looked for at any depth, unless recursive
	// is false. Direct children are the nearest widgets below: an object without a widget on the way
	// only groups them (as Parent skips it). Without includeInvisible, hidden objects on the way are
	// not entered.
	public T GetChild<T>(string path, bool recursive = true, bool includeInvisible = true) where T : GuiBehaviour
	{
		Transform child = FindPath(path, recursive, includeInvisible);
		return child != null ? child.GetComponent<T>() : null;
	}

	public GuiBehaviour GetChild(string path, bool recursive = true, bool includeInvisible = true)
	{
		return GetChild<GuiBehaviour>(path, recursive, includeInvisible);
	}

	// The first widget of type T below this one (among the direct children only, unless recursive).
	public T GetChild<T>(bool recursive = true) where T : GuiBehaviour
	{
		return FindFirst<T>(transform, recursive);
	}

	public T[] GetChildren<T>(bool includeSelf) where T : GuiBehaviour
	{
		List<T> result = new List<T>();
		foreach (T child in GetComponentsInChildren<T>(true))
		{
			if (includeSelf || child.gameObject != gameObject)
			{
				result.Add(child);
			}
		}
		return result.ToArray();
	}

	// Refreshes the state this widget shows; recursively, that of the widgets below it too.
	// Without localSignal the refresh raises no StateChanged.
	public void SetHasChanged(bool localSignal = true, bool recursively = false)
	{
		Refresh_Internal(localSignal);
		if (recursively)
		{
			foreach (GuiBehaviour child in GetComponentsInChildren<GuiBehaviour>(true))
			{
				if (child != this)
				{
					child.Refresh_Internal(localSignal);
				}
			}
		}
	}

	protected virtual void OnInitialize()
	{
	}

	protected virtual void OnDeinitialize()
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

	internal virtual void Refresh_Internal(bool signal)
	{
	}

	internal virtual void OnDestroyed_Internal()
	{
	}

	internal void Initialize_Internal()
	{
		if (m_Initialized)
		{
			return;
		}
		m_Initialized = true;
		OnInitialize();
		if (gameObject.activeInHierarchy)
		{
			OnVisible();
		}
	}

	internal void Deinitialize_Internal()
	{
		if (!m_Initialized)
		{
			return;
		}
		m_Initialized = false;
		OnDeinitialize();
	}

	internal void OnAttached_Internal()
	{
		if (m_Initialized)
		{
			return;
		}
		GuiView view = View;
		if (view != null && view.IsInitialized)
		{
			InitializeTree(transform);
		}
	}

	internal static GuiBehaviour FindAbove(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			GuiBehaviour behaviour = t.GetComponent<GuiBehaviour>();
			if (behaviour != null)
			{
				return behaviour;
			}
		}
		return null;
	}

	// Initializes the widgets of a subtree, the deepest first; list templates are left out.
	internal static void InitializeTree(Transform root)
	{
		List<GuiBehaviour> behaviours = new List<GuiBehaviour>();
		CollectTree(root, behaviours);
		foreach (GuiBehaviour behaviour in behaviours)
		{
			behaviour.Initialize_Internal();
		}
	}

	internal static void DeinitializeTree(Transform root)
	{
		List<GuiBehaviour> behaviours = new List<GuiBehaviour>();
		CollectTree(root, behaviours);
		for (int i = behaviours.Count - 1; i >= 0; --i)
		{
			behaviours[i].Deinitialize_Internal();
		}
	}

	private static void CollectTree(Transform t, List<GuiBehaviour> behaviours)
	{
		GuiCoreList list = t.GetComponent<GuiCoreList>();
		Transform template = list != null ? list.TemplateTransform : null;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (child != template)
			{
				CollectTree(child, behaviours);
			}
		}
		behaviours.AddRange(t.GetComponents<GuiBehaviour>());
	}

	private Transform FindPath(string path, bool recursive, bool includeInvisible)
	{
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		bool anchored = path[0] == '/';
		string[] names = path.Trim('/').Split('/');
		return FindPath(transform, names, recursive && !anchored, includeInvisible);
	}

	private static Transform FindPath(Transform from, string[] names, bool searchDeep, bool includeInvisible)
	{
		for (int i = 0; i < from.childCount; ++i)
		{
			Transform child = from.GetChild(i);
			if (!includeInvisible && !child.gameObject.activeSelf)
			{
				continue;
			}
			if (child.name == names[0])
			{
				Transform found = FollowPath(child, names, includeInvisible);
				if (found != null)
				{
					return found;
				}
			}
			if (searchDeep || child.GetComponent<GuiBehaviour>() == null)
			{
				Transform found = FindPath(child, names, searchDeep, includeInvisible);
				if (found != null)
				{
					return found;
				}
			}
		}
		return null;
	}

	private static Transform FollowPath(Transform t, string[] names, bool includeInvisible)
	{
		for (int i = 1; i < names.Length && t != null; ++i)
		{
			Transform next = null;
			for (int j = 0; j < t.childCount; ++j)
			{
				Transform child = t.GetChild(j);
				if (child.name == names[i] && (includeInvisible || child.gameObject.activeSelf))
				{
					next = child;
					break;
				}
			}
			t = next;
		}
		return t;
	}

	private static T FindFirst<T>(Transform t, bool recursive) where T : GuiBehaviour
	{
		for (int i = 0; i < t.childCount; ++i)
		{
			T found = t.GetChild(i).GetComponent<T>();
			if (found != null)
			{
				return found;
			}
		}
		if (recursive)
		{
			for (int i = 0; i < t.childCount; ++i)
			{
				T found = FindFirst<T>(t.GetChild(i), true);
				if (found != null)
				{
					return found;
				}
			}
		}
		return null;
	}

	private void OnEnable()
	{
		if (m_Initialized)
		{
			OnVisible();
		}
	}

	private void OnDisable()
	{
		if (m_Initialized)
		{
			OnHidden();
		}
	}

	private void Update()
	{
		if (m_Initialized)
		{
			GuiContext.TintColor = Color.white;
			OnUpdate();
		}
	}

	private void OnDestroy()
	{
		Deinitialize_Internal();
		OnDestroyed_Internal();
	}

	private void OnApplicationQuit()
	{
		m_Quitting = true;
	}
}

using System.Collections.Generic;
using UnityEngine;

// The assembly manual as a book: the pages of the current chapter (a bag of the kit), shown two at a
// time (the left page has an odd index; -1 is the closed book, showing the cover, page 0). The parts
// that the open pages ask for are the only ones that can be built in; a page is finished once they
// are all in the work group. The player turns the pages by dragging from one side to the other.
public class Book : MonoBehaviour
{
	public delegate void HintNotifyDelegate(int index, bool force, int priority);

	// A drag over this share of the book's half width turns the page.
	private const float TurnShare = 0.3f;

	// The open book in its own space: the left page lies left of x 0, the right page right of it.
	public Bounds m_BookBounds = new Bounds(Vector3.zero, new Vector3(2f, 1.4f, 0f));
	public Renderer m_LeftPage;
	public Renderer m_RightPage;
	public float m_BookMinimalScale = 0.5f;
	public float m_ActualScale = 1f;
	// How long a finished page holds the book still (set by the GUI's check animation).
	public float m_WaitTimeToPlacePTexture;
	public float m_WaitTimerToPlacePTexture;
	public int m_LeftPageIndex = -1;
	public Texture2D[] m_PageTextures = new Texture2D[0];

	public Manual.PageWasTurnedDelegate PageWasTurned;
	public Manual.RequiredPartsDelegate RequiredParts;
	public Manual.PageWasFinishedDelegate PageItemsAssembled;
	public HintNotifyDelegate HintNotify;

	private TapPlacesManager m_TapPlaces;
	private bool m_ExpertMode;
	private bool m_InFront;
	private int m_TurnDirection;
	private float m_TouchStartX;
	private float m_TurnProgress;
	private int m_LastInputFrame;

	public int manualChapterIndex { get; private set; }
	public List<Part> pageRequiredParts { get; private set; } = new List<Part>();
	public List<MultiPart> pageRequiredMultiParts { get; private set; } = new List<MultiPart>();
	public bool IsTouch { get; private set; }

	public AssemblyManualContent ManualContent
	{
		get { return Game.Instance != null && Game.Instance.Model != null ? Game.Instance.Model.ManualContent : null; }
	}

	// In expert mode the pages ask for nothing: any part may be built in.
	public bool ExpertMode
	{
		get { return m_ExpertMode; }
		set
		{
			if (m_ExpertMode == value)
			{
				return;
			}

			m_ExpertMode = value;
			UpdateRequiredParts();
		}
	}

	// The pages carry hints of their own, which stand in for the parts' hints.
	public bool HintsIcluded
	{
		get
		{
			ManualChapter chapter = currentChapter;
			return chapter != null && chapter.Pages != null && chapter.Pages.Exists(p => p.HintTextId != 0);
		}
	}

	public float actualSlipRotation
	{
		get { return transform.localEulerAngles.z; }
	}

	public Vector3 leftDownCorner
	{
		get { return m_BookBounds.min; }
	}

	public Vector3 rightUpCorner
	{
		get { return m_BookBounds.max; }
	}

	public Vector3 leftDownBook
	{
		get { return new Vector3(m_BookBounds.min.x, m_BookBounds.min.y, m_BookBounds.center.z); }
	}

	private ManualChapter currentChapter
	{
		get
		{
			AssemblyManualContent content = ManualContent;
			return content != null && manualChapterIndex < content.Chapters.Count ? content.Chapters[manualChapterIndex] : null;
		}
	}

	private void Awake()
	{
		m_TapPlaces = new TapPlacesManager();
		m_TapPlaces.InitPlaces(m_BookBounds);
	}

	private void Update()
	{
		if (m_WaitTimerToPlacePTexture > 0f)
		{
			m_WaitTimerToPlacePTexture = Mathf.Max(0f, m_WaitTimerToPlacePTexture - Time.deltaTime);
		}

		// A touch that stopped coming has ended: the page turns if it was dragged far enough.
		if (IsTouch && Time.frameCount - m_LastInputFrame > 1)
		{
			IsTouch = false;
			if (m_TurnDirection != 0 && m_TurnProgress >= TurnShare)
			{
				m_LeftPageIndex += 2 * m_TurnDirection;
				FinishPageFlip(true);
			}
			m_TurnDirection = 0;
			m_TurnProgress = 0f;
		}

		if (!Game.LoadInProgress)
		{
			CheckFinishedPages();
		}
	}

	public bool IsInFront()
	{
		return m_InFront;
	}

	public void SwitchZOrder()
	{
		m_InFront = !m_InFront;
	}

	public void SetManualChapter(int chapterIndex, bool showMe)
	{
		AssemblyManualContent content = ManualContent;
		int count = content != null ? content.Chapters.Count : 0;
		manualChapterIndex = count > 0 ? Mathf.Clamp(chapterIndex, 0, count - 1) : 0;

		ManualChapter chapter = currentChapter;
		List<ManualPage> pages = chapter != null && chapter.Pages != null ? chapter.Pages : new List<ManualPage>();
		m_PageTextures = new Texture2D[pages.Count];
		for (int i = 0; i < pages.Count; i++)
		{
			m_PageTextures[i] = pages[i].Page;
		}

		m_LeftPageIndex = chapter != null && chapter.Pages != null ? chapter.leftPageIndex : -1;

		if (showMe)
		{
			gameObject.SetActive(true);
		}

		FinishPageFlip(false);
	}

	// Shows the spread at m_LeftPageIndex, which becomes the chapter's open spread; animate turns to it
	// (the pages are not drawn here, so both ways end alike).
	public void FinishPageFlip(bool animate)
	{
		m_LeftPageIndex = Mathf.Clamp(m_LeftPageIndex, -1, Mathf.Max(-1, m_PageTextures.Length - 1));

		ManualChapter chapter = currentChapter;
		if (chapter != null && chapter.Pages != null)
		{
			chapter.leftPageIndex = m_LeftPageIndex;
			chapter.reachedPageIndex = Mathf.Max(chapter.reachedPageIndex, Mathf.Min(m_LeftPageIndex + 1, chapter.Pages.Count - 1));
		}

		SetPageTexture(m_LeftPage, m_LeftPageIndex);
		SetPageTexture(m_RightPage, m_LeftPageIndex + 1);

		UpdateRequiredParts();

		if (PageWasTurned != null)
		{
			PageWasTurned(m_LeftPageIndex);
		}

		NotifyHints(chapter);
	}

	public TapPlacesManager.E_TapPlaceType IsPosOnBook(Vector2 screenPos)
	{
		Vector3 local;
		if (!ScreenToBook(screenPos, out local))
		{
			return TapPlacesManager.E_TapPlaceType.None;
		}
		return m_TapPlaces.GetTapPlaceType(local);
	}

	// position: the touch as a share of the screen. A touch beginning on a page that can be turned
	// (the right one forward, the left one back) starts a turn; the book keeps every touch that begins
	// on it.
	public bool SetInput(Vector3 position, bool began)
	{
		Vector2 screenPos = new Vector2(position.x * Screen.width, position.y * Screen.height);
		m_LastInputFrame = Time.frameCount;

		if (began)
		{
			TapPlacesManager.E_TapPlaceType place = IsPosOnBook(screenPos);
			if (place == TapPlacesManager.E_TapPlaceType.None)
			{
				IsTouch = false;
				return false;
			}

			bool right = place == TapPlacesManager.E_TapPlaceType.PageRight || place == TapPlacesManager.E_TapPlaceType.BookRight || place == TapPlacesManager.E_TapPlaceType.BookRightTouch;
			bool left = place == TapPlacesManager.E_TapPlaceType.PageLeft || place == TapPlacesManager.E_TapPlaceType.BookLeft;
			m_TurnDirection = right && m_LeftPageIndex + 2 < m_PageTextures.Length ? 1 : (left && m_LeftPageIndex >= 1 ? -1 : 0);
			m_TouchStartX = screenPos.x;
			m_TurnProgress = 0f;
			IsTouch = true;
			return true;
		}

		if (!IsTouch)
		{
			return false;
		}

		float halfWidth = Mathf.Max(1f, BookScreenWidth() * 0.5f);
		m_TurnProgress = Mathf.Clamp01((m_TouchStartX - screenPos.x) * m_TurnDirection / halfWidth);
		return true;
	}

	// The parts of the open pages; none in expert mode.
	private void UpdateRequiredParts()
	{
		pageRequiredParts.Clear();
		pageRequiredMultiParts.Clear();

		ManualChapter chapter = currentChapter;
		if (!m_ExpertMode && chapter != null && chapter.Pages != null)
		{
			for (int index = m_LeftPageIndex; index <= m_LeftPageIndex + 1; index++)
			{
				if (index < 0 || index >= chapter.Pages.Count)
				{
					continue;
				}

				ManualPage page = chapter.Pages[index];
				if (page.RequiredParts != null)
				{
					page.RequiredParts.ForEach(r => { if (r.RequiredPart != null) pageRequiredParts.AddUnique(r.RequiredPart); });
				}
				if (page.RequiredMultiParts != null)
				{
					page.RequiredMultiParts.ForEach(r => { if (r.RequiredMultiPart != null) pageRequiredMultiParts.AddUnique(r.RequiredMultiPart); });
				}
			}
		}

		if (RequiredParts != null)
		{
			RequiredParts(pageRequiredParts, pageRequiredMultiParts);
		}
	}

	// Pages are finished in order, up to the last one seen: a page is done when the work group holds
	// everything it asks for.
	private void CheckFinishedPages()
	{
		ManualChapter chapter = currentChapter;
		Model model = Game.Instance != null ? Game.Instance.Model : null;
		if (chapter == null || chapter.Pages == null || model == null || model.WorkGroup == null)
		{
			return;
		}

		for (int index = chapter.finishedPageIndex + 1; index < chapter.Pages.Count && index <= chapter.reachedPageIndex; index++)
		{
			if (!PageAssembled(chapter.Pages[index], model.WorkGroup))
			{
				break;
			}

			chapter.finishedPageIndex = index;
			chapter.nextAssemblyPageIndex = index + 1;
			if (PageItemsAssembled != null)
			{
				PageItemsAssembled(index % 2 == 1, index);
			}
			m_WaitTimerToPlacePTexture = m_WaitTimeToPlacePTexture;
		}
	}

	private static bool PageAssembled(ManualPage page, Group workGroup)
	{
		if (page.RequiredParts != null && !page.RequiredParts.TrueForAll(r => r.RequiredPart == null || workGroup.Contains(r.RequiredPart)))
		{
			return false;
		}
		return page.RequiredMultiParts == null || page.RequiredMultiParts.TrueForAll(r => r.RequiredMultiPart == null || workGroup.Contains(r.RequiredMultiPart));
	}

	private void NotifyHints(ManualChapter chapter)
	{
		if (HintNotify == null || chapter == null || chapter.Pages == null)
		{
			return;
		}

		for (int index = m_LeftPageIndex; index <= m_LeftPageIndex + 1; index++)
		{
			if (index >= 0 && index < chapter.Pages.Count && chapter.Pages[index].HintTextId != 0)
			{
				HintNotify(chapter.Pages[index].HintTextId, false, (int)StaticHint.E_HintPriority.Medium);
			}
		}
	}

	private void SetPageTexture(Renderer page, int index)
	{
		if (page == null)
		{
			return;
		}

		Texture2D texture = index >= 0 && index < m_PageTextures.Length ? m_PageTextures[index] : null;
		page.enabled = texture != null;
		if (page.sharedMaterial != null)
		{
			page.sharedMaterial.mainTexture = texture;
		}
	}

	// Where the screen point's ray meets the book's plane, in the book's space.
	private bool ScreenToBook(Vector2 screenPos, out Vector3 local)
	{
		local = Vector3.zero;
		Camera camera = GameCamera.Instance != null ? GameCamera.Instance.CurrentCamera : Camera.main;
		if (camera == null)
		{
			return false;
		}

		Ray ray = camera.ScreenPointToRay(screenPos);
		Vector3 normal = transform.forward;
		float facing = Vector3.Dot(ray.direction, normal);
		if (Mathf.Abs(facing) < 1e-6f)
		{
			return false;
		}

		float distance = Vector3.Dot(transform.position - ray.origin, normal) / facing;
		if (distance < 0f)
		{
			return false;
		}

		local = transform.InverseTransformPoint(ray.origin + ray.direction * distance);
		return true;
	}

	private float BookScreenWidth()
	{
		Camera camera = GameCamera.Instance != null ? GameCamera.Instance.CurrentCamera : Camera.main;
		if (camera == null)
		{
			return Screen.width;
		}

		Vector3 left = camera.WorldToScreenPoint(transform.TransformPoint(leftDownCorner));
		Vector3 right = camera.WorldToScreenPoint(transform.TransformPoint(rightUpCorner));
		return Mathf.Abs(right.x - left.x);
	}
}

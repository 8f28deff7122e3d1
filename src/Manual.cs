using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Assembly Manual. Must be attached to the parent of AssemblyManual book
/// </summary>
[DisallowMultipleComponent()]
public class Manual : MonoBehaviour
{
  /// <summary>
  /// Page was turned
  /// </summary>
  /// <param name="leftPageIndex"> left page index </param>
  public delegate void PageWasTurnedDelegate(int leftPageIndex);
  public PageWasTurnedDelegate PageWasTurned;

  /// <summary>
  /// Required Parts delegate
  /// </summary>
  /// <param name="parts">Parts required by the current pages</param>
  /// <param name="multiParts">Multi parts required by the current pages</param>
  public delegate void RequiredPartsDelegate(List<Part> parts, List<MultiPart> multiParts);
  public RequiredPartsDelegate RequiredParts;

  /// <summary>
  /// Page Was Finished delegate
  /// </summary>
  /// <param name="leftPage">true if it is a left page</param>
  /// <param name="finishedIndex">True if the page index was finished</param>
  public delegate void PageWasFinishedDelegate(bool leftPage, int finishedIndex);
  public PageWasFinishedDelegate PageWasFinished;

  private Book m_Book = null;

  public bool isShown
  {
    get { return m_Book.gameObject.activeSelf; }
  }

  public int LeftPageIndex
  {
    get
    {
      return m_Book.m_LeftPageIndex;
    }
    set
    {
      m_Book.m_LeftPageIndex = value;
      // Clamps the index to the last page texture first, so an index past the end lands on the
      // final page.
      m_Book.m_LeftPageIndex = (m_Book.m_PageTextures.Length - 1) > m_Book.m_LeftPageIndex ? m_Book.m_LeftPageIndex : (m_Book.m_PageTextures.Length - 1);

      // Spreads open on odd left-page indices; an even result steps back one, and -1 is allowed as
      // the closed-front state.
      if (0 == (m_Book.m_LeftPageIndex % 2))
      {
        m_Book.m_LeftPageIndex--;
        m_Book.m_LeftPageIndex = -1 > m_Book.m_LeftPageIndex ? -1 : m_Book.m_LeftPageIndex;
      }

      // Applies the new index at once, without the flip animation.
      m_Book.FinishPageFlip(false);
    }
  }

  /// <summary>
  /// Gets manual content
  /// </summary>
  public AssemblyManualContent ManualContent
  {
    get { return m_Book.ManualContent; }
    private set { }
  }

  /// <summary>
  /// Gets the manual relative scale [0, 1]
  /// </summary>
  public float relativeScale
  {
    get
    {
      // Maps the scale from [minimal scale, 1] to [0, 1]; a minimal scale of 0.5 and an actual
      // scale of 0.75 give 0.5. A minimal scale of 1 divides by zero.
      return (m_Book.m_ActualScale - m_Book.m_BookMinimalScale) / (1 - m_Book.m_BookMinimalScale);
    }
  }

  /// <summary>
  /// Gets the manual is in front of the other book.
  /// </summary>
  public bool isInFront
  {
    get { return m_Book.IsInFront(); }
  }

  /// <summary>
  /// Gets the manual actual scale
  /// </summary>
  public float actualScale
  {
    get
    {
      return m_Book.m_ActualScale;
    }
  }

  /// <summary>
  /// Gets the manual actual slip angle
  /// </summary>
  public float actualSlipAngle
  {
    get
    {
      return m_Book.actualSlipRotation;
    }
  }

  /// <summary>
  /// Gets or sets the wait time before the page texture is placed.
  /// </summary>
  public float waitTimeToChangeTex
  {
    get { return m_Book.m_WaitTimeToPlacePTexture; }
    set { m_Book.m_WaitTimeToPlacePTexture = value; }
  }

  /// <summary>
  /// Gets the world position of the left Corner of manual.
  /// </summary>
  public Vector3 leftDownCornerW
  {
    get { return m_Book.transform.TransformPoint(m_Book.leftDownCorner); }
  }

  /// <summary>
  /// Gets the world position of the right Corner of manual.
  /// </summary>
  public Vector3 rightUpCornerW
  {
    get { return m_Book.transform.TransformPoint(m_Book.rightUpCorner); }
  }

  /// <summary>
  /// Gets the world position of the manuals left corner. Use it for manual placing.
  /// </summary>
  public Vector3 leftDownManualW
  {
    get { return m_Book.transform.TransformPoint(m_Book.leftDownBook); }
  }

  /// <summary>
  /// Chapter property
  /// </summary>
  public int manualChapter
  {
    get { return m_Book.manualChapterIndex; }
    set { m_Book.SetManualChapter(value, true); }
  }

  /// <summary>
  /// Get chapters Count
  /// </summary>
  public int manualChaptersCount
  {
    get { return (null != m_Book.ManualContent) ? m_Book.ManualContent.Chapters.Count : 0; }
  }

  /// <summary>
  /// The assembly book
  /// </summary>
  public Book book
  {
    get { return m_Book; }
    private set { }
  }

  /// <summary>
  /// Get current pages required parts
  /// </summary>
  public List<Part> pageRequiredParts
  {
    get { return m_Book.pageRequiredParts; }
  }

  /// <summary>
  /// Get current pages required multi parts
  /// </summary>
  public List<MultiPart> pageRequiredMultiParts
  {
    get { return m_Book.pageRequiredMultiParts; }
  }

  void Awake()
  {
    // The Book must sit on this object or a child of it; every other member here reads m_Book
    // without a null check.
    m_Book = GetComponentInChildren<Book>();
    if (null != m_Book && null != Game.Instance)
    {
      Game.Instance.AssemblyManual = this;
    }

    // Screen events are hooked only when a game instance exists; the check above only guards the
    // registration.
    if (null != Game.Instance)
    {
      Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
      Game.Instance.ShowPaintShop += OnShowPaintShop;
      Game.Instance.ShowStickerShop += OnShowStickerShop;
      Game.Instance.ShowWorkbench += OnShowWorkbench;
      Game.Instance.ShowGameMode += OnShowGameMode;
    }
  }

  void Start()
  {
    // Book events are hooked in Start, after every Awake has run; they are unhooked in OnDestroy.
    m_Book.PageWasTurned += OnPageWasTurned;
    m_Book.RequiredParts += OnRequiredParts;
    m_Book.PageItemsAssembled += OnPageFinished;
    m_Book.HintNotify += OnHintNotify;
  }

  void OnDestroy()
  {
    if (null != Game.Instance)
    {
      Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
      Game.Instance.ShowPaintShop -= OnShowPaintShop;
      Game.Instance.ShowStickerShop -= OnShowStickerShop;
      Game.Instance.ShowWorkbench -= OnShowWorkbench;
      Game.Instance.ShowGameMode -= OnShowGameMode;
    }

    if (null != m_Book)
    {
      m_Book.PageWasTurned -= OnPageWasTurned;
      m_Book.RequiredParts -= OnRequiredParts;
      m_Book.PageItemsAssembled -= OnPageFinished;
      m_Book.HintNotify -= OnHintNotify;
    }
  }

  /// <summary>
  /// Sets the current manual chapter.
  /// </summary>
  /// <param name="manChapter">Man chapter.</param>
  /// <param name="showMe">If set to <c>true</c> show me.</param>
  public void SetManualChapter(int manChapter, bool showMe)
  {
    if (m_Book != null)
    {
      m_Book.SetManualChapter(manChapter, showMe);
    }
  }

  /// <summary>
  /// Show book
  /// </summary>
  /// <param name="inShow">True if the book should be shown</param>
  /// <param name="showOnlyWithContent">True if the book should be shown only if it has any content like Manual Content or Photo Content</param>
  public void Show(bool inShow, bool showOnlyWithContent = false)
  {
    if (inShow && showOnlyWithContent)
    {
      // Shows the book only when it has more than two page textures; otherwise the call leaves the
      // book as it is and does not hide it.
      if (2 < m_Book.m_PageTextures.Length)
      {
        m_Book.gameObject.SetActive(inShow);
      }
    }
    else
    {
      m_Book.gameObject.SetActive(inShow);
    }
  }


  /// <summary>
  /// Entering any screen other than the workbench hides the book; leaving a screen (show false)
  /// changes nothing.
  /// </summary>
  private void OnShowPhotoStudio(bool show)
  {
    if (show)
    {
      Show(false, false);
    }
  }

  private void OnShowEffectStudio(bool show)
  {
    if (show)
    {
      Show(false, false);
    }
  }

  private void OnShowPaintShop(bool show)
  {
    if (show)
    {
      Show(false, false);
    }
  }

  private void OnShowStickerShop(bool show)
  {
    if (show)
    {
      Show(false, false);
    }
  }

  private void OnShowGameMode(bool show)
  {
    if (show)
    {
      Show(false, false);
    }
  }

  /// <summary>
  /// Returning to the workbench shows the book even without content.
  /// </summary>
  private void OnShowWorkbench(bool show)
  {
    if (show)
    {
      Show(true, false);
    }
  }

  private void OnPageWasTurned(int leftPageIndex)
  {
    if (null != PageWasTurned)
    {
      PageWasTurned(leftPageIndex);
    }
  }

  private void OnRequiredParts(List<Part> parts, List<MultiPart> multiParts)
  {
    if (null != RequiredParts)
    {
      RequiredParts(parts, multiParts);
    }
  }

  private void OnPageFinished(bool leftPage, int finishedIndex)
  {
    if (null != PageWasFinished)
    {
      PageWasFinished(leftPage, finishedIndex);
    }
  }

  private void OnHintNotify(int index, bool force, int priority)
  {
    // The priority from Book is passed through as a raw int and cast to the hint priority enum, so
    // both must keep the same numbering.
    StaticHint.Instance.ShowHint(index, force, (StaticHint.E_HintPriority)priority);
  }
}

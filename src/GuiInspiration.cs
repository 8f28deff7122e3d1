/*
 * Drives one of several inspiration panels that show downloaded images in hidden, small or big
 * form, with next and previous arrows, a status text and a one-time hint. All panels share one
 * static InspirationManager, counted by m_InstanceCount: the first panel creates it, the third
 * starts fetching, and the last one deinitialized destroys it. Each panel updates its image and
 * arrows on the manager's InspirationDownloaded event. A panel is visible only when the current
 * model is completed and some inspiration exists, re-checked on model and work group changes. The
 * show style is static, so every panel shares it.
 */
using UnityEngine;

public sealed class GuiInspiration : GuiBehaviour
{
	private const int USED_INSTANCES = 3; //to keep in sync with number of inspiration panels in hub

	private const string SMALL = "InspirationSmall";
	private const string BIG = "InspirationBig";
	private const string HIDDEN = "InspirationHidden";
	private const string HINT = "Hint";

	// child names
	private const string BUTTON_SHOWHIDE = "button_ShowHide";
	private const string BUTTON_RESIZE = "button_Resize";
	private const string BUTTON_NEXT = "button_Next";
	private const string BUTTON_PREV = "button_Prev";
	private const string IMAGE = "Image";
	private const string TEXT_STATUS = "Status";

	enum E_ShowStyle
	{
		Hidden,
		Small,
		Big
	}

	private static InspirationManager m_InspirationManager = null;
	/// <summary>
	/// Shared by all panels, so a style chosen in one carries over to the others when they next
	/// become visible.
	/// </summary>
	private static E_ShowStyle m_CurrentStyle;
	private static int m_InstanceCount;
	private static bool m_HintIsVisible;
	
	private GuiBehaviour m_Small;
	private GuiBehaviour m_Big;
	private GuiBehaviour m_Hidden;
	private GuiBehaviour m_Hint;

	private FastDictionary<E_ShowStyle, ShowStyleInfo> m_ShowStyles;
	/// <summary>
	/// True only while this panel is visible, so a download that finishes while it is hidden never
	/// raises the hint.
	/// </summary>
	private bool m_IsVisibleForHint;

	public static bool HintIsVisible
	{
		get { return m_HintIsVisible; }
	}


	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_Small = GetChild(SMALL);
		m_Big = GetChild(BIG);
		m_Hidden = GetChild(HIDDEN);
		m_Hint = GetChild(HINT);

		m_ShowStyles = new FastDictionary<E_ShowStyle, ShowStyleInfo>();
		InitShowStyle(E_ShowStyle.Hidden);
		InitShowStyle(E_ShowStyle.Small);
		InitShowStyle(E_ShowStyle.Big);
		SetShowStyle(E_ShowStyle.Hidden);

		// The package name comes from the current model's asset bundle info when there is one,
		// otherwise from PersistentInfo; the small image's material is handed to the manager.
		if (++m_InstanceCount == 1)
		{
			ModelInfo imi = (Game.Instance != null && Game.Instance.Model != null) ? Game.Instance.Model.AssetBundleInfo : null;
			string packageName = (imi != null) ? imi.PackageName : PersistentInfo.Instance.packageName;
			m_InspirationManager = new InspirationManager(packageName, m_ShowStyles[E_ShowStyle.Small].image.Material);
		}
		m_InspirationManager.InspirationDownloaded += OnInspirationDownloaded;
		// Fetching waits until the third panel has subscribed, so all three receive every download
		// event; a fourth panel would not start another fetch.
		if (m_InstanceCount == USED_INSTANCES)
		{
			m_InspirationManager.FetchImages();
		}

		if(Game.Instance != null)
		{
			Game.Instance.ModelPreChange += OnModelPreChange;
			Game.Instance.ModelPostChange += OnModelPostChange;
		}
		
		IsVisible = false;
	}
	
	protected override void OnDeinitialize()
	{
		if(Game.Instance != null)
		{
			Game.Instance.ModelPreChange -= OnModelPreChange;
			Game.Instance.ModelPostChange -= OnModelPostChange;
			if (Game.Instance.Model != null)
			{
				Game.Instance.Model.WorkGroupChanged -= OnWorkGroupChanged;
			}
		}

		m_InspirationManager.InspirationDownloaded -= OnInspirationDownloaded;
		// Only the last panel to deinitialize destroys the shared manager; after that Reinit does
		// nothing.
		if (--m_InstanceCount == 0)
		{
			m_InspirationManager.Destroy();
			m_InspirationManager = null;
		}
		base.OnDeinitialize();
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		m_IsVisibleForHint = true;
		// Big is never restored when the panel reappears; it drops back to Small.
		if (m_CurrentStyle == E_ShowStyle.Big)
		{
			m_CurrentStyle = E_ShowStyle.Small;
		}
		SetShowStyle(m_CurrentStyle);
		// The hint is offered only if at least one download has finished.
		ShowHint(m_InspirationManager.FinishedCount > 0);
		RefreshCurrentImage();
	}

	protected override void OnHidden()
	{
		m_IsVisibleForHint = false;
		base.OnHidden();
	}

	public static void Reinit(string packageName)
	{
		if (m_InspirationManager == null)
		{
			return;
		}
		m_InspirationManager.ClearDownloaded();
		m_InspirationManager.SetPackage(packageName);
		
		m_InspirationManager.FetchImages();
	}

	/// <summary>
	/// Moves the WorkGroupChanged subscription from the outgoing model to the incoming one.
	/// </summary>
	private void OnModelPreChange(Model oldModel, Model newModel)
	{
		if(oldModel != null)
		{
			oldModel.WorkGroupChanged -= OnWorkGroupChanged;
		}
		if(newModel != null)
		{
			newModel.WorkGroupChanged += OnWorkGroupChanged;
		}
	}

	private void OnModelPostChange(Model newModel)
	{
		IsVisible = m_InspirationManager.HasAnyInspiration && newModel.completed;
	}
	
	private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
	{
		// Same rule as OnModelPostChange, with every reference null-checked first.
		IsVisible = (m_InspirationManager != null) && (Game.Instance != null) && (Game.Instance.Model != null) && m_InspirationManager.HasAnyInspiration && Game.Instance.Model.completed;
	}

	// handling styles

	private void SetShowStyle(E_ShowStyle style)
	{
		m_CurrentStyle = style;
		m_Hidden.IsVisible = style == E_ShowStyle.Hidden;
		m_Small.IsVisible = style == E_ShowStyle.Small;
		m_Big.IsVisible = style == E_ShowStyle.Big;
	}

	private void InitShowStyle(E_ShowStyle style)
	{
		// Hidden has only the show/hide button and its other fields stay null, which is why
		// ShowStatus, SetArrowsVisible and RefreshCurrentImage touch only Small and Big.
		GuiBehaviour content = (style == E_ShowStyle.Hidden) ? m_Hidden : ((style == E_ShowStyle.Small) ? m_Small : m_Big);
		
		ShowStyleInfo info = new ShowStyleInfo();
		info.buttonShowHide = content.GetChild<GuiButton>(BUTTON_SHOWHIDE);
		// Assignment replaces any handler already on the button; each lambda captures the style
		// that this button belongs to.
		info.buttonShowHide.Released = (btn) => { OnButtonShowHide(style); };

		if (style != E_ShowStyle.Hidden)
		{
			info.buttonResize = content.GetChild<GuiButton>(BUTTON_RESIZE);
			info.buttonResize.Released = (btn) => { OnButtonResize(style); };

			info.buttonNext = content.GetChild<GuiButton>(BUTTON_NEXT);
			info.buttonNext.Released = (btn) => { OnButtonChangePicture(true); };
			// Arrows start hidden and appear only once OnInspirationDownloaded sees more than one
			// downloaded image.
			info.buttonNext.IsVisible = false;

			info.buttonPrev = content.GetChild<GuiButton>(BUTTON_PREV);
			info.buttonPrev.Released = (btn) => { OnButtonChangePicture(false); };
			info.buttonPrev.IsVisible = false;

			info.image = content.GetChild<GuiImage>(IMAGE);
			info.textStatus = content.GetChild<GuiText>(TEXT_STATUS);
		}

		m_ShowStyles[style] = info;
	}
	
	// handler for button "show/hide"
	private void OnButtonShowHide(E_ShowStyle fromStyle)
	{
		switch (fromStyle)
		{
			case E_ShowStyle.Hidden:
				SetShowStyle(E_ShowStyle.Small);
				break;

			case E_ShowStyle.Small:
			case E_ShowStyle.Big:
				SetShowStyle(E_ShowStyle.Hidden);
				break;
		}
		// Every button handler ends with ShowHint(false), so any interaction dismisses the hint.
		ShowHint(false);
	}

	// handler for button "resize"
	private void OnButtonResize(E_ShowStyle fromStyle)
	{
		switch (fromStyle)
		{
			case E_ShowStyle.Small:
				SetShowStyle(E_ShowStyle.Big);
				break;

			case E_ShowStyle.Big:
				SetShowStyle(E_ShowStyle.Small);
				break;
		}
		ShowHint(false);
	}
	
	private void OnButtonChangePicture(bool isNext)
	{
		if(isNext == true)
		{
			m_InspirationManager.SelectNextImage();
		}
		else
		{
			m_InspirationManager.SelectPrevImage();
		}
		RefreshCurrentImage();
		ShowHint(false);
	}

	private void RefreshCurrentImage()
	{
		InspirationManager.ImageInfo ii = m_InspirationManager.SelectedImage;

		if (ii == null) // no image downloaded 
		{
			ShowStatus(true, 1044);
		}
		else if (ii.DownloadFailed) // image was not succesfully downloaded
		{
			ShowStatus(true, 1045);
		}
		else  // image available and ready to be displayed for present screen mode
		{
			ShowStatus(false, 0);
			// Both sizes get the same material, so switching style needs no refresh.
			m_ShowStyles[E_ShowStyle.Small].image.Material = ii.GuiMaterial;
			m_ShowStyles[E_ShowStyle.Big].image.Material = ii.GuiMaterial;
		}
	}

	private void ShowStatus(bool show, int textId)
	{
		m_ShowStyles[E_ShowStyle.Small].image.IsVisible = !show;
		m_ShowStyles[E_ShowStyle.Big].image.IsVisible = !show;
		m_ShowStyles[E_ShowStyle.Small].textStatus.IsVisible = show == true;
		m_ShowStyles[E_ShowStyle.Big].textStatus.IsVisible = show == true;

		if (show)
		{
			m_ShowStyles[E_ShowStyle.Small].textStatus.TextID = textId;
			m_ShowStyles[E_ShowStyle.Big].textStatus.TextID = textId;
		}
	}

	private void ShowHint(bool show)
	{
		if (m_Hint != null)
		{
			// The hint appears at most once per save: showing it forces Small style and records
			// the flag, and every other call hides it.
			if (show && !GameSave.InspirationBubbleShown)
			{
				m_Hint.IsVisible = true;
				m_HintIsVisible = true;
				SetShowStyle(E_ShowStyle.Small);
				GameSave.InspirationBubbleShown = true;
			}
			else
			{
				m_Hint.IsVisible = false;
				m_HintIsVisible = false;
			}
		}
	}

	private void OnInspirationDownloaded(Texture2D texture, string url)
	{
		RefreshCurrentImage();

		// On the first finished download, a non-null texture switches the panel to Small and the
		// arrows stay hidden; on later downloads the arrows show once more than one image has
		// downloaded.
		if (m_InspirationManager.FinishedCount == 1)
		{
			if (texture != null)
			{
				SetShowStyle(E_ShowStyle.Small);
			}

			if(m_IsVisibleForHint)
			{
				ShowHint(true);
			}

			SetArrowsVisible(false);
		}
		else if (m_InspirationManager.DownloadedCount > 1)
		{
			SetArrowsVisible(true);
		}
	}

	private void SetArrowsVisible(bool visible)
	{
		m_ShowStyles[E_ShowStyle.Small].buttonNext.IsVisible = visible;
		m_ShowStyles[E_ShowStyle.Small].buttonPrev.IsVisible = visible;
		m_ShowStyles[E_ShowStyle.Big].buttonNext.IsVisible = visible;
		m_ShowStyles[E_ShowStyle.Big].buttonPrev.IsVisible = visible;
	}

	/// <summary>
	/// Reading from m_ShowStyles returns a copy of this struct, but its fields still point to the
	/// same GUI objects.
	/// </summary>
	private struct ShowStyleInfo
	{
		public GuiButton buttonShowHide;
		public GuiButton buttonNext;
		public GuiButton buttonPrev;
		public GuiButton buttonResize;
		public GuiImage image;
		public GuiText textStatus;
	}
}

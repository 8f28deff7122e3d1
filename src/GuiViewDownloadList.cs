/*
 * Slides in a side list of the current DLC download queue, feeding a scroller as its list data
 * provider and loading box art through a product provider. While the view is open it listens to
 * download start and end events and redraws the scroller on each one. Back or escape slides the
 * group off the right edge before closing. Both closing and a box-art cache release tell the
 * downloads button screen that the list is gone.
 */
using Holoville.HOTween;
using UnityEngine;

public sealed class GuiViewDownloadList : GuiView, IGuiListDataProvider
{
	private const string GROUP = "/Group";

	private const string CLOSE_BUTTON = "/CloseButton";

	private const string SCROLLER = "/scroller_Downloads";

	private GuiGroup m_groupSideList;

	private GuiButton m_closeButton;

	private GuiScroller m_scroller;

	private GuiBehaviourAnimation m_showAnim;

	private ProductDlc[] m_downloads;

	private ProductInfo[] m_productInfos;

	/// <summary>
	/// Starts true so the back button does nothing until OnVisible has filled the list, and is set
	/// again when the close slide starts so repeated presses are ignored.
	/// </summary>
	private bool m_closing = true;

	private Rect m_openPosition;

	private GuiListProductProvider<GuiDownloadRenderer> m_boxArtProvider;

	public GuiViewDownloadList()
	{
		base.InputOpacity = E_InputOpacity.Opaque;
	}

	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiDownloadRenderer guiDownloadRenderer = renderer as GuiDownloadRenderer;
		if (guiDownloadRenderer == null || m_boxArtProvider == null)
		{
			return;
		}
		// m_downloads and m_productInfos are built together in PrepareDownloads, so any index
		// below ItemsCount is valid for both.
		guiDownloadRenderer.Data = m_downloads[index];
		PageData pageData = m_boxArtProvider.UpdateRenderer(index, guiDownloadRenderer);
		guiDownloadRenderer.DataP = pageData;
	}

	int IGuiListDataProvider.ItemsCount
	{
		get
		{
			if (m_productInfos != null)
			{
				return m_productInfos.Length;
			}
			return 0;
		}
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_groupSideList = this.GetChild<GuiGroup>("/Group");
		m_closeButton = m_groupSideList.GetChild<GuiButton>("/CloseButton");
		m_closeButton.Released = delegate
		{
			OnBackButton();
		};
		m_scroller = m_groupSideList.GetChild<GuiScroller>("/scroller_Downloads");
		m_scroller.DataProvider = this;
		m_scroller.Selection = -1;
		m_boxArtProvider = new GuiListProductProvider<GuiDownloadRenderer>();
		m_boxArtProvider.scroller = m_scroller;
		m_boxArtProvider.defaultMaterial = m_groupSideList.GetChild<GuiImage>("scroller_Downloads/ItemRenderer/ModelImage").Material;
		// With one item per page, PrepareDownloads asks for as many pages as there are downloads.
		m_boxArtProvider.itemsPerPage = 1;
		m_showAnim = m_groupSideList.GetComponent<GuiBehaviourAnimation>();
		// Removed again in OnDeinitialize; when the box-art cache is about to be released, the
		// pages are destroyed first.
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased += OnArtsCacheWillBeReleased;
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		PrepareDownloads(DlcManager.Instance.GetDownloadQueue());
		m_closing = false;
		// The list opens scrolled to its end.
		m_scroller.ScrollPosition = m_scroller.ScrollEndPosition;
	}

	protected override void OnHidden()
	{
		// Clearing the arrays makes ItemsCount return 0 until the next OnVisible.
		m_downloads = null;
		m_productInfos = null;
		if (m_boxArtProvider != null)
		{
			m_boxArtProvider.DestroyPages();
		}
		base.OnHidden();
	}

	protected override void OnDeinitialize()
	{
		if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased -= OnArtsCacheWillBeReleased;
		}
		m_downloads = null;
		m_productInfos = null;
		if (m_boxArtProvider != null)
		{
			m_boxArtProvider.Dispose();
		}
		base.OnDeinitialize();
	}

	protected override bool OnEscape()
	{
		OnBackButton();
		return true;
	}

	protected override void OnUpdate()
	{
		if (m_boxArtProvider != null)
		{
			m_boxArtProvider.Update(m_productInfos);
		}
	}

	protected override void OnClosed()
	{
		if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.ClearFailed();
		}
		DlcManager.ProductDownloadStart -= HandleDownloadStart;
		DlcManager.ProductDownloadEnd -= HandleDownloadEnd;
		GuiViewDownloads screen = GuiFrontendTelrotro.GetScreen<GuiViewDownloads>();
		if (screen != null)
		{
			screen.DownloadListClosed();
		}
	}

	protected override void OnOpen()
	{
		// Paired with the removals in OnClosed, so download events redraw the scroller only while
		// the list is open.
		DlcManager.ProductDownloadStart += HandleDownloadStart;
		DlcManager.ProductDownloadEnd += HandleDownloadEnd;
	}

	private void OnBackButton()
	{
		// Ignored while the show animation is still playing or a close is already under way.
		if (!m_showAnim.IsPlaying && !m_closing)
		{
			m_closing = true;
			Rect startPos = new Rect(m_groupSideList.GuiTransform.LocalPosition);
			// The target keeps the group's size but puts its left edge at the canvas width, e.g. x
			// = 1024 on a 1024-wide canvas, which is fully off-screen on the right.
			Rect settingsHiddenPos = new Rect(m_groupSideList.GuiTransform.Canvas.ScreenSize.x, 0f, startPos.width, startPos.height);
			Tweener obj = HOTween.To(m_groupSideList.GuiTransform, 0.1f, "LocalPosition", settingsHiddenPos);
			obj.ApplyCallback(CallbackType.OnComplete, () =>
			{
				// The start position is restored before closing so the group is back in place the
				// next time the view is shown.
				m_groupSideList.GuiTransform.LocalPosition = startPos;
				Close();
			});
			obj.Play();
		}
	}

	private void PrepareDownloads(ProductDlc[] list)
	{
		// A null queue leaves the previous arrays and pages untouched.
		if (list != null)
		{
			m_downloads = list;
			m_productInfos = new ProductInfo[m_downloads.Length];
			for (int i = 0; i < m_downloads.Length; i++)
			{
				m_productInfos[i] = m_downloads[i].ProductInfo;
			}
			if (m_boxArtProvider != null)
			{
				m_boxArtProvider.CreatePages(m_productInfos.Length);
			}
		}
	}

	private void OnArtsCacheWillBeReleased()
	{
		if (m_boxArtProvider != null)
		{
			m_boxArtProvider.DestroyPages();
		}
		GuiViewDownloads screen = GuiFrontendTelrotro.GetScreen<GuiViewDownloads>();
		if (screen != null)
		{
			screen.DownloadListClosed();
		}
	}

	private void HandleDownloadEnd(ProductDlc obj)
	{
		if (m_scroller != null)
		{
			m_scroller.Invalidate();
		}
	}

	private void HandleDownloadStart(ProductDlc obj)
	{
		if (m_scroller != null)
		{
			m_scroller.Invalidate();
		}
	}
}

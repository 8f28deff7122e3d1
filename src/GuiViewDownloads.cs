/*
 * Manages a floating downloads button that shows DLC download progress and opens the download
 * list. Once InitializeAnims has run, OnUpdate polls the download queue every 0.2 seconds. A
 * change in the queued or running counts, or the first poll, redraws the button through
 * DisplayDownloadsButton. That method either plays an intro from screen centre for a first
 * download or parks the button at its normal or hidden position. The list calls DownloadListClosed
 * when it goes away.
 */
using UnityEngine;

public class GuiViewDownloads : GuiView
{
	private const string downloadsButtonName = "/button_Downloads";

	private const int DOWNLOAD_BUTTON_TEXT_ID = 4200;

	private const float DOWNLOAD_CHECK_INTERVAL = 0.2f;

	/// <summary>
	/// Static, so it is shared by every instance and survives re-initialization of the view.
	/// </summary>
	private static bool m_FirstDownloadStarted = false;

	private GuiButton m_buttonDownloads;

	private GuiText m_buttonDownloadsCaption;

	private GuiText m_buttonDownloadsCaptionHidden;

	private GuiProgressBar m_buttonDownloadsProgress;

	private GuiTransformInterpolator m_animationSlide;

	private Rect m_buttonDownloadsInitPos;

	private Rect m_buttonDownloadsHiddenPos;

	private GuiImageHiddingAnim m_buttonDownloadsAnimationShow;

	/// <summary>
	/// Counts from the last redraw, compared on each poll to detect changes.
	/// </summary>
	private int m_TotalDownloads;

	private int m_RunningDownloads;

	private bool m_FirstShow;

	private float m_DownloadCheckTime;

	private bool m_openDownloads;

	private bool m_animsInitialized;

	public GuiViewDownloads()
	{
		base.InputOpacity = E_InputOpacity.Transparent;
	}

	protected override void OnVisible()
	{
		m_buttonDownloads.GetChild<GuiImage>("/State_Idle").FadeAlpha = 1f;
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_buttonDownloads = this.GetChild<GuiButton>("/button_Downloads");
		if (!(m_buttonDownloads != null))
		{
			return;
		}
		m_buttonDownloadsCaption = m_buttonDownloads.GetChild<GuiText>("/Caption");
		m_buttonDownloadsCaptionHidden = m_buttonDownloads.GetChild<GuiText>("/CaptionHidden");
		m_buttonDownloadsProgress = m_buttonDownloads.GetChild<GuiProgressBar>("/ProgressBar");
		m_animationSlide = GuiTransformInterpolator.FindByName(m_buttonDownloads, "Slider");
		m_buttonDownloads.Released = delegate
		{
			// Presses are ignored during the intro animation. With downloads running, the slide
			// plays first and its InterpolatorDone handler opens the list; otherwise the list
			// opens at once.
			if (!m_buttonDownloadsAnimationShow.IsRunning)
			{
				m_openDownloads = true;
				if (m_RunningDownloads > 0)
				{
					m_animationSlide.Play();
				}
				else
				{
					OnAnimationStop(m_animationSlide);
				}
			}
		};
		m_buttonDownloads.IsVisible = false;
		m_buttonDownloadsCaptionHidden.IsVisible = false;
		if (m_buttonDownloadsAnimationShow == null)
		{
			m_buttonDownloadsAnimationShow = new GuiImageHiddingAnim(m_buttonDownloads.GetChild<GuiImage>("/State_Idle"), 2f, 0.5f, 0.5f, 0f, m_buttonDownloads.GuiTransform);
			// The intro shows the idle image from full transparency. When it stops, the button
			// gets full opacity, unit scale and its normal position back, and the slide is
			// re-aimed at the hidden position.
			m_buttonDownloadsAnimationShow.AnimStart += delegate
			{
				GuiDisplayObject child = m_buttonDownloads.GetChild<GuiImage>("/State_Idle");
				child.IsVisible = true;
				child.FadeAlpha = 0f;
			};
			m_buttonDownloadsAnimationShow.AnimStop += delegate
			{
				GuiDisplayObject child = m_buttonDownloads.GetChild<GuiImage>("/State_Idle");
				child.IsVisible = true;
				child.FadeAlpha = 1f;
				m_buttonDownloads.GuiTransform.LocalScale = UnityEngine.Vector2.one;
				m_buttonDownloads.GuiTransform.LocalPosition = m_buttonDownloadsInitPos;
				m_animationSlide.Initialize();
				m_animationSlide.SetTargetPos(m_buttonDownloadsHiddenPos);
			};
		}
		m_FirstShow = false;
		m_animsInitialized = false;
	}

	public void InitializeAnims()
	{
		// Both rest positions are copied from the button's local position at the time of this
		// call.
		m_buttonDownloadsInitPos = new Rect(m_buttonDownloads.GuiTransform.LocalPosition);
		m_buttonDownloadsHiddenPos = new Rect(m_buttonDownloads.GuiTransform.LocalPosition);
		// The hidden position centres the button on the right screen edge, e.g. centre x = 1280 on
		// a 1280-wide canvas, so half of the button is off-screen.
		m_buttonDownloadsHiddenPos.center = new UnityEngine.Vector2(m_buttonDownloads.GuiTransform.Canvas.ScreenSize.x, m_buttonDownloadsHiddenPos.center.y);
		Rect startingPos = new Rect(m_buttonDownloads.GuiTransform.LocalPosition);
		startingPos.center = m_buttonDownloads.GuiTransform.Canvas.ScreenSize * 0.5f;
		if (m_animationSlide != null)
		{
			m_animationSlide.Initialize();
			m_animationSlide.InterpolatorDone += OnAnimationStop;
			m_animationSlide.SetTargetPos(m_buttonDownloadsHiddenPos);
		}
		// m_FirstShow forces a redraw on the first poll even if the counts are unchanged, and
		// m_animsInitialized enables polling in OnUpdate.
		m_FirstShow = true;
		m_animsInitialized = true;
	}

	public void DownloadListClosed()
	{
		m_buttonDownloads.IsVisible = true;
		// The slide is replayed only while downloads are running and its last play was not with
		// true. With no downloads queued at all, the button is hidden again.
		if (m_RunningDownloads > 0 && !m_animationSlide.lastPlayedParam)
		{
			m_animationSlide.Play(true);
		}
		else if (m_TotalDownloads == 0)
		{
			m_buttonDownloads.IsVisible = false;
		}
		m_openDownloads = false;
	}

	protected override void OnClosed()
	{
		// Restores the normal position and drops the InterpolatorDone handler added in
		// InitializeAnims.
		m_buttonDownloads.GuiTransform.LocalPosition = m_buttonDownloadsInitPos;
		if (m_animationSlide != null)
		{
			m_animationSlide.InterpolatorDone -= OnAnimationStop;
		}
		base.OnClosed();
	}

	protected override void OnDeactivated()
	{
		base.OnDeactivated();
		if (m_RunningDownloads > 0)
		{
			m_animationSlide.Play(false, true);
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_animsInitialized)
		{
			// The queue is polled at most every 0.2 s, while the intro animation is advanced every
			// frame.
			if (UnityEngine.Time.time - m_DownloadCheckTime > 0.2f)
			{
				UpdateDownloads();
				m_DownloadCheckTime = UnityEngine.Time.time;
			}
			m_buttonDownloadsAnimationShow.Update(UnityEngine.Time.deltaTime);
		}
	}

	protected override void OnDeinitialize()
	{
		m_buttonDownloadsAnimationShow = null;
		m_animationSlide = null;
		base.OnDeinitialize();
	}

	private void OnAnimationStop(GuiTransformInterpolator interpolator)
	{
		if (m_openDownloads)
		{
			// Any product popup or black view is removed before the list is pushed.
			if (Frontend.Contains<GuiViewPopupProductBundle>())
			{
				Frontend.PopView<GuiViewPopupProductBundle>();
			}
			if (Frontend.Contains<GuiViewPopupProductStandard>())
			{
				Frontend.PopView<GuiViewPopupProductStandard>();
			}
			if (Frontend.Contains<GuiViewBlack>())
			{
				Frontend.PopView<GuiViewBlack>();
			}
			Frontend.PushView(GuiFrontendHub.viewName_ScreenDownloadList);
			m_buttonDownloads.IsVisible = false;
		}
	}

	private void UpdateDownloads()
	{
		ProductDlc[] downloadQueue = DlcManager.Instance.GetDownloadQueue();
		if (downloadQueue == null)
		{
			return;
		}
		int num = 0;
		// Tracks the lowest progress among active downloads on a 0 to 100 scale. For example, 40
		// and 75 give 0.4 on the bar; with no active download it stays 100, a full bar.
		float num2 = 100f;
		for (int i = 0; i < downloadQueue.Length; i++)
		{
			if (downloadQueue[i].dlcPackage.isLoadInProgress)
			{
				if (downloadQueue[i].dlcPackage.progress < num2)
				{
					num2 = downloadQueue[i].dlcPackage.progress;
				}
				num++;
			}
		}
		// There is no redraw while the intro runs; the stored counts stay old, so the change is
		// picked up on a later poll.
		if ((downloadQueue.Length != m_TotalDownloads || num != m_RunningDownloads || m_FirstShow) && !m_buttonDownloadsAnimationShow.IsRunning)
		{
			DisplayDownloadsButton(downloadQueue.Length, num);
			m_RunningDownloads = num;
			m_TotalDownloads = downloadQueue.Length;
			m_FirstShow = false;
		}
		if (downloadQueue.Length > 0)
		{
			m_buttonDownloadsProgress.Value = num2 / 100f;
			// The caption shows the number of active downloads, not the queue length.
			m_buttonDownloadsCaption.Text = string.Format(TextDatabase.Localize[4200], num);
		}
	}

	private void DisplayDownloadsButton(int downloadsCount, int runningCount)
	{
		// This branch handles the case where no download has been shown yet or the queue is empty.
		// A running download starts the intro; otherwise the button is hidden and the flag is
		// cleared, so the next download gets the intro again.
		if (!m_FirstDownloadStarted || downloadsCount == 0)
		{
			if (runningCount > 0)
			{
				m_buttonDownloads.IsVisible = true;
				m_buttonDownloadsProgress.IsVisible = true;
				m_buttonDownloadsCaption.IsVisible = true;
				m_buttonDownloadsCaptionHidden.IsVisible = false;
				m_FirstDownloadStarted = true;
				m_buttonDownloadsAnimationShow.StartFromTo(m_buttonDownloads.GuiTransform.Canvas.ScreenSize * 0.5f, m_buttonDownloadsInitPos.center);
			}
			else
			{
				m_buttonDownloads.IsVisible = false;
				m_FirstDownloadStarted = false;
			}
		}
		else if (runningCount > 0)
		{
			// While the list is open, the button's visibility is left as OnAnimationStop set it.
			m_buttonDownloads.IsVisible = (m_openDownloads ? m_buttonDownloads.IsVisible : true);
			m_buttonDownloadsProgress.IsVisible = true;
			m_buttonDownloadsCaption.IsVisible = true;
			m_buttonDownloadsCaptionHidden.IsVisible = false;
			m_buttonDownloads.GuiTransform.LocalPosition = m_buttonDownloadsInitPos;
			// m_RunningDownloads still holds the previous count here, so the slide plays only when
			// downloads go from none to some.
			if (m_RunningDownloads == 0)
			{
				m_animationSlide.Play(true);
			}
		}
		else
		{
			m_buttonDownloads.IsVisible = (m_openDownloads ? m_buttonDownloads.IsVisible : true);
			m_buttonDownloadsProgress.IsVisible = false;
			m_buttonDownloadsCaption.IsVisible = false;
			m_buttonDownloadsCaptionHidden.IsVisible = true;
			m_buttonDownloads.GuiTransform.LocalPosition = m_buttonDownloadsHiddenPos;
			// Here the slide plays only when running downloads drop from some to none.
			if (m_RunningDownloads > 0)
			{
				m_animationSlide.Play();
			}
		}
	}
}

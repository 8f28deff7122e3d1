/*
 * Runs the in-game tutorial overlay: while the tutorial is in progress it watches the camera, the
 * assembly manual, model part and sticker events, and which screens are open, to decide when the
 * current step is done and which hint to show. Each frame OnUpdate runs UpdateStates, which
 * detects completion of polled steps and calls tutorial.Advance, then UpdateHint, which picks a
 * text id for the current progress and starts the hint and finger animation, then UpdateAutoHint,
 * which closes some hints after a delay. Event-driven steps advance straight from their handlers.
 * Subscriptions follow the menu lifecycle: tutorial and hint events on initialize, screen events
 * on open and closed, model and scene events on visible and hidden.
 */
using System;

using UnityEngine;

/// <summary>
/// display the tutorial hint for the game
/// </summary>
public sealed class GuiMenuTutorial : GuiMenu
{
	private const string BUTTON_SKIP_TUTORIAL = "button_SkipTutorial";
	private const string TUTORIAL_HINT_NAME = "tutorial_Hint";

	#region member attributes
	/// <summary>
	/// Checked every update together with tutorial.finished to set the skip button's visibility.
	/// </summary>
	[SerializeField] private bool SkipTutorialEnabled = true;
	/// <summary>
	/// Seconds an auto-hiding hint stays up. With 8 and m_OnEndTimer last set at t=100, the hint
	/// closes on the first frame after t=108 on which the tutorial is not advancing.
	/// </summary>
	[SerializeField] private float BeforeCloseDuration = 8.0f;

	// states waiting
	private float m_ZoomDistOrig = 0.0f;
	/// <summary>
	/// Baseline rotation for the Orbit step, reset whenever the work group changes during DragPart.
	/// </summary>
	private Quaternion m_OrbitOrigin = Quaternion.identity;
	/// <summary>
	/// Baseline pan for the Pan step, captured in OnVisible and again when Zoom completes.
	/// </summary>
	private Vector3 m_PanOrigin = Vector3.zero;
	/// <summary>
	/// Screen-open flags come from the Game show events. All except the workbench flag are only
	/// updated while the tutorial is in progress.
	/// </summary>
	private bool m_PaintShopOpen;
	private bool m_StickerShopOpen;
	private bool m_GameModeOpen;
	private bool m_TurnThePageDone;
	private bool m_WorkbenchOpen;
	private bool m_PhotoStudioOpen;
	/// <summary>
	/// Set when UpdateStates requests an advance and cleared in OnAdvanceTutorial. In between, both
	/// UpdateStates and UpdateHint do nothing, so Advance is not requested twice.
	/// </summary>
	private bool m_WaitForAdvance;
	/// <summary>
	/// Last visibility passed to the hint; ShowHint compares against it to drop repeated requests.
	/// </summary>
	private bool m_HintShown;

	private GuiButton m_ButtonSkipTutorial = null;
	private TutorialFingerManager m_TutorialFingerManager = null;
	private TutorialHint m_TutorialHint = null;
	/// <summary>
	/// Progress for which the hint and finger were last started. UpdateHint skips recomputing while
	/// progress matches and the flag below is true; OnHidden clears the flag so the hint is rebuilt
	/// on the next show.
	/// </summary>
	private Tutorial.E_Progress m_PrevProgress;
	private bool m_PrevProgressValid = true;

	// auto next hint
	private bool m_AutoHide;
	/// <summary>
	/// Refreshed to Time.time on every frame without auto-hide, so the delay counts from the frame
	/// auto-hide turned on.
	/// </summary>
	private float m_OnEndTimer;
	#endregion member attributes

	#region properties

	/// <summary>
	/// Current Game model, or null when no Game instance exists.
	/// </summary>
	private Model model
	{
		get { return Game.Instance != null ? Game.Instance.Model : null; }
	}
	#endregion properties

	#region methods
	/// <summary>
	/// Initialization stuff goes here
	/// </summary>
	protected override void OnInitialize()
	{
		base.OnInitialize();
		// Every later hint and finger call goes through these two components, so both must resolve
		// here.
		m_TutorialHint = GetChild<GuiGroup>(TUTORIAL_HINT_NAME, false).GetComponent<TutorialHint>();
		m_TutorialFingerManager = gameObject.GetComponent<TutorialFingerManager>();

		// Tutorial show requests are routed to OnShowTutorial, and the hint's done and shown
		// events are forwarded back to the tutorial.
		tutorial.ShowTutorial += OnShowTutorial;
		m_TutorialHint.TutorialHintDone += tutorial.OnTutorialHintDone;
		m_TutorialHint.TutorialHintIsShown += tutorial.OnTutorialHintShown;

		// button skip tutorial
		m_ButtonSkipTutorial = GetChild<GuiButton>(BUTTON_SKIP_TUTORIAL, false);
		// Assignment rather than +=, so this replaces any earlier Released handler.
		m_ButtonSkipTutorial.Released = (button) => OnSkipTutorial();
	}

	/// <summary>
	/// deinitialization stuff goes here
	/// </summary>
	protected override void OnDeinitialize()
	{
		StopAllCoroutines();
		// Unsubscribes only while the tutorial object still exists; coroutines are stopped first.
		if (tutorial != null)
		{
			tutorial.ShowTutorial -= OnShowTutorial;
			m_TutorialHint.TutorialHintDone -= tutorial.OnTutorialHintDone;
			m_TutorialHint.TutorialHintIsShown -= tutorial.OnTutorialHintShown;
		}
		base.OnDeinitialize();
	}

	/// <summary>
	/// when prepare for open, and now start container is being open (started)
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();
		// events
		if (Game.Instance != null)
		{
			// Screen events are held only while the menu is open and removed in OnClosed.
			Game.Instance.ShowWorkbench += OnShowWorkbench;
			Game.Instance.ShowGameMode += OnShowGameMode;
			Game.Instance.ShowPaintShop += OnShowPaintShop;
			Game.Instance.ShowStickerShop += OnShowStickerShop;
			Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
		}
	}

	/// <summary>
	/// container has been closed (hidden)
	/// </summary>
	protected override void OnClosed()
	{
		if (Game.Instance != null)
		{
			Game.Instance.ShowWorkbench -= OnShowWorkbench;
			Game.Instance.ShowGameMode -= OnShowGameMode;
			Game.Instance.ShowPaintShop -= OnShowPaintShop;
			Game.Instance.ShowStickerShop -= OnShowStickerShop;
			Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
		}

		base.OnClosed();
	}

	/// <summary>
	/// Model, scene, inventory and manual subscriptions, plus the camera baselines, are set only if
	/// the tutorial is in progress when the menu becomes visible.
	/// </summary>
	protected override void OnVisible()
	{
		base.OnVisible();

		// events for tutorial
		if (tutorial.inProgress)
		{
			if (model != null)
			{
				model.WorkGroupChanged += OnWorkGroupChanged;
				model.PaintPart += OnPaintPart;
				model.ApplySticker += OnApplySticker;
				model.ModifySticker += OnModifySticker;
				m_ZoomDistOrig = Vector3.Distance(model.transform.position, GameCamera.Instance.Transform.position);
			}

			if (Game.Instance != null)
			{
				Game.Instance.PreLoadScene += OnPreLoadScene;
				GuiInventoryRenderer.CanBePlaced += OnCanBePlaced;
				if (Game.Instance.AssemblyManual != null)
				{
					Game.Instance.AssemblyManual.PageWasFinished += OnPageWasFinished;
				}
			}

			m_OrbitOrigin = GameCamera.Instance.Transform.rotation;
			m_PanOrigin = GameCamera.Instance.Pan;

			// allow camera reset right at the begin for better controlling
			if (Player.Instance != null && Player.Instance.BlackBoard != null && Player.Instance.BlackBoard.Desire != null)
			{
				// ResetZoom completes when CanBeReset turns false, so it is set true here to give
				// that check a starting state.
				Player.Instance.BlackBoard.Desire.CanBeReset = true;
			}

			// order of tutorial is before the manual is losted => go straight to skip this progress
			if (tutorial.progress > Tutorial.E_Progress.TurnThePage)
			{
				// Relies on enum order: any step after TurnThePage treats the page turn as already
				// done.
				m_TurnThePageDone = true;
			}
		}
	}

	protected override void OnHidden()
	{
		// Hides the hint without fading and tells the tutorial the hint is done, so no step stays
		// waiting on a hidden menu. Removing CanBePlaced when it was never added has no effect.
		StopAllCoroutines();
		// close hint immediately
		ShowHint(false, TutorialHint.E_ShowType.Immediately);

		// deinitialize
		GuiInventoryRenderer.CanBePlaced -= OnCanBePlaced;
		if (tutorial != null)
		{
			// when closed, wait for advance incomplete, close the finger and hint instead
			tutorial.OnTutorialHintDone();

			if (model != null)
			{
				model.WorkGroupChanged -= OnWorkGroupChanged;
				model.PaintPart -= OnPaintPart;
				model.ApplySticker -= OnApplySticker;
				model.ModifySticker -= OnModifySticker;
			}

			if (Game.Instance != null)
			{
				Game.Instance.PreLoadScene -= OnPreLoadScene;
				if (Game.Instance.AssemblyManual != null)
				{
					Game.Instance.AssemblyManual.PageWasFinished -= OnPageWasFinished;
				}
			}
		}

		// reset stuff
		m_PrevProgressValid = false;
		m_AutoHide = false;
		m_OnEndTimer = 0.0f;

		base.OnHidden();
	}

	protected override void OnUpdate()
	{
		// Nothing runs, including base.OnUpdate, during loading.
		if (Game.LoadingScreenActive || Game.LoadInProgress)
		{
			return;
		}

		base.OnUpdate();

		// for easy switching
		m_ButtonSkipTutorial.IsVisible = SkipTutorialEnabled && !tutorial.finished;

		if (!tutorial.inProgress)
		{
			return;
		}

		// state handling
		UpdateStates();

		// hint
		UpdateHint();

		// auto next hint
		UpdateAutoHint();
	}

	/// <summary>
	/// Clears the pending-advance flag and the text id so the next UpdateHint starts fresh. Steps
	/// before SlideInventory stop camera auto-rotation and SlideInventory starts it; later steps
	/// leave it unchanged.
	/// </summary>
	protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
	{
		// hint must be shown after done
		m_WaitForAdvance = false;
		m_TutorialHint.textId = 0;

		if (progress < Tutorial.E_Progress.SlideInventory)
		{
			GameCamera.Instance.autoRotate.isRotating = false;
		}
		else if (progress == Tutorial.E_Progress.SlideInventory)
		{
			GameCamera.Instance.autoRotate.isRotating = true;
		}

		// when tutorial is ended
		if (progress == Tutorial.E_Progress.End)
		{
			// At End, hides the hint and fingers immediately and closes this menu.
			tutorial.Show(false, TutorialHint.E_ShowType.Immediately);
			m_TutorialFingerManager.StopAnimations(true);
			m_ButtonSkipTutorial.IsVisible = false;
			Close();
		}
		else if (advanceImmediately && stepCompleted)
		{
			tutorial.Show(false, TutorialHint.E_ShowType.Immediately);
			m_TutorialFingerManager.StopAnimations(true);
		}
	}

	private void UpdateStates()
	{
		// Steps are judged only after their hint has been shown and while no advance is pending.
		if (m_WaitForAdvance || !tutorial.hintShown)
		{
			return;
		}

		bool isCompleted = false;
		switch (tutorial.progress)
		{
			case Tutorial.E_Progress.OpenManual:
				isCompleted = Game.Instance.AssemblyManual.LeftPageIndex > 0 && !tutorial.advancing;
				break;
			case Tutorial.E_Progress.Orbit:
				// If orbitAngle is 30, the step completes once the camera has turned 30 degrees
				// from m_OrbitOrigin. The zoom baseline is then taken from the current position.
				if (Quaternion.Angle(m_OrbitOrigin, GameCamera.Instance.Transform.rotation) >= tutorial.orbitAngle && !tutorial.advancing)
				{
					isCompleted = true;
					m_ZoomDistOrig = Vector3.Distance(model.transform.position, GameCamera.Instance.Transform.position);
				}
				break;
			case Tutorial.E_Progress.Zoom:
				float dist = Vector3.Distance(model.transform.position, GameCamera.Instance.Transform.position);
				// Abs lets zooming in or out count. With a baseline of 10 and zoomDist 2, a
				// distance of 7.5 gives 2.5 and completes the step.
				if (Mathf.Abs(dist - m_ZoomDistOrig) >= tutorial.zoomDist && !tutorial.advancing)
				{
					isCompleted = true;
					m_PanOrigin = GameCamera.Instance.Pan;
				}
				break;
			case Tutorial.E_Progress.Pan:
				if (Vector3.Distance(m_PanOrigin, GameCamera.Instance.Pan) >= tutorial.panDist && !tutorial.advancing)
				{
					isCompleted = true;
				}
				break;
			case Tutorial.E_Progress.ResetZoom:
				if (!Player.Instance.BlackBoard.Desire.CanBeReset && !tutorial.advancing)
				{
					isCompleted = true;
				}
				break;
			// turn the page
			case Tutorial.E_Progress.TurnThePage:
				// Needs the page-turn flag from OnPageWasFinished or OnVisible, and the left page
				// index past 2.
				if (m_TurnThePageDone && Game.Instance.AssemblyManual.LeftPageIndex > 2 && !tutorial.advancing)
				{
					isCompleted = true;
				}
				break;

			// The screen steps complete as soon as their screen flag is set; they do not check
			// tutorial.advancing.
			case Tutorial.E_Progress.PaintShop:
				if (m_PaintShopOpen)
				{
					isCompleted = true;
				}
				break;
			case Tutorial.E_Progress.StickerShop:
				if (m_StickerShopOpen)
				{
					isCompleted = true;
				}
				break;
			case Tutorial.E_Progress.PhotoStudio:
				if (m_PhotoStudioOpen && PhotoStudio.Instance.isShown)
				{
					isCompleted = true;
				}
				break;
		}

		if (isCompleted)
		{
			// The flag is set before Advance, so a synchronous OnAdvanceTutorial can clear it
			// without being overwritten.
			m_WaitForAdvance = true;
			tutorial.Advance(true, false, true);
		}
	}

	private void UpdateHint()
	{
		if (m_WaitForAdvance)
		{
			return;
		}

		// Unchanged progress skips the switch unless auto-hide is active, which re-runs it every
		// frame.
		if (m_PrevProgressValid && m_PrevProgress == tutorial.progress && !m_AutoHide)
		{
			return;
		}

		// A text id of 0 means no hint. Most ids depend on the relevant screen being open, so the
		// hint hides when the player leaves that screen.
		switch (tutorial.progress)
		{
			case Tutorial.E_Progress.Start:
				m_TutorialHint.textId = 2500;
				break;
			case Tutorial.E_Progress.OpenBox:
				m_TutorialHint.textId = 2501;
				break;
			case Tutorial.E_Progress.StartAssembly:
				m_TutorialHint.textId = 2502;
				break;
			case Tutorial.E_Progress.OpenManual:
				m_TutorialHint.textId = m_WorkbenchOpen && Game.Instance.AssemblyManual.isShown ? 2508 : 0;
				break;
			case Tutorial.E_Progress.DragPart:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2503 : 0;
				break;
			case Tutorial.E_Progress.Orbit:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2504 : 0;
				break;
			case Tutorial.E_Progress.Zoom:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2505 : 0;
				break;
			case Tutorial.E_Progress.Pan:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2506 : 0;
				break;
			case Tutorial.E_Progress.ResetZoom:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2507 : 0;
				break;
			case Tutorial.E_Progress.ConnectFirstPart:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2511 : 0;
				break;
			case Tutorial.E_Progress.SlideInventory:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2533 : 0;
				break;
			case Tutorial.E_Progress.TurnThePage:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2534 : 0;
				break;
			case Tutorial.E_Progress.AssembleWholeModel:
				m_TutorialHint.textId = m_WorkbenchOpen ? 2546 : 0;
				m_AutoHide = true;
				break;
			case Tutorial.E_Progress.PaintShop:
				// Shown only when the model is complete, no celebration is pending or open, and
				// the game mode screen is open.
				m_TutorialHint.textId = (model.completed && !model.celebrationShouldBeOpened && !model.celebrationOpen && m_GameModeOpen) ? 2518 : 0;
				break;
			case Tutorial.E_Progress.PaintFirstPart:
				m_TutorialHint.textId = m_PaintShopOpen ? 2519 : 0;
				break;
			case Tutorial.E_Progress.AfterPainted:
				m_TutorialHint.textId = m_PaintShopOpen ? 2547 : 0;
				m_AutoHide = true;
				break;
			case Tutorial.E_Progress.StickerShop:
				m_TutorialHint.textId = m_GameModeOpen ? 2536 : 0;
				break;
			case Tutorial.E_Progress.DragSticker:
				m_TutorialHint.textId = m_StickerShopOpen ? 2537 : 0;
				break;
			case Tutorial.E_Progress.ApplySticker:
				m_TutorialHint.textId = m_StickerShopOpen ? 2538 : 0;
				break;
			case Tutorial.E_Progress.AfterStickered:
				m_TutorialHint.textId = m_StickerShopOpen ? 2548 : 0;
				m_AutoHide = true;
				break;
			case Tutorial.E_Progress.PhotoStudio:
				m_TutorialHint.textId = m_GameModeOpen ? 2539 : 0;
				break;
			case Tutorial.E_Progress.InPhotoStudio:
				m_TutorialHint.textId = m_PhotoStudioOpen ? 2549 : 0;
				m_AutoHide = true;
				break;
			case Tutorial.E_Progress.MainMenu:
				m_TutorialHint.textId = (!PhotoEditor.Instance.isShown && m_GameModeOpen) ? 2529 : 0;
				break;
			case Tutorial.E_Progress.End:
				m_TutorialHint.textId = 2532;
				break;
			default:
				m_TutorialHint.textId = 0;
				break;
		}

		// Any positive id shows the hint; 0 hides it.
		bool show = m_TutorialHint.textId > 0 ? true : false;
		ShowHint(show);
		if (show)
		{
			// show finger gesture too
			show = m_TutorialFingerManager.StartAnimation();
			if (show)
			{
				m_PrevProgress = tutorial.progress;
				m_PrevProgressValid = true;
			}
		}
	}

	private void UpdateAutoHint()
	{
		if (m_AutoHide)
		{
			// check duration
			if (Time.time - m_OnEndTimer > BeforeCloseDuration && !tutorial.advancing)
			{
				CloseAutoHint();
			}
		}
		else
		{
			// otherwise, assign time
			m_OnEndTimer = Time.time;
		}
	}

	/// <summary>
	/// Hides the hint only when auto-hide is active, then clears the flag. Because the recorded
	/// progress still matches, the hint stays hidden until progress changes.
	/// </summary>
	private void CloseAutoHint()
	{
		if (m_AutoHide)
		{
			// close hint after several second given
			ShowHint(false, TutorialHint.E_ShowType.Immediately);
			m_AutoHide = false;
		}
	}

	private void OnCanBePlaced(bool yesNo, GuiInventoryRenderer rnd)
	{
		// Fires only for the renderer named "ItemRenderer2" during SlideInventory. The handler
		// removes itself so the step advances once; OnVisible adds it back.
		if (yesNo && rnd.Name == "ItemRenderer2" && tutorial.progress == Tutorial.E_Progress.SlideInventory)
		{
			// slide from inventory completed
			GuiInventoryRenderer.CanBePlaced -= OnCanBePlaced;
			tutorial.Advance(true, false, true);
		}
	}

	/// <summary>
	/// local function: dedicated to show or hide hint
	/// depend on last known state stored at m_HintShown
	/// </summary>
	/// <param name="show">ones that want to show or hide</param>
	/// <param name="showType">show parameter type</param>
	private void ShowHint(bool show, TutorialHint.E_ShowType showType = TutorialHint.E_ShowType.GreenFade)
	{
		// NOTE: sometimes ShowTutorial fired multiple time when just one message required,
		// and resulted recursives calls where every recursives' call messages BEFORE immediately next call to do their stuff ended!
		// may be because OnTutorialHintShown invoked even when the hint still not shown yet, while the rest waiting to recalculate due to real hint not on the same state.
		// This cause race condition...
		// So introduce ShowHint to check for duplicate calls that no longer needed.
		if (m_HintShown == show)
		{
			return;
		}
		m_HintShown = show;
		m_TutorialHint.Show(show, showType);
	}

	/// <summary>
	/// Routed here from tutorial.ShowTutorial. Hiding also stops finger animations, immediately for
	/// the Immediately show type and with a fade otherwise.
	/// </summary>
	private void OnShowTutorial(bool show, TutorialHint.E_ShowType showType)
	{
		ShowHint(show, showType);
		// turn off any finger gesture before new state comes
		if (!show)
		{
			// false to notify fade effect, true to hide finger immediately
			m_TutorialFingerManager.StopAnimations((showType == TutorialHint.E_ShowType.Immediately) ? true : false);
		}
	}

	/// <summary>
	/// In DragPart only a Connect change advances, and every change resets the orbit baseline so
	/// camera moves during dragging don't count toward Orbit. In ConnectFirstPart any change
	/// advances; in AssembleWholeModel a change advances only once the model is complete.
	/// </summary>
	private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		switch (tutorial.progress)
		{
			case Tutorial.E_Progress.DragPart:
				// if connect event then info tutorial
				if (reason == E_ChangeWG_Reason.Connect)
				{
					tutorial.Advance(true, false, true);
				}

				// reassign rotation so it won't be messed
				m_OrbitOrigin = GameCamera.Instance.Transform.rotation;
				break;
			case Tutorial.E_Progress.ConnectFirstPart:
				tutorial.Advance(true, false, true);
				break;
			case Tutorial.E_Progress.AssembleWholeModel:
				// model completed already?
				if (model.completed)
				{
					tutorial.Advance(true, true, true);
				}
				break;
		}
	}

	private void OnPaintPart(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		// NOTE: tutorial progress setup might not be loaded
		if (tutorial.advancing)
		{
			return;
		}

		if (tutorial.progress == Tutorial.E_Progress.PaintFirstPart)
		{
			tutorial.Advance(true, false, true);
		}
	}

	private void OnApplySticker(Model.StickerRecord sticker)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		// NOTE: tutorial progress setup might not be loaded
		if (tutorial.advancing)
		{
			return;
		}

		// use tutorial advance instead
		if (tutorial.progress == Tutorial.E_Progress.ApplySticker)
		{
			tutorial.Advance(true, false, true);
		}
	}

	private void OnModifySticker(Model.StickerRecord sticker)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		// NOTE: tutorial progress setup might not be loaded
		if (tutorial.advancing)
		{
			return;
		}

		// use tutorial advance instead
		if (tutorial.progress == Tutorial.E_Progress.DragSticker)
		{
			tutorial.Advance(true, false, true);
		}
	}

	private void OnSkipTutorial()
	{
		// Ignored while advancing or while the skip popup is already stacked.
		if (tutorial.advancing)
		{
			return;
		}

		if (GuiFrontendTelrotro.IsStacked<GuiViewPopupSkipTutorial>())
		{
			return;
		}

		GuiViewPopupSkipTutorial popup = GuiFrontendTelrotro.ShowScreen<GuiViewPopupSkipTutorial>();
		if (popup != null)
		{
			// Removing before adding keeps a single handler if the same popup instance comes back.
			popup.WaitForUserResponse -= OnSkipTutorialResponse;
			popup.WaitForUserResponse += OnSkipTutorialResponse;
		}
	}

	/// <summary>
	/// On acceptance, skips the tutorial, hides the button and loads the "hub" scene; declining
	/// does nothing.
	/// </summary>
	private void OnSkipTutorialResponse(bool accepted)
	{
		if (accepted)
		{
			Tutorial.Instance.Skip();
			m_ButtonSkipTutorial.IsVisible = false;
			if (Game.Instance != null)
			{
				Game.Instance.LoadScene("hub");
			}
		}
	}

	private void OnShowPaintShop(bool st)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		// Closing the paint shop during AfterPainted ends the auto hint and advances. The sticker
		// and photo handlers below follow the same pattern for their own steps.
		m_PaintShopOpen = st;
		if (!st && tutorial.progress == Tutorial.E_Progress.AfterPainted)
		{
			CloseAutoHint();
			tutorial.Advance(true, true, true);
		}
	}

	private void OnShowPhotoStudio(bool st)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		m_PhotoStudioOpen = st;
		if (!st && tutorial.progress == Tutorial.E_Progress.InPhotoStudio)
		{
			CloseAutoHint();
			tutorial.Advance(true, true, true);
		}
	}

	private void OnShowStickerShop(bool st)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		m_StickerShopOpen = st;
		if (!st && tutorial.progress == Tutorial.E_Progress.AfterStickered)
		{
			CloseAutoHint();
			tutorial.Advance(true, true, true);
		}
	}

	private void OnShowGameMode(bool st)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		m_GameModeOpen = st;
		if (tutorial.progress == Tutorial.E_Progress.MainMenu)
		{
			// During MainMenu the hint follows the game mode screen directly with a normal fade,
			// bypassing UpdateHint.
			ShowHint(m_GameModeOpen, TutorialHint.E_ShowType.NormalFade);
		}
	}

	private void OnPageWasFinished(bool leftPage, int finishedIndex)
	{
		if (!tutorial.inProgress)
		{
			return;
		}

		// Sets the page-turn flag only when right page 2 is finished during TurnThePage;
		// UpdateStates then checks the page index.
		if (finishedIndex == 2 && !leftPage && tutorial.progress == Tutorial.E_Progress.TurnThePage)
		{
			m_TurnThePageDone = true;
		}
	}

	private void OnPreLoadScene(string name)
	{
		// better to handle scene after all!
		if (name == "hub" && tutorial.progress == Tutorial.E_Progress.MainMenu)
		{
			// actually we need this when starting subsequent playthrough
			// _try advance!
			tutorial.Advance(true, true, true);
		}
	}

	private void OnShowWorkbench(bool st)
	{
		// Recorded whether or not the tutorial is in progress, because most workbench hints in
		// UpdateHint depend on it.
		m_WorkbenchOpen = st;
	}
	#endregion methods
}

/// <summary>
/// Empty menu type; the Obsolete attribute flags any use of it.
/// </summary>
[Obsolete("GuiMenuTutorialShop has been marked deprecated. It will be removed in future version.")]
public sealed class GuiMenuTutorialShop : GuiMenu
{
}

/*
 * Drives the box screen's menu from the shared Model and Tutorial state, re-evaluated every frame
 * in OnUpdate. The start-assembly and disassemble buttons appear through a forward interpolator
 * play and disappear through a reverse play, whose completion callback finally hides them. A
 * transparent cover button passes taps, but not drags, to the box's hit test and flips
 * m_ReadyToStart, which keeps the tapping-finger hint from restarting. Disassembly asks for
 * confirmation in a yes/no popup, then fades, closes any open cover and resets the model in a
 * coroutine. CheckExpertModeDialog offers an expert-mode popup at most once each time the cover is
 * opened on an untouched model.
 */
using System.Collections;
using Interpolators;
using UnityEngine;

public class GuiMenuBox : GuiMenu
{
	#region constants
	private const string BUTTON_HUB = "button_Hub";
	private const string BUTTON_START_ASS = "button_StartAssembly";
	private const string BUTTON_DISASSEMBLE = "button_Disassemble";
	private const string BUTTON_COVER_HIT = "button_CoverHitTest";
	private const string GROUP_ANIM_TAP = "animFinger_Tap";
	private const string TOP_BACKGROUND = "TopBackground";
	#endregion

	#region static fields & properties
	/// <summary>
	/// Set in Start to the instance that started last, giving other code a static handle; it stays
	/// null until some instance's Start has run.
	/// </summary>
	public static GuiMenuBox gmb;
	#endregion

	#region fields
	private GuiButton m_ButtonStart;
	private GuiButton m_ButtonDisassemble;
	private GuiButton m_ButtonHub;
	private GuiButton m_ButtonCoverHitTest;
	private GuiTransformInterpolator m_ButtonStart_Interp;
	private GuiTransformInterpolator m_ButtonDisassemble_Interp;
	private TutorialFinger m_AnimFinger_Tap;
	private bool m_StartEnabled = false;
	/// <summary>
	/// True from the start of a reverse (hide) play until its done callback, so OnUpdate does not
	/// restart the reverse play every frame while the button is still visible.
	/// </summary>
	private bool m_AnimInProgress_Start = false;
	private bool m_AnimInProgress_Disassemble = false;
	/// <summary>
	/// Pointer position captured when the cover hit-test button is pressed, compared on release to
	/// tell a tap from a drag.
	/// </summary>
	private Vector3 m_PrevHitTestPos;
	private GuiBehaviour m_Behaviour;
	/// <summary>
	/// Set on a start release, flipped on every cover tap and cleared in OnVisible; while true,
	/// OnUpdate does not restart the tap-finger hint.
	/// </summary>
	private bool m_ReadyToStart;
	private GuiImage m_ImageTopBackground;
	/// <summary>
	/// Stops the expert popup from reappearing while the cover stays open; cleared only once the
	/// cover is closed and the box is still.
	/// </summary>
	private bool m_ExpertDialogShown = false;
	#endregion

	#region properties
	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}
	private GuiCanvas Canvas
	{
		get
		{
			return Behaviour.GuiTransform.Canvas;
		}
	}
	private GuiBehaviour Behaviour
	{
		get
		{
			// The component is fetched on first access and cached for later calls.
			if (object.Equals(m_Behaviour, null))
			{
				m_Behaviour = gameObject.GetComponent<GuiBehaviour>();
			}
			return m_Behaviour;
		}
	}
	#endregion

	#region methods
	void Start()
	{
		gmb = this;
	}
	#endregion

	#region methods Override
	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_ButtonHub = GetChild<GuiButton>(BUTTON_HUB);
		m_ButtonHub.IsVisible = false;

		m_ButtonStart = GetChild<GuiButton>(BUTTON_START_ASS);
		m_ButtonStart.IsVisible = false;
		m_ButtonStart.Released = delegate(GuiButton button)
		{
			m_ReadyToStart = true;
			// When the model is complete or every bag is assembled, the current bag is first set
			// to completedBagChapterIndex, so StartBagAssembly receives that bag.
			if (model.completed || model.Box.allBagsAssembled)
			{
				model.Box.SetCurrentBag(model.Box.completedBagChapterIndex);
			}
			
			Game.Instance.StartBagAssembly(model.Box.currentBag, true);
		};
		m_ButtonStart_Interp = m_ButtonStart.GetComponent<GuiTransformInterpolator>();
		// Hiding this button finishes in OnInterpRevDone_Start, not in OnUpdate.
		m_ButtonStart_Interp.InterpolatorReverseDone += new GuiTransformInterpolator.InterpolatorReverseDoneDelegate(OnInterpRevDone_Start);

		m_ButtonDisassemble = GetChild<GuiButton>(BUTTON_DISASSEMBLE);
		m_ButtonDisassemble.IsVisible = false;
		m_ButtonDisassemble.Released = delegate(GuiButton button) { ShouldReallyDisassemble(); };
		m_ButtonDisassemble_Interp = m_ButtonDisassemble.GetComponent<GuiTransformInterpolator>();
		m_ButtonDisassemble_Interp.InterpolatorReverseDone += new GuiTransformInterpolator.InterpolatorReverseDoneDelegate(OnInterpRevDone_Disassemble);
		
		m_ButtonCoverHitTest = GetChild<GuiButton>(BUTTON_COVER_HIT);
		m_ButtonCoverHitTest.InputOpacity = E_InputOpacity.Transparent;
		m_ButtonCoverHitTest.Pressed = delegate(GuiButton button) { m_PrevHitTestPos = Input.mousePosition; };
		m_ButtonCoverHitTest.Released = delegate(GuiButton button) 
		{ 
			// A release counts only when a box exists and the pointer stayed near its press point;
			// it then flips m_ReadyToStart and sends the current pointer position to the box's hit
			// test.
			if (model.hasBox && !HasTouchMoved())
			{ 
				m_ReadyToStart = !m_ReadyToStart;
				Vector3 pos = Input.mousePosition;
				model.Box.TouchHitTest(pos);
			}
		};

		m_AnimFinger_Tap = GetChild<GuiGroup>(GROUP_ANIM_TAP).GetComponent<TutorialFinger>();
		m_ImageTopBackground = GetChild<GuiImage>(TOP_BACKGROUND);
		m_ImageTopBackground.IsVisible = false;
		m_ExpertDialogShown = false;
	}

	private bool HasTouchMoved()
	{
		// Straight-line screen distance is checked against GameGui.ToDpi(20f); for example, a
		// press at (100,100) and a release at (100,130) are 30 apart and count as moved whenever
		// ToDpi(20) is under 30.
		if(Vector3.Distance(m_PrevHitTestPos, Input.mousePosition) > GameGui.ToDpi(20f))
		{
			return true;
		}

		return false;
	}
	
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
	
	protected override void OnVisible()
	{
		base.OnVisible();
		
		m_ButtonDisassemble.IsVisible = false;
		m_ButtonHub.IsVisible = false;
		m_ImageTopBackground.IsVisible = false;
		// The start button is not touched here; OnUpdate animates it. Clearing m_ReadyToStart lets
		// the tap hint show again.
		m_ReadyToStart = false;
	}

	void OnExpertModeResponse(bool accepted)
	{
		if (accepted)
		{
			Game.Instance.AssemblyManual.book.ExpertMode = true;
		}
		else
		{
			Game.Instance.AssemblyManual.book.ExpertMode = false;
		}
	}
	
	protected override void OnHidden()
	{
		base.OnHidden();
	}
	
	protected override void OnUpdate()
	{
		// While a load is active nothing runs, not even base.OnUpdate.
		if (Game.LoadingScreenActive || Game.LoadInProgress)
		{
			return;
		}
		
		base.OnUpdate();

		bool iInProgress = tutorial.inProgress;
		
		m_ButtonHub.IsVisible = !iInProgress;
		m_ImageTopBackground.IsVisible = !iInProgress;

		// Start is offered when the model is complete, all bags are assembled, or a current bag
		// exists and is out, but never while the box animates. During the tutorial, progress must
		// also be at or past OpenedBoxH, compared as integer enum values.
		m_StartEnabled = (model.completed
			|| model.Box.allBagsAssembled
			|| (model.Box.currentBag != null && model.Box.isBagOut)) && !model.Box.isAnimating;

		m_StartEnabled &= !iInProgress || (iInProgress && (int)tutorial.progress >= (int)Tutorial.Progress.OpenedBoxH);

		bool iShowStart = m_StartEnabled;
		// Visibility changes only on a mismatch. Hiding plays in reverse from alpha 1 and leaves
		// IsVisible true until the done callback runs. Showing sets alpha 0, plays forward and
		// makes the button visible at once.
		if (m_ButtonStart.IsVisible != iShowStart)
		{
			if (!iShowStart)
			{
				if (!m_AnimInProgress_Start)
				{
					m_ButtonStart_Interp.Behaviour.FadeAlpha = 1f;
					m_ButtonStart_Interp.Play(true);

					m_AnimInProgress_Start = true;
				}
			}
			else
			{
				m_ButtonStart_Interp.Behaviour.FadeAlpha = 0f;
				m_ButtonStart_Interp.Play(false);

				m_ButtonStart.IsVisible = true;
			}
		}

		bool isMultiBagCompleted = !model.Box.isSingleBag && model.Box.isBagOut;
		bool isAnimSlideOut = model.Box.isAnimating && model.Box.isAnimSlideOut;
		// Disassemble is offered only outside the tutorial with progress above zero, and not while
		// a multi-bag box has its bag out or the box is mid slide-out.
		bool showDisassemble = (!isMultiBagCompleted && !isAnimSlideOut && (model.GetProgress() > 0) && !iInProgress);

		if (m_ButtonDisassemble.IsVisible != showDisassemble)
		{
			if (!showDisassemble)
			{
				if (!m_AnimInProgress_Disassemble)
				{
					m_ButtonDisassemble_Interp.Behaviour.FadeAlpha = 1f;
					m_ButtonDisassemble_Interp.Play(true);
					
					m_AnimInProgress_Disassemble = true;
				}
			}
			else
			{
				m_ButtonDisassemble_Interp.Behaviour.FadeAlpha = 0f;
				m_ButtonDisassemble_Interp.Play(false);
				
				m_ButtonDisassemble.IsVisible = true;
			}
		}

		// Outside the tutorial, the finger hint is stopped immediately whenever the box animates
		// or its cover is open. It restarts only after it has finished, the box is closed and
		// still, and no start is pending.
		if (!iInProgress)
		{
			if (model.Box.isAnimating || model.Box.isCoverOpened)
			{
				if (m_AnimFinger_Tap.state != TutorialFinger.E_TutorialState.Finish)
				{
					StopBoxTapAnimation(true);
				}
			}
			else
			{
				if (!model.Box.isCoverOpened && !model.Box.isAnimating && !m_ReadyToStart)
				{
					if (m_AnimFinger_Tap.state == TutorialFinger.E_TutorialState.Finish)
					{
						StartBoxTapAnimation();
					}
				}
			}
		}

		CheckExpertModeDialog();
	}

	protected override bool OnEscape()
	{
		// Once the tutorial is finished, escape is consumed only on key-up, which loads the hub
		// scene; other event types return false.
		if (tutorial.finished)
		{
			if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
			{
				Game.Instance.LoadScene("hub");
				return true;
			}
			return false;
		}
		return base.OnEscape();
	}

	#endregion

	#region callback methods
	private void OnInterpRevDone_Start(GuiTransformInterpolator interpolator)
	{
		m_ButtonStart.IsVisible = false;
		m_AnimInProgress_Start = false;
	}

	private void OnInterpRevDone_Disassemble(GuiTransformInterpolator interpolator)
	{
		m_ButtonDisassemble.IsVisible = false;
		m_AnimInProgress_Disassemble = false;
	}

	private void ShouldReallyDisassemble()
	{
		// If the pushed view comes back null, nothing happens. Only a true result from HasClosed
		// starts the disassembly coroutine.
		GuiViewPopupYesNoPaint popup = (GuiViewPopupYesNoPaint) Frontend.PushView("Popup_DisassemblyYesNo");

		if (popup.FastIsNull())
		{
			return;
		}
		
		popup.Caption.TextID = 1013;
		popup.Text.TextID = 1014;
		
		popup.HasClosed += delegate(bool result) {
			if (result)
			{
				Coroutines.Start(_DisassembleModel());
			}
		};
	}

	IEnumerator _DisassembleModel()
	{
		// With the cover open, the fade is started without waiting and the coroutine waits for the
		// cover to close; otherwise it waits for the fade itself. The model is reset only after
		// that, and the fade-out is not awaited.
		if(model.Box.isCoverOpened)
		{

            GuiFader.FadeIn(0.4f);
			yield return model.Box.OpenCloseCover(false, true);
		} 
		else 
		{
			yield return GuiFader.FadeIn(0.25f);
		}
		
		yield return Game.Instance.ResetModel();
		
		GuiFader.FadeOut(0.25f);
	}
	#endregion

	#region helper methods
	void StartBoxTapAnimation()
	{
		// The hint is placed at 60% of the canvas width and 72% of its height; for a 1000×800
		// canvas that gives (600, 576).
		m_AnimFinger_Tap.SetStartPos(new Vector2(Canvas.Size.x * 0.6f, Canvas.Size.y * 0.72f));
		m_AnimFinger_Tap.Show(true);
	}
	
	void StopBoxTapAnimation(bool immediately)
	{
		m_AnimFinger_Tap.Show(false, immediately);
	}

	void CheckExpertModeDialog()
	{
		// The popup needs the flag unset, the cover open and still, a manual book, zero progress,
		// every bag virgin (true with no box) and a finished tutorial. If the asset bundle
		// disables expert mode, expert mode is forced off instead, and it is also turned off
		// before the tutorial ends.
		if (model == null || model.Box == null)
		{
			return;
		}

		if (!m_ExpertDialogShown &&
		    model.Box.isCoverOpened &&
		    !model.Box.isAnimating &&
		    null != Game.Instance.AssemblyManual.book &&
		    model.GetProgress() == 0)
		{
			bool virgin = true;
			
			if (model.hasBox)
			{
				int i = model.Box.bags.Count;
				
				// Walks the bags from last to first (Count 3 visits 2, 1, 0); one non-virgin bag
				// makes virgin false.
				while (i-- > 0)
				{
					virgin &= model.Box.bags[i].virgin;
				}
			}
			
			if (virgin && Tutorial.Instance.finished)
			{
				if(model.AssetBundleInfo.ExpertModeEnabled)
				{
					
					if(GuiFrontendTelrotro.IsStacked<GuiViewPopupExpertMode>())
					{
						return;
					}
					GuiViewPopupExpertMode popup = (GuiViewPopupExpertMode) GuiFrontendTelrotro.ShowScreen<GuiViewPopupExpertMode>();
					
					if (popup != null)
					{
						m_ExpertDialogShown = true;
						
						// Removing before adding keeps OnExpertModeResponse subscribed once if the
						// same popup instance is returned again.
						popup.WaitForUserResponse -= OnExpertModeResponse;
						popup.WaitForUserResponse += OnExpertModeResponse;
					}
				}
				else
				{
					if(Game.Instance.AssemblyManual.book.ExpertMode)
					{
						Game.Instance.AssemblyManual.book.ExpertMode = false;
					}
				}
			}
			else if (!Tutorial.Instance.finished)
			{
				Game.Instance.AssemblyManual.book.ExpertMode = false;
			}
		}
		else if (!model.Box.isCoverOpened && !model.Box.isAnimating)
		{
			m_ExpertDialogShown = false;
		}
	}

    public void chaixiemodel()
    {
        // Starts disassembly directly, without the confirmation popup used by the disassemble
        // button.
        Coroutines.Start(renwu_DisassembleModel());
    }

    IEnumerator renwu_DisassembleModel()
    {
        if (model.Box.isCoverOpened)
        {
            GuiFader.FadeIn(0.4f);
            
            yield return model.Box.OpenCloseCover(false, true);
        }
        else
        {
            // Same sequence as _DisassembleModel, except the closed-cover fade passes 1.1f instead
            // of 0.25f.
            yield return GuiFader.FadeIn(1.1f);
        }

        yield return Game.Instance.ResetModel();

        GuiFader.FadeOut(0.25f);
    }
	#endregion
}

/*
 * Runs the game-mode menu shown over the current model. OnInitialize binds each button to a child
 * widget by name and routes its release to a Game.Instance screen, a popup or a coroutine.
 * OnUpdate runs each frame when no load is in progress. While the tutorial is running, it reveals
 * buttons one stage at a time in Tutorial.E_Progress order. OnAdvanceTutorial restores every
 * button at the End step and saves the tutorial model. The three coroutines show a timed hint, run
 * disassembly after a yes/no popup, and show a loading screen before VR mode turns on.
 */
using UnityEngine;
using System.Collections;
using System;
using Holoville.HOTween;

public sealed class GuiMenuGameMode : GuiMenuCommon {

	public static GuiMenuGameMode gmgm;
	
    public const string BUTTON_PAINT_SHOP   = "button_PaintShop";
    public const string BUTTON_STICKER_SHOP = "button_StickerShop";
    public const string BUTTON_PHOTO_STUDIO = "button_PhotoStudio";
    public const string BUTTON_HUB          = "button_Hub";
    public const string BUTTON_VR           = "button_VR";
    /// <summary>
    /// Looked up under m_ButtonStickerShop, not under this menu.
    /// </summary>
    private const string STICKERS_NOT_AVAILABLE = "/button_StickersNotAvailable";

    private const string BUTTON_WORKBENCH   = "button_Workbench";
    private const string BUTTON_JOBS        = "button_Jobs";
    private const string BUTTON_DISASSEMBLE = "button_Disassemble";
    private const string TOP_BACKGROUND     = "TopBackground";

    #region Private Fields
    GuiButton	m_ButtonWorkbench;
	GuiButton	m_ButtonPaintShop;
	GuiButton	m_ButtonStickerShop;
	GuiButton	m_ButtonStickersNotAvailable;
	GuiButton	m_ButtonPhotoStudio;
	GuiButton	m_ButtonHub;
    GuiButton	m_ButtonJobs;
    GuiImage    m_ImageTopBackground;
    GuiButton	m_ButtonDisassemble;
    GuiButton   m_ButtonVR;
	#endregion // Private Fields
	
	#region Basic Methods
	/// <summary>
	/// Each access reads Game.Instance.Model again, so no model reference is cached in this class.
	/// </summary>
	private Model model			{ get { return Game.Instance.Model; } }

    protected override void OnInitialize()
	{
		base.OnInitialize();

        // These fields are used without null checks here and in every later method, so each named
        // child must exist in the menu hierarchy.
        m_ButtonWorkbench   = GetChild<GuiButton>( BUTTON_WORKBENCH,    false );
		m_ButtonPaintShop   = GetChild<GuiButton>( BUTTON_PAINT_SHOP,   false );
		m_ButtonStickerShop = GetChild<GuiButton>( BUTTON_STICKER_SHOP, false );
        m_ButtonStickersNotAvailable = m_ButtonStickerShop.GetChild<GuiButton>(STICKERS_NOT_AVAILABLE, false);
		m_ButtonPhotoStudio = GetChild<GuiButton>( BUTTON_PHOTO_STUDIO, false );
		m_ButtonHub         = GetChild<GuiButton>( BUTTON_HUB,          false );
        m_ButtonJobs        = GetChild<GuiButton>(BUTTON_JOBS, false);
        m_ImageTopBackground  = GetChild<GuiImage >(TOP_BACKGROUND, false);

        m_ButtonWorkbench.Released = delegate(GuiButton btn)  { OnButtonWorkbench(); };
        m_ButtonPaintShop.Released = delegate(GuiButton btn)  { OnButtonPaintShop(); };
        m_ButtonStickerShop.Released = delegate(GuiButton btn) { OnButtonStickerShop(); };
        // Tapping the hint hides it, which also ends both loops in ShowQuickHint_Coroutine early,
        // because they test hint.IsVisible.
        m_ButtonStickersNotAvailable.Released = delegate(GuiButton btn) { btn.IsVisible = false; };
		m_ButtonPhotoStudio.Released = delegate(GuiButton btn) { OnButtonPhotoStudio(); };
        m_ButtonJobs.Released        = delegate(GuiButton btn) { OnButtonJobs(); };

        m_ButtonDisassemble = GetChild<GuiButton>(BUTTON_DISASSEMBLE, false);
        m_ButtonDisassemble.Released = delegate(GuiButton btn) { ShouldReallyDisassemble(); };

        m_ButtonVR = GetChild<GuiButton>(BUTTON_VR, false);
        // _OpenVRMode blocks input until its loading screen has finished.
        m_ButtonVR.Released = (btn) => { Coroutines.Start(_OpenVRMode()); };

    }
	
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
	
	protected override void OnActivated()
	{
        // While loading, the whole activation is skipped, including base.OnActivated and
        // OpenGameMode.
        if (Game.LoadingScreenActive || Game.LoadInProgress)
            return;

		base.OnActivated();

		Game.Instance.OpenGameMode();

        UpdateButtonJobs();
	}

    protected override void OnVisible()
    {
        base.OnVisible();
        // Each time the menu becomes visible, the hint and the jobs button start hidden. The VR
        // button appears only when VR is supported and there is no tutorial or it has finished.
        m_ButtonStickersNotAvailable.IsVisible = false;
        m_ButtonJobs.IsVisible = false;

        m_ButtonVR.IsVisible = CardboardManager.VRModeSupported 
                                && (Tutorial.Instance == null || Tutorial.Instance.finished);
    }

	protected override void OnUpdate()
	{
        if (Game.LoadingScreenActive || Game.LoadInProgress)
            return;

		base.OnUpdate();
		
		// The implicit bool test on model gives false when no model exists. During the tutorial,
		// the branches below set this back to false every frame.
		m_ButtonWorkbench.IsEnabled = ( model ? !model.completed : false );

        // The chain depends on the E_Progress values being ordered. An "==" step shows its new
        // button only when the tutorial is not advancing. The "<" range after it shows that button
        // enabled. For example, at PaintShop while advancing, the paint shop stays hidden until
        // advancing clears. The MainMenu branch changes only the hub and the top background, so
        // the other buttons keep what earlier frames set.
        if (tutorial.inProgress)
        {
            bool advancingTut = tutorial.advancing;
            if(tutorial.progress < Tutorial.E_Progress.PaintShop)
            {
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonPaintShop.IsVisible = false;
                m_ButtonStickerShop.IsVisible = false;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.PaintShop)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                if(!advancingTut)
                    m_ButtonPaintShop.IsVisible = true;
                m_ButtonStickerShop.IsVisible = false;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress < Tutorial.E_Progress.StickerShop)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = false;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if(tutorial.progress == Tutorial.E_Progress.StickerShop)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                if (!advancingTut)
                    m_ButtonStickerShop.IsVisible = true;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;

            }
            else if(tutorial.progress < Tutorial.E_Progress.PhotoStudio)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = true;
                m_ButtonStickerShop.IsEnabled = true;
                m_ButtonPhotoStudio.IsVisible = false;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.PhotoStudio)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = true;
                m_ButtonStickerShop.IsEnabled = true;
                if (!advancingTut)
                    m_ButtonPhotoStudio.IsVisible = true;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if(tutorial.progress < Tutorial.E_Progress.MainMenu)
            {
                m_ButtonWorkbench.IsEnabled = false;
                m_ButtonWorkbench.IsVisible = true;
                m_ButtonPaintShop.IsVisible = true;
                m_ButtonPaintShop.IsEnabled = true;
                m_ButtonStickerShop.IsVisible = true;
                m_ButtonStickerShop.IsEnabled = true;
                m_ButtonPhotoStudio.IsVisible = true;
                m_ButtonPhotoStudio.IsEnabled = true;
                m_ButtonHub.IsVisible = false;
                m_ImageTopBackground.IsVisible = false;
            }
            else if (tutorial.progress == Tutorial.E_Progress.MainMenu && !advancingTut)
            {
                m_ButtonHub.IsVisible = true;
                m_ImageTopBackground.IsVisible = true;
            }

            // Jobs and disassembly stay hidden on every tutorial frame, whatever the stage.
            m_ButtonJobs.IsVisible = false;
            m_ButtonDisassemble.IsVisible = false;
        }
	}
	#endregion // Basic Methods

	#region Private Methods
    protected override bool OnEscape()
    {
        // After the tutorial, Escape is consumed only on key up, which loads the "hub" scene.
        // Other event types return false and are not handled.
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

    private void OnButtonWorkbench()
	{
		// Taps are ignored while the tutorial is mid-advance. Once the tutorial has finished, they
		// always go through.
		if (!tutorial.finished && tutorial.advancing) return;

        Game.Instance.OpenWorkbench();
	}
	
	private void OnButtonPaintShop()
	{
		if (!tutorial.finished && tutorial.advancing) return;

        Game.Instance.OpenPaintShop();
	}
	
	private void OnButtonStickerShop()
	{
        if (!tutorial.finished && tutorial.advancing) return;

        // The sticker shop opens only for a completed model. Otherwise the not-available hint
        // shows for about five seconds.
        if (!Game.Instance.Model.completed)
            StartCoroutine(ShowQuickHint_Coroutine(m_ButtonStickersNotAvailable));
        else
		    Game.Instance.OpenStickerShop();
	}
	
	private void OnButtonPhotoStudio()
	{
        if (!tutorial.finished && tutorial.advancing) return;

        Game.Instance.OpenPhotoStudio();
	}

    private void OnButtonJobs()
    {
        Frontend.PushView<GuiViewJobs>();
    }

    private void UpdateButtonJobs()
    {
        Model model = Game.Instance.Model;

        // Falls back to the model name when PackageName is null or empty.
        string pn = string.IsNullOrEmpty(model.AssetBundleInfo.PackageName) ? model.name : model.AssetBundleInfo.PackageName;
        int availableSaveSlotId;
        int modelDataCount;
        GameSave.GetModelSavesInfo(pn, out availableSaveSlotId, out modelDataCount);

        // The && binds before the ||. So with 1 save, the button shows only if the model was ever
        // built; with 2 or more saves it always shows. With 0 saves it stays hidden.
        m_ButtonJobs.IsVisible = modelDataCount == 1 && model.WasBuiltEver || modelDataCount > 1;
        m_ButtonJobs.Text      = modelDataCount.ToString();
    }

    protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        // At End, every button is enabled and shown again. The saves for tutorial.startModel are
        // then counted. With fewer than 5, the count is passed to Save_Json (3 existing saves
        // gives Save_Json(3)). With 5 or more, SetFirstSaveModelSlot runs instead.
        if (progress == Tutorial.E_Progress.End)
        {
            m_ButtonWorkbench.IsEnabled = true;
            m_ButtonPaintShop.IsEnabled = true;
            m_ButtonStickerShop.IsEnabled = true;
            m_ButtonPhotoStudio.IsEnabled = true;
            m_ButtonWorkbench.IsVisible = true;
            m_ButtonPaintShop.IsVisible = true;
            m_ButtonStickerShop.IsVisible = true;
            m_ButtonPhotoStudio.IsVisible = true;
            m_ButtonHub.IsVisible = true;
            m_ImageTopBackground.IsVisible = true;
            m_ButtonJobs.IsVisible = true;
            m_ButtonDisassemble.IsVisible = true;

            int availableSaveSlotId; int modelDataCount = 5;
            GameSave.GetModelSavesInfo(tutorial.startModel, out availableSaveSlotId, out modelDataCount);
            if (modelDataCount < 5)
                model.Save_Json(modelDataCount);
            else
                GameSave.SetFirstSaveModelSlot();
        }
    }

    private IEnumerator ShowQuickHint_Coroutine(GuiButton hint)
    {
        // An already visible hint is not restarted, so repeated taps don't stack coroutines.
        if (hint.IsVisible)
            yield break;

        hint.FadeAlpha = 1f;
        hint.IsVisible = true;

        // mostro l'hint per 4s
        float delay = 4f;
        // Counts down 4 seconds of frame time, and stops early if the hint has been hidden.
        while (delay > 0f && hint.IsVisible)
        {
            yield return null;
            delay -= Time.deltaTime;
        }

        // faccio un fade out in un'altro secondo
        TweenVar tween = new TweenVar(1f, 0f, 1f, EaseType.EaseOutSine);
        // Fades alpha from 1 to 0 over one second with sine easing, again stopping if the hint is
        // hidden.
        while (tween.elapsed < 1f && hint.IsVisible)
        {
            tween.Update(Time.deltaTime);
            hint.FadeAlpha = tween.value;
            yield return null;
        }
        
        // The hint ends hidden whether the fade finished or was cut short.
        hint.IsVisible = false;
    }

    private void ShouldReallyDisassemble()
    {
        // The direct cast throws if the pushed view is of another type. A null view ends the
        // method before any handler is attached.
        GuiViewPopupYesNoPaint view = (GuiViewPopupYesNoPaint)Frontend.PushView("Popup_DisassemblyYesNo");
        if (view.FastIsNull())
            return;

        view.Caption.TextID = 1013;
        view.Text.TextID    = 1014;
        // Disassembly starts only when the popup closes with a positive result.
        view.HasClosed     += (result) =>
        {
            if(result)
                Coroutines.Start(_DisassembleModel());
        };
    }

    /// <summary>
    /// The screen is faded before the reset, and the box is opened only after ResetModel has
    /// finished. Because the model property reads Game.Instance.Model again, the box used is the
    /// one current after the reset.
    /// </summary>
    private IEnumerator _DisassembleModel()
    {
        // inizia fade out 
        yield return GuiFader.FadeIn(0.25f);

        // resetta
        Game game = Game.Instance;
        yield return game.ResetModel();

        // apre box della spina
        model.Box.OpenCloseCover(false, false);

        // apri boxget enableda
        game.OpenBoxView();

        // Waits one frame after opening the box view before fading back in.
        yield return null;

        // fine load
        GuiFader.FadeOut(0.25f);
    }

    private IEnumerator _OpenVRMode()
    {

        // Input is flushed and disabled so taps made during the loading screen have no effect. It
        // is re-enabled only after ShowForInterval's coroutine ends and the view is popped.
        InputManager.FlushInput();
        InputManager.Enabled = false;

        // The target is set before the loading screen is pushed.
        GuiViewLoadingScreen.SetLoadingTarget(GuiViewLoadingScreen.E_LoadingTarget.Cardboard);

        GuiViewLoadingScreen ls = Frontend.PushView<GuiViewLoadingScreen>();
        yield return StartCoroutine(ls.ShowForInterval(2f, 5, true));
        Frontend.PopView<GuiViewLoadingScreen>();

        InputManager.Enabled = true;

        // VR mode turns on only after the loading screen is gone and input is back.
        Game.Instance.CardboardManager.VRModeActive = true;
    }

    #endregion // Private Methods
}

/*
 * Runs the photo studio menu. On initialize it finds its child widgets by path name, wires button
 * presses to shooting a photo, opening the album, closing the live background and stepping through
 * predefined camera orbits, and subscribes to game and photo studio events. Each frame OnUpdate
 * maps the inverted FOV slider to the blackboard's desired FOV in -1..1 and runs two countdowns
 * that hide the GUI shortly after a touch starts and show it again after it ends. A shot goes from
 * ShootPhoto to PhotoStudio; its render-target event shows the captured image, and its saved event
 * plays the fly-to-album animation and re-enables the buttons. The += subscriptions made in
 * OnInitialize, OnVisible and OnOpen are removed with -= in OnDeinitialize, OnHidden and OnClosed.
 */
using UnityEngine;
using System.Collections;

public class GuiMenuPhotoStudio : GuiMenuCommon
{
	protected const string BUTTON_CAPTURE_PHOTO = "CloseLiveBackground";
	public const string BUTTON_SHOOT = "button_Shoot";
	public const string BUTTON_PHOTO_ALBUM = "button_PhotoAlbum";
	protected const string TOGGLE_FOV = "toggle_Fov";
	protected const string BUTTON_RESET_ZOOM = "button_ResetZoom";
	protected const string SLIDER_FOV = "slider_Fov";
	protected const string TEXT_PHOTO_COUNTER = "PhotoCounter";
	protected const string IMG_FLASH = "Flash";
	protected const string SCROLLER_NAME_BG = "scroller_Backgrounds";
	protected const string IMG_CAPTURE_PHOTO = "capturedPhotoImage";
	protected const string BUTTON_HIDING_LABEL = "button_Camera";
	/// <summary>
	/// Path is relative to this menu, so the close button is found under the backgrounds scroller.
	/// </summary>
	protected const string BUTTON_CLOSE_INVENTORY = "scroller_Backgrounds/CloseButton";
	protected const string TEXT_CAPTION = "Caption";
	protected const string IMG_BACKGROUND = "UpperBackground";
	/// <summary>
	/// Path is relative to this menu, so the contest hint sits under the photo album button.
	/// </summary>
	public const string IMG_HINT_CONTEST = "button_PhotoAlbum/HintContest";
	protected const string IMG_HINT_PHOTO = "Hint";

	/// <summary>
	/// Seconds between a touch starting and PhotoStudio.HideGui(true) being called.
	/// </summary>
	private const float GUI_HIDE_TIME = 0.1f;
	/// <summary>
	/// Seconds between a touch ending and PhotoStudio.HideGui(false) being called.
	/// </summary>
	private const float GUI_SHOW_TIME = 0.7f;
	private const float PHOTO_FADEIN_TIME = 0.0f;
	private const float PHOTO_MAIN_TIME = 0.4f;
	private const float PHOTO_FADEOUT_TIME = 0.0f;
	/// <summary>
	/// Marks that no predefined orbit is selected, so the first camera button press moves to index
	/// 0.
	/// </summary>
	private const int INVALID_INDEX = -1;
	private const int PREDEFINED_TEXT_ID = 2007008;

    private GuiToggle m_ToggleHideGui;
	private GuiToggle m_ToggleFov;

	private GuiButton m_ButtonPhotoAlbum;
	private GuiImage m_HintContest;

	private GuiButton m_ButtonShoot;
	private GuiSlider m_SliderFov;
	private GuiText m_PhotosCounter;
	private GuiImage m_Flash;
	private GuiScroller m_Scroller;

	private GuiImage m_CapturedPhotoImage;
	/// <summary>
	/// Kept so each captured photo can get its own copy with the new texture, and
	/// ResetPhotoAnimation can put the original back.
	/// </summary>
	private Material m_OriginalCapturedPhotoMat;
	/// <summary>
	/// Cleared by DisableResetFOV when the album opens, so the next OnHidden keeps the current FOV
	/// instead of recentring it. OnHidden sets it again afterwards.
	/// </summary>
	private bool m_CanResetFov = true;

	private GuiButton m_CloseLiveBackground;
	private GuiButtonHidingLabel m_ButtonCamera;
	private GuiButton m_ButtonCloseInventory;
	private GuiText m_LabelCaption;
	private GuiImage m_Background;
	private GuiImage m_ShootHint;

	private GuiPhotoBackgroudsInventory m_PhotoBackgroundInventory = null;
	private BlackBoard m_BlackBoard = null;

	/// <summary>
	/// Countdowns in seconds driven by OnUpdate; a positive value means a hide or show is pending.
	/// </summary>
	private float m_HideGuiTimer;
	private float m_ShowGuiTimer;
	private bool m_GuiHideTouch;
	/// <summary>
	/// Set by OnUpdate once it has reacted to a touch start, and cleared when it reacts to the
	/// touch end, so each transition arms its timer only once.
	/// </summary>
	private bool m_GuiHidden;
	private bool m_FirstPhotoTaken;

	private GuiImageHiddingAnim m_HiddingImageAnimation;
	/// <summary>
	/// Eased toward PhotoStudio.fovSliderValue each frame.
	/// </summary>
	private float m_FovValue = 0.5f;

	private bool m_liveBackgroundOn;
	/// <summary>
	/// Set when the live background is turned on and cleared only by an escape press. After the
	/// live background is closed, one more escape press is therefore used up clearing this flag.
	/// </summary>
	private bool m_liveBackgroundLast;

#region ORBIT_START
	private System.Collections.Generic.List<OrbitData> m_PhotoOrbits = new System.Collections.Generic.List<OrbitData>();
	/// <summary>
	/// Index into m_PhotoOrbits of the orbit currently applied, or INVALID_INDEX.
	/// </summary>
	private int m_OrbitIndexer = INVALID_INDEX;
	/// <summary>
	/// Previous align, used by SetCameraAlign to detect leaving Predefined mode.
	/// </summary>
	private E_CameraAlign m_LastAlign = E_CameraAlign.Custom;
    #endregion

	private Model model { get { return Game.Instance.Model; } }
	/// <summary>
	/// The slider is inverted: sliderValue 0.2 puts the slider at 0.8. Setting 0.5 centres it
	/// either way.
	/// </summary>
	private float sliderValue { get { return (1.0f - m_SliderFov.Value) ; } set { m_SliderFov.SetValue(1.0f - value); } }

	protected override void OnInitialize()
	{
		base.OnInitialize();

		// This button is null-checked, unlike the other children, which are used directly.
		m_CloseLiveBackground = GetChild<GuiButton>(BUTTON_CAPTURE_PHOTO);
		if(m_CloseLiveBackground)
		{
			m_CloseLiveBackground.Released = delegate (GuiButton button) {
				CloseLiveBackground();
			};
		}


		m_ToggleFov = GetChild<GuiToggle>(TOGGLE_FOV);
		m_ButtonPhotoAlbum = GetChild<GuiButton>(BUTTON_PHOTO_ALBUM);
		m_HintContest = GetChild<GuiImage>(IMG_HINT_CONTEST);
		m_ButtonShoot = GetChild<GuiButton>(BUTTON_SHOOT);
		// The shoot hint is looked up under the shoot button, not under the menu.
		m_ShootHint = m_ButtonShoot.GetChild<GuiImage>(IMG_HINT_PHOTO);
		m_SliderFov = GetChild<GuiSlider>(SLIDER_FOV);
		m_PhotosCounter = GetChild<GuiText>(TEXT_PHOTO_COUNTER);
		m_Flash = GetChild<GuiImage>(IMG_FLASH);
		m_Scroller = GetChild<GuiScroller>(SCROLLER_NAME_BG);
		m_CapturedPhotoImage = GetChild<GuiImage>(IMG_CAPTURE_PHOTO);
		m_OriginalCapturedPhotoMat = m_CapturedPhotoImage.Material;
		m_ButtonCloseInventory=GetChild<GuiButton>(BUTTON_CLOSE_INVENTORY);
		m_LabelCaption=GetChild<GuiText>(TEXT_CAPTION);
		m_Background=GetChild<GuiImage>(IMG_BACKGROUND);
		m_ButtonCamera = GetChild<GuiButtonHidingLabel>(BUTTON_HIDING_LABEL);
		// Hidden until OnVisible finds predefined orbits for the model.
		m_ButtonCamera.Released += OnCameraClicked;
		m_ButtonCamera.IsVisible = false;
		
		Rect res = m_CapturedPhotoImage.GuiTransform.LocalPosition;
		// Gives the captured image the screen's shape. For example, a width of 400 with an aspect
		// ratio of 1.6 gives a height of 250.
		res.height = res.width / ItemPhoto.screenAspectRatio;
		m_CapturedPhotoImage.GuiTransform.LocalPosition = res;
		m_CapturedPhotoImage.IsVisible = false;

		m_ButtonPhotoAlbum.Released = delegate (GuiButton button) {
			OpenPhotoAlbum();
		};

		m_ButtonShoot.Released = delegate (GuiButton button) {
			ShootPhoto();
		};

		sliderValue = 0.5f;

		m_BlackBoard = Player.Instance.BlackBoard;

		// Passing true also searches inactive children; only the first inventory found is used.
		GuiPhotoBackgroudsInventory[] PhotoBackgroundInventories = GetComponentsInChildren<GuiPhotoBackgroudsInventory>(true);
		m_PhotoBackgroundInventory = (PhotoBackgroundInventories.Length > 0) ? PhotoBackgroundInventories[0] : null;

		if(null != m_PhotoBackgroundInventory)
		{
			m_PhotoBackgroundInventory.OnInitialize();
		}

		Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
		
		PhotoStudio.Instance.SavedPhoto					+= OnSavedPhoto;
		PhotoStudio.Instance.PhotoRenderTargetIsReady	+= OnPhotoRenderTargetIsReady;
		PhotoStudio.Instance.HideGuiOnPhotoStudio		+= OnHideGuiOnPhotoStudio;

		// Created once and reused. PlayNewPhotoAnim starts it and OnUpdate advances it every
		// frame.
		m_HiddingImageAnimation = new GuiImageHiddingAnim(m_CapturedPhotoImage, 1.0f, 0.0f, PHOTO_MAIN_TIME, PHOTO_FADEIN_TIME);
	}

	protected override void OnDeinitialize()
	{
		// The singletons and their delegates may already be gone at teardown, so each removal is
		// checked first.
		if(	null != Game.Instance &&
			null != Game.Instance.ShowPhotoStudio)
		{
			Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
		}

		if(	null != PhotoStudio.Instance &&
			null != PhotoStudio.Instance.SavedPhoto)
		{
			PhotoStudio.Instance.SavedPhoto -= OnSavedPhoto;
		}

		if(	null != PhotoStudio.Instance &&
			null != PhotoStudio.Instance.PhotoRenderTargetIsReady)
		{
			PhotoStudio.Instance.PhotoRenderTargetIsReady -= OnPhotoRenderTargetIsReady;
		}

		if(	null != PhotoStudio.Instance &&
			null != PhotoStudio.Instance.HideGuiOnPhotoStudio)
		{
			PhotoStudio.Instance.HideGuiOnPhotoStudio -= OnHideGuiOnPhotoStudio;
		}

		if(null != m_PhotoBackgroundInventory)
		{
			m_PhotoBackgroundInventory.OnDeinitialize();
		}

        if (m_ButtonCamera != null)
		{
			m_ButtonCamera.Released -= OnCameraClicked;
		}


		base.OnDeinitialize();

	}

	protected override void OnVisible()
	{
		base.OnVisible();

		RefreshPhotosCounter();
		// Restores the FOV left in PhotoStudio and sets the eased copy directly, so it does not
		// glide from an old value.
		sliderValue = PhotoStudio.Instance.fovSliderValue;
		m_FovValue = PhotoStudio.Instance.fovSliderValue;
		GuiTransformInterpolator interpolator;

		interpolator = GuiTransformInterpolator.FindByName(m_CloseLiveBackground, PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
		// Only runs the first time; the close button's transition is then played toward the off
		// state.
		if( interpolator != null &&
			!interpolator.initialized )
		{
			interpolator.Initialize();
			interpolator.Play(false, false);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_Scroller, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if( interpolator != null &&
			!interpolator.initialized )
		{
			interpolator.Initialize();
		}

		interpolator = GuiTransformInterpolator.FindByName(m_Scroller, PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
		if(interpolator != null && !interpolator.initialized)
		{
			interpolator.Initialize();
		}		

		m_ToggleFov			 .GetComponent<GuiTransformInterpolator>().Initialize();
		m_ButtonPhotoAlbum	 .GetComponent<GuiTransformInterpolator>().Initialize();
		m_ButtonShoot		 .GetComponent<GuiTransformInterpolator>().Initialize();
		m_ButtonCamera		 .GetComponent<GuiTransformInterpolator>().Initialize();
		m_ToggleCrossSection .GetComponent<GuiTransformInterpolator>().Initialize();
		m_ButtonAnimActions  .GetComponent<GuiTransformInterpolator>().Initialize();
		m_SliderFov			 .GetComponent<GuiTransformInterpolator>().Initialize();
		
		// Immediate, so the menu opens with the live background off and the scroller shown without
		// animating.
		SwitchToLiveBackground(false, true);

		Player.Instance.photoStudioInputController.PhotoStudioInputStart += OnPhotoStudioInputStart;
		Player.Instance.photoStudioInputController.PhotoStudioInputEnd	 += OnPhotoStudioInputEnd;

        // Reset so the next camera press starts at the first orbit. The button shows only when
        // CheckPredefinedOrbitsFromSettings found at least one orbit.
        m_OrbitIndexer = INVALID_INDEX;
		m_ButtonCamera.TextID = PREDEFINED_TEXT_ID;
        m_ButtonCamera.IsVisible = m_PhotoOrbits.Count > 0 ? true : false;
    }

	protected override void OnHidden()
	{
		// Unless the album was opened, hiding recentres the slider and sets the desired FOV to 0,
		// the middle of the -1..1 range OnUpdate writes.
		if(m_CanResetFov)
		{
			sliderValue = 0.5f;
			m_BlackBoard.Desire.FOV = 0.00f;
		}
		m_CanResetFov = true;

		if(	null != Player.Instance &&
			null != Player.Instance.photoStudioInputController)
		{
			if(null != Player.Instance.photoStudioInputController.PhotoStudioInputStart)
			{
				Player.Instance.photoStudioInputController.PhotoStudioInputStart -= OnPhotoStudioInputStart;
			}
			
			if(null != Player.Instance.photoStudioInputController.PhotoStudioInputEnd)
			{
				Player.Instance.photoStudioInputController.PhotoStudioInputEnd -= OnPhotoStudioInputEnd;
			}
		}

		// Stops a pending PlayNewPhotoAnim so it cannot finish after the menu hides.
		// ResetPhotoAnimation restores the image and buttons as that coroutine would have.
		StopAllCoroutines();			
		
		ResetPhotoAnimation();		
		SwitchToLiveBackground(false, true);

		base.OnHidden();
	}

	protected override void OnUpdate()
	{
		// During loading nothing runs, including the hide/show timers and the FOV mapping.
		if(Game.LoadingScreenActive || Game.LoadInProgress)
		{
			return;
		}

		base.OnUpdate();

		if(!tutorial.finished)
		{
			// The close-inventory button appears only once the tutorial reaches
			// CollectibleItemTab.
			m_ButtonCloseInventory.IsVisible=(tutorial.progress >=  Tutorial.E_Progress.CollectibleItemTab);

			if(m_FirstPhotoTaken && m_ShootHint.IsVisible)
			{
				m_ShootHint.IsVisible = false;
			}

		}

		m_SliderFov.IsVisible = m_ToggleFov.Value;

		// Maps 0..1 to -1..1. For example, sliderValue 0.75 gives 0.5, and 0.5 gives 0.
		m_BlackBoard.Desire.FOV = (sliderValue * 2.0f) - 1.0f;
		PhotoStudio.Instance.fovSliderValue = sliderValue;

		// Closes 4 × deltaTime of the remaining gap each frame, about 6.7% at 60 fps, then snaps
		// once within 0.002.
		m_FovValue = Mathf.Lerp(m_FovValue, PhotoStudio.Instance.fovSliderValue, Time.deltaTime * 4.0f);
		if(Mathf.Abs(m_FovValue - PhotoStudio.Instance.fovSliderValue) < 0.002f) //treshold for exclude constant sending fov value to PhotoStudio
		{
			m_FovValue = PhotoStudio.Instance.fovSliderValue;
		}

		// A touch start arms the hide delay once. A touch end arms the show delay and cancels any
		// pending hide.
		if(m_GuiHideTouch)
		{
			if(!m_GuiHidden)
			{
				m_HideGuiTimer = GUI_HIDE_TIME;
				m_GuiHidden = true;
			}
		}
		else
		{
			if(m_GuiHidden)
			{
				m_ShowGuiTimer = GUI_SHOW_TIME;
				m_HideGuiTimer = 0.0f;
				m_GuiHidden = false;
			}
		}

		// A touch calls HideGui(true) after 0.1 s, and its end calls HideGui(false) after 0.7 s.
		// If a new touch's hide delay expires while a show is still pending, the show is just
		// cancelled and HideGui is not called, leaving the GUI hidden.
		if(0.0f < m_HideGuiTimer)
		{
			m_HideGuiTimer -= Time.deltaTime;
			if(0.0f > m_HideGuiTimer)
			{
				if(0.0f < m_ShowGuiTimer)
				{
					m_ShowGuiTimer = 0.0f;
				}
				else
				{
					PhotoStudio.Instance.HideGui(true);
				}
			}
		}
		else if(0.0f < m_ShowGuiTimer)
		{
			m_ShowGuiTimer -= Time.deltaTime;
			if(0.0f > m_ShowGuiTimer)
			{
				PhotoStudio.Instance.HideGui(false);
			}
		}

		m_HiddingImageAnimation.Update(Time.deltaTime);
	}

	protected override bool OnEscape()
	{
		// Escape first closes a live background, whether this menu or the camera background
		// reports it on.
		if(m_liveBackgroundOn || (GameCamera.Instance && GameCamera.Instance.Background && GameCamera.Instance.Background.IsLiveBackgroundOn()))
		{
			CloseLiveBackground();
			return true;
		}
		else if(m_liveBackgroundLast)
		{
			m_liveBackgroundLast = false;
			return true;
		}

		// Otherwise, whether the menu may close depends on tutorial progress.
		return CanBeClosedBasedUponTutorial(Tutorial.E_Progress.InPhotoStudio);
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		// Syncs the align with the orbit camera now, then on every camera transform update. Orbits
		// are reloaded now and whenever settings change.
		SetCameraAlign(Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign); 
		GameCamera.Instance.CameraTransformUpdate+= OnCameraChanged;
		GameSettings.Changed += OnSettingsChanged;
		CheckPredefinedOrbitsFromSettings();
	}

	protected override void OnClosed()
	{
		if (GameCamera.Instance != null)
		{
			GameCamera.Instance.CameraTransformUpdate -= OnCameraChanged;
		}
		GameSettings.Changed -= OnSettingsChanged;
		// Leaving Predefined here lets SetCameraAlign step the orbit index back and clear the
		// button text.
		SetCameraAlign(E_CameraAlign.Custom);
		base.OnClosed();
	}

	private void RefreshPhotosCounter()
	{
		// Zero photos hides the counter and disables the album button. Above 99 shows "99+", so
		// 150 gives "99+" and 42 gives "42".
		if(0 < PhotoStudio.Instance.modelPhotosCounter)
		{
			if (99 < PhotoStudio.Instance.modelPhotosCounter) 
			{
				m_PhotosCounter.Text = "99+";
			}
			else
			{
				m_PhotosCounter.Text = PhotoStudio.Instance.modelPhotosCounter.ToString();
			}

			m_PhotosCounter.IsVisible = true;
		}
		else
		{
			m_ButtonPhotoAlbum.IsEnabled = false;
			m_PhotosCounter.IsVisible = false;
		}
	}

	private void OnShowPhotoStudio(bool show)
	{
		m_PhotoBackgroundInventory.Show(show);
		RefreshPhotosCounter();
	}

	private void OnSavedPhoto()
	{
		// Activated first because Unity cannot start a coroutine on an inactive GameObject.
		gameObject.SetActive(true);
		StartCoroutine(PlayNewPhotoAnim());

		// Reported with 100 percent progress only when the user is logged in and the achievement
		// is still locked.
		if(GameAchievements.Instance.IsUserLogged()
			&& !GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.CreatePhoto) ) //First time photo created
		{
			GameAchievements.Instance.ReportAchievement( E_AchievementID.CreatePhoto, 100, Frontend );
		}
	}

	private void OnHideGuiOnPhotoStudio(bool hide)
	{
		// While the tutorial runs, the GUI stays in place.
		if (tutorial.inProgress == true)
		{
			return;
		}

		GuiTransformInterpolator interpolator = null;
		
		interpolator = GuiTransformInterpolator.FindByName(m_ToggleFov, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);		
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_SliderFov, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		// The slider is only animated while visible, so a slider hidden by the FOV toggle is not
		// moved.
		if(null != interpolator && m_SliderFov.IsVisible)
		{	
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_ButtonPhotoAlbum, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_ButtonShoot, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_ButtonAnimActions, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_ToggleCrossSection, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_ButtonCamera, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if( null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_Scroller, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_Background, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}	

		interpolator = GuiTransformInterpolator.FindByName(m_LabelCaption, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_CloseLiveBackground, PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(hide);
		}
	}

	private void OnPhotoStudioInputStart()
	{
		m_GuiHideTouch=true;
	}

	private void OnPhotoStudioInputEnd()
	{
		m_GuiHideTouch=false;

		// This holds only when OnUpdate has not marked the GUI hidden for this touch and no delay
		// is counting. The FOV toggle is then turned off, which hides the slider on the next
		// update.
		if(!m_GuiHidden && m_HideGuiTimer <= 0.0f && m_ShowGuiTimer <= 0.0f)
		{
			m_ToggleFov.Value = false;		
		}
	}

	private void OpenPhotoAlbum()
	{
		// Keeps the current FOV when the menu hides for the album.
		DisableResetFOV();
		
		// Falls back to the model's name when the bundle package name is empty.
		string packageName = model.AssetBundleInfo.PackageName.Length > 0 ? model.AssetBundleInfo.PackageName : model.name ;
		PhotoEditor.Instance.Show(true, Frontend, model.AssetBundleInfo.DisplayNameId, packageName);

		// Default state
		model.ResetToDefaultState();
		
		m_HintContest.IsVisible = false;
	}

	private void CloseLiveBackground()
	{
		SwitchToLiveBackground(false, false);
	}

	/// <summary>
	/// Turning on calls TurnOnLiveBackground only if it is not already on, while turning off always
	/// calls it. The close button and scroller stay disabled until the close button's transition
	/// finishes, and the scroller plays the opposite direction.
	/// </summary>
	public void SwitchToLiveBackground(bool liveBackgroundOn, bool immediately)
	{
		m_liveBackgroundOn = liveBackgroundOn;
		GuiTransformInterpolator interpolator = null;
		
		interpolator = GuiTransformInterpolator.FindByName(m_CloseLiveBackground, PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			// Both directions end in the same handler, which unsubscribes itself.
			interpolator.InterpolatorDone += OnSwitchToLiveBackgroundInterpolatorDone;
			interpolator.InterpolatorReverseDone += OnSwitchToLiveBackgroundInterpolatorDone;
			m_CloseLiveBackground.IsEnabled = false;
			m_Scroller.IsEnabled = false;
			interpolator.Play(liveBackgroundOn, immediately);
		}

		interpolator = GuiTransformInterpolator.FindByName(m_Scroller, PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
		if(null != interpolator)
		{
			interpolator.Play(!liveBackgroundOn, immediately);
		}

		if (liveBackgroundOn) {
			m_liveBackgroundLast = m_liveBackgroundOn;
			if (GameCamera.Instance && GameCamera.Instance.Background) {
				if (!GameCamera.Instance.Background.IsLiveBackgroundOn ()) {
					GameCamera.Instance.Background.TurnOnLiveBackground (liveBackgroundOn, false);
				} 
			}
		} else {
			if (GameCamera.Instance && GameCamera.Instance.Background) {
				GameCamera.Instance.Background.TurnOnLiveBackground (liveBackgroundOn, false);
			} 
		}

	}

	private void OnSwitchToLiveBackgroundInterpolatorDone(GuiTransformInterpolator interpolator)
	{
		interpolator.InterpolatorDone -= OnSwitchToLiveBackgroundInterpolatorDone;
		interpolator.InterpolatorReverseDone -= OnSwitchToLiveBackgroundInterpolatorDone;

		m_CloseLiveBackground.IsEnabled = true;
		m_Scroller.IsEnabled = true;
		// Clears the scroller's selection once the transition ends.
		m_Scroller.Selection = -1;
	}

	private void ShootPhoto()
	{
		// Both stay disabled until ResetPhotoAnimation, after the animation or when the menu
		// hides.
		m_ButtonShoot.IsEnabled = false;
		m_ButtonPhotoAlbum.IsEnabled = false;
		PhotoStudio.Instance.CreatePhoto(m_Flash, Frontend);
		m_FirstPhotoTaken = true;
		m_HintContest.IsVisible = false;
	}

	private void ResetZoom()
	{
		sliderValue = 0.5f;
		// Besides recentring the slider, this asks the camera to reset pan and zoom through
		// blackboard flags.
		m_BlackBoard.Desire.ResetPan = true;
		m_BlackBoard.Desire.ResetZoom = true;
	}

	public void DisableResetFOV()
	{
		m_CanResetFov = false;
	}

	private void OnPhotoRenderTargetIsReady(Texture texture)
	{		
		// A fresh copy per photo, so setting the texture leaves the original material unchanged.
		m_CapturedPhotoImage.Material = new Material(m_OriginalCapturedPhotoMat);
		m_CapturedPhotoImage.Material.SetTexture("_MainTex", texture);
		m_CapturedPhotoImage.Mapping = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

		Rect tmp = m_CapturedPhotoImage.GuiTransform.LocalPosition;
		// Centres the image on the canvas; for example, a 1280×720 canvas gives a centre of (640,
		// 360).
		tmp.center = Frontend.Canvas.Size / 2.0f;
		m_CapturedPhotoImage.GuiTransform.LocalPosition = tmp;
		
		m_CapturedPhotoImage.IsVisible = true;
		m_CapturedPhotoImage.FadeAlpha = 1.0f;
	}

	IEnumerator PlayNewPhotoAnim()
	{
		// Animates the image toward the album button's centre, with a target scale of 5% of its
		// own scale.
		m_HiddingImageAnimation.Start(		m_ButtonPhotoAlbum.GuiTransform.LocalPosition.center,
											m_CapturedPhotoImage.GuiTransform.LocalScale * 0.05f, 
											-170.0f, 
											m_CapturedPhotoImage.GuiTransform.LocalScale );

		// The coroutine waits out the full animation before restoring state.
		yield return new WaitForSeconds(m_HiddingImageAnimation.TotalDuration);

		ResetPhotoAnimation();
		RefreshPhotosCounter();		
		// After the animation PhotoStudio is deactivated, and the contest hint reflects whether a
		// contest is active.
		PhotoStudio.Instance.gameObject.SetActive(false);
		
		m_HintContest.IsVisible = Contest.Instance.IsActiveNow;
	}

	private void ResetPhotoAnimation()
	{
		m_CapturedPhotoImage.IsVisible = false;
		m_CapturedPhotoImage.Material = m_OriginalCapturedPhotoMat;

		m_ButtonShoot.IsEnabled = true;
		m_ButtonPhotoAlbum.IsEnabled = true;
	}

	protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
	{
		// Before WaitForTakePhoto the shoot hint shows until the first photo is taken. From then
		// on it is hidden and the close-inventory button is shown.
		if (progress < Tutorial.E_Progress.WaitForTakePhoto)
		{
			if(m_FirstPhotoTaken)
			{
				m_ShootHint.IsVisible = false;
			}
			else
			{
				m_ShootHint.IsVisible = true;			
			}
		}
		else
		{
			m_ButtonCloseInventory.IsVisible = true;
			m_ShootHint.IsVisible = false;
		}
	}

	private void OnCameraChanged(Camera camera)
	{
		SetCameraAlign(Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign);
	}

	private void OnCameraClicked(GuiButton button)
    {
        // Steps to the next orbit and wraps to the start. With 3 orbits, index -1 becomes 0 and
        // shows "1/3", and index 2 wraps to 0.
        Player.Instance.BlackBoard.Desire.OrbitCamera.PredefinedOrbit = m_OrbitIndexer < (m_PhotoOrbits.Count - 1) ? m_PhotoOrbits[m_OrbitIndexer += 1] : m_OrbitIndexer >= (m_PhotoOrbits.Count - 1) ? m_PhotoOrbits[m_OrbitIndexer = 0] : new OrbitData() ;
		m_ButtonCamera.Text = string.Format("{0}/{1}",(m_OrbitIndexer + 1), m_PhotoOrbits.Count);
		SetCameraAlign(E_CameraAlign.Predefined);
	}

	private void SetCameraAlign(E_CameraAlign align)
	{
		Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign = align;
		// Leaving Predefined steps the index back so the next press returns to the same orbit: 1
		// becomes 0, then a press gives 1 again; 0 becomes -1.
		if(align != E_CameraAlign.Predefined && m_LastAlign == E_CameraAlign.Predefined)
		{
			m_OrbitIndexer = m_OrbitIndexer >= 0 ? m_OrbitIndexer -= 1 : INVALID_INDEX;
			m_ButtonCamera.Text = string.Empty;
		}
		m_LastAlign = align;
	}

	private void OnSettingsChanged()
	{
		CheckPredefinedOrbitsFromSettings();
	}

	private void CheckPredefinedOrbitsFromSettings()
	{
		// Cleared first, so every early return leaves no orbits and the camera button hidden on
		// the next OnVisible.
		m_PhotoOrbits.Clear();
		m_OrbitIndexer = INVALID_INDEX;

		if(!GameSettings.IsSynchronized || model == null || model.AssetBundleInfo == null)
		{
			return;
		}
		//Get out if model is empty
		bool modelIsEmpty = model.WorkGroup != null ? model.WorkGroup.empty : true;
		int setCount = GameSettings.Gameplay.Orbits.Length;
		if(modelIsEmpty || setCount <= 0 /*Empty settings*/)
		{
			return;
		}
		
		GameplaySettings.OrbitSpec[] orbitSettings = GameSettings.Gameplay.Orbits;

		// get specific model
		GameplaySettings.OrbitSpec modelSettings = System.Array.Find(orbitSettings,delegate(GameplaySettings.OrbitSpec item) 
		                                                             {return (!string.IsNullOrEmpty(item.SupportedModel) && item.SupportedModel == model.AssetBundleInfo.PackageName ) ;});
		if( string.IsNullOrEmpty(modelSettings.SupportedModel) ||  modelSettings.Data == null || modelSettings.Data.Length <= 0 /*Empty settings for specific model*/)
		{
			return;
		}

		// save valid orbits
		for(int index = 0; index < modelSettings.Data.Length; ++index)
		{
			// An orbit is kept only when its Single array holds at least two values.
			if(modelSettings.Data[index].Single!= null && modelSettings.Data[index].Single.Length >= 2)
			{
				m_PhotoOrbits.Add(modelSettings.Data[index]);
			}
		}
	}
}

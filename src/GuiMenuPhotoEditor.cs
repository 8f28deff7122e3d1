/*
 * Photo editor and director menu driven by a six-value state enum: Browse and Manage show the
 * director group, while Detail, Effects, Borders and Fullscreen show the editor group. ChangeState
 * is the one place that sets group visibility, hides the effect and border inventories, runs the
 * entry work for each state and records the previous state. The back, done and fullscreen buttons
 * and the escape key all lead to ButtonBack, which steps one state back. Fullscreen is left
 * through a reverse animation whose completion event restores the state before it. Sharing reports
 * progress on three achievements.
 */
using System;
using UnityEngine;

public class GuiMenuPhotoEditor : GuiMenu
{
    [HideInInspector] public GuiImage m_PictureImage;
    [HideInInspector] public GuiScroller m_EditedPhotoGroup;
    /// <summary>
    /// Captured once in OnInitialize from the edited photo group's local position.
    /// </summary>
    [HideInInspector] public Rect m_OriginalPositionRect;
    [HideInInspector] public GuiGroup m_PhotoEditorGroup;
    [HideInInspector] public GuiGroup m_PhotoDirectorGroup;

    /// <summary>
    /// Text IDs for the director caption in the Browse and Manage states respectively.
    /// </summary>
    const int BROWSE_PHOTOS_CAPTION = 1052;
    const int DELETE_PHOTOS_CAPTION = 1053;

    GuiButton m_ButtonFullscreen;
    GuiImage m_ImageFullscreen;
    GuiImage m_ImageFullscreen43;
    GuiButton m_ButtonManage;
    GuiButton m_ButtonManageDone;
    GuiButton m_ButtonShare;
    GuiButton m_ButtonEffects;
    GuiButton m_ButtonBorders;
    GuiImage m_HintContest;
    GuiText m_ModelNameCaption;
    GuiText m_CaptionDirector;

    GuiGroup m_EditButtonsGroup;
    GuiGroup m_EditEffectsGroup;
    public GuiGroup m_MainButtonsGroup;
    GuiGroup m_ManageDoneGroup;
    GuiImage m_ManageDoneFade;
    GuiGroup m_HideGui;

    E_PhotoEditorState m_State;
    /// <summary>
    /// Starts as Detail and is overwritten at the end of every ChangeState; the fullscreen
    /// reverse-animation handler returns to it.
    /// </summary>
    E_PhotoEditorState m_PreviousState = E_PhotoEditorState.Detail;

    GuiPhotoBorderInventory m_PhotoBordersInventory;
    GuiPhotoEffectsInventory m_PhotoEffectsInventory;
    GuiPhotoEditorPhotosInventory m_PhotoEditorPhotosInventory;

    GuiTransformInterpolator m_MainButtonsAnim;
    GuiTransformInterpolator m_ManageDoneButtonsAnim;
    GuiTransformInterpolator m_FullScreenZoomAnim;
    GuiTransformInterpolator m_FullScreenMoveAnim;

    /// <summary>
    /// Exposes whether the menu is currently in the Manage state.
    /// </summary>
    public bool tapToDeletePhoto
    {
        get { return m_State == E_PhotoEditorState.Manage; }
    }

    public GuiPhotoEffectsInventory photoEffectsInventory
    {
        get { return m_PhotoEffectsInventory; }
    }

    public GuiPhotoBorderInventory photoBorderInventory
    {
        get { return m_PhotoBordersInventory; }
    }
    /// <summary>
    /// Calls tishi.ti.tishi2 on the frame the escape key is released.
    /// </summary>
    void UpDate()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            tishi.ti.tishi2();
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Everything under HideGui, including the back button, is hidden in Fullscreen by
        // ChangeState.
        m_HideGui = GetChild<GuiGroup>("HideGui");
        m_buttonBack = GetChild<GuiButton>("/HideGui/CloseButton", true);

        m_EditedPhotoGroup = GetChild<GuiScroller>("EditedPhotoGroup");
        m_ButtonManage = GetChild<GuiButton>("button_Manage");
        m_ButtonManageDone = GetChild<GuiButton>("button_Done");
        m_ButtonEffects = GetChild<GuiButton>("button_Effects");
        m_ButtonBorders = GetChild<GuiButton>("button_Frames");
        m_ButtonShare = GetChild<GuiButton>("button_Share");
        m_HintContest = m_ButtonShare.GetChild<GuiImage>("HintContest");
        m_ButtonFullscreen = GetChild<GuiButton>("ButtonFullscreen");
        m_ImageFullscreen = GetChild<GuiImage>("ImageFullscreen");
        m_ImageFullscreen43 = GetChild<GuiImage>("ImageFullscreen43");
        m_ModelNameCaption = GetChild<GuiText>("Caption");
        m_CaptionDirector = GetChild<GuiText>("CaptionDirector");

        m_PhotoEditorGroup = GetChild<GuiGroup>("PhotoEditor");
        m_PhotoDirectorGroup = GetChild<GuiGroup>("PhotoDirector");

        m_MainButtonsGroup = GetChild<GuiGroup>("PhotoDirector/MainButtonsGroup");
        m_ManageDoneGroup = GetChild<GuiGroup>("PhotoDirector/DoneGroup/Group");
        m_ManageDoneFade = GetChild<GuiImage>("PhotoDirector/DoneGroup/Fade");
        m_EditButtonsGroup = GetChild<GuiGroup>("PhotoEditor/MainButtonsGroup");
        m_EditEffectsGroup = GetChild<GuiGroup>("PhotoEditor/EditGroup");

        // Both button groups use interpolators with the same name; the fullscreen button has
        // separate scale and move interpolators, which PlayFullscreenShowAnim drives together.
        m_MainButtonsAnim = GuiTransformInterpolator.FindByName(m_MainButtonsGroup, "DoPrdeleAZ5");
        m_ManageDoneButtonsAnim = GuiTransformInterpolator.FindByName(m_ManageDoneGroup, "DoPrdeleAZ5");
        m_FullScreenZoomAnim = GuiTransformInterpolator.FindByName(m_ButtonFullscreen, "ScaleIn");
        m_FullScreenMoveAnim = GuiTransformInterpolator.FindByName(m_ButtonFullscreen, "MoveIn");

        // Starts in the director layout; OnVisible then forces Browse through ChangeState.
        m_PhotoEditorGroup.IsVisible = false;
        m_PhotoDirectorGroup.IsVisible = true;

        m_OriginalPositionRect = m_EditedPhotoGroup.GuiTransform.LocalPosition;

        // Released is assigned rather than added to, so each button ends up with only this
        // handler. Back, Done and the fullscreen button all share ButtonBack, which chooses its
        // step from the current state.
        m_buttonBack.Released = delegate(GuiButton button) { ButtonBack(); };
        m_ButtonManage.Released = delegate(GuiButton button) { ButtonManagePhotos(); };
        m_ButtonManageDone.Released = delegate(GuiButton button) { ButtonBack(); };
        m_ButtonFullscreen.Released = delegate (GuiButton button) { ButtonBack(); };
        m_ButtonEffects.Released = delegate(GuiButton button) { ButtonEffects(); };
        m_ButtonBorders.Released = delegate(GuiButton button) { ButtonBorders(); };
        m_ButtonShare.Released = delegate(GuiButton button) { ButtonShare(); };

        // When the fullscreen zoom finishes playing in reverse, the state recorded before entering
        // Fullscreen is restored; ButtonBack starts that reverse play.
        m_FullScreenZoomAnim.InterpolatorReverseDone += delegate(GuiTransformInterpolator interpolator)
        {
            ChangeState(m_PreviousState);
        };

        // As with the other two inventories, inactive children are included, and only the first
        // match is kept and initialized.
        var cBorderInventory = GetComponentsInChildren<GuiPhotoBorderInventory>(true);
        m_PhotoBordersInventory = cBorderInventory.Length > 0 ? cBorderInventory[0] : null;
        if (null != m_PhotoBordersInventory)
            m_PhotoBordersInventory.OnInitialize();

        var cEffectsInventory = GetComponentsInChildren<GuiPhotoEffectsInventory>(true);
        m_PhotoEffectsInventory = cEffectsInventory.Length > 0 ? cEffectsInventory[0] : null;
        if (null != m_PhotoEffectsInventory)
            m_PhotoEffectsInventory.OnInitialize();

        var cEditorInventory = GetComponentsInChildren<GuiPhotoEditorPhotosInventory>(true);
        m_PhotoEditorPhotosInventory = cEditorInventory.Length > 0 ? cEditorInventory[0] : null;
        if (null != m_PhotoEditorPhotosInventory)
            m_PhotoEditorPhotosInventory.OnInitialize();

        PhotoEditor.Instance.ShowPhotoEditor += OnShowPhotoEditor;

        // Set directly without ChangeState, so no visibility or animation work runs here.
        m_State = E_PhotoEditorState.Browse;
    }

    protected override void OnDeinitialize()
    {
        if (null != PhotoEditor.Instance)
            PhotoEditor.Instance.ShowPhotoEditor -= OnShowPhotoEditor;
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        // With initOnly true, the first showing only initializes the done-buttons animation and
        // plays it once with the second Play argument true; later showings do nothing here.
        PlayManageDoneButtonsHidingAnim(false, true);
        ChangeState(E_PhotoEditorState.Browse);
        // The contest hint on the Share button reflects whether a contest is active at the moment
        // the menu appears.
        m_HintContest.IsVisible = Contest.Instance.IsActiveNow;
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override bool OnEscape()
    {
        // Only a key-up event steps back and reports escape as handled; any other event type
        // returns false.
        if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
        {
            ButtonBack();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ShowFullscreenImage(ItemPhoto item)
    {
        // Width over height as a float; below 1.5 the photo goes to the 4:3 image, otherwise to
        // the wide one. Example: 1024x768 gives 1.33 and uses the 4:3 image, while 1920x1080 gives
        // 1.78 and uses the wide image. Exactly one image keeps a material, and ChangeState shows
        // only the one that has a material.
        float scale = (float) item.textureFull.width / item.textureFull.height;
        if (scale < 1.5f)
        {
            m_ImageFullscreen.Material = null;
            m_ImageFullscreen43.Material = item.materialRender;
        }
        else
        {
            m_ImageFullscreen.Material = item.materialRender;
            m_ImageFullscreen43.Material = null;
        }
        ChangeState(E_PhotoEditorState.Fullscreen);
    }

    public void ShowPhotoEdit(int item)
    {
        // Invoking Scrolled by hand lets the scroller's listeners react to this programmatic
        // selection; it is null-checked because it may have no subscribers.
        m_EditedPhotoGroup.SetSelection(item, false, true);
        if (m_EditedPhotoGroup.Scrolled != null)
            m_EditedPhotoGroup.Scrolled();
        ChangeState(E_PhotoEditorState.Detail);
    }

    public void AllPhotosDeleted()
    {
        // In the hub scene the whole editor is closed; elsewhere the menu drops back to browsing.
        if (Application.loadedLevelName == "hub")
        {
            PhotoEditor.Instance.Show(false, Frontend, 0, string.Empty);
        }
        else
        {
            ChangeState(E_PhotoEditorState.Browse);
        }
    }

    /// <summary>
    /// Repeats the entry work of the Effects or Borders state without changing state, re-rendering
    /// the icons and reselecting the current id; other states need nothing here.
    /// </summary>
    public void RefreshState()
    {
        switch (m_State)
        {
            case E_PhotoEditorState.Effects:
                PhotoEditor.Instance.RenderEffectIcons();
                m_PhotoEffectsInventory.Show(true);
                m_PhotoEffectsInventory.SelectScrollerItemByEffectId(PhotoEditor.Instance.selectedPhotoEffectId);
                break;
            case E_PhotoEditorState.Borders:
                PhotoEditor.Instance.RenderBorderIcons();
                m_PhotoBordersInventory.Show(true);
                m_PhotoBordersInventory.SelectScrollerItemByBorderId(PhotoEditor.Instance.selectedPhotoBorderId);
                break;

            default:
                break;
        }
    }

    void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
    {
        // Both edit inventories are hidden on every show or hide event; only the photo inventory
        // takes the show flag and package name.
        m_ModelNameCaption.TextID = modelNameId;
        m_PhotoEditorPhotosInventory.Show(show, packageName);
        m_PhotoEffectsInventory.Show(false);
        m_PhotoBordersInventory.Show(false);
    }

    void ChangeState(E_PhotoEditorState newState)
    {
        // Every visibility flag is derived from newState alone, before the switch, so entering any
        // state gives the same layout no matter which state came before.
        m_buttonBack.IsVisible = !(newState == E_PhotoEditorState.Fullscreen);
        m_EditButtonsGroup.IsVisible = (newState == E_PhotoEditorState.Detail);
        m_EditEffectsGroup.IsVisible =
            ((newState == E_PhotoEditorState.Borders) || (newState == E_PhotoEditorState.Effects));
        m_ButtonFullscreen.IsVisible = (newState == E_PhotoEditorState.Fullscreen);
        m_ImageFullscreen.IsVisible = (newState == E_PhotoEditorState.Fullscreen) &&
                                      (null != m_ImageFullscreen.Material);
        m_ImageFullscreen43.IsVisible = (newState == E_PhotoEditorState.Fullscreen) &&
                                      (null != m_ImageFullscreen43.Material);
        m_HideGui.IsVisible = !(newState == E_PhotoEditorState.Fullscreen);

        m_PhotoEditorGroup.IsVisible = (newState == E_PhotoEditorState.Borders) || (newState == E_PhotoEditorState.Effects) ||
                                       (newState == E_PhotoEditorState.Detail) || (newState == E_PhotoEditorState.Fullscreen);
        m_PhotoDirectorGroup.IsVisible = (newState == E_PhotoEditorState.Manage) || (newState == E_PhotoEditorState.Browse);

        // Both inventories are hidden first; the Effects and Borders cases turn their own one back
        // on.
        m_PhotoEffectsInventory.Show(false);
        m_PhotoBordersInventory.Show(false);
    
        switch (newState)
        {
            case E_PhotoEditorState.Browse:
                // The cases compare against m_State, which still holds the old state here.
                if (m_State == E_PhotoEditorState.Manage)
                {
                    // Leaving Manage plays both button animations in the opposite direction to
                    // entering Manage, and hides the fade.
                    PlayMainButtonsHidingAnim(true);
                    PlayManageDoneButtonsHidingAnim(false, false);
                    m_ManageDoneFade.IsVisible = false;
                    m_PhotoEditorPhotosInventory.scrollerGrid.SetSelection(m_PhotoEditorPhotosInventory.scrollerGrid.Selection, true);
                }
                // Leaving Detail saves the edited thumbnail before the selection below is cleared.
                if (m_State == E_PhotoEditorState.Detail)
                {
                    UpdatePhotoThumbnail();
                }
                // Browse clears the selected photo, border and effect.
                PhotoEditor.Instance.selectedItemPhoto = null;
                PhotoEditor.Instance.selectedPhotoBorder = null;
                PhotoEditor.Instance.selectedPhotoEffect = null;
                m_CaptionDirector.TextID = BROWSE_PHOTOS_CAPTION;
                break;

            case E_PhotoEditorState.Manage:
                m_PhotoEditorPhotosInventory.scrollerGrid.SetSelection(m_PhotoEditorPhotosInventory.scrollerGrid.Selection, true);
                m_ManageDoneFade.IsVisible = true;
                PlayMainButtonsHidingAnim(false);
                PlayManageDoneButtonsHidingAnim(true, false);
                m_CaptionDirector.TextID = DELETE_PHOTOS_CAPTION;
                break;

            case E_PhotoEditorState.Detail:
                break;

            case E_PhotoEditorState.Effects:
                // Icons are rendered before the inventory is shown, and the current effect is then
                // selected in its scroller.
                PhotoEditor.Instance.RenderEffectIcons();
                m_PhotoEffectsInventory.Show(true);
                m_PhotoEffectsInventory.SelectScrollerItemByEffectId(PhotoEditor.Instance.selectedPhotoEffectId);

                break;

            case E_PhotoEditorState.Borders:
                PhotoEditor.Instance.RenderBorderIcons();
                m_PhotoBordersInventory.Show(true);
                m_PhotoBordersInventory.SelectScrollerItemByBorderId(PhotoEditor.Instance.selectedPhotoBorderId);
                break;

            case E_PhotoEditorState.Fullscreen:
                // Only the forward fullscreen animation is played here; the reverse one is started
                // from ButtonBack.
                PlayFullscreenShowAnim(false);
                break;
        }
        // Kept after the switch so the cases above see the old state; m_PreviousState is where the
        // fullscreen exit returns.
        m_PreviousState = m_State;
        m_State = newState;
    }

    void PlayMainButtonsHidingAnim(bool reverse)
    {
        // The interpolator is initialized on first use.
        if (!m_MainButtonsAnim.initialized)
        {
            m_MainButtonsAnim.Initialize();
        }
        m_MainButtonsAnim.Play(reverse, false);
    }

    void PlayManageDoneButtonsHidingAnim(bool reverse, bool initOnly = false)
    {
        // The first call initializes the animation and plays it once with the second argument
        // true, before the normal play; initOnly stops after that setup.
        if (!m_ManageDoneButtonsAnim.initialized)
        {
            m_ManageDoneButtonsAnim.Initialize();
            m_ManageDoneButtonsAnim.Play(reverse, true);
        }
        if (!initOnly)
            m_ManageDoneButtonsAnim.Play(reverse, false);
    }

    void PlayFullscreenShowAnim(bool reverse)
    {
        if (!m_FullScreenZoomAnim.initialized)
        {
            m_FullScreenZoomAnim.Initialize();
        }

        if (!m_FullScreenMoveAnim.initialized)
        {
            // On first use, the move target is the fullscreen button's rect re-centred on the
            // edited photo group's centre; it is computed only once.
            m_FullScreenMoveAnim.Initialize();
            Rect targetButtonPosition = m_ButtonFullscreen.GuiTransform.LocalPosition;
            targetButtonPosition.center = m_EditedPhotoGroup.GuiTransform.LocalPosition.center;
            m_FullScreenMoveAnim.SetTargetPos(targetButtonPosition);
        }

        // The move interpolator is always played with the flag opposite to the zoom
        // interpolator's.
        m_FullScreenZoomAnim.Play(reverse, false);
        m_FullScreenMoveAnim.Play(!reverse , false);
    }

    void UpdatePhotoThumbnail()
    {
        // Does nothing when no photo is selected. The thumbnail is upgraded and saved before the
        // full-size material and texture references on the item are cleared.
        ItemPhoto selectedItemPhoto = PhotoEditor.Instance.selectedItemPhoto;
        if (null == selectedItemPhoto)
            return;

        selectedItemPhoto.UpgradeAndSaveThumbnail();
   
        selectedItemPhoto.materialFull = null;
        selectedItemPhoto.textureFull = null;
    }

    void ButtonPicture()
    {
        // Opens the selected photo fullscreen, or does nothing when none is selected.
        ItemPhoto photo = PhotoEditor.Instance.selectedItemPhoto;
        if (null != photo)
            ShowFullscreenImage(photo);
    }

    void ButtonEffects()
    {
        ChangeState(E_PhotoEditorState.Effects);
    }

    void ButtonBorders()
    {
        ChangeState(E_PhotoEditorState.Borders);
    }

    void ButtonBack()
    {
        // Browse closes the editor, Manage and Detail return to Browse, Effects and Borders return
        // to Detail, and Fullscreen starts the reverse animation whose completion handler changes
        // the state.
        switch (m_State)
        {
            case E_PhotoEditorState.Browse:
                PhotoEditor.Instance.Show(false, Frontend, 0, string.Empty);
                break;
            case E_PhotoEditorState.Manage:
                ChangeState(E_PhotoEditorState.Browse);
                break;
            case E_PhotoEditorState.Detail:
                ChangeState(E_PhotoEditorState.Browse);
                break;
            case E_PhotoEditorState.Effects:
                ChangeState(E_PhotoEditorState.Detail);
                break;
            case E_PhotoEditorState.Borders:
                ChangeState(E_PhotoEditorState.Detail);
                break;
            case E_PhotoEditorState.Fullscreen:
                PlayFullscreenShowAnim(true);
                break;
        }
        // Runs after every branch, including the close from Browse.
        tishi.ti.tishi2();
    }

    void ButtonShare()
    {
        // Achievements are processed right after the share popup is pushed, without waiting for
        // its result.
        Frontend.PushView<GuiViewPopupShare>();
        ProcessAchievements();
    }

    void ProcessAchievements()
    {
        // Each achievement is reported only while it is still locked.
        if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.SharePhoto))
        {
            GameAchievements.Instance.ReportAchievement(E_AchievementID.SharePhoto, 100.0f, Frontend, true);
        }

        // Progress rises by 5 per call, so from 0 twenty calls reach 100, the value reported for
        // the single-share achievement; the hundred-photo one rises by 1 per call, so 100 calls
        // reach 100.
        float num = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.ShareTwentyPhotos);
        num += 5.0f;
        if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.ShareTwentyPhotos))
        {
            GameAchievements.Instance.ReportAchievement(E_AchievementID.ShareTwentyPhotos, num, Frontend, true);
        }

        float num2 = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.ShareHundredPhotos);
        num2++;
        if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.ShareHundredPhotos))
        {
            GameAchievements.Instance.ReportAchievement(E_AchievementID.ShareHundredPhotos, num2, Frontend, true);
        }
    }

    void ButtonManagePhotos()
    {
        ChangeState(E_PhotoEditorState.Manage);
    }

    /// <summary>
    /// Unity accepts this focus message as a coroutine. After waiting for the end of the frame,
    /// regaining focus refreshes the photo inventory, re-renders the border and effect icons, and
    /// re-applies the selected photo's effect and border ids.
    /// </summary>
    System.Collections.IEnumerator OnApplicationFocus(bool focus)
    {
        yield return new WaitForEndOfFrame();
        if (focus)
        {
            m_PhotoEditorPhotosInventory.RefreshState();
            PhotoEditor.Instance.RenderBorderIcons();
            PhotoEditor.Instance.RenderEffectIcons();
            var item = PhotoEditor.Instance.selectedItemPhoto;
            if (item != null)
            {
                item.SetDesiredEffect(item.effectId);
                item.SetDesiredBorder(item.borderId);
            }
        }
    }

    /// <summary>
    /// Browse and Manage belong to the director group; Detail, Effects, Borders and Fullscreen
    /// belong to the editor group.
    /// </summary>
    enum E_PhotoEditorState
    {
        Browse,
        Manage,
        Detail,
        Effects,
        Borders,
        Fullscreen
    }
}

/*
 * Drives the sticker shop menu, where the player adds stickers to the StickerShop workbench, picks
 * placed stickers by tapping, recolors them and clears or realigns the camera. OnInitialize caches
 * child widgets and subscribes to their events. OnOpen then adds subscriptions to shop, paint and
 * camera events that last until OnClosed, so it relies on OnInitialize having run. Inventory
 * selection and dragging go through Select, which adds or modifies a workbench sticker and shows
 * the gizmo. A short tap starts PickSticker_Coroutine, which binds the gizmo to an existing
 * sticker. Shared flags track whether the controls and the color panels are shown; each animated
 * show or hide of the color panels recomputes the gizmo's horizontal boundaries.
 */
using System;
using System.Collections;
using static Model;
using UnityEngine;

public sealed class GuiMenuStickerShop : GuiMenu
{
    GuiStickerCategories m_StickerCategories;
    GuiStickersInventory m_StickerInventory;

    GuiPaintCategories m_ColorCategories;
    GuiPaintsInventory m_ColorInventory;

    /// <summary>
    /// A StickerId of -1 is used throughout to detach the gizmo from any workbench sticker.
    /// </summary>
    GuiStickerGizmo m_Gizmo; // currently edited sticker
    GuiButtonHidingLabel m_ButtonClear;
    GuiButtonHidingLabel m_ButtonCamera;

    GuiToggle m_ToggleColors;
    GuiButton m_HintColors;
    GuiImage m_CurrentColor;
    /// <summary>
    /// Holds the interpolators of the color categories and the color inventory, which
    /// SetVisiblityOfColors plays together; a panel without the component leaves a null entry,
    /// which is skipped.
    /// </summary>
    GuiTransformInterpolator[] m_ColorAnimations;

    bool m_ControlsVisible = true;
    bool m_ColorsVisible = true;
    bool m_CameraInputDisabled = false;

    /// <summary>
    /// Set only by OnColorChanged and given to Workbench.Add for each new sticker, so it stays null
    /// until the first PaintChanged event.
    /// </summary>
    Paint m_CurrentPaint= null;

    public GuiMenuStickerShop ()
    {
    }

    protected override void OnInitialize ()
    {
        base.OnInitialize ();

        GameObject gameObject = base.gameObject;

        // Passing true includes inactive children, so widgets that start hidden are still found.
        m_StickerCategories   = gameObject.GetComponentInChildren<GuiStickerCategories>(true);
        m_StickerInventory    = gameObject.GetComponentInChildren<GuiStickersInventory>(true);

        m_ColorCategories   = gameObject.GetComponentInChildren<GuiPaintCategories>(true);
        m_ColorInventory    = gameObject.GetComponentInChildren<GuiPaintsInventory>(true);

        m_Gizmo             = GetChild<GuiStickerGizmo>(true);
        m_ButtonClear       = GetChild<GuiButtonHidingLabel>("button_Clear", true);
        m_ButtonCamera      = GetChild<GuiButtonHidingLabel>("button_Camera", true);
        m_ToggleColors      = GetChild<GuiToggle>("scroller_PaintsInventory/toggle_Show", true);
        // The hint and the current-color image are looked up relative to the toggle rather than to
        // the menu.
        m_HintColors        = m_ToggleColors.GetChild<GuiButton>("/Hint", true);
        m_CurrentColor      = m_ToggleColors.GetChild<GuiImage>("Image", true);

        m_ColorAnimations = new GuiTransformInterpolator[] {
            m_ColorCategories.GetComponent<GuiTransformInterpolator>(),
            m_ColorInventory.GetComponent<GuiTransformInterpolator>(),
        };

        Frontend.Canvas.LayoutChanged += OnLayoutChanged;
        m_StickerCategories.SelectionChanged += OnStickerCategorySelected;
        m_StickerInventory.SelectionChanged += OnStickerSelected;
        m_StickerInventory.Dragging += OnStickerDragging;
        m_Gizmo.EditationFinished += OnEditationFinished;
        m_ToggleColors.ValueChanged += OnToggleColors;
        m_HintColors.Released += this.OnHintColorsClicked;
        m_ButtonClear.Released += OnClearClicked;
        m_ButtonCamera.Released += OnCameraClicked;

        // The child widgets are initialized after the handlers are attached, so any selection
        // events they raise while initializing already reach this menu.
        m_StickerCategories.OnInitialize();
        m_StickerInventory.OnInitialize();
        m_ColorInventory.OnInitialize();
        m_ColorCategories.OnInitialize();

        m_Gizmo.IsVisible = false;
        m_HintColors.IsVisible = false;
    }

    /// <summary>
    /// Each unsubscribe is guarded by a null check, so teardown also works when initialization
    /// stopped early or the frontend is already gone.
    /// </summary>
    protected override void OnDeinitialize ()
    {
        if (Frontend != null && Frontend.Canvas != null)
        {
            Frontend.Canvas.LayoutChanged -= OnLayoutChanged;
        }

        if (m_StickerCategories != null)
        {
            m_StickerCategories.SelectionChanged -= OnStickerCategorySelected;
        }

        if (m_StickerInventory != null)
        {
            m_StickerInventory.SelectionChanged -= OnStickerSelected;
            m_StickerInventory.Dragging -= OnStickerDragging;
        }

        if (m_Gizmo != null)
        {
            m_Gizmo.EditationFinished -= OnEditationFinished;
        }

        if (m_ButtonClear != null)
        {
            m_ButtonClear.Released -= OnClearClicked;
        }

        if (m_ButtonCamera != null)
        {
            m_ButtonCamera.Released -= OnCameraClicked;
        }

        if (m_ToggleColors != null)
        {
            m_ToggleColors.ValueChanged -= OnToggleColors;
        }

        if (m_HintColors != null)
        {
            m_HintColors.Released -= OnHintColorsClicked;
        }

        m_StickerCategories = null;
        m_StickerInventory = null;
        m_ColorCategories = null;
        m_ColorInventory = null;
        m_Gizmo = null;
        m_ButtonClear = null;

        base.OnDeinitialize ();
    }

    protected override void OnOpen ()
    {
        base.OnOpen ();

        StickerShop.StickersLoaded += OnStickersLoaded;
        Game.Instance.PaintChanged += OnColorChanged;
        GameCamera.Instance.CameraTransformUpdate += OnWorldCameraChanged;

        // Passing true for immediately replays the animations even when the stored state already
        // matches, so the panels snap to the toggle's value on every open.
        m_ColorInventory.Show(true);
        m_ColorCategories.Show(true);

        SetVisiblityOfColors(m_ToggleColors.Value, true);
        m_ColorCategories.SetDefaultCategoryAndColor();

        // During the tutorial the close button stays hidden until the progress reaches
        // AfterStickered.
        if (tutorial.inProgress == true)
        {
            m_StickerInventory.CloseButton.IsVisible = (tutorial.progress >= Tutorial.E_Progress.AfterStickered);
        }
    }

    protected override void OnClosed ()
    {
        // Drops a boundary update that SetVisiblityOfColors may still have scheduled through
        // Invoke.
        this.CancelInvoke("SetGizmoBoundaries");

        StickerShop.StickersLoaded -= OnStickersLoaded;

        if (Game.Instance != null)
        {
            Game.Instance.PaintChanged -= OnColorChanged;
        }

        if (GameCamera.Instance != null)
        {
            GameCamera.Instance.CameraTransformUpdate -= OnWorldCameraChanged;
        }

        m_ButtonClear.TextID = 0;

        m_HintColors.IsVisible = false;

        m_ColorInventory.Show(false);
        m_ColorCategories.Show(false);

        base.OnClosed ();
    }

    protected override bool OnEscape ()
    {
        // Escape is allowed only as far as the tutorial check permits, using the same
        // AfterStickered step that gates the close button.
        return CanBeClosedBasedUponTutorial(Tutorial.E_Progress.AfterStickered);
    }

    protected override void OnVisible ()
    {
        base.OnVisible ();

        UpdateClearButton(false);
        UpdateCameraButton();
        SetVisiblityOfControls(true, false);

        // trigger the pick hint only in case instant tutorial is not in progress
        if( tutorial.inProgress == false ) {
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(1320, false, StaticHint.E_HintPriority.Low);
        }
    }

    protected override void OnHidden ()
    {
        // Stopping coroutines can interrupt AlignCamera_Coroutine before it enables input again,
        // so the flag is checked to restore InputManager.Enabled.
        StopAllCoroutines ();
        if (m_CameraInputDisabled == true)
        {
            m_CameraInputDisabled = false;
            InputManager.Enabled = true;
        }
        SetVisiblityOfControls (false, false);
        base.OnHidden ();
    }

    /// <summary>
    /// Handles only touches not yet used, from finger id 0, and ignores them during the few frames
    /// in which InputDisabled is true.
    /// </summary>
    protected override void OnHandleEvent ()
    {
        base.OnHandleEvent ();

        if (GuiEvent.Current.Used)
        {
            return;
        }

        if (GuiEvent.Current.InputEvent.Kind != E_EventKind.Touch)
        {
            return;
        }

        if (InputDisabled() == true)
        {
            return;
        }

        TouchEvent touch = (TouchEvent)GuiEvent.Current.InputEvent;

        if (touch.Id != 0)
        {
            return;
        }

        bool accept = false;

        switch (GuiEvent.Current.EventType)
        {
        case GuiEvent.Type.TouchBegin:
            StopCoroutine(PickSticker_Coroutine(Vector2.zero));
            accept = true;
            break;

        case GuiEvent.Type.TouchEnd:
            {
                // A touch counts as a tap if it moves at most 1% of the screen width, but never
                // less than 4, and lasts at most 0.4 seconds; on a 1920 wide screen that gives
                // 19.2, on a 320 wide screen 3.2 is raised to 4.
                float maxDistance = Mathf.Max(4.0f, Screen.width * 0.01f);
                float maxTime = 0.4f;
                float distance = Vector2.Distance(touch.StartPosition, touch.Position);
                float time = touch.EndTime - touch.StartTime;

                if (distance <= maxDistance && time <= maxTime)
                {
                    StartCoroutine(PickSticker_Coroutine(GuiEvent.Current.Point));
                    accept = true;
                }
                break;
            }
        }

        // The flags are combined with |=, so a handler that accepts nothing never clears a flag
        // set earlier.
        GuiEvent.Current.Used |= accept;
        GuiEvent.Current.Bubbles |= accept;
    }

    bool InputDisabled()
    {
		// True for four frames, from the gizmo's DelayedStaticRenderFinishedFrame through three
		// frames later; with that frame at 100, frames 100 to 103 ignore touches.
		return Time.frameCount >= m_Gizmo.DelayedStaticRenderFinishedFrame && Time.frameCount <= m_Gizmo.DelayedStaticRenderFinishedFrame + 3;
    }

    void OnApplicationPause (bool status)
    {
        // Losing pause or focus while editing detaches the gizmo from its sticker.
        if (m_Gizmo.IsEditing == true)
        {
            m_Gizmo.StickerId = -1;
        }
    }

    void OnApplicationFocus (bool status)
    {
        if (m_Gizmo.IsEditing == true)
        {
            m_Gizmo.StickerId = -1;
        }
    }

    void OnLayoutChanged (ref Rect previous, ref Rect current)
    {
        // A layout change recomputes the boundaries at once, without waiting for any color
        // animation.
        SetGizmoBoundaries ();
    }

    void OnStickersLoaded ()
    {
        m_StickerCategories.Invalidate();
        m_StickerInventory.Invalidate();
    }

    void OnStickerCategorySelected ()
    {
        m_StickerInventory.Category = m_StickerCategories.Selected;

        // While a sticker is edited the inventory keeps a selection in the new category; otherwise
        // it clears it.
        if (m_Gizmo.IsEditing == true)
        {
            m_StickerInventory.SelectLastOrDefault ();
        }
        else
        {
            m_StickerInventory.UnselectAll ();
        }
        m_ColorCategories.SetDefaultCategoryAndColor();
    }

    void OnStickerSelected ()
    {
        Select (m_StickerInventory.Selected, false);
    }

    /// <summary>
    /// Ends any current edit, centers the gizmo under the pointer by subtracting half its size from
    /// the event point, and passes dragging as true so Select does not recenter it. On success,
    /// every animation except ColorA and FadeOut behaviours is completed and stopped, and the
    /// current event is forwarded to the gizmo so it takes over the drag.
    /// </summary>
    void OnStickerDragging (ItemSticker item)
    {
        if (m_Gizmo.IsEditing)
        {
            m_Gizmo.StickerId = -1;
        }
        m_Gizmo.GuiTransform.LocalPositionXY = GuiEvent.Current.Point - (m_Gizmo.GuiTransform.LocalPosition.size * 0.5f);

        if (Select (item, true) == true)
        {
            m_StickerInventory.Selected = item;

            Array.ForEach(m_Gizmo.Animations, delegate (GuiAnimation obj) {
                GuiBehaviourAnimation animation = obj as GuiBehaviourAnimation;
                if (animation == null || (animation.Type != GuiBehaviourAnimation.AnimationType.ColorA && animation.Type != GuiBehaviourAnimation.AnimationType.FadeOut))
                {
                    obj.Complete();
                    obj.Stop();
                }
            });
            
            ((IGuiEventListener)m_Gizmo).HandleEvent();
        }
    }

    void OnColorChanged(Paint paint)
    {
        // A null paint falls back to the first white paint in the paint manager; if none exists,
        // the color is white and m_CurrentPaint stays null.
        if (paint == null)
        {
            paint = PaintShop.Instance.paintManager.paints.Find(obj => obj.color == Color.white);
        }
        Color color = paint == null ? Color.white : paint.color;

        m_CurrentPaint = paint;
        m_Gizmo.Paint = paint;
        m_CurrentColor.Color = color;
        m_StickerInventory.Color = color;

        // Choosing a color while the gizmo is shown hides the color hint and records it as shown,
        // so it does not appear again.
        if (m_Gizmo.IsVisible == true && GameSave.StickerColorBubbleShown == false)
        {
            m_HintColors.IsVisible = false;
            GameSave.StickerColorBubbleShown = true;
        }
    } 

    void OnWorldCameraChanged (Camera camera)
    {
        // The gizmo is recentered only while the orbit camera is rotating and the gizmo is visible
        // but off center.
        if (Player.Instance.BlackBoard.Desire.OrbitCamera.RotationChange && m_Gizmo.IsVisible && !m_Gizmo.IsCentered)
        {
            m_Gizmo.AlignToCenter();
        }
        UpdateCameraButton();
    }

    void OnEditationFinished ()
    {
        UnselectAll (true);
    }

    void OnToggleColors(GuiToggle toggle)
    {
        SetVisiblityOfColors(toggle.Value, false);
		m_HintColors.IsVisible = false;
    }

    void OnHintColorsClicked(GuiButton button)
    {
        SetVisiblityOfColors(true, false);
        m_HintColors.IsVisible = false;
    }

    void OnClearClicked (GuiButton button)
    {
        // Asks for confirmation first; only a yes deletes all stickers, resets the color choice,
        // clears the camera's pan and target offsets and turns off CameraReadingValues.
        GuiViewPopupYesNoPaint popup = Frontend.PushView<GuiViewPopupYesNoPaint> ();
        popup.Caption.TextID = 1301;
        popup.Text.TextID = 1304;
        popup.HasClosed = delegate (bool result)
        {
            if (result)
            {
                UnselectAll (false);
                StickerShop.Workbench.DeleteAll ();
                m_ColorCategories.SetDefaultCategoryAndColor();
                BlackBoard.DesiredState blackboard = Player.Instance.BlackBoard.Desire;
                blackboard.OrbitCamera.PanOffset = Vector2.zero;
                blackboard.OrbitCamera.TargetOffset.Offset = Vector3.zero;
                blackboard.OrbitCamera.Transformation.CameraReadingValues = false;
                UpdateClearButton (false);
            }
        };
    }

    void OnCameraClicked (GuiButton button)
    {
        StopCoroutine(AlignCamera_Coroutine());
        StartCoroutine (AlignCamera_Coroutine ());
    }

    /// <summary>
    /// Returns false only when there is no workbench or the sticker limit is reached. While
    /// editing, the active sticker is swapped via Modify and keeps its paint; otherwise a new
    /// sticker is added with the current paint; a null item hides the gizmo and shows the controls
    /// again.
    /// </summary>
    bool Select (ItemSticker item, bool dragging)
    {
        if (StickerShop.Workbench == null)
        {
            return false;
        }
        bool result = true;
        if (item != null)
        {
            if (m_Gizmo.IsEditing == true)
            {
                m_Gizmo.ThumbMapping = item.GuiMapping;
                m_Gizmo.ThumbMaterial = item.GuiMaterial;
                StickerShop.Workbench.Modify (item.Sticker);
                // The color hint appears once, only when the color panels are hidden and no
                // tutorial is running.
                if (m_ColorsVisible == false && !SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress && GameSave.StickerColorBubbleShown == false)
                {
                    m_HintColors.IsVisible = true;
                    GameSave.StickerColorBubbleShown = true;
                }
            }
            else if (StickerShop.Workbench.Count >= 100)
            {
                // With 100 or more stickers on the workbench, a new one is refused, the hint shown
                // and the selection cleared.
                SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(1307, false, StaticHint.E_HintPriority.Low);
                UnselectAll(true);
                result = false;
            }
            else
            {
                int stickerId = StickerShop.Workbench.Add (item.Sticker, m_CurrentPaint);

                // The gizmo is hidden while it is rebound to the new sticker and shown again once
                // all its properties are set.
                m_Gizmo.IsVisible = false;

                if (dragging == false)
                {
                    m_Gizmo.AlignToCenter ();
                }

                m_Gizmo.StickerId = stickerId;
                m_Gizmo.Paint = m_CurrentPaint;
                m_Gizmo.ThumbMapping = item.GuiMapping;
                m_Gizmo.ThumbMaterial = item.GuiMaterial;
                m_Gizmo.IsVisible = true;

                UpdateClearButton (false);
                SetVisiblityOfControls (false, true);
            }
        }
        else
        {
            m_Gizmo.IsVisible = false;
            m_Gizmo.StickerId = -1;
            m_Gizmo.ThumbMaterial = null;

            UpdateClearButton (false);
            SetVisiblityOfControls (true, true);
        }
        return result;
    }

    void UnselectAll (bool forceShowClearButtonText)
    {
        m_Gizmo.StickerId = -1;
        m_Gizmo.IsVisible = false;
        m_StickerInventory.UnselectAll ();

        UpdateClearButton (forceShowClearButtonText);
        SetVisiblityOfControls (true, true);
    }

    /// <summary>
    /// Limits the gizmo horizontally to the space between the color panel and the sticker
    /// inventory, whichever side each is on. With a root of 0 to 1000, the color panel at 0 to 200
    /// and the inventory at 800 to 1000, the color center 100 lies left of 900, so the bounds
    /// become 200 to 800; the vertical range is kept.
    /// </summary>
    void SetGizmoBoundaries ()
    {
        Rect rect = Root.GuiTransform.LocalPosition;
        Rect colorRect = m_ColorInventory.GuiTransform.LocalPosition;
        Rect inventoryRect = m_StickerInventory.GuiTransform.LocalPosition;

        if (colorRect.center.x < inventoryRect.center.x)
        {
            rect.xMin = Mathf.Max (rect.xMin, colorRect.xMax);
            rect.xMax = Mathf.Min (rect.xMax, inventoryRect.xMin);
        }
        else
        {
            rect.xMin = Mathf.Max (rect.xMin, inventoryRect.xMax);
            rect.xMax = Mathf.Min (rect.xMax, colorRect.xMin);
        }

        m_Gizmo.Boundaries = rect;
    }

    void SetVisiblityOfControls (bool visible, bool emitSignal)
    {
        // Acts only on a real change, then reapplies the color panels' state from the toggle.
        if (m_ControlsVisible == visible)
        {
            return;
        }

        m_ControlsVisible = visible;

        SetVisiblityOfColors(m_ToggleColors.Value, false);
    }

    void SetVisiblityOfColors (bool visible, bool immediately)
    {
        // Without immediately, a request matching the stored state is ignored. The duration used
        // is that of the last non-null interpolator, and the boundaries are recomputed by name
        // through Invoke once it ends; a zero duration schedules nothing.
        if (m_ColorsVisible == visible && !immediately)
        {
            return;
        }

        m_ColorsVisible = visible;

        float duration = 0.0f;

        for (int i = 0; i < m_ColorAnimations.Length; ++i)
        {
            GuiTransformInterpolator animations = m_ColorAnimations[i];

            if (animations == null)
            {
                continue;
            }

            if (!animations.initialized)
            {
                animations.Initialize();
            }

            animations.Play(m_ColorsVisible, immediately);
            duration = animations.duration;
        }

        if (duration > 0.0f)
        {
            this.Invoke("SetGizmoBoundaries",  duration);
        }
    }

    void UpdateClearButton (bool forceShowText)
    {
        int count = StickerShop.Workbench.Count;

        // Clearing is enabled with two or more stickers, or with one while no sticker is active; a
        // single sticker that is being edited leaves the button disabled.
        m_ButtonClear.IsEnabled = (count > 1 || (count > 0 && StickerShop.Workbench.ActiveStickerId == -1));
        // With forceShowText the label is not limited to fading only when its text changes.
        m_ButtonClear.FadeOnlyOnChange = !forceShowText;

        switch (count)
        {
        case 0:
            m_ButtonClear.TextID = 1303;
            break;
        case 1:
            m_ButtonClear.TextID = 1306;
            break;

        default:
            // From two stickers on, the localized text is formatted with the count, so three
            // stickers put 3 into the string.
            m_ButtonClear.Text = string.Format (TextDatabase.Localize[1305], count);
            break;
        }
    }

    void UpdateCameraButton ()
    {
        m_ButtonCamera.TextID = Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign.ToTextID();
    }

    IEnumerator PickSticker_Coroutine (Vector2 canvasPoint)
    {
        // Converts the tapped canvas point to screen space for Find, which returns -1 when no
        // sticker is hit; the default record then has a null Sticker.
        Vector3 screenPoint = Frontend.Canvas.CanvasToScreenPoint (canvasPoint);
        int stickerId = StickerShop.Workbench.Find (screenPoint);
        StickerRecord record = stickerId != -1 ? StickerShop.Workbench[stickerId] : default(StickerRecord);
        m_Gizmo.StickerId = -1;

        if (record.Sticker != null)
        {
			// Waits until the gizmo is aligned to the picked sticker before showing it and syncing
			// the inventory, category and colors.
			yield return m_Gizmo.AlignToSticker(stickerId);

            m_Gizmo.IsVisible = true;

            ItemSticker item = m_StickerInventory.Find (record.Sticker);
            
            m_CurrentColor.Color = record.Paint == null ? Color.white : record.Paint.color;
            m_StickerInventory.Color = record.Paint == null ? Color.white : record.Paint.color;
            m_StickerInventory.Selected = item;
            m_StickerCategories.Selected = item.Category;
            m_Gizmo.ThumbMapping = item.GuiMapping;
            m_Gizmo.ThumbMaterial = item.GuiMaterial;
            if (record.Paint != null)
            {
                // A paint named BaseWhite selects the default color rather than a category and
                // paint.
                if (record.Paint.name != "BaseWhite")
                {
                    m_ColorCategories.SetSelectedCategory(record.Paint.category);
                    m_ColorInventory.SetSelectedPaint(record.Paint);
                }
                else
                {
                   m_ColorInventory.SelectDefaultColor();
                }
            }
        }
        else if (stickerId != -1)
        {
            // A hit whose record has no sticker only shows a hint.
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(109, false, StaticHint.E_HintPriority.Low);
        }

        // Controls are shown again only when nothing was picked, and pending input is flushed so
        // the tap is not handled twice.
        SetVisiblityOfControls (record.Sticker == null ? true : false, true);
        InputManager.FlushInput();
    }

    IEnumerator AlignCamera_Coroutine ()
    {
        // Centers a visible, off-center gizmo first, then moves the orbit camera to its next
        // alignment mode.
        if (m_Gizmo.IsVisible == true && !m_Gizmo.IsCentered)
        {
            yield return m_Gizmo.AlignToCenter ();
        }

        BlackBoard.DesiredState blackboard = Player.Instance.BlackBoard.Desire;

        blackboard.OrbitCamera.ECameraAllign = blackboard.OrbitCamera.ECameraAllign.Next(false, false);
        blackboard.OrbitCamera.Transformation.CameraReadingValues = false;

        // Input is flushed and disabled every frame for as long as the camera is still rotating,
        // zooming or panning.
        do
        {
            InputManager.FlushInput();
            InputManager.Enabled = false;
            m_CameraInputDisabled = true;
            yield return null;

        } while (blackboard.OrbitCamera.RotationChange || blackboard.OrbitCamera.ZoomChange || blackboard.OrbitCamera.PanChange);

        // Input is enabled again when the loop ends; if the coroutine is stopped first, for
        // example by StopAllCoroutines when the menu is hidden, OnHidden enables it again.
        m_CameraInputDisabled = false;
        InputManager.Enabled = true;
    }

    protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        // The close button is shown at AfterStickered and at any progress from AfterColored on;
        // earlier steps leave it unchanged.
        if (progress < Tutorial.E_Progress.AfterColored)
        {
            if (progress == Tutorial.E_Progress.AfterStickered)
            {
                m_StickerInventory.CloseButton.IsVisible = true;
            }
        }
        else
        {
            m_StickerInventory.CloseButton.IsVisible = true;
        }
    }
}

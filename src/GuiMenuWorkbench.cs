/*
 * Runs the workbench screen. It wires the toolbar buttons and opens celebration views when
 * assembly finishes. Each frame it keeps button visibility, the progress bar and the assembly
 * manual in step with the current model, and the hint label follows the model's ShowHint events.
 * OnInitialize subscribes to game and player events and OnDeinitialize removes them, while
 * OnModelPreChange moves the model-level ShowHint and WorkGroupChanged handlers from the old model
 * to the new one. Tap-point buttons are tracked in m_TapPointButtonInstances, placed on screen by
 * _UpdateTapPoints after a pixel-visibility check, and destroyed by ReleaseTapPoints on model
 * change, box display and teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuWorkbench : GuiMenuCommon
{
    /// <summary>
    /// View names passed to Frontend.PushView; _ShowCelebration compares against the plain model
    /// name to decide on the rare extra popup.
    /// </summary>
    public static readonly string viewName_ScreenCelebrationModel = "Screen_CelebrationFinishedModel";
    public static readonly string viewName_ScreenCelebrationModelExpert = "Screen_CelebrationFinishedModelExpert";
    static readonly string viewName_ScreenCelebrationBag = "Screen_CelebrationFinishedBag";

    //--------------------------------------------------------------------------
    // Workbench interface
    //--------------------------------------------------------------------------
    GuiButton m_ButtonBoxView;
    GuiButton m_ButtonAssemble;
    GuiButton m_ButtonAssemblePage;
    GuiButton m_ButtonPutBack;
    GuiGroup m_Hint;
    GuiText m_HintText;
    GuiTransformInterpolator m_HintAnimation;
    GuiButton m_ButtonMyModels;
    GuiProgressBar m_ProgressBar;
    /// <summary>
    /// Assigned in OnInitialize by child lookup rather than through the inspector.
    /// </summary>
    [HideInInspector]
    public GuiImage m_AnimatedItemImage;
    [HideInInspector]
    public GuiGroup m_ManualCheck;

    /// <summary>
    /// Compared with the model's asset bundle category to count first builds toward
    /// CompleteFiveDaVinci.
    /// </summary>
    const string CategoryDaVinci = "DaVinci";

    GuiManualCheckAnim m_AnimScript;
    GuiInventory m_Inventory;

    GuiButton m_ButtonCloseInventory;

    GuiGroup m_TapPointButtonParent;
    GuiButton m_TapPointButton;
    /// <summary>
    /// Null until filled; ReleaseTapPoints destroys every button in it and sets it back to null.
    /// </summary>
    FastList<TapPointRecord> m_TapPointButtonInstances;

    /// <summary>
    /// Pairs an on-screen button with an index into model.TapParts and the tap point name used to
    /// find that point again.
    /// </summary>
    class TapPointRecord
    {
        public GuiButton m_Button;
        public int m_TapPartIndex;
        public string m_TapPointName;
        public TapPointRecord(GuiButton button, int tapPartIndex, string tapPointName)
        {
            m_Button = button;
            m_TapPartIndex = tapPartIndex;
            m_TapPointName = tapPointName;
        }
    }

    /// <summary>
    /// Static, so HintShown reports one state across instances; it stays true from a show until the
    /// hide animation finishes or the hint is hidden directly.
    /// </summary>
    static bool m_HintActive = false;

    const int invalidIndex = -1;

    public static bool HintShown
    {
        get
        {
            return m_HintActive;
        }
    }

    //-------------------------------------------------------------------------
    private Model model
    {
        // Read from Game.Instance on every access, so it follows model changes; it can be null
        // when no model is loaded.
        get
        {
            return Game.Instance.Model;
        }
    }

    //-------------------------------------------------------------------------
    public GuiInventory Inventory
    {
        // Returns the first GuiInventory found in OnInitialize, or null if the menu has none.
        get
        {
            return m_Inventory;
        }
        private set
        {
        }
    }

    GuiButton m_ButtonCeleb1;
    GuiButton m_ButtonCeleb2;

    //-------------------------------------------------------------------------
    protected override void OnInitialize()
    {
        base.OnInitialize();

        // The flag is static, so it is reset here rather than carried over from an earlier
        // instance.
        m_HintActive = false;

        m_ButtonBoxView = GetChild<GuiButton>("button_BoxView");
        m_ButtonAssemble = GetChild<GuiButton>("button_Assemble");
        m_ButtonAssemblePage = GetChild<GuiButton>("button_AssemblePage");
        m_ButtonPutBack = GetChild<GuiButton>("button_PutBack");
        m_ButtonMyModels = GetChild<GuiButton>("button_MyModels");
        m_Hint = GetChild<GuiGroup>("text_Hint");
        m_HintText = m_Hint.GetChild<GuiText>("Label");
        m_ProgressBar = GetChild<GuiProgressBar>("progressBar");

        // The hint starts hidden and is only shown through OnShowHint.
        m_Hint.IsVisible = false;

        m_ButtonCloseInventory = GetChild<GuiButton>("scroller_Inventory/CloseButton");

        m_HintAnimation = m_Hint.GetComponent<GuiTransformInterpolator>();
        
        m_AnimatedItemImage = GetChild<GuiImage>("AnimatedItemImage");
        m_AnimatedItemImage.IsVisible = false;
        m_ManualCheck = GetChild<GuiGroup>("image_ManualCheck");
        m_AnimScript = m_ManualCheck.GetComponent<GuiManualCheckAnim>();

        // Clears the manual-check animation's remembered page before switching to the box view.
        m_ButtonBoxView.Released = delegate(GuiButton button)
        {
            m_AnimScript.ResetLastPage();
            Game.Instance.OpenBoxView();
        };

        // Does nothing when no model is loaded or the model is already complete.
        m_ButtonAssemble.Released = delegate(GuiButton button)
        {
            if (model == null || model.completed)
            {
                return;
            }

            bool showInventory = true;

            // During the tutorial a press jumps progress to PaintShop, then one step further if it
            // is still short of RecenterPaintShop; if the tutorial is mid-advance, the press is
            // swallowed and nothing is assembled.
            if (!tutorial.finished)
            {
                if (!tutorial.advancing)
                {
                    while (tutorial.progress < Tutorial.E_Progress.PaintShop)
                    {
                        tutorial.Advance(true, true);
                    }

                    if (tutorial.progress < Tutorial.E_Progress.RecenterPaintShop)
                    {
                        tutorial.Advance(true, false);
                    }
                }
                else
                {
                    showInventory = false;
                }
            }

            if (showInventory)
            {
                // After assembling everything, the inventory's buttons are destroyed.
                model.AssembleAll(false);
                m_Inventory.DestroyButtons();
            }
        };

        // Same guard as Assemble but without tutorial handling, and it passes true to AssembleAll.
        m_ButtonAssemblePage.Released = delegate(GuiButton button)
        {
            if (model == null || model.completed)
            {
                return;
            }

            model.AssembleAll(true);
        };

        // The true argument includes inactive children, so a hidden inventory is still found; only
        // the first match is used.
        var inventories = GetComponentsInChildren<GuiInventory>(true);
        m_Inventory = (inventories.Length > 0) ? inventories[0] : null;

        if (m_Inventory != null)
        {
            m_Inventory.OnInitialize();
        }

        // The template button stays hidden; its parent group is what _UpdateTapPoints shows or
        // hides for all tap-point buttons.
        m_TapPointButton = GetChild<GuiButton>("button_TapPoint");
        m_TapPointButtonParent = m_TapPointButton.GuiTransform.Parent.GetComponent<GuiGroup>();
        m_TapPointButton.IsVisible = false;

        // Each subscription made here is removed in OnDeinitialize.
        Game.Instance.ShowWorkbench += new Game.ShowWorkbenchDelegate(OnShowWorkbench);
        Game.Instance.ModelPreChange += new Game.ModelPreChangeDelegate(OnModelPreChange);
        Game.Instance.ModelPostChange += new Game.ModelPostChangeDelegate(OnModelPostChange);
        Game.Instance.ModelShowBox += new Game.ModelShowBoxDelegate(OnModelShowBox);
        Player.Instance.DragEnds += new Player.DragEndsDelegate(OnDragEnds);

        if (m_ButtonMyModels != null)
        {
            // Visible only when more than one model is available.
            var models = TelrotroUtils.GetAvailableModels(Game.Instance.transform.root);
            m_ButtonMyModels.IsVisible = models != null && models.Count > 1;
        }

        // Both celebration buttons share Celeb, which picks the view by button name.
        m_ButtonCeleb1 = GetChild<GuiButton>("button_Celeb1");
        m_ButtonCeleb1.Released += Celeb;
        m_ButtonCeleb2 = GetChild<GuiButton>("button_Celeb2");
        m_ButtonCeleb2.Released += Celeb;

        // All four toolbar buttons start hidden; of these, only PutBack's visibility is recomputed
        // each frame in OnUpdate.
        m_ButtonAssemble.IsVisible = false;
        m_ButtonAssemblePage.IsVisible = false;
        m_ButtonMyModels.IsVisible = false;
        m_ButtonPutBack.IsVisible = false;
    }

    //--------------------------------------------------------------------------
    protected override void OnDeinitialize()
    {
        // Each unsubscription below is guarded against a null singleton.
        if (m_Inventory != null)
        {
            m_Inventory.OnDeinitialize();
        }

        if (null != Player.Instance)
        { 
            if (Player.Instance.DragEnds != null)
            {
                Player.Instance.DragEnds -= OnDragEnds;
            }
        }

        if (Game.Instance != null)
        {
            Game.Instance.ModelPostChange -= OnModelPostChange;
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ShowWorkbench -= OnShowWorkbench;
            Game.Instance.ModelShowBox -= OnModelShowBox;
            // These model-level handlers were added for the current model in OnModelPreChange.
            if (Game.Instance.Model != null)
            {
                Game.Instance.Model.ShowHint -= OnShowHint;
                Game.Instance.Model.WorkGroupChanged -= OnWorkGroupChanged;
            }
        }

        // Destroys the tap-point buttons and stops any pending celebration or tap-point coroutine.
        ReleaseTapPoints();
        StopAllCoroutines();

        m_ButtonCeleb1.Released -= Celeb;
        m_ButtonCeleb2.Released -= Celeb;

        base.OnDeinitialize();
    }

    //--------------------------------------------------------------------------
    protected override void OnActivated()
    {
        // Activation is ignored entirely while loading, including the base handling.
        if (Game.LoadingScreenActive || Game.LoadInProgress)
        {
            return;
        }

        base.OnActivated();

        if (m_Inventory != null)
        {
            m_Inventory.RepaintButtons();
            m_Inventory.NullDragTest();
        }

        // Hint 5008 appears only when an unfinished boxed model's current bag is not yet assembled
        // and the manual's LeftPageIndex is below 1.
        bool needEmptyOrdinaryBagHint = model != null &&
                                        !model.completed &&
                                        model.hasBox &&
                                        model.Box.currentBag != null &&
                                        !model.Box.currentBag.assembled &&
                                        Game.Instance.AssemblyManual.LeftPageIndex < 1;

        if (needEmptyOrdinaryBagHint)
        {
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(5008);
        }
    }

    //--------------------------------------------------------------------------
    protected override void OnVisible()
    {
        base.OnVisible();
        // Camera handlers are added on show and removed in OnHidden.
        GameCamera.Instance.CameraTransformUpdate += OnCameraUpdate;
        GameCamera.Instance.OnCameraUpdateFinished += OnCameraUpdateFinished;
    }

    //--------------------------------------------------------------------------
    protected override void OnHidden()
    {
        base.OnHidden();
        if (GameCamera.Instance != null)
        {
            GameCamera.Instance.CameraTransformUpdate -= OnCameraUpdate;
            GameCamera.Instance.OnCameraUpdateFinished -= OnCameraUpdateFinished;
        }
        if (GameGui.Instance != null)
        {
            // Hiding the workbench also closes the model chooser and cancels pending coroutines.
            GameGui.Instance.ChooseModel.Show(false);
        }
        StopAllCoroutines();
    }

    //--------------------------------------------------------------------------
    protected override bool OnEscape()
    {
        // Whether escape closes the menu comes from the base tutorial check against PaintShop.
        return CanBeClosedBasedUponTutorial(Tutorial.E_Progress.PaintShop);
    }

    //--------------------------------------------------------------------------
    protected override void OnClosed()
    {
        base.OnClosed();
    }

    //-------------------------------------------------------------------------
    private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        // Once the model is complete, achievements are processed on every change, before the load
        // and null checks, so this also runs during loading.
        if(model.completed)
        {
            ProcessBuildingAchievements();
        }
        
        if (Game.LoadInProgress || workGroup == null || addedGroup == null)
        {
            return;
        }

        // An added group that is the work group counts only when the change came from a drag or
        // assemble-all; other groups always continue.
        if (addedGroup.isWorkGroup && (reason != E_ChangeWG_Reason.Drag && reason != E_ChangeWG_Reason.AssembleAll))
        {
            return;
        }

        // Completing the model records that some model was ever built and then picks the
        // celebration view.
        if (model.completed)
        {
            GameSave.AnyModelWasBuiltEver = true;

            // In expert mode the manual may award a special celebration.
            if (Game.Instance.AssemblyManual != null &&
                Game.Instance.AssemblyManual.book != null &&
                Game.Instance.AssemblyManual.book.ExpertMode)

            {
                // Show the expert celebration when the vouchers of this package were updated.
                if (SingletonMonoBehaviourPersistent<VoucherManager>.Instance.UpdateVouchers(model.ProductInfo.PackageName))
                {
                    ShowCelebration(viewName_ScreenCelebrationModelExpert, 0.4f);
                }
                else
                {
                    ShowCelebration(viewName_ScreenCelebrationModel, 0.4f);
                }
            }
            else
            {
                ShowCelebration(viewName_ScreenCelebrationModel, 0.4f);
            }
        }
        else if (model.hasBox && model.Box.currentBag.assembled && !addedGroup.isWorkGroup)
        {
            ShowCelebration(viewName_ScreenCelebrationBag, 0.4f);
        }
    }

    //-------------------------------------------------------------------------
    private void ShowCelebration(string viewName, float delay)
    {
        // Set before the coroutine starts so that OnUpdate hides the Box View button while the
        // celebration is pending.
        model.celebrationShouldBeOpened = true;
        StartCoroutine(_ShowCelebration(viewName, delay));
    }

    //-------------------------------------------------------------------------
    void OnShowWorkbench(bool show)
    {
        // A false value does nothing here.
        if (show)
        {
            m_Inventory.Show(show);
            Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
        }
    }

    //-------------------------------------------------------------------------
    IEnumerator _ShowCelebration(string viewName, float delay)
    {
        // Polls once per frame until no tap part can still be placed, then waits the delay before
        // pushing the view.
        while (!AllTapPartsPlaced())
        {
            yield return null;
        }

        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        Frontend.PushView(viewName);

        // When Random.value is below 0.005 (about one time in 200), a plain model celebration is
        // followed by the GuiViewPopupBlueDeath screen; the expert and bag views never trigger it.
        if (viewName_ScreenCelebrationModel == viewName && UnityEngine.Random.value < .005f)
        {
            GuiFrontendTelrotro.ShowScreen<GuiViewPopupBlueDeath>();
        }
    }

    //-------------------------------------------------------------------------
    bool AllTapPartsPlaced()
    {
        // FindIndex looks for a tap part that still has available tap points and satisfied
        // required parts; -1 means none is left, and an empty TapParts list also gives true.
        return
            -1 == model.TapParts.FindIndex(
                delegate(TapPart tapPart)
                {
                    return tapPart.availableTapPoints.Count > 0 && tapPart.CheckRequiredParts();
                }
            );
    }

    //-------------------------------------------------------------------------
    void OnModelPreChange(Model oldModel, Model newModel)
    {
        // Hides the hint immediately, moves the model event handlers to the new model, then drops
        // buttons whose records index the old model's tap parts.
        OnShowHint(false, 0);

        // Unity's bool conversion treats both null and destroyed models as false.
        if (oldModel)
        {
            oldModel.ShowHint -= OnShowHint;
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }
        if (newModel)
        {
            newModel.ShowHint += OnShowHint;
            newModel.WorkGroupChanged += OnWorkGroupChanged;
        }
        ReleaseTapPoints();
    }

    //-------------------------------------------------------------------------
    void OnModelShowBox(Model newModel, bool reallyOpen)
    {
        // Showing the box discards all tap-point buttons.
        ReleaseTapPoints();
    }

    //-------------------------------------------------------------------------
    void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
    {
        // A successful drag onto a completed model also triggers achievement processing, alongside
        // OnWorkGroupChanged.
        if (model.completed && successfullyPlaced)
        {
            ProcessBuildingAchievements();
        }
    }

    //-------------------------------------------------------------------------
    void ProcessBuildingAchievements()
    {
        // The model's own achievement is reported at 100 only when a mapping exists and it is not
        // unlocked yet.
        E_AchievementID achievementId;
        if (GameAchievementsModels.GetAchievementIdFromModel(model, out achievementId) &&
            !GameAchievements.Instance.IsAchievementUnlocked(achievementId))
        {
            GameAchievements.Instance.ReportAchievement(achievementId, 100, Frontend, true);
        }

        // Counts only a model's first build. Each DaVinci model adds 20 to CompleteFiveDaVinci, so
        // five distinct builds reach 100 (for example 60 after three, 80 after the fourth).
        // WasBuiltEver is set afterwards so that repeat builds add nothing.
        if (!model.WasBuiltEver)
        {
            if (string.Compare(CategoryDaVinci, model.AssetBundleInfo.Category) == 0)
            {
                float currentProgress = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.CompleteFiveDaVinci);
                currentProgress += 20.0f;
                if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.CompleteFiveDaVinci))
                {
                    GameAchievements.Instance.ReportAchievement(E_AchievementID.CompleteFiveDaVinci, currentProgress, Frontend, true);
                }
            }

            model.WasBuiltEver = true;
        }
    }

    //-------------------------------------------------------------------------
    void ReleaseTapPoints()
    {
        // Returns at once when no buttons exist; after the loop the list is null again.
        if (m_TapPointButtonInstances == null)
        {
            return;
        }
        
        for (int i = 0; i < m_TapPointButtonInstances.Count; i++)
        {
            // Each button is detached from the tap-point parent group before it is destroyed.
            m_TapPointButtonInstances[i].m_Button.GuiTransform.Parent = null;
            m_TapPointButtonInstances[i].m_Button.IsVisible = true; // for GUIAnimator

            m_TapPointButtonInstances[i].m_Button.DestroyImmediate();
        }

        m_TapPointButtonInstances.Clear();
        m_TapPointButtonInstances = null;
    }

    //-------------------------------------------------------------------------
    void OnModelPostChange(Model newModel)
    {
    }

    //-------------------------------------------------------------------------
    bool PlaceTapPoint(Model model, TapPointRecord tpr)
    {
        // tpr.m_TapPartIndex must be a valid index into this model's TapParts.
        TapPart tapPart = model.TapParts[tpr.m_TapPartIndex];

        // Finds the available tap point whose TapPointA name matches the record; List.Find yields
        // null when none matches, and that value goes to Place.
        bool placed = tapPart.Place(
            tapPart.availableTapPoints.Find((TapPart.TapPoint tp) => { return tp.TapPointA.name == tpr.m_TapPointName; }),
            true
            );
        
        // On success, the button hides and that part's visible tap points are re-evaluated; the
        // returned list is not used here.
        if (placed)
        {
            tpr.m_Button.IsVisible = false;
            UpdateVisibleTapPoints(tpr.m_TapPartIndex);
        }

        return placed;
    }

    //-------------------------------------------------------------------------
    void OnCameraUpdate(Camera camera)
    {
    }

    //-------------------------------------------------------------------------
    void OnCameraUpdateFinished(Camera camera)
    {
    }

    //-------------------------------------------------------------------------
    List<TapPointRecord> UpdateVisibleTapPoints(int tapPartIndex)
    {
        // Returns null when the tap part reports no visibility change. Otherwise it returns the
        // records for visible, non-transparent tap points; names without a record are skipped, so
        // the list can be empty.
        TapPart tapPart = model.TapParts[tapPartIndex];
        bool visibilityUpdated = tapPart.UpdateVisibleTapPoints();

        if (!visibilityUpdated)
        {
            return null;
        }

        List<TapPointRecord> res = new List<TapPointRecord>();

        for (int i = 0; i < tapPart.visibleTapPointCount; ++i)
        {

            if (tapPart.IsTransparent(i)) continue;

            string tapPointName = tapPart.GetVisibleTapPointName(i);

            TapPointRecord tpr = m_TapPointButtonInstances.Find(
                delegate(TapPointRecord rec)
                {
                    return rec.m_TapPartIndex == tapPartIndex && rec.m_TapPointName == tapPointName;
                });
            
            if (tpr == null)
            {
                continue;
            }
            
            res.Add(tpr);
        }

        return res;
    }

    //------------------------------------------------------------------------
    void UpdateTapPoints()
    {
        StartCoroutine(_UpdateTapPoints());
    }

    //------------------------------------------------------------------------
    IEnumerator _UpdateTapPoints()
    {
        List<TapPointRecord> visibleTpr = new List<TapPointRecord>();

        // Enable parent to avoid bounds non-calculation
        m_TapPointButtonParent.IsVisible = true;

        // Update visibility of buttons of tap points
        for (int i = 0; i < model.TapParts.Count; ++i)
        {
            List<TapPointRecord> tmp_visibleTpr = UpdateVisibleTapPoints(i);

            if (tmp_visibleTpr != null && tmp_visibleTpr.Count > 0)
            {
                visibleTpr.AddRange(tmp_visibleTpr);
            }
        }

        if (visibleTpr.Count == 0)
        {
            m_TapPointButtonParent.IsVisible = false;
            yield break;
        }

        // Wait until ModelPartSelector checks visible pixels of tap points
        List<ModelPartSelector.AdditionalBound> additionalBounds = new List<ModelPartSelector.AdditionalBound>(visibleTpr.Count);
        // Built in the same order as visibleTpr, so index i later pairs a bound with its record;
        // each bound uses the tap point transform and the tap part's mesh size.
        for (int i = 0; i < visibleTpr.Count; ++i)
        {
            ModelPartSelector.AdditionalBound ab = new ModelPartSelector.AdditionalBound();
            ab.m_Transform = model.TapParts[visibleTpr[i].m_TapPartIndex].TapPoints.Find(tp => tp.name == visibleTpr[i].m_TapPointName);
            ab.m_Size = model.TapParts[visibleTpr[i].m_TapPartIndex].Mesh.bounds.size;
            additionalBounds.Add(ab);
        }
        // Yields to the selector's visibility check; afterwards each bound's m_VisiblePixels holds
        // its result.
        yield return Game.Instance.ModelPartSelector.CheckAdditionalPartsVisibility(additionalBounds);

        // Update position of buttons of tap points
        for (int i = 0; i < additionalBounds.Count; ++i)
        {
            // Buttons with no visible pixels keep their current visibility and position.
            if (additionalBounds[i].m_VisiblePixels < 1) continue;

            TapPointRecord tpr = visibleTpr[i];
            GuiButton button = tpr.m_Button;

            // Projects the tap point's world position onto the button's canvas and centers the
            // button there.
            Vector3 worldPos = model.TapParts[tpr.m_TapPartIndex].GetVisibleTapPoint(tpr.m_TapPointName).position;
            Vector2 canvasPos = button.GuiTransform.Canvas.WorldToCanvasPoint(worldPos);
            button.IsVisible = true;
            button.GuiTransform.MoveCenterTo(canvasPos.x, canvasPos.y);
        }
    }

    //------------------------------------------------------------------------
    void OnShowHint(bool show, int textId)
    {
        // Showing restarts the animation with the new text; when there is no interpolator, nothing
        // happens at all.
        if (show)
        {
            if (null != m_HintAnimation)
            {
                m_HintAnimation.Stop();
                m_HintActive = show;
                m_Hint.IsVisible = show;
                m_HintText.TextID = textId;
                m_HintAnimation.Play(false, false);
            }
        }
        else
        {
            // An animated hide plays in reverse and defers the real hide to OnHideHint, so
            // m_HintActive stays true until the reverse finishes; otherwise the hint hides at
            // once.
            if (null != m_HintAnimation && m_Hint.IsVisible)
            {
                m_HintAnimation.Play(true, false);
                m_HintAnimation.InterpolatorReverseDone += OnHideHint;
            }
            else
            {
                m_Hint.IsVisible = show;
                m_HintActive = show;
            }
        }
    }

    //------------------------------------------------------------------------
    void OnHideHint(GuiTransformInterpolator interpolator)
    {
        // Unsubscribes itself so that each reverse play leads to exactly one hide.
        m_HintAnimation.InterpolatorReverseDone -= OnHideHint;

        m_Hint.IsVisible = false;
        m_HintActive = false;
    }

    //-------------------------------------------------------------------------
    protected override void OnUpdate()
    {
        const bool showToolbarButtonsWorkbench = true;
        if (Game.LoadingScreenActive || Game.LoadInProgress)
        {
            return;
        }

        base.OnUpdate();

        // Update the progress bar.
        float progress = (model ? model.GetProgress() : 0) * (1.0f / 100.0f);
        // GetProgress is treated as a percentage, so 45 becomes 0.45 and no model gives 0; the bar
        // is set only when the value differs beyond float tolerance.
        if (! Mathf.Approximately(m_ProgressBar.Value, progress))
        {
            m_ProgressBar.SetValue(progress);
        }

        bool completed = model ? model.completed : false;

        // True when an unboxed model is complete or a boxed model's current bag is assembled.
        bool removeToolbarButtonsDuringAssembly = model &&
                          ((!model.hasBox && completed) ||
                           (model.hasBox && model.Box.currentBag != null && model.Box.currentBag.assembled));

        // Also true when there is no model or the work group is empty.
        bool removeAssembleButtons = model ? model.WorkGroup == null || model.WorkGroup.empty : true;
        bool showPutBackButton = !removeAssembleButtons && !completed && !removeToolbarButtonsDuringAssembly && Game.Instance.mode == Game.E_Mode.Workbench;

        bool assemblyManualWasOpened = Game.Instance.AssemblyManual && Game.Instance.AssemblyManual.isShown;
        bool isModelDrawerOpen = GameGui.Instance.ChooseModel.isShown;

        // PutBack is enabled only with a non-empty work group, an unfinished model, no
        // assembled-bag state and Workbench mode; comparing the constant true with ExpertMode
        // makes it visible only in expert mode.
        m_ButtonPutBack.IsEnabled = showPutBackButton;
        m_ButtonPutBack.IsVisible = showToolbarButtonsWorkbench == Game.Instance.AssemblyManual.book.ExpertMode;

        // Before the tutorial reaches AssemblyManual, the drawer counts as open, so the manual
        // stays hidden.
        if ( tutorial.inProgress && tutorial.progress < Tutorial.E_Progress.AssemblyManual )
        {
            isModelDrawerOpen = true;
        }

        // The close button appears once the tutorial is finished or has reached RecenterWorkbench.
        m_ButtonCloseInventory.IsVisible = tutorial.finished || (tutorial.progress >= Tutorial.E_Progress.RecenterWorkbench); 

        // The manual and the model drawer are kept exclusive: an open drawer hides the manual, and
        // when neither is showing, the manual is shown.
        if (isModelDrawerOpen && assemblyManualWasOpened)
        {
            Game.Instance.AssemblyManual.Show(false);
        }
        else if (!isModelDrawerOpen && !assemblyManualWasOpened && Game.Instance.AssemblyManual)
        {
            Game.Instance.AssemblyManual.Show(true, true);
        }


        // Functional.  This state toggles the Box View toolbar button and its associated colliders.
        m_ButtonBoxView.IsVisible  = (model != null) && !model.completed &&
                             model.hasBox && !model.Box.allBagsAssembled &&
                             model.Box.currentBag != null && model.Box.currentBag.assembled && !model.celebrationShouldBeOpened;
    }

    /// <summary>
    /// Chooses the model celebration for a button whose name contains Celeb2 and the bag view
    /// otherwise; unlike ShowCelebration, it does not set celebrationShouldBeOpened.
    /// </summary>
    void Celeb(GuiButton button)
    {
        string name = viewName_ScreenCelebrationBag;
        if (button.Name.Contains("Celeb2"))
        {
            name = viewName_ScreenCelebrationModel;
        }

        StartCoroutine(_ShowCelebration(name, 0.4f));
    }
}

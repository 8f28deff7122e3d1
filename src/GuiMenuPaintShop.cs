/*
 * Paint shop menu. On initialize it looks up its buttons and the first paint inventory and
 * category components among its children, initializes them, and wires button releases and
 * inventory change events to handlers. Each frame, OnUpdate works out the state of the assemble,
 * reset-zoom and paint-all buttons from the current model and player. The Clear and Undo buttons
 * are refreshed only by inventory events and on activation. Clear and Paint All go through a
 * yes/no popup before acting on the inventory, and Game's ShowPaintShop event shows or hides both
 * inventory panels.
 */
using UnityEngine;

public class GuiMenuPaintShop : GuiMenu
{
    // PRIVATE MEMBERS

    GuiButton m_ButtonAssemble;
    GuiButton m_ButtonResetZoom;
    GuiButtonHidingLabel m_ButtonClear;
    GuiButtonHidingLabel m_ButtonUndo;
    GuiButton m_ButtonPaintAll;
    GuiPaintsInventory m_PaintsInventory;
    GuiPaintCategories m_PaintCategories;
    GuiButton m_ButtonCloseInventory;

    // PUBLIC AREAS

    public GuiMenuPaintShop()
    {
    }

    /// <summary>
    /// Read on every access, so it follows whatever model Game holds at that moment; OnUpdate tests
    /// it before using it.
    /// </summary>
    Model model
    {
        get { return Game.Instance.Model; }
    }


    // PROTECTED AREAS
    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_ButtonAssemble = GetChild<GuiButton>("button_Assemble");
        m_ButtonResetZoom = GetChild<GuiButton>("button_ResetZoom");
        m_ButtonClear = GetChild<GuiButtonHidingLabel>("button_Clear");
        m_ButtonUndo = GetChild<GuiButtonHidingLabel>("button_Undo");
        m_ButtonPaintAll = GetChild<GuiButton>("button_PaintAll");
        m_ButtonCloseInventory = GetChild<GuiButton>("scroller_Paints/CloseButton");

        // The true argument includes inactive children, so the inventory is found even while its
        // panel is hidden; only the first match is kept and initialized.
        var inventory = GetComponentsInChildren<GuiPaintsInventory>(true);
        m_PaintsInventory = inventory.Length > 0 ? inventory[0] : null;
        if (m_PaintsInventory != null)
            m_PaintsInventory.OnInitialize();

        var categories = GetComponentsInChildren<GuiPaintCategories>(true);
        m_PaintCategories = categories.Length > 0 ? categories[0] : null;
        if (m_PaintCategories != null)
            m_PaintCategories.OnInitialize();

        Game.Instance.ShowPaintShop += OnShowPaintShop;
        m_ButtonClear.Released += OnClearReleased;
        m_ButtonUndo.Released += OnUndoReleased;
        m_ButtonPaintAll.Released += OnPaintAllReleased;
        // These two events keep the Clear and Undo buttons in step with the inventory after each
        // change; OnActivated sets their starting state.
        m_PaintsInventory.UsedPaintCountChanged += UpdateClearButton;
        m_PaintsInventory.paintUndoManager.UndoPaintCountChanged += UpdateUndoButton;
    }

    protected override void OnDeinitialize()
    {
        if (m_PaintsInventory != null)
            m_PaintsInventory.OnDeinitialize();

        if (m_PaintCategories != null)
            m_PaintCategories.OnDeinitialize();

        // Game.Instance is checked before unsubscribing, so a missing game instance does not throw
        // here.
        if (Game.Instance != null)
        {
            Game.Instance.ShowPaintShop -= OnShowPaintShop;
        }

        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
    }

    protected override void OnActivated()
    {
        // When we are on loading screend after restart we don't react
        if (Game.LoadingScreenActive || Game.LoadInProgress)
            return;

        // Returning early during loading also skips base.OnActivated, the hint and the button
        // refresh.
        base.OnActivated();
        StaticHint.Instance.ShowHint(5002, false, StaticHint.E_HintPriority.Low);
        // Clear and Undo otherwise change only on inventory events, so their state is recomputed
        // each time the menu becomes active.
        UpdateClearButton();
        UpdateUndoButton();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override bool OnEscape()
    {
        // Whether escape is accepted is decided by the base tutorial check against AfterPainted.
        return CanBeClosedBasedUponTutorial(Tutorial.E_Progress.AfterPainted);
    }

    void OnShowPaintShop(bool show)
    {
        m_PaintsInventory.Show(show);
        m_PaintCategories.Show(show);
        if (show)
        {

        }
        // Runs on both show and hide.
        Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
    }

    protected override void OnUpdate()
    {
        // When we are on loading screend after restart we don't do anything
        if (Game.LoadingScreenActive || Game.LoadInProgress)
            return;

        base.OnUpdate();

        // model is tested through its implicit bool conversion, so a missing model gives false
        // here.
        bool modelCompleted = model ? model.completed : false;
        // && binds tighter than ||, so this is true for a completed model without a box, or for a
        // boxed model whose current bag exists and is assembled; it is false when there is no
        // model.
        bool canAssemble =
            (model ? !model.hasBox && modelCompleted || model.hasBox && model.Box.currentBag != null && model.Box.currentBag.assembled : false);
        // Painting is allowed when there is no model, or when the model's WorkGroup is null or
        // empty.
        bool canPaint = model ? (model.WorkGroup == null || model.WorkGroup.empty) : true;

        bool isInChooseModelMenu = GameGui.Instance.ChooseModel.isShown;

        bool canBeReset = Player.Instance.BlackBoard.Desire.CanBeReset;
        // Example: with a non-empty WorkGroup, canPaint is false, so Reset Zoom is enabled when
        // the desire can be reset and Paint All becomes visible.
        m_ButtonResetZoom.IsEnabled = !canPaint && canBeReset;
        // Enabled only when a model exists and canAssemble is false, for example a model without a
        // box that is not yet completed.
        m_ButtonAssemble.IsEnabled = model && (!canAssemble);
        m_ButtonAssemble.IsVisible = !isInChooseModelMenu;
        m_ButtonResetZoom.IsVisible = !isInChooseModelMenu;
        m_ButtonPaintAll.IsVisible = !canPaint;

        // While the tutorial is unfinished and before WaitStartPainting, the close button stays
        // hidden; once the tutorial is finished this block no longer touches it, and
        // OnAdvanceTutorial shows it at End.
        if (!tutorial.finished)
        {
            if (tutorial.progress < Tutorial.E_Progress.WaitStartPainting)
                m_ButtonCloseInventory.IsVisible = false;
            else
                m_ButtonCloseInventory.IsVisible = true;
        }
    }

    void UpdateClearButton()
    {
        m_ButtonClear.IsEnabled = m_PaintsInventory.isAnyPaintUsed;
    }

    void UpdateUndoButton()
    {
        m_ButtonUndo.IsEnabled = m_PaintsInventory.paintUndoManager.isUndoAvailable;
    }

    void OnClearReleased(GuiButton button)
    {
        ShouldReallyUnpaintModel();
    }

    void OnUndoReleased(GuiButton button)
    {
        m_PaintsInventory.paintUndoManager.UndoPaint();
    }

    void OnPaintAllReleased(GuiButton button)
    {
        ShouldReallyPaintAll();
    }

    void ShouldReallyUnpaintModel()
    {
        var popup = Frontend.PushView<GuiViewPopupYesNoPaint>();
        // Stops when no popup was pushed; the model is unpainted only if the popup closes with a
        // yes result.
        if (popup.FastIsNull()) return;

        popup.Caption.TextID = 1015;
        popup.Text.TextID = 1016;
        popup.HasClosed += delegate(bool result)
        {
            if (result)
            {
                m_PaintsInventory.UnpaintModel();
            }
        };
    }

    void ShouldReallyPaintAll()
    {
        GuiViewPopupYesNoPaint popup = Frontend.PushView<GuiViewPopupYesNoPaint>();
        // Same confirmation pattern as unpainting, but a yes paints the whole model with the
        // current color.
        if (popup.FastIsNull()) return;

        popup.Caption.TextID = 1024;
        popup.Text.TextID = 1023;
        popup.HasClosed += delegate(bool result)
        {
            if (result)
            {
                m_PaintsInventory.PaintWholeModelCurrentColor();
            }
        };
    }

    protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
        if (progress == Tutorial.E_Progress.End)
        {
            m_ButtonCloseInventory.IsVisible = true;
        }
    }
}

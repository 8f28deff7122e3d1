/*
 * Tracks the user's place in the tutorial as an E_Progress value. The value is stored by name in
 * GameSave, loaded in BaseAwake, and saved on destroy and after each advance. Advance either steps
 * at once or runs _Advance. _Advance plays a completion sound, asks ShowTutorial listeners to hide
 * the hint, waits for OnTutorialHintDone, and pauses 0.3 s. It then increments the step, saves it
 * and notifies AdvanceTutorial. m_Advancing drops coroutine advances that overlap.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Object implementing the new tutorial
/// </summary>
public sealed class Tutorial : SingletonMonoBehaviourPersistent<Tutorial>
{
    /// <summary>
    /// Progress in the tutorial
    /// </summary>
    public enum E_Progress
    {
        /// <summary>
        /// Aliases share an underlying value, so Enum.Parse of any saved alias gives that value.
        /// ToString of an aliased value may return any of its names, and each of them parses back
        /// to the same step.
        /// </summary>
        Start = 0,
        // The names that only other screens compare with stand for the step they are met at; being
        // no steps of their own, they add none that nothing would advance.
        BoxClosed = Start,
        OpenBox,
        StartAssembly,
        OpenManual,
        AssemblyManual = OpenManual,
        MoveBag = OpenManual,
        DragPart,
        Orbit,
        FirstPartInserted = Orbit,
        Zoom,
        Pan,
        ResetZoom,
        SlideInventory,
        AttachPartInScrewDriverMode = SlideInventory,
        ConnectFirstPart,
        TurnThePage,
        AssembleWholeModel,
        PaintShop,
        RecenterWorkbench = PaintShop,
        ModelAssemblyExpert = PaintShop,
        PaintFirstPart,
        RecenterPaintShop = PaintFirstPart,
        AfterPainted,
        WaitStartPainting = AfterPainted,
        StickerShop,
        DragSticker,
        ApplySticker,
        AfterStickered,
        PhotoStudio,
        AfterColored = PhotoStudio,
        InPhotoStudio,
        MainMenu,
        WaitForTakePhoto = MainMenu,
        CollectibleItemTab = MainMenu,
        /// <summary>
        /// End is the final value: increments stop here, and finished is true from this point on.
        /// </summary>
        End
    }

    // The step from which a screen may be closed: the one whose hint points the way out of it.
    public static class Point
    {
        public const E_Progress ArrowWorkbench = E_Progress.PaintShop;
        public const E_Progress ArrowPaint = E_Progress.AfterPainted;
        public const E_Progress ArrowStickerShop = E_Progress.AfterStickered;
        public const E_Progress ArrowPhotoStudio = E_Progress.InPhotoStudio;
    }

    public static class Progress
    {
        // The box stands open and its Start button is the next thing to tap.
        public const E_Progress OpenedBoxH = E_Progress.StartAssembly;
    }

    public delegate void ShowTutorialDelegate(bool show, TutorialHint.E_ShowType showType);

    public delegate void AdvanceTutorialDelegate(E_Progress progress, bool stepCompleted, bool advanceImmediately);

    private const string STEP_COMPLETED_SOUND_NAME = "Tutorial/s_TUT_obj_fulfilled_01";

    [SerializeField]
    private string Start_PackageName = "DodgeViper_prefab";
    [SerializeField]
    private AudioClip StepCompletedSound;

    [SerializeField]
    private float Orbit_Angle = 30f;
    [SerializeField]
    private float Zoom_Distance = 0.8f;
    [SerializeField]
    private float Pan_Distance = 0.3f;

    public E_Progress progress { get; private set; }

    public bool finished { get { return progress >= E_Progress.End; } }

    public bool inProgress
    {
        get
        {
            // This is true only while the tutorial is unfinished and either the active model's
            // package is the start model or a Hub is present.
            return !finished && ((Game.Instance != null && Game.Instance.Model != null &&
                Game.Instance.Model.AssetBundleInfo.PackageName == Start_PackageName) || Hub.Instance != null);
        }
    }

    public ShowTutorialDelegate ShowTutorial;
    public AdvanceTutorialDelegate AdvanceTutorial;

    private bool m_HintDone;
    private bool m_HintShown;
    private bool m_Advancing;
    public bool hintShown { get { return m_HintShown; } }
    public bool advancing { get { return m_Advancing; } }

    public string startModel { get { return Start_PackageName; } }
    /// <summary>
    /// Restore passes this slot to GameSave.DeleteModel together with the start package.
    /// </summary>
    public int saveSlot { get { return -100; } }

    public float orbitAngle { get { return Orbit_Angle; } }
    public float zoomDist { get { return Zoom_Distance; } }
    public float panDist { get { return Pan_Distance; } }

    protected override void BaseAwake()
    {
        if (StepCompletedSound == null)
        {
            StepCompletedSound = Resources.Load<AudioClip>(STEP_COMPLETED_SOUND_NAME);
        }

        LoadProgress();
    }

    protected override void BaseDestroy()
    {
        SaveProgress();
    }

    public void Advance(bool stepCompleted = true, bool advanceImmediately = false, bool saveProgress = true)
    {
        if (advanceImmediately)
        {
            // The step is capped at End, which is what lets Skip's loop terminate.
            if (progress < E_Progress.End)
                progress++;

            if (saveProgress)
                SaveProgress();

            if (AdvanceTutorial != null) { AdvanceTutorial(progress, stepCompleted, advanceImmediately); }
        }
        else
            StartCoroutine(_Advance(stepCompleted, advanceImmediately));
    }

    public void OnTutorialHintDone()
    {
        m_HintDone = true;
        m_HintShown = false;
    }

    public void OnTutorialHintShown()
    {
        m_HintShown = true;
    }

    public void Skip()
    {
        // Each step advances immediately without a save; a single save follows once End is
        // reached.
        while (Instance.progress < E_Progress.End)
        {
            Advance(true, true, false);
        }

        SaveProgress();
    }

    public void Restore(E_Progress prog = E_Progress.Start)
    {
        // Any step can be set here. Only a return to Start deletes the saved tutorial model and
        // resets ShopBubbleShown.
        progress = prog;
        SaveProgress();

        //if we restart we delete the tutorial prefab
        if (progress == E_Progress.Start)
        {
            GameSave.DeleteModel(Start_PackageName, saveSlot);
            GameSave.ShopBubbleShown = false;
        }
    }

    public void Show(bool show, TutorialHint.E_ShowType showType)
    {
        if (ShowTutorial != null) { ShowTutorial(show, showType); }
    }

    private void SaveProgress()
    {
        GameSave.TutorialProgress = progress.ToString();
    }

    private void LoadProgress()
    {
        string progStr = GameSave.TutorialProgress;
        try
        {
            // Enum.Parse throws on a null, empty or unknown name, and any such failure resets
            // progress to Start.
            progress = (E_Progress)Enum.Parse(typeof(E_Progress), progStr);
        }
        catch
        {
            progress = E_Progress.Start;
        }
    }

    private IEnumerator _Advance(bool stepCompleted = true, bool advanceImmediately = false)
    {
        if (m_Advancing)
        {
            yield break;
        }

        E_Progress newProgress = (progress < E_Progress.End) ? progress + 1 : E_Progress.End;

        string featureUnlocked = newProgress.ToString();
        int timeSinceBuildStarted = (Game.Instance && Game.Instance.Model) ? Game.Instance.Model.TimeSinceBuildStarted : -1;

        WaitForEndOfFrame waitOneFrame = new WaitForEndOfFrame();

        // The flag is set before the first yield, so it is already set when StartCoroutine
        // returns, and a second call in the same frame is dropped.
        m_Advancing = true;

        if (stepCompleted && !advanceImmediately && StepCompletedSound != null && Player.Instance != null)
        {
            Player.Instance.PlayUniqueSound(StepCompletedSound);
        }

        // Both hint flags are cleared before the hide request, so a done flag left from an earlier
        // hint cannot skip the wait below.
        m_HintDone = false;
        m_HintShown = false;

        yield return waitOneFrame;

        // An immediate advance uses the Progress show type; otherwise the type is Success or
        // Failure, chosen by stepCompleted.
        Show(false, advanceImmediately ? TutorialHint.E_ShowType.Progress : stepCompleted ? TutorialHint.E_ShowType.Success : TutorialHint.E_ShowType.Failure);

        // Some listener must call OnTutorialHintDone. Until it does, m_Advancing stays set and
        // every later non-immediate advance is dropped.
        while (!m_HintDone) { yield return waitOneFrame; }

        yield return new WaitForSeconds(0.3f);

        // The step is read again after the waits, so any immediate advances made meanwhile are
        // built on rather than overwritten.
        if (progress < E_Progress.End)
            progress++;

        SaveProgress();

        if (AdvanceTutorial != null) { AdvanceTutorial(progress, stepCompleted, advanceImmediately); }

        m_Advancing = false;

        yield break;
    }
}

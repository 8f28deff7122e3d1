/*
 * Carries data across scene loads in a ScriptableObject singleton that is created on first access.
 * It holds the model to load, shop and gift flags, and a tutorial ModelInfo that is built lazily.
 * LoadScene runs the transition as a coroutine through Coroutines with Instance as owner, and it
 * refuses to start while one is already busy. The transition stops music, fades, shows the loading
 * screen, stores the model to load, frees unused assets, and then loads the scene asynchronously
 * with activation held until it reaches 0.9. The progress bar covers only the first half across
 * these stages.
 */
using System.Collections;
using UnityEngine;

public class PersistentInfo : ScriptableObject
{
    #region Singleton
    private static PersistentInfo m_Instance = null;
    public static PersistentInfo Instance
    {
        get
        {
            // The instance is created by the first read of Instance.
            if (m_Instance == null)
            {
                m_Instance = ScriptableObject.CreateInstance<PersistentInfo>();
            }
            return m_Instance;
        }
        private set { m_Instance = value; }
    }
    #endregion

    #region Public

    public ModelInfo modelInfo { get; set; }

    public bool hasModelToLoad
    {
        get { return modelInfo != null; }
    }

    public string packageName { get; set; }

    public ModelInfo tutorialModelInfo
    {
        get
        {
            if (m_TutorialModelInfo == null)
            {
                // The tutorial model is loaded only to copy its AssetBundleInfo. The reference is
                // then dropped, and unused assets are unloaded and collected. If loading returns
                // null, the field stays null and the next read tries again.
                var tutorial = TelrotroUtils.LoadTutorialModel();

                if (tutorial != null)
                {
                    m_TutorialModelInfo = new ModelInfo(tutorial.AssetBundleInfo);

                    tutorial = null;
                    Resources.UnloadUnusedAssets();
                    System.GC.Collect();
                }
            }

            return m_TutorialModelInfo;
        }
        private set { m_TutorialModelInfo = value; }
    }

    public bool isSceneTransition { get; set; }

    public float timeSinceFirstRun { get; set; }

    public bool openShopAfterLoad { get; set; }

    public E_ProductType shopCategory { get { return m_categoryToOpen; } }

    public bool openGiftPopup { get; set; }

    public string giftedProduct { get; set; }

    #endregion


    #region MonoBehaviour

    private void OnEnable()
    {
        ExceptionLogger.Register();

        // The flag is reset on enable; _LoadScene sets it once the model to load has been stored.
        isSceneTransition = false;

        if (BuildInfo.Instance)
        {
        }

        Application.backgroundLoadingPriority = ThreadPriority.High;
    }

    private void OnDisable()
    {
        ExceptionLogger.Unregister();
    }

    #endregion


    #region Scene transition

    public static void LoadScene(string scene, ModelInfo modelToLoad, bool fadeIn = true)
    {
        // Only one transition runs at a time; a call made while one is busy is silently ignored.
        if (Coroutines.IsBusy(Instance))
            return;

        Coroutines.Start(Instance, Instance._LoadScene(scene, modelToLoad, fadeIn), true);
    }

    /// <summary>
    /// Music is stopped first. The screen then fades in over 0.15 s before the loading screen
    /// appears, and the fade-out that follows reveals it.
    /// </summary>
    private IEnumerator _LoadScene(string scene, ModelInfo modelToLoad, bool fadeIn = true)
    {
        if (Game.Instance != null)
        {
            Game.Instance.Jukebox.Stop();
        }
        else if (Hub.Instance != null)
        {
            Hub.Instance.Jukebox.Stop();
        }

        if (fadeIn)
        {
            yield return GuiFader.FadeIn(0.15f);
        }

        GuiViewLoadingScreen.SetLoadingTarget(scene);
        GuiViewLoadingScreen loadingScreen = GuiFrontendTelrotro.ShowScreen<GuiViewLoadingScreen>();
        loadingScreen.progressBar.SetValue(0);

        yield return GuiFader.FadeOut(0.15f);

        // The active model is cleared before the unload below, so the unload can treat that
        // model's assets as unused.
        if (Game.Instance != null)
            Game.Instance.SetActiveModel(null);

        modelInfo = modelToLoad;
        // packageName is an empty string when no model is given.
        packageName = modelInfo != null ? modelInfo.PackageName : string.Empty;

        isSceneTransition = true;

        var endOfFrame = new WaitForEndOfFrame();

        // Ask Unity to free up memory
        AsyncOperation statusUnload = Resources.UnloadUnusedAssets();
        // The unload moves the bar from 0 to 0.25.
        while (!statusUnload.isDone)
        {
            // Here, we clamp the "progress value" to a maximum of 25% of total progress.
            loadingScreen.progressBar.SetValue(statusUnload.progress * 0.25f);
            yield return null;
        }

        yield return endOfFrame;

        AsyncOperation status = Application.LoadLevelAsync(scene);
        // Pause the scene as soon as it's loaded.
        // This will make it stay at progress 0.9 and stop there.
        status.allowSceneActivation = false;

        // Wait until the scene is done loading.
        while (!status.isDone && status.progress < 0.9f)
        {
            // Because activation is held, loading stops at 0.9, so the bar moves from 0.25 to 0.25
            // + 0.9 * 0.25 = 0.475.
            loadingScreen.progressBar.SetValue(0.25f + status.progress * 0.25f);
            yield return null;
        }

        // Activation is released here, and the scene switch happens after this point.
        status.allowSceneActivation = true;

        yield return endOfFrame;
    }

    #endregion

    private ModelInfo m_TutorialModelInfo;
    private E_ProductType m_categoryToOpen;

    #region Public

    /// <summary>
    /// The category and the flag are read back through shopCategory and openShopAfterLoad.
    /// </summary>
    public void SetOpenShopAuto(E_ProductType type)
    {
        m_categoryToOpen = type;
        openShopAfterLoad = true;
    }

    #endregion
}

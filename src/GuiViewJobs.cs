/*
 * Lists the current model's saved jobs as thumbnails in a list of MAX_JOBS slots and lets the user
 * switch to a job, create one or delete one. OnOpen reads the model's save info, points a capture
 * component on the main camera at a small render texture that serves as the live thumbnail of the
 * current job, and builds thumbnail and mapping arrays indexed by job. The list pulls from those
 * arrays through IGuiListDataProvider. Clicking another slot runs ChangeJob_Coroutine, which fades
 * out, saves the current job and its thumbnail, reloads or resets the model, and rebuilds the
 * thumbnails. Manage mode, toggled by the buttons and by Escape, shows the delete buttons, and a
 * delete goes through a confirmation popup into DeleteJob.
 */
using System.Collections;
using UnityEngine;

public sealed class GuiViewJobs : GuiView, IGuiListDataProvider
{
    /// <summary>
    /// ItemsCount always reports this fixed size. Slots at or past m_JobsCount are drawn as Create
    /// or Empty instead of as saved jobs.
    /// </summary>
    public const int MAX_JOBS = 5;

    private const string FADER             = "Fader";
    private const string HINT              = "Hint";
    private const string BUTTON_MANAGE     = "ButtonManage";
    private const string BUTTON_DONE       = "Button_Done";
    private const string BUTTON_CLOSE      = "CloseButton";
    private const string GROUP_DONE        = "DoneGroup";

    //-----------------------------

    private RenderTexture m_JobThumbnailRenderTexture;
    /// <summary>
    /// PrepareThumbnails substitutes this texture when a saved thumbnail fails to load.
    /// ReleaseTexture skips it, so it is never destroyed here.
    /// </summary>
    public Texture2D m_ThumbnailPlaceholder = null;

    private Model              m_Model                = null;
    private string             m_ModelName            = null;
    /// <summary>
    /// This is the index of the loaded job within [0, m_JobsCount). It also becomes the list
    /// selection, and it is the slot whose thumbnail is the live capture target.
    /// </summary>
    private int                m_CurrentJob           = 0;
    private int                m_JobsCount            = 0;
    private GuiCoreList        m_List                 = null;
    private Fader              m_Fader;
    private GuiButton          m_ButtonManage         = null;
    private GuiButton          m_ButtonDone           = null;
    private GuiButton          m_ButtonClose          = null;

    //-----------------------------
    private GuiBehaviour       m_GroupDone            = null;

    private GuiBehaviour       m_Hint                 = null;

    private bool               m_IsManaging           = false;

    /// <summary>
    /// These are parallel arrays with one entry per saved job. PrepareThumbnails sizes them to
    /// m_JobsCount, so whenever the count grows they must be rebuilt.
    /// </summary>
    private Texture[]          m_Thumbnails           = null;
    private Rect[]             m_Mapping              = null;

    private MFCaptureCameraFX  m_CameraCapture        = null;
    /// <summary>
    /// The capture target is created once in OnOpen and kept across later opens, while the capture
    /// component's Target is cleared in OnClosed.
    /// </summary>
    private RenderTexture      m_CameraCaptureTarget  = null;
    private Material           m_CameraCaptureMaterial = null;

    //---------------------------------------------------------------------

    #region Engine events

    protected override void OnInitialize()
    {
        base.OnInitialize();

        //---

        m_List = this.GetChild<GuiCoreList>(true);
        // The list draws its items through this provider, and ItemReleased routes clicks to
        // OnItemClicked.
        m_List.DataProvider = this;
        m_List.ItemReleased += OnItemClicked;

        //---

        GuiImage fader = this.GetChild<GuiImage>(FADER, true);
        m_Fader        = new Fader(fader);
        m_Hint         = GetChild(HINT, true);
        m_GroupDone    = GetChild(GROUP_DONE, true);

        m_ButtonManage = this.GetChild<GuiButton>(BUTTON_MANAGE, true);
        m_ButtonManage.Released += OnManageClicked;
        m_ButtonDone   = this.GetChild<GuiButton>(BUTTON_DONE, true);
        m_ButtonDone.Released += OnDoneClicked;
        m_ButtonClose  = this.GetChild<GuiButton>(BUTTON_CLOSE, true);
        m_ButtonClose.Released += OnCloseClicked;

        //---

        Camera camera = Camera.main;
        // An existing capture component on the main camera is reused and one is added only if it
        // is absent, so initialising again does not stack components.
        m_CameraCapture = camera.gameObject.GetComponent<MFCaptureCameraFX>();
        if (m_CameraCapture == null)
            m_CameraCapture = camera.gameObject.AddComponent<MFCaptureCameraFX>();

        // This view owns the material. OnDeinitialize detaches it from the capture component
        // before destroying it.
        m_CameraCaptureMaterial = new Material(Shader.Find("Telrotro/BlitTextureNoAlpha"));
        m_CameraCapture.SetBlitMaterial(m_CameraCaptureMaterial, 0);
    }

    //-----------------------------------------------------------------

    protected override void OnDeinitialize()
    {
        m_ButtonManage.Released -= OnManageClicked;
        m_ButtonClose.Released  -= OnCloseClicked;

        // Restores the fader image's cached material and destroys any cloned background material
        // and texture it made.
        m_Fader.ReleaseTexture();

        m_List.DataProvider = null;
        m_List.ItemReleased -= OnItemClicked;

        if (m_CameraCaptureMaterial != null)
        {
            m_CameraCapture.SetBlitMaterial(null, -1);
            Object.Destroy(m_CameraCaptureMaterial);
            m_CameraCaptureMaterial = null;
        }

        base.OnDeinitialize();
    }

    //-----------------------------------------------------------------

    protected override void OnOpen()
    {
        base.OnOpen();

        m_Model                = Game.Instance.Model;
        string modelName     = m_Model.AssetBundleInfo.PackageName;
        // Saves are keyed by the asset bundle package name, falling back to the model object's
        // name when that is empty. Every GameSave call here uses this key.
        m_ModelName            = !string.IsNullOrEmpty(modelName) ? modelName: m_Model.name;
        GameSave.GetModelSavesInfo(m_ModelName, out m_CurrentJob, out m_JobsCount);

        //-------------------------------

        if (m_CameraCaptureTarget == null)
        {
            // The width is fixed at 200 pixels and the height follows the screen aspect. On a
            // 1920x1080 screen the height is 200 * 1080 / 1920 = 112.5, truncated to 112. The
            // texture has no depth buffer.
            m_CameraCaptureTarget = new RenderTexture(200, (int)(200.0f * ((float)Screen.height / Screen.width)),
                                                      0, RenderTextureFormat.ARGB32);
        }

        m_CameraCapture.Target = m_CameraCaptureTarget;

        // The main camera renders once after the target is assigned, so the capture target has
        // content before PrepareThumbnails uses it as the current job's thumbnail.
        Camera.main.Render();

        //-------------------------------

        m_Fader.UpdateTexture();
        PrepareThumbnails();

        //-------------------------------

        m_List.Selection = m_CurrentJob;
        m_List.Invalidate();

        UpdateButtonManage();
        
        GameCamera.Instance.autoRotate.isRotating = true;
    }

    //-----------------------------------------------------------------

    protected override void OnClosed()
    {
        // The current job's thumbnail is saved as a cropped PNG of the live capture. This has to
        // happen before the capture target is detached and the thumbnails are released.
        GameSave.SaveModelThumb(m_ModelName, m_CurrentJob, GetCopyOfCurrentTexture().EncodeToPNG());
        GameCamera.Instance.ChangeActiveStateOfPhotoCamera(false);

        if (m_CameraCapture != null)
            m_CameraCapture.Target = null;

        // Loaded and copied thumbnails are destroyed here, and m_Thumbnails becomes null so the
        // next OnOpen rebuilds the arrays.
        ReleaseThumbnails();

        m_IsManaging = false;

        m_Model      = null;
        m_Thumbnails = null;
        m_Mapping    = null;


        base.OnClosed();
    }

    //-----------------------------------------------------------------

    protected override void OnVisible ()
    {
        base.OnVisible();

        //---

        SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint (6007, false, StaticHint.E_HintPriority.Low);
    }

    #endregion

    //---------------------------------------------------------------------

    #region Events

    protected override bool OnEscape()
    {
        GameCamera.Instance.ChangeActiveStateOfPhotoCamera(false);

        // The photo camera is switched off in every case. Escape only leaves manage mode on key-up
        // while managing; otherwise it falls through to the base handling.
        if (!m_IsManaging || (GuiEvent.Current.EventType != GuiEvent.Type.KeyUp))
            return base.OnEscape();

        SetIsManaging(false);
        return true;
    }

    //-----------------------------------------------------------------

    private void OnItemClicked(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        // Clicking the current job closes the view. Any other enabled slot, including the Create
        // slot at index m_JobsCount, starts the switch coroutine.
        if (index == m_CurrentJob)
            Close();
        else
            Coroutines.Start(ChangeJob_Coroutine(index), false);
    }

    //-----------------------------------------------------------------

    private void OnManageClicked(GuiButton button)
    {
        SetIsManaging(true);
    }

    //-----------------------------------------------------------------

    private void OnDoneClicked(GuiButton button)
    {
        SetIsManaging(false);
    }

    //-----------------------------------------------------------------

    private void OnCloseClicked(GuiButton button)
    {
        // While managing, the close button first leaves manage mode, and it closes the view only
        // from normal mode.
        if (!m_IsManaging)
            Close();
        else
            SetIsManaging(false);
    }

    //-----------------------------------------------------------------

    private void DeleteJob(int index)
    {
        // Indices past the saved jobs are ignored, and the last remaining job is never deleted.
        if (index >= m_JobsCount)
            return;

        if (m_JobsCount <= 1)
            return;

        GameSave.DeleteModel(m_ModelName, index);

        // When the current job is deleted, its thumbnail is released. If it was the last job, the
        // current index steps back; otherwise later entries shift down into its slot. For example,
        // deleting current job 3 of 4 makes job 2 current. The coroutine then runs with
        // fromDeleted set, so the model is not saved back under the deleted index.
        if (index == m_CurrentJob)
        {
            ReleaseTexture(m_Thumbnails[m_CurrentJob]);

            if (m_CurrentJob == m_JobsCount - 1)
            {
                m_CurrentJob--;
            }
            else
            {
                for (int i = m_CurrentJob; i < m_JobsCount - 1; i++)
                {
                    m_Thumbnails[i] = m_Thumbnails[i + 1];
                    m_Mapping[i]    = m_Mapping[i + 1];
                }
            }

            m_JobsCount--;

            // Manage mode is cleared directly here. The coroutine's UpdateButtonManage and
            // Invalidate then refresh the buttons and the list.
            if (m_JobsCount <= 1)
                m_IsManaging = false;

            Coroutines.Start(ChangeJob_Coroutine(m_CurrentJob, true), false);
        }
        else
        {
            // When another job is deleted, the arrays are rebuilt from the saves after the counts
            // change. The current index moves down when the deleted job came before it: with
            // current 3, deleting 1 makes it 2.
            ReleaseThumbnails();

            if (index < m_CurrentJob)
                m_CurrentJob--;

            m_JobsCount--;

            PrepareThumbnails();

            if (m_JobsCount > 1)
            {
                UpdateButtonManage();
                m_List.Invalidate();
            }
            else
            {
                // SetIsManaging also refreshes the buttons and the list, so both branches redraw.
                SetIsManaging(false);
            }
        }
    }

    //-----------------------------------------------------------------

    private IEnumerator ChangeJob_Coroutine(int index, bool fromDeleted = false)
    {
        // Switching to an existing job loads it without copying. For a new slot the popup decides.
        // PaintjobOnly loads, copies and clears. Duplicate loads and copies. Any other
        // non-cancelled answer leaves load false and takes the reset branch, where copy and clear
        // are not used.
        bool load  = true;
        bool copy  = false;
        bool clear = false;

        if (index >= m_JobsCount)
        {
            GuiViewPopupNewJob popup = AskUserIfDisassemblyOrClear(index);
            // The coroutine polls the popup each frame. A cancel exits before input is disabled,
            // so nothing changes.
            while (popup.IsOpen)
                yield return null;

            if (popup.Cancel)
                yield break;

            load  = popup.PaintjobOnly || popup.Duplicate;
            copy  = true;
            clear = popup.PaintjobOnly;
        }

        // Pending input is discarded and input stays off for the whole transition. It is
        // re-enabled only at the end.
        InputManager.FlushInput();
        InputManager.Enabled = false;

        //-------------------------

        if (load)
        {
            m_Fader.FadeAlpha = 0.0f;
            m_Fader.IsVisible = true;

            // Alpha rises 4 units per second. At 60 fps each frame adds about 0.067, so the fader
            // is opaque in about 15 frames, or 0.25 s.
            while (m_Fader.FadeAlpha < 1.0f)
            {
                m_Fader.FadeAlpha += Time.deltaTime * 4.0f;
                yield return null;
            }
            yield return null; // hide grid, arrow
        }
        else
        {
            yield return GuiFader.FadeIn();
        }

        // The crop is taken from the live capture target before the current job changes, so it
        // shows the job being left.
        Texture2D texture = GetCopyOfCurrentTexture();
        float ratio   = GetThumbnailRatio();

        // Unless the current job was just deleted, its model and thumbnail are saved under the old
        // index and its array entry becomes the static copy. Only then does m_CurrentJob move to
        // the target and get recorded as the current save.
        if (!fromDeleted)
        {
            m_Model.Save_Json(m_CurrentJob);
            GameSave.SaveModelThumb(m_ModelName, m_CurrentJob, texture.EncodeToPNG());

            m_Thumbnails[m_CurrentJob] = texture;
            m_Mapping[m_CurrentJob]    = GetThumbnailMapping(texture, ratio);

            m_CurrentJob = index;
            GameSave.SetCurrentModelSave(m_ModelName, m_CurrentJob);
        }

        if (load)
        {
            m_List.Invalidate();

            // Only the slot at index m_JobsCount is enabled as new, so the current model is saved
            // again as the new last job. With clear, paints and stickers are reset first, so the
            // new save starts without them.
            if (copy)
            {
                yield return null; // wait until all renderers become invisible

                if (clear)
                {
                    m_Model.ResetPaints();
                    m_Model.ResetStickers();
                }

                m_Model.Save_Json(m_CurrentJob);

                m_JobsCount++;
            }

            // Auto rotation and capture are paused while the model is reset and reloaded, and
            // restarted afterwards.
            GameCamera.Instance.autoRotate.isRotating = false;
            m_CameraCapture.enabled = false;

            Game.Instance.Model.ResetToDefaultState();
            yield return Game.Instance.ReloadModel();
            if (Game.Instance.AssemblyManual != null)
                Game.Instance.AssemblyManual.Show(false, false);

            // After a copy the arrays are one entry short, so they are rebuilt from the saves.
            // Otherwise only the current slot changes: its static copy is destroyed and the live
            // capture target takes its place.
            if (copy)
            {
                ReleaseThumbnails();
                PrepareThumbnails();
            }
            else
            {
                ReleaseTexture(m_Thumbnails[m_CurrentJob]);

                m_Thumbnails[m_CurrentJob] = m_CameraCaptureTarget;
                m_Mapping[m_CurrentJob]    = GetThumbnailMapping(m_CameraCaptureTarget, ratio);
            }

            GameCamera.Instance.autoRotate.isRotating = true;
            m_CameraCapture.enabled = true;

            m_List.Invalidate();

            // The fader fades back at the same rate, is hidden, and then takes a fresh copy of the
            // background.
            while (m_Fader.FadeAlpha > 0.0f)
            {
                m_Fader.FadeAlpha -= Time.deltaTime * 4.0f;
                yield return null;
            }
            m_Fader.IsVisible = false;
            m_Fader.UpdateTexture();
        }
        else
        {
            // The no-load path resets the model to its default state, closes the box cover if it
            // is open, resets the model, and then fades the GUI fader out.
            Game.Instance.Model.ResetToDefaultState();

            if (Game.Instance.Model.Box.isCoverOpened == true)
            {
                yield return Game.Instance.Model.Box.OpenCloseCover(false, false);
            }

            yield return Game.Instance.ResetModel();

            GuiFader.FadeOut();
        }

        UpdateButtonManage();

        yield return null; // until all visibility changes propagate

        // OnClosed clears m_Model, so if the view closed during the transition the sticker refresh
        // is skipped.
        if (m_Model != null)
        {
            m_Model.RefreshStickers();
            yield return null; // wait until all renderers become visible
            yield return null; // wait until model properly positions itself (after screen change caused spinner update)
        }

        InputManager.Enabled = true;

        yield break;
    }

    #endregion

    //---------------------------------------------------------------------

    private GuiJobRenderer.E_Type DeduceType(int index)
    {
        // With 3 jobs, indices 0 to 2 are Used, index 3 is Create (Empty while managing), and
        // index 4 is Empty.
        if (index < m_JobsCount)
            return GuiJobRenderer.E_Type.Used;

        if ((index == m_JobsCount) && !m_IsManaging)
            return GuiJobRenderer.E_Type.Create;

        return GuiJobRenderer.E_Type.Empty;
    }

    //-----------------------------------------------------------------

    private static int resultTextureCounter = 0;
        
    /// <summary>
    /// The list calls this for each of the MAX_JOBS slots whenever it is invalidated, so every
    /// property is set from the current state each time.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        bool mustShowHideDelBtn = true;
        GuiJobRenderer _renderer = (GuiJobRenderer)renderer;
        // A slot is enabled only if it is a saved job other than the current one or the first free
        // slot, and never while managing. With 3 jobs and current 1, slots 0, 2 and 3 are enabled.
        _renderer.IsEnabled = (index <= m_JobsCount) && (index != m_CurrentJob) && !m_IsManaging;
        _renderer.IsCurrent = (index == m_CurrentJob);
        _renderer.Type      = DeduceType(index);
        _renderer.Texture   = (index < m_JobsCount) ? m_Thumbnails[index] : null;
        _renderer.Mapping   = (index < m_JobsCount) ? m_Mapping[index] : new Rect(0, 0, 1, 1);

        // Delete buttons show only in manage mode, only on saved jobs, and only when more than one
        // job exists, which matches DeleteJob's guard.
        _renderer.ButtonDelete.IsVisible = (m_JobsCount > 1) && (index < m_JobsCount) && (m_IsManaging == mustShowHideDelBtn);
        // Assignment replaces the previous handler, so a reused renderer does not pile up
        // handlers. The closure captures this call's index.
        _renderer.ButtonDelete.Released = delegate(GuiButton button)
        {
            ShouldReallyDeleteJob(index);
        };
    }

    //-----------------------------------------------------------------

    int IGuiListDataProvider.ItemsCount
    {
        get { return MAX_JOBS; }
    }

    //---------------------------------------------------------------------

    private void PrepareThumbnails()
    {
        // The arrays are built once; callers must call ReleaseThumbnails first to rebuild them, as
        // DeleteJob and the copy path do.
        if (m_Thumbnails != null)
            return;

        m_Thumbnails = new Texture[m_JobsCount];
        m_Mapping    = new Rect[m_JobsCount];

        float ratio = GetThumbnailRatio();

        for (int i = 0; i < m_JobsCount; i++)
        {
            // The current job uses the live capture target and the others are loaded from the
            // saves. A missing thumbnail falls back to the placeholder if one is set; otherwise it
            // stays null and its mapping is the full width.
            Texture texture = (i == m_CurrentJob) ? (Texture)m_CameraCaptureTarget : GameSave.LoadModelThumb(m_ModelName, i);
            if (texture == null && m_ThumbnailPlaceholder != null)
            {
                texture = m_ThumbnailPlaceholder;
            }

            m_Thumbnails[i] = texture;
            m_Mapping[i]    = GetThumbnailMapping(texture, ratio);
        }
    }

    //-----------------------------------------------------------------

    private float GetThumbnailRatio()
    {
        // The ratio is the width-to-height ratio of the list item renderer, or 1 when the height
        // is zero.
        Vector2 size        = m_List.ItemRenderer.GuiTransform.LocalPosition.size;
        return (size.y > 0.0f) ? size.x / size.y : 1.0f;
    }

    //-----------------------------------------------------------------

    private static Rect GetThumbnailMapping(Texture thumbnail, float ratio)
    {
        // s is the fraction of the texture's width that matches the item's aspect, centred
        // horizontally. For a 150x100 item (ratio 1.5) and a 200x112 texture, s = 1.5 * 0.56 =
        // 0.84, giving Rect(0.08, 0, 0.84, 1).
        float s = (thumbnail != null) && (thumbnail.width > 0) ?
                   ratio * ((float)thumbnail.height / thumbnail.width) : 1.0f;
        return new Rect((1.0f - s) * 0.5f, 0.0f, s, 1.0f);
    }

    //-----------------------------------------------------------------

    private void ReleaseThumbnails()
    {
        // m_Mapping is left in place; PrepareThumbnails reallocates both arrays.
        foreach (Texture thumbnail in m_Thumbnails)
            ReleaseTexture(thumbnail);

        m_Thumbnails = null;
    }

    //-----------------------------------------------------------------

    private void ReleaseTexture(Texture texture)
    {
        // Shared textures are skipped. Every other loaded or copied thumbnail is destroyed.
        if ((texture == m_CameraCaptureTarget) || // live capture
            (texture == m_ThumbnailPlaceholder) || // placeholder
            (texture == m_JobThumbnailRenderTexture)) // thumbnail render target
            return; // not cleaned, used by current screen

        Object.Destroy(texture);
    }

    //-----------------------------------------------------------------

    private Texture2D GetCopyOfCurrentTexture ()
    {
        // ReadPixels reads from the active render texture, so the capture target is made active
        // and the previous target is restored afterwards.
        var previousRT = RenderTexture.active;
        RenderTexture.active = m_CameraCaptureTarget;

        //-----------------

        Vector2 size       = m_List.ItemRenderer.GuiTransform.LocalPosition.size;
        // The crop width is the target height times the item ratio, capped at the target width.
        // For a 200x112 target and ratio 1.5, the width is min(200, 168) = 168, read from x =
        // floor(32 * 0.5) = 16.
        int     thumbWidth = size.y > 0.0f ? Mathf.Min (m_CameraCaptureTarget.width, (int) (m_CameraCaptureTarget.height * (size.x / size.y))) : m_CameraCaptureTarget.width;

        var copyOfScreenshot = new Texture2D (thumbWidth, m_CameraCaptureTarget.height, TextureFormat.RGB24, false);
        copyOfScreenshot.ReadPixels (new Rect (Mathf.Floor ((m_CameraCaptureTarget.width - thumbWidth) * 0.5f), 0, thumbWidth, m_CameraCaptureTarget.height), 0, 0);
        copyOfScreenshot.Apply();

        RenderTexture.active = previousRT;

        return  copyOfScreenshot;
    }

    //-----------------------------------------------------------------

    private void SetIsManaging(bool state)
    {
        // Entering manage mode resets the static hint.
        m_IsManaging = state;

        if (m_IsManaging)
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.Reset ();

        UpdateButtonManage();

        m_List.Invalidate();
    }

    //-----------------------------------------------------------------

    private void UpdateButtonManage()
    {
        // The manage button needs at least two jobs and is hidden while managing. The hint and the
        // Done group show only while managing.
        m_ButtonManage.Parent.IsVisible = (m_JobsCount > 1) && !m_IsManaging;
        m_Hint.IsVisible = m_IsManaging;
        m_GroupDone.IsVisible = m_IsManaging;
    }

    //-----------------------------------------------------------------

    private GuiViewPopupNewJob AskUserIfDisassemblyOrClear(int index)
    {
        // The popup is placed left of the clicked item. Its centre x is the item's left edge minus
        // half the popup's width minus 10% of the item's width. Its centre y is the item's centre,
        // clamped so the popup stays within the canvas height. The arrow is then aligned with the
        // item's vertical centre.
        GuiViewPopupNewJob popup = Frontend.PushView<GuiViewPopupNewJob>();

        // adjust position
        GuiBehaviour group = popup.GetChild<GuiBehaviour>("/Group", false);
        Rect popupRect = group.GuiTransform.Position;
        Rect itemRect  = m_List.GetItemPosition(index);
        Vector2 margin = new Vector2(popupRect.width * 0.5f + itemRect.width * 0.1f,
                                     popupRect.height * 0.5f + itemRect.height * 0.1f);
        popupRect.center = new Vector2(itemRect.xMin - margin.x,
                                       Mathf.Clamp(itemRect.center.y, margin.y, Frontend.Canvas.Size.y - margin.y));
        group.GuiTransform.LocalPosition = group.GuiTransform.CanvasToLocalPosition(popupRect);

        // adjust arrow
        GuiBehaviour arrow = group.GetChild<GuiBehaviour>("/arrow", false);
        Rect arrowRect = arrow.GuiTransform.Position;
        arrowRect.center = new Vector2(arrowRect.center.x, itemRect.center.y);
        arrow.GuiTransform.LocalPosition = arrow.GuiTransform.CanvasToLocalPosition(arrowRect);

        return popup;
    }

    //-----------------------------------------------------------------

    private void ShouldReallyDeleteJob(int index)
    {
        // The confirmation popup is placed at the item's centre, and the job is deleted only when
        // the popup closes with a positive result.
        GuiViewPopupYesNoGoToTheShop popup = Frontend.PushView<GuiViewPopupYesNoGoToTheShop>();
        popup.initPosition = m_List.GetItemPosition(index).center;
        popup.Caption.TextID = 6009;

        popup.HasClosed += delegate(bool result)
        {
            if (result)
                DeleteJob(index);
        };
    }

    //-----------------------------------------------------------------

    private void InitRenderTargetsEtc ()
    {
        if (null == m_JobThumbnailRenderTexture)
        {
            // This texture has the same size rule as the capture target but with a 24-bit depth
            // buffer. ReleaseTexture never destroys it.
            m_JobThumbnailRenderTexture   = new RenderTexture (200, (int)(200.0f * ((float)Screen.height / Screen.width)), 24, RenderTextureFormat.ARGB32);
            m_JobThumbnailRenderTexture.name = "JobThumbnailRenderTexture";
        }
    }

    //-----------------------------------------------------------------

    private void DeinitRenderTargetsEtc ()
    {
        if (null != m_JobThumbnailRenderTexture)
        {
            Object.Destroy (m_JobThumbnailRenderTexture);
            m_JobThumbnailRenderTexture = null;
        }
    }


    //---------------------------------------------------------------------
    private Texture2D GetCurrentLiveViewTexture(bool onlyRender)
    {
        Texture2D texture2D = null;
        // The photo camera renders into the job thumbnail texture. With onlyRender the method
        // returns null. Otherwise its pixels are read into a new RGB24 texture named with a
        // running counter, and the caller owns that texture.
        GameCamera.Instance.RenderScreenPhoto(m_JobThumbnailRenderTexture);

        if (!onlyRender)
        {
            texture2D = new Texture2D(m_JobThumbnailRenderTexture.width, m_JobThumbnailRenderTexture.height, TextureFormat.RGB24, false);
            texture2D.name = "JobThumbnailTexture" + resultTextureCounter.ToString();
            resultTextureCounter++;

            var previousRT = RenderTexture.active;
            RenderTexture.active = m_JobThumbnailRenderTexture;

            texture2D.ReadPixels(new Rect (0, 0, texture2D.width, texture2D.height), 0, 0);
            texture2D.Apply();

            RenderTexture.active = previousRT;
        }

        return texture2D;
    }

    //---------------------------------------------------------------------

    #region Fader

    private struct Fader
    {
        /// <summary>
        /// The image's original material, mapping and colour are kept so the fader can revert when
        /// there is no background. The static counter gives each cloned material a distinct name.
        /// </summary>
        private readonly GuiImage   m_Image;

        private readonly Material   m_CachedMaterial;
        private readonly Rect       m_CachedMapping;
        private readonly Color      m_CachedColor;

        private static int m_NextMaterialIndex = 0;

        //-----------------------------------------------------------------

        public Fader(GuiImage image)
        {
            m_Image           = image;
            // The fader starts transparent and hidden, so nothing shows until a transition raises
            // FadeAlpha.
            m_Image.FadeAlpha = 0.0f;
            m_Image.IsVisible = false;

            m_CachedMaterial = m_Image.Material;
            m_CachedMapping  = m_Image.Mapping;
            m_CachedColor    = m_Image.Color;
        }

        //-----------------------------------------------------------------

        public bool IsVisible
        {
            get    { return m_Image.IsVisible; }
            set    { m_Image.IsVisible = value; }
        }

        //-----------------------------------------------------------------

        public float FadeAlpha
        {
            get    { return m_Image.FadeAlpha; }
            set    { m_Image.FadeAlpha = value; }
        }

        //-----------------------------------------------------------------

        public void UpdateTexture()
        {
            UpdateTexture(false);
        }

        //-----------------------------------------------------------------

        public void ReleaseTexture()
        {
            UpdateTexture(true);
        }

        //-----------------------------------------------------------------

        private void UpdateTexture(bool clean)
        {
            Material  old     = null;
            // When cleaning, or when there is no camera or background texture, the cached look is
            // restored. A background whose name differs from the current one gets a new material
            // holding a cloned, darkened copy. A background with the same name changes nothing.
            Texture   current = (!clean && GameCamera.Instance != null) ? GameCamera.Instance.Background.BackgroundTexture : null;
            Material  material;

            if (current == null) // no background texture
            {
                old            = m_Image.Material;
                m_Image.Material = m_CachedMaterial;
                m_Image.Mapping  = m_CachedMapping;
                m_Image.Color    = m_CachedColor;
            }
            else if (current.name != m_Image.Material.mainTexture.name)
            {
                old = m_Image.Material;

                material        = new Material(m_CachedMaterial);
                material.name   = string.Format("{0}_{1}_{2}", m_CachedMaterial.name,
                                              current.name, m_NextMaterialIndex);
                material.mainTexture = CloneTexture(current);
                m_NextMaterialIndex++;

                m_Image.Material = material;
                m_Image.Mapping  = new Rect(0, 0, 1, 1);
                m_Image.Color    = new Color(0.4f, 0.4f, 0.4f); // discount texture's brightness
            }

            // Only materials this struct created are destroyed, together with their cloned
            // textures; the cached original is kept.
            if ((old != null) && (old != m_CachedMaterial))
            {
                Object.Destroy(old.mainTexture);
                Object.Destroy(old);
            }
        }

        //-----------------------------------------------------------------

        private Texture2D CloneTexture(Texture source)
        {
            if (source == null)
                return null;

            // The source is blitted into a temporary target, which is read back into a readable
            // Texture2D. The previous buffers are restored and the temporary target is released.
            // Copying the name lets UpdateTexture's name check match on later calls.
            RenderBuffer  currentColorBuffer = Graphics.activeColorBuffer;
            RenderBuffer  currentDepthBuffer = Graphics.activeDepthBuffer;

            RenderTexture target = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32);
            Graphics.SetRenderTarget(target);
            Graphics.Blit(source, target);

            Texture2D texture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);
            texture.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
            texture.Apply();
            texture.name = source.name;

            Graphics.SetRenderTarget(currentColorBuffer, currentDepthBuffer);
            RenderTexture.ReleaseTemporary(target);

            return texture;
        }
    }

    #endregion
}

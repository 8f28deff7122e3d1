/*
 * Drives the game's main camera. Awake registers Instance, takes Camera.main as WorldCamera,
 * builds the Orbit and BoxView modes, and subscribes to model-change and show-box events, which
 * switch mode and refresh the background. Each unpaused Update copies the active mode's world
 * transform onto this object and eases the field of view toward the SetFov target. Once the
 * transform stops changing, it prepares the area-scan texture once and raises
 * OnCameraUpdateFinished. The remaining methods aim the auxiliary cameras (texture, occlusion,
 * shadow, colour-picker, photo) and render them into RenderTextures on demand.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Pose from before the last move; CollideCamera compares the next desired pose against it to
    /// decide whether the camera has settled.
    /// </summary>
    private Vector3 PrevPos = Vector3.zero;
    private Quaternion PrevRot = Quaternion.identity;
    /// <summary>
    /// Target fov and lerp rate, set by SetFov and consumed by UpdateFov.
    /// </summary>
    private float DesiredFov;
    private float ChangeFovSpeed;
    /// <summary>
    /// Set after each move and cleared when the settle handlers run, so OnCameraUpdateFinished
    /// fires once per stop rather than on every still frame.
    /// </summary>
    private bool CallUpdateFinished;
    private Texture DefaultBackground;

    /// <summary>
    /// Only Orbit and BoxView are added, in Awake; indexing with any other mode throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<E_CameraMode, CameraMode> Modes = new Dictionary<E_CameraMode, CameraMode>();

    public Camera BoxCamera; // box view mode
    public Camera TextureCamera;
    public Camera OcclusionCamera;
    public Camera ManualCamera;
    public Camera ShadowCamera;
    public Camera ColorPickerCamera;
    public Camera PhotoCamera;
    public Camera StickerCamera;
    public Background Background;
    public Shader OcclusionReadbackShader;
    public Shader ShadowShader;
    public Material PixelEraserMat;

    /// <summary>
    /// Pushed to autoRotate on every Update, so Inspector changes take effect on the next frame.
    /// </summary>
    public Vector2 m_HorizontalAngleLimits = new Vector2(-360, 360);
    public Vector2 m_VerticalAngleLimits = new Vector2(-90, 90);

    private MFTelrotroPostFX PostFX_World;
    private MFTelrotroPostFX PostFX_Box;

    CameraMode CameraMode;
    CameraAutoRotate m_CameraAutoRotate;

    /// <summary>
    /// Light found under WorldCamera by the first BorrowLightFromMainCameraToTextureCamera call,
    /// with its local pose there, kept so it can be reattached later.
    /// </summary>
    Light m_MainCameraLight = null;
    Quaternion m_MainCameraLightLRot = Quaternion.identity;
    Vector3 m_MainCameraLightLPos = Vector3.zero;

    public static GameCamera Instance { get; private set; }

    public Camera WorldCamera { get; private set; }
    public Camera CurrentCamera { get; private set; }
    public CameraAutoRotate autoRotate { get { return m_CameraAutoRotate; } }
    public float DefaultFov { get; private set; }
    /// <summary>
    /// Reads CurrentCamera, which is BoxCamera after SetCurrentCamera(Box), not necessarily
    /// WorldCamera.
    /// </summary>
    public float CurrentFov { get { return CurrentCamera.fieldOfView; } }
    public Vector3 Pan
    {
        get { return (CameraMode is CameraModeOrbit) ? ((CameraModeOrbit)CameraMode).Pan : Vector3.zero; }
    }

    public delegate void CurrentCameraChangedDelegate(Camera cameraPrev);
    /// <summary>
    /// Called with the previous camera, and only when SetCurrentCamera actually switches cameras.
    /// </summary>
    public CurrentCameraChangedDelegate CurrentCameraChanged;

    public enum E_CameraId
    {
        World, Box
    }

    public Transform Transform { get; private set; }
    private Model model { get { return Game.Instance.Model; } }
    public DepthOfField34 DofEffect { get; private set; }

    public delegate void CameraTransformDelegate(Camera camera);
    /// <summary>
    /// Raised from CollideCamera on each frame the camera transform is moved.
    /// </summary>
    public CameraTransformDelegate CameraTransformUpdate;
    public delegate void OnCameraUpdateFinishedDelegate(Camera camera);
    /// <summary>
    /// Raised once the camera has stopped moving, after the area-scan render texture is prepared.
    /// </summary>
    public OnCameraUpdateFinishedDelegate OnCameraUpdateFinished;

    public GameCamera()
    {
    }

    private void Awake()
    {
        Instance = this;

        // Camera.main is the enabled camera tagged MainCamera; without one, WorldCamera is null
        // and the following lines throw.
        WorldCamera = Camera.main;
        CurrentCamera = WorldCamera;
        Transform = transform;
        // DesiredFov starts equal to the current fov, so UpdateFov changes nothing until SetFov is
        // called.
        DefaultFov = WorldCamera.fieldOfView;
        DesiredFov = WorldCamera.fieldOfView;
        WorldCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;

        Game.Instance.ModelPostChange += ModelPostChange;
        Game.Instance.ModelShowBox += ModelShowBox;

        Modes.Add(E_CameraMode.Orbit, new CameraModeOrbit());
        Modes.Add(E_CameraMode.BoxView, new CameraModeBoxView());

        if (OcclusionReadbackShader == null)
        {
            OcclusionReadbackShader = Shader.Find("Telrotro/Occlusion readback");
        }

        PostFX_World = WorldCamera.GetComponent<MFTelrotroPostFX>();
        PostFX_Box = BoxCamera.GetComponent<MFTelrotroPostFX>();

        DofEffect = WorldCamera.GetComponent<DepthOfField34>();

        bool disableSubsampleEffect = false;
        // With multisample antialiasing off, every MFColorCorrectionEffectSimple that
        // GetComponentsInChildren returns for this object is disabled.
        if (QualitySettings.antiAliasing == 0)
        {
            disableSubsampleEffect = true;
        }
        if (disableSubsampleEffect)
        {
            MFColorCorrectionEffectSimple[] colorSamples = base.gameObject.GetComponentsInChildren<MFColorCorrectionEffectSimple>();
            int count = colorSamples.Length;
            while (count-- > 0)
            {
                if (null != colorSamples[count])
                {
                    colorSamples[count].enabled = false;
                }
            }
        }
    }

    void Start()
    {
        SetBackground();

        m_CameraAutoRotate = gameObject.GetComponent<CameraAutoRotate>();

        // Does nothing while CameraMode is null; the camera first moves once SetMode runs, for
        // example from ModelPostChange.
        UpdateCamera();

        if (ShadowShader == null)
        {
            ShadowShader = Shader.Find("Telrotro/Shadow");
        }
        if (ShadowCamera != null)
        {
            // An empty replacement tag makes ShadowCamera draw every object with ShadowShader.
            ShadowCamera.SetReplacementShader(ShadowShader, string.Empty);
        }
    }

    void OnDestroy()
    {
        foreach (KeyValuePair<E_CameraMode, CameraMode> pair in Modes)
        {
            pair.Value.Destroy();
        }

        Instance = null;
    }

    private void SetBackground()
    {
        if (this.Background == null)
        {
            return;
        }

        // A missing model or an empty texture name clears the background texture name.
        if (model && !String.IsNullOrEmpty(model.CurrentBackgroundTextureName))
        {
            this.Background.BackgroundTextureName = model.CurrentBackgroundTextureName;
        }
        else
        {
            this.Background.BackgroundTextureName = null;
        }

        if (null != PostFX_World)
        {
            // The as-cast gives null when the background texture isn't a Texture2D, which clears
            // the effect's background.
            PostFX_World.BackgroundTex = this.Background.BackgroundTexture as Texture2D;
        }
        if (null != PostFX_Box)
        {
            PostFX_Box.BackgroundTex = this.Background.BackgroundTexture as Texture2D;
        }
    }

    void Update()
    {
        // All camera work is skipped while timeScale is effectively zero, so the camera freezes
        // during a pause.
        if (Time.timeScale < Mathf.Epsilon)
        {
            return;
        }


        if (null != autoRotate)
        {
            autoRotate.SetHorizontalAngleLimits(m_HorizontalAngleLimits);
        }
        UpdateCamera();
    }

    public bool SetMode(E_CameraMode mode)
    {
        if (this.CameraMode != null)
        {
            this.CameraMode.Deactivate();
        }
        this.CameraMode = Modes[mode];
        if (CameraMode == null)
        {
            return false;
        }

        // Resets the Player's desired camera state to the new mode's default transform before the
        // mode is activated; Player.Instance must exist here.
        Player.Instance.BlackBoard.Desire.Reset(CameraMode.GetDefaultWorldTransform());
        CameraMode.Activate();
        return true;
    }

    public void SetCurrentCamera(E_CameraId cameraId)
    {
        // The current camera is switched off first; choosing the camera that is already current
        // turns it off and on again without raising CurrentCameraChanged.
        CurrentCamera.gameObject.SetActive(false);

        Camera cameraPrev = CurrentCamera;
        switch (cameraId)
        {
        default:
        case E_CameraId.World:
            CurrentCamera = WorldCamera;
            break;
        case E_CameraId.Box:
            CurrentCamera = BoxCamera;
            break;
        }

        CurrentCamera.gameObject.SetActive(true);
        if (cameraPrev != CurrentCamera && CurrentCameraChanged != null)
        {
            CurrentCameraChanged(cameraPrev);
        }
    }

    private void UpdateCamera()
    {
        if (CameraMode != null)
        {
            CollideCamera();
            UpdateFov();
        }
    }

    public void ResetOrbitCamera()
    {
        // Acts only while orbit mode is active; it raises the reset flags and applies the camera
        // update at once instead of waiting for the next frame.
        if (Modes[E_CameraMode.Orbit] == CameraMode)
        {
            Player.Instance.BlackBoard.Desire.ResetZoom = true;
            Player.Instance.BlackBoard.Desire.ResetPan = true;
            Player.Instance.BlackBoard.Desire.ForceReset = true;
            UpdateCamera();
        }
    }
    public void RevertOrbitCameraAfterReset()
    {
        if (Modes[E_CameraMode.Orbit] == CameraMode)
        {
            Player.Instance.BlackBoard.Desire.ResetZoom = false;
            Player.Instance.BlackBoard.Desire.ResetPan = false;
            // Zoom and pan resets are cleared, while ForceReset stays true, as in
            // ResetOrbitCamera.
            Player.Instance.BlackBoard.Desire.ForceReset = true;
            UpdateCamera();
        }
    }
    public void ResetOrbitCameraView()
    {
        if (Modes[E_CameraMode.Orbit] == CameraMode)
        {
            // Only sets the flag; unlike the two methods above, it doesn't call UpdateCamera
            // itself.
            Player.Instance.BlackBoard.Desire.ResetView = true;
        }
    }

    private void CollideCamera()
    {
        Transform desired = CameraMode.GetWorldTransform();
        if (desired)
        {
            // Position counts as unchanged when its squared distance to PrevPos is at most
            // Mathf.Epsilon; rotation counts as unchanged when the quaternions' w components are
            // approximately equal, with no other component compared.
            bool bPosEqual = ((desired.position - PrevPos).sqrMagnitude > Mathf.Epsilon) ? false : true;
            bool bRotEqualW = Mathf.Approximately(PrevRot.w, desired.rotation.w);

            if (bPosEqual && bRotEqualW)
            {
                // The settle handlers run only when a move has happened since the last settle.
                if (CallUpdateFinished)
                {
                    CallUpdateFinished = false;
                    Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
                    if (OnCameraUpdateFinished != null)
                    {
                        OnCameraUpdateFinished(this.CurrentCamera);
                    }
                }
                return;
            }

            // Records the pose from before this move, not the desired one. Trace: with the camera
            // at A and desired B, it moves to B and records A. On the next frame B differs from A,
            // so B is written again and recorded. On the frame after that B matches, and the
            // settle handlers fire.
            PrevPos = Transform.position;
            PrevRot = Transform.rotation;

            Transform.position = desired.position;
            Transform.rotation = desired.rotation;

            CallUpdateFinished = true;

            if (CameraTransformUpdate != null)
            {
                CameraTransformUpdate(CurrentCamera);
            }
        }
    }

    private void UpdateFov()
    {
        // Each frame closes the fraction deltaTime*ChangeFovSpeed of the remaining gap. From 60
        // toward 40 with speed 5 at 0.02 s per frame, t is 0.1 and the fov becomes 58.
        if (CurrentCamera.fieldOfView != DesiredFov)
        {
            if (!Mathf.Approximately(CurrentCamera.fieldOfView, DesiredFov))
            {
                CurrentCamera.fieldOfView = Mathf.Lerp(CurrentCamera.fieldOfView, DesiredFov, Time.deltaTime * ChangeFovSpeed);
            }
            else
            {
                // Snaps exactly to the target so that the exact comparison above stops further
                // updates.
                CurrentCamera.fieldOfView = DesiredFov;
            }
        }
    }

    private void ModelPostChange(Model newModel)
    {
        SetMode(E_CameraMode.Orbit);
        SetBackground();
    }

    private void ModelShowBox(Model newModel, bool reallyOpen)
    {
        if (reallyOpen)
        {
            SetMode(E_CameraMode.BoxView);
            SetBackground();
        }
    }

    private void ModelHideBox(Model model)
    {
        SetMode(E_CameraMode.Orbit);
    }

    public void Reset()
    {
        // Restores the world camera's default fov, and setting DesiredFov to CurrentFov stops any
        // fov animation when the world camera is current; CameraMode must be set.
        WorldCamera.fieldOfView = DefaultFov;
        DesiredFov = CurrentFov;

        Transform desired = CameraMode.GetDefaultWorldTransform();
        if (desired)
        {
            Transform.position = desired.position;
            Transform.rotation = desired.rotation;
            // Zeroing the previous pose makes the next CollideCamera treat the camera as moved
            // (unless the desired pose is at the origin with w of 1), so the update and settle
            // callbacks run again.
            PrevPos = Vector3.zero;
            PrevRot = Quaternion.identity;
        }
    }

    public void SetFov(float fov, float speed)
    {
        // A speed of zero makes the lerp factor zero, so the fov stays where it is.
        DesiredFov = fov;
        ChangeFovSpeed = speed;
    }

    public void SetupRenderToTexture(Transform defaultTransform, Vector3 offset, Vector3 target, float distance, Vector3 customAngles)
    {
        // Starts from the default pose shifted by offset and aimed at target, then orbits target
        // by customAngles: x about the camera's right axis, y about world up, z about the camera's
        // forward axis, with each axis read after the previous rotation.
        Transform textureCameraT = TextureCamera.transform;
        textureCameraT.position = defaultTransform.position + offset;
        textureCameraT.rotation = defaultTransform.rotation;
        textureCameraT.LookAt(target);
        textureCameraT.RotateAround(target, textureCameraT.right, customAngles.x);
        textureCameraT.RotateAround(target, Vector3.up, customAngles.y);
        textureCameraT.RotateAround(target, textureCameraT.forward, customAngles.z);

        // Slides the camera along its line to target so that it sits exactly distance away.
        Vector3 n = (target - textureCameraT.position).normalized;
        textureCameraT.position = target - n * distance;
    }

    public void SetupRenderToTexture(Vector3 target, float distance)
    {
        // Keeps the current camera's rotation and its direction from target, placing the texture
        // camera distance away along that line.
        Vector3 n = (CurrentCamera.transform.position - target).normalized;
        TextureCamera.transform.position = target + n * distance;
        TextureCamera.transform.rotation = CurrentCamera.transform.rotation;
    }

    public void SetupRenderToTexture(Group group)
    {
        if (group == null)
        {
            return;
        }

        Vector3 target = group.bounds.center;
        Vector3 n = (CurrentCamera.transform.position - target).normalized;
        // Distance is what TelrotroUtils.GetDistanceToFit returns for the texture camera's fov and
        // the bounds diagonal enlarged by 10%.
        const float fDistanceScaleFactor = 1.1f;
        float bs = group.bounds.size.magnitude;
        float distance = TelrotroUtils.GetDistanceToFit(TextureCamera.fieldOfView, bs * fDistanceScaleFactor);
        TextureCamera.transform.position = target + n * distance;
        TextureCamera.transform.rotation = CurrentCamera.transform.rotation;
    }

    public void SetupRenderToTexture(bool orthoProjection)
    {
        if (TextureCamera.orthographic != orthoProjection)
        {
            TextureCamera.orthographic = orthoProjection;
        }

        // The world-space assignments below override these, so the final pose matches the world
        // camera whatever the cameras' parents are.
        TextureCamera.transform.localPosition = WorldCamera.transform.localPosition;
        TextureCamera.transform.localRotation = WorldCamera.transform.localRotation;

        TextureCamera.transform.position = WorldCamera.transform.position;
        TextureCamera.transform.rotation = WorldCamera.transform.rotation;
    }
    public bool BorrowLightFromMainCameraToTextureCamera(bool borrrow)
    {
        bool bSucceed = false;
        // The light is searched for only once; later calls reuse the cached light and its original
        // local pose.
        if (null == m_MainCameraLight)
        {
            bool bCameraActiveSelf = WorldCamera.gameObject.activeSelf;
            // GetComponentInChildren skips inactive objects, so the world camera is activated for
            // the search and then returned to its previous state.
            WorldCamera.gameObject.SetActive(true);

            m_MainCameraLight = WorldCamera.gameObject.GetComponentInChildren<Light>();
            if (null != m_MainCameraLight)
            {
                m_MainCameraLightLRot = m_MainCameraLight.transform.localRotation;
                m_MainCameraLightLPos = m_MainCameraLight.transform.localPosition;
            }
            WorldCamera.gameObject.SetActive(bCameraActiveSelf);
        }

        if (null != m_MainCameraLight)
        {
            // Borrowing detaches the light to the scene root, and returning reparents it under
            // WorldCamera with its original local pose; false means no light was found.
            if (borrrow)
            {
                m_MainCameraLight.transform.parent = null;
                bSucceed = true;
            }
            else if (null != WorldCamera)
            {
                m_MainCameraLight.transform.parent = WorldCamera.transform;
                m_MainCameraLight.transform.localPosition = m_MainCameraLightLPos;
                m_MainCameraLight.transform.localRotation = m_MainCameraLightLRot;
                bSucceed = true;
            }
        }
        return bSucceed;
    }
    public bool LinkMainCamerasLightToDesiredCamera(Transform desiredTransform)
    {
        bool bSucceed = false;
        // Needs a light cached by an earlier BorrowLightFromMainCameraToTextureCamera call;
        // otherwise nothing changes and false is returned.
        if (null != m_MainCameraLight)
        {
            m_MainCameraLight.transform.parent = desiredTransform;
            m_MainCameraLight.transform.localPosition = m_MainCameraLightLPos;
            m_MainCameraLight.transform.localRotation = m_MainCameraLightLRot;
            m_MainCameraLight.enabled = true;
            bSucceed = true;
        }
        return bSucceed;
    }

    public bool RenderToTexture(RenderTexture texture, Group group, bool defaultView, bool orthoProjection = false, Shader customShader = null)
    {
        // Returns false only for a missing texture or group; every other path renders and returns
        // true.
        if (texture == null || group == null)
        {
            return false;
        }

        const float fDistanceScaleFactor = 1.1f;
        float bs = group.bounds.size.magnitude;
        float distance = TelrotroUtils.GetDistanceToFit(TextureCamera.fieldOfView, bs * fDistanceScaleFactor);

        if (TextureCamera.orthographic != orthoProjection)
        {
            TextureCamera.orthographic = orthoProjection;
        }
        if (defaultView)
        {
            // The default view starts from the model's default camera, shifted by the group's
            // offset from the model's centre and turned by the group's base-part thumbnail angles.
            Vector3 offset = group.bounds.center - model.bounds.center;
            SetupRenderToTexture(model.CameraDefault, offset, group.bounds.center, distance, group.basePart.ThumbnailAngle);
        }
        else
        {
            SetupRenderToTexture(group.bounds.center, distance);
        }

        if (orthoProjection)
        {
            Bounds boundForTexture = TelrotroUtils.ComputeBoundsOfAABB(group.bounds, TextureCamera.worldToCameraMatrix);
            float textureAspect = (float)texture.width / texture.height;
            // orthographicSize is half the view height. For a 200x100 texture (aspect 2) with
            // camera-space extents x 3 and y 1, 1*2 is not above 3, so the size is 3/2 = 1.5,
            // which gives a half-width of 3 and fits both axes.
            float orthographicSize = boundForTexture.extents.y * textureAspect > boundForTexture.extents.x ? boundForTexture.extents.y : boundForTexture.extents.x / textureAspect;
            TextureCamera.orthographicSize = orthographicSize;
        }

        E_ShowStyle showStyle = group.showStyle;
        // The group is drawn in Normal style for the capture, and its previous style is restored
        // afterwards.
        if (showStyle != E_ShowStyle.Normal)
        {
            group.Show(E_ShowStyle.Normal, true);
        }
        RenderToTexture(texture, TextureCamera, customShader);
        if (showStyle != E_ShowStyle.Normal)
        {
            group.Show(showStyle, true);
        }
        return true;
    }

    /// <summary>
    /// Moves m_MainCameraLight only when an earlier BorrowLightFromMainCameraToTextureCamera
    /// call has set it.
    /// </summary>
    public void RenderToTexture(RenderTexture texture, Camera camera, Shader customShader = null)
    {
        // A parentless, borrowed light is moved to the origin and pointed along the rendering
        // camera's forward direction.
        if (null != m_MainCameraLight && null == m_MainCameraLight.transform.parent)
        {
            m_MainCameraLight.transform.position = Vector3.zero;
            m_MainCameraLight.transform.forward = camera.transform.forward;
        }

        // The camera keeps this target texture after rendering; pixelRect and aspect are fitted to
        // the texture's size.
        camera.targetTexture = texture;
        camera.pixelRect = new Rect(0, 0, texture.width, texture.height);
        camera.aspect = (float)texture.width / texture.height;
        if (customShader == null)
        {
            camera.Render();
        }
        else
        {
            camera.RenderWithShader(customShader, string.Empty);
        }
    }

    public void RenderToTextureForColorPick(RenderTexture texture)
    {
        if (null != ColorPickerCamera)
        {
            ColorPickerCamera.transform.position = Camera.main.transform.position;
            ColorPickerCamera.transform.rotation = Camera.main.transform.rotation;
            ColorPickerCamera.nearClipPlane = Camera.main.nearClipPlane;
            ColorPickerCamera.farClipPlane = Camera.main.farClipPlane;
            // Mirrors the main camera's pose and clip planes; while VR mode is active, the
            // blackboard's VR fov replaces the main camera's fov.
            ColorPickerCamera.fieldOfView = Player.Instance.BlackBoard.Desire.VRMode.IsActive ? Player.Instance.BlackBoard.Desire.VRMode.FOV : Camera.main.fieldOfView;
            ColorPickerCamera.targetTexture = texture;
            ColorPickerCamera.pixelRect = new Rect(0, 0, texture.width, texture.height);
            ColorPickerCamera.aspect = (float)texture.width / texture.height;
            ColorPickerCamera.Render();
        }
    }

    public void RenderScreenPhoto(RenderTexture texture)
    {
        if (null != PhotoCamera)
        {
            PhotoCamera.transform.position = Camera.main.transform.position;
            PhotoCamera.transform.rotation = Camera.main.transform.rotation;
            PhotoCamera.fieldOfView = Camera.main.fieldOfView;
            PhotoCamera.nearClipPlane = Camera.main.nearClipPlane;
            PhotoCamera.farClipPlane = Camera.main.farClipPlane;
            PhotoCamera.targetTexture = texture;
            PhotoCamera.pixelRect = new Rect(0, 0, texture.width, texture.height);
            PhotoCamera.aspect = (float)texture.width / texture.height;
            PhotoCamera.Render();
        }
    }

    public void ChangeActiveStateOfPhotoCamera(bool activeOn)
    {
        PhotoCamera.gameObject.SetActive(activeOn);
    }

    public bool RenderWithOcclReadbackShader(RenderTexture texture)
    {
        return RenderWithOcclReadbackShader(texture, CurrentCamera.fieldOfView, CurrentCamera.transform.position, CurrentCamera.transform.rotation);
    }

    public bool RenderWithOcclReadbackShader(RenderTexture texture, float fov, Vector3 pos, Quaternion rot)
    {
        // Returns false only for a null texture; otherwise the occlusion camera takes the given
        // pose and fov and renders with OcclusionReadbackShader.
        if (texture == null)
        {
            return false;
        }

        OcclusionCamera.transform.position = pos;
        OcclusionCamera.transform.rotation = rot;
        OcclusionCamera.fieldOfView = fov;

        RenderToTexture(texture, OcclusionCamera, OcclusionReadbackShader);

        return true;
    }

    public void RenderOcclusion(RenderTexture texture, Shader shader)
    {
        // texture must be non-null, because its size sets pixelRect and aspect.
        OcclusionCamera.transform.position = CurrentCamera.transform.position;
        OcclusionCamera.transform.rotation = CurrentCamera.transform.rotation;
        OcclusionCamera.fieldOfView = CurrentCamera.fieldOfView;
        OcclusionCamera.targetTexture = texture;
        OcclusionCamera.pixelRect = new Rect(0, 0, texture.width, texture.height);
        OcclusionCamera.aspect = (float)texture.width / texture.height;
        OcclusionCamera.RenderWithShader(shader, string.Empty);
    }

    public void RenderShadow(RenderTexture texture)
    {
        // A null texture keeps the shadow camera's existing target, which must then already be
        // set, since its size is read below.
        if (texture)
        {
            ShadowCamera.targetTexture = texture;
        }

        ShadowCamera.pixelRect = new Rect(0, 0, ShadowCamera.targetTexture.width, ShadowCamera.targetTexture.height);
        ShadowCamera.aspect = (float)ShadowCamera.targetTexture.width / ShadowCamera.targetTexture.height;
        ShadowCamera.Render();
    }

    public void SetDofFocusDistance(float distance, float speed = 2)
    {
        if (DofEffect == null)
        {
            return;
        }

        // Each call starts a separate coroutine, so overlapping calls all work on the same focal
        // point at once.
        StartCoroutine(_SetDofFocusDistance(distance, speed));
    }

    IEnumerator _SetDofFocusDistance(float distance, float speed)
    {
        float progress = 0;
        while (progress < 1)
        {
            // progress grows by speed*deltaTime per frame, so speed 2 takes about half a second.
            // SmoothStep starts from the focal point as already moved, and at progress 1 it lands
            // exactly on distance.
            progress = Mathf.Clamp01(progress + speed * Time.deltaTime);

            DofEffect.focalPoint = Mathf.SmoothStep(Instance.DofEffect.focalPoint, distance, progress);

            yield return new WaitForEndOfFrame();
        }
    }
}

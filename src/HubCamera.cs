/*
 * Drives the hub camera through a single Hub mode. Awake registers Instance and takes Camera.main,
 * and Start activates Hub mode. Each unpaused Update pushes the horizontal angle limits to
 * autoRotate, copies the mode's world transform onto this object, and raises CameraUpdate after
 * each move.
 */
using System.Collections.Generic;
using UnityEngine;

public class HubCamera : MonoBehaviour
{
    private Transform m_Transform;
    private CameraMode m_CameraMode;
    private CameraAutoRotate m_CameraAutoRotate;
    public delegate void CameraUpdateDelegate(Camera camera);

    public CameraUpdateDelegate CameraUpdate;

    public Vector2 m_HorizontalAngleLimits = new Vector2(-360, 360);
    public Vector2 m_VerticalAngleLimits = new Vector2(-90, 90);

    private Vector3 m_PrevPos = Vector3.zero;
    private Dictionary<E_CameraMode, CameraMode> m_Modes = new Dictionary<E_CameraMode, CameraMode>();

    public static HubCamera Instance { get; private set; }
    public Camera mainCamera { get; private set; }
    public CameraAutoRotate autoRotate { get { return m_CameraAutoRotate; } }

    public HubCamera() { }

    private void Awake()
    {
        HubCamera.Instance = this;
        mainCamera = Camera.main;
        m_Transform = base.transform;

        mainCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;

        m_Modes.Add(E_CameraMode.Hub, new CameraModeHub());
    }

    private void Start()
    {
        m_CameraAutoRotate = gameObject.GetComponent<CameraAutoRotate>();

        SetMode(E_CameraMode.Hub);

        UpdateCamera();
    }

    private void Update()
    {
        if (Time.timeScale < Mathf.Epsilon)
        {
            return;
        }
        UpdateCamera();
    }

    public bool SetMode(E_CameraMode mode)
    {
        if (m_CameraMode != null)
        {
            m_CameraMode.Deactivate();
        }

        // Only Hub is registered, so any other mode throws KeyNotFoundException.
        m_CameraMode = m_Modes[mode];

        if (m_CameraMode == null)
        {
            return false;
        }

        m_CameraMode.Activate();

        return true;
    }


    public void Reset()
    {
        Transform desired = m_CameraMode.GetDefaultWorldTransform();
        if (desired)
        {
            m_Transform.position = desired.position;
            m_Transform.rotation = desired.rotation;
            // Zeroing m_PrevPos makes the next update treat the camera as moved, unless the
            // desired position is the origin.
            m_PrevPos = Vector3.zero;
        }
    }

    public void ResetHubCameraAngles()
    {
        if (Player.Instance != null)
        {
            // Only sets the reset flag, and does nothing when no Player exists.
            Player.Instance.BlackBoard.Desire.ForceReset = true;
        }
    }


    private void UpdateCamera()
    {
        if (m_CameraMode == null)
        {
            return;
        }
        if (null != autoRotate)
        {
            autoRotate.SetHorizontalAngleLimits(m_HorizontalAngleLimits);
        }
        Transform desired = m_CameraMode.GetWorldTransform();
        if (desired)
        {
            float fPosDelta = (desired.position - m_PrevPos).sqrMagnitude;
            // Only position is compared, so a change of rotation alone is not applied.
            bool bPosEqual = (!(fPosDelta > Mathf.Epsilon)) ? true : false;
            if (bPosEqual)
            {
                return;
            }

            // Records the position from before this move. Moving from A to B records A; the next
            // frame writes B again and records B, and only on the frame after that does the method
            // return early.
            m_PrevPos = m_Transform.position;

            m_Transform.position = desired.position;
            m_Transform.rotation = desired.rotation;

            if (CameraUpdate != null)
            {
                CameraUpdate(mainCamera);
            }
        }
    }
}

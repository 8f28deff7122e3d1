/*
 * Drives an idle auto-orbit: once no input has arrived for m_InactiveTime seconds,
 * ComputeAutoRotate adds to the blackboard's desired horizontal and vertical deltas so the camera
 * turns sideways and eases toward a default pitch. Start subscribes to game and player events.
 * Drags, paint drags, the photo studio and the sticker shop clear m_CanAutorotate, and their ends
 * or any camera input call ResetInputParams to restart the countdown. The caller must run
 * ComputeAutoRotate each frame before it reads the deltas. With horizontal limits, the turn
 * reverses at each limit.
 */
using UnityEngine;

public class CameraAutoRotate : MonoBehaviour
{
    public enum E_StartDirection
    {
        Left = 0,
        Right = 1
    }

    [SerializeField]
    E_StartDirection m_StartDirection;
    /// <summary>
    /// Seconds without input before rotation starts; ResetInputParams copies it into
    /// m_InactiveTimer.
    /// </summary>
    [SerializeField]
    [Range(1f, 60f)]
    float m_InactiveTime = 30f;
    [SerializeField]
    [Range(-60f, 60f)]
    float m_DefaultVerticalAngle = 20f;
    [SerializeField]
    [Range(0.1f, 10f)]
    float m_HorizontalVelocityFactor = 1;
    [SerializeField]
    [Range(0.02f, 1f)]
    float m_VerticalVelocityFactor = 0.1f;

    /// <summary>
    /// Lerp goal offset in degrees, so each frame turns by this times the lerp fraction: velocity
    /// factor 1, full speed and a 0.02 s frame add 0.2 degrees to HorizontalDelta.
    /// </summary>
    static float HORIZONTAL_ANGLE_DIFF = 10.0f;

    /// <summary>
    /// Countdown in seconds; Start replaces this initial value with m_InactiveTime, and rotation
    /// runs only once it sits at zero.
    /// </summary>
    float m_InactiveTimer = 7.5f;
    /// <summary>
    /// The sign of the horizontal turn, +1 or -1; it flips whenever a limit stops the turn.
    /// </summary>
    float m_HorizontalDirFactor = 1;
    
    float m_HorizontalAngleDiff;
    /// <summary>
    /// Ramps from 0 to 1 at 0.5 per second, easing the turn in over two seconds after a reset or a
    /// reversal.
    /// </summary>
    float m_HorizontalSpeedFactor;
    
    bool m_CanAutorotate = true;
    
    Vector2 m_HorizontalAngleLimits = new Vector2(-360f, 360f);
    
    public bool isRotating { 
        get { return m_CanAutorotate && 0f >= m_InactiveTimer; }
        set { SetIsRotating(value); }
    }

    #region MonoBehavior

    void Start()
    {
        if (null != Game.Instance)
        {
            Game.Instance.PaintChanged += OnPaintChanged;
            Game.Instance.PaintDragEnds += OnPaintDragEnds;
            Game.Instance.PaintDragBegins += OnPaintDragBegins;
            Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
            Game.Instance.ShowStickerShop += OnShowStickerShop;
        }
        if (null != Player.Instance)
        {
            Player.Instance.DragEnds += OnDragEnds;
            Player.Instance.DragBegins += OnDragBegins;
            Player.Instance.cameraInputController.InputControllerWasSomeInput += OnInputControllerWasSomeInput;
        }
        ResetInputParams();
    }
    
    void OnDestroy()
    {
        if (null != Player.Instance)
        {
            if (null != Player.Instance.DragEnds)
            {
                Player.Instance.DragEnds -= OnDragEnds;
            }
            if (null != Player.Instance.DragBegins)
            {
                Player.Instance.DragBegins -= OnDragBegins;
            }
            if (null != Player.Instance.cameraInputController.InputControllerWasSomeInput)
            {
                Player.Instance.cameraInputController.InputControllerWasSomeInput -= OnInputControllerWasSomeInput;
            }
        }
        if (null != Game.Instance)
        {
            if (null != Game.Instance.PaintChanged)
            {
                Game.Instance.PaintChanged -= OnPaintChanged;
            }
            if (null != Game.Instance.PaintDragEnds)
            {
                Game.Instance.PaintDragEnds -= OnPaintDragEnds;
            }
            if (null != Game.Instance.PaintDragBegins)
            {
                Game.Instance.PaintDragBegins -= OnPaintDragBegins;
            }
            if (null != Game.Instance.ShowPhotoStudio)
            {
                Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
            }
            if (null != Game.Instance.ShowStickerShop)
            {
                Game.Instance.ShowStickerShop -= OnShowStickerShop;
            }
        }
    }
    #endregion

    #region Public API
    
    public void SetHorizontalAngleLimits( Vector2 horizonalAngleLimits )
    {
        m_HorizontalAngleLimits = horizonalAngleLimits;
    }

    /// <summary>
    /// Counts down only while m_CanAutorotate is set, and the frame the timer drops below zero
    /// already applies rotation. With limits, the step is clamped to the room left: limits -180..0
    /// with yaw -5 allow [-175, 5], so a step of 10 becomes 5. Once the room is under 0.1 degrees,
    /// the direction flips and the speed ramp restarts.
    /// </summary>
    public void ComputeAutoRotate(bool areHorizontalLimits, BlackBoard blackBoard, Vector2 cameraFTAngle, float inputSensitivity)
    {
        if (m_CanAutorotate)
        {
            m_InactiveTimer -= Time.deltaTime;
            if (0 > m_InactiveTimer)
            {
                m_InactiveTimer = 0;

                m_HorizontalAngleDiff = HORIZONTAL_ANGLE_DIFF * m_HorizontalDirFactor;
                
                m_HorizontalSpeedFactor = Mathf.Min(m_HorizontalSpeedFactor + 0.5f * Time.deltaTime, 1);
            
                if (areHorizontalLimits)
                {
                    m_HorizontalAngleDiff = Mathf.Clamp(
                        m_HorizontalAngleDiff,
                        m_HorizontalAngleLimits.x - cameraFTAngle.x,
                        m_HorizontalAngleLimits.y - cameraFTAngle.x
                    );
                
                    if (Mathf.Abs(m_HorizontalAngleDiff) < 0.1f)
                    {
                        m_HorizontalDirFactor = ( 0 > m_HorizontalDirFactor ) ? 1f : -1f;
                        m_HorizontalSpeedFactor = 0f;
                    }
                }
                
                // cameraFTAngle.x minus the lerp equals minus the diff times the fraction, so
                // subtracting it adds the diff times the fraction to HorizontalDelta;
                // inputSensitivity divides the fraction.
                blackBoard.Desire.HorizontalDelta -= cameraFTAngle.x - Mathf.Lerp(
                    cameraFTAngle.x,
                    cameraFTAngle.x + m_HorizontalAngleDiff,
                    m_HorizontalVelocityFactor * m_HorizontalSpeedFactor * Time.deltaTime / inputSensitivity
                );
            
                // Adds (default - pitch) times the fraction: pitch 40, default 20, factor 0.1, a
                // 0.02 s frame and sensitivity 1 give -0.04.
                blackBoard.Desire.VerticalDelta -= cameraFTAngle.y - Mathf.Lerp(
                    cameraFTAngle.y,
                    m_DefaultVerticalAngle,
                    m_VerticalVelocityFactor * Time.deltaTime / inputSensitivity
                );
            }
        }
    }
    
    /// <summary>
    /// Restarts the countdown and the speed ramp, and resets the direction from m_StartDirection.
    /// </summary>
    public void ResetInputParams()
    {
        m_InactiveTimer = m_InactiveTime;
        m_HorizontalSpeedFactor = 0f;
        switch (m_StartDirection)
        {
        case E_StartDirection.Left:
            m_HorizontalDirFactor = 1;
            break;
        case E_StartDirection.Right:
            m_HorizontalDirFactor = -1;
            break;
        default:
            break;
        }
    }
    #endregion

    #region Private helpers

    /// <summary>
    /// Enabling resets the parameters and then zeroes the timer so rotation starts at once;
    /// disabling when already disabled returns early.
    /// </summary>
    void SetIsRotating(bool state)
    {
        if (state && 0f > m_InactiveTime)
        {
            return;
        }
        if (!state && !m_CanAutorotate)
        {
            return;
        }
        m_CanAutorotate = state;
        if (m_CanAutorotate)
        {
            ResetInputParams();
            m_InactiveTimer = 0;
        }
    }
    #endregion

    #region Events handlers

    /// <summary>
    /// Camera input only restarts the countdown and leaves m_CanAutorotate unchanged.
    /// </summary>
    void OnInputControllerWasSomeInput()
    {
        ResetInputParams();
    }

    void OnPaintChanged( Paint currentPaint )
    {
    }

    void OnPaintDragEnds( Paint currentPaint )
    {
        m_CanAutorotate = true;
        ResetInputParams();
    }

    void OnPaintDragBegins( Paint currentPaint )
    {
        m_CanAutorotate = false;
    }

    /// <summary>
    /// Showing the photo studio stops rotation; hiding it re-enables rotation with a fresh
    /// countdown.
    /// </summary>
    void OnShowPhotoStudio( bool show )
    {
        if (show)
        {
            m_CanAutorotate = false;
        }
        else
        {
            m_CanAutorotate = true;
            ResetInputParams();
        }
    }

    void OnShowStickerShop( bool show )
    {
        if (show)
        {
            m_CanAutorotate = false;
        }
        else
        {
            m_CanAutorotate = true;
            ResetInputParams();
        }
    }

    void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
    {
        m_CanAutorotate = true;
        ResetInputParams();
    }
    
    void OnDragBegins(Group originalGroup, Group draggedGroup)
    {
        m_CanAutorotate = false;
    }

    #endregion
}

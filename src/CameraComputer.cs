/*
 * Camera modes that each frame compute the transform the camera should take, by orbiting a scratch
 * transform around a target. Both modes keep yaw in m_CameraFTAngle.x and pitch in .y and add half
 * of the blackboard's desired deltas. They then clamp pitch, and yaw when limits are set, and wrap
 * the angles. Finally they place the transform at the target plus a rotated back vector times a
 * fixed distance, and aim it at the target. Activate must run before GetWorldTransform, because it
 * captures the blackboard, the distance and the default angles. The box view orbits the model's
 * box and drifts back to its default angles without move input; the hub mode runs CameraAutoRotate
 * first and honours ForceReset.
 */
using UnityEngine;

public abstract class CameraMode
{
	public virtual void Activate()
	{

	}


	
	public virtual void Deactivate()
	{

	}

	public virtual void Destroy()
	{
	}

	abstract public Transform GetDefaultWorldTransform();
	abstract public Transform GetWorldTransform();
}

public class CameraModeBoxView : CameraMode
{
	/// <summary>
	/// The scratch GameObject lives for the mode's whole lifetime and is destroyed only in Destroy,
	/// not in Deactivate.
	/// </summary>
	public CameraModeBoxView()
	{
		m_TransformObject = new GameObject("CameraTransform_BoxView");
		m_CurrentTransform = m_TransformObject.transform;
	}

	#region Implementation of CameraComputer

	private GameObject m_TransformObject;
	private Transform m_CurrentTransform;

	private BlackBoard m_BlackBoard;

	private Transform defaultTransform
	{
		get
		{
			// Prefers the box's own camera default and falls back to the model-wide one.
			return (model.Box.cameraDefault != null) ? model.Box.cameraDefault : model.CameraDefault;
		}
	}

	private Vector3 target
	{
		get
		{
			// Uses the box's camera target if set, else the box position, and the origin when
			// there is no box.
			return model.hasBox ? 
				(model.Box.m_CameraTarget != null ? model.Box.m_CameraTarget.position : model.Box.position) : 
					Vector3.zero;
		}
	}	

	private Model model
	{
		get { return Game.Instance.Model; }
	}
	
	private Player player
	{
		get { return Player.Instance; }
	}



	
	
	public override void Activate()
	{
		base.Activate();


		
		m_BlackBoard = Player.Instance.BlackBoard;

		// The box camera is selected and reset before its position is read for the orbit distance.
		GameCamera.Instance.SetCurrentCamera(GameCamera.E_CameraId.Box);
		GameCamera.Instance.Reset();
		
		m_CurrentTransform = m_TransformObject.transform;
		m_Pan = Vector3.zero;
		m_CameraSpacePan = Vector3.zero;
		m_Distance = Vector3.Distance(target, GameCamera.Instance.CurrentCamera.transform.position);
		
		// Default yaw is forced to -90 and pitch lowered by 10, so a default pitch of 35 starts
		// the orbit at (-90, 25).
		m_DefaultEuler = defaultTransform.rotation.eulerAngles;
		m_DefaultEuler.y = -90f;
		m_DefaultEuler.x -= 10f;
		
		m_CameraFTAngle = new Vector2(m_DefaultEuler.y, m_DefaultEuler.x); ;


		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(true);
		GameCamera.Instance.LinkMainCamerasLightToDesiredCamera(m_CurrentTransform);
		
		EnableDOF(true);
	}
	
	public override void Deactivate()
	{
		base.Deactivate();

		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(false);
		GameCamera.Instance.Reset();

		EnableDOF(false);
	}

	public override void Destroy()
	{
		Object.Destroy(m_TransformObject);
		m_TransformObject = null;
		base.Destroy();
	}
	
	
	public override Transform GetDefaultWorldTransform()
	{
		return defaultTransform;
	}
	
	public override Transform GetWorldTransform()
	{
		// Without a shown box, the last computed transform is returned unchanged.
		if (model == null || !model.hasBox || false == model.Box.isShown)
			return m_CurrentTransform;
		
		if (defaultTransform != null)
		{
			Vector3 target = this.target;
			
			// True when either limit lies inside one full turn; the -180..0 default gives true
			// because -180.01 > -360.
			bool areHorizontalLimits = -Inftinity < m_HorizontalAngleLimits.x - HORIZONTAL_LIMITS_MARGIN || Inftinity > m_HorizontalAngleLimits.y + HORIZONTAL_LIMITS_MARGIN;
			
			// Input deltas are applied only while move input is active; otherwise EulerAnglesClip
			// pulls the angles toward the defaults.
			if (Player.Instance.cameraInputController.MoveActive)
			{
				m_CameraFTAngle += new Vector2(
					m_BlackBoard.Desire.HorizontalDelta,
					m_BlackBoard.Desire.VerticalDelta) * .5f;
				
			}
			
			m_CameraFTAngle.y = Mathf.Clamp(m_CameraFTAngle.y,
			                                m_VerticalAngleLimits.x + VERTICAL_LIMITS_MARGIN,
			                                m_VerticalAngleLimits.y - VERTICAL_LIMITS_MARGIN);


			
			
			if (areHorizontalLimits)
			{
				m_CameraFTAngle.x = Mathf.Clamp(m_CameraFTAngle.x,
				                                m_HorizontalAngleLimits.x + HORIZONTAL_LIMITS_MARGIN,
				                                m_HorizontalAngleLimits.y - HORIZONTAL_LIMITS_MARGIN);

			
			}
			
			
			m_CameraFTAngle = EulerAnglesClip(m_CameraFTAngle);

			
			// Yaw -90 and pitch 0 rotate Vector3.back to +X, placing the camera at the orbit
			// distance along +X and looking down -X.
			m_CameraFTRotation = Quaternion.Euler(m_CameraFTAngle.y, m_CameraFTAngle.x, 0f);
			m_CameraFTDir = m_CameraFTRotation * Vector3.back;
			
			m_CurrentTransform.position = target + m_CameraFTDir * m_Distance;
			m_CurrentTransform.LookAt(target);
			
			// Pan is given in camera axes and converted after LookAt, so it follows the current
			// orientation.
			m_Pan = m_CurrentTransform.TransformDirection(m_CameraSpacePan);
			
			m_CurrentTransform.position += m_Pan;

			

		}
		
		return m_CurrentTransform;
	}
	#endregion

	#region Camera modificator fields
	// Modificators
	private float m_Distance;
	private float m_ManualZoom;
	
	private Vector3 m_Pan;
	private Vector3 m_CameraSpacePan;
	
	private Vector2 m_CameraFTAngle = Vector2.zero;
	private Vector3 m_CameraFTDir = Vector3.back;
	
	private Quaternion m_CameraFTRotation = Quaternion.identity;

	/// <summary>
	/// Pitch range of 20 to 85 degrees, narrowed by the margin when clamping.
	/// </summary>
	private Vector2 m_VerticalAngleLimits = new Vector2(20.0f, 85f);
	private Vector2 m_HorizontalAngleLimits = new Vector2(-180f, 0f);

	private Vector3 m_DefaultEuler = Vector3.zero;

	private const float HORIZONTAL_LIMITS_MARGIN = 0.01f;
	private const float VERTICAL_LIMITS_MARGIN = 0.01f;
	/// <summary>
	/// One full turn in degrees, used for limit detection and wrapping.
	/// </summary>
	private const float Inftinity = 360;


	#endregion




/// <summary>
/// Wraps each angle by one turn, and only when it is beyond ±360, so 370 becomes 10. Without move
/// input it eases toward the default angles with LerpAngle at fraction deltaTime*10, closing 20% of
/// the gap on a 0.02 s frame.
/// </summary>
private Vector2 EulerAnglesClip( Vector2 angles )
{
	float cycle = Inftinity;

	if (cycle < angles.x)
	{
		angles.x -= cycle;
	}
	else if (-cycle > angles.x)
	{
		angles.x += cycle;
	}
	
	if (cycle < angles.y)
	{
		angles.y -= cycle;
	}
	else if (-cycle > angles.y)
	{
		angles.y += cycle;
	}

	if (Player.Instance.cameraInputController.MoveActive)
	{
	}
	else
	{
		angles.x = Mathf.LerpAngle(angles.x, m_DefaultEuler.y, Time.deltaTime * 10f);
		angles.y = Mathf.LerpAngle(angles.y, m_DefaultEuler.x, Time.deltaTime * 10f);

	}

	return angles;
}

void EnableDOF(bool enable)
{
	if (GameCamera.Instance.DofEffect != null)
	{
		GameCamera.Instance.DofEffect.enabled = enable;
	}
}

}


public class CameraModeHub : CameraMode
{
	public CameraModeHub()
	{
	}

	private Transform defaultTransform
	{
		get
		{
			// The hub mode has no default transform, so GetDefaultWorldTransform returns null.
			return null;
			
		}
	}

	private Vector3 target
	{
		get
		{
			return Hub.Instance.cameraTarget.position;
		}
	}

	
	private Model model
	{
		get { return Game.Instance.Model; }
	}
	
	private Player player
	{
		get { return Player.Instance; }
	}

	private GameObject m_TransformObject;

	private Transform m_CurrentTransform;
	
	private BlackBoard m_BlackBoard;

	
	// Modificators
	private float m_Distance;
	private float m_ManualZoom;
	
	private Vector3 m_Pan;
	private Vector3 m_CameraSpacePan;
	
	private Vector2 m_CameraFTAngle = Vector2.zero;
	private Vector3 m_CameraFTDir = Vector3.back;
	
	private Quaternion m_CameraFTRotation = Quaternion.identity;
	
	private Vector3 m_DefaultEuler = Vector3.zero;

	private const float HORIZONTAL_LIMITS_MARGIN = 0.01f;
	private const float VERTICAL_LIMITS_MARGIN = 0.01f;
	private const float Inftinity = 360;
	

	
	
	
	public override void Activate()
	{
		base.Activate();
		
		m_BlackBoard = Player.Instance.BlackBoard;

		// A new scratch object is made on each activation, and Deactivate destroys it.
		m_TransformObject = new GameObject("CameraTransform_Hub");
		m_CurrentTransform = m_TransformObject.transform;
		
		m_Pan = Vector3.zero;
		m_CameraSpacePan = Vector3.zero;
		m_Distance = Vector3.Distance(target, HubCamera.Instance.mainCamera.transform.position);
		
		// The start angles are the hub main camera's current yaw and pitch, which are also kept
		// for ResetCamera.
		m_DefaultEuler = HubCamera.Instance.mainCamera.transform.eulerAngles;

		
		m_CameraFTAngle = new Vector2( m_DefaultEuler.y, m_DefaultEuler.x );


	}
	
	public override void Deactivate()
	{
		base.Deactivate();

		HubCamera.Instance.Reset();

		Object.Destroy(m_TransformObject);
		m_TransformObject = null;
	}

	void ResetCamera()
	{
		m_CameraFTAngle = new Vector2( m_DefaultEuler.y, m_DefaultEuler.x );
		HubCamera.Instance.autoRotate.ResetInputParams();
	}

	
	public override Transform GetDefaultWorldTransform()
	{
		return defaultTransform;
	}
	
	public override Transform GetWorldTransform()
	{

		// ForceReset is consumed: it is cleared here so the reset happens on one frame only.
		if (m_BlackBoard.Desire.ForceReset)
		{
			m_BlackBoard.Desire.ForceReset = false;
			ResetCamera();
		}

		
		Vector3 target = this.target;
		
		bool areHorizontalLimits = -Inftinity < HubCamera.Instance.m_HorizontalAngleLimits.x - HORIZONTAL_LIMITS_MARGIN || Inftinity > HubCamera.Instance.m_HorizontalAngleLimits.y + HORIZONTAL_LIMITS_MARGIN;

		// Autorotate writes into the blackboard deltas, so it must run before they are read below;
		// unlike the box view, this mode applies the deltas regardless of move input.
		HubCamera.Instance.autoRotate.ComputeAutoRotate(areHorizontalLimits, m_BlackBoard, m_CameraFTAngle, 1f);
		
		m_CameraFTAngle += new Vector2(
			m_BlackBoard.Desire.HorizontalDelta,
			m_BlackBoard.Desire.VerticalDelta) * .5f;
		
		
		m_CameraFTAngle.y = Mathf.Clamp(m_CameraFTAngle.y,
		                                HubCamera.Instance.m_VerticalAngleLimits.x + VERTICAL_LIMITS_MARGIN,
		                                HubCamera.Instance.m_VerticalAngleLimits.y - VERTICAL_LIMITS_MARGIN);
		
		
		if (areHorizontalLimits)
		{
			
			m_CameraFTAngle.x = Mathf.Clamp(m_CameraFTAngle.x,
			                                HubCamera.Instance.m_HorizontalAngleLimits.x + HORIZONTAL_LIMITS_MARGIN,
			                                HubCamera.Instance.m_HorizontalAngleLimits.y - HORIZONTAL_LIMITS_MARGIN);
			
			
		}
		
		
		m_CameraFTAngle = EulerAnglesClip(m_CameraFTAngle);
		
		
		m_CameraFTRotation = Quaternion.Euler(m_CameraFTAngle.y, m_CameraFTAngle.x, 0f);
		m_CameraFTDir = m_CameraFTRotation * Vector3.back;
		
		m_CurrentTransform.position = target + m_CameraFTDir * m_Distance;
		m_CurrentTransform.LookAt(target);
		
		m_Pan = m_CurrentTransform.TransformDirection(m_CameraSpacePan);
		
		m_CurrentTransform.position += m_Pan;
		return m_CurrentTransform;
	}
	
	
	/// <summary>
	/// Only wraps by one turn; the hub mode does no easing toward the defaults.
	/// </summary>
	private Vector2 EulerAnglesClip( Vector2 angles )
	{
		float cycle = Inftinity;
		
		if (cycle < angles.x)
		{
			angles.x -= cycle;
		}
		else if (-cycle > angles.x)
		{
			angles.x += cycle;
		}
		
		if (cycle < angles.y)
		{
			angles.y -= cycle;
		}
		else if (-cycle > angles.y)
		{
			angles.y += cycle;
		}
		
		return angles;
	}
	

}

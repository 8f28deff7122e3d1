/*
 * Each call to GetWorldTransform advances the camera by one frame. It reads the desire from the
 * blackboard that Activate picked up and applies hiding, field of view, resets and views. It then
 * takes the rotation from one source: a requested fly-to first, then an alignment turn, then the
 * idle turn in Custom view. Zoom, target and pan ease toward their goals, it writes back which of
 * them are still moving, and it poses the one helper transform it owns and returns. Activate must
 * run first.
 */
using UnityEngine;

// The camera of the workbench, paint, sticker and photo screens: it orbits the kit's work group at the
// rotation that the input writes into the blackboard, zooms and pans as asked, turns to the aligned
// views, flies to the poses the sticker gizmo asks for, and eases every change.
public class CameraModeOrbit : CameraMode
{
	/// <summary>
	/// Each frame closes deltaTime × 8 of the remaining gap: at 60 fps that is about 0.13, and a
	/// frame of 0.125 s or longer snaps straight to the goal.
	/// </summary>
	private const float EaseSpeed = 8f;
	// A zoom step of 1 moves the camera by 1% of its distance.
	private const float ZoomScale = 0.01f;
	// A pan step of 1 moves the camera by a tenth of the default distance.
	private const float PanScale = 0.1f;
	private const float MaxDistanceFactor = 4f;
	// The photo studio's FOV of -1 .. 1 gives half .. one and a half the camera's own.
	private const float FovRange = 0.5f;
	private const float AngleEpsilon = 0.1f;
	private const float DistanceEpsilon = 0.001f;

	/// <summary>
	/// A hidden helper object whose transform is reused and returned each frame; Destroy removes
	/// it.
	/// </summary>
	private GameObject m_TransformObject;
	private Transform m_CurrentTransform;
	private BlackBoard m_BlackBoard;

	/// <summary>
	/// Set once per Activate; resets, the pan scale and the zoom limit are all measured against it.
	/// </summary>
	private float m_DefaultDistance;
	/// <summary>
	/// m_Distance is the eased value used for the pose, m_DesiredDistance the goal that zoom,
	/// resets, views and fly-to set.
	/// </summary>
	private float m_Distance;
	private float m_DesiredDistance;
	/// <summary>
	/// Summed pan steps; m_Pan is the eased world offset built from them.
	/// </summary>
	private Vector2 m_PanInput;
	private Vector3 m_Pan;
	private Vector3 m_Target;
	private Vector3 m_TargetOffset;

	private E_CameraAlign m_Align;
	private OrbitData m_Orbit;
	private bool m_Aligning;
	private Quaternion m_AlignRotation;

	/// <summary>
	/// Zoom and pan kept by the first forced reset, to be given back by a later forced call that
	/// asks for no reset.
	/// </summary>
	private bool m_Saved;
	private float m_SavedDistance;
	private Vector2 m_SavedPanInput;

	private bool m_HideModel;
	private float m_Fov;

	public CameraModeOrbit()
	{
		m_TransformObject = new GameObject("CameraTransform_Orbit");
		m_CurrentTransform = m_TransformObject.transform;
	}

	// The camera's pan away from the orbit target, in world units.
	public Vector3 Pan
	{
		get { return m_Pan; }
	}

	private Model model
	{
		get { return Game.Instance != null ? Game.Instance.Model : null; }
	}

	// The work group's place once it holds parts, the kit's middle before.
	private Vector3 orbitBase
	{
		get { return model.WorkGroup != null && !model.WorkGroup.empty ? model.WorkGroup.position : model.bounds.center; }
	}

	public override void Activate()
	{
		base.Activate();

		m_BlackBoard = Player.Instance.BlackBoard;

		GameCamera.Instance.SetCurrentCamera(GameCamera.E_CameraId.World);
		m_BlackBoard.Desire.OrbitCamera.FarClipRange = GameCamera.Instance.CurrentCamera.farClipPlane;

		m_Target = model != null ? orbitBase : Vector3.zero;
		Transform defaultTransform = GetDefaultWorldTransform();
		Vector3 from = defaultTransform != null ? defaultTransform.position : GameCamera.Instance.CurrentCamera.transform.position;
		// The default camera pose, or the current camera without one, gives the distance, which is
		// never less than the kit's minimum.
		m_DefaultDistance = Mathf.Max(Vector3.Distance(from, m_Target), model != null ? model.CameraMinDistance : DistanceEpsilon);
		m_Distance = m_DefaultDistance;
		m_DesiredDistance = m_DefaultDistance;

		m_PanInput = Vector2.zero;
		m_Pan = Vector3.zero;
		m_TargetOffset = Vector3.zero;
		m_Align = E_CameraAlign.Custom;
		m_Orbit = null;
		m_Aligning = false;
		m_Saved = false;
		// NaN equals nothing, so the first frame always applies the field of view.
		m_Fov = float.NaN;
	}

	public override void Destroy()
	{
		Object.Destroy(m_TransformObject);
		m_TransformObject = null;
		base.Destroy();
	}

	public override Transform GetDefaultWorldTransform()
	{
		return model != null ? model.CameraDefault : null;
	}

	public override Transform GetWorldTransform()
	{
		// Without a kit, or before Activate, the last pose is returned unchanged.
		if (model == null || m_BlackBoard == null)
		{
			return m_CurrentTransform;
		}

		BlackBoard.DesiredState desire = m_BlackBoard.Desire;
		BlackBoard.OrbitCameraDesire orbit = desire.OrbitCamera;
		float step = Mathf.Clamp01(Time.deltaTime * EaseSpeed);

		UpdateHideModel(orbit.HideModel);
		UpdateFov(desire.FOV);
		UpdateResets(desire);
		UpdateAlign(desire);

		bool flying = orbit.Transformation.CameraReadingValues;
		if (flying)
		{
			FlyTo(desire, step);
		}
		else if (m_Aligning)
		{
			desire.CameraRotation = Quaternion.Slerp(desire.CameraRotation, m_AlignRotation, step);
			if (Quaternion.Angle(desire.CameraRotation, m_AlignRotation) < AngleEpsilon)
			{
				desire.CameraRotation = m_AlignRotation;
				m_Aligning = false;
			}
		}
		else if (m_Align == E_CameraAlign.Custom)
		{
			AutoRotate(desire);
		}

		// zoom
		if (desire.ZoomDelta != 0f)
		{
			// Zoom is multiplicative: from 10 units a delta of 5 gives 10 × 1.05 = 10.5, then
			// clamped between the kit's minimum and four times the default.
			m_DesiredDistance = Mathf.Clamp(m_DesiredDistance * (1f + desire.ZoomDelta * ZoomScale), model.CameraMinDistance, m_DefaultDistance * MaxDistanceFactor);
			desire.CanBeReset = true;
		}
		m_Distance = Mathf.Lerp(m_Distance, m_DesiredDistance, step);
		if (Mathf.Abs(m_Distance - m_DesiredDistance) < DistanceEpsilon)
		{
			m_Distance = m_DesiredDistance;
		}

		// target
		m_Target = Vector3.Lerp(m_Target, orbitBase, step);
		// Once the offset arrives, the read flag is cleared to say the camera is there.
		m_TargetOffset = Vector3.Lerp(m_TargetOffset, orbit.TargetOffset.Offset, step);
		if ((m_TargetOffset - orbit.TargetOffset.Offset).sqrMagnitude < DistanceEpsilon * DistanceEpsilon)
		{
			m_TargetOffset = orbit.TargetOffset.Offset;
			orbit.TargetOffset.CameraReadingValues = false;
		}

		// pan, in the camera's plane
		if (desire.PanDelta != Vector2.zero)
		{
			m_PanInput += desire.PanDelta;
			desire.CanBeReset = true;
		}
		Quaternion rotation = desire.CameraRotation;
		// An input of (1, 0) at a default distance of 10 shifts the camera 1 unit along its own
		// right axis.
		Vector2 pan = (m_PanInput + orbit.PanOffset) * (m_DefaultDistance * PanScale);
		Vector3 desiredPan = rotation * new Vector3(pan.x, pan.y, 0f);
		Vector3 oldPan = m_Pan;
		m_Pan = Vector3.Lerp(m_Pan, desiredPan, step);
		if ((m_Pan - desiredPan).sqrMagnitude < DistanceEpsilon * DistanceEpsilon)
		{
			m_Pan = desiredPan;
		}

		// For readers of the blackboard: a fly-to or turn under way, a zoom short of its goal, a
		// pan that moved this frame.
		orbit.RotationChange = flying || m_Aligning;
		orbit.ZoomChange = m_Distance != m_DesiredDistance;
		orbit.PanChange = m_Pan != oldPan;

		Vector3 target = m_Target + m_TargetOffset;
		m_CurrentTransform.rotation = rotation;
		// The camera sits m_Distance behind the target along its own forward axis, so unpanned it
		// faces the target: identity rotation at 10 units gives target + (0, 0, -10).
		m_CurrentTransform.position = target + rotation * new Vector3(0f, 0f, -m_Distance) + m_Pan;
		return m_CurrentTransform;
	}

	// A forced reset snaps to the default zoom and pan and keeps the view it left; a forced call
	// without resets goes back to that view.
	private void UpdateResets(BlackBoard.DesiredState desire)
	{
		BlackBoard.OrbitCameraDesire orbit = desire.OrbitCamera;
		bool force = desire.ForceReset;
		desire.ForceReset = false;

		// A view reset becomes a zoom and pan reset plus a turn back to the default pose's
		// rotation.
		if (desire.ResetView)
		{
			desire.ResetView = false;
			desire.ResetZoom = true;
			desire.ResetPan = true;
			orbit.ECameraAllign = E_CameraAlign.Custom;
			Transform defaultTransform = GetDefaultWorldTransform();
			if (defaultTransform != null)
			{
				m_AlignRotation = defaultTransform.rotation;
				m_Aligning = true;
			}
		}

		// ForceReset lasts one call; forced with no reset asked, it restores any saved zoom and
		// pan at once.
		if (force && !desire.ResetZoom && !desire.ResetPan)
		{
			if (m_Saved)
			{
				m_Saved = false;
				m_DesiredDistance = m_Distance = m_SavedDistance;
				m_PanInput = m_SavedPanInput;
				m_Pan = desire.CameraRotation * (Vector3)(m_PanInput + orbit.PanOffset) * (m_DefaultDistance * PanScale);
			}
			return;
		}

		// Only the first forced reset saves, so repeated ones keep the state from before all of
		// them.
		if (force && !m_Saved)
		{
			m_Saved = true;
			m_SavedDistance = m_DesiredDistance;
			m_SavedPanInput = m_PanInput;
		}

		// Unforced resets move only the goals and let the camera ease; forced ones set the current
		// values too.
		if (desire.ResetZoom)
		{
			desire.ResetZoom = false;
			m_DesiredDistance = m_DefaultDistance;
			if (force)
			{
				m_Distance = m_DefaultDistance;
			}
			desire.CanBeReset = false;
			orbit.ResetInputController = true;
		}

		if (desire.ResetPan)
		{
			desire.ResetPan = false;
			m_PanInput = Vector2.zero;
			if (force)
			{
				m_Pan = desire.CameraRotation * (Vector3)orbit.PanOffset * (m_DefaultDistance * PanScale);
			}
			desire.CanBeReset = false;
			orbit.ResetInputController = true;
		}
	}

	// A new view asked for turns the camera to it; the player's own turning makes the view Custom.
	private void UpdateAlign(BlackBoard.DesiredState desire)
	{
		BlackBoard.OrbitCameraDesire orbit = desire.OrbitCamera;

		// Dragging while a fixed view sits still drops it to Custom; a drag during the turn does
		// not.
		if (desire.MoveDelta != Vector2.zero && orbit.ECameraAllign != E_CameraAlign.Custom && !m_Aligning)
		{
			orbit.ECameraAllign = E_CameraAlign.Custom;
		}

		if (orbit.ECameraAllign == m_Align && orbit.PredefinedOrbit == m_Orbit)
		{
			return;
		}

		m_Align = orbit.ECameraAllign;
		m_Orbit = orbit.PredefinedOrbit;
		orbit.ResetInputController = true;

		if (m_Align == E_CameraAlign.Custom)
		{
			m_Aligning = false;
			return;
		}

		Quaternion view;
		switch (m_Align)
		{
			case E_CameraAlign.Left: view = Quaternion.Euler(0f, 90f, 0f); break;
			case E_CameraAlign.Right: view = Quaternion.Euler(0f, -90f, 0f); break;
			case E_CameraAlign.Front: view = Quaternion.Euler(0f, 180f, 0f); break;
			case E_CameraAlign.Back: view = Quaternion.identity; break;
			case E_CameraAlign.Top: view = Quaternion.Euler(90f, 0f, 0f); break;
			case E_CameraAlign.Bottom: view = Quaternion.Euler(-90f, 0f, 0f); break;
			case E_CameraAlign.Axonometric: view = Quaternion.Euler(35.264f, 45f, 0f); break;
			default:
				// Single[0] is yaw, Single[1] pitch, an optional Single[2] a distance factor: {30,
				// 20, 2} at default 10 gives Euler(20, 30, 0) at 20 units.
				bool given = m_Orbit != null && m_Orbit.Single != null && m_Orbit.Single.Length >= 2;
				view = given ? Quaternion.Euler(m_Orbit.Single[1], m_Orbit.Single[0], 0f) : desire.CameraRotation;
				if (given && m_Orbit.Single.Length >= 3)
				{
					m_DesiredDistance = Mathf.Max(m_DefaultDistance * m_Orbit.Single[2], model.CameraMinDistance);
				}
				break;
		}

		// Views are relative to the kit's root rotation, so a turned kit keeps its front view on
		// its front.
		m_AlignRotation = model.RootObject.transform.rotation * view;
		m_Aligning = true;
	}

	// To the asked pose: looking along its direction at the target, as far off as the pose is.
	private void FlyTo(BlackBoard.DesiredState desire, float step)
	{
		BlackBoard.OrbitCameraDesire orbit = desire.OrbitCamera;
		BlackBoard.S_Transformation pose = orbit.Transformation;
		if (pose.CameraDir == Vector3.zero)
		{
			orbit.Transformation.CameraReadingValues = false;
			return;
		}

		Quaternion rotation = Quaternion.LookRotation(pose.CameraDir);
		Vector3 target = orbitBase + orbit.TargetOffset.Offset;
		// Distance is the pose's depth to the target along its direction: a pose at (0, 0, -5)
		// looking along +z at the origin gives 5.
		m_DesiredDistance = Mathf.Clamp(Vector3.Dot(target - pose.CameraPos, pose.CameraDir.normalized), model.CameraMinDistance, m_DefaultDistance * MaxDistanceFactor);
		m_PanInput = Vector2.zero;
		orbit.PanOffset = Vector2.zero;
		m_Aligning = false;

		desire.CameraRotation = Quaternion.Slerp(desire.CameraRotation, rotation, step);
		// Until within 0.1 degrees and 0.01 units the read flag stays set and fly-to keeps the
		// rotation.
		if (Quaternion.Angle(desire.CameraRotation, rotation) < AngleEpsilon && Mathf.Abs(m_Distance - m_DesiredDistance) < DistanceEpsilon * 10f)
		{
			desire.CameraRotation = rotation;
			orbit.Transformation.CameraReadingValues = false;
		}
	}

	// The idle turn of CameraAutoRotate; the player's own deltas are already in the rotation.
	private void AutoRotate(BlackBoard.DesiredState desire)
	{
		CameraAutoRotate autoRotate = GameCamera.Instance.autoRotate;
		if (autoRotate == null)
		{
			return;
		}

		Vector3 euler = desire.CameraRotation.eulerAngles;
		float pitch = euler.x > 180f ? euler.x - 360f : euler.x;
		float horizontal = desire.HorizontalDelta;
		float vertical = desire.VerticalDelta;

		// What ComputeAutoRotate adds to the deltas is halved into the turn, and the deltas are
		// put back so nothing else sees it.
		autoRotate.ComputeAutoRotate(false, m_BlackBoard, new Vector2(euler.y, pitch), 1f);

		float yawStep = (desire.HorizontalDelta - horizontal) * 0.5f;
		float pitchStep = (desire.VerticalDelta - vertical) * 0.5f;
		desire.HorizontalDelta = horizontal;
		desire.VerticalDelta = vertical;

		if (yawStep != 0f || pitchStep != 0f)
		{
			desire.CameraRotation = Quaternion.Euler(pitch + pitchStep, euler.y + yawStep, 0f);
		}
	}

	private void UpdateHideModel(bool hide)
	{
		if (hide == m_HideModel)
		{
			return;
		}

		m_HideModel = hide;
		// Acts only on a change, and hides the kit's whole root object.
		model.RootObject.SetActive(!hide);
	}

	private void UpdateFov(float fov)
	{
		if (fov == m_Fov)
		{
			return;
		}

		m_Fov = fov;
		GameCamera.Instance.SetFov(GameCamera.Instance.DefaultFov * (1f + fov * FovRange), EaseSpeed * 0.5f);
	}
}

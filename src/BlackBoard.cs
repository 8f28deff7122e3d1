using UnityEngine;

// What the player wants from the camera and the drag, written by input and GUI, read by the camera
// modes and the drag.
public class BlackBoard
{
	// An offset of the orbit target from the work group's position; the camera clears
	// CameraReadingValues once it has moved there.
	public struct S_TargetOffset
	{
		public Vector3 Offset;
		public bool CameraReadingValues;
	}

	// A camera pose (position and view direction) to fly to; the camera clears CameraReadingValues
	// once it is there.
	public struct S_Transformation
	{
		public Vector3 CameraPos;
		public Vector3 CameraDir;
		public bool CameraReadingValues;
	}

	public struct S_VRMode
	{
		public bool IsActive;
		public float FOV;
	}

	// The orbit camera's side: the view asked for, and the changes it is still making.
	public class OrbitCameraDesire
	{
		public E_CameraAlign ECameraAllign = E_CameraAlign.Custom;
		public OrbitData PredefinedOrbit;
		public Vector2 PanOffset;
		public S_TargetOffset TargetOffset;
		public S_Transformation Transformation;
		public bool HideModel;
		// The far clip distance of the orbit camera, for views that change it and put it back.
		public float FarClipRange;
		// Set by the camera when it resets, so the input controller drops what it has gathered.
		public bool ResetInputController;
		public bool RotationChange;
		public bool ZoomChange;
		public bool PanChange;
	}

	public class DesiredState
	{
		public Quaternion CameraRotation = Quaternion.identity;
		public float HorizontalDelta;
		public float VerticalDelta;
		public float ZoomDelta;
		public Vector2 MoveDelta;
		public Vector2 PanDelta;
		public bool ResetZoom;
		public bool ResetPan;
		public bool ResetView;
		// Resets are done at once instead of eased.
		public bool ForceReset;
		// The view is zoomed or panned away from its default, so a reset would change it.
		public bool CanBeReset;
		// The photo studio's field of view, -1 (narrow) .. 1 (wide); 0 is the camera's own.
		public float FOV;
		public S_VRMode VRMode;
		public OrbitCameraDesire OrbitCamera = new OrbitCameraDesire();

		// Starts over from the given pose (none: unrotated) with nothing asked for.
		public void Reset(Transform transform)
		{
			CameraRotation = transform != null ? transform.rotation : Quaternion.identity;
			HorizontalDelta = 0f;
			VerticalDelta = 0f;
			ZoomDelta = 0f;
			MoveDelta = Vector2.zero;
			PanDelta = Vector2.zero;
			ResetZoom = false;
			ResetPan = false;
			ResetView = false;
			ForceReset = false;
			CanBeReset = false;

			OrbitCamera.ECameraAllign = E_CameraAlign.Custom;
			OrbitCamera.PredefinedOrbit = null;
			OrbitCamera.PanOffset = Vector2.zero;
			OrbitCamera.TargetOffset = new S_TargetOffset();
			OrbitCamera.Transformation = new S_Transformation();
			OrbitCamera.ResetInputController = true;
			OrbitCamera.RotationChange = false;
			OrbitCamera.ZoomChange = false;
			OrbitCamera.PanChange = false;
		}
	}

	public BlackBoard(Player player)
	{
		Desire = new DesiredState();
		DragGroup = new DragGroup(player);
	}

	public DesiredState Desire { get; private set; }

	public DragGroup DragGroup { get; private set; }
}

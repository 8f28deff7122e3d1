/*
 * Turns per-frame touch or mouse camera gestures into the player's camera desire on the shared
 * BlackBoard. Each Update refreshes both input sources and takes the touch deltas when touch
 * reports a change, otherwise the mouse deltas. It scales them by the camera options and
 * dpi_ratio, then writes rotation, zoom, move, pan and reset requests into Desire.
 */
using UnityEngine;


public class CameraController : ControllerBase
{
	MouseCameraControl m_MouseControl = new MouseCameraControl();
	TouchCameraControl m_TouchControl = new TouchCameraControl();

	public bool MoveActive { get; private set; }
	public bool PanActive { get; private set; }

	/// <summary>
	/// A single wrap brings a summed angle back inside 360. Pitch is then kept out of 90..270, so
	/// the camera never tips past straight up or down: 85 + 10 = 95 becomes 90, and 275 - 10 = 265
	/// becomes 270.
	/// </summary>
	private void ClampAngles(ref Vector3 angles)
	{
		//Clamp x
		if (angles.x <= -360)
			angles.x += 360;
		else if (angles.x >= 360)
			angles.x -= 360;

		//Clamp x around 90
		if (angles.x > 90 && angles.x < 180)
			angles.x = 90;
		else if (angles.x < 270 && angles.x >= 180)
			angles.x = 270;

		//Clamp y
		if (angles.y <= -360)
			angles.y += 360;
		else if (angles.y >= 360)
			angles.y -= 360;

		//Remove z tilt
		angles.z = 0;
	}

	public override bool Update(bool inputConsumed)
	{
		float changeHorizontal  = 0;
		float changeVertical	= 0;
		float changeZoom		= 0;
		Vector2 changePan		= Vector2.zero;
		Vector2 changeMove		= Vector2.zero;
		bool resetZoom			= false;
		bool resetPan			= false;

		if (inputConsumed)
			return false;

		BlackBoard board = Player.Instance.BlackBoard;

		m_TouchControl.Update();
		m_MouseControl.Update();

		// Both flags are rebuilt each frame and are true if either source reports the gesture.
		MoveActive = false;
		MoveActive |= m_TouchControl.MoveActive;
		MoveActive |= m_MouseControl.MoveActive;

		PanActive = false;
		PanActive |= m_TouchControl.PanActive;
		PanActive |= m_MouseControl.PanActive;

		// Touch wins when both sources changed; with neither, nothing is written and false is
		// returned.
		if (m_TouchControl.Changed)
		{
			changeHorizontal	= m_TouchControl.HorizontalDelta;
			changeVertical		= m_TouchControl.VerticalDelta;
			changeZoom			= m_TouchControl.ZoomDelta;
			changePan			= m_TouchControl.PanDelta;
			changeMove			= m_TouchControl.MoveDelta;

			resetZoom			= m_TouchControl.ResetZoom;
			resetPan			= m_TouchControl.ResetPan;
		}
		else if (m_MouseControl.Changed)
		{
			changeHorizontal	= m_MouseControl.HorizontalDelta;
			changeVertical		= m_MouseControl.VerticalDelta;
			changeZoom			= m_MouseControl.ZoomDelta;
			changePan			= m_MouseControl.PanDelta;
			changeMove			= m_MouseControl.MoveDelta;

			resetZoom			= m_MouseControl.ResetZoom;
			resetPan			= m_MouseControl.ResetPan;
		}
		else
			return false;

		{
			// Vertical delta holds horizontal screen motion and feeds the y (yaw) angle, so it
			// takes the X sensitivity and inversion, while horizontal feeds pitch with the Y
			// settings; every delta is divided by dpi_ratio.
			changeVertical *= Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio;
			changeHorizontal *= Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio;
			changeVertical *= Options.Instance.CameraSettings.InvertAxisX ? -1 : 1;
			changeHorizontal *= Options.Instance.CameraSettings.InvertAxisY ? -1 : 1;

			changeMove.x *= Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio;
			changeMove.x *= Options.Instance.CameraSettings.InvertAxisX ? -1 : 1;
			changeMove.y *= Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio;
			changeMove.y *= Options.Instance.CameraSettings.InvertAxisY ? -1 : 1;

			// Pan is scaled but never inverted.
			changePan.x *= Options.Instance.CameraSettings.SensitivityX / GameGui.dpi_ratio;
			changePan.y *= Options.Instance.CameraSettings.SensitivityY / GameGui.dpi_ratio;

			Vector3 cameraDelta = new Vector3(changeHorizontal, changeVertical);
			
			// Rotation is only written when the delta is longer than 0.01, so tiny jitter leaves
			// the desired rotation untouched.
			if (cameraDelta.sqrMagnitude > 0.0001f)
			{
				Vector3 currentAngles = board.Desire.CameraRotation.eulerAngles;

				Vector3 desireAngles = currentAngles + cameraDelta;

				ClampAngles(ref desireAngles);

				board.Desire.CameraRotation.eulerAngles = desireAngles;
			}
			else
			{
				cameraDelta = Vector3.zero;
			}

			// Zoom, move and pan are overwritten on each changed frame, while the reset flags are
			// ORed in so a request stays set until other code clears it.
			board.Desire.ZoomDelta = changeZoom;
			board.Desire.MoveDelta = changeMove;
			board.Desire.PanDelta = changePan;
			board.Desire.ResetZoom |= resetZoom;
			board.Desire.ResetPan |= resetPan;
		}

		return true;
	}
}

/*
 * Moves a dragged group through the shared BlackBoard while the player drags. BeginDrag hands the
 * group and start point to the board's DragGroup. Each Update then reads mouse and touch drag
 * input and forwards the latest position through UpdateDrag while the drag stays active. It calls
 * EndDrag once neither source reports an active drag.
 */
using UnityEngine;

public class DragController : ControllerBase
{
	private Model model { get { return Game.Instance.Model; } }

	private float m_HorizontalDelta = 0;
	private float m_VerticalDelta = 0;
	private Vector2 m_Position = Vector2.zero;
	private bool m_DragActive = false;

	MouseDragControl m_MouseControl = new MouseDragControl();
	TouchDragControl m_TouchControl = new TouchDragControl();

	public bool BeginDrag(Group draggedGroup, Vector3 screenPos)
	{
		return Player.Instance.BlackBoard.DragGroup.BeginDrag(draggedGroup, screenPos);
	}

	public override bool Update(bool inputConsumed)
	{
		if (inputConsumed || !Player.Instance.IsDragging)
			return false;

		m_DragActive = false;

		m_MouseControl.Update();
		m_TouchControl.Update();

		// The deltas and position are fields kept across frames, and touch is read after mouse.
		// Touch therefore wins when both changed, and a frame with no change reuses the previous
		// values.
		if (m_MouseControl.Changed)
		{
			m_HorizontalDelta	= m_MouseControl.HorizontalDelta;
			m_VerticalDelta		= m_MouseControl.VerticalDelta;
			m_Position			= m_MouseControl.Position;
		}

		if (m_TouchControl.Changed)
		{
			m_HorizontalDelta	= m_TouchControl.HorizontalDelta;
			m_VerticalDelta		= m_TouchControl.VerticalDelta;
			m_Position			= m_TouchControl.Position;
		}

		m_DragActive |= m_MouseControl.DragActive;
		m_DragActive |= m_TouchControl.DragActive;

		if (!m_DragActive)
		{
			// EndDrag is told whether the model's work group is empty.
			bool empty = model.WorkGroup.empty;
			Player.Instance.BlackBoard.DragGroup.EndDrag(empty);
			return false;
		}

		Vector3 changeDesire = new Vector3(m_HorizontalDelta, m_VerticalDelta);
		if (changeDesire.sqrMagnitude > 0.0001f)
		{
			Player.Instance.BlackBoard.DragGroup.UpdateDrag(m_Position);
			return true;
		}

		return false;
	}
}

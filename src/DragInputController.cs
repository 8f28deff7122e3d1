/*
 * While the player is dragging, sends touch 0 positions to the blackboard's drag group and ends
 * the drag when that touch ends or is canceled. BeginDrag starts a drag through the same drag
 * group. Non-touch events pass through unhandled.
 */
using System;
using UnityEngine;


public class DragInputController : InputController
{
	private Vector2 m_Position;

	public DragInputController()
	{
	}

	private Model model
	{
		get { return Game.Instance.Model; }
	}

	public void Initialize()
	{
		InputManager.Register(this);
		CaptureInput = true;
		Opacity = E_InputOpacity.SemiTransparent;
	}

	public void Deinitialize()
	{
		InputManager.Unregister(this);
	}

	protected override void OnActivate()
	{
	}

	protected override void OnDeactivate()
	{
	}

	protected override bool OnProcess(ref IInputEvent evt)
	{
		switch (evt.Kind)
		{
		case E_EventKind.Touch: return ProcessTouch(ref evt);
		case E_EventKind.Mouse: return false;
		case E_EventKind.Key: return false;
		case E_EventKind.Char: return false;
		case E_EventKind.Axis: return false;
		default: throw new IndexOutOfRangeException();
		}
	}

	private bool ProcessTouch(ref IInputEvent evt)
	{
		TouchEvent touch = (TouchEvent)evt;

		// Only touch 0 during an active drag is looked at; anything else is left for other
		// controllers.
		if(touch.Id != 0 || !Player.Instance.IsDragging)
			return false;

		bool touchActive = touch.Phase != TouchPhase.Ended && touch.Phase != TouchPhase.Canceled;
		// IsDragging is already known to be true here, so this branch runs whenever the touch has
		// ended or been canceled. It passes whether the model's work group is empty.
		if (!(Player.Instance.IsDragging && touchActive))
		{
			// End drag
			bool isEmpty = model.WorkGroup.empty;
			Player.Instance.BlackBoard.DragGroup.EndDrag( isEmpty );
			return true;
		}

		// A movement of 0.01 units or less is skipped and reported as not handled.
		bool movedEnough = touch.DeltaPosition.sqrMagnitude > 0.0001f;

		if (movedEnough)
		{
			m_Position = touch.Position;
			Player.Instance.BlackBoard.DragGroup.UpdateDrag( m_Position );

			return true;
		}

		return false;
	}

	public bool BeginDrag(Group draggedGroup, Vector3 screenPos)
	{
		return Player.Instance.BlackBoard.DragGroup.BeginDrag(draggedGroup, screenPos);
	}
}

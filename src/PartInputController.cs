/*
 * Reports a tap on a model part through model.PartTapped. A tap is touch 0 ending within
 * GameGui.ToDpi(20) of its start point. It runs only while a paint shop instance exists. It never
 * consumes an event, so controllers after it still receive the touch.
 */
using System;
using UnityEngine;


public class PartInputController : InputController
{
	public PartInputController()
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
		Opacity = E_InputOpacity.Transparent;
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
		if (PaintShop.Instance == null)
		{
			return false;
		}
		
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

		if(touch.Id != 0)
			return false;

		bool touchEnded = touch.Phase == TouchPhase.Ended || touch.Phase == TouchPhase.Canceled;
		if (!(touchEnded))
		{
			return false;
		}
		
		// A touch that moved further than the threshold counts as a drag, not a tap.
		if (Vector3.Distance(touch.StartPosition, touch.Position) > GameGui.ToDpi(20f))
		{
			return false;
		}

		int materialIndex = -1;
		SubPart sub;
		Part part = Game.Instance.ModelPartSelector.GetClosestPart(touch.Position, out sub, out materialIndex);
		if (part == null)
		{
			return false;
		}

		// With no handler set, the tap is dropped silently.
		if (model.PartTapped == null)
		{
			return false;
		}

		model.PartTapped(part, sub, materialIndex);

		// Returns false even after the handler runs, so the tap is never marked as consumed.
		return false;
	}
}

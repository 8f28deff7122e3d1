/*
 * While a paint is selected in the paint shop, highlights the material under touch 0 as it moves
 * and applies the paint when the touch ends or is canceled. Nothing is handled when there is no
 * paint shop instance or no selected paint.
 */
using System;
using UnityEngine;


public class PaintsInputController : InputController
{
	public PaintsInputController()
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

		// Only touch 0 with a selected paint is handled; other touches pass through.
		if(touch.Id != 0 || PaintShop.Instance.selectedPaint == null)
			return false;

		bool touchEnded = touch.Phase == TouchPhase.Ended || touch.Phase == TouchPhase.Canceled;
		int materialIndex = -1;
		SubPart sub;
		Vector3 raypos = touch.Position;
		// The part under the finger is looked up on every touch-0 event, giving the sub part and
		// material index through out parameters.
		Part part = Game.Instance.ModelPartSelector.GetClosestPart(raypos, out sub, out materialIndex);
		if (!touchEnded)
		{
			if (part != null)
			{
				var m = TelrotroUtils.GetMaterial(part, sub, materialIndex);
				Game.Instance.ModelPartSelector.ShineOnMaterial(m, PaintShop.Instance.selectedPaint.paint.material);
			}
		}
		else
		{
			// Ended and Canceled both apply the paint, stopping the highlight effects first.
			if (part != null)
			{
				Game.Instance.ModelPartSelector.StopAllEffects();
				part.PaintMaterial(sub, materialIndex, PaintShop.Instance.selectedPaint.paint);
			}
		}

		// Every touch-0 event is consumed while a paint is selected, even when no part is under
		// the finger.
		return true;
	}
}

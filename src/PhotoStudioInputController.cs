/*
 * Raises PhotoStudioInputStart once on the first Moved event of a gesture and PhotoStudioInputEnd
 * on each Ended event, without consuming any event. m_Start blocks repeated start events and is
 * cleared on Ended. Touches of any id count. Began, Stationary and Canceled raise nothing.
 */
using System;
using UnityEngine;


#region PhotoStudioInputController
//------------------------------------------------------------------------------
//
// PhotoStudioInputController
//
//------------------------------------------------------------------------------

public class PhotoStudioInputController : InputController
{
	public delegate void PhotoStudioInputStartDelegate();
	// Dispatched when this PhotoStudio input controller begins input
	public PhotoStudioInputStartDelegate PhotoStudioInputStart;

	public delegate void PhotoStudioInputEndDelegate();
	// Dispatched when this PhotoStudio input controller end input
	public PhotoStudioInputEndDelegate PhotoStudioInputEnd;

	/// <summary>
	/// True from the first start event raised until the next Ended event.
	/// </summary>
	private bool m_Start;

	public PhotoStudioInputController()
	{
		Priority = 21;
		Opacity = E_InputOpacity.Transparent;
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
		bool isActive = false;
		switch (evt.Kind)
		{
			case E_EventKind.Touch: isActive = ProcessTouch(ref evt); break;
			case E_EventKind.Mouse: isActive = ProcessMouse(ref evt); break;
			case E_EventKind.Key: break;
			case E_EventKind.Char: break;
			case E_EventKind.Axis: break;
			default: throw new IndexOutOfRangeException();
		}

		return isActive;
	}


	private bool ProcessTouch(ref IInputEvent evt)
	{
		bool isActive = false;
		TouchEvent touch = (TouchEvent)evt;

		if (touch.Phase == TouchPhase.Moved)
		{
			// With no start handler, m_Start stays false, so a handler added mid-gesture receives
			// the start on the next move.
			if (null != PhotoStudioInputStart && !m_Start)
			{
				PhotoStudioInputStart();
				m_Start = true;
			}
		}
		else if (touch.Phase == TouchPhase.Ended)
		{
			// The end event fires on every Ended event, even if no start was raised, and once for
			// each finger that lifts.
			if (null != PhotoStudioInputEnd)
			{
				PhotoStudioInputEnd();
			}
			m_Start = false;
		}

		// Always false; these events are only observed.
		return isActive;
	}

	private bool ProcessMouse(ref IInputEvent evt)
	{
		bool isActive = false;

		return isActive;
	}
}
#endregion

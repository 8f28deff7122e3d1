/*
 * Sends touch 0 to the assembly manual's book while the manual is shown, and switches the book's
 * z-order on short taps. Events are ignored when there is no manual or book, or while the book's
 * m_WaitTimerToPlacePTexture is positive. m_InputEnabled is decided at Began and holds for the
 * whole gesture. A press while the book is not in front only sets up an area scan, and the next
 * event decides whether the book may take the touch.
 */
using System;
using UnityEngine;


public class ManualInputController : InputController
{
	private bool m_FakeBegan;
	private bool m_InputEnabled;
	private Manual m_Manual { get { return Game.Instance != null ? Game.Instance.AssemblyManual : null; } }
	private bool m_BookCanProcessTouch = true;

	public ManualInputController()
	{
		Priority = 21;
		Opacity = E_InputOpacity.SemiTransparent;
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
		bool isActive = false;
		// No event kind reaches the switch while the book's wait timer is above 0.
		if (null != m_Manual && null != m_Manual.book && !(0 < m_Manual.book.m_WaitTimerToPlacePTexture))
		{
			switch (evt.Kind)
			{
				case E_EventKind.Touch: isActive = ProcessTouch(ref evt); break;
				case E_EventKind.Mouse: isActive = ProcessMouse(ref evt); break;
				case E_EventKind.Key: break;
				case E_EventKind.Char: break;
				case E_EventKind.Axis: break;
				default: throw new IndexOutOfRangeException();
			}
		}
		return isActive;
	}

	private bool ProcessTouch(ref IInputEvent evt)
	{
		bool isActive = false;
		TouchEvent touch = (TouchEvent)evt;
		if (touch.Id == 0)
		{
			// Only a Began event can change m_InputEnabled, so a gesture that starts while the
			// manual is hidden stays ignored even if the manual appears during it.
			if (touch.Phase == TouchPhase.Began)
			{
				if (!m_Manual.isShown)
				{
					m_InputEnabled = false;
				}
				else
				{
					m_InputEnabled = true;
				}
			}

			if (m_InputEnabled)
			{
				// A press while the book is behind is consumed without being passed to the book.
				// It only prepares the scan and marks the synthetic begin.
				if (touch.Phase == TouchPhase.Began && !m_Manual.book.IsInFront())
				{
					Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(0);
					m_FakeBegan = true;
					isActive = true;
				}
				else
				{
					
					// On the event after a synthetic begin, a model hit inside a box 4% of the
					// screen in size blocks the book for the rest of the gesture. At 1920×1080 the
					// box is 76×43.
					if (m_FakeBegan && !m_Manual.book.IsInFront())
					{
						m_BookCanProcessTouch = !Game.Instance.ModelPartSelector.CheckModelHit(touch.Position, (int)(Screen.width * 0.04f), (int)(Screen.height * 0.04f));
					}

					if (m_BookCanProcessTouch)
					{
						bool touchActive = touch.Phase != TouchPhase.Ended && touch.Phase != TouchPhase.Canceled;
						bool notClicked = m_Manual.isShown && touchActive;

						if (notClicked)
						{
							Vector3 pos = new Vector3(touch.Position.x / Screen.width, touch.Position.y / Screen.height);
							// The position is scaled to 0–1 of the screen. Began is reported for a
							// real Began and also for the first event after a synthetic begin.
							isActive = m_Manual.book.SetInput(pos, touch.Phase == TouchPhase.Began|| m_FakeBegan);
						}
					}

					if (touch.Phase == TouchPhase.Ended)
					{
						// A tap lasts under 0.3 s and moves less than 2% of the screen width, for
						// example 38.4 pixels at width 1920.
						if (0.3f > touch.EndTime - touch.StartTime)
						{
							if ((touch.StartPosition - touch.Position).magnitude < Screen.width * 0.02f)
							{
								TapPlacesManager.E_TapPlaceType type = m_Manual.book.IsPosOnBook(touch.Position);
								if (type != TapPlacesManager.E_TapPlaceType.None && type != TapPlacesManager.E_TapPlaceType.ClosePlace && m_BookCanProcessTouch)
								{
									Vector2 p0 = new Vector2(touch.StartPosition.x / Screen.width, touch.StartPosition.y / Screen.height);
									Vector2 p1 = new Vector2(touch.Position.x / Screen.width, touch.Position.y / Screen.height);
									// This second check uses screen-scaled coordinates: a squared
									// distance under 0.001 means moving less than about 0.032 of
									// the screen.
									if ((p0 - p1).sqrMagnitude < 0.001f)
									{
										m_Manual.book.SwitchZOrder();
									}
								}
								else if (type == TapPlacesManager.E_TapPlaceType.None && m_Manual.book.IsInFront())
								{
									m_Manual.book.SwitchZOrder();
								}
							}
						}

						// Ended resets the model-hit block, so the next gesture starts with the
						// book allowed to take the touch.
						m_BookCanProcessTouch = true;
					}

					// The synthetic begin lasts for one following event only.
					m_FakeBegan = false;
				}
			}
		}

		return isActive;
	}

	private bool ProcessMouse(ref IInputEvent evt)
	{
		bool isActive = false;

		return isActive;
	}
}

/*
 * Drives a hint-finger animation as a small state machine. Show(true) resets the moving Start
 * group and arms a timer. Update counts the timer down and then plays m_Animation toward the Stop
 * or Loop group. The interpolator callbacks set the End state and re-arm the timer. In End, Update
 * restarts the cycle, sends a Loop tutorial back first, or hides everything once Show(false) has
 * cleared m_ProcessAnimation and any fade-out has completed. Awake must run first, since the
 * public setters and Show do nothing until m_Initialized is set.
 */
using UnityEngine;
using System;

public class TutorialFinger : MonoBehaviour
{
	public enum E_TutorialState
	{
		Start,
		End,
		Finish,
		ReverseStart,
		Else
	}

	private GuiBehaviour m_Behaviour = null;

	private GuiGroup m_FingerTutorial = null;

	private GuiGroup m_Start = null;
	private GuiGroup m_Stop = null;
	private GuiGroup m_Loop = null;

	private GuiImage m_FingerUp = null;
	private GuiImage m_FingerDown = null;

	/// <summary>
	/// True when Start has a FingerDown image and the Stop or Loop group has its own FingerUp
	/// child. Then the finger is shown lifted at the end of each move, and the next cycle keeps its
	/// start delay.
	/// </summary>
	private bool m_FingerUpOnEnd = false;

	private float m_ChangeFingerTimer;
	private static float CHANGE_FINGER_TIME = 0.5f;

	/// <summary>
	/// Seconds to wait after a forward move completes before Update acts on the End state. Defaults
	/// to 0.5 and, being public, can be changed per instance.
	/// </summary>
	public float m_EndTime = CHANGE_FINGER_TIME;

	private bool m_FadeStop = true;
	private GuiTransformInterpolator m_Animation = null;
	private GuiTransformInterpolator m_FadeOutAnimation = null;

	private E_TutorialState m_ETutorialState = E_TutorialState.Finish;

	/// <summary>
	/// True until the return leg of a Loop tutorial has been started; ResetToStart sets it again
	/// for the next cycle.
	/// </summary>
	private bool m_WayToTarget = true;
	/// <summary>
	/// Holds the last Show argument; while it is false and no fade is running, the next End
	/// finishes the tutorial.
	/// </summary>
	private bool m_ProcessAnimation = false;

	private bool m_Initialized = false;

	public E_TutorialState state
	{
		get
		{
			return m_ETutorialState;
		}
	}

	public bool initialized
	{
		get
		{
			return m_Initialized;
		}
	}

	private void Awake()
	{
		m_FingerTutorial=Behaviour.GetChild<GuiGroup>(false);
		// Stop and Loop are optional, and which one exists decides where each move goes.
		m_Start=m_FingerTutorial.GetChild<GuiGroup>("Start",false);
		m_Stop=m_FingerTutorial.GetChild<GuiGroup>("Stop",false);
		m_Loop=m_FingerTutorial.GetChild<GuiGroup>("Loop",false);

		if(null!=m_Start)
		{
			m_FingerUp=m_Start.GetChild<GuiImage>("FingerUp");
			m_FingerDown=m_Start.GetChild<GuiImage>("FingerDown");
		}

		if(null!=m_Stop)
		{
			if(null!=m_FingerDown && null!=m_Stop.GetChild<GuiImage>("FingerUp"))
			{
				m_FingerUpOnEnd = true;
			}
			m_Stop.IsVisible = false;
		}

		if(null!=m_Loop)
		{
			if(null!=m_FingerDown && null!=m_Loop.GetChild<GuiImage>("FingerUp"))
			{
				m_FingerUpOnEnd = true;
			}
			m_Loop.IsVisible = false;
		}

		m_Animation=m_Start.GetComponent<GuiTransformInterpolator>();
		if(null!=m_Animation)
		{
			m_Animation.Initialize();
			m_Animation.InterpolatorDone += OnAnimationPlayStop;
			m_Animation.InterpolatorReverseDone += OnAnimationReversePlayStop;
		}

		// The fade-out belongs to the whole tutorial group, and its reverse completion lets Update
		// finish the cycle.
		m_FadeOutAnimation=m_FingerTutorial.GetComponent<GuiTransformInterpolator>();
		if(null!=m_FadeOutAnimation)
		{
			m_FadeOutAnimation.Initialize();
			m_FadeOutAnimation.InterpolatorReverseDone += OnFadeStop;
		}

		m_FingerTutorial.IsVisible = false;

		m_Initialized = true;
	}

	private void OnDestroy()
	{
		if(null!=m_Animation)
		{
			m_Animation.Stop();
			m_Animation.InterpolatorDone -= OnAnimationPlayStop;
			m_Animation.InterpolatorReverseDone -= OnAnimationReversePlayStop;
		}

		if(null!=m_FadeOutAnimation)
		{
			m_FadeOutAnimation.Stop();
			m_FadeOutAnimation.InterpolatorReverseDone -= OnFadeStop;
		}

		m_Initialized = false;
	}

	/// <summary>
	/// Moves the whole tutorial group, so Start, Stop and Loop shift together; width and height are
	/// kept.
	/// </summary>
	public void SetStartPos(Vector2 pos)
	{
		if (m_Initialized)
		{
			Rect nowStartGeometry = m_FingerTutorial.GuiTransform.LocalPosition;
			nowStartGeometry.x = pos.x;
			nowStartGeometry.y = pos.y;
			m_FingerTutorial.GuiTransform.LocalPosition = nowStartGeometry;
		}
	}

	/// <summary>
	/// Stop and Loop are children of the tutorial group, so this position is an offset from the
	/// point given to SetStartPos.
	/// </summary>
	public void SetRelativeEndPos(Vector2 pos)
	{
		if (m_Initialized)
		{
			// 버튼을 누르고 기다리는 작업이 필요한 경우.
			if (null == m_Loop)
			{
				Rect nowStopGeometry = m_Stop.GuiTransform.LocalPosition;
				nowStopGeometry.x = pos.x;
				nowStopGeometry.y = pos.y;
				m_Stop.GuiTransform.LocalPosition = nowStopGeometry;
			}
			// 루프가 생기는 경우.
			else
			{
				Rect nowLoopGeometry = m_Loop.GuiTransform.LocalPosition;
				nowLoopGeometry.x = pos.x;
				nowLoopGeometry.y = pos.y;
				m_Loop.GuiTransform.LocalPosition = nowLoopGeometry;
			}
		}
	}

	/// <summary>
	/// Showing only restarts the cycle from Finish, so a second Show(true) keeps the current phase.
	/// Hiding immediately stops the move and hides at once. Otherwise the fade plays and Update
	/// ends the cycle after it completes.
	/// </summary>
	public void Show(bool on, bool immediately = false)
	{
		if (m_Initialized)
		{
			if (on)
			{
				Behaviour.FadeAlpha = 1;

				m_FingerTutorial.IsVisible = on;

				if (m_ETutorialState == E_TutorialState.Finish)
				{
					ResetToStart();

					m_ETutorialState = E_TutorialState.Start;
					m_ChangeFingerTimer = CHANGE_FINGER_TIME;

					if (null != m_FingerUp && null != m_FingerDown)
					{
						ShowFinger(m_FingerUp);
						HideFinger(m_FingerDown);
					}
					else if (null != m_FingerUp)
					{
						ShowFinger(m_FingerUp);
					}
					else if (null != m_FingerDown)
					{
						ShowFinger(m_FingerDown);
					}

					m_Animation.Initialize();
				}
			}
			else
			{
				if (immediately)
				{
					m_ETutorialState = E_TutorialState.Finish;
					m_Animation.Stop();
					m_FingerTutorial.IsVisible = on;
				}
				else if (null != m_FadeOutAnimation)
				{
					m_FadeStop = false; 
					m_FadeOutAnimation.Play(true);
				}
			}

			m_ProcessAnimation = on;
		}
	}

	/// <summary>
	/// Example with a Loop group but no FingerUp on it. The forward move ends and the timer is
	/// zeroed. The next frame plays back with Play(true), and the reverse completion zeroes the
	/// timer again. The following frame returns to Start with a zero delay, so the finger loops
	/// without pausing.
	/// </summary>
	void Update()
	{
		if(m_ETutorialState != E_TutorialState.Else
		|| m_ETutorialState != E_TutorialState.Finish)
		{
			m_ChangeFingerTimer -= Time.deltaTime;

			if (0f > m_ChangeFingerTimer)
			{
				if (m_ETutorialState == E_TutorialState.Start)
				{
					m_ETutorialState = E_TutorialState.Else;

					if (null != m_FingerUp && null != m_FingerDown)
					{
						HideFinger(m_FingerUp);
						ShowFinger(m_FingerDown);
					}

					// 버튼을 눌렀다 때는 과정.
					if (null == m_Loop)
					{
						m_Animation.SetTargetPos(m_Stop.GuiTransform.LocalPosition);
					}
					// 루프가 있는 튜토리얼은 Stop을 쓰지 않음.
					else
					{
						m_Animation.SetTargetPos(m_Loop.GuiTransform.LocalPosition);
					}
					m_Animation.Play();
				}
				else if (m_ETutorialState == E_TutorialState.End)
				{
					// Keeps cycling while the tutorial is shown or a fade is still running; after
					// both, the state becomes Finish and the group is hidden.
					if (m_ProcessAnimation || !m_FadeStop)
					{
						// Loop가 존재하고 wayToTarget일 경우 계속 진행.
						if (null != m_Loop && m_WayToTarget)
						{
							m_WayToTarget = false;

							m_ETutorialState = E_TutorialState.Else;

							if (m_FingerUpOnEnd && null != m_FingerUp && null != m_FingerDown)
							{
								HideFinger(m_FingerUp);
								ShowFinger(m_FingerDown);
							}

							// Loop가 있는 튜토리얼은 Stop을 쓰지 않음.
							m_Animation.SetTargetPos(m_Loop.GuiTransform.LocalPosition);
							m_Animation.Play(true);
						}
						else
						{
							m_ETutorialState = E_TutorialState.Start;
							m_ChangeFingerTimer = CHANGE_FINGER_TIME;

							// clean을 끝낸 경우 바로 처음으로.
							if (!m_FingerUpOnEnd && !m_WayToTarget)
							{
								m_ChangeFingerTimer = 0f;
							}

							ResetToStart();
						}
					}
					// fade를 하고 종료.
					else
					{
						m_ETutorialState = E_TutorialState.Finish;
						m_FingerTutorial.IsVisible = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Ignored in Finish, so a completion arriving after an immediate hide leaves the tutorial
	/// stopped.
	/// </summary>
	private void OnAnimationPlayStop(GuiTransformInterpolator interpolator)
	{
		if (m_ETutorialState != E_TutorialState.Finish)
		{
			m_ChangeFingerTimer = m_EndTime;

			m_ETutorialState = E_TutorialState.End;

			if (m_FingerUpOnEnd)
			{
				if (null != m_FingerUp && null != m_FingerDown)
				{
					ShowFinger(m_FingerUp);
					HideFinger(m_FingerDown);
				}				
			}
			// finish가 끝나면 wayToTarget으로 되돌아가는 동작.
			else if(null != m_Loop)
			{
				m_ChangeFingerTimer = 0f;
			}
		}
	}

	/// <summary>
	/// The zeroed timer overrides m_EndTime, so Update acts on End in the very next frame.
	/// </summary>
	private void OnAnimationReversePlayStop(GuiTransformInterpolator interpolator)
	{
		OnAnimationPlayStop(interpolator);

		m_ChangeFingerTimer = 0f;
	}

	private void OnFadeStop(GuiTransformInterpolator interpolator)
	{
		m_FadeStop = true;
	}

	/// <summary>
	/// Puts the moving Start group back at the tutorial group's origin and re-arms the Loop return
	/// leg.
	/// </summary>
	private void ResetToStart()
	{
		Rect startPos = m_Start.GuiTransform.LocalPosition;

		startPos.x = 0;
		startPos.y = 0;

		m_Start.GuiTransform.LocalPosition = startPos;

		m_WayToTarget = true;
	}

	public GuiBehaviour Behaviour
	{
		get
		{
			if(object.Equals(m_Behaviour, null))
			{
				m_Behaviour=gameObject.GetComponent<GuiBehaviour>();
			}

			return m_Behaviour;
		}
	}

	/// <summary>
	/// Fingers are swapped by changing their y position rather than their visibility.
	/// </summary>
	private void ShowFinger(GuiImage finger)
	{
		Rect FingerRect = finger.GuiTransform.LocalPosition;
		// 우선 임시로 진행. -76.
		FingerRect.y = -76.0f;
		finger.GuiTransform.LocalPosition = FingerRect;
	}

	private void HideFinger(GuiImage finger)
	{
		Rect FingerRect = finger.GuiTransform.LocalPosition;
		FingerRect.y = -7600.0f;
		finger.GuiTransform.LocalPosition = FingerRect;
	}
}

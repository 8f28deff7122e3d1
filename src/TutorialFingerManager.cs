/*
 * Shows the hint that fits the current tutorial step. Awake looks up the named finger children.
 * StartAnimation reads the step from the Tutorial singleton and places and shows one finger, or
 * highlights one menu button. StopAnimations clears the highlight and hides every finger that was
 * found. Most positions are fixed fractions of the canvas size. The drag steps instead start from
 * an inventory item or from the assembly manual's corners, and report failure when that target is
 * missing.
 */
using UnityEngine;

public sealed class TutorialFingerManager : MonoBehaviour
{

	/// <summary>
	/// Name of the scene object holding the workbench inventory, looked up each time
	/// WorkbenchInventory is read.
	/// </summary>
	const string SCROLLER_WORKBENCH_NAME = "scroller_Inventory";

	private TutorialFinger m_TutorialFingerMove = null;
	private TutorialFinger m_TutorialFingerLoop = null;
	private TutorialFinger m_TutorialFingerTap = null;
	private TutorialFinger m_TutorialFingerDoubleTap = null;
	private TutorialFinger m_TutorialFingerResizeManual = null;
	private TutorialFinger m_TutorialFingerPan = null;
	private TutorialFinger m_TutorialFingerPinch = null;

	/// <summary>
	/// The button currently highlighted, kept so StopButtonBlinking and UpdateBlinking can reach
	/// it.
	/// </summary>
	private GuiButton m_buttonAnim = null;

	private GuiBehaviour m_Behaviour = null;

	private GuiCanvas Canvas
	{
		get
		{
			return Behaviour.GuiTransform.Canvas;
		}
	}


	private GuiBehaviour Behaviour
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
	/// Searches the scene by name on every access; only the drag steps that need an item position
	/// read it.
	/// </summary>
	private GuiInventory WorkbenchInventory
	{
		get 
		{
			return GameObject.Find (SCROLLER_WORKBENCH_NAME).GetComponent<GuiInventory>();
		}
	}

	private void Awake()
	{
		InitFingers ();
	}

	/// <summary>
	/// Hides every found finger at once, without a fade, when this object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		StopAnimations (true);
	}

	void Update()
	{
		UpdateBlinking ();
	}

	/// <summary>
	/// Returns false only when a step needs a target that is not there: an empty Rect for the
	/// inventory item, or no assembly manual. With a 1000 by 800 canvas, the OpenBox tap is placed
	/// at (600, 576). Steps with an empty case show nothing and still return true.
	/// </summary>
	public bool StartAnimation()
	{
		bool bSuccess = true;
		switch (SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress)
		{
		case Tutorial.E_Progress.Start:
			break;
		case Tutorial.E_Progress.OpenBox:
			m_TutorialFingerTap.SetStartPos (new Vector2 (Canvas.Size.x * 0.6f, Canvas.Size.y * 0.72f));
			m_TutorialFingerTap.Show (true);
			break;
		case Tutorial.E_Progress.StartAssembly:
			m_TutorialFingerTap.SetStartPos( new Vector2( Canvas.Size.x * 0.55f, Canvas.Size.y * 0.6f ) );
			m_TutorialFingerTap.Show(true);
			break;
		case Tutorial.E_Progress.DragPart:
			// A default Rect is read as the item not being available, and the step fails instead
			// of showing a finger.
			Rect partPosition = WorkbenchInventory.GetItemPosition (1);
			if( partPosition != default(Rect) )
			{
				m_TutorialFingerMove.SetStartPos (partPosition.center);
				m_TutorialFingerMove.SetRelativeEndPos (new Vector2 (Canvas.Size.x * 0.45f, Canvas.Size.y * 0.2f));
				m_TutorialFingerMove.Show (true);
			}
			else
			{
				bSuccess = false;
			}
			break;
		case Tutorial.E_Progress.Orbit:
			m_TutorialFingerLoop.SetStartPos (new Vector2 (Canvas.Size.x * 0.3f, Canvas.Size.y * 0.7f));
			m_TutorialFingerLoop.SetRelativeEndPos (new Vector2 (Canvas.Size.x * 0.3f, 0f));
			m_TutorialFingerLoop.Show (true);
			break;
		case Tutorial.E_Progress.Zoom:
			m_TutorialFingerPinch.SetStartPos( new Vector2( Canvas.Size.x * 0.5f, Canvas.Size.y * 0.6f ) );
			m_TutorialFingerPinch.Show(true);
			break;
		case Tutorial.E_Progress.Pan:
			m_TutorialFingerPan.SetStartPos (new Vector2 (Canvas.Size.x * 0.33f, Canvas.Size.y * 0.6f));
			m_TutorialFingerPan.SetRelativeEndPos (new Vector2 (Canvas.Size.x * 0.33f, 0f));
			m_TutorialFingerPan.Show (true);
			break;
		case Tutorial.E_Progress.ResetZoom:
			m_TutorialFingerDoubleTap.SetStartPos( new Vector2( Canvas.Size.x * 0.5f, Canvas.Size.y * 0.6f ) );
			m_TutorialFingerDoubleTap.Show(true);
			break;
		case Tutorial.E_Progress.OpenManual:
			if (Game.Instance.AssemblyManual!=null)
			{
				// The drag runs across the manual at its vertical middle, inset by a tenth of its
				// width from each side. Corners mapped to (800, 200) and (200, 600) give a start
				// of (260, 400) and an end of (740, 400). The end is passed as the offset (480,
				// 0).
				Vector2 downCornerPosition = Canvas.WorldToCanvasPoint( Game.Instance.AssemblyManual.leftDownCornerW );
				Vector2 upCornerPosition = Canvas.WorldToCanvasPoint( Game.Instance.AssemblyManual.rightUpCornerW );
				Vector2 startPosition = new Vector2 (upCornerPosition.x + (downCornerPosition.x - upCornerPosition.x) * 0.1f, (downCornerPosition.y + upCornerPosition.y) * 0.5f);
				Vector2 endPosition = new Vector2 (downCornerPosition.x - (downCornerPosition.x - upCornerPosition.x) * 0.1f, (downCornerPosition.y + upCornerPosition.y) * 0.5f) - startPosition;
				m_TutorialFingerMove.SetStartPos (startPosition);
				m_TutorialFingerMove.SetRelativeEndPos (endPosition);
				m_TutorialFingerMove.Show (true);
			}
			else
			{
				bSuccess = false;
			}
			break;
		case Tutorial.E_Progress.ConnectFirstPart:
			Rect itemPosition = WorkbenchInventory.GetItemPosition (11);
			if( itemPosition != default(Rect) )
			{
				m_TutorialFingerMove.SetStartPos (itemPosition.center);
				m_TutorialFingerMove.SetRelativeEndPos (new Vector2 (Canvas.Size.x * 0.45f, 0f));
				// The second argument only matters when hiding, so this behaves like Show(true).
				m_TutorialFingerMove.Show (true, false);
			}
			else
			{
				bSuccess = false;
			}
			break;
		case Tutorial.E_Progress.SlideInventory:
			m_TutorialFingerMove.SetStartPos (new Vector2 (Canvas.Size.x * 0.05f, Canvas.Size.y * 0.8f));
			m_TutorialFingerMove.SetRelativeEndPos (new Vector2 (0f, Canvas.Size.y * -0.6f));
			m_TutorialFingerMove.Show (true);
			break;
		case Tutorial.E_Progress.PaintShop:
			// Menu steps highlight a button in a view instead of showing a finger. The name can be
			// a path below the view, as for the sticker apply button.
			StartButtonBlinking<GuiMenuGameMode> ("button_PaintShop");
			break;
		case Tutorial.E_Progress.PaintFirstPart:
			m_TutorialFingerMove.SetStartPos (new Vector2 (Canvas.Size.x * 0.12f, Canvas.Size.y * 0.12f));
			m_TutorialFingerMove.SetRelativeEndPos (new Vector2 (Canvas.Size.x * 0.38f, Canvas.Size.y * 0.44f));
			m_TutorialFingerMove.Show (true);
			break;
		case Tutorial.E_Progress.StickerShop:
			StartButtonBlinking<GuiMenuGameMode> ("button_StickerShop");
			break;
		case Tutorial.E_Progress.DragSticker:
			m_TutorialFingerMove.SetStartPos (new Vector2 (Canvas.Size.x * 0.12f, Canvas.Size.y * 0.12f));
			m_TutorialFingerMove.SetRelativeEndPos (new Vector2 (Canvas.Size.x * 0.38f, Canvas.Size.y * 0.44f));
			m_TutorialFingerMove.Show (true);
			break;
		case Tutorial.E_Progress.ApplySticker:
			StartButtonBlinking<GuiMenuStickerShop> ("/group_Gizmo/group_Inner/group_Bottom/button_Apply");
			break;
		case Tutorial.E_Progress.TurnThePage:
			break;
		case Tutorial.E_Progress.PhotoStudio:
			StartButtonBlinking<GuiMenuGameMode> ("button_PhotoStudio");
			break;
		case Tutorial.E_Progress.MainMenu:
			StartButtonBlinking<GuiMenuGameMode> ("button_Hub");
			break;
		case Tutorial.E_Progress.AssembleWholeModel:
			break;
		case Tutorial.E_Progress.AfterPainted:
			break;
		case Tutorial.E_Progress.AfterStickered:
			break;
		case Tutorial.E_Progress.InPhotoStudio:
			break;
		case Tutorial.E_Progress.End:
			break;
		}
		return bSuccess;
	}

	/// <summary>
	/// Passing true hides each finger at once; false lets each one fade out and end its cycle.
	/// Fingers not found by InitFingers are skipped.
	/// </summary>
	public void StopAnimations(bool immediately)
	{
		StopButtonBlinking ();

		if( null != m_TutorialFingerMove )
		{
			m_TutorialFingerMove.Show(false, immediately);
		}
		if( null != m_TutorialFingerLoop )
		{
			m_TutorialFingerLoop.Show(false, immediately);
		}
		if( null != m_TutorialFingerTap )
		{
			m_TutorialFingerTap.Show(false, immediately);
		}
		if( null != m_TutorialFingerDoubleTap )
		{
			m_TutorialFingerDoubleTap.Show(false, immediately);
		}
		if( null != m_TutorialFingerResizeManual )
		{
			m_TutorialFingerResizeManual.Show(false, immediately);
		}
		if( null != m_TutorialFingerPan )
		{
			m_TutorialFingerPan.Show(false, immediately);
		}
		if( null != m_TutorialFingerPinch )
		{
			m_TutorialFingerPinch.Show(false, immediately);
		}
	}

	/// <summary>
	/// Each finger is optional: a missing child leaves its field null.
	/// </summary>
	private void InitFingers()
	{
		Transform finger = null;

		finger = transform.FindChildByName ("tutorialFinger_Move");
		if( null != finger )
		{
			m_TutorialFingerMove = finger.GetComponent<TutorialFinger> ();
		}

		finger = transform.FindChildByName ("tutorialFinger_Loop");
		if( null != finger )
		{
			m_TutorialFingerLoop = finger.GetComponent<TutorialFinger> ();
		}

		finger = transform.FindChildByName ("tutorialFinger_Tap");
		if( null != finger )
		{
			m_TutorialFingerTap = finger.GetComponent<TutorialFinger> ();
		}

		finger = transform.FindChildByName ("tutorialFinger_DoubleTap");
		if( null != finger )
		{
			m_TutorialFingerDoubleTap = finger.GetComponent<TutorialFinger> ();
		}

		finger = transform.FindChildByName ("tutorialFinger_ResizeManual");
		if( null != finger )
		{
			m_TutorialFingerResizeManual = finger.GetComponent<TutorialFinger> ();
		}

		finger = transform.FindChildByName ("tutorialFinger_Pan");
		if( null != finger )
		{
			m_TutorialFingerPan = finger.GetComponent<TutorialFinger> ();
		}

		finger = transform.FindChildByName ("tutorialFinger_Pinch");
		if( null != finger )
		{
			m_TutorialFingerPinch = finger.GetComponent<TutorialFinger> ();
		}
	}

	/// <summary>
	/// Nothing changes unless both the view from Frontend.GetView and the named button are found.
	/// </summary>
	private void StartButtonBlinking<T>(string buttonName) where T : GuiView
	{
		var view = Behaviour.View.Frontend.GetView<T> (true);
		if (null != view)
		{
			var button = view.GetChild<GuiButton>(buttonName);
			if(button != null)
			{
				m_buttonAnim = button;
				m_buttonAnim.IsHighlighted = true;
			}
		}
	}

	/// <summary>
	/// Clears the highlight before dropping the reference, so the button does not stay highlighted.
	/// </summary>
	private void StopButtonBlinking()
	{
		if(null != m_buttonAnim)
		{
			m_buttonAnim.IsHighlighted = false;
			m_buttonAnim = null;
		}
	}

	/// <summary>
	/// Reapplies the highlight every frame until StopButtonBlinking drops the button, so a
	/// highlight cleared elsewhere comes back on the next frame.
	/// </summary>
	private void UpdateBlinking()
	{
		// 임시로 켜두었어요.
		if(null != m_buttonAnim)
		{
			m_buttonAnim.IsHighlighted = true;
		}
	}
}

/*
 * Base for GuiButton actions: Awake caches the button, which ShowScreen and CloseScreen then use
 * to push or pop views on its frontend. Closing four tutorial screens is held back until the
 * tutorial reaches their matching point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(GuiButton))]
public abstract class ButtonActionBase : MonoBehaviour
{
	protected GuiButton m_Button;

	/// <summary>
	/// Reassigned by every Awake, so it refers to the most recently awakened instance.
	/// </summary>
	public static ButtonActionBase bab;

	private static Dictionary<string, int> rw;

	protected void Awake()
	{
		bab = this;
		m_Button = GetComponent<GuiButton>();
	}

	protected void OnDestroy()
	{
	}

	protected virtual void ShowScreen(string name)
	{
		m_Button.View.Frontend.PushView(name);
	}

	protected virtual void CloseScreen(string name)
	{
		// A null or empty name passes this check and falls through to the branch that pops the
		// current top view.
		if (CanBeClosedInTutorial(name))
		{
			if (!string.IsNullOrEmpty(name))
			{
				if (m_Button.View.Frontend.Contains(name))
				{
					m_Button.View.Frontend.PopViewsUntil(name, false);
				}
				if (m_Button.View.Frontend.TopView != null && m_Button.View.Frontend.TopView.name == name)
				{
					m_Button.View.Frontend.PopView(name);
				}
			}
			else
			{
				m_Button.View.Frontend.PopView(m_Button.View.Frontend.TopView);
			}
		}
	}

	private bool CanBeClosedInTutorial(string name)
	{
		bool result = true;
		if (name != null)
		{
			switch (name)
			{
			case "Screen_PaintShop":
				// Example: closing Screen_PaintShop before progress reaches ArrowPaint, or while
				// the tutorial is advancing, yields false and nothing is popped; names outside
				// these four are always closable.
				if (Tutorial.Instance.progress < Tutorial.Point.ArrowPaint || Tutorial.Instance.advancing)
				{
					result = false;
				}
				break;
			case "Screen_PhotoStudio":
				if (Tutorial.Instance.progress < Tutorial.Point.ArrowPhotoStudio || Tutorial.Instance.advancing)
				{
					result = false;
				}
				break;
			case "Screen_StickerShop":
				if (Tutorial.Instance.progress < Tutorial.Point.ArrowStickerShop || Tutorial.Instance.advancing)
				{
					result = false;
				}
				break;
			case "Screen_Workbench":
				if (Tutorial.Instance.progress < Tutorial.Point.ArrowWorkbench || Tutorial.Instance.advancing)
				{
					result = false;
				}
				break;
			}
		}
		return result;
	}
}

/*
 * Performs one Inspector-chosen in-game action when the button is released, such as returning the
 * work group to inventory, toggling the cross section, assembling, opening the model chooser,
 * pushing or popping a view, loading the hub or resetting the camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(GuiButton))]
public class GameButtonAction : ButtonActionBase
{
	private enum Action
	{
		None,
		PutBack,
		CrossSection,
		ShowActions,
		Assemble,
		Manual,
		Options,
		MainMenu,
		MyModels,
		OpenHub,
		ShowScreen,
		CloseScreen,
		OpenShelf,
		ResetZoom
	}

	[SerializeField]
	private Action m_Action;

	[SerializeField]
	private string m_Argument;

	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}

	private void Awake()
	{
		// This Awake hides the base one, so the base must be called explicitly to cache m_Button
		// before subscribing to it.
		base.Awake();
		m_Button.Released += OnButtonReleased;
	}

	private void OnDestroy()
	{
		m_Button.Released -= OnButtonReleased;
		base.OnDestroy();
	}

	protected void OnButtonReleased(GuiButton button)
	{
		bool flag = model ? model.completed : false;
		// PutBack is allowed when there is no work group, or when the group holds parts and the
		// model isn't completed; with no model all three flags are false.
		bool flag2 = (bool)model ? (model.WorkGroup == null || (!model.WorkGroup.empty && !flag)) : false;
		bool flag3 = (bool)model ? ((bool)model.CrossSectionMgr && model.CrossSectionMgr.isAvailable) : false;
		Debug.Log(m_Action.ToString());
		switch (m_Action)
		{
		default:
			return;
		case Action.PutBack:
			if (flag2)
			{
				model.PutWorkGroupBackToInventory();
			}
			break;
		case Action.CrossSection:
			if (flag3)
			{
				model.CrossSectionMgr.ShowCrossSection(!model.CrossSectionMgr.isShown);
			}
			break;
		case Action.ShowActions:
			break;
		case Action.Assemble:
			if (!flag)
			{
				model.AssembleAll(false);
			}
			break;
		case Action.Manual:
			break;
		case Action.Options:
			break;
		case Action.MainMenu:
			break;
		case Action.MyModels:
			if ((bool)GameGui.Instance.ChooseModel)
			{
				GameGui.Instance.ChooseModel.SetMenuBaseRect(button.GuiTransform.ScreenPosition);
				GameGui.Instance.ChooseModel.Toggle();
			}
			break;
		case Action.ShowScreen:
			ShowScreen(m_Argument);
			break;
		case Action.CloseScreen:
			CloseScreen(m_Argument);
			// Reset to zero after the close request, whether or not a view was actually popped.
			WanChengRenWu.time = 0;
			break;
		case Action.OpenShelf:
			break;
		case Action.OpenHub:
			OpenHub();
			WanChengRenWu.time = 0;
			break;
		case Action.ResetZoom:
			Player.Instance.BlackBoard.Desire.ResetZoom = true;
			Player.Instance.BlackBoard.Desire.ResetPan = true;
			break;
		}
	}

	protected override void CloseScreen(string screenName)
	{
		// Screen_Workbench stays open while the model reports that its celebration should open;
		// any other name goes to the base close logic.
		if (!(screenName == "Screen_Workbench") || !Game.Instance.Model.celebrationShouldBeOpened)
		{
			base.CloseScreen(screenName);
		}
	}

	private void OpenHub()
	{
		Game.Instance.LoadScene("hub");
	}
}

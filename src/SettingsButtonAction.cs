/*
 * Standalone button handler, not derived from ButtonActionBase, that pushes a named view or closes
 * the top screen when its name matches, and on close re-enables a sibling accept button and turns
 * its price text black.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(GuiButton))]
public class SettingsButtonAction : MonoBehaviour
{
	private enum Action
	{
		None,
		ShowScreen,
		CloseScreen
	}

	[SerializeField]
	private Action m_Action;

	[SerializeField]
	private string m_Argument;

	private GuiButton m_Button;

	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}

	private void Awake()
	{
		m_Button = GetComponent<GuiButton>();
		m_Button.Released += OnButtonReleased;
	}

	private void OnDestroy()
	{
		m_Button.Released -= OnButtonReleased;
	}

	private void OnButtonReleased(GuiButton button)
	{
		switch (m_Action)
		{
		default:
			return;
		case Action.ShowScreen:
			ShowScreen(m_Argument);
			break;
		case Action.CloseScreen:
			CloseScreen(m_Argument);
			// Runs even when CloseScreen closed nothing because the top screen's name differed.
			base.transform.Find("../ModelInfo/AcceptButton").GetComponent<GuiButton>().IsEnabled = true;
			base.transform.Find("../ModelInfo/AcceptButton/Price").GetComponent<GuiText>().Color = Color.black;
			break;
		}
	}

	private void ShowButton()
	{
	}

	protected void ShowScreen(string name)
	{
		m_Button.View.Frontend.PushView(name);
	}

	protected void CloseScreen(string name)
	{
		GuiView guiView = GuiFrontendTelrotro.TopScreen();
		// Only the topmost screen is closed; a matching view lower in the stack stays open.
		if ((bool)guiView && guiView.name == name)
		{
			guiView.Close();
		}
	}
}

/*
 * Maps a hub button release to its Inspector-chosen action: pushing the shop, collection or photo
 * gallery view, toggling a child named renwu, or asking the hub to build the current saved model.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(GuiButton))]
public class HubButtonAction : ButtonActionBase
{
	private enum Action
	{
		None,
		Shop,
		Collection,
		SocialClub,
		PhotoAlbum,
		Workbench,
		Settings
	}

	[SerializeField]
	private Action m_Action;

	[SerializeField]
	private string m_Argument;

	[SerializeField]
	private bool m_Log;

	/// <summary>
	/// True means the next SocialClub press shows the renwu child; each press flips it.
	/// </summary>
	private bool renwu = true;

	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}

	private void Awake()
	{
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
		switch (m_Action)
		{
		// None and Settings land here and do nothing.
		default:
			return;
		case Action.Shop:
			ShowScreen(GuiFrontendHub.viewName_ScreenShop);
			break;
		case Action.Collection:
			ShowScreen(GuiFrontendHub.viewName_ScreenCollection);
			break;
		case Action.SocialClub:
			if (renwu)
			{
				// Find looks for a direct child named renwu; if there is none it returns null and
				// this line throws.
				base.transform.Find("renwu").GetComponent<Transform>().gameObject.SetActive(true);
				renwu = false;
			}
			else
			{
				base.transform.Find("renwu").GetComponent<Transform>().gameObject.SetActive(false);
				renwu = true;
			}
			break;
		case Action.PhotoAlbum:
			ShowScreen(GuiFrontendHub.viewName_PhotoGallery);
			break;
		case Action.Workbench:
			OpenWorkbench();
			break;
		}
	}

	private void ShowWeb(string url)
	{
		TelrotroUtils.ShowWeb(url);
	}

	private void OpenWorkbench()
	{
		Hub.Instance.TryToBuildModel(GameSave.CurrentModel);
	}
}

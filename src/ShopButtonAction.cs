/*
 * Shop button actions: push or pop a named view, open an Amazon product link, or record a version
 * picked in the Amazon selection popup. When the version setting is at or above showVersions, the
 * popup is shown first and the link is attempted after it closes.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(GuiButton))]
public class ShopButtonAction : ButtonActionBase
{
	private enum Action
	{
		None,
		ShowScreen,
		CloseScreen,
		AmazonShop,
		AmazonSelect
	}

	[SerializeField]
	private Action m_Action;

	[SerializeField]
	private string m_Argument;

	[NonSerializedProperty]
	public string AmazonProductID { get; set; }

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
		default:
			return;
		case Action.ShowScreen:
			ShowScreen(m_Argument);
			break;
		case Action.CloseScreen:
			CloseScreen(m_Argument);
			break;
		case Action.AmazonShop:
			// With no product ID set, the press does nothing.
			if (!string.IsNullOrEmpty(AmazonProductID))
			{
				OpenAmazon();
			}
			break;
		case Action.AmazonSelect:
			AmazonSelected(m_Argument);
			break;
		}
	}

	private void OpenAmazon()
	{
		if (!string.IsNullOrEmpty(AmazonProductID))
		{
			if (Options.Instance.AmazonVersion >= AmazonPartnerSettings.NationalVersion.showVersions)
			{
				GuiViewPopupAmazonSelect screen = GuiFrontendTelrotro.ShowScreen<GuiViewPopupAmazonSelect>();
				screen.HasClosed += delegate
				{
					// OpenAmazonLink rereads the version setting at close time, so the link opens
					// only if the setting is below showVersions by then.
					OpenAmazonLink();
				};
			}
			else
			{
				OpenAmazonLink();
			}
		}
	}

	private void OpenAmazonLink()
	{
		AmazonPartnerSettings.NationalVersion amazonVersion = Options.Instance.AmazonVersion;
		if (amazonVersion < AmazonPartnerSettings.NationalVersion.showVersions)
		{
			string url = AmazonPartnerSettings.GetUrl(AmazonProductID, amazonVersion);
			Etcetera.ShowWeb(url);
		}
	}

	private void AmazonSelected(string amazonVer)
	{
		GuiViewPopupAmazonSelect screen = GuiFrontendTelrotro.GetScreen<GuiViewPopupAmazonSelect>();
		if (screen != null)
		{
			// The popup is looked up rather than created, so with no open popup the selection is
			// dropped.
			screen.SelectedVersionName = amazonVer;
			screen.Close();
		}
	}
}

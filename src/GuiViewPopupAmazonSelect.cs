/*
 * A popup that lets the user pick an Amazon national version. Activation loads the stored version
 * from Options and highlights the matching button by index. Closing writes the version back to
 * Options and saves.
 */
using System;

public class GuiViewPopupAmazonSelect : GuiViewPopupOk
{
	private GuiButton[] m_AmazonButtons;
	private AmazonPartnerSettings.NationalVersion	m_NationalVersion = AmazonPartnerSettings.NationalVersion._Last;
	
	public string SelectedVersionName
	{
		set
		{
			try
			{
				// Enum.Parse is case-sensitive. An unknown or null name throws, and the catch
				// resets the version to _Last.
				m_NationalVersion = (AmazonPartnerSettings.NationalVersion)Enum.Parse(typeof(AmazonPartnerSettings.NationalVersion), value);
			}
			catch
			{
				m_NationalVersion = AmazonPartnerSettings.NationalVersion._Last;
			}
		}
	}
	
	public AmazonPartnerSettings.NationalVersion SelectedAmazonVersion
	{
		get { return m_NationalVersion; }
	}
	
	protected override void OnInitialize()
	{
		base.OnInitialize();

		// Eight buttons named AmazonButton0 to AmazonButton7. Button i is highlighted when the
		// version's integer value equals i.
		int numButtons = 8;
		m_AmazonButtons = new GuiButton[numButtons];
		for(int i=0; i<numButtons; i++)
		{
			m_AmazonButtons[i] = GetChild<GuiButton>(string.Format("AmazonButton{0}", i), true);
		}
	}
	
	protected override void OnActivated()
	{
		base.OnActivated();
		if(Options.Instance != null)
		{
			m_NationalVersion = Options.Instance.AmazonVersion;
			for(int i=0; i<m_AmazonButtons.Length; i++)
			{
				m_AmazonButtons[i].IsHighlighted = (int) m_NationalVersion == i;
			}
		}
	}
	
	protected override void OnClosed()
	{
		//save settings
		if(Options.Instance != null)
		{
			Options.Instance.AmazonVersion = m_NationalVersion;
			Options.Instance.Save();
		}
		base.OnClosed();
	}
	
	protected override void OnHandleEvent()
	{
		base.OnHandleEvent();
		
		GuiUtility.TryCloseViewOnTap(this, "/Frame", true);
	}
}

using UnityEngine;
using System;

/// <summary>
/// Button that shows a single timed shop offer with a countdown refreshed once per second.
/// </summary>
public sealed class GuiViewOffersButton : GuiView
{
	private const string BUTTON_NAME = "button_Offer";
	private const string PRODUCT_NAME = BUTTON_NAME + "/Name";
	private const string BUTTON_TIMER = BUTTON_NAME + "/Timer";
	private const int OFFER_ID = 2107;
	
	private GuiButton m_MainButton;
	private GuiText m_ProductName;
	private GuiText m_TimerName;
	private ShopSettings.ProductOffer m_SingleOffer;
	private TimeSpan m_ActualSpan;
	private float m_LastUpdateTime;
	
	public ShopSettings.ProductOffer AssignOffer
	{ 
		get { return m_SingleOffer; }
		set { SetOffer(value); }
	}
	
	public bool Visible
	{
		get
		{
			return (m_MainButton != null) ? m_MainButton.IsVisible : false;
		}
		set
		{
			SetVisibility(value);
		}
	}
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_MainButton = GetChild<GuiButton>(BUTTON_NAME);
		m_ProductName = GetChild<GuiText>(PRODUCT_NAME);
		m_TimerName = GetChild<GuiText>(BUTTON_TIMER);
		
		// Subscribe to the button
		m_MainButton.Released = delegate(GuiButton button)
		{
			//Notify the player
			OpenDetailedOfferScreen();
		};
		
		m_MainButton.IsVisible = false;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// An empty PackageName means no offer is active, so the button stays hidden.
		if(! string.IsNullOrEmpty(m_SingleOffer.PackageName))
		{
			if(Time.timeSinceLevelLoad - m_LastUpdateTime >= 1.0f)
			{
				// Calcualte remaining offer time
				m_ActualSpan = (m_SingleOffer.ExpiresDate - DateTime.UtcNow);
				// The countdown uses UTC to match ExpiresDate; the localized prefix is text
				// OFFER_ID.
				m_TimerName.Text = TextDatabase.Localize[OFFER_ID] + TimeUtils.FormatTimeSpan(m_ActualSpan);
				m_LastUpdateTime = Time.timeSinceLevelLoad;
				
				// Hide the button if the offer expired
				if(DateTime.Compare(m_SingleOffer.ExpiresDate, DateTime.UtcNow) < 0)
				{
					// Clean up
					m_SingleOffer.PackageName = string.Empty;
					m_MainButton.IsVisible = false;
				}
				// Even if offer is available, notify the player ince in a session
				else if(m_SingleOffer.PackageName != GameSave.LastOffer)
				{
					// Update with value which will be
					//used by notification manager for sending shop offer
					GameSave.LastOfferNotification = m_SingleOffer.PackageName;

					// Get the player's attention
					OpenDetailedOfferScreen();
				}
			}
		}
		else
		{
			m_MainButton.IsVisible = false;
		}
	}
	
	// Checks and creates an offer list for current offers
	private void SetOffer(ShopSettings.ProductOffer po)
	{
		// If no valid string for product item, return
		if(string.IsNullOrEmpty(po.PackageName))
		{
			m_MainButton.IsVisible = false;
			m_SingleOffer = po;
			return;
		}
		
		// Don't create for expired items
		if(DateTime.Compare(po.ExpiresDate, DateTime.UtcNow) < 0)
		{
			return;
		}
		
		// Expired offers and offers not yet in the loaded product index are ignored and the
		// previous offer is kept.
		if(!SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isFullyLoaded)
		{
			return;
		}
		
		ProductInfo productInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productInfo.Find(delegate(ProductInfo item){ return item.PackageName == po.PackageName;});
		if(productInfo == null)
		{
			return;
		}
		
		// Assing package name
		m_ProductName.TextID = productInfo.DisplayNameId;
		m_SingleOffer = po;
		m_MainButton.IsVisible = true;
		// Subtracting a second makes the next OnUpdate refresh the timer at once.
		m_LastUpdateTime = Time.timeSinceLevelLoad - 1.0f;
	}
	
	private void OpenDetailedOfferScreen()
	{
		GuiViewPopupOffer offerScreen = Frontend.PushView<GuiViewPopupOffer>();
		offerScreen.AssignOffer = m_SingleOffer;
	}
	
	private void SetVisibility(bool v)
	{
		// Check if there is any single offer assigned so far
		if(string.IsNullOrEmpty(m_SingleOffer.PackageName))
		{
			m_MainButton.IsVisible = false;
		}
		else
		{
			m_MainButton.IsVisible = v;
		}
	}
}

/*
 * Drives the hub stage's view stack on top of the shared frontend base. It hooks hub, box-art and
 * product-index events at initialize and unhooks them at deinitialize. It hides the offers button
 * while the gallery, collection or offer popup is open and restores it when they close. Two flags
 * carry work into a one-second update tick: a network product-index load raises the toast flag and
 * pops back to the hub, and app focus or pause raises the offer flag.
 */
using System;
using UnityEngine;

//Contains GuiFrontendHub
//Manages all views in HubStage.


public sealed class GuiFrontendHub : GuiFrontendTelrotro
{
	#region Members

	private bool m_ShowToast;
	private bool m_ShowOffer;
	/// <summary>
	/// Time.timeSinceLevelLoad of the last OnUpdate tick; OnShow stamps it, so the first tick comes
	/// a second after showing.
	/// </summary>
	private float m_UpdateTimer;

	#endregion

	#region Constants

	public static readonly string viewName_ScreenShop = "Screen_Shop";
	public static readonly string viewName_ScreenCollection = "Screen_Collection";
	public static readonly string viewName_PhotoGallery = "Screen_PhotoGallery";
	public static readonly string viewName_ScreenDownloadList = "Screen_DownloadList";
	public static readonly string viewName_ScreenSettings = "Screen_Settings";
	public static readonly string viewName_ScreenSettingsControls = "Screen_SettingsControls";
	public static readonly string viewName_PopupGift = "Popup_Gift";
	private static readonly string viewName_PopupOffer = "Popup_Offer";

	#endregion

	#region Overrides

	protected override void OnInitialize()
	{
		base.OnInitialize();
		Hub.Instance.ShowHub += this.OnShowHub;
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CheckCanDownload += CanDownloadBoxArt;
		SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.ProductIndexLoaded += OnPilLoaded;
	}

	protected override void OnDeinitialize()
	{
		if (Hub.Instance != null)
		{
			Hub.Instance.ShowHub -= this.OnShowHub;
		}
		if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.ProductIndexLoaded -= OnPilLoaded;
			
		}
		if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.ReleaseCache();
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CheckCanDownload -= CanDownloadBoxArt;
		}

		base.OnDeinitialize();
	}

	protected override void OnViewPopped(GuiView view)
	{
		if (HubCamera.Instance != null && TopView != null && TopView.name.Equals(GuiFrontendTelrotro.viewName_ScreenHub))
		{
			//Special care for settings. They rotate the pine only -- horizon would mess up pine.
			bool settingsMenu = view.name == GuiFrontendHub.viewName_ScreenSettings || view.name == GuiFrontendHub.viewName_ScreenSettingsControls;
			
			//When a fullscreen modal is popped, don't reset the angles. (The gift, for instance)
			bool isFsModal = view is GuiViewModal;
			if (!settingsMenu && !isFsModal)
			{
				HubCamera.Instance.ResetHubCameraAngles();
			}
		}

		// Mirror of OnViewPushed: the offers button comes back when one of the three views that
		// hid it is popped.
		if (view.name == GuiFrontendHub.viewName_PhotoGallery || view.name == GuiFrontendHub.viewName_ScreenCollection || view.name == GuiFrontendHub.viewName_PopupOffer)
		{
			var btnOff = this.GetView<GuiViewOffersButton>();
			
			if (btnOff != null) btnOff.Visible = true;
		}

		base.OnViewPopped(view);
	}

	protected override void OnViewPushed(GuiView view)
	{
		base.OnViewPushed(view);
		
		if (view.name == GuiFrontendHub.viewName_PhotoGallery || view.name == GuiFrontendHub.viewName_ScreenCollection || view.name == GuiFrontendHub.viewName_PopupOffer)
		{
			var btnOff = this.GetView<GuiViewOffersButton>();
			
			if (btnOff != null) btnOff.Visible = false;
		}
	}

	protected override void OnShow()
	{
		base.OnShow();
		m_UpdateTimer = Time.timeSinceLevelLoad;

		if (PersistentInfo.Instance.openShopAfterLoad)
		{
			this.PushView(GuiFrontendHub.viewName_ScreenShop);
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// Throttles the rest to once per second: with m_UpdateTimer at 10.0, a frame at 10.6
		// returns here and one at 11.0 runs and restamps the timer.
		if (Time.timeSinceLevelLoad - m_UpdateTimer < 1)
			return;

		m_UpdateTimer = Time.timeSinceLevelLoad;

		// A hub load in progress or an empty stack skips this tick, and the flags stay set for a
		// later one.
		if (Hub.Instance == null || Hub.Instance.LoadInProgress)
			return;
		if (TopView == null)
			return;

		bool topIsHub = string.Equals(TopView.name, GuiFrontendTelrotro.viewName_ScreenHub);
		bool topIsShop = string.Equals(TopView.name, GuiFrontendHub.viewName_ScreenShop);

		//Show Toast After PIL / Prices downloaded.
		if (m_ShowToast && topIsHub)
		{
			var vToast = this.GetView<GuiViewPopupToast>();
			if(!vToast.FastIsNull())
			{
				vToast.ShowToast(1035);
			}
			
			// Cleared even when the toast view is missing, so the toast is attempted at most once
			// per network load.
			m_ShowToast = false;
		}

		if (m_ShowOffer && topIsHub || topIsShop)
		{
			CheckOffers();
			m_ShowOffer = false;
		}
	}

	protected override void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
	{
		// Whatever is above the gallery is closed first, so the editor lands directly on it; with
		// show false the gallery is left on top.
		this.PopViewsUntil(viewName_PhotoGallery);
		if (show)
		{
			this.PushView(GuiFrontendTelrotro.viewName_ScreenPhotoEditor);
		}
	}
	#endregion

	#region EventHandler

	private void OnShowHub(bool show)
	{
		if (show)
		{
			this.PushTutorial();
		}
	}

	protected override void PushTutorial()
	{
	}

	protected override void OnAppFocus()
	{
		m_ShowOffer = true;
	}

	protected override void OnAppPause()
	{
		m_ShowOffer = true;
	}
	
	private static bool CanDownloadBoxArt(long size)
	{
		// diff is the bytes needed beyond the cache free space. Example: size 5 MB with 10 MB free
		// gives -5 MB, past the 1 MB margin, so the download is allowed; with 5.5 MB free diff is
		// -0.5 MB, which is refused, clamped to 0 and shown as 1 MB.
		var diff = size - SingletonMonoBehaviourPersistent<DlcManager>.Instance.GetCacheFreeSpace();
		//No cache free space problem?
		if (diff < -(1024L * 1024L))
		{
			if (GuiFrontendTelrotro.IsStacked<GuiMenuHub>() && Hub.Instance != null)
			{
				// Passing -1 clears the once-only flag in ShowFreeSpaceError, so a later shortage
				// shows its popup again.
				GuiFrontendTelrotro.ShowFreeSpaceError(-1);
			}
			return true;
		}

		if (GuiFrontendTelrotro.IsStacked<GuiMenuHub>() && Hub.Instance != null)
		{
			GuiFrontendTelrotro.ShowFreeSpaceError(diff < 0 ? 0 : diff);
		}
		
		return false;
	}

	
	private void OnPilLoaded(bool fromNet)
	{
		if (!fromNet)
		{
			return;
		}

		// The toast flag is raised only when the shop or collection is open, and OnUpdate shows
		// the toast once popping has left the hub screen on top.
		if (GuiFrontendTelrotro.IsStacked<GuiMenuProductShop>() || GuiFrontendTelrotro.IsStacked<GuiMenuProductCollection>())
		{
			m_ShowToast = true;
			
			// Pop toward Hub to Force HubWorld reinit.
			PopViewsUntil<GuiMenuHub>();
			return;
		}
	}

	private void OnShopInitialized()
	{
		m_ShowOffer = true;
	}

	private void CheckOffers()
	{
		if (GuiFrontendTelrotro.IsStacked<GuiViewDownloadList>())
		{
			return;
		}
	}

	#endregion
}

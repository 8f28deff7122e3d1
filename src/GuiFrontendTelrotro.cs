/*
 * Shared base for the stage frontends. The frontend being shown is recorded in a static field, and
 * the static helpers push, pop and query that one, doing nothing or returning null or false when
 * none is shown. Pop and hide requests pass through a filter that keeps the unfinished tutorial
 * and the default views in place, though the hub screen may still be hidden. It also builds the
 * product, error and free-space popups, reacts to purchase and download events, and hands app
 * focus and pause to the derived class.
 */
using System;
using System.Collections;
using UnityEngine;

//Base class from which GuiFrontendMain / GuiFrontendHub are implemented.

public abstract class GuiFrontendTelrotro : GuiFrontend
{
	/// <summary>
	/// Tells ProcessPersistentViews whether a pop or a hide is being asked for; only Hide is tested
	/// there.
	/// </summary>
	public enum E_OnAllowView
	{
		None = 1 << 0,
		Pop = 1 << 1,
		Hide = 1 << 2,
		All = Pop | Hide
	}

	/// <summary>
	/// Pushed in order each time the frontend is shown, and refused by ProcessPersistentViews when
	/// popped.
	/// </summary>
	[SerializeField]
	private GuiView[] m_DefaultViews;

	/// <summary>
	/// Set in OnShow and cleared in OnHide only by the frontend that holds it, so hiding an older
	/// frontend after a newer one is shown leaves the newer one active.
	/// </summary>
	private static GuiFrontend ActiveFrontend;

	#region Constants

	public static readonly string viewName_ScreenHub = "Screen_Hub";

	protected static readonly string viewName_ScreenTutorial = "Screen_Tutorial";
	protected static readonly string viewName_ScreenPhotoEditor = "Screen_PhotoEditor"; //includes PhotoStudio

	protected static readonly string viewName_PopupDiskFull = "Popup_DiskFullOk";
	protected static readonly string viewName_PopupError = "Popup_Error";

	#endregion
	
	#region Abstract

	protected abstract void OnShowPhotoEditor(bool show, int modelNameId, string packageName);

	protected abstract void PushTutorial();

	protected abstract void OnAppFocus();

	protected abstract void OnAppPause();

	#endregion

	#region Statics

	public static T ShowScreen<T>() where T : GuiView
	{
		if (ActiveFrontend.FastIsNull())
		{
			return null;
		}
		return ActiveFrontend.PushView<T>();
	}

	public static GuiView ShowScreen(string viewName)
	{
		if (ActiveFrontend.FastIsNull())
		{
			return null;
		}
		return ActiveFrontend.PushView(viewName);
	}

	public static void HideScreen<T>() where T : GuiView
	{
		if (ActiveFrontend.FastIsNull())
		{
			return;
		}
		ActiveFrontend.PopView<T>();
	}

	public static T GetScreen<T>() where T : GuiView
	{
		if (ActiveFrontend.FastIsNull())
		{
			return null;
		}
		return ActiveFrontend.GetView<T>(true);
	}

	public static bool IsStacked<T>() where T : GuiView
	{
		if (ActiveFrontend.FastIsNull())
		{
			return false;
		}
		return ActiveFrontend.Contains<T>(true);
	}

	public static GuiView TopScreen()
	{
		if (ActiveFrontend.FastIsNull())
		{
			return null;
		}
		return ActiveFrontend.TopView;
	}

	public static void CloseAll(bool force = true)
	{
		if (ActiveFrontend.FastIsNull())
		{
			return;
		}
		ActiveFrontend.PopAllViews(force);
	}

	public static void CloseUntil<T>() where T : GuiView
	{
		if (ActiveFrontend.FastIsNull())
		{
			return;
		}
		ActiveFrontend.PopViewsUntil<T>(true);
	}

	public static void DisplayProductDetailPopup(ProductInfo inf, Func<bool> acceptHit, bool shopStuff)
	{
		if (inf == null)
		{
			return;
		}

		ProductIndexLoader pil = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance;
		ShopSettings.ProductOffer offer;

		//Display gold popup, if user doesn't own the item and there's a running offer.
		if (!pil.IsPurchased(inf) && !pil.IsInCache(inf) && pil.HasValidOffer(inf, out offer) && !IsStacked<GuiViewPopupOffer>())
		{
			GuiViewPopupOffer popOffer = ShowScreen<GuiViewPopupOffer>();
			popOffer.AssignOffer = offer;
			return;
		}

		// A black backdrop is pushed once below the detail popup; OnAllowPushView pops it again
		// when an error popup is pushed.
		if (!IsStacked<GuiViewBlack>())
		{
			ShowScreen<GuiViewBlack>();
		}

		// Bargain products use the bundle popup and all other types the standard one; both get the
		// product and add acceptHit to AcceptHit.
		if (inf.ProductType ==  E_ProductType.Bargain)
		{
			GuiViewPopupProductBase<GuiProductBundleRenderer> popProd = ShowScreen<GuiViewPopupProductBundle>();

			if (popProd == null)
			{
				return;
			}

			popProd.ProductData(inf, shopStuff);
			popProd.AcceptHit += acceptHit;
		}
		else
		{
			GuiViewPopupProductBase<GuiProductModelRenderer> popProd = ShowScreen<GuiViewPopupProductStandard>();

			if (popProd == null)
			{
				return;
			}

			popProd.ProductData(inf, shopStuff);
			popProd.AcceptHit += acceptHit;
		}
	}
	
	public static void ShowError(E_Error error = E_Error.None)
	{
		if(error == E_Error.None)
			return;
		
		//Never open 2 popups
		if(!IsStacked<GuiViewPopupError>())
		{
			var vError = ShowScreen<GuiViewPopupError>();
			
			// Each case sets a fixed caption and text ID pair, and unlisted errors get the default
			// pair.
			switch(error)
			{
				case E_Error.BundleNotCompatible:
					vError.Caption.TextID = 2054;
					vError.Text.TextID = 2064;
					break;
				case E_Error.BuyIapFailed:
					vError.Caption.TextID = 2056;
					vError.Text.TextID = 2057;
					break;
				case E_Error.HostNotResovled:
					vError.Caption.TextID = 2058;
					vError.Text.TextID = 2059;
					break;
				case E_Error.ShopNotInitializedYet:
					vError.Caption.TextID = 107;
					vError.Text.TextID = 4105;
					break;
				case E_Error.FileNotFound:
					vError.Caption.TextID = 2061;
					vError.Text.TextID = 2055;
					break;
				case E_Error.BuyOrDownloadNotAllowed:
					vError.Caption.TextID = 2062;
					vError.Text.TextID = 2063;
					break;
				case E_Error.MissingPackagesOrMigration:
					vError.Caption.TextID = 113;
					vError.Text.TextID = 4106;
					break;
				case E_Error.FileNotFound404:
					vError.Caption.TextID = 2061;
					vError.Text.TextID = 2055;
					break;
				case E_Error.GatewayTimeout504:
					vError.Caption.TextID = 2066;
					vError.Text.TextID = 2065;
					break;
				default:
					vError.Caption.TextID = 2050;
					vError.Text.TextID = 2051;
					break;
			}
		}
	}

	/// <summary>
	/// True after a free-space popup has been shown; later non-negative calls show nothing until a
	/// negative value clears it or force is set.
	/// </summary>
	private static bool cacheFull;
	public static void ShowFreeSpaceError(long freeSpaceNeeded, bool force = false)
	{
		if (freeSpaceNeeded >= 0)
		{	
			//We used to spam the viewer with this message. but it seems like a reasonable approach to give grace to the user. 
			if (!cacheFull  || force)
			{
				// Integer division truncates to whole MB: 3,500,000 bytes gives 3, and anything
				// under 1 MB, including 0, is shown as 1 MB.
				long freeSpaceNeededInMB = (freeSpaceNeeded / 1024) / 1024;
				GuiViewPopupOk ok = ((GuiViewPopupOk)ActiveFrontend.PushView(viewName_PopupDiskFull));
				ok.Text.Text = String.Format(TextDatabase.Localize[2053], (freeSpaceNeededInMB <=0 ? 1 : freeSpaceNeededInMB) + " MB");

				cacheFull = true;
			}
		}
		
		if (freeSpaceNeeded < 0)
		{
			cacheFull = false;
		}
	}
	#endregion

	#region Overrides

	protected override void OnInitialize()
	{
		if (PhotoEditor.Instance != null)
		{
			PhotoEditor.Instance.ShowPhotoEditor += this.OnShowPhotoEditor;
		}

		DlcManager.ProductDownloadEnd += this.OnDownloadEnd;
		
		SetVolume(Options.Instance.VolumeSound);
	}

	protected override void OnDeinitialize()
	{
		DlcManager.ProductDownloadEnd -= this.OnDownloadEnd;

		if (PhotoEditor.Instance != null)
		{
			PhotoEditor.Instance.ShowPhotoEditor -= this.OnShowPhotoEditor;
		}
	}

	protected override bool OnAllowPopView(GuiView view)
	{
		return ProcessPersistentViews(view, E_OnAllowView.Pop);
	}

	protected override bool OnAllowHideView(GuiView view)
	{
		return ProcessPersistentViews(view, E_OnAllowView.Hide);
	}

	protected override void OnShow()
	{
		// Stored before the default views are pushed, so any static helper called while they are
		// pushed reaches this frontend.
		ActiveFrontend = this;

		foreach (var view in this.m_DefaultViews)
		{
			this.PushView(view);
		}
	}

	protected override void OnHide()
	{
		if (ActiveFrontend.FastEquals(this))
		{
			ActiveFrontend = null;
		}
	}

	protected override void OnViewPushed(GuiView view)
	{
		this.ResetPersistentViews();
	}

	protected override bool OnAllowPushView(GuiView view)
	{
		// An error popup first pops the black backdrop left by DisplayProductDetailPopup.
		if(view.name.Equals(GuiFrontendTelrotro.viewName_PopupError) && Contains<GuiViewBlack>())
			this.PopView<GuiViewBlack>();
		
		return base.OnAllowPushView(view);
	}

	protected override void OnViewPopped(GuiView view)
	{
		this.ResetPersistentViews();
	}
	
	private IEnumerator OnApplicationFocus(bool focus)
	{
		//Msg can't be seen if app is suspended, so wait until next update-cycle.
		yield return null;
		
		// The store-connecting popup is closed on any focus or pause change, but the derived hook
		// runs only on gaining focus or pausing.
		if (IsStacked<GuiViewPopupConnectingTelrotroStore>())
		{
			HideScreen<GuiViewPopupConnectingTelrotroStore>();
		}

		if (focus)
		{
			this.OnAppFocus();
		}
	}

	private IEnumerator OnApplicationPause(bool pause)
	{
		//Msg can't be seen if app is suspended, so wait until next update-cycle.
		yield return null;

		if (IsStacked<GuiViewPopupConnectingTelrotroStore>())
		{
			HideScreen<GuiViewPopupConnectingTelrotroStore>();
		}

		if (pause)
		{
			this.OnAppPause();
		}
	}

	#endregion

	#region Methods

	private bool ProcessPersistentViews(GuiView view, E_OnAllowView allow)
	{
		string viewName = view.name;

		// The tutorial screen can be neither popped nor hidden until the tutorial is finished.
		if (SingletonMonoBehaviourPersistent<Tutorial>.Instance != null && !SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished &&
			viewName.Equals(GuiFrontendTelrotro.viewName_ScreenTutorial))
		{
			return false;
		}

		for (int i = 0; i < this.m_DefaultViews.Length; i++)
		{
			if (viewName.Equals(m_DefaultViews[i].name))
			{
				// Default views are never popped, and the hub screen is the one default view that
				// may be hidden. Example: popping Screen_Hub when it is a default view returns
				// false, and hiding it returns true. Views not in the list return true.
				if (allow == E_OnAllowView.Hide && m_DefaultViews[i].name.Equals(viewName_ScreenHub))
				{
					return true;
				}

				return false;
			}
		}
		return true;
	}

	private void ResetPersistentViews()
	{
		// Called on every push and pop, so the static hint is reset whenever the stack changes.
		var staticHint = SingletonMonoBehaviourPersistent<StaticHint>.Instance;
		if (!staticHint.FastIsNull())
		{
			staticHint.Reset();
		}
	}

	#endregion

	#region Core event handlers

	private void OnBuyRequest()
	{
		if (!IsStacked<GuiViewPopupConnectingTelrotroStore>())
			ShowScreen<GuiViewPopupConnectingTelrotroStore>();
	}

	private void OnBuyResult(IAP.E_Buy result, ProductInfo inf)
	{
		if (IsStacked<GuiViewPopupConnectingTelrotroStore>())
			HideScreen<GuiViewPopupConnectingTelrotroStore>();
		
		if (result == IAP.E_Buy.Failed || result == IAP.E_Buy.RefundedOnGoogleStore)
		{
			ShowError(E_Error.BuyIapFailed);
			return;
		}
		
		// After a purchase, the offers button, if visible, drops its offer when that offer is for
		// the purchased package.
		if (result == IAP.E_Buy.Purchased)
		{
			GuiViewOffersButton button = this.GetView<GuiViewOffersButton>();
			if (button == null || !button.Visible)
			{
				return;
			}
	
			if (string.Equals(button.AssignOffer.PackageName, inf.PackageName))
			{
				button.AssignOffer = default(ShopSettings.ProductOffer);
			}
		}
	}

	private void OnBuyNullRequest()
	{
		ShowError(E_Error.BuyOrDownloadNotAllowed);
	}

	private void OnDownloadEnd(ProductDlc dlc)
	{	
		//Close "Downloading…"-Popup when download has finished.
		if (IsStacked<GuiViewPopupConnectingTelrotroStore>())
			HideScreen<GuiViewPopupConnectingTelrotroStore>();
	}
	#endregion
}

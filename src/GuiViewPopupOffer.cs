/*
 * Shows a timed popup for a single shop product offer: the assigned offer is matched against the
 * loaded product index, its box art is requested from the box art loader, and the popup closes
 * once the offer's expiry passes. OnOpen subscribes to the loader's BoxArtLoaded event and shows
 * the loading circle, OnBoxArtLoaded swaps in a material carrying the downloaded texture, and
 * OnClosed destroys those materials and unsubscribes. OnUpdate keeps requesting the art while the
 * image still has the default material, and refreshes the countdown about once a second. SetOffer
 * uses child widgets fetched in OnInitialize, so initialization must come first.
 */
using System;
using System.Globalization;
using UnityEngine;

public sealed class GuiViewPopupOffer : GuiView
{
	// Fields
	const string GROUP_BASE				= "Group";
	const string BUTTON_ACCEPT			= GROUP_BASE + "/AcceptButton";
	const string BUTTON_CLOSE			= GROUP_BASE + "/CloseButton";
	const string TEXT_DESCRIPTION		= GROUP_BASE + "/TextLabel";
	const string TEXT_OLD_PRICE			= GROUP_BASE + "/OldPrice";
	const string TEXT_NAME				= GROUP_BASE + "/Name";
	const string TIMER					= GROUP_BASE + "/Timer";
	const string IMAGE_MAIN_BOX			= GROUP_BASE + "/Box";
	const string BUTTON_ABOUT			= GROUP_BASE + "/AboutButton";
	const string TEXT_NEW_PRICE			= GROUP_BASE + "/AcceptButton/Price";
	const string IMAGE_LOADING			= GROUP_BASE + "/Box/LoadingImg";
	const string IMAGE_MODEL			= GROUP_BASE + "/Box/BoxArt";
	const string IMAGE_NON_MODEL		= GROUP_BASE + "/Box/StickersImage";

	//IDs	
	const int OFFER_ID = 2107;

	GuiButton				m_AcceptButton;
	GuiButton				m_CloseButton;
	GuiButton				m_AboutButton;

	GuiText					m_TextDescription;
	GuiText					m_TextNewPrice;
	GuiText					m_TextName;
	GuiText					m_TextTimer;
	GuiText					m_TextOldPrice;

	GuiImage				m_ImageCircle;
	GuiImage				m_ImageArtModel;
	GuiImage				m_ImageArtNonModel;

	/// <summary>
	/// Captured at initialization. It marks an image that has no art yet, is the template copied by
	/// AssignSubMaterial, and is never destroyed by DestroyMaterial.
	/// </summary>
	Material				m_BoxArtDefaultMaterial;

	BoxArt					m_BoxArt;
	ProductInfo				m_ProductInfo;

	TimeSpan				m_ActualSpan;
	DateTime				m_Expires;
	/// <summary>
	/// Measured in Time.timeSinceLevelLoad seconds and used to throttle the countdown refresh.
	/// </summary>
	float					m_LastUpdateTime;

	public	GuiViewPopupOffer() {}

	/// <summary>
	/// Write-only. Assigning runs SetOffer, which may close the popup instead of filling it.
	/// </summary>
	public ShopSettings.ProductOffer AssignOffer { set { SetOffer(value); } }

	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_AcceptButton			= GetChild<GuiButton>( BUTTON_ACCEPT, false );
		m_CloseButton			= GetChild<GuiButton>( BUTTON_CLOSE, false );
		m_AboutButton			= GetChild<GuiButton>( BUTTON_ABOUT, false );
		m_AboutButton.IsVisible = false;	
		m_TextDescription		= GetChild<GuiText>( TEXT_DESCRIPTION, false );
		m_TextNewPrice			= GetChild<GuiText>( TEXT_NEW_PRICE, false );
		m_TextName				= GetChild<GuiText>( TEXT_NAME, false );
		m_TextTimer				= GetChild<GuiText>( TIMER, false );
		m_TextOldPrice			= GetChild<GuiText>( TEXT_OLD_PRICE, false );
		m_ImageCircle			= GetChild<GuiImage>(IMAGE_LOADING, false);
		m_ImageArtModel			= GetChild<GuiImage>(IMAGE_MODEL, false);
		m_ImageArtNonModel		= GetChild<GuiImage>(IMAGE_NON_MODEL, false);

		// Read before any art is assigned, so later equality checks can tell whether an image
		// still lacks its downloaded texture.
		m_BoxArtDefaultMaterial = m_ImageArtModel.Material;

		// Both the close and accept handlers only close the popup.
		m_CloseButton.Released = delegate(GuiButton button) { Close(); };
		m_AcceptButton.Released = delegate(GuiButton button) { Close(); };
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate();

		if (m_BoxArt == null) return;

		// Update boxArts
		if (m_BoxArt.type == E_ProductType.Model)
		{
			// Requests the download again on every frame until OnBoxArtLoaded replaces the default
			// material on the matching image.
			if (m_ImageArtModel.Material == m_BoxArtDefaultMaterial)
				SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_BoxArt, false);
		} else
		{
			if (m_ImageArtNonModel.Material == m_BoxArtDefaultMaterial)
				SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_BoxArt, false);
		}
		
		// Example: if m_LastUpdateTime is 10.0, a frame at 10.6 skips the refresh and a frame at
		// 11.0 runs it.
		if (Time.timeSinceLevelLoad - m_LastUpdateTime >= 1.0f)
		{
			m_ActualSpan = m_Expires - DateTime.UtcNow;

			// Format timer
			m_TextTimer.Text = TextDatabase.Localize[OFFER_ID] + TimeUtils.FormatTimeSpan(m_ActualSpan);

			m_LastUpdateTime = Time.timeSinceLevelLoad;

			// End timer
			if (DateTime.Compare(m_Expires, DateTime.UtcNow) < 0)
			{
				Close();
			}
		}

	}

	protected override void OnClosed()
	{
		// Runs while m_BoxArt is still set, and also switches the view back to the loading circle.
		ReleaseMaterials();

		// Remove boxArts
		if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DeleteBoxArt(m_BoxArt);
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded -= this.OnBoxArtLoaded;
		}

		m_BoxArt				= null;
		m_ProductInfo			= null;

		if (m_AboutButton != null)
		{
			m_AboutButton.Released -= OnAboutReleased;
		}

		base.OnClosed ();
	}

	protected override void OnOpen()
	{
		base.OnOpen ();

		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded += this.OnBoxArtLoaded;
		DisplayLoadingCircle();

		m_AcceptButton.IsVisible = true;
		// Added on every open and removed in OnClosed, so repeated opens do not stack handlers.
		m_AboutButton.Released += OnAboutReleased;
	}

	// Privates
	void SetOffer(ShopSettings.ProductOffer po)
	{
		// Close popup if offer is empty
		if (string.IsNullOrEmpty(po.PackageName))
		{
			Close();
			return;
		}

		// m_BoxArt is cleared only in OnClosed, so assigning a second offer to an open popup
		// closes it rather than replacing the offer.
		if (m_BoxArt != null)
		{
			Close ();
			return;
		}

		if (!SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isFullyLoaded)
		{
			Close();
			return;
		}

		// Finds the first product whose package name matches the offer; a null result closes the
		// popup below.
		m_ProductInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productInfo.Find(delegate(ProductInfo item)
		{
			return item.PackageName == po.PackageName;
		});

		if (m_ProductInfo == null)
		{
			Close();
			return;
		}

		// Create boxArts
		m_BoxArt = new BoxArt(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawIndex(m_ProductInfo), m_ProductInfo.ProductType);

		// Download and display the boxart
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_BoxArt, true);


		// Set texts
		m_TextName.TextID = m_ProductInfo.DisplayNameId;
		// Both prices are formatted as the fixed value 0.00 with the invariant culture.
		m_TextOldPrice.Text = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", 0.0f);
		m_TextNewPrice.Text = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", 0.0f);

		// Set description
		m_TextDescription.TextID = po.TextId == 0? m_ProductInfo.DescriptionId : po.TextId;

		// Store expiration;
		m_Expires = po.ExpiresDate;

		// Switch on 1 s for first timeout
		m_LastUpdateTime = Time.timeSinceLevelLoad - 1.0f;

		// Show About only if Model and has AboutURL
		m_AboutButton.IsVisible = (m_ProductInfo is ModelInfo && !string.IsNullOrEmpty((m_ProductInfo as ModelInfo).AboutURL));
	}

	void ReleaseMaterials()
	{
		DisplayLoadingCircle();

		DestroyMaterial(m_ImageArtModel);
		DestroyMaterial(m_ImageArtNonModel);
	}

	void DestroyMaterial(GuiImage img)
	{
		if (img == null) return;

		// The shared default material is never destroyed; only per-image copies are destroyed and
		// replaced by it.
		if (img.Material != m_BoxArtDefaultMaterial)
		{
			UnityEngine.Object.Destroy(img.Material);
			img.Material = m_BoxArtDefaultMaterial;
		}
	}

	void OnBoxArtLoaded (int index, E_ProductType type)
	{
		// The loader raises this event for any product, so the loaded item is checked against the
		// current offer's package name.
		if (m_BoxArt == null || SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance == null) return;

		ProductInfo pInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(index, type);

		if (pInfo == null || m_ProductInfo == null || !string.Equals(pInfo.PackageName, m_ProductInfo.PackageName)) return;

		if (m_BoxArt.type == E_ProductType.Model)
		{
			AssignSubMaterial(m_ImageArtModel, pInfo.BoxArt);
		} else
		{
			AssignSubMaterial(m_ImageArtNonModel, pInfo.BoxArt);
		}
	}

	void AssignSubMaterial(GuiImage img, Texture2D tex)
	{
		// Each load creates a new material copy that DestroyMaterial later frees.
		img.Material = new Material(m_BoxArtDefaultMaterial);
		img.Material.mainTexture = tex;

		m_ImageCircle.IsVisible = false;
		img.IsVisible = true;
	}

	void DisplayLoadingCircle()
	{
		m_ImageCircle.IsVisible = true;
		m_ImageArtModel.IsVisible = false;
		m_ImageArtNonModel.IsVisible = false;
	}

	void OnAboutReleased(GuiButton button)
	{
		// Reachable only while the button is visible, which SetOffer allows only for a ModelInfo
		// with a non-empty AboutURL.
		TelrotroUtils.ShowWeb((m_ProductInfo as ModelInfo).AboutURL);
	}
}

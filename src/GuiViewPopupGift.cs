/*
 * A popup that shows box art for the product named in PersistentInfo.giftedProduct. OnOpen closes
 * at once unless the product index is loaded and holds that product. Otherwise it subscribes to
 * BoxArtLoaded, requests the art and shows a loading circle. OnBoxArtLoaded swaps in a textured
 * copy of the default material, while OnUpdate asks again as long as the default is still showing.
 * OnClosed destroys the copies, deletes the box art, unsubscribes, marks the reward as seen and
 * clears the product's new flag.
 */
using UnityEngine;

public sealed class GuiViewPopupGift : GuiView
{
	private const string GROUP_BASE 			= "Group";
	
	private const string BUTTON_ACCEPT 			= GROUP_BASE + "/AcceptButton";
	private const string BUTTON_CLOSE 			= GROUP_BASE + "/CloseButton";
	
	private const string IMAGE_MAIN_BOX 		= GROUP_BASE + "/Box";
	private const string IMAGE_LOADING 			= IMAGE_MAIN_BOX + "/LoadingImg";
	private const string IMAGE_MODEL 			= IMAGE_MAIN_BOX + "/BoxArt";
	private const string IMAGE_NON_MODEL 		= IMAGE_MAIN_BOX + "/StickersImage";
	
	private GuiButton m_AcceptButton;
	private GuiButton m_CloseButton;
	private ProductInfo m_GiftedProduct;
	
	private GuiImage m_ImageCircle;
	private GuiImage m_ImageArtModel;
	private GuiImage m_ImageArtNonModel;
	private Material m_BoxArtDefaultMaterial;
	private BoxArt m_BoxArt = null;
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_AcceptButton = GetChild<GuiButton>(BUTTON_ACCEPT);
		m_CloseButton = GetChild<GuiButton>(BUTTON_CLOSE);
		
		m_ImageCircle = GetChild<GuiImage>(IMAGE_LOADING);
		m_ImageArtModel = GetChild<GuiImage>(IMAGE_MODEL);
		m_ImageArtNonModel = GetChild<GuiImage>(IMAGE_NON_MODEL);
		
		// The default material is taken once. It is both the template for copies and the sign that
		// no art has arrived yet, and DestroyMaterial never destroys it.
		m_BoxArtDefaultMaterial = m_ImageArtModel.Material;
		m_CloseButton.Released = delegate(GuiButton button)
		{
			Close();
		};
		
		m_AcceptButton.Released = delegate(GuiButton button)
		{
			// Accept passes true to Close, while the close button uses the plain Close.
			Close(true);
		};
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		// Only check for existance of a working boxart.
		// Don't use visibility since the box art may be visible here
		// but represent a wrong item since another item order was started
		if(m_BoxArt == null)
		{
			return;
		}
		
		// The download is requested again every frame until the image's material differs from the
		// default.
		if(m_BoxArt.type == E_ProductType.Model)
		{
			if(m_ImageArtModel.Material == m_BoxArtDefaultMaterial)
			{
				SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_BoxArt, false);
			}
		}
		else
		{
			if(m_ImageArtNonModel.Material == m_BoxArtDefaultMaterial)
			{
				SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_BoxArt, false);
			}
		}
	}
	
	protected override void OnClosed()
	{
		ReleaseMaterials();
		if(SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DeleteBoxArt(m_BoxArt);
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded -= OnBoxArtLoaded;
		}
		
		// Consider thw gift as seen
		if(m_GiftedProduct != null)
		{
			SingletonMonoBehaviourPersistent<VoucherManager>.Instance.RewardSeen(m_GiftedProduct.PackageName);
			
			// Remove the tag (only in this case , as the product is free anyway)
			ProductDlc productDlc = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.Find
				(
					delegate(ProductDlc item) {return string.Equals(item.ProductInfo.PackageName, m_GiftedProduct.PackageName); }
				);
			if(productDlc != null)
			{
				productDlc.SetNew(false); // Force it to false
			}
		}
		
		// Clean up
		m_BoxArt = null;
		m_GiftedProduct = null;
		
		base.OnClosed();
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		
		// Check if there is any item gifted
		if(string.IsNullOrEmpty(PersistentInfo.Instance.giftedProduct))
		{
			Close();
			return;
		}
		
		// A box art left over from an earlier open that was not cleaned up makes this open close
		// at once.
		if(m_BoxArt != null)
		{
			Close();
			return;
		}
		
		if(!SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isFullyLoaded)
		{
			Close();
			return;
		}
		
		m_GiftedProduct = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productInfo.Find
			(
				delegate(ProductInfo item) {return string.Equals(item.PackageName, PersistentInfo.Instance.giftedProduct); }
			);
		
		if(m_GiftedProduct == null)
		{
			Close();
			return;
		}
		
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded += OnBoxArtLoaded;
		// m_BoxArt is set only after the handler is subscribed and before the download starts,
		// since OnBoxArtLoaded returns early while it is null.
		m_BoxArt = new BoxArt(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawIndex(m_GiftedProduct), m_GiftedProduct.ProductType);
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_BoxArt, true);
		
		DisplayLoadingCircle();
	}
	
	private void ReleaseMaterials ()
	{
		DisplayLoadingCircle();
		DestroyMaterial(m_ImageArtModel);
		DestroyMaterial(m_ImageArtNonModel);
	}
	
	private void DestroyMaterial(GuiImage img)
	{
		if(img == null)
		{
			return;
		}
		
		if(img.Material != m_BoxArtDefaultMaterial)
		{
			UnityEngine.Object.Destroy(img.Material);
			img.Material = m_BoxArtDefaultMaterial;
		}
	}
	
	/// <summary>
	/// The event fires for any box art. Only the one whose package name matches the gifted product
	/// is applied.
	/// </summary>
	private void OnBoxArtLoaded(int index, E_ProductType type)
	{
		// Box art deleted (i.e. not valid for checks anymore)
		if((m_BoxArt == null) || (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance == null))
		{
			return;
		}
		
		ProductInfo item = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(index, type);
		if(item == null)
		{
			return;
		}
		
		// Another item has been selected meanwhile
		if((m_GiftedProduct == null) || (!string.Equals(item.PackageName, m_GiftedProduct.PackageName)))
		{
			return;
		}
		
		if(m_BoxArt.type == E_ProductType.Model)
		{
			AssignSubMaterial(m_ImageArtModel, item.BoxArt);
		}
		else
		{
			AssignSubMaterial(m_ImageArtNonModel, item.BoxArt);
		}
	}
	
	private void AssignSubMaterial(GuiImage img, Texture2D tex)
	{
		// A fresh material is made per load, and ReleaseMaterials destroys it on close.
		img.Material = new Material(m_BoxArtDefaultMaterial);
		img.Material.mainTexture = tex;
		
		m_ImageCircle.IsVisible = false;
		img.IsVisible = true;
	}
	
	private void DisplayLoadingCircle()
	{
		m_ImageCircle.IsVisible = true;
		m_ImageArtModel.IsVisible = false;
		m_ImageArtNonModel.IsVisible = false;
	}
}

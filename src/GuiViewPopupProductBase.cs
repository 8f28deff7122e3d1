/*
 * Shows the detail popup for one shop product: its caption, description, category label, price
 * button and up to three suggested similar products whose box art downloads in the background.
 * ProductData fills the view for a ProductInfo and uses the package name and PlayerPrefs flags to
 * pick the price text and what the accept button does. OnVisible then picks the similar products
 * through FillInSimilars, OnUpdate asks for their box art every frame until BoxArtLoaded callbacks
 * give each slot its own material, and DestroyAndRelease undoes all of this when the popup is
 * hidden or closed, or when the art cache is released. Static fields (infs, ispay, buyModel,
 * m_Price, GUIviewProduct) carry the current product and purchase mode from ProductData to
 * OnAcceptReleased and to outside callers, so the most recent ProductData call decides what the
 * next accept press does.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// T is the renderer type the scroller's pages are built from. The view is its own
/// IGuiListDataProvider and passes the list calls on to m_DataProvider, which it creates in
/// OnInitialize.
/// </summary>
public abstract class GuiViewPopupProductBase<T> : GuiView, IGuiListDataProvider
	where T : GuiProductModelRenderer
{
	/// <summary>
	/// Number of similar-product slots. OnInitialize, OnVisible and FillInSimilars use the literal
	/// 3 in its place, so a different slot count needs changes there and in the Product_N child
	/// paths.
	/// </summary>
	private const int NUMBER_OF_SIMILARS = 3;

	/// <summary>
	/// One product per scroller page. OnInitialize writes the literal 1 into
	/// m_DataProvider.itemsPerPage, not this constant.
	/// </summary>
	private const int NUMBER_OF_ITEMS_PER_PAGE = 1;

	/// <summary>
	/// Child paths below are relative to this view's root and go to GetChild in OnInitialize, which
	/// repeats the same string literals instead of these constants.
	/// </summary>
	private const string NAME_CAPTION_LABEL = "/CaptionLabel";

	private const string NAME_AMAZON_BT_LABEL = "/AmazonButton/Label";

	private const string NAME_SCROLLER = "/GroupBox";

	private const string NAME_ITEM_RENDERER = "/GroupBox/ItemRenderer";

	protected const string NAME_MODEL_INF = "/ModelInfo";

	protected const string NAME_ACCEPT_BT = "/ModelInfo/AcceptButton";

	private const string NAME_OWNED_LABEL = "/ModelInfo/Owned";

	private const string NAME_PRICE = "/ModelInfo/AcceptButton/Price";

	private const string NAME_AMAZON_BT = "/AmazonButton";

	private const string NAME_MAIN_LABEL = "/ModelInfo/Label";

	private const string NAME_MAIN_TEXT = "/ModelInfo/TextLabel";

	private const string NAME_PARTS_LABEL = "/ModelInfo/PartsLabel";

	private const string NAME_PARTS_COUNT = "/ModelInfo/PartsCount";

	private const string NAME_SIMILAR_GROUP = "/GroupSimilarProducts";

	private const string NAME_SIMILAR_LABEL = "/GroupSimilarProducts/Label";

	private const string NAME_SIMILAR_FIRST_PRODUCT = "/GroupSimilarProducts/Product_0";

	private const string NAME_SIMILAR_SECOND_PRODUCT = "/GroupSimilarProducts/Product_1";

	private const string NAME_SIMILAR_THIRD_PRODUCT = "/GroupSimilarProducts/Product_2";

	/// <summary>
	/// Box-relative suffixes. Each one joined to a "/GroupSimilarProducts/Product_N" prefix gives
	/// the full path of the matching constant below, e.g. Product_0 plus "/Box/Button" gives
	/// NAME_SIMILAR_FIRST_BT.
	/// </summary>
	private const string NAME_SIMILAR_BOX_BT = "/Box/Button";

	private const string NAME_SIMILAR_FIRST_BT = "/GroupSimilarProducts/Product_0/Box/Button";

	private const string NAME_SIMILAR_SECOND_BT = "/GroupSimilarProducts/Product_1/Box/Button";

	private const string NAME_SIMILAR_THIRD_BT = "/GroupSimilarProducts/Product_2/Box/Button";

	private const string NAME_SIMILAR_BOX_IMG = "/Box/ModelImage";

	private const string NAME_SIMILAR_FIRST_IMG = "/GroupSimilarProducts/Product_0/Box/ModelImage";

	private const string NAME_SIMILAR_SECOND_IMG = "/GroupSimilarProducts/Product_1/Box/ModelImage";

	private const string NAME_SIMILAR_THIRD_IMG = "/GroupSimilarProducts/Product_2/Box/ModelImage";

	private const string NAME_SIMILAR_BOX_IMG_NON_MODEL = "/Box/StickersImage";

	private const string NAME_SIMILAR_FIRST_IMG_NON_MODEL = "/GroupSimilarProducts/Product_0/Box/StickersImage";

	private const string NAME_SIMILAR_SECOND_IMG_NON_MODEL = "/GroupSimilarProducts/Product_1/Box/StickersImage";

	private const string NAME_SIMILAR_THIRD_IMG_NON_MODEL = "/GroupSimilarProducts/Product_2/Box/StickersImage";

	private const string NAME_SIMILAR_BOX_IMG_LOAD = "/Box/LoadingImg";

	private const string NAME_SIMILAR_FIRST_IMG_LOAD = "/GroupSimilarProducts/Product_0/Box/LoadingImg";

	private const string NAME_SIMILAR_SECOND_IMG_LOAD = "/GroupSimilarProducts/Product_1/Box/LoadingImg";

	private const string NAME_SIMILAR_THIRD_IMG_LOAD = "/GroupSimilarProducts/Product_2/Box/LoadingImg";

	/// <summary>
	/// Runs in OnAcceptReleased on the paid path once the model's second PlayerPrefs flag is set.
	/// Returning true closes the popup. It is cleared after each call and in OnClosed, so every
	/// showing needs a fresh delegate.
	/// </summary>
	public System.Func<bool> AcceptHit;

	/// <summary>
	/// Placeholder material taken from a similar-slot image. It also works as a marker: an image
	/// still holding this exact instance has no box art yet, and any other material on a slot image
	/// is an instance this view created and must destroy.
	/// </summary>
	private UnityEngine.Material m_BoxArtDefaultMaterial;

	private GuiText m_CaptionLabel;

	/// <summary>
	/// Static, so one label is shared by every instance of the same closed type
	/// GuiViewPopupProductBase&lt;T&gt;. Each OnInitialize overwrites it with its own price label,
	/// and ProductData writes the price through it.
	/// </summary>
	public static GuiText m_Price;

	protected GuiText m_MainLabel;

	protected GuiText m_MainText;

	protected GuiText m_PartsLabel;

	protected GuiText m_PartsCount;

	private GuiText m_SimilarMainLabel;

	private GuiText m_AmazonLabel;

	private GuiButton m_AmazonButton;

	/// <summary>
	/// In this and the following slot arrays, index i belongs to child Product_i and matches
	/// Similars.mainIdx, so a loaded art, its button and its loading image all point at the same
	/// slot.
	/// </summary>
	private GuiButton[] m_SimilarSubButtons;

	private GuiButton m_AcceptButtonBase;

    private GuiButton m_buy;
    private GuiButton m_cancel;
    private GuiButton m_test;

	private GuiGroup m_SimilarMainGroup;

	private GuiGroup[] m_SimilarSubGroups;

	private GuiImage[] m_SimilarSubImagesModel;

	private GuiImage[] m_SimilarSubImagesNonModel;

	private GuiImage[] m_SimilarSubLoadImages;

	/// <summary>
	/// Shown in place of the accept button when a bargain product is already owned. OnHidden hides
	/// it again.
	/// </summary>
	private GuiGroup  m_OwnedLabel;


	private ShopButtonAction m_AmazonButtonAction;

	/// <summary>
	/// Together with m_mainBundleIndex, this identifies the product being shown. OnVisible uses the
	/// pair to fetch it back from ProductIndexLoader and compare candidates against it.
	/// </summary>
	private E_ProductType m_mainBundleType;

	/// <summary>
	/// Raw ProductIndexLoader index of the product being shown. It is -1 until ProductData has run.
	/// </summary>
	private int m_mainBundleIndex = -1;

	/// <summary>
	/// Set by ProductData. When false, OnVisible hides the similar group and the parts labels, and
	/// OnUpdate skips box-art polling.
	/// </summary>
	protected bool m_ShopStuffInUse;

	/// <summary>
	/// Suggested products for the current showing, at most three. Entries are added in slot order
	/// and removed only by DestroyAndRelease.
	/// </summary>
	private List<Similars> m_Similars;

	protected GuiScroller m_Scroller;

	/// <summary>
	/// Passed to m_DataProvider.Update every frame. ProductData and DestroyAndRelease set it to
	/// null.
	/// </summary>
	protected ProductInfo[] m_ToLoad;

	protected GuiListProductProvider<T> m_DataProvider;

	/// <summary>
	/// ProductData refuses to run unless this is true. OnDeinitialize clears it.
	/// </summary>
	protected bool m_Initialized;

	protected bool m_AllPurchased;

    /// <summary>
    /// Chooses what OnAcceptReleased does. False starts a purchase through Plugin_Miririo.Buy. True
    /// takes the owned path, which is a model download or AcceptHit. Each owned or gated branch in
    /// ProductData sets it.
    /// </summary>
    public static bool ispay;
    /// <summary>
    /// Tier label string that ProductData assigns next to ispay = false and OnAcceptReleased passes
    /// to Plugin_Miririo.Buy.
    /// </summary>
    public static string buyModel;
    /// <summary>
    /// The product from the latest ProductData call, stored even when that call then closes the
    /// popup. OnAcceptReleased reads the package name from it.
    /// </summary>
    public static ProductInfo infs;
    public static int jinBi;

	/// <summary>
	/// Skips renderers that are not GuiProductModelRenderer. For the others, m_DataProvider fills
	/// the renderer for that index and its return value is stored back as the renderer's data.
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiProductModelRenderer guiProductModelRenderer = renderer as GuiProductModelRenderer;
		if (!(guiProductModelRenderer == null))
		{
			guiProductModelRenderer.data = m_DataProvider.UpdateRenderer(index, guiProductModelRenderer);
		}
	}

	/// <summary>
	/// Reports zero items before OnInitialize has created the provider, so the scroller can query
	/// this view safely at any time.
	/// </summary>
	int IGuiListDataProvider.ItemsCount
	{
        get 
        {
            return m_DataProvider != null 
                ? m_DataProvider.ItemsCount
                : 0;
        }
	}

	/// <summary>
	/// Shortcut to the persistent ProductIndexLoader singleton, which supplies raw indices,
	/// ownership checks and the full product list.
	/// </summary>
	protected ProductIndexLoader pil
	{
		get
		{
			return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance;
		}
	}

    /// <summary>
    /// Holds the instance that most recently ran Start, so outside code can reach its public
    /// methods such as todayRenwu and getfangfa.
    /// </summary>
    public static GuiViewPopupProductBase<T> GUIviewProduct = null;

	/// <summary>
	/// Subclasses fill in their type-specific fields here. ProductData calls it after the old pages
	/// are destroyed and before the shared caption and text are set.
	/// </summary>
	protected abstract void AboutProduct(ProductInfo inf);
    /// <summary>
    /// Records this instance in the static GUIviewProduct. A later instance's Start replaces it.
    /// </summary>
    private void Start()
    {
        GUIviewProduct = this;
    }
	/// <summary>
	/// Fills the popup for one product. It validates state, resets paging, sets the texts, then
	/// walks a chain of package-name checks. Each group sets a price text id, a tier label, ispay,
	/// the accept and owned visibility and the Released handler. Most model groups also check a
	/// "showVn" PlayerPrefs flag. When that flag is not 1, the price shows text 8064 and the button
	/// handler is removed. Otherwise, an unset package flag means purchase mode, and a set flag
	/// means owned mode.
	/// </summary>
	public void ProductData(ProductInfo inf, bool shopStuff)
	{
        // Assigned before the guard, so the static product changes even if the popup then closes.
        infs = inf;
		// Closes the popup without filling it when there is no product, or before OnInitialize has
		// created the scroller and provider, or when m_Initialized is off.
		if (inf == null || m_DataProvider == null || m_Scroller == null || !m_Initialized)
		{
			Close(true);
			return;
		}
		m_AllPurchased = false;
		m_ShopStuffInUse = shopStuff;
		// Saved for OnVisible, which runs afterwards and looks the product up again by this index
		// and type.
		m_mainBundleIndex = pil.GetRawIndex(inf);
		m_mainBundleType = inf.ProductType;
		m_ToLoad = null;
		// Drops the pages built for the previously shown product before AboutProduct fills in new
		// data.
		m_DataProvider.DestroyPages();
		AboutProduct(inf);
		m_CaptionLabel.TextID = inf.DisplayNameId;
		m_MainText.TextID = inf.DescriptionId;
		ModelInfo modelInfo = inf as ModelInfo;
		
        // Only ModelInfo products carry an ASIN. Every other product type leaves the button action
        // with an empty id.
        m_AmazonButtonAction.AmazonProductID = modelInfo != null ? modelInfo.AmazonASIN : string.Empty;
		// Maps the product type to a header text id: Model 4030, Bargain 4031, Paint 4032, Sticker
		// 4033, any other type 0.
		m_MainLabel.TextID = ((inf.ProductType == E_ProductType.Model) ? 4030 : ((inf.ProductType == E_ProductType.Bargain) ? 4031 : ((inf.ProductType == E_ProductType.Paint) ? 4032 : ((inf.ProductType != E_ProductType.Sticker) ? 0 : 4033))));

		// Each time these two paint sets are shown, a PlayerPrefs flag under their package name is
		// set to 1. They match none of the name groups below, so the final else gives them text
		// 4003 and ispay true.
		if (inf.PackageName.Equals("paintSet_Luxury"))
		{
			
			PlayerPrefs.SetInt(inf.PackageName, 1);
		}

		if (inf.PackageName.Equals("paintSet_Classic"))
		{
			
			PlayerPrefs.SetInt(inf.PackageName,1);
		}
			// This if stands on its own, not in the else-if chain below. These two packages get
			// both flags set (name and name + "1"), and because they also match none of the later
			// groups, the chain's final else runs for them as well.
			if (inf.PackageName.Equals("DodgeViper_prefab")
			|| inf.PackageName.Equals("AlternateRotation"))

		{
			m_Price.TextID = 4003;
			PlayerPrefs.SetInt(inf.PackageName, 1);
			PlayerPrefs.SetInt(GuiViewPopupProductBase<T>.infs.PackageName + "1", 1);
			if (m_Price.TextID == 0)
			{
				m_AcceptButtonBase.IsVisible = false;
				m_OwnedLabel.IsVisible = true;
			}
			else
			{
				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = true;
				m_AcceptButtonBase.Released = OnAcceptReleased;
			}
		}
		// Basic paint and basic sticker sets are flagged as owned whenever shown and put on the
		// owned path with text 4003.
		if (inf.PackageName.Equals("paintSet_Basic")
			|| inf.PackageName.Equals("stickerSet_BasicShapes"))
		{
			m_Price.TextID = 4003;
			PlayerPrefs.SetInt(inf.PackageName, 1);
	
			if (m_Price.TextID == 0)
			{
				m_AcceptButtonBase.IsVisible = false;
				m_OwnedLabel.IsVisible = true;
			}
			else
			{
				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = true;
				m_AcceptButtonBase.Released = OnAcceptReleased;
			}
		}
		else if (inf.PackageName.Equals("MirrorPolishingMachine")
			|| inf.PackageName.Equals("DinoTriceratops")
			|| inf.PackageName.Equals("Camel_airplane")
			|| inf.PackageName.Equals("Excavator")
			|| inf.PackageName.Equals("ReciprocatingMotion")
			|| inf.PackageName.Equals("ScaniaCrane")
			|| inf.PackageName.Equals("LanternSystem")
			|| inf.PackageName.Equals("Hammer")
			|| inf.PackageName.Equals("MirrorGrinding")
			|| inf.PackageName.Equals("Stirling"))
		{
			// Gated models of the first model group (price 8014). These are checked against
			// showV2. MirrorPolishingMachine, DinoTriceratops and Excavator reach the ungated else
			// at the end of this group.
			if(inf.PackageName.Equals("LanternSystem")
			   || inf.PackageName.Equals("ReciprocatingMotion")
			   || inf.PackageName.Equals("LanternSystem")
			   || inf.PackageName.Equals("Camel_airplane"))
			{
				// With the version flag not 1, the price shows 8064 and the button has no handler.
				// Button visibility and ispay keep whatever an earlier call left there.
				if(PlayerPrefs.GetInt("showV2")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					// Package flag not yet 1: purchase mode. ispay false sends the next accept
					// press to Plugin_Miririo.Buy with this group's tier label.
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8014;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "标准模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						// Owned. The second flag (package name + "1") picks the text: 4003 when it
						// is 1, 4002 otherwise. OnAcceptReleased reads the same flag to choose
						// between downloading the model and calling AcceptHit.
						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("Hammer") 
			        || inf.PackageName.Equals("MirrorGrinding"))
			{
				// Same three-way logic as above, gated on showV4 for Hammer and MirrorGrinding.
				if(PlayerPrefs.GetInt("showV4")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8014;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "标准模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("ScaniaCrane"))
			{
				// ScaniaCrane uses the showV5 gate, otherwise the same as the other first-group
				// models.
				if(PlayerPrefs.GetInt("showV5")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8014;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "标准模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("Stirling"))
			{
				// Stirling uses the showV6 gate.
				if(PlayerPrefs.GetInt("showV6")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8014;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "标准模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else
			{
				// Ungated first-group models: only the package flag and the second flag decide
				// purchase or owned mode.
				if ( PlayerPrefs.GetInt (inf.PackageName) != 1) {
					m_Price.TextID = 8014;
					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = false;
					buyModel = "标准模型";
					m_AcceptButtonBase.Released = OnAcceptReleased;
				} else {

					if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
						m_Price.TextID = 4003;
					} else {
						m_Price.TextID = 4002;
					
					}

					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = true;
					m_AcceptButtonBase.Released = OnAcceptReleased;
				
				}
			}
		}
		else if (inf.PackageName.Equals("Ballista")
			|| inf.PackageName.Equals("Colt1911")
			|| inf.PackageName.Equals("Garbage_truck")
			|| inf.PackageName.Equals("FordT")
			|| inf.PackageName.Equals("ScaniaFire")
			|| inf.PackageName.Equals("Trevithick")
			|| inf.PackageName.Equals("Turtle")
			|| inf.PackageName.Equals("DinoStegosaurus")
			|| inf.PackageName.Equals("Drill")
			|| inf.PackageName.Equals("PaddleBoat")
			|| inf.PackageName.Equals("CatapultL1"))
		{
			// Second model group (price 8015, its own tier label). DinoStegosaurus, Trevithick and
			// Turtle are gated on showV2, and Drill reaches the ungated else.
			if (inf.PackageName.Equals("DinoStegosaurus")
				|| inf.PackageName.Equals("Trevithick")
				|| inf.PackageName.Equals("Turtle"))
			{
				if(PlayerPrefs.GetInt("showV2")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8015;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "中型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if (inf.PackageName.Equals("Colt1911")
			         || inf.PackageName.Equals("PaddleBoat")
			         || inf.PackageName.Equals("CatapultL1")
			         || inf.PackageName.Equals("CatapultL1")
			         || inf.PackageName.Equals("Garbage_truck"))
			{
				// Second-group models gated on showV3.
				if(PlayerPrefs.GetInt("showV3")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8015;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "中型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if (inf.PackageName.Equals("FordT"))
			{
				// FordT is gated on showV4.
				if(PlayerPrefs.GetInt("showV4")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8015;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "中型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if (inf.PackageName.Equals("Ballista")
			         || inf.PackageName.Equals("ScaniaFire"))
			{
				// Ballista and ScaniaFire are gated on showV6.
				if(PlayerPrefs.GetInt("showV6")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8015;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "中型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else
			{
				// Ungated second-group model (Drill): purchase when the package flag is unset,
				// otherwise owned.
				if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
					m_Price.TextID = 8015;
					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = false;
					buyModel = "中型模型";
					m_AcceptButtonBase.Released = OnAcceptReleased;
				} else {

					if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
						m_Price.TextID = 4003;
					} else {
						m_Price.TextID = 4002;
					
					}

					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = true;
					m_AcceptButtonBase.Released = OnAcceptReleased;
				
				}
			}
		}
		else if (inf.PackageName.Equals("PillarLifter")
			|| inf.PackageName.Equals("M4A1")
			|| inf.PackageName.Equals("SW_53")
			|| inf.PackageName.Equals("Chopper")
			|| inf.PackageName.Equals("WaterSaw")
			|| inf.PackageName.Equals("Catapult")
			|| inf.PackageName.Equals("Curiosity"))
		{
			// Third model group (price 8018). Unlike the other groups, the owned case here always
			// shows text 4003 and does not read the second flag. OnAcceptReleased still reads that
			// flag when the button is pressed.
			if(inf.PackageName.Equals("Chopper"))
			{
				// Chopper is gated on showV2.
				if(PlayerPrefs.GetInt("showV2")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8018;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "大型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						m_Price.TextID = 4003;

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("Curiosity"))
			{
				// Curiosity is gated on showV4.
				if(PlayerPrefs.GetInt("showV4")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8018;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "大型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						m_Price.TextID = 4003;

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("Catapult"))
			{
				// Catapult is gated on showV7.
				if(PlayerPrefs.GetInt("showV7")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8018;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "大型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						m_Price.TextID = 4003;

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else
			{
				// Ungated third-group models: PillarLifter, M4A1, SW_53 and WaterSaw.
				if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
					m_Price.TextID = 8018;
					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = false;
					buyModel = "大型模型";
					m_AcceptButtonBase.Released = OnAcceptReleased;
				} else {

					m_Price.TextID = 4003;

					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = true;
					m_AcceptButtonBase.Released = OnAcceptReleased;
				
				}
			}

		}
		else if (inf.PackageName.Equals("Fokker")
			|| inf.PackageName.Equals("BeamEngine")
			|| inf.PackageName.Equals("Bismarck")
			|| inf.PackageName.Equals("SpaceStationMir")
			|| inf.PackageName.Equals("Titanic")
			|| inf.PackageName.Equals("ClassicCar")
			|| inf.PackageName.Equals("Chopper2")
			|| inf.PackageName.Equals("DinoTyranosaurus2"))
		{
			// Fourth model group (price 8020). ClassicCar and Fokker are gated on showV3.
			// DinoTyranosaurus2 reaches the ungated else.
			if (inf.PackageName.Equals("ClassicCar")
				|| inf.PackageName.Equals("Fokker"))
			{
				if(PlayerPrefs.GetInt("showV3")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "旗舰型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if ( inf.PackageName.Equals("Chopper2")
				|| inf.PackageName.Equals("BeamEngine")
				|| inf.PackageName.Equals("Bismarck"))
			{
				// Chopper2, BeamEngine and Bismarck are gated on showV5.
				if(PlayerPrefs.GetInt("showV5")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "旗舰型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("SpaceStationMir"))
			{
				// SpaceStationMir is gated on showV6.
				if(PlayerPrefs.GetInt("showV6")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "旗舰型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else if(inf.PackageName.Equals("Titanic"))
			{
				// Titanic is gated on showV7.
				if(PlayerPrefs.GetInt("showV7")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "旗舰型模型";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {

						if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
							m_Price.TextID = 4003;
						} else {
							m_Price.TextID = 4002;
						
						}

						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = true;
						m_AcceptButtonBase.Released = OnAcceptReleased;
					
					}
				}
			}
			else
			{
				// Ungated fourth-group model: purchase or owned using the same two flags.
				if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
					m_Price.TextID = 8020;
					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = false;
					buyModel = "旗舰型模型";
					m_AcceptButtonBase.Released = OnAcceptReleased;
				} else {

					if (PlayerPrefs.GetInt (inf.PackageName + "1") == 1) {
						m_Price.TextID = 4003;
					} else {
						m_Price.TextID = 4002;
					
					}

					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = true;
					m_AcceptButtonBase.Released = OnAcceptReleased;
				
				}
			}
		}
		else if (inf.PackageName.Equals("paintSet_BritishAircraft")
			|| inf.PackageName.Equals("paintSet_GermanAircraft")
			|| inf.PackageName.Equals("paintSet_GermanArmor")
			|| inf.PackageName.Equals("paintSet_Medieval")
			|| inf.PackageName.Equals("paintSet_ModernCars")
			|| inf.PackageName.Equals("paintSet_Nature")
			|| inf.PackageName.Equals("paintSet_TraditionalOil"))
		{
			

			// Paint sets have no version gate. Unowned sets show text 8014 in purchase mode, and
			// owned sets show text 8038 with ispay true.
			if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
				m_Price.TextID = 8014;
				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = false;
				buyModel = "颜料";
				m_AcceptButtonBase.Released = OnAcceptReleased;
			} else {
				m_Price.TextID = 8038;
			

				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = true;
				m_AcceptButtonBase.Released = OnAcceptReleased;
			
			}
		}
		else if (inf.PackageName.Equals("stickerSet_Bikers01")
			|| inf.PackageName.Equals("stickerSet_Camouflage01")
			|| inf.PackageName.Equals("stickerSet_Dinosaurs01")
			|| inf.PackageName.Equals("stickerSet_Letters")
			|| inf.PackageName.Equals("stickerSet_Luftwaffe01")
			|| inf.PackageName.Equals("stickerSet_Numbers")
			|| inf.PackageName.Equals("stickerSet_Racing01")
			|| inf.PackageName.Equals("stickerSet_Racing02")
			|| inf.PackageName.Equals("stickerSet_Racing03")
			|| inf.PackageName.Equals("stickerSet_RAF01")
			|| inf.PackageName.Equals("stickerSet_Wehrmacht01")
			|| inf.PackageName.Equals("stickerSet_Wehrmacht02"))
		{
			// First sticker group: 8015 while unowned, 8038 once the package flag is 1.
			if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
				m_Price.TextID = 8015;
				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = false;
				buyModel = "精美贴纸";
				m_AcceptButtonBase.Released = OnAcceptReleased;
			} else {
				m_Price.TextID = 8038;
			

				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = true;
				m_AcceptButtonBase.Released = OnAcceptReleased;
			
			}
		}
		else if (inf.PackageName.Equals("stickerSet_Damage01")
			|| inf.PackageName.Equals("stickerSet_DirtAndRust01")
			|| inf.PackageName.Equals("stickerSet_ExtendedShapes01")
			|| inf.PackageName.Equals("stickerSet_ForgedDetails01")
			|| inf.PackageName.Equals("stickerSet_Gradients01")
			|| inf.PackageName.Equals("stickerSet_Luftwaffe_Hartmann")
			|| inf.PackageName.Equals("stickerSet_Ornaments01"))
		{
			// Second sticker group: 8091 while unowned, 8038 once owned.
			if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
				m_Price.TextID = 8091;
				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = false;
				buyModel = "豪华贴纸";
				m_AcceptButtonBase.Released = OnAcceptReleased;
			} else {
				m_Price.TextID = 8038;
			

				m_AcceptButtonBase.IsVisible = true;
				m_OwnedLabel.IsVisible = false;
				ispay = true;
				m_AcceptButtonBase.Released = OnAcceptReleased;
			
			}
		}

		else if (inf.PackageName.Equals("bargain_DaVinci01")
		         	|| inf.PackageName.Equals("bargain_Kids01")
		         || inf.PackageName.Equals("bargain_Engines01")
		         || inf.PackageName.Equals("bargain_BornToRide")
		         || inf.PackageName.Equals("bargain_Guns01")
		         || inf.PackageName.Equals("bargain_Prehistoric01")
		         || inf.PackageName.Equals("bargain_DaVinci02")
		         || inf.PackageName.Equals("bargain_DaVinci03"))
		{
			// Bargain bundles (price 8020). An owned bundle hides the accept button and shows the
			// Owned label, instead of keeping the button on the ispay path like models do.
			// BornToRide and Engines01 are gated on showV2.
			if(inf.PackageName.Equals("bargain_BornToRide")
			   || inf.PackageName.Equals("bargain_Engines01"))
			{
				if(PlayerPrefs.GetInt("showV2")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "模型套装";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {
						
							// Released and ispay are not touched here. The button is just hidden,
							// so it cannot be pressed.
							m_AcceptButtonBase.IsVisible = false;
							m_OwnedLabel.IsVisible = true;
					
					}
				}
			}
			else if(inf.PackageName.Equals("bargain_DaVinci02"))
			{
				// bargain_DaVinci02 is gated on showV4.
				if(PlayerPrefs.GetInt("showV4")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "模型套装";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {
						
						m_AcceptButtonBase.IsVisible = false;
						m_OwnedLabel.IsVisible = true;
					
					}
				}
			}
			else if(inf.PackageName.Equals("bargain_DaVinci03"))
			{
				// bargain_DaVinci03 is gated on showV5.
				if(PlayerPrefs.GetInt("showV5")!=1)
				{
					m_Price.TextID = 8064;
					m_AcceptButtonBase.Released = null;
				}
				else
				{
					if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
						m_Price.TextID = 8020;
						m_AcceptButtonBase.IsVisible = true;
						m_OwnedLabel.IsVisible = false;
						ispay = false;
						buyModel = "模型套装";
						m_AcceptButtonBase.Released = OnAcceptReleased;
					} else {
						
						m_AcceptButtonBase.IsVisible = false;
						m_OwnedLabel.IsVisible = true;
					
					}
				}
			}
			else
			{
				// Ungated bargains (DaVinci01, Kids01, Guns01, Prehistoric01).
				if (PlayerPrefs.GetInt (inf.PackageName) != 1) {
					m_Price.TextID = 8020;
					m_AcceptButtonBase.IsVisible = true;
					m_OwnedLabel.IsVisible = false;
					ispay = false;
					buyModel = "模型套装";
					m_AcceptButtonBase.Released = OnAcceptReleased;
				} else {
					
					m_AcceptButtonBase.IsVisible = false;
					m_OwnedLabel.IsVisible = true;
				
				}
			}
		}
		else 
		{

			// Any package not named above, including the ones flagged at the top of this method,
			// ends here: text 4003, accept button visible, ispay true.
			m_Price.TextID = 4003;
			m_AcceptButtonBase.IsVisible = true;
			m_OwnedLabel.IsVisible = false;
			ispay = true;
			m_AcceptButtonBase.Released = OnAcceptReleased;
		}
		// Products with a voucher have their reward marked as seen once their detail popup is
		// filled.
		if (inf != null && inf.HasVoucher)
		{
			SingletonMonoBehaviourPersistent<VoucherManager>.Instance.RewardSeen(inf.PackageName);
		}
	}

	/// <summary>
	/// Finds every child widget by path, connects the scroller to this view as its data provider,
	/// builds the three slot arrays, sets one shared placeholder material on every slot image,
	/// creates the product data provider and subscribes to the box-art loader. OnDeinitialize
	/// undoes each subscription.
	/// </summary>
	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_Scroller = GetChild<GuiScroller>("/GroupBox");
		m_Scroller.DataProvider = this;
		m_Scroller.ItemChanged += OnItemChanged;
		// Starts with selection -1. OnVisible resets it to -1 again on every showing.
		m_Scroller.Selection = -1;
		m_CaptionLabel = GetChild<GuiText>("/CaptionLabel");
		m_Price = GetChild<GuiText>("/ModelInfo/AcceptButton/Price");
		m_SimilarMainLabel = GetChild<GuiText>("/GroupSimilarProducts/Label");
		m_AmazonLabel = GetChild<GuiText>("/AmazonButton/Label");
		m_MainLabel = GetChild<GuiText>("/ModelInfo/Label");
		m_MainText = GetChild<GuiText>("/ModelInfo/TextLabel");
		m_PartsLabel = GetChild<GuiText>("/ModelInfo/PartsLabel");
		m_PartsCount = GetChild<GuiText>("/ModelInfo/PartsCount");
		m_AmazonButton = GetChild<GuiButton>("/AmazonButton");
		m_AcceptButtonBase = GetChild<GuiButton>("/ModelInfo/AcceptButton");
		// The slot arrays are filled back to front: num starts at 3 and each --num yields 2, 1,
		// then 0, so Product_2 goes to index 2 and Product_0 to index 0.
		int num;
		m_SimilarSubButtons = new GuiButton[num = 3];
		m_SimilarSubButtons[--num] = GetChild<GuiButton>("/GroupSimilarProducts/Product_2/Box/Button");
		m_SimilarSubButtons[--num] = GetChild<GuiButton>("/GroupSimilarProducts/Product_1/Box/Button");
		m_SimilarSubButtons[--num] = GetChild<GuiButton>("/GroupSimilarProducts/Product_0/Box/Button");
		num = 3;
		// Each handler passes a fixed slot number that matches its array position, so
		// OnSimilarButton can index m_Similars and the slot arrays directly.
		m_SimilarSubButtons[--num].Released = delegate(GuiButton button)
		{
			OnSimilarButton(button, 2);
		};
		m_SimilarSubButtons[--num].Released = delegate(GuiButton button)
		{
			OnSimilarButton(button, 1);
		};
		m_SimilarSubButtons[--num].Released = delegate(GuiButton button)
		{
			OnSimilarButton(button, 0);
		};
		m_SimilarMainGroup = GetChild<GuiGroup>("/GroupSimilarProducts");
		m_SimilarSubGroups = new GuiGroup[num = 3];
		m_SimilarSubGroups[--num] = GetChild<GuiGroup>("/GroupSimilarProducts/Product_2");
		m_SimilarSubGroups[--num] = GetChild<GuiGroup>("/GroupSimilarProducts/Product_1");
		m_SimilarSubGroups[--num] = GetChild<GuiGroup>("/GroupSimilarProducts/Product_0");
		num = 3;
		m_SimilarSubImagesModel = new GuiImage[num = 3];
		m_SimilarSubImagesModel[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_2/Box/ModelImage");
		// The placeholder is read from Product_2's model image before any slot image is
		// reassigned. Every model and sticker image then gets this same instance, so the reference
		// checks in OnUpdate and DestroyMaterial can tell "no art yet" apart from a created
		// material.
		m_BoxArtDefaultMaterial = m_SimilarSubImagesModel[num].Material;
		m_SimilarSubImagesModel[num].Material = m_BoxArtDefaultMaterial;
		m_SimilarSubImagesModel[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_1/Box/ModelImage");
		m_SimilarSubImagesModel[num].Material = m_BoxArtDefaultMaterial;
		m_SimilarSubImagesModel[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_0/Box/ModelImage");
		m_SimilarSubImagesModel[num].Material = m_BoxArtDefaultMaterial;
		num = 3;
		m_SimilarSubImagesNonModel = new GuiImage[num = 3];
		m_SimilarSubImagesNonModel[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_2/Box/StickersImage");
		m_SimilarSubImagesNonModel[num].Material = m_BoxArtDefaultMaterial;
		m_SimilarSubImagesNonModel[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_1/Box/StickersImage");
		m_SimilarSubImagesNonModel[num].Material = m_BoxArtDefaultMaterial;
		m_SimilarSubImagesNonModel[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_0/Box/StickersImage");
		m_SimilarSubImagesNonModel[num].Material = m_BoxArtDefaultMaterial;
		num = 3;
		m_SimilarSubLoadImages = new GuiImage[num = 3];
		m_SimilarSubLoadImages[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_2/Box/LoadingImg");
		m_SimilarSubLoadImages[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_1/Box/LoadingImg");
		m_SimilarSubLoadImages[--num] = GetChild<GuiImage>("/GroupSimilarProducts/Product_0/Box/LoadingImg");
		m_OwnedLabel = GetChild<GuiGroup>("/ModelInfo/Owned");

		// The provider shares the scroller and the placeholder material and shows one product per
		// page.
		m_DataProvider = new GuiListProductProvider<T>();
		m_DataProvider.scroller = m_Scroller;
		m_DataProvider.defaultMaterial = m_BoxArtDefaultMaterial;
		m_DataProvider.itemsPerPage = 1;
		m_AmazonButtonAction = m_AmazonButton.GetComponent<ShopButtonAction>();
		m_Similars = new List<Similars>(3);
		// The loader is a persistent singleton that outlives this view. These handlers must be
		// removed in OnDeinitialize, otherwise the loader's events keep references to this view.
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded += OnBoxArtLoaded;
		SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased += OnArtsCacheWillBeReleased;
	}

	/// <summary>
	/// Clears m_Initialized first so any later ProductData call closes instead of filling. The
	/// loader singleton may already be gone during teardown, hence the null check before
	/// unsubscribing.
	/// </summary>
	protected override void OnDeinitialize()
	{
		m_Initialized = false;
		if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded -= OnBoxArtLoaded;
			SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased -= OnArtsCacheWillBeReleased;
		}
		if (m_DataProvider != null)
		{
			m_DataProvider.Dispose();
		}
		ReleaseMaterials();
		if (m_Scroller != null)
		{
			m_Scroller.DataProvider = null;
			m_Scroller.ItemChanged -= OnItemChanged;
		}
		if (m_AcceptButtonBase != null)
		{
			// Removes OnAcceptReleased from the button. ProductData attaches it with plain
			// assignment, so only that handler is removed here.
			m_AcceptButtonBase.Released -= OnAcceptReleased;
		}
		base.OnDeinitialize();
	}

	/// <summary>
	/// Each frame, feeds the pending load list to the provider. While shop extras are shown, it
	/// asks the loader again for the art of every similar slot whose image still holds the
	/// placeholder, so the requests keep repeating until OnBoxArtLoaded replaces the material.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_DataProvider == null)
		{
			return;
		}
		m_DataProvider.Update(m_ToLoad);
		if (!m_ShopStuffInUse)
		{
			return;
		}
		for (int i = 0; i < m_Similars.Count; i++)
		{
			// The art type decides which image array to check: model images for models, sticker
			// images for everything else. This matches the choice made in OnBoxArtLoaded.
			if (m_Similars[i].artData.type == E_ProductType.Model)
			{
				if (m_SimilarSubImagesModel[i].Material == m_BoxArtDefaultMaterial)
				{
					SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_Similars[i].artData);
				}
			}
			else if (m_SimilarSubImagesNonModel[i].Material == m_BoxArtDefaultMaterial)
			{
				SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_Similars[i].artData);
			}
		}
	}

	/// <summary>
	/// Resets the scroller and hides the Amazon button. Without shop extras, it also hides the
	/// similar group and the parts labels. With them, it picks up to three suggestions and shows a
	/// loading image in each used slot until its art arrives.
	/// </summary>
	protected override void OnVisible()
	{
		base.OnVisible();
		// Close is requested when the product index is not fully loaded, but this method still
		// runs to the end.
		if (!pil.isFullyLoaded)
		{
			Close();
		}
		m_Scroller.StopScrolling();
		m_Scroller.ScrollPosition = 0f;
		m_Scroller.Selection = -1;
		m_AmazonButton.IsVisible = false;
		// Non-shop showings hide the similar group and parts labels, and return before any
		// suggestions are picked.
		if (!m_ShopStuffInUse)
		{
			m_SimilarMainGroup.IsVisible = m_ShopStuffInUse;
			m_SimilarMainLabel.IsVisible = m_ShopStuffInUse;
			m_PartsLabel.IsVisible = false;
			m_PartsCount.IsVisible = false;
			return;
		}
		m_PartsLabel.IsVisible = true;
		m_PartsCount.IsVisible = true;
		List<ProductInfo> productInfo = pil.productInfo;
		// Relies on ProductData having stored the index and type earlier, so ProductData has to
		// run before the view becomes visible.
		ProductInfo ethalon = pil.GetRawItem(m_mainBundleIndex, m_mainBundleType);
		// First choice: same category and same product type. Every pass drops hidden, coming-soon,
		// free, purchased, tutorial and built-in products, products without a ProductId, and the
		// shown product itself.
		List<ProductInfo> products = productInfo.FindAll((ProductInfo item) => item.Visible && !pil.IsComingSoon(item) && !pil.IsFree(item) && !string.IsNullOrEmpty(item.ProductId) && item.Category == ethalon.Category && item.ProductType == ethalon.ProductType && item.ProductId != ethalon.ProductId && !TelrotroUtils.IsTutorialModel(item) && !TelrotroUtils.IsBuiltInProduct(item) && !pil.IsPurchased(item));
		FillInSimilars(ref products);
		// Second pass: same product type in another category. FillInSimilars stops at three
		// entries, so this pass only fills the slots left over. For example, 1 match in the first
		// pass and 5 here give 1 + 2 = 3 suggestions.
		List<ProductInfo> products2 = productInfo.FindAll((ProductInfo item) => item.Visible && !pil.IsComingSoon(item) && !pil.IsFree(item) && !string.IsNullOrEmpty(item.ProductId) && item.Category != ethalon.Category && item.ProductType == ethalon.ProductType && item.ProductId != ethalon.ProductId && !TelrotroUtils.IsTutorialModel(item) && !TelrotroUtils.IsBuiltInProduct(item) && !pil.IsPurchased(item));
		FillInSimilars(ref products2);
		// Last pass: both category and product type differ. It adds entries only if the first two
		// passes found fewer than three.
		List<ProductInfo> products3 = productInfo.FindAll((ProductInfo item) => item.Visible && !pil.IsComingSoon(item) && !pil.IsFree(item) && !string.IsNullOrEmpty(item.ProductId) && item.Category != ethalon.Category && item.ProductType != ethalon.ProductType && item.ProductId != ethalon.ProductId && !TelrotroUtils.IsTutorialModel(item) && !TelrotroUtils.IsBuiltInProduct(item) && !pil.IsPurchased(item));
		FillInSimilars(ref products3);
		// m_Similars is not cleared in this method. It depends on OnHidden or OnClosed having
		// emptied it through DestroyAndRelease, otherwise older entries would take slots first.
		if (m_Similars.Count <= 0)
		{
			m_SimilarMainGroup.IsVisible = false;
			m_SimilarMainLabel.IsVisible = false;
		}
		else
		{
			m_SimilarMainGroup.IsVisible = true;
			m_SimilarMainLabel.IsVisible = true;
			// Used slots start with both real images hidden and the loading image shown.
			// OnBoxArtLoaded reverses this when the art arrives, and OnSimilarButton ignores
			// presses until then.
			for (int num = 0; num < 3; num++)
			{
				if (num < m_Similars.Count)
				{
					m_SimilarSubGroups[num].IsVisible = true;
					m_SimilarSubImagesModel[num].IsVisible = false;
					m_SimilarSubImagesNonModel[num].IsVisible = false;
					m_SimilarSubLoadImages[num].IsVisible = true;
				}
				else
				{
					m_SimilarSubGroups[num].IsVisible = false;
				}
			}
		}
	}

	/// <summary>
	/// Frees pages, slot materials and box-art requests, and hides the Owned label, so the next
	/// showing starts clean.
	/// </summary>
	protected override void OnHidden()
	{
		DestroyAndRelease();
		m_OwnedLabel.IsVisible = false;
		base.OnHidden();
	}

	/// <summary>
	/// Drops the accept callback so a later showing cannot run a callback set for an earlier
	/// product.
	/// </summary>
	protected override void OnClosed()
	{
		AcceptHit = null;
		DestroyAndRelease();
		base.OnClosed();
	}

	/// <summary>
	/// Hides both product popups and opens the full detail popup for a suggested product. The
	/// accept callback builds the model if the product is cached, or shows a shop error otherwise.
	/// It returns false either way, so OnAcceptReleased leaves that popup open.
	/// </summary>
	private void OpenPopupProduct(ProductInfo inf)
	{
		GuiFrontendTelrotro.HideScreen<GuiViewPopupProductBundle>();
		GuiFrontendTelrotro.HideScreen<GuiViewPopupProductStandard>();
		System.Func<bool> hitDelegate = () =>
		{
			if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsInCache(inf))
			{
				if (inf.ProductType == E_ProductType.Model)
				{
					Hub.Instance.TryToBuildModel(inf.PackageName);
				}
				return false;
			}
			GuiFrontendTelrotro.ShowError(E_Error.ShopNotInitializedYet);
			return false;
		};
		GuiFrontendTelrotro.DisplayProductDetailPopup(inf, hitDelegate, true);
	}

	/// <summary>
	/// The loader raises this for every art it finishes. Only arts matching one of this view's
	/// suggestions by index and type get applied, into the image array for their type.
	/// </summary>
	private void OnBoxArtLoaded(int index, E_ProductType type)
	{
		Similars similars = m_Similars.Find((Similars item) => item.artData.index == index && item.artData.type == type);
		if (similars != null)
		{
			if (type == E_ProductType.Model)
			{
				AssignSubMaterial(m_SimilarSubImagesModel, similars);
			}
			else
			{
				AssignSubMaterial(m_SimilarSubImagesNonModel, similars);
			}
		}
	}

	/// <summary>
	/// Destroys the created material on every model and sticker slot image and puts the placeholder
	/// back. After that, OnUpdate requests the art again on the next showing.
	/// </summary>
	private void ReleaseMaterials()
	{
		for (int i = 0; i < m_SimilarSubImagesModel.Length; i++)
		{
			DestroyMaterial(m_SimilarSubImagesModel[i]);
		}
		for (int j = 0; j < m_SimilarSubImagesNonModel.Length; j++)
		{
			DestroyMaterial(m_SimilarSubImagesNonModel[j]);
		}
	}

	/// <summary>
	/// Ignores presses while the slot's loading image is visible, meaning its art has not arrived.
	/// Otherwise it opens the small similar-product popup over the slot's group (the button's
	/// grandparent). If that popup closes with a true result, the full detail popup opens for the
	/// same product.
	/// </summary>
	private void OnSimilarButton(GuiButton btn, int index)
	{
		if (m_Similars.Count <= 0)
		{
			return;
		}
		if (!m_SimilarSubLoadImages[index].IsVisible)
		{
			ProductInfo simProduct = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(m_Similars[index].artData.index, m_Similars[index].artData.type);
			GuiViewPopupSimilarProduct guiViewPopupSimilarProduct = (GuiViewPopupSimilarProduct)GuiFrontendTelrotro.ShowScreen<GuiViewPopupSimilarProduct>();
			guiViewPopupSimilarProduct.MoveTo(btn.Parent.Parent.GuiTransform);
			guiViewPopupSimilarProduct.ProductData(simProduct);
			guiViewPopupSimilarProduct.HasClosed += delegate(bool result)
			{
				if (result)
				{
					OpenPopupProduct(simProduct);
				}
			};
		}
	}

	/// <summary>
	/// Destroys only materials this view created. The shared placeholder is never destroyed, since
	/// every slot image and the data provider still use it.
	/// </summary>
	private void DestroyMaterial(GuiImage img)
	{
		if (!(img == null))
		{
			if (img.Material != m_BoxArtDefaultMaterial)
			{
				Object.Destroy(img.Material);
				img.Material = m_BoxArtDefaultMaterial;
			}
		}
	}

	/// <summary>
	/// Copies the placeholder so the new material keeps its settings, sets the product's loaded box
	/// art as its texture, then swaps the slot from its loading image to the real image. The slot
	/// is sim.mainIdx, which is the order the suggestion was added in.
	/// </summary>
	private void AssignSubMaterial(GuiImage[] imgs, Similars sim)
	{
		imgs[sim.mainIdx].Material = new UnityEngine.Material(m_BoxArtDefaultMaterial);
		imgs[sim.mainIdx].Material.mainTexture = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(sim.artData.index, sim.artData.type).BoxArt;
		m_SimilarSubLoadImages[sim.mainIdx].IsVisible = false;
		imgs[sim.mainIdx].IsVisible = true;
	}

	/// <summary>
	/// Empty handler. OnInitialize subscribes it to the scroller's ItemChanged and OnDeinitialize
	/// unsubscribes it.
	/// </summary>
	private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
	{
	}

	/// <summary>
	/// In purchase mode (ispay false), starts a purchase through Plugin_Miririo.Buy with the tier
	/// label and product from ProductData. In owned mode, a model whose second flag (package name +
	/// "1") is not yet 1 has its bundle named "&lt;package&gt;.unity3d" downloaded, and the method
	/// returns without calling AcceptHit. Once that flag is 1, AcceptHit runs, and the popup closes
	/// only if it returns true.
	/// </summary>
	private void OnAcceptReleased(GuiButton button)
	{
        
		if (!ispay)
		{
            Plugin_Miririo.Buy(GuiViewPopupProductBase<T>.buyModel, GuiViewPopupProductBase<T>.infs, null);
		}
		else
		{
            if (!GuiViewPopupProductBase<T>.infs.PackageName.Equals("DodgeViper_prefab")
			  || !GuiViewPopupProductBase<T>.infs.PackageName.Equals("AlternateRotation"))
		{
			// Example: Fokker with flag "Fokker" = 1 and "Fokker1" unset shows text 4002. Pressing
			// starts DonwLoadModel("Fokker.unity3d") with downModelPN "Fokker1". After "Fokker1"
			// becomes 1, the text is 4003 and a press goes to AcceptHit.
			if (GuiViewPopupProductBase<T>.ispay && PlayerPrefs.GetInt(GuiViewPopupProductBase<T>.infs.PackageName + "1") != 1)
			{
				if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Fokker"))
				{
					impormodel.ipl.DonwLoadModel("Fokker.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("CatapultL1"))
				{

					impormodel.ipl.DonwLoadModel("CatapultL1.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Stirling"))
				{

					impormodel.ipl.DonwLoadModel("Stirling.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Drill"))
				{

					impormodel.ipl.DonwLoadModel("Drill.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Hammer"))
				{

					impormodel.ipl.DonwLoadModel("Hammer.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("LanternSystem"))
				{

					impormodel.ipl.DonwLoadModel("LanternSystem.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("MirrorGrinding"))
				{

					impormodel.ipl.DonwLoadModel("MirrorGrinding.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("MirrorPolishingMachine"))
				{

					impormodel.ipl.DonwLoadModel("MirrorPolishingMachine.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("PaddleBoat"))
				{

					impormodel.ipl.DonwLoadModel("PaddleBoat.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("PillarLifter"))
				{

					impormodel.ipl.DonwLoadModel("PillarLifter.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("ReciprocatingMotion"))
				{

					impormodel.ipl.DonwLoadModel("ReciprocatingMotion.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("WaterSaw"))
				{

					impormodel.ipl.DonwLoadModel("WaterSaw.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("DinoStegosaurus"))
				{

					impormodel.ipl.DonwLoadModel("DinoStegosaurus.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("DinoTriceratops"))
				{

					impormodel.ipl.DonwLoadModel("DinoTriceratops.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("DinoTyranosaurus2"))
				{
					impormodel.ipl.DonwLoadModel("DinoTyranosaurus2.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Camel_airplane"))
				{

					impormodel.ipl.DonwLoadModel("Camel_airplane.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Excavator"))
				{

					impormodel.ipl.DonwLoadModel("Excavator.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Garbage_truck"))
				{

					impormodel.ipl.DonwLoadModel("Garbage_truck.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("ScaniaCrane"))
				{

					impormodel.ipl.DonwLoadModel("ScaniaCrane.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("ScaniaFire"))
				{

					impormodel.ipl.DonwLoadModel("ScaniaFire.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("BeamEngine"))
				{

					impormodel.ipl.DonwLoadModel("BeamEngine.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Trevithick"))
				{

					impormodel.ipl.DonwLoadModel("Trevithick.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Bismarck"))
				{

					impormodel.ipl.DonwLoadModel("Bismarck.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Titanic"))
				{

					impormodel.ipl.DonwLoadModel("Titanic.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Curiosity"))
				{

					impormodel.ipl.DonwLoadModel("Curiosity.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("SpaceStationMir"))
				{

					impormodel.ipl.DonwLoadModel("SpaceStationMir.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Chopper"))
				{

					impormodel.ipl.DonwLoadModel("Chopper.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Chopper2"))
				{

					impormodel.ipl.DonwLoadModel("Chopper2.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("ClassicCar"))
				{

					impormodel.ipl.DonwLoadModel("ClassicCar.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("FordT"))
				{

					impormodel.ipl.DonwLoadModel("FordT.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Ballista"))
				{

					impormodel.ipl.DonwLoadModel("Ballista.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Catapult"))
				{

					impormodel.ipl.DonwLoadModel("Catapult.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Colt1911"))
				{

					impormodel.ipl.DonwLoadModel("Colt1911.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("M4A1"))
				{

					impormodel.ipl.DonwLoadModel("M4A1.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("SW_53"))
				{

					impormodel.ipl.DonwLoadModel("SW_53.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				else if (GuiViewPopupProductBase<T>.infs.PackageName.Equals("Turtle"))
				{

					impormodel.ipl.DonwLoadModel("Turtle.unity3d");
					impormodel.downModelPN = GuiViewPopupProductBase<T>.infs.PackageName + "1";
				}
				// Every package reaching this block returns here, including names with no download
				// branch, so AcceptHit is not called while the second flag is unset.
				return;
			}

		}

			// One-shot callback. It is cleared whatever it returns, so a second press does nothing
			// until a new AcceptHit is assigned.
			bool flag = false;
			if (AcceptHit != null)
			{
				flag = AcceptHit();
			}
			AcceptHit = null;
			if (flag)
			{
				Close();
			}
		}
	}

	/// <summary>
	/// Shared teardown for hide, close and cache release. It destroys pages and slot materials,
	/// tells the loader to delete each suggestion's art, then empties the list. Deletion comes
	/// before Clear because it needs each entry's artData.
	/// </summary>
	private void DestroyAndRelease()
	{
		if (m_DataProvider != null)
		{
			m_DataProvider.DestroyPages();
		}
		ReleaseMaterials();
		if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
		{
			for (int i = 0; i < m_Similars.Count; i++)
			{
				SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DeleteBoxArt(m_Similars[i].artData);
			}
		}
		m_Similars.Clear();
		m_ToLoad = null;
	}

	/// <summary>
	/// The loader is about to free its cached arts, so the slot materials and pages that use them
	/// are torn down first.
	/// </summary>
	private void OnArtsCacheWillBeReleased()
	{
		DestroyAndRelease();
	}

	/// <summary>
	/// Shuffles the candidates and pops from the end until three suggestions exist or the
	/// candidates run out. Each new entry's slot is the list count at the moment it is added (0, 1,
	/// 2). The candidate list is emptied afterwards.
	/// </summary>
	private void FillInSimilars(ref List<ProductInfo> products)
	{
		products.Shuffle();
		while (m_Similars.Count < 3 && products.Count > 0)
		{
			ProductInfo productInfo = products.PopLast();
			m_Similars.Add(new Similars(pil.GetRawIndex(productInfo), productInfo.ProductType, m_Similars.Count));
		}
		products.Clear();
	}

    /// <summary>
    /// Runs the accept-button logic directly, as if the button were pressed, using the static
    /// product and mode from the latest ProductData call.
    /// </summary>
    public void todayRenwu()
    {
        OnAcceptReleased(m_AcceptButtonBase);
    }

    /// <summary>
    /// Reattaches OnAcceptReleased to the accept button, for example after a gated branch in
    /// ProductData set Released to null.
    /// </summary>
    public void getfangfa()
    {
        m_AcceptButtonBase.Released = OnAcceptReleased;
    }

	/// <summary>
	/// Links a box-art key (raw index and product type) to the slot it fills. OnBoxArtLoaded finds
	/// entries by the key, and AssignSubMaterial places the art by mainIdx.
	/// </summary>
	private sealed class Similars
	{
		public BoxArt artData { get; private set; }

		public int mainIdx { get; private set; }

		public Similars(int idx, E_ProductType tp, int mindex)
		{
			artData = new BoxArt(idx, tp);
			mainIdx = mindex;
		}
	}
}

/*
 * Fills a bundle product popup. AboutProduct finds the ProductInfo for each item listed in a
 * BargainInfo through pil, stores the matches in m_ToLoad and asks m_DataProvider for one page per
 * match. It then picks localized text IDs for the models-value, save-value and m_YuShouTaoZhuang
 * labels from the bundle's package name and PlayerPrefs flags. It also shows or hides the two
 * value labels according to purchase state. OnInitialize looks up those labels, and OnVisible
 * hides the inherited parts label and count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public sealed class GuiViewPopupProductBundle : GuiViewPopupProductBase<GuiProductBundleRenderer>
{	
    //----------------------------------------------------------------------------------------------
    #region Private data memebrs
	
	//----------------------------------------------------------------------------------------------
	private const string NAME_MODELS_VALUE = "/ModelInfo/ModelsValue";
	
	//----------------------------------------------------------------------------------------------
	private const string NAME_SAVE_VALUE = "/ModelInfo/SaveValue";
	
	//----------------------------------------------------------------------------------------------
	private const string YUSHOUTAOZHUANG_VALUE = "/ModelInfo/yushoumodel";
	
	//----------------------------------------------------------------------------------------------
	private GuiText m_ModelsValueLabel;

	//----------------------------------------------------------------------------------------------
	private GuiText m_SaveValueLabel;

	/// <summary>
	/// Third label under the ModelInfo group. AboutProduct sets its text ID per bundle, based on
	/// PlayerPrefs flags.
	/// </summary>
	private GuiText m_YuShouTaoZhuang;
	
	#endregion
	
    //----------------------------------------------------------------------------------------------
    #region Unity methods
	
	//----------------------------------------------------------------------------------------------
	private void Start()
	{
		// Enables the GuiButton on this same object at start. The object must carry one, because
		// the GetComponent result is used without a check.
		transform.GetComponent<GuiButton>().IsEnabled = true;
	}

    #endregion
	
    //----------------------------------------------------------------------------------------------
    #region Overriden GuiViewPopupProduct<BundleRenderer> members
	
	//----------------------------------------------------------------------------------------------
	protected override void AboutProduct(ProductInfo inf)
	{
		// Precondition: inf must be a BargainInfo, because bargain is dereferenced on the next
		// line without a null check.
		var bargain = inf as BargainInfo;
		var count = bargain.BargainItemInfo.Count;
		// 20 is only the starting capacity; the list grows if a bundle lists more items.
		var listToLoad = new List<ProductInfo>(20);
		var m = 0f;
		for (int i = 0; i < count; ++i)
		{
			// Each bundle entry names an item type and a package. The raw items of that type are
			// searched for the one whose PackageName matches.
			var bundleList = pil.GetRawItems(bargain.BargainItemInfo[i].ItemType);
			var productInfo = Array.Find(bundleList, item => item.PackageName == bargain.BargainItemInfo[i].PackageName);
			// Entries with no match are dropped, so m_ToLoad can be shorter than BargainItemInfo.
			// For example, 5 entries with one unknown package give 4 products and 4 pages.
			if (productInfo == null)
			{
				continue;
			}
			listToLoad.Add(productInfo);
		}
		// m_ToLoad and the page count have the same length, one page per resolved product. A
		// bundle whose entries all fail to resolve gets an empty array and zero pages.
		m_ToLoad = new ProductInfo[listToLoad.Count];
		m_DataProvider.CreatePages(listToLoad.Count);
		for (int i = 0; i < listToLoad.Count; ++i)
		{
			m_ToLoad[i] = listToLoad[i];
		}
		listToLoad.Clear();

		 // Each package name below sets its own IDs in an independent if. A package name that
		 // matches none of them leaves the labels with whatever IDs they already held.
		 if (inf.PackageName.Equals("bargain_Prehistoric01"))
	    {
         	this.m_ModelsValueLabel.TextID = 8041;
            this.m_SaveValueLabel.TextID = 8042;
            // PlayerPrefs.GetInt returns 0 for a missing key, so an unset flag takes the else
            // branch.
            if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8086;
            }else{
                m_YuShouTaoZhuang.TextID = 8074;
            }
        }
        if (inf.PackageName.Equals("bargain_Guns01"))
        {
            this.m_ModelsValueLabel.TextID = 8043;
            this.m_SaveValueLabel.TextID = 8044;
            if(PlayerPrefs.GetInt("showV3") == 1){
                m_YuShouTaoZhuang.TextID = 8086;
            }else{
                m_YuShouTaoZhuang.TextID = 8075;
            }
        }
        if (inf.PackageName.Equals("bargain_BornToRide"))
        {
            this.m_ModelsValueLabel.TextID = 8045;
            this.m_SaveValueLabel.TextID = 8046;
            if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8076;
                
            }else{
                m_YuShouTaoZhuang.TextID = 8086;

            }
			
            // This check runs after the showV2 branch, so a set showV5 overrides whichever ID that
            // branch chose.
            if(PlayerPrefs.GetInt("showV5") == 1){
                m_YuShouTaoZhuang.TextID = 8086;

            }
        }
        if (inf.PackageName.Equals("bargain_Kids01"))
        {
            this.m_ModelsValueLabel.TextID = 8047;
            this.m_SaveValueLabel.TextID = 8048;
            if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8083;

            }else{
                m_YuShouTaoZhuang.TextID = 8077;

            }

            // Later flag checks win. With showV2 and showV3 both 1 and showV6 0, the label ends on
            // 8085. With showV6 1, it ends on 8086 whatever the other flags are.
            if(PlayerPrefs.GetInt("showV3") == 1){
                m_YuShouTaoZhuang.TextID = 8085;
            }
            if(PlayerPrefs.GetInt("showV6") == 1){
                m_YuShouTaoZhuang.TextID = 8086;
            }
        }
        if (inf.PackageName.Equals("bargain_Engines01"))
        {
            this.m_ModelsValueLabel.TextID = 8049;
            this.m_SaveValueLabel.TextID = 8050;

            if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8078;

            }else{
                m_YuShouTaoZhuang.TextID = 8086;

            }

            if(PlayerPrefs.GetInt("showV5") == 1){
                m_YuShouTaoZhuang.TextID = 8087;
            }
            if(PlayerPrefs.GetInt("showV6") == 1){
                m_YuShouTaoZhuang.TextID = 8086;

            }
        }
        if (inf.PackageName.Equals("bargain_DaVinci01"))
        {
            this.m_ModelsValueLabel.TextID = 8051;
            this.m_SaveValueLabel.TextID = 8052;

            if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8081;
            }else{
                m_YuShouTaoZhuang.TextID = 8073;

            }

            if(PlayerPrefs.GetInt("showV3") == 1){
                m_YuShouTaoZhuang.TextID = 8084;

            }
            if(PlayerPrefs.GetInt("showV4") == 1){
                m_YuShouTaoZhuang.TextID = 8086;

            }
        }
	    // The DaVinci02 and DaVinci03 bundles reuse the same models and save text IDs as
	    // DaVinci01; only the third label's choice differs.
	    if (inf.PackageName.Equals("bargain_DaVinci02"))
        {
            this.m_ModelsValueLabel.TextID = 8051;
            this.m_SaveValueLabel.TextID = 8052;

            if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8086;
            }else{
                m_YuShouTaoZhuang.TextID = 8086;

            }
			
            if(PlayerPrefs.GetInt("showV4") == 1){
                m_YuShouTaoZhuang.TextID = 8079;

            }
            if(PlayerPrefs.GetInt("showV6") == 1){
                m_YuShouTaoZhuang.TextID = 8086;

            }
        }
        if (inf.PackageName.Equals("bargain_DaVinci03"))
        {
            this.m_ModelsValueLabel.TextID = 8051;
            this.m_SaveValueLabel.TextID = 8052;
			if(PlayerPrefs.GetInt("showV2") == 1){
                m_YuShouTaoZhuang.TextID = 8086;

            }else{
                m_YuShouTaoZhuang.TextID = 8086;

            }

            if(PlayerPrefs.GetInt("showV5") == 1){
                m_YuShouTaoZhuang.TextID = 8080;

            }
            if(PlayerPrefs.GetInt("showV7") == 1){
                m_YuShouTaoZhuang.TextID = 8086;

            }
        }

		// Owned, free or coming-soon products always show both value labels. Only for a product
		// still on sale does ownership of the bundle's contents decide.
		if (pil.IsPurchased(inf) || pil.IsFree(inf) || pil.IsComingSoon(inf))
		{
			m_ModelsValueLabel.IsVisible = true;
			m_SaveValueLabel.IsVisible = true;
		}
		else
		{
			// The result is kept in the inherited m_AllPurchased field. When every item in the
			// bundle is already owned, both value labels are hidden.
			m_AllPurchased = pil.AllInBundlePurchased(bargain);
			if (m_AllPurchased)
			{
				m_ModelsValueLabel.IsVisible = false;
				m_SaveValueLabel.IsVisible = false;
			}
			else
			{
				m_ModelsValueLabel.IsVisible = true;
				m_SaveValueLabel.IsVisible = true;
			}
			// m is never changed above, so it stays 0 and the localized texts set above are kept.
			if (m > 0f)
			{
				m_ModelsValueLabel.Text = TextDatabase.Localize[4004] + " " + (m >= 0f ? m.ToString("#.##") : string.Empty);
				m_SaveValueLabel.Text = string.Empty;
			}
		}
	}
	
	//----------------------------------------------------------------------------------------------
	protected override void OnVisible()
	{
		base.OnVisible();
		// AboutProduct here never fills the inherited parts label and count, so they are hidden
		// each time the view is shown, after the base has run.
		m_PartsLabel.IsVisible = false;
		m_PartsCount.IsVisible = false;
	}
	
    // Called by unity after Awake
    //
    protected override void OnInitialize()
    {
        base.OnInitialize();
		// AboutProduct writes to these three labels, so this lookup has to run before it.
		m_ModelsValueLabel = GetChild<GuiText>(NAME_MODELS_VALUE);
		m_SaveValueLabel = GetChild<GuiText>(NAME_SAVE_VALUE);
		m_YuShouTaoZhuang=GetChild<GuiText>(YUSHOUTAOZHUANG_VALUE);
        m_Initialized = true;
    }
    #endregion
}

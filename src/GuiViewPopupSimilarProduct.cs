/*
 * Yes/no popup that describes a related product. ProductData fills the description and name from
 * the ProductInfo's text IDs, blanks the price, and picks the accept button's label according to
 * product type. MoveTo slides the popup horizontally to line up with a given transform.
 * OnInitialize binds the labels by path and makes the close button close the view, and
 * OnHandleEvent passes events to GuiUtility.TryCloseViewOnTap with the /SimilarPopup element.
 */
using UnityEngine;

public sealed class GuiViewPopupSimilarProduct : GuiViewPopupYesNo
{
	//------------------------------------------------------------------
    #region Private data members
	
	//------------------------------------------------------------------
	private const string NAME_BASE = "/SimilarPopup";
	
	//------------------------------------------------------------------
	private const string NAME_TEXT_LABEL = "/SimilarPopup/TextLabel";
	
	//------------------------------------------------------------------
	private const string NAME_PRICE = "/SimilarPopup/Price";
	
	//------------------------------------------------------------------
	private const string NAME_MAIN = "/SimilarPopup/Name";
	
	//------------------------------------------------------------------
	private const string NAME_BT_LABEL = "/SimilarPopup/AcceptButton/Label";

	//------------------------------------------------------------------
	private GuiButton m_ButtonClose;

    //------------------------------------------------------------------
    private GuiText m_TextLabel;

    //------------------------------------------------------------------
    private GuiText m_TextPrice;
	
	//------------------------------------------------------------------
	private GuiText m_TextName;

    //------------------------------------------------------------------
    private GuiText m_ButtonLabel;
    #endregion
	//------------------------------------------------------------------
	#region Public methods
	
	//------------------------------------------------------------------
	public void ProductData(ProductInfo inf)
	{
        // The labels written here are bound in OnInitialize, so that must have run first.
        m_TextLabel.TextID = inf.DescriptionId;
        m_TextName.TextID = inf.DisplayNameId;
        m_TextPrice.Text = string.Empty;
        m_ButtonLabel.TextID = CheckProductTypeToLocalize(inf.ProductType);
	}
	//------------------------------------------------------------------
	public void MoveTo(GuiTransform t)
	{
		GuiTransform r = Root.GuiTransform;
		// Only the horizontal centre changes. For example, if t's rect is centred at x 400, the
		// popup's root is centred at x 400 at its current height.
		r.MoveCenterTo(t.LocalPosition.center.x, r.LocalPosition.center.y);
	}
	
	#endregion
	//------------------------------------------------------------------
    #region Overriden GuiView methods
    // Called by unity after Awake
    //
    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_TextLabel = GetChild<GuiText>(NAME_TEXT_LABEL);
        m_TextPrice = GetChild<GuiText>(NAME_PRICE);
		m_TextName = GetChild<GuiText>(NAME_MAIN);
        m_ButtonLabel = GetChild<GuiText>(NAME_BT_LABEL);
		// CLOSE_BUTTON comes from the base class, and releasing that button closes this view.
		m_ButtonClose = GetChild<GuiButton>(CLOSE_BUTTON);
        m_ButtonClose.Released = (GuiButton button) => Close();
    }

    // Called by unity before destroy
    //
    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    // Called by unity from base.Update when this.Visible
    //
    protected override void OnHandleEvent()
    {
        base.OnHandleEvent();
        GuiUtility.TryCloseViewOnTap(this, NAME_BASE, true);
    }
    #endregion
	//------------------------------------------------------------------
	#region private methods
	private int CheckProductTypeToLocalize(E_ProductType type)
	{
		// Model, Bargain, Paint and Sticker each have their own accept label text; any other type
		// returns 0.
		switch(type)
        {
            case E_ProductType.Model:
				return  4150;
			case E_ProductType.Bargain:
				return 4152;
            case E_ProductType.Paint:
                return 4151;
            case E_ProductType.Sticker:
                return 4153;
            default:
			    return 0;
        }
	}
	#endregion
}

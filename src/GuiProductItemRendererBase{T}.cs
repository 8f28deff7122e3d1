/*
 * Generic page renderer that fills a fixed set of slots, each driven by a T item, with the
 * products of the current page. OnInitialize copies a default material from slot 0, finds the
 * scroller on the parent, and builds m_ActualPage by cloning the "ModelSmall_N" prototypes. OnData
 * maps page slots onto the filtered product list. It hides slots past the end, shows a loading
 * image when art is missing, and otherwise shows the model or other image and calls OnItemData so
 * subclasses can set item status. DataChanged invalidates every item, and OnClearData puts every
 * slot back to its loading image.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * A universal class to process specific renderer classes
 */
public abstract class GuiProductItemRendererBase<T> : GuiProductItemRendererBase where T : GuiProductInfoBase, new()
{
    #region CONST

    private const string MODEL_SMALL = "ModelSmall_";
    private const string MODEL_FEATURE = "Box/Bottom/LGroup/Bottom/Feature{0}/Text";
    /// <summary>
    /// Suffix added to a prototype's name to name its clone. A clone that already exists is reused
    /// instead of being cloned again.
    /// </summary>
    private const string INSTANCE_IDENT = " (Instance)";

    #endregion //CONST

	#region MEMBERS

    /// <summary>
    /// List of actual objects derrived from GuiProductInfoBase<T> class
    /// </summary>
    protected List<T>  m_ActualPage;
    /// <summary>
    /// Default material
    /// </summary>
    protected Material m_DefaultMaterial;
    /// <summary>
    /// This class scroller
    /// </summary>
    private GuiScrollingList m_Scroller;
	
	#endregion //MEMBERS
	
	#region PROPERTY
	
	public GuiScrollingList scroller {
        get
        { return m_Scroller; }
    }
	
	#endregion //PROPERTY

	#region OVERWRITE
	
	protected override void OnClearData()
    { DisplayLoadImages(); }
	
	/// <summary>
    /// Create list of nested items
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Copies the material of slot 0's "Box/ModelImage" into a new Material. The renderer owns
        // this copy and destroys it in OnDeinitialize.
        m_DefaultMaterial = new Material(GetChild<GuiImage>("/" + MODEL_SMALL + 0 + "/Box/ModelImage", true).Material);

        //Find scroller
        m_Scroller = this.Parent.gameObject.GetComponent<GuiScroller>();

        // The list and m_Scroller must exist before PrepareGuiProductInfo, because it adds items
        // and passes the scroller and default material to each item's Init.
        m_ActualPage = new List<T>();
        //Find predefined prototypes
        PrepareGuiProductInfo();
    }
	
    /// <summary>
    /// Destroy list of nested items
    /// </summary>
    protected override void OnDeinitialize()
    {
        // The bool cast uses Unity's test for null or destroyed objects.
        if ((bool)m_DefaultMaterial)
        {
            GameObject.Destroy(m_DefaultMaterial);
            m_DefaultMaterial = null;
        }
        //No 'Destroy' needed only 'Deinitialize' should be called
        m_ActualPage = null;
        m_Scroller = null;
        base.OnDeinitialize();
    }

    /// <summary>
    /// Callback of 'data' method.
    /// </summary>
    protected virtual void OnItemData(ProductInfo pinfo, int index, bool shop = true)
    {
        // Shows the new badge when one exists, passing the shop flag to IsNew. Subclasses call
        // this first and then set status.
        if (m_ActualPage[index].m_NewBadge != null)
        {
            m_ActualPage[index].m_NewBadge.IsVisible = ProductIndexLoader.Instance.IsNew(pinfo, shop);
        }
    }

    protected sealed override void OnData()
    {
        // Does nothing until both the data and the slot list exist.
        if (data == null || m_ActualPage == null) { return; }

        ProductInfo[] models = ProductIndexLoader.Instance.GetFilteredItems(E_ProductType.None);
        if (models == null) { return; }

        // Example: ItemIndex 2 and itemsPerPage 4 give first = 8, so slot 1 shows product 9. With
        // 9 products, slots 2 and 3 are hidden.
        int first = ItemIndex * itemsPerPage;
        int index = 0;
        for (int i = 0; i < itemsPerPage; ++i)
        {
            index = first + i;
            if (index < models.Length)
            {
                // Init 
                if (!m_ActualPage[i].m_Group.IsVisible)
                {
                    m_ActualPage[i].m_Group.IsVisible = true;
                }
                // data.m_Arts is indexed by slot, not by product. A null entry leaves the slot
                // loading and skips OnItemData.
                if (data.m_Arts[i] == null)
                {
                    DisplayLoadImage(i);
                }
                else
                {
                    // Type and index are copied before OnItemData, because subclasses pass them to
                    // IsInCache.
                    m_ActualPage[i].m_Type = data.m_Arts[i].type;
                    m_ActualPage[i].m_ItemIndex = data.m_Arts[i].index;
                    OnItemData(models[index], i, true);
                    
                    // Missing box art falls back to the loading image even though OnItemData has
                    // already run. Subclasses set the None status in that case.
                    if (models[index].BoxArt != null)
                    {
                        if (models[index].ProductType == E_ProductType.Model)
                        {
                            DisplayModelImage(i);
                        }
                        else
                        {
                            DisplayNonModelImage(i);
                        }
                    }
                    else
                    {
                        DisplayLoadImage(i);
                    }
                }
            }
            else
            {
                m_ActualPage[i].m_Group.IsVisible = false;
            }
        }
    }
	
	
	/// <summary>
	/// Invalidate is called on every item, not only the visible ones.
	/// </summary>
	protected sealed override void DataChanged()
    {
        if (m_ActualPage != null)
        {
            for (int i = 0; i < m_ActualPage.Count; ++i)
            {
                m_ActualPage[i].Invalidate();
            }
        }
    }
	
	#endregion //OVERWRITE
	
	#region METHODS
	
	private void DisplayLoadImages()
    {
        if (m_ActualPage != null)
        {
            for (int i = 0; i < m_ActualPage.Count; ++i)
            {
                DisplayLoadImage(i);
            }
        }
    }

	
    /// <summary>
    /// This method uses to prepare GuiProductInfo nested items props to access later.
    /// Use starring model ('ModelSmall_' at the time) to create derived available items
    /// </summary>
    private void PrepareGuiProductInfo()
    {
        // Walks N = 0, 1, 2 and so on. For each slot it reuses "ModelSmall_N (Instance)" if
        // present; otherwise it clones a prototype into that slot; when slot N has neither, the
        // loop ends through the break. Example: prototypes 0 to 3 give four items, and the loop
        // stops at N = 4.
        string d_Instantiated = string.Empty;
        GuiGroup instanceObj = null;
        GuiGroup prototypeObj = null;

        int itemCount = 0;
        GuiGroup hasPrototype = GetChild<GuiGroup>(MODEL_SMALL + itemCount, false);

        do
        {
            d_Instantiated = MODEL_SMALL + itemCount + INSTANCE_IDENT;
            instanceObj = GetChild<GuiGroup>(d_Instantiated, false);
            if (instanceObj == null)
            {
                prototypeObj = GetChild<GuiGroup>(MODEL_SMALL + itemCount, false);
                if (prototypeObj != null)
                {
                    // Every clone is made from the slot 0 prototype (hasPrototype), while its
                    // parent and position come from slot N's prototype.
                    var bh = hasPrototype.Instantiate();
                    instanceObj = bh.GetComponent<GuiGroup>();
                    instanceObj.Name = d_Instantiated;
                    instanceObj.GuiTransform.Parent = prototypeObj.GuiTransform.Parent;
                    instanceObj.GuiTransform.LocalPosition = prototypeObj.GuiTransform.LocalPosition;
                    // The prototype is hidden so only its clone is shown.
                    prototypeObj.IsVisible = false;
                }
                else
                {
                    break;
                }
            }
            // Items are added in slot order, so the index into m_ActualPage matches the slot
            // number that OnData uses.
            T tp = new T();
            tp.Init(instanceObj, m_Scroller, m_DefaultMaterial);
            m_ActualPage.Add(tp);
            ++itemCount;

        } while (instanceObj != null || prototypeObj != null);
    }
	
	/// <summary>
    /// Change renderer material to loading image or change displaying components  and display loading image
    /// </summary>
    /// <param name="index"></param>
    private void DisplayLoadImage(int index)
    {
        // Does nothing when the slot is already loading. Otherwise it hides both images and resets
        // both materials to the default, so no earlier product image is left on them.
        if (!m_ActualPage[index].m_LoadingImage.IsVisible)
        {
            m_ActualPage[index].m_ModelImage.IsVisible = false;
            m_ActualPage[index].m_OtherImage.IsVisible = false;
            m_ActualPage[index].m_OtherImage.Material = m_DefaultMaterial;
            m_ActualPage[index].m_ModelImage.Material = m_DefaultMaterial;
            m_ActualPage[index].m_LoadingImage.IsVisible = true;
        }
    }
    
    private void DisplayModelImage(int index)
    {
        DisplayImage(m_ActualPage[index].m_ModelImage, index);
    }
    private void DisplayNonModelImage(int index)
    {
        DisplayImage(m_ActualPage[index].m_OtherImage, index);
    }
	
	/// <summary>
	/// Takes the material for the slot from data.m_Materials and swaps the loading image for the
	/// given image.
	/// </summary>
	private void DisplayImage(GuiImage img, int index){
		img.Material = data.m_Materials[index];
        m_ActualPage[index].m_LoadingImage.IsVisible = false;
        img.IsVisible = true;
	}
	
	
	#endregion //METHODS
}

/*
 * Acts as the data provider for a GuiCoreList of sticker categories and keeps track of the
 * selected one. OnInitialize must run first, because it assigns m_List, which nearly every member
 * reads. Invalidate reloads and sorts the non-empty categories, then restores the previous
 * selection or falls back to the first one. When the selection changes, list positions 1 to 19 are
 * each checked against a PlayerPrefs key. If the key is not 1, a sibling "NoBuy" object is shown,
 * taozhuang3 fields are set and the change stops there. Otherwise SelectionChanged is raised and
 * the list is refreshed.
 */
using UnityEngine;
using System;

public sealed class GuiStickerCategories : MonoBehaviour, IGuiListDataProvider
{
	private const int SHOP_BUTTON_TEXT_ID = 4231;

    private Category[] m_Categories;

    public event Action SelectionChanged;
	/// <summary>
	/// Set in Start, so it holds the instance that started last.
	/// </summary>
	public static GuiStickerCategories gsc;
	
	/// <summary>
	/// Returns 0 while the categories are cleared, before the first Invalidate and after OnDisable.
	/// </summary>
	int IGuiListDataProvider.ItemsCount
    {
        get
        {
            if (m_Categories == null)
            {
                return 0;
            }

            return m_Categories.Length;
        }
    }

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        // Renderers of any other type are skipped.
        GuiStickerCategoryRenderer categRenderer = renderer as GuiStickerCategoryRenderer;
        if (categRenderer == null)
        {
            return;
        }

        categRenderer.showShopImage = false;

        Category category = m_Categories[index];

        // A NameId of 0 has no text id, so the renderer shows the name with a prefix instead, for
        // example "DEBUG_X" for a category named X.
        if (category.NameId != 0)
        {
            categRenderer.TextID = category.NameId;
        }
        else
        {
            categRenderer.Text = String.Format("DEBUG_{0}", category.name);
        }
    }
	
	public bool IsEnabled
    {
        get
        {
            return m_List.IsEnabled;
        }
        set
        {
            m_List.IsEnabled = value;
        }
    }

    public bool IsVisible
    {
        get
        {
            return m_List.IsVisible;
        }
        set
        {
            m_List.IsVisible = value;
        }
    }
	
	public Category Selected
    {
        get
        {
            // Returns Category.None when the list has no selection (-1) or the categories are
            // cleared.
            return m_List.Selection != -1 && m_Categories != null ?
				m_Categories[m_List.Selection] : Category.None;
        }
        set
        {
            this.SetCategory(value);
        }
    }
	
	private GuiCoreList m_List;
	
	private void Start()
	{
		gsc=this;
	}

    public void Invalidate()
    {
        // Read before m_Categories is replaced, because Selected indexes the current array with
        // the list's selection.
        Category prev = this.Selected;
		m_Categories = StickerShop.NonEmptyCategories;
        Array.Sort(m_Categories);

        if (prev == Category.None && m_Categories.Length > 0)
        {
            prev = m_Categories[0];
        }

        // IndexOf gives -1 when the previous category is gone or the array is empty, which leaves
        // the list with no selection.
        m_List.Selection = Array.IndexOf(m_Categories, prev);
        m_List.Invalidate();
    }

    public void OnInitialize()
    {
        m_List = this.gameObject.GetComponent<GuiCoreList>();
        m_List.DataProvider = this;
        // The handler is removed again in OnDestroy.
        m_List.ItemChanged += this.OnItemChanged;
    }
	
	private void OnDestroy()
    {
        if (m_List != null)
        {
            m_List.DataProvider = null;
            m_List.ItemChanged -= this.OnItemChanged;
        }
    }
	
	
    private void OnEnable()
    {
        this.Invalidate();
		
		// Runs the selection logic with -1 as the previous value. It needs m_List, so OnInitialize
		// must have run before the object is enabled.
		this.OnItemChanged(m_List, -1, m_List.Selection);
    }

    private void OnDisable()
    {
        // With the array cleared, ItemsCount is 0 and Selected is None while the object is
        // disabled.
        m_Categories = null;
    }

    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
		// NoBuy is hidden first, so it stays visible only when a locked pack is found below.
		transform.Find("../NoBuy").gameObject.SetActive(false);
		// The checks use list positions after sorting, not category identity. Example: position 6
		// with "stickerSet_Damage01" not equal to 1 shows NoBuy, sets jiazhi to 2 and returns
		// without raising SelectionChanged. Position 0 and positions above 19 are never checked.
		if (currValue==1 ) {
			if(PlayerPrefs.GetInt("stickerSet_Dinosaurs01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Dinosaurs01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==2){
			if(PlayerPrefs.GetInt("stickerSet_Letters")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Letters";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==3){
			if(PlayerPrefs.GetInt("stickerSet_Numbers")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Numbers";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==4){
			if(PlayerPrefs.GetInt("stickerSet_Bikers01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Bikers01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==5){
			if(PlayerPrefs.GetInt("stickerSet_Camouflage01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Camouflage01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==6){
			if(PlayerPrefs.GetInt("stickerSet_Damage01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Damage01";
				taozhuang3.jiazhi=2;
				return;
			}
		}else if(currValue==7){
			if(PlayerPrefs.GetInt("stickerSet_DirtAndRust01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_DirtAndRust01";
				taozhuang3.jiazhi=2;
				return;
			}
		}else if(currValue==8){
			if(PlayerPrefs.GetInt("stickerSet_ExtendedShapes01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_ExtendedShapes01";
				taozhuang3.jiazhi=2;
				return;
			}
		}else if(currValue==9){
			if(PlayerPrefs.GetInt("stickerSet_ForgedDetails01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_ForgedDetails01";
				taozhuang3.jiazhi=2;
				return;
			}
		}else if(currValue==10){
			if(PlayerPrefs.GetInt("stickerSet_Gradients01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Gradients01";
				taozhuang3.jiazhi=2;
				return;
			}
		}else if(currValue==11){
			if(PlayerPrefs.GetInt("stickerSet_Luftwaffe01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Luftwaffe01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==12){
			if(PlayerPrefs.GetInt("stickerSet_Luftwaffe_Hartmann")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Luftwaffe_Hartmann";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==13){
			if(PlayerPrefs.GetInt("stickerSet_Ornaments01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Ornaments01";
				taozhuang3.jiazhi=2;
				return;
			}
		}else if(currValue==14){
			if(PlayerPrefs.GetInt("stickerSet_RAF01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_RAF01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==15){
			if(PlayerPrefs.GetInt("stickerSet_Racing01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Racing01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==16){
			if(PlayerPrefs.GetInt("stickerSet_Racing02")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Racing02";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==17){
			if(PlayerPrefs.GetInt("stickerSet_Racing03")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Racing03";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==18){
			if(PlayerPrefs.GetInt("stickerSet_Wehrmacht01")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Wehrmacht01";
				taozhuang3.jiazhi=1;
				return;
			}
		}else if(currValue==19){
			if(PlayerPrefs.GetInt("stickerSet_Wehrmacht02")!=1)
			{
				transform.Find("../NoBuy").gameObject.SetActive(true);
				taozhuang3.packname="stickerSet_Wehrmacht02";
				taozhuang3.jiazhi=1;
				return;
			}
		}

        if (this.SelectionChanged != null)
        {
            this.SelectionChanged();
        }

        // Reloads the categories and applies the selection again after listeners have run.
        this.Invalidate();
    }

    private void SetCategory(Category category)
    {
        // The list selection is written only when it differs. A category that is not in the array
        // gives -1.
        if (this.Selected != category)
        {
            m_List.Selection = Array.IndexOf(m_Categories, category);
        }
    }

    private void ShouldReallyOpenShop(int lastSelection)
    {
    }
	
	/// <summary>
	/// Runs the same reload and selection check as enabling, on demand.
	/// </summary>
	public void RefreshSticker()
	{
		OnEnable();
	}
}

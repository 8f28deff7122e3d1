/*
 * Runs a paint category list: it gives a sorted array of non-empty categories to a GuiScroller as
 * its data provider, sets each row's text from its category, and filters a GuiPaintsInventory when
 * the selection changes. OnInitialize has to come first, since it fills m_NonEmptyCategories,
 * wires the ItemChanged handler and selects index 1; OnDeinitialize undoes that wiring. On each
 * selection change, PlayerPrefs flags decide whether the chosen index maps to a pack whose key is
 * 1. If not, the inventory falls back to category 0, the NoBuy object is shown and the pack key is
 * stored in taozhuang1.packname.
 */
using System;
using UnityEngine;

public class GuiPaintCategories : MonoBehaviour, IGuiListDataProvider
{
	/// <summary>
	/// Fills one list row for the scroller. Rows whose renderer is not a GuiPaintCategoryRenderer
	/// are left untouched. The index has to be below ItemsCount.
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiPaintCategoryRenderer guiPaintCategoryRenderer = renderer as GuiPaintCategoryRenderer;
		if (guiPaintCategoryRenderer == null)
		{
			return;
		}
		guiPaintCategoryRenderer.showShopImage = false;
		// The index points into the array sorted by CreateItems, so row order follows that sort
		// order.
		Category category = this.m_NonEmptyCategories[index];
		// A NameId of 0 means the category has no text id, so the row shows its raw name with a
		// DEBUG_ prefix; a category named Metal reads DEBUG_Metal.
		if (category.NameId != 0)
		{
			guiPaintCategoryRenderer.TextID = category.NameId;
		}
		else
		{
			guiPaintCategoryRenderer.Text = string.Format("DEBUG_{0}", category.name);
		}
	}

	/// <summary>
	/// Reports 0 until CreateItems has filled the array, so the scroller can ask for the count
	/// before initialization.
	/// </summary>
	int IGuiListDataProvider.ItemsCount
	{
		get
		{
			if (this.m_NonEmptyCategories == null)
			{
				return 0;
			}
			return this.m_NonEmptyCategories.Length;
		}
	}

	/// <summary>
	/// One past the last category index, which is the slot after the list (5 for five categories),
	/// or -1 when no categories are loaded.
	/// </summary>
	private int ShopButtonIndex
	{
		get
		{
			return (this.m_NonEmptyCategories == null) ? -1 : this.m_NonEmptyCategories.Length;
		}
	}

	/// <summary>
	/// Publishes this instance through the static gpc field; when several instances start, the last
	/// one to start is the one kept.
	/// </summary>
	private void Start()
	{
		gpc = this;
	}

	private void OnDestroy()
	{
	}

	public void OnInitialize()
	{
		// Uses the GuiScroller on the same GameObject when none was assigned beforehand.
		if (this.m_Scroller == null)
		{
			this.m_Scroller = base.GetComponent<GuiScroller>();
		}
		this.m_Scroller.DataProvider = this;
		this.m_Scroller.ItemChanged += this.OnCategoryChanged;
		// CreateItems has to run before the next two lines, because both read
		// m_NonEmptyCategories. Index 1 needs at least two non-empty categories.
		this.CreateItems();
		this.m_Scroller.Selection = this.m_InitialNonEmptyCategory;
		this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[this.m_InitialNonEmptyCategory]);
	}

	public void OnDeinitialize()
	{
		// Undoes OnInitialize so the scroller stops asking this object for rows and stops raising
		// OnCategoryChanged on it.
		this.m_Scroller.DataProvider = null;
		this.m_Scroller.ItemChanged -= this.OnCategoryChanged;
		this.DestroyItems();
	}

	/// <summary>
	/// Maps the scroller's new index to a category filter. Exactly one of the four blocks below
	/// runs, chosen by whether paintSet_Luxury and paintSet_Classic each read 1 (a missing key
	/// reads as 0). Each pack's position in the list shifts with those two flags, so each block
	/// ties each index to a different pack key. An index with no case of its own is filtered by
	/// currValue directly.
	/// </summary>
	private void OnCategoryChanged(GuiWidget widget, int prevValue, int currValue)
	{
		// Hide NoBuy first, so it stays visible only when the new index lands on a pack whose key
		// is not 1.
		base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(false);
		// Luxury set and Classic not: index 5 passes without a check, and indices 2-4 and 6-9 are
		// gated by their pack keys.
		if (PlayerPrefs.GetInt("paintSet_Luxury") == 1 && PlayerPrefs.GetInt("paintSet_Classic") != 1)
		{
			if (currValue == 2)
			{
				if (PlayerPrefs.GetInt("paintSet_BritishAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[2]);
				}
				else
				{
					// Gated pack whose key is not 1: show category 0 instead, reveal NoBuy and
					// record the key. For example, index 2 with paintSet_BritishAircraft unset
					// stores paintSet_BritishAircraft.
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_BritishAircraft";
				}
			}
			else if (currValue == 3)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[3]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanAircraft";
				}
			}
			else if (currValue == 4)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanArmor") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[4]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanArmor";
				}
			}
			else if (currValue == 5)
			{
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[5]);
			}
			else if (currValue == 6)
			{
				if (PlayerPrefs.GetInt("paintSet_Medieval") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[6]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Medieval";
				}
			}
			else if (currValue == 7)
			{
				if (PlayerPrefs.GetInt("paintSet_ModernCars") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[7]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_ModernCars";
				}
			}
			else if (currValue == 8)
			{
				if (PlayerPrefs.GetInt("paintSet_Nature") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[8]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Nature";
				}
			}
			else if (currValue == 9)
			{
				if (PlayerPrefs.GetInt("paintSet_TraditionalOil") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[9]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_TraditionalOil";
				}
			}
			else
			{
				// Indices 0, 1 and any above 9 have no gate in this block.
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[currValue]);
			}
		}
		// Classic set and Luxury not: index 3 is the ungated slot, GermanAircraft and GermanArmor
		// move to 4 and 5, and indices 6-9 use the same packs as the block above.
		if (PlayerPrefs.GetInt("paintSet_Luxury") != 1 && PlayerPrefs.GetInt("paintSet_Classic") == 1)
		{
			if (currValue == 2)
			{
				if (PlayerPrefs.GetInt("paintSet_BritishAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[2]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_BritishAircraft";
				}
			}
			else if (currValue == 3)
			{
				// This always holds inside this block, so index 3 is never locked here and needs
				// no else branch.
				if (PlayerPrefs.GetInt("paintSet_Classic") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[3]);
				}
			}
			else if (currValue == 4)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[4]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanAircraft";
				}
			}
			else if (currValue == 5)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanArmor") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[5]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanArmor";
				}
			}
			else if (currValue == 6)
			{
				if (PlayerPrefs.GetInt("paintSet_Medieval") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[6]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Medieval";
				}
			}
			else if (currValue == 7)
			{
				if (PlayerPrefs.GetInt("paintSet_ModernCars") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[7]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_ModernCars";
				}
			}
			else if (currValue == 8)
			{
				if (PlayerPrefs.GetInt("paintSet_Nature") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[8]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Nature";
				}
			}
			else if (currValue == 9)
			{
				if (PlayerPrefs.GetInt("paintSet_TraditionalOil") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[9]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_TraditionalOil";
				}
			}
			else
			{
				// Indices 0, 1 and any above 9 pass straight through.
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[currValue]);
			}
		}
		// Both set: indices 3 and 6 are ungated, and each pack from Medieval on sits one slot
		// further down, ending with TraditionalOil at 10.
		if (PlayerPrefs.GetInt("paintSet_Luxury") == 1 && PlayerPrefs.GetInt("paintSet_Classic") == 1)
		{
			if (currValue == 2)
			{
				if (PlayerPrefs.GetInt("paintSet_BritishAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[2]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_BritishAircraft";
				}
			}
			else if (currValue == 3)
			{
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[3]);
			}
			else if (currValue == 4)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[4]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanAircraft";
				}
			}
			else if (currValue == 5)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanArmor") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[5]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanArmor";
				}
			}
			else if (currValue == 6)
			{
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[6]);
			}
			else if (currValue == 7)
			{
				if (PlayerPrefs.GetInt("paintSet_Medieval") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[7]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Medieval";
				}
			}
			else if (currValue == 8)
			{
				if (PlayerPrefs.GetInt("paintSet_ModernCars") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[8]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_ModernCars";
				}
			}
			else if (currValue == 9)
			{
				if (PlayerPrefs.GetInt("paintSet_Nature") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[9]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Nature";
				}
			}
			else if (currValue == 10)
			{
				if (PlayerPrefs.GetInt("paintSet_TraditionalOil") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[10]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_TraditionalOil";
				}
			}
			else
			{
				// Indices 0, 1 and any above 10 pass straight through.
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[currValue]);
			}
		}
		// Neither set: there are no ungated slots after 1, so the seven packs fill indices 2-8 in
		// order. For example, index 5 with paintSet_Medieval unset filters category 0, shows NoBuy
		// and stores paintSet_Medieval.
		if (PlayerPrefs.GetInt("paintSet_Luxury") != 1 && PlayerPrefs.GetInt("paintSet_Classic") != 1)
		{
			if (currValue == 2)
			{
				if (PlayerPrefs.GetInt("paintSet_BritishAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[2]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_BritishAircraft";
				}
			}
			else if (currValue == 3)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanAircraft") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[3]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanAircraft";
				}
			}
			else if (currValue == 4)
			{
				if (PlayerPrefs.GetInt("paintSet_GermanArmor") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[4]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_GermanArmor";
				}
			}
			else if (currValue == 5)
			{
				if (PlayerPrefs.GetInt("paintSet_Medieval") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[5]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Medieval";
				}
			}
			else if (currValue == 6)
			{
				if (PlayerPrefs.GetInt("paintSet_ModernCars") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[6]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_ModernCars";
				}
			}
			else if (currValue == 7)
			{
				if (PlayerPrefs.GetInt("paintSet_Nature") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[7]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_Nature";
				}
			}
			else if (currValue == 8)
			{
				if (PlayerPrefs.GetInt("paintSet_TraditionalOil") == 1)
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[8]);
				}
				else
				{
					this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[0]);
					base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(true);
					taozhuang1.packname = "paintSet_TraditionalOil";
				}
			}
			else
			{
				// Indices 0, 1 and any above 8 pass straight through.
				this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[currValue]);
			}
		}
	}

	/// <summary>
	/// Array.IndexOf finds the category with Equals. A category not in the list leaves both the
	/// selection and the filter unchanged.
	/// </summary>
	public void SetSelectedCategory(Category category)
	{
		int num = Array.IndexOf<Category>(this.m_NonEmptyCategories, category);
		if (num == -1)
		{
			return;
		}
		this.m_Scroller.SetSelection(num, true);
		// Filters with the given category itself, without the pack-key checks that
		// OnCategoryChanged applies.
		this.m_PaintsInventory.FilterCategory(category);
	}

	public void SetDefaultCategoryAndColor()
	{
		// Only resets the inventory's color; the category selection is left as it is.
		this.m_PaintsInventory.SelectDefaultColor();
	}

	private void CreateItems()
	{
		// Takes the paint manager's non-empty categories and sorts that array in place with
		// Category's default comparison. Array.Sort throws if Category defines none. The sorted
		// order is what every list index refers to, including the gated indices in
		// OnCategoryChanged.
		this.m_NonEmptyCategories = PaintShop.Instance.paintManager.nonEmptyCategories;
		Array.Sort<Category>(this.m_NonEmptyCategories);
		// Invalidating makes the scroller read ItemsCount again and redraw its rows from the new
		// array.
		this.m_Scroller.Invalidate();
	}

	public void DestroyItems()
	{
		// Only invalidates the scroller; the category array stays until CreateItems replaces it.
		this.m_Scroller.Invalidate();
	}

	public void Show(bool show)
	{
		// NoBuy is hidden on every call, even when the visibility doesn't change.
		base.transform.Find("../../Screen_PaintShop/NoBuy").GetComponent<Transform>().gameObject.SetActive(false);
		if (this.m_Scroller.IsVisible == show)
		{
			return;
		}
		if (show)
		{
			Category[] nonEmptyCategories = PaintShop.Instance.paintManager.nonEmptyCategories;
			// Only a change in count rebuilds the list; a list of the same length with different
			// entries keeps the current array.
			if (nonEmptyCategories.Length != this.m_NonEmptyCategories.Length)
			{
				this.DestroyItems();
				this.CreateItems();
			}
		}
		// Runs for both show and hide, so every change in visibility resets the selection to index
		// 1 and applies that category's filter.
		this.m_Scroller.IsVisible = show;
		this.m_Scroller.Selection = this.m_InitialNonEmptyCategory;
		this.m_PaintsInventory.FilterCategory(this.m_NonEmptyCategories[this.m_InitialNonEmptyCategory]);
	}

	private void ShouldReallyOpenShop(int lastSelection)
	{
	}

	public void RefreshView()
	{
		// Runs the whole initialization again, including another ItemChanged subscription and a
		// fresh sort.
		this.OnInitialize();
	}

	private const string CATEGORY_NAME = "Item/Text";

	private const int SHOP_BUTTON_TEXT_ID = 4231;

	public GuiPaintsInventory m_PaintsInventory;

	private GuiScroller m_Scroller;

	private Category[] m_NonEmptyCategories;

	/// <summary>
	/// Index selected on initialize and on each change in visibility; in the sorted array this is
	/// the second category.
	/// </summary>
	private int m_InitialNonEmptyCategory = 1;

	private Category m_DefaultCategory;

	private int m_DefaultCategoryIndex;

	public int i;

	public string shangpingname;

	public static GuiPaintCategories gpc;

	public string packname;
}

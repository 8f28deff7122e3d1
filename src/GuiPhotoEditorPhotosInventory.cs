/*
 * Loads the photos of one package and feeds them to two scrollers: a grid that shows them in rows,
 * and an inline view that shows one photo per entry. The nested Grid and Inline providers both
 * read the shared m_AllPhotoItems list. Grid regroups that list into rows after every load or
 * delete. OnInitialize must run before Show, RefreshItems or DeleteItem, because those calls use
 * the grid provider created there. Show(true) and RefreshItems reload the list from the package
 * metadata, and Show(false) or OnDeinitialize destroy the loaded photos.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CustomExtensions;

public partial class GuiPhotoEditorPhotosInventory : MonoBehaviour 
{
	/// <summary>
	/// One grid row: the photos shown side by side by one grid renderer. Grid builds these from
	/// m_AllPhotoItems, with at most PHOTO_EDITOR_GRID_ITEMS_PER_LINE photos in each.
	/// </summary>
	public class ItemPhotos
	{
		public List<ItemPhoto> m_PhotosSubItems;

		public ItemPhotos(List<ItemPhoto> subItems)
		{
			m_PhotosSubItems = subItems;
		}
	}

	/// <summary>
	/// Grid renderers size their per-slot control arrays from this value when their controls are
	/// created, and Grid uses it to split rows and compute flat indices.
	/// </summary>
	public static int PHOTO_EDITOR_GRID_ITEMS_PER_LINE = 4;
	private const int invalidIndex = -1;
	
	[SerializeField]
	public	GuiScroller m_ScrollerGrid = null;

	[SerializeField]
	public	GuiScroller m_ScrollerInline = null;
	
	[HideInInspector]
	public	GuiFrontend Frontend = null;
	private GuiTransform m_GuiTransform = null;
	
	private	GuiPhotoEditorPhotosRendererGrid m_CurrentItem = null;
	
	[HideInInspector]
	public	GuiMenuPhotoEditor				   GuiPhotoEditor = null;
	private string					   m_PackageName;

	private Grid					   m_GridDataProvider = null;
	private Inline					   m_InlineDataProvider = null;
	
	public	GuiTransform GuiTransform { get { return m_GuiTransform; } }
	public	GuiPhotoEditorPhotosRendererGrid currentItem{ get { return m_CurrentItem; } }		
	public	GuiScroller				   scrollerGrid{ get { return m_ScrollerGrid; } }
	public	GuiScroller				   scrollerInline{ get { return m_ScrollerInline; } }

	private List<ItemPhoto>			   m_AllPhotoItems = new List<ItemPhoto>();
		
	private void Start()
	{
		m_GuiTransform = GetComponent<GuiTransform>();
	}
	
	private void OnDestroy()
	{
	}

	/// <summary>
	/// A selection of -1 leaves both scrollers with nothing selected. A scroller left unassigned
	/// gets no provider.
	/// </summary>
	public void OnInitialize()
	{
	
		if(m_ScrollerGrid != null)
		{
			m_GridDataProvider = new Grid(this, m_ScrollerGrid);
			m_ScrollerGrid.DataProvider = m_GridDataProvider;
			m_ScrollerGrid.Selection = invalidIndex;
		}

		if(m_ScrollerInline != null)
		{
			m_InlineDataProvider = new Inline(this, m_ScrollerInline);
			m_ScrollerInline.DataProvider = m_InlineDataProvider;
			m_ScrollerInline.Selection = invalidIndex;
		}

		GuiPhotoEditor = gameObject.GetComponent<GuiMenuPhotoEditor>();
	}
	
	public void OnDeinitialize()
	{
		m_ScrollerGrid.DataProvider = null;
		m_ScrollerInline.DataProvider = null;
		m_GridDataProvider.Destroy();
		m_InlineDataProvider.Destroy();
		DestroyItems();
	}

	/// <summary>
	/// Old photos are destroyed first. Then one ItemPhoto is made per metadata entry, in metadata
	/// order, and the grid regroups them into rows.
	/// </summary>
	private void CreateItems()
	{
		DestroyItems();
		
		PhotoMeta photoMeta = PhotoMeta.Load(m_PackageName);
		
		m_AllPhotoItems.Capacity = photoMeta.ItemsCount();
		
		for(int i = 0, count = photoMeta.ItemsCount() ; i< count ; ++i)
		{
			m_AllPhotoItems.Add(new ItemPhoto(photoMeta.GetExistingItem(i), m_PackageName));
		}

		m_GridDataProvider.FillInternalStructure();

		m_ScrollerGrid.Invalidate();
	}
	
	/// <summary>
	/// item and index are a row and a column, as given by the grid renderer. The photo is matched
	/// by reference, its texture files are removed from disk, its resources are destroyed and the
	/// editor's selected photo is cleared. The editor is told once the list is empty, even when
	/// nothing was removed by this call.
	/// </summary>
	public void DeleteItem(ItemPhotos item, int index)
	{
		ItemPhoto itemToRemove = m_AllPhotoItems.Find((x) => { return x == item.m_PhotosSubItems[index]; });
		if(itemToRemove != null)
		{
			m_AllPhotoItems.Remove(itemToRemove);
			itemToRemove.DeleteTextureFilesFromDisc();
			itemToRemove.Destroy();

			m_GridDataProvider.FillInternalStructure();

			PhotoEditor.Instance.selectedItemPhoto = null;
			m_ScrollerGrid.Invalidate();
		}
		
		if(m_AllPhotoItems.Count <= 0)
		{
			GuiPhotoEditor.AllPhotosDeleted();
		}
		
	}
	
	public void DestroyItems()
	{
		// Rows are emptied before the photos are destroyed, so any renderer still bound to a row
		// finds an empty list.
		m_GridDataProvider.ClearInternalStructure();

		for(int i = 0, count = m_AllPhotoItems.Count; i < count; ++i)
		{
			m_AllPhotoItems[i].Destroy();
		}
		m_AllPhotoItems.Clear();
		m_ScrollerGrid.Invalidate();
	}
	
	public void Show(bool show, string packageName)
	{
		// Stored before either branch, since CreateItems loads the metadata by this name.
		m_PackageName = packageName;
	
		if(show)
		{
			CreateItems();
		}
		else
		{
			DestroyItems();
		}
	}
	
	public void RefreshItems()
	{
		CreateItems();
		
		m_ScrollerGrid.Invalidate();
		m_ScrollerInline.Invalidate();
	}
	
	public void RefreshState()
	{
		m_ScrollerGrid.Invalidate();
		m_ScrollerInline.Invalidate();
	}
	
 	/// <summary>
 	/// Converts row and column to a flat index; for example, the second row's slot 1 gives 1*4+1 =
 	/// 5. The photo's render material and texture are dropped before the editor opens that index.
 	/// </summary>
 	public void ShowPhotoEdit(ItemPhotos item, int index)
	{
		int refItem = m_GridDataProvider.GetItem(item,index);
		if(refItem >= 0)
		{
			item.m_PhotosSubItems[index].materialRender = null;
			item.m_PhotosSubItems[index].textureRender = null;

			GuiPhotoEditor.ShowPhotoEdit(refItem);
		}
	}

}

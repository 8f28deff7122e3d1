/*
 * Splits the inventory's flat photo list into rows for the grid scroller and binds one row to each
 * grid renderer. FillInternalStructure has to be called after the parent list changes, because
 * ItemsCount, UpdateRenderer and GetItem all read the rows it builds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CustomExtensions;

public partial class GuiPhotoEditorPhotosInventory : MonoBehaviour 
{
	public class Grid : IGuiListDataProvider
	{
		private GuiPhotoEditorPhotosInventory m_Parent;

		private List<ItemPhotos> m_Items   = new List<ItemPhotos>();
		/// <summary>
		/// Empty row bound when there are no photos, so the single renderer shows its no-photos
		/// caption.
		/// </summary>
		private ItemPhotos       m_FakeItems  = new ItemPhotos(new List<ItemPhoto>());
		
		public Grid(GuiPhotoEditorPhotosInventory parent, GuiScroller scroller)
		{
			m_Parent = parent;
		}
		
		void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)                                                           
		{
			GuiPhotoEditorPhotosRendererGrid arenderer = renderer as GuiPhotoEditorPhotosRendererGrid;
			if(null != arenderer)
			{
				arenderer.Inventory = m_Parent;
				
				if(0 < m_Items.Count)
				{
					ItemPhotos item = m_Items[index];
					arenderer.Data = item;
				}
				else
				{
					arenderer.Data = m_FakeItems;
				}
			}
		}
		
		int IGuiListDataProvider.ItemsCount                                                                                                                                          
		{ 
			get 
			{ 
				// At least 1, so an empty inventory still gets one renderer, which UpdateRenderer
				// binds to m_FakeItems.
				int ret = Mathf.Max(m_Items.Count,1); 
				return ret;
			} 
		}
		
		public void Destroy()
		{
			ClearInternalStructure();
			m_Parent = null;
		}

		/// <summary>
		/// Returns row position times photos per line plus the column, or -1 when the row is not in
		/// the current structure. The column is not checked against the row's length.
		/// </summary>
		public int GetItem(ItemPhotos item, int index)
		{
			int count = m_Items.Count;
			for(int i = 0 ; i < count ; ++i)
			{
				if(item == m_Items[i])
				{
					return i * PHOTO_EDITOR_GRID_ITEMS_PER_LINE + index;	
				}
			}

			return invalidIndex; 
		}

		/// <summary>
		/// A row closes once it holds 4 photos, and the remainder is added after the loop. For
		/// example, 10 photos give rows of 4, 4 and 2.
		/// </summary>
		public void FillInternalStructure()
		{
			ClearInternalStructure();

			if(0 < m_Parent.m_AllPhotoItems.Count)
			{
				m_Items.Capacity = m_Parent.m_AllPhotoItems.Count / PHOTO_EDITOR_GRID_ITEMS_PER_LINE ;

				List<ItemPhoto> items = new List<ItemPhoto>();
				for(int i = 0, count = m_Parent.m_AllPhotoItems.Count; i < count; ++i)
				{
					items.Add(m_Parent.m_AllPhotoItems[i]);
					
					if((PHOTO_EDITOR_GRID_ITEMS_PER_LINE - 1) < items.Count)
					{
						m_Items.Add(new ItemPhotos(items));
						items = new List<ItemPhoto>();
					}
				}
				
				if(0 < items.Count)
				{
					m_Items.Add(new ItemPhotos(items));
				}
			}
		}
		
		
		/// <summary>
		/// Each row's list is emptied before the rows are dropped, which also empties the list of
		/// any renderer still bound to that row.
		/// </summary>
		public void ClearInternalStructure()
		{
			if(null != m_Items)
			{
				if(0 < m_Items.Count )
				{
					for(int i = 0 ; i < m_Items.Count ; ++i )
					{
						m_Items[i].m_PhotosSubItems.Clear();
					}
				}
				m_Items.Clear();	
			}
			else
			{
				m_Items = new List<ItemPhotos>();
			}
		}
	}
}

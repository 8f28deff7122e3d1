/*
 * Feeds the inline scroller one photo per entry and decides which full-size photos stay loaded.
 * The scroller's Scrolling and Scrolled events drive two flags that gate rendering through
 * CanRender. When a scroll ends, the first visible photo becomes the editor's selection. Full-size
 * resources of photos outside a small window around it are released, and the photos inside are
 * loaded by a coroutine run on the parent component, one per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CustomExtensions;

public partial class GuiPhotoEditorPhotosInventory : MonoBehaviour 
{
	public class Inline : IGuiListDataProvider
	{
		/// <summary>
		/// Size of the load window: the first visible photo plus its neighbours. With 3, half is 1,
		/// so one photo on each side.
		/// </summary>
		public static int PRERENDERED_ITEMS_COUNT = 3;

		private GuiPhotoEditorPhotosInventory m_Parent;
		private GuiScroller					  m_Scroller;
		
		private bool						  m_IsScrolling = false;
		private bool						  m_FirstRendered = false;
		
		private ItemPhoto[]   m_PhotoItemsForPrerender   = new ItemPhoto[PRERENDERED_ITEMS_COUNT];

		
		public Inline(GuiPhotoEditorPhotosInventory parent, GuiScroller scroller)
		{
			m_Parent = parent;
			m_Scroller = scroller;

			m_Scroller.Scrolled += ImageScrolled;
			// Set while the scroller moves and cleared by ImageScrolled when the scroll ends.
			m_Scroller.Scrolling += ()=>{ m_IsScrolling = true; };
		}
		
		void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
		{
			GuiPhotoEditorPhotosRendererInline arenderer = renderer as GuiPhotoEditorPhotosRendererInline;
			if(null != arenderer)
			{
				arenderer.Inventory = this;
				arenderer.Index = index;
				arenderer.Data = m_Parent.m_AllPhotoItems[index];
			}
		}
		
		int IGuiListDataProvider.ItemsCount { get { return m_Parent.m_AllPhotoItems.Count; } }
		public	bool	IsScrolling {get { return m_IsScrolling; }}
		public	bool	IsDragging {get { return m_Scroller.IsDragging; }}
		//if first rendered, need render and set first time false,
		//if scrolling ended, need render
		public	bool	CanRender { 
			// Reading this changes state: m_IsScrolling is copied into m_FirstRendered. During one
			// scroll the first read returns true and later reads return false, until ImageScrolled
			// clears both flags.
			get { 
				bool res = !m_FirstRendered || !m_IsScrolling; 
				m_FirstRendered = m_IsScrolling;
				return res;
			}
		}
		public	GuiMenuPhotoEditor	GuiPhotoEditor { get { return m_Parent.GuiPhotoEditor; } }

		public void Destroy()
		{
			m_Parent = null;
		}

		public ItemPhoto GetItem(int index)
		{
			if(index >= 0 && index < m_Parent.m_AllPhotoItems.Count)
			{
				return m_Parent.m_AllPhotoItems[index];
			}
			
			return null;
		}
		
		public void RenderDone()
		{
			m_FirstRendered = !m_FirstRendered;
		}

		/// <summary>
		/// Selects the first visible entry, updates the thumbnail of the previously selected photo,
		/// and releases full-size material and texture outside the window. For example, with
		/// firstVisible 0 and five photos: photo 0 goes to slot 0, photo 1 to slot 1, photos 2 to 4
		/// are released and slot 2 is set to null.
		/// </summary>
		private void ImageScrolled()
		{
			m_IsScrolling = false;
			m_FirstRendered = false;
			
			int firstVisible = m_Scroller.FirstVisible;
			
			m_Scroller.SetSelection(firstVisible, false);
			
			if(PhotoEditor.Instance.selectedItemPhoto != null)
			{
				PhotoEditor.Instance.selectedItemPhoto.UpgradeAndSaveThumbnail();
			}

			int id = 1;
			int count = PRERENDERED_ITEMS_COUNT / 2;

			for(int i = 0; i < m_Parent.m_AllPhotoItems.Count; ++i)
			{
				if(i < firstVisible - count || i > firstVisible + count)
				{
					m_Parent.m_AllPhotoItems[i].materialFull = null;
					m_Parent.m_AllPhotoItems[i].textureFull = null;
					continue;
				}

				if(i == firstVisible)
				{
					m_PhotoItemsForPrerender[0] = m_Parent.m_AllPhotoItems[i];
					continue;
				}

				m_PhotoItemsForPrerender[id++] = m_Parent.m_AllPhotoItems[i];
			}

			for ( ;id < PRERENDERED_ITEMS_COUNT; id++)
			{
				m_PhotoItemsForPrerender[id] = null;
			}

			m_Parent.StartCoroutine(PrerenderPhoto_Coroutine());
		}
		
		/// <summary>
		/// Slot 0 becomes the editor's selected photo, with its border and effect ids, and is
		/// loaded in the first frame. Neighbour slots load one per later frame, and empty slots are
		/// skipped.
		/// </summary>
		private IEnumerator PrerenderPhoto_Coroutine()
		{
			PhotoEditor.Instance.selectedItemPhoto = m_PhotoItemsForPrerender[0];
			PhotoEditor.Instance.selectedPhotoBorderId = m_PhotoItemsForPrerender[0].borderId;
			PhotoEditor.Instance.selectedPhotoEffectId = m_PhotoItemsForPrerender[0].effectId;

			PhotoEditor.Instance.LoadFullTextureOnItem(m_PhotoItemsForPrerender[0]);
			GuiPhotoEditor.RefreshState();

			yield return null;
			
			int id = 1;
			
			while(id < m_PhotoItemsForPrerender.Length)
			{
				if (m_PhotoItemsForPrerender[id] != null)
				{
					PhotoEditor.Instance.LoadFullTextureOnItem(m_PhotoItemsForPrerender[id]);
					yield return null;
				}
				id++;
			}
		}
	}
}

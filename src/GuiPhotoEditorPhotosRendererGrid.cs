/*
 * Draws one grid row of up to PHOTO_EDITOR_GRID_ITEMS_PER_LINE photo thumbnails and routes taps on
 * them back to the inventory. OnInitialize builds or reuses one control group per slot, and
 * setting Data makes OnData size and show the slots. Thumbnail materials are created once per
 * photo and kept on the ItemPhoto. Each slot's template material is saved so it can be put back on
 * clear, delete and deinitialize. Depending on the editor's tap-to-delete mode, a tap either
 * deletes the photo or opens it for editing.
 */
using UnityEngine;
using CustomExtensions;

public class GuiPhotoEditorPhotosRendererGrid : GuiListItemRenderer 
{
	/// <summary>
	/// Per-slot controls, one array entry per grid column, filled in OnInitialize.
	/// </summary>
	private class ScreenControllers
	{
		public	float m_DefaultAspectRatio;
		public	GuiGroup[]	m_PhotoGroups		= new GuiGroup[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	GuiGroup[]	m_EmptyGroups		= new GuiGroup[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	GuiGroup[]	m_OccupiedGroups	= new GuiGroup[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	GuiImage[]	m_Images			= new GuiImage[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	Material[]	m_OrigItemMaterial	= new Material[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	GuiButton[]	m_ItemButton		= new GuiButton[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	GuiButton[]	m_DeleteButton		= new GuiButton[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		public	GuiImage[]	m_Shadows			= new GuiImage[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
	}

	/// <summary>
	/// Shared by all grid renderers and appended to each new thumbnail material's name, so the
	/// names differ.
	/// </summary>
	private static long backgroundPostfixCounter = 0;

	private GuiPhotoEditorPhotosInventory m_Inventory;
	private GuiPhotoEditorPhotosInventory.ItemPhotos m_Data;
	private ScreenControllers m_Controllers;
	private GuiGroup	m_NoPhotosCaption;
	
	public GuiPhotoEditorPhotosInventory.ItemPhotos Data
	{
		get
		{
			return m_Data;
		}
		set
		{
			m_Data = value;
			OnData();
		}
	}
	
	public GuiPhotoEditorPhotosInventory Inventory
	{
		set
		{
			m_Inventory = value;
		}
	}
	
	/// <summary>
	/// Images get their template materials back before the data is dropped, since OnData swapped in
	/// per-photo thumbnail materials.
	/// </summary>
	protected override void OnClearData()
	{
		for(int i = 0 ; i < GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE ; ++i )
		{
			m_Controllers.m_Images[i].Material = m_Controllers.m_OrigItemMaterial[i];
		}
		Data = null;
	}
	
	/// <summary>
	/// For each slot, a group named "PhotoGroup_i (Instance)" is reused when present. Otherwise
	/// PhotoGroup_0 is cloned, the clone takes PhotoGroup_i's parent and position, and PhotoGroup_i
	/// is hidden; slot 0 is cloned this way too. Every slot starts hidden, with its delete button
	/// hidden. The default aspect ratio comes from the first slot's thumbnail rectangle.
	/// </summary>
	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_Controllers = new ScreenControllers();
			
		m_NoPhotosCaption = this.GetChild<GuiGroup>("NoPhotoGroup");

		string groupName;
		GuiGroup photoGroup;
		GuiGroup photoGroupParent = this.GetChild<GuiGroup>("PhotoGroup_0");
		for(int i = 0 ; i < GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE ; ++i )
		{
			groupName = "PhotoGroup_"+i + " (Instance)";
			photoGroup = this.GetChild<GuiGroup>(groupName);
			if(photoGroup == null)
			{
				GuiGroup positionGroup = this.GetChild<GuiGroup>("PhotoGroup_"+i);
				
				GuiBehaviour instance = photoGroupParent.Instantiate();
				photoGroup = instance.GetComponent<GuiGroup>();
				
				photoGroup.Name = groupName;
				photoGroup.GuiTransform.Parent = positionGroup.GuiTransform.Parent;
				photoGroup.GuiTransform.LocalPosition = positionGroup.GuiTransform.LocalPosition;

				positionGroup.IsVisible = false;
			}
			
			m_Controllers.m_PhotoGroups[i]			= photoGroup;
			m_Controllers.m_EmptyGroups[i]			= m_Controllers.m_PhotoGroups[i].GetChild<GuiGroup>("Empty");
			m_Controllers.m_OccupiedGroups[i]		= m_Controllers.m_PhotoGroups[i].GetChild<GuiGroup>("Occupied");
			m_Controllers.m_Images[i] 				= m_Controllers.m_OccupiedGroups[i].GetChild<GuiImage>("Thumbnail");
			m_Controllers.m_OrigItemMaterial[i] 	= m_Controllers.m_Images[i].Material;
			m_Controllers.m_ItemButton[i] = m_Controllers.m_PhotoGroups[i].GetChild<GuiButton>("Button");
			m_Controllers.m_ItemButton[i].Released += OnItemButtonReleased;
			m_Controllers.m_ItemButton[i].InputOpacity = E_InputOpacity.Transparent;

			m_Controllers.m_DeleteButton[i] = m_Controllers.m_PhotoGroups[i].GetChild<GuiButton>("button_DeletePhoto");
			m_Controllers.m_DeleteButton[i].Released += OnDeleteButtonReleased;
			m_Controllers.m_DeleteButton[i].IsVisible = false;

			m_Controllers.m_PhotoGroups[i].IsVisible = false;

			m_Controllers.m_Shadows[i] = m_Controllers.m_PhotoGroups[i].GetChild<GuiImage>("Shadow");

			if (i == 0)
			{
				Rect localPosition = m_Controllers.m_Images[i].GuiTransform.LocalPosition;
				m_Controllers.m_DefaultAspectRatio = localPosition.width/localPosition.height;	
			}
		}
	}
	
	protected override void OnDeinitialize()
	{
		for(int i = 0 ; i < GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE ; ++i )
		{
			m_Controllers.m_Images[i].Material = m_Controllers.m_OrigItemMaterial[i];
		}

		m_Controllers = null;
		base.OnDeinitialize();
	}
	
	private void OnData()
	{
		if(m_Data != null)                                
		{
			for(int i = 0 ; i < GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE ; ++i )
			{
				if(m_Data.m_PhotosSubItems.Count > i)
				{
					// A slot whose material was cleared gets its template back, so the thumbnail
					// branch below can run.
					if( null == m_Controllers.m_Images[i].Material && null != m_Controllers.m_OrigItemMaterial[i] )
				    {
						m_Controllers.m_Images[i].Material = m_Controllers.m_OrigItemMaterial[i];
					}

					if( null != m_Controllers.m_Images[i].Material )
					{
						// Made once per photo and stored on the ItemPhoto, so rebinding the same
						// photo reuses it. It copies the slot's template and shows the photo's
						// thumbnail texture.
						if( null == m_Data.m_PhotosSubItems[i].materialThumbnail )
						{
							m_Data.m_PhotosSubItems[i].materialThumbnail = new Material(m_Controllers.m_OrigItemMaterial[i]);
							m_Data.m_PhotosSubItems[i].materialThumbnail.name += "_" + backgroundPostfixCounter;
							backgroundPostfixCounter++;
							
							m_Data.m_PhotosSubItems[i].materialThumbnail.mainTexture = m_Data.m_PhotosSubItems[i].textureThumbnail;
						}
						
						m_Controllers.m_Images[i].Material = m_Data.m_PhotosSubItems[i].materialThumbnail; 
						
						Rect localPosition = m_Controllers.m_Images[i].GuiTransform.LocalPosition;
						Rect localPositionShadow = m_Controllers.m_Shadows[i].GuiTransform.LocalPosition;
						Rect buttonPosition = m_Controllers.m_ItemButton[i].GuiTransform.LocalPosition;

						// Widths follow the photo's shape but never exceed the default ratio. With
						// a default of 1.5 and a height of 100, a 600x800 thumbnail gives 0.75 and
						// a width of 75, while a 1200x600 one is clamped to 1.5 and a width of
						// 150.
						float aspectRatio = ((float)m_Data.m_PhotosSubItems[i].materialThumbnail.mainTexture.width/(float)m_Data.m_PhotosSubItems[i].materialThumbnail.mainTexture.height);
						aspectRatio = Mathf.Min( aspectRatio , m_Controllers.m_DefaultAspectRatio );

						localPosition.width = localPosition.height * aspectRatio;
						m_Controllers.m_Images[i].GuiTransform.LocalPosition = localPosition;
						
						localPositionShadow.width = localPositionShadow.height * aspectRatio;
						m_Controllers.m_Shadows[i].GuiTransform.LocalPosition = localPositionShadow;
						
						buttonPosition.width = buttonPosition.height * aspectRatio * 1.015f;
						m_Controllers.m_ItemButton[i].GuiTransform.LocalPosition = buttonPosition;
						
						Rect deleteButtonPosition = m_Controllers.m_DeleteButton[i].GuiTransform.LocalPosition;
						Vector2 deleteButtonCenter = deleteButtonPosition.center;
						// The delete button is centered at an x equal to the image width.
						deleteButtonCenter.x = localPosition.width;
						deleteButtonPosition.center = deleteButtonCenter;
						m_Controllers.m_DeleteButton[i].GuiTransform.LocalPosition = deleteButtonPosition;
					}

					m_Controllers.m_OccupiedGroups[i].IsVisible = true;
					m_Controllers.m_EmptyGroups[i].IsVisible 	= false;
					m_Controllers.m_Images[i].IsVisible 		= true; 
					// In tap-to-delete mode the delete button replaces the item button, so each
					// slot answers to only one of them.
					m_Controllers.m_DeleteButton[i].IsVisible   = m_Inventory.GuiPhotoEditor.tapToDeletePhoto;
					m_Controllers.m_ItemButton[i].IsVisible     = !m_Inventory.GuiPhotoEditor.tapToDeletePhoto;
					m_Controllers.m_PhotoGroups[i].IsVisible    = true;
				}
				else
				{
					m_Controllers.m_PhotoGroups[i].IsVisible = false;
				}
			}
		}
		
		// Shown when there is no row or the row is empty, such as the m_FakeItems row bound when
		// there are no photos.
		m_NoPhotosCaption.IsVisible = !((m_Data != null) && (m_Data.m_PhotosSubItems.Count > 0));
	}
	
	/// <summary>
	/// Finds the column of the pressed delete button, ignoring columns beyond the row's photo
	/// count. The template material is restored before the inventory deletes that photo.
	/// </summary>
	private void OnDeleteButtonReleased(GuiButton button)
	{
		for(int i = 0 ; i < m_Controllers.m_DeleteButton.Length ; ++i)
		{
			if(m_Data.m_PhotosSubItems.Count > i && button == m_Controllers.m_DeleteButton[i])
			{
				if(null != m_Controllers.m_OrigItemMaterial[i])
				{
					m_Controllers.m_Images[i].Material = m_Controllers.m_OrigItemMaterial[i];
				}
				
				m_Inventory.DeleteItem(m_Data, i);
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Releases while the grid is being dragged are ignored, so finishing a drag over a photo does
	/// not open it. Otherwise the photo in the pressed button's column is opened for editing.
	/// </summary>
	private void OnItemButtonReleased(GuiButton button)
	{
		if(m_Inventory.scrollerGrid.IsDragging == true)
			return;
		
		for(int i = 0 ; i < m_Controllers.m_ItemButton.Length ; ++i)
		{
			if(button == m_Controllers.m_ItemButton[i])
			{
				m_Inventory.ShowPhotoEdit(m_Data,i);			
			}
		}
	}
	
}

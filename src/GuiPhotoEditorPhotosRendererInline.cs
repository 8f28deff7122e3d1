/*
 * Shows one photo at full size in the inline scroller and opens it fullscreen on a double tap. The
 * Inline provider sets Inventory, Index and Data. Binding a different photo marks a change, and
 * OnUpdate then starts RenderAndShow. That coroutine waits for the provider's CanRender gate,
 * applies filter and border, and displays the image. Until then, and whenever no photo is bound,
 * the loading image is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CustomExtensions;

public class GuiPhotoEditorPhotosRendererInline : GuiListItemRenderer 
{
	/// <summary>
	/// Seconds allowed between two taps for them to count as a double tap.
	/// </summary>
	private const float MAX_DOUBLE_TOUCH_INTERVAL = 0.5f;
	private GuiPhotoEditorPhotosInventory.Inline m_Inventory;
	
	private GuiImage	m_LoadingImage;
	private GuiImage	m_PictureImage;
	private GuiImage	m_ImageBackground;
	private GuiImage	m_ImageShadow;
	private GuiText		m_NoPhotoLabel;
	private GuiButton	m_ImageButton;
	
	private ItemPhoto	m_Data;
	/// <summary>
	/// Set only when a different photo is bound, and reset by OnUpdate once handled.
	/// </summary>
	private bool		m_DataChanged = false;
	
	private float m_ImageDoubleTouchStartTime = 0;
	private float m_DefaultAspectRatio;
	private float m_DefaultShadowAspectRatio;


	public ItemPhoto Data
	{
		set
		{
			OnData(value);
		}
	}
	
	public GuiPhotoEditorPhotosInventory.Inline Inventory
	{
		set
		{
			m_Inventory = value;
		}
	}
	
	public int Index
	{
		get;
		set;
	}
	
	/// <summary>
	/// Drops the full-size and rendered material and texture held by the bound photo, so they must
	/// be rebuilt when it is shown again.
	/// </summary>
	protected override void OnClearData()
	{
		if(null != m_Data)
		{
			m_Data.materialFull = null;
			m_Data.textureFull = null;
			m_Data.materialRender = null;
			m_Data.textureRender = null;
		}
	}
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_LoadingImage		= this.GetChild<GuiImage>("LoadingImg");
		m_PictureImage		= this.GetChild<GuiImage>("PictureImage");
		m_NoPhotoLabel		= this.GetChild<GuiText>("Label");
		m_ImageButton		= this.GetChild<GuiButton>("ButtonPicture");		   
		m_ImageShadow = this.GetChild<GuiImage>("Shadow");
		m_ImageBackground = this.GetChild<GuiImage>("Background");

		Rect localPosition = m_PictureImage.GuiTransform.LocalPosition;
		// Default ratios from the layout; DisplayImage never makes the images wider than these.
		m_DefaultAspectRatio = localPosition.width/localPosition.height;

		Rect localPositionShadow = m_ImageShadow.GuiTransform.LocalPosition;
		m_DefaultShadowAspectRatio = localPositionShadow.width/localPositionShadow.height;

		m_ImageButton.InputOpacity = E_InputOpacity.Transparent;

		m_ImageButton.Released += OnItemButtonReleased;
	}
	
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
	
	/// <summary>
	/// After a change, rendering restarts unless the photo is already selected and has its render
	/// texture and material. Earlier coroutines are stopped first, so only one render runs. With no
	/// photo bound, the loading image is shown every frame.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		if(m_DataChanged && m_Data != null)
		{
			if (m_Data != PhotoEditor.Instance.selectedItemPhoto || 
			    m_Data.textureRender == null || m_Data.materialRender == null )
			{
				StopAllCoroutines();	
				StartCoroutine(RenderAndShow());
			}
			
			m_DataChanged = false;
		}
		else if(m_Data == null)
		{
			DisplayLoading();
		}
	}
	
	protected override void OnHidden()
	{
		base.OnHidden();

		// Pending renders are stopped and the photo unbound, so the next Data assignment counts as
		// a change.
		StopAllCoroutines();
		m_Data = null;
		
		DisplayLoading();
	}
	
	private void OnData(ItemPhoto data)
	{
		if(m_Data != data)
		{
			m_Data = data;
			m_DataChanged = true;
		}
		
		// Cleared on every bind. The picture is shown only when both full and render materials
		// exist; otherwise the loading image appears.
		m_PictureImage.Material = null;
		
		if(data != null)
		{
			
			if(m_Data.materialFull == null || m_Data.materialRender == null)
			{
				DisplayLoading();
			}
			else
			{
				DisplayImage();
			}
		}
	}
	
	private void DisplayImage()
	{
		if(null != m_LoadingImage)
			m_LoadingImage.IsVisible = false;
		
		if(null != m_NoPhotoLabel)
			m_NoPhotoLabel.IsVisible = false;
		
		if(null != m_PictureImage)
		{
			m_PictureImage.IsVisible = true;
			m_PictureImage.Material = m_Data.materialRender;

			if (null != m_Data.textureFull)
			{
				// The picture narrows to the photo's ratio, capped at the default, and is centered
				// in the default width. For example, height 100, default 1.5 and a square photo
				// give width 100, full width 150 and x 25.
				Rect localPosition = m_PictureImage.GuiTransform.LocalPosition;
				float aspectRatio = ((float)m_Data.textureFull.width/(float)m_Data.textureFull.height);
				aspectRatio = Mathf.Min( aspectRatio , m_DefaultAspectRatio );

				localPosition.width = localPosition.height * aspectRatio;

				float fullWidth = localPosition.height * m_DefaultAspectRatio;
				localPosition.x = (fullWidth - localPosition.width) * 0.5f;

				m_PictureImage.GuiTransform.LocalPosition = localPosition;

				Rect localPositionBackground = m_ImageBackground.GuiTransform.LocalPosition;
				localPositionBackground.width = localPositionBackground.height * aspectRatio;

				fullWidth = localPositionBackground.height * m_DefaultAspectRatio;
				localPositionBackground.x = (fullWidth - localPositionBackground.width) * 0.5f;

				m_ImageBackground.GuiTransform.LocalPosition = localPositionBackground;

				// The shadow is capped by its own default ratio instead of the picture's.
				Rect localPositionShadow = m_ImageShadow.GuiTransform.LocalPosition;
				aspectRatio = ((float)m_Data.textureFull.width/(float)m_Data.textureFull.height);
				aspectRatio = Mathf.Min( aspectRatio , m_DefaultShadowAspectRatio );

				localPositionShadow.width = localPositionShadow.height * aspectRatio;

				fullWidth = localPositionBackground.height * m_DefaultAspectRatio;
				localPositionShadow.x = (fullWidth - localPositionShadow.width) * 0.5f;

				m_ImageShadow.GuiTransform.LocalPosition = localPositionShadow;
			}
		}
	}
	
	private void DisplayLoading()
	{
		if(null != m_LoadingImage)
			m_LoadingImage.IsVisible = true;
		
		if(null != m_NoPhotoLabel)
			m_NoPhotoLabel.IsVisible = false;
		
		if(null != m_PictureImage)
			m_PictureImage.IsVisible = false;
	}
	/// <summary>
	/// Taps during an inline scroll are ignored. The first tap records its time, a second tap
	/// within 0.5 seconds opens the fullscreen image, and a slower tap restarts the timing.
	/// </summary>
	private void OnItemButtonReleased(GuiButton button)
	{
		if(m_Inventory.IsScrolling == true)
		{
			return;
		}
		
		if (m_ImageDoubleTouchStartTime <= 0)
		{
			m_ImageDoubleTouchStartTime = Time.time;
			return;
		}

		if (Time.time - m_ImageDoubleTouchStartTime <= MAX_DOUBLE_TOUCH_INTERVAL)
		{
			m_Inventory.GuiPhotoEditor.ShowFullscreenImage(m_Data);
		}
		else
		{
			m_ImageDoubleTouchStartTime = Time.time;
		}
	}
	
	private IEnumerator RenderAndShow()
	{
		// Polls the provider's gate once per frame, so during a scroll only the first waiting
		// render gets through until the scroll ends.
		while(m_Inventory.CanRender == false)
			yield return null;
		
		PhotoEditor.Instance.UpdateFilterAndBorderOnItem( m_Data );
		
		DisplayImage();
	}
}

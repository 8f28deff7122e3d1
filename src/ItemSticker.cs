/*
 * Wraps a Sticker for GUI drawing and supplies its thumbnail texture and UV rect, falling back
 * when the sticker or its texture is missing.
 */
using UnityEngine;

public sealed class ItemSticker
{
	//
	// Fields/Consts
	//
	public Material GuiMaterial;
	public bool ShowSeparator;
	
	//
	// Properties
	//
	public Sticker Sticker { get; private set; }
	
	public Category Category { get { return Sticker != null ? Sticker.Category : Category.None; } }
	public int NameId { get { return Sticker != null ? Sticker.NameId : 0; } }
	
	public Texture2D GuiTexture { get { return GetGuiTexture(); } }
	public Rect GuiMapping { get { return GetGuiMapping(); } }
	
	public ItemSticker( Sticker sticker )
	{
		Sticker = sticker;
	}
	
	/// <summary>
	/// Destroys the GUI material and drops the sticker; afterwards Category is None, NameId is 0
	/// and GuiTexture is null.
	/// </summary>
	public void Destroy()
	{
		if ( GuiMaterial != null )
		{
			GameObject.Destroy( GuiMaterial );
			GuiMaterial = null;
		}
		Sticker = null;
	}
	
	private Texture2D GetGuiTexture()
	{
		if ( Sticker == null )
		{
			return null;
		}
		
		return Sticker.Thumbnail.Texture != null ? Sticker.Thumbnail.Texture : StickerShop.StickerTexturePlaceholder;
	}

	private Rect GetGuiMapping()
	{
		// Without a loaded thumbnail the full rect (0,0,1,1) is used, so the placeholder from
		// GetGuiTexture is drawn whole.
		if ( Sticker == null || Sticker.Thumbnail.Texture == null )
		{
			return new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
		}
		
		return Sticker.Thumbnail.Mapping;
	}
}

/*
 * Shows one sticker in a draggable list. SetData stores the item and tint, and only when either
 * changes does OnData apply them. The image and shadow share a material built from the image's
 * template material with the item's texture, and the label and separator are shown or hidden per
 * item.
 */
using UnityEngine;

public sealed class GuiStickerRenderer : GuiListDraggableItemRenderer
{
	private ItemSticker m_Item;

	private Color m_Color = Color.white;

	private GuiImage m_Image;

	private GuiImage m_Shadow;

	private GuiText m_Label;

	private GuiBehaviour m_Separator;

	public void SetData(ItemSticker item, Color color)
	{
		// Re-applies only on a change. OnClearData passes null and white, and OnData returns early
		// after they are stored.
		if (m_Item != item || !(m_Color == color))
		{
			m_Item = item;
			m_Color = color;
			OnData();
		}
	}

	protected override void OnClearData()
	{
		SetData(null, Color.white);
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		GuiBehaviour child = GetChild<GuiBehaviour>("/Item", recursive: true);
		m_Image = child.GetChild<GuiImage>("Image", recursive: true);
		m_Shadow = child.GetChild<GuiImage>("Shadow");
		m_Label = child.GetChild<GuiText>("Label");
		m_Separator = GetChild<GuiImage>("/Separator");
	}

	private void OnData()
	{
		if (m_Item == null)
		{
			return;
		}
		if (m_Item.GuiTexture == null)
		{
			return;
		}
		if (m_Image.Material == null)
		{
			return;
		}
		if (m_Item.GuiMaterial == null)
		{
			// The material is created once and cached on the item for reuse; its name joins the
			// template and texture names.
			m_Item.GuiMaterial = new Material(m_Image.Material);
			m_Item.GuiMaterial.name = $"{m_Image.Material.name}_{m_Item.GuiTexture.name}";
			m_Item.GuiMaterial.SetTexture("_MainTex", m_Item.GuiTexture);
		}
		m_Image.IsVisible = true;
		m_Image.Material = m_Item.GuiMaterial;
		m_Image.Mapping = m_Item.GuiMapping;
		m_Image.Color = m_Color;
		if (m_Shadow != null)
		{
			m_Shadow.IsVisible = true;
			m_Shadow.Material = m_Item.GuiMaterial;
			m_Shadow.Mapping = m_Item.GuiMapping;
		}
		if (m_Label != null)
		{
			// The label is hidden when NameId is 0.
			m_Label.IsVisible = m_Item.NameId != 0;
			m_Label.TextID = m_Item.NameId;
		}
		if (m_Separator != null)
		{
			m_Separator.IsVisible = m_Item.ShowSeparator;
		}
	}
}

using UnityEngine;

// An image: a material drawn in the rect, tinted by Color, the part of its texture given by Mapping.
public class GuiImage : GuiDisplayObject
{
	[SerializeField] private Material m_Material;
	[SerializeField] private Color m_Color = Color.white;
	[SerializeField] private Rect m_Mapping = new Rect(0, 0, 1, 1);

	public Material Material
	{
		get { return m_Material; }
		set { m_Material = value; }
	}

	public Color Color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public Rect Mapping
	{
		get { return m_Mapping; }
		set { m_Mapping = value; }
	}
}

/*
 * Holds a photo border and a material field; Destroy does nothing.
 */
using UnityEngine;

public class ItemPhotoBorder
{
	public Material m_Material;
	
	public ItemPhotoBorder( PhotoBorderBase inPhotoBorder ) 
	{
		photoBorder = inPhotoBorder;
	}
	
	public PhotoBorderBase photoBorder { get; set; }
	
	public void Destroy() {}
}

/*
 * Holds a photo effect and a material field; Destroy does nothing.
 */
using UnityEngine;

public class ItemPhotoEffect
{
	public Material m_Material;
	
	public ItemPhotoEffect( PhotoEffectBase inPhotoEffect ) 
	{
		photoEffect = inPhotoEffect;
	}
	
	public PhotoEffectBase photoEffect { get; set; }
	
	public void Destroy() {}
}

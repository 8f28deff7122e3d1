/*
 * Gives a GUI image its own copy of its material and fills the copy's _Params1 vector with the
 * image's screen position, its size, a hide direction and a hide factor. Start clones the
 * material. If a background is set, it remaps the image's texture rect so the image samples the
 * part of the background's texture it covers on screen. It then computes the parameters and
 * assigns the clone.
 */
using UnityEngine;

public class GuiHideAlpha : MonoBehaviour
{
	enum E_HideDirection
	{
		HideLeft,
		HideRight,
		HideUp,
		HideDown
	}

	static int m_MaterialCounter = 0;

	[SerializeField] GameObject m_BackgroundToMap;
	[SerializeField] E_HideDirection m_HideDirection;
	[SerializeField] [Range(1f, 4f)] float m_HideFactor = 2;


	private void Start()
	{
		GuiImage img = GetComponent<GuiImage>();
		if(null != img)
		{
			//create new material
			var mat = new Material(img.Material);
			mat.name = mat.name + "_" + (m_MaterialCounter);
			m_MaterialCounter++;
			//create proper mapping
			if (null != m_BackgroundToMap)
			{
				GuiImage bgImg = m_BackgroundToMap.GetComponent<GuiImage>();
				if (null != bgImg)
				{
					Rect bgInfo = bgImg.GuiTransform.Position;
					Rect imgInfo = img.GuiTransform.Position;

					// Image position and size become fractions of the background's size, then
					// scale the background mapping; e.g. background width 1000, mapping width 1,
					// image x 250 and width 500 give mapping x 0.25 and width 0.5.
					float scaleX = imgInfo.x / bgInfo.width;
					float scaleY = imgInfo.y / bgInfo.height;
					float widthScale = imgInfo.width / bgInfo.width;
					float heightScale = imgInfo.height / bgInfo.height;

					Rect mapping = img.Mapping;
					Rect bgMapping = bgImg.Mapping;

					mapping.x = bgMapping.width * scaleX;
					mapping.y = bgMapping.height * scaleY;
					mapping.width = bgMapping.width * widthScale;
					mapping.height = bgMapping.height * heightScale;
					
					img.Mapping = mapping;
				}
			}
			//calculate proper params
			SetMaterialParams(mat, img);
			//set
			img.Material = mat;
		}
	}

	private void SetMaterialParams(Material material, GuiImage image)
	{
		
		Vector2 canvasCenter = image.GuiTransform.Canvas.ScreenSize * 0.5f;
		Rect imgMoveInfo = image.GuiTransform.Position;

		float offset = 0f;
		float size = 0f;
		if (m_HideDirection == E_HideDirection.HideLeft || m_HideDirection == E_HideDirection.HideRight)
		{
			
			// Both branches equal x / centerX - 1: on a 1000-wide screen, x 750 gives 0.5 and x
			// 250 gives -0.5. Size is width over half the screen, so a full-width image gives 2.
			if(imgMoveInfo.x > canvasCenter.x)
			{
				offset = imgMoveInfo.x - canvasCenter.x;	
				offset /= canvasCenter.x;
			}
			else
			{
				offset = ((1.0f - (imgMoveInfo.x / canvasCenter.x)) * -1.0f);
			}

			size = imgMoveInfo.width / canvasCenter.x;
		}
		else
		{
			// Vertical offset has the opposite sign, 1 - y / centerY, so y 750 on a 1000-high
			// screen gives -0.5.
			if (imgMoveInfo.y > canvasCenter.y)
			{
				offset = imgMoveInfo.y - canvasCenter.y;
				offset /= -canvasCenter.y;
			}
			else
			{
				offset = (1.0f - (imgMoveInfo.y / canvasCenter.y))*1.0f;
			}

			size = imgMoveInfo.height / canvasCenter.y;
		}

		// Direction is packed as its enum index, 0 to 3, beside the hide factor of 1 to 4.
		material.SetVector("_Params1", new Vector4(offset, size, (int)m_HideDirection, m_HideFactor));
	}
}

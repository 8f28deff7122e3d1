using UnityEngine;

// One of the photo studio's backgrounds (its children): a flat picture, a kit's dome, the live camera,
// or a picture from the user's album.
public class BackgroundBase : MonoBehaviour
{
	public enum E_Category
	{
		E_CPlane,
		E_CModel,
		E_CPhoto,
		E_CUserImage,
	}

	public int m_Id;
	public E_Category m_Category;
	// The picture's path under Resources.
	public string m_TextureFullName;
	// Its picture in the list.
	public Texture m_TextureGui;

	public int id
	{
		get { return m_Id; }
	}

	public E_Category category
	{
		get { return m_Category; }
	}

	public string textureFullName
	{
		get { return m_TextureFullName; }
	}

	public Texture textureGui
	{
		get { return m_TextureGui; }
	}
}

using UnityEngine;

// What the world camera shows behind the kit: a picture (named under Resources, or given), or the
// device camera's live view, which hides the picture.
public class Background : MonoBehaviour
{
	private string m_TextureName;
	private Texture m_Texture;
	private bool m_LiveOn;

	public string BackgroundTextureName
	{
		get { return m_TextureName; }
		set
		{
			m_TextureName = value;
			m_Texture = string.IsNullOrEmpty(value) ? null : Resources.Load(value, typeof(Texture)) as Texture;
			Apply();
		}
	}

	public Texture BackgroundTexture
	{
		get { return m_Texture; }
		set
		{
			m_Texture = value;
			Apply();
		}
	}

	public bool IsLiveBackgroundOn()
	{
		return m_LiveOn;
	}

	public void TurnOnLiveBackground(bool on, bool immediately)
	{
		m_LiveOn = on;
		Apply();
	}

	// The picture goes on this object's renderer, when it has one.
	private void Apply()
	{
		Renderer backgroundRenderer = GetComponent<Renderer>();
		if (backgroundRenderer == null)
		{
			return;
		}

		if (backgroundRenderer.sharedMaterial != null)
		{
			backgroundRenderer.sharedMaterial.mainTexture = m_Texture;
		}
		backgroundRenderer.enabled = m_Texture != null && !m_LiveOn;
	}
}

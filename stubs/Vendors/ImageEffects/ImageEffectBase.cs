// Stand-in for Unity's Standard Assets image effect base: holds the effect's shader and makes its material; the effects' OnRenderImage runs on the plain renderer.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;

	private Material m_Material;

	protected void Start()
	{
		// An effect without a shader has nothing to draw with.
		if (shader == null) enabled = false;
	}

	protected Material material
	{
		get
		{
			if (m_Material == null && shader != null) m_Material = new Material(shader);
			return m_Material;
		}
	}
}

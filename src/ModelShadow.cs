using UnityEngine;

// The soft shadow under the kit: before each frame the target group is drawn from this object (the
// caster, above it) straight down, into the shadow texture, by the game's shadow camera.
public class ModelShadow : MonoBehaviour
{
	private const int TextureSize = 256;

	// How dark the shadow is, 0 .. 1.
	public float lightnessMod = 1f;

	private Model m_Model;
	private Group m_Group;
	private float m_CastingDistance;
	private RenderTexture m_Texture;

	public void SetTarget(Model model, Group group)
	{
		m_Model = model;
		m_Group = group;
	}

	public void SetCastingDistance(float distance)
	{
		m_CastingDistance = distance;
	}

	public void OnPreCull()
	{
		GameCamera gameCamera = GameCamera.Instance;
		if (m_Model == null || m_Group == null || m_Group.empty || gameCamera == null || gameCamera.ShadowCamera == null)
		{
			return;
		}

		if (m_Texture == null)
		{
			m_Texture = new RenderTexture(TextureSize, TextureSize, 0);
		}

		Camera shadowCamera = gameCamera.ShadowCamera;
		shadowCamera.transform.position = transform.position;
		shadowCamera.transform.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
		shadowCamera.orthographic = true;
		shadowCamera.orthographicSize = Mathf.Max(m_Group.bounds.extents.x, m_Group.bounds.extents.z);
		shadowCamera.farClipPlane = m_CastingDistance;
		shadowCamera.backgroundColor = new Color(1f, 1f, 1f, 1f - lightnessMod);
		gameCamera.RenderShadow(m_Texture);
	}

	// The shadow is drawn before the frame; nothing is left to undo after it.
	public void OnPostRender()
	{
	}

	private void OnDestroy()
	{
		if (m_Texture != null)
		{
			m_Texture.Release();
			Destroy(m_Texture);
		}
	}
}

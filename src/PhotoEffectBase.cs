/*
 * A selectable photo effect that carries an id, a label, a price and a 168×100 preview texture. It
 * registers with the editor's effect manager while it exists. Its ProcessEffect asks each enabled
 * procedure component on the same GameObject to queue its material on the render manager. The
 * batch is executed separately, and only non-thumbnail runs record the effect's id on the item.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoEffectBase : MonoBehaviour
{
	[SerializeField] private int m_Id;
	[SerializeField] private LocalizedText m_LabelId;
	[SerializeField] private float m_Price;

	private RenderTexture m_TextureRender;
	private PhotoEffectProcedureBase[] m_EffectProcedures;

	public int id { get { return m_Id; } }
	public int labelId { get { return (int)m_LabelId; } }
	public Texture textureRender { get { return m_TextureRender; } }
	public float price { get { return m_Price; } }

	private void Awake()
	{
		// Created per instance and named with the id.
		m_TextureRender = new RenderTexture(168, 100, 0, RenderTextureFormat.Default);
		m_TextureRender.name = "PhotoEffect_" + m_Id;
		if (null != PhotoEditor.Instance)
		{
			PhotoEditor.Instance.photoEffectManager.RegisterPhotoEffect(this);
		}
		RefreshEffectProcedures();
	}

	private void OnDestroy()
	{
		if (null != PhotoEditor.Instance)
		{
			PhotoEditor.Instance.photoEffectManager.UnregisterPhotoEffect(this);
		}
	}

	public void ProcessEffect(ItemPhoto item, bool thumbnail)
	{
		// In realtime mode the components are re-scanned on every call, so procedures added or
		// removed at runtime take effect.
		if (PhotoEditor.Instance.photoRenderManager.m_RealtimeRender)
		{
			RefreshEffectProcedures();
		}
		if (null != m_EffectProcedures)
		{
			for (int i = 0, c = m_EffectProcedures.Length; i < c; ++i)
			{
				// Passes follow GetComponents order; disabled procedures queue nothing.
				if (m_EffectProcedures[i].enabled)
				{
					m_EffectProcedures[i].ProcessEffect();
				}
			}
			if (null != item && !thumbnail)
			{
				// Recorded even when no procedure was enabled.
				item.SetDesiredEffect(id);
			}
		}
	}

	private void RefreshEffectProcedures()
	{
		m_EffectProcedures = GetComponents<PhotoEffectProcedureBase>();
	}
}

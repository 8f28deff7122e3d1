/*
 * A photo border as a component. It owns a small preview render texture and stays registered with
 * the editor's effect manager while it exists. To apply the border it runs each enabled sibling
 * procedure component, and each of those queues its material on the render manager.
 * PhotoEditor.RenderPhoto calls ProcessBorder after it sets the input and output textures and
 * before it executes the render batch.
 */
using UnityEngine;

public class PhotoBorderBase : MonoBehaviour {

	#region SERIALIZE FIELDS

	[SerializeField]
	private int						m_Id;
	[SerializeField]
	private LocalizedText			m_LabelId;
	[SerializeField]
	private float					m_Price;

	#endregion

	#region PRIVATE MEMBERS

	private RenderTexture			m_TextureRender;
	/// <summary>
	/// Sibling procedure components on this GameObject, in the order GetComponents returns them;
	/// that order is the order the border steps are queued.
	/// </summary>
	private PhotoBorderProcedureBase[]	m_BorderProcedures;


	#endregion

	#region PUBLIC MEMBERS

	public int id {
		get {return m_Id;}
	}
	public int labelId {
		get {return (int)m_LabelId;}
	}
	public Texture textureRender {
		get {return m_TextureRender;}
	}

	public float price {
		get { return m_Price; }
	}

	#endregion

	#region EVENTS AND METHODS

	/// <summary>
	/// The border is registered only if PhotoEditor.Instance already exists when this Awake runs;
	/// otherwise it never joins the manager's list. The 200x112 texture is the target that
	/// RenderBorderIcons draws this border's icon into.
	/// </summary>
	private void Awake() {
		m_TextureRender = new RenderTexture (200, 112, 0);
        m_TextureRender.name = "PhotoBorder_" + m_Id;
		if (null != PhotoEditor.Instance) {
			PhotoEditor.Instance.photoEffectManager.RegisterPhotoBorder (this);
		}
		RefreshBorderProcedures();
	}

	private void OnDestroy() {
		if (null != PhotoEditor.Instance) {
			PhotoEditor.Instance.photoEffectManager.UnregisterPhotoBorder (this);
		}
	}

	/// <summary>
	/// Disabled procedures are skipped. With thumbnail true, as in icon renders, the item's border
	/// id is left unchanged.
	/// </summary>
	public void ProcessBorder(ItemPhoto item, bool thumbnail) {
		// With realtime rendering on, procedures are fetched again on every call so that added or
		// removed components take effect; otherwise the array cached in Awake is reused.
		if (PhotoEditor.Instance.photoRenderManager.m_RealtimeRender) {
			RefreshBorderProcedures();
		}
		for (int i = 0, count = m_BorderProcedures.Length; i < count; ++i) {
			if (m_BorderProcedures[i].enabled) {
				m_BorderProcedures[i].ProcessBorder();
			}
		}
		if (item != null && !thumbnail) {
			item.SetDesiredBorder( id );
		}
	}

	/// <summary>
	/// Same procedure pass as ProcessBorder, but with no item whose border id needs updating.
	/// </summary>
	public void ProcessBorderPhotoStudio() {
		if (PhotoEditor.Instance.photoRenderManager.m_RealtimeRender) {
			RefreshBorderProcedures();
		}
		for (int i = 0, count = m_BorderProcedures.Length; i < count; ++i) {
			if (m_BorderProcedures[i].enabled) {
				m_BorderProcedures[i].ProcessBorder();
			}
		}
	}

	private void RefreshBorderProcedures() {
		m_BorderProcedures = GetComponents<PhotoBorderProcedureBase>();
	}

	#endregion

}

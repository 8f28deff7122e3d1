/*
 * The photo editor singleton. It tracks the selected photo, effect and border, and renders a photo
 * by sending its full texture through the chosen effect and border steps into an output texture.
 * Effects and borders come from a PhotoEffectManager that those components register into
 * themselves. Icon renders redraw the selected photo once per effect or border into that entry's
 * own preview texture, and only after the selected photo changes. Render textures for items come
 * from two static slots that are handed out in turn.
 */
using UnityEngine;

public class PhotoEditor : MonoBehaviour {

	#region SERIALIZED FIELDS

	[SerializeField]
	private Material							m_FilteringMaterial;

	#endregion
	#region STATIC AND CONSTANTS

	/// <summary>
	/// Index of the slot, 0 or 1, that the next item receives; SetUsableRenderTexture advances it.
	/// </summary>
	private static int						m_CurrentRenderId = 0;
	private static Material[] m_MaterialRender = new Material[2];
	private static RenderTexture[] m_TextureRender = new RenderTexture[2];
	#endregion

	#region MEMBERS

	/// <summary>
	/// Set when the selected photo changes; RenderEffectIcons clears it, so effect icons are
	/// redrawn once per change.
	/// </summary>
	private bool							m_NeedRerenderEffects;
	/// <summary>
	/// Set when the selected photo changes; RenderBorderIcons clears it, so border icons are
	/// redrawn once per change.
	/// </summary>
	private bool							m_NeedRerenderBorders;
	private ItemPhoto						m_SelectedItemPhoto;
	private PhotoEditorRenderManager		m_PhotoRenderManager;

	#endregion

	#region PROPERTIES

	public static PhotoEditor Instance { get; private set; }

	public Material customFilterMaterial {
		get { return m_FilteringMaterial; }
	}

	public bool isShown {
		get { return gameObject.activeSelf; }
	}

	public ItemPhotoBorder selectedPhotoBorder { get; set; }

	public ItemPhotoEffect selectedPhotoEffect { get; set; }

	public ItemPhoto selectedItemPhoto {
		get {
			return m_SelectedItemPhoto;
		}
		set {
			// Only an actual change marks the icons for redraw; assigning the same photo again
			// does not.
			if (m_SelectedItemPhoto != value) {
				m_NeedRerenderBorders = true;
				m_NeedRerenderEffects = true;
			}
			m_SelectedItemPhoto = value;
		}
	}

	public PhotoEffectManager photoEffectManager { get; private set; }

	public PhotoEditorRenderManager photoRenderManager {
		get { return m_PhotoRenderManager; }
	}

	public int modelNameId {
		get;
		set;
	}

	public int selectedPhotoBorderId {
		// Returns -1 when the selected entry wraps no border.
		get { return (selectedPhotoBorder.photoBorder != null) ? selectedPhotoBorder.photoBorder.id : -1; }
		// FindPhotoBorder gives null when no border has this id.
		set { selectedPhotoBorder = this.photoEffectManager.FindPhotoBorder(value); }
	}

	public int selectedPhotoEffectId {
		get { return (selectedPhotoEffect.photoEffect != null) ? selectedPhotoEffect.photoEffect.id : -1; }
		set { selectedPhotoEffect = this.photoEffectManager.FindPhotoEffect(value); }
	}

	/// <summary>
	/// The material in the current slot; assigning null clears its texture and destroys it, and any
	/// other value replaces the slot's entry.
	/// </summary>
	private Material materialRender
	{
		get
		{
			return m_MaterialRender
				[m_CurrentRenderId];
		}
		set
		{
			if( null==value )
			{
				if( null != m_MaterialRender[m_CurrentRenderId] )
				{
					m_MaterialRender
						[m_CurrentRenderId].mainTexture = null;
					Destroy( m_MaterialRender
						[m_CurrentRenderId] );
					m_MaterialRender
						[m_CurrentRenderId] = null;
				}
			}
			else
			{
				m_MaterialRender
					[m_CurrentRenderId] = value;
			}
		}
	}
	/// <summary>
	/// Created on first read at the item photo size with point filtering; assigning null destroys
	/// the current slot's texture, and other values are ignored.
	/// </summary>
	private static RenderTexture textureRender
	{
		get
		{
			if( null==m_TextureRender[m_CurrentRenderId] )
			{
				m_TextureRender[m_CurrentRenderId] = new RenderTexture( ItemPhoto.photoSizeX , ItemPhoto.photoSizeY , 0 );
				m_TextureRender[m_CurrentRenderId].name = "ItemPhoto-static"+(m_CurrentRenderId+1);
				m_TextureRender[m_CurrentRenderId].filterMode = FilterMode.Point;
			}
			return m_TextureRender[m_CurrentRenderId];
		}
		set
		{
			if( null==value )
			{
				Destroy( m_TextureRender[m_CurrentRenderId] );
				m_TextureRender[m_CurrentRenderId] = null;
			}
		}
	}
	#endregion

	#region EVENTS AND METHODS

	/// <summary>
	/// A second editor destroys its own GameObject and leaves the first as Instance.
	/// </summary>
	void Awake() {
		if (Instance) {
			Destroy(this.gameObject);
			return;
		}

		Instance = this;
		selectedPhotoBorder = null;
		selectedPhotoEffect = null;
		photoEffectManager = new PhotoEffectManager();
		m_PhotoRenderManager = this.gameObject.GetComponent<PhotoEditorRenderManager>();
	}

	/// <summary>
	/// The editor starts hidden until Show(true) is called.
	/// </summary>
	void Start() {
		this.gameObject.SetActive(false);
	}

	void OnDestroy() {
		if (Instance == this) {
			Instance = null;
		}
		selectedPhotoEffect = null;
		photoEffectManager = null;
		selectedPhotoBorder = null;
	}

	/// <summary>
	/// Arguments left null fall back to the selected photo and to the effect and border ids stored
	/// on that photo. With renderLogo false the steps run in thumbnail mode. The steps queue their
	/// materials between setting the textures and ExecuteRenderBatch, so that order has to stay.
	/// </summary>
	public void RenderPhoto(bool renderLogo = true, ItemPhoto sourceItemPhoto = null, ItemPhotoEffect photoEffect = null, ItemPhotoBorder photoBorder = null, Texture targetTexture = null) {
		// Update selected item if none provided
		if (sourceItemPhoto == null) {
			sourceItemPhoto = selectedItemPhoto;
			if (sourceItemPhoto == null) {
				return;
			}
		}
		if (sourceItemPhoto.textureRender == null) {
			return;
		}
		// Update photo effect if none provided
		if (photoEffect == null) {
			photoEffect = photoEffectManager.FindPhotoEffect(sourceItemPhoto.effectId);
		}
		// Update photo border if none provided
		if (photoBorder == null) {
			photoBorder = photoEffectManager.FindPhotoBorder(sourceItemPhoto.borderId);
		}
		if (targetTexture == null) {
			targetTexture = sourceItemPhoto.textureRender;
		}
		photoRenderManager.SetInputTexture(sourceItemPhoto.textureFull);
		photoRenderManager.SetOutputTexture(targetTexture);
		if (photoEffect != null) {
			photoEffect.photoEffect.ProcessEffect(sourceItemPhoto, !renderLogo);
		}
		if (photoBorder != null) {
			photoBorder.photoBorder.ProcessBorder(sourceItemPhoto, !renderLogo);
		} else {
			sourceItemPhoto.SetDesiredBorder(0);
		}
		photoRenderManager.ExecuteRenderBatch(renderLogo);
	}

	public delegate void ShowPhotoEditorDelegate(bool show, int modelNameId, string packageName);

	public ShowPhotoEditorDelegate ShowPhotoEditor;

	/// <summary>
	/// Showing resets all three selections. Clearing the selected photo marks the icons for redraw
	/// only if a photo was selected before. Hiding clears only the effect and asks PhotoStudio, if
	/// present, to update its counts. Listeners are told in both cases.
	/// </summary>
	public void Show(bool show, GuiFrontend frontend, int mNameId, string packageName) {
		gameObject.SetActive(show);
		if (show) {
			modelNameId = mNameId;
			Instance.photoRenderManager.modelNameTextureName = packageName;
			selectedPhotoBorder = null;
			selectedPhotoEffect = null;
			selectedItemPhoto = null;
		} else {
			selectedPhotoEffect = null;
			if(null!=PhotoStudio.Instance)PhotoStudio.Instance.UpdatePhotosCountByModel();
		}
		if (ShowPhotoEditor != null) ShowPhotoEditor (show,modelNameId, packageName);
	}

	public void SelectPhotoBorder(int index) {
		// For indexes 1 to 7, a PlayerPrefs value of 0 under that index's key passes the key to
		// tishi.ti.tishi1 and selects nothing. Any other index, or a nonzero value, selects the
		// border at that list position. The list is sorted by id.
		if (index == 1 && PlayerPrefs.GetInt ("choosejiangli8") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli8");
		} else if (index == 2 && PlayerPrefs.GetInt ("choosejiangli9") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli9");
		} else if (index == 3 && PlayerPrefs.GetInt ("choosejiangli10") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli10");
		} else if (index == 4 && PlayerPrefs.GetInt ("choosejiangli11") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli11");
		} else if (index == 5 && PlayerPrefs.GetInt ("choosejiangli12") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli12");
		} else if (index == 6 && PlayerPrefs.GetInt ("choosejiangli13") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli13");
		} else if (index == 7 && PlayerPrefs.GetInt ("choosejiangli14") == 0) {
			tishi.ti.tishi1 ("border", "choosejiangli14");
		} else {
			tishi.ti.tishi2 ();
			selectedPhotoBorder = photoEffectManager.photoBorders [index];
			RenderPhoto (true, selectedItemPhoto, selectedPhotoEffect, selectedPhotoBorder,null);
		}
	}

	/// <summary>
	/// Each border icon shows the selected photo with its own stored effect, because a null effect
	/// is resolved from the photo's effectId, and with that border, drawn into the border's own
	/// texture.
	/// </summary>
	public void RenderBorderIcons() {
		if (!m_NeedRerenderBorders) return;
		for (int i = 0, count = photoEffectManager.photoBorders.Count; i < count; ++i) {
			if (selectedItemPhoto != null) {
				RenderPhoto (false, selectedItemPhoto, null, photoEffectManager.photoBorders [i], photoEffectManager.photoBorders [i].photoBorder.textureRender);
			}
		}
		m_NeedRerenderBorders = false;
	}

	/// <summary>
	/// Gated the same way as SelectPhotoBorder but with its own keys; a passing index selects the
	/// effect at that sorted-list position.
	/// </summary>
	public void SelectPhotoEffect(int index) {
		if (index == 1 && PlayerPrefs.GetInt ("choosejiangli1") == 0) {
			tishi.ti.tishi1 ("effect", "choosejiangli1");
		} else if (index == 2 && PlayerPrefs.GetInt ("choosejiangli2") == 0){
			tishi.ti.tishi1 ("effect", "choosejiangli2");
		} else if (index == 3 && PlayerPrefs.GetInt ("choosejiangli3") == 0){
			tishi.ti.tishi1 ("effect", "choosejiangli3");
		} else if (index == 4 && PlayerPrefs.GetInt ("choosejiangli4") == 0) {
			tishi.ti.tishi1 ("effect", "choosejiangli4");
		} else if (index == 5 && PlayerPrefs.GetInt ("choosejiangli5") == 0){
			tishi.ti.tishi1 ("effect", "choosejiangli5");
		} else if (index == 6 && PlayerPrefs.GetInt ("choosejiangli6") == 0){
			tishi.ti.tishi1 ("effect", "choosejiangli6");
		} else if (index == 7 && PlayerPrefs.GetInt ("choosejiangli7") == 0) {
			tishi.ti.tishi1 ("effect", "choosejiangli7");
		} else {
			tishi.ti.tishi2 ();
			selectedPhotoEffect = photoEffectManager.photoEffects [index];
			RenderPhoto (true, null, selectedPhotoEffect, selectedPhotoBorder,null);
		}
	}

	/// <summary>
	/// Each effect icon uses the photo's stored border, because a null border is resolved from
	/// borderId, and that effect, drawn into the effect's own texture.
	/// </summary>
	public void RenderEffectIcons() {
		if (m_NeedRerenderEffects) {
			Debug.Log (photoEffectManager.photoEffects.Count+string.Empty);
			for (int i = 0, count = photoEffectManager.photoEffects.Count; i < count; ++i) {
				if (selectedItemPhoto != null) {
					RenderPhoto (false, selectedItemPhoto, photoEffectManager.photoEffects [i], null, photoEffectManager.photoEffects [i].photoEffect.textureRender);
				}
			}
			m_NeedRerenderEffects = false;
		}
	}

	/// <summary>
	/// Runs only when the item has no full material. It copies the thumbnail material if there is
	/// one, otherwise it builds one from a named shader, and then binds the full texture.
	/// </summary>
	public void LoadFullTextureOnItem( ItemPhoto item )
	{
		if( null==item.materialFull )
		{
			if( null != item.materialThumbnail )
			{
				item.materialFull = new Material(
					item.materialThumbnail );
			}
			else
			{
				item.materialFull = new Material(
					Shader.Find ( "MADFINGER/Particles/Alpha Blended") );
			}
			item.materialFull.mainTexture = item.textureFull;
		}
	}
	
	/// <summary>
	/// A photo that isn't selected but shares the selected photo's render texture is detached so
	/// that it gets its own slot instead of drawing over the selected one. Missing border or effect
	/// ids fall back to the first list entry, which has the lowest id, and are written back to the
	/// item. Nothing is rendered when no effect exists.
	/// </summary>
	public void UpdateFilterAndBorderOnItem(ItemPhoto item) {
		if (item != selectedItemPhoto && selectedItemPhoto != null && item.textureRender == selectedItemPhoto.textureRender) {
			item.textureRender = null;
		}
		LoadFullTextureOnItem( item );
		this.SetUsableRenderTexture( item );
		
		ItemPhotoBorder border = this.photoEffectManager.FindPhotoBorder(item.borderId);
		if (border == null && this.photoEffectManager.photoBorders.Count > 0) {
			border = this.photoEffectManager.photoBorders[0];
			item.SetDesiredBorder(border.photoBorder.id);
		}
		ItemPhotoEffect effect = this.photoEffectManager.FindPhotoEffect(item.effectId);
		if (effect == null && this.photoEffectManager.photoEffects.Count > 0) {
			effect = this.photoEffectManager.photoEffects[0];
			item.SetDesiredEffect(effect.photoEffect.id);
		}
		if (effect != null) {
			Instance.RenderPhoto(true, item, effect, border, item.textureRender);
		}
	}

	/// <summary>
	/// Two slots are given out in turn. For example, with the index at 0 the first item gets slot 0
	/// and the index becomes 1, the second gets slot 1, and a third gets slot 0 again and shares
	/// the first item's texture.
	/// </summary>
	private void SetUsableRenderTexture( ItemPhoto item )
	{
		if( null==item.materialRender
			||null==item.textureRender )
		{
			if( null==materialRender )
			{
				materialRender = new Material( item.materialFull );
			}
			materialRender.mainTexture = textureRender;
			item.materialRender = materialRender;
			item.textureRender = textureRender;
			m_CurrentRenderId = ( m_CurrentRenderId + 1 ) % 2;
		}
	}

	#endregion

}

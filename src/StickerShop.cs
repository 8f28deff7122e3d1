/*
 * Keeps one active shop that collects registered stickers, resolves each sticker's thumbnail from
 * a per-set atlas loaded from product content, and lists them sorted by category and name. The
 * nested ModelWorkbench attaches to the current Game model. It finds renderers whose materials use
 * the configured sticker shaders and projects the model's sticker records as decals into one
 * shared render texture. While a record is being edited, it swaps those materials to editable
 * shaders. Sticker textures load asynchronously into a cache, and rendering is deferred through a
 * flag that Update checks until the model is complete and loads have settled. Model changes,
 * regained focus and the photo studio detach the workbench and then reattach it, releasing cached
 * textures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;

public sealed class StickerShop : MonoBehaviour
{
	/// <summary>
	/// Lazily creates its RenderTexture from Width, Height and Format, with no depth buffer, on
	/// first access. The workbench hands this same texture to the decal renderer and to every
	/// sticker material.
	/// </summary>
	[Serializable]
	private sealed class RenderTarget
	{
		public RenderTextureFormat Format;
		public int Width = 1024;
		public int Height = 1024;

		RenderTexture m_Texture;

		public RenderTexture Texture { get { if (m_Texture == null) m_Texture = new RenderTexture(Width, Height, 0, Format); return m_Texture; } set { m_Texture = value; } }
	}

	/// <summary>
	/// Groups the default, editable and rubber variants of one sticker shader. Each name getter
	/// caches the shader's name on the first read while that shader is assigned, so lookups compare
	/// stored strings.
	/// </summary>
	[Serializable]
	private sealed class ShaderPair
	{
		public Shader Default;
		public Shader Editable;
		public Shader Rubber;

		string m_DefaultName;
		string m_EditableName;
		string m_RubberName;

		public string DefaultName { get { if (m_DefaultName == null && Default != null) m_DefaultName = Default.name; return m_DefaultName; } }
		public string EditableName { get { if (m_EditableName == null && Editable != null) m_EditableName = Editable.name; return m_EditableName; } }
		public string RubberName { get { if (m_RubberName == null && Rubber != null) m_RubberName = Rubber.name; return m_RubberName; } }
	}

	[SerializeField]
	private AudioClip m_ActivateSound;
	[SerializeField]
	private ShaderPair[] m_StickerShaders;
	[SerializeField]
	private Texture2D m_StickerPlaceholder;
	[SerializeField]
	private RenderTarget m_RenderTarget;

	/// <summary>
	/// Only one instance is kept; while it is unset, every static member below returns an empty or
	/// null result or does nothing.
	/// </summary>
	static StickerShop m_Instance;
	ModelWorkbench m_Workbench;
	/// <summary>
	/// Stickers whose thumbnail is resolved. The list is left unsorted until a reader asks for it,
	/// and m_NeedsSort marks that a sort is owed.
	/// </summary>
	FastList<Sticker> m_Stickers = new FastList<Sticker>();
	/// <summary>
	/// Stickers waiting for their set's atlas to finish loading.
	/// </summary>
	FastList<Sticker> m_PendingStickers = new FastList<Sticker>();
	FastList<Atlas> m_Atlases = new FastList<Atlas>();
	bool m_NeedsSort;
	/// <summary>
	/// Set when the sticker list changes, so the next Update re-resolves model records by name and
	/// fires StickersLoaded.
	/// </summary>
	bool m_ProcessLoadedStickers;
	Action m_StickersLoaded;
	/// <summary>
	/// Cached result of CollectNonEmptyCategories; it is reset to null whenever the sticker list
	/// changes.
	/// </summary>
	Category[] m_NonEmptyCategories;

	/// <summary>
	/// Adding removes the handler first, so subscribing the same delegate twice leaves one
	/// subscription. Handlers added before an instance exists are dropped.
	/// </summary>
	public static event Action StickersLoaded { add { if (m_Instance == null) return; m_Instance.m_StickersLoaded -= value; m_Instance.m_StickersLoaded += value; } remove { if (m_Instance == null) return; m_Instance.m_StickersLoaded -= value; } }
	public static ModelWorkbench Workbench { get { return m_Instance != null ? m_Instance.m_Workbench : null; } }
	/// <summary>
	/// Sorts lazily before handing out the list. The returned wrapper holds the list itself, not a
	/// copy.
	/// </summary>
	public static Enumerable Stickers { get { if (m_Instance == null) return new Enumerable(null); m_Instance.SortStickers(); return new Enumerable(m_Instance.m_Stickers); } }
	public static Category[] NonEmptyCategories { get { if (m_Instance == null) return new Category[0]; m_Instance.CollectNonEmptyCategories(); return m_Instance.m_NonEmptyCategories; } }
	public static Texture2D StickerTexturePlaceholder { get { if (m_Instance == null) return null; return m_Instance.m_StickerPlaceholder; } }

	/// <summary>
	/// A second instance destroys its own GameObject and leaves the first in place. The first
	/// instance creates the workbench with a new TexBasedDecals component, subscribes to model and
	/// photo studio events, and starts hidden.
	/// </summary>
	void Awake()
	{
		if (m_Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		m_Instance = this;
		m_Workbench = new ModelWorkbench(this, gameObject.AddComponent<TexBasedDecals>());

		Game.Instance.ModelPreChange += OnModelChanging;
		Game.Instance.ModelPostChange += OnModelChanged;
		Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;

		Show(false);
	}

	/// <summary>
	/// Only the registered instance tears down, so a duplicate destroyed in Awake returns at once.
	/// Detaching the model through OnModelChanging releases decals and cached textures before the
	/// shared state is cleared.
	/// </summary>
	void OnDestroy()
	{
		if (m_Instance != this)
			return;

		Coroutines.Stop(this);

		OnModelChanging(null, null);

		if (Game.Instance != null)
		{
			Game.Instance.ModelPreChange -= OnModelChanging;
			Game.Instance.ModelPostChange -= OnModelChanged;
			Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
		}

		m_Stickers.Clear();
		m_PendingStickers.Clear();
		m_NonEmptyCategories = null;

		m_StickersLoaded = null;

		m_Workbench = null;
		m_Instance = null;
	}

	/// <summary>
	/// Enabling the shop through Show(true) attaches the current model to the workbench and then
	/// resets that model's state.
	/// </summary>
	void OnEnable()
	{
		OnModelChanged(Game.Instance.Model);

		if (Game.Instance.Model != null)
			Game.Instance.Model.ResetToDefaultState();
	}

	/// <summary>
	/// Regaining focus reattaches the model from scratch. This drops every cached texture, and the
	/// textures its stickers use are loaded again.
	/// </summary>
	void OnApplicationFocus(bool status)
	{
		if (status && m_Workbench != null)
			RefreshStickers();
	}

	/// <summary>
	/// Pending name resolution runs before the workbench render, so a render in the same frame sees
	/// the stickers just resolved.
	/// </summary>
	void Update()
	{
		ProcessLoadedStickers();

		m_Workbench.Update_Internal();
	}

	/// <summary>
	/// Detaches and then reattaches; the order matters because OnModelChanged ignores the call
	/// while a model is still attached.
	/// </summary>
	public static void RefreshStickers()
	{
		if (m_Instance == null)
			return;

		if (Game.Instance == null || Game.Instance.Model == null)
			return;

		m_Instance.OnModelChanging(null, null);
		m_Instance.OnModelChanged(Game.Instance.Model);
	}

	/// <summary>
	/// Setting enabled to true triggers OnEnable, which attaches the current model.
	/// </summary>
	public static void Show(bool show)
	{
		if (m_Instance == null)
			return;

		if (show && m_Instance.m_ActivateSound != null)
			Player.Instance.PlayUniqueSound(m_Instance.m_ActivateSound);

		m_Instance.enabled = show;
	}

	/// <summary>
	/// Stickers are deduplicated by name across both the listed and the pending lists. A sticker
	/// whose thumbnail resolves now is listed at once; otherwise it waits for its set's atlas. The
	/// load starts only for the first pending sticker of a set, because the check runs before this
	/// sticker is added. If that load fails, the set's stickers stay pending, and later
	/// registrations of the set start no new load.
	/// </summary>
	public static void RegisterSticker(Sticker sticker)
	{
		if (sticker == null)
			return;

		if (m_Instance == null)
			return;

		if (m_Instance.m_Stickers.Exists(obj => (obj.name == sticker.name)))
			return;

		if (m_Instance.m_PendingStickers.Exists(obj => (obj.name == sticker.name)))
			return;

		if (m_Instance.EnsureThumbnail(sticker))
			m_Instance.InsertSticker(sticker);
		else
		{
			if (!m_Instance.m_PendingStickers.Exists(obj => (obj.SetName == sticker.SetName)))
				Coroutines.Start(m_Instance, m_Instance.LoadAtlas_Coroutine(sticker.SetName));

			m_Instance.m_PendingStickers.Add(sticker);
		}
	}

	/// <summary>
	/// Removal keeps the existing order, so no re-sort is flagged. The process flag makes the next
	/// Update re-resolve model records and notify listeners.
	/// </summary>
	public static void UnregisterSticker(Sticker sticker)
	{
		if (m_Instance == null)
			return;

		m_Instance.m_Stickers.Remove(sticker);
		m_Instance.m_PendingStickers.Remove(sticker);
		m_Instance.m_ProcessLoadedStickers = true;
		m_Instance.m_NonEmptyCategories = null;
	}

	public static Sticker FindSticker(string name)
	{
		if (m_Instance == null)
			return null;

		return m_Instance.m_Stickers.Find(obj => (obj.name == name));
	}

	/// <summary>
	/// Clears the decal render texture to transparent colour, leaving depth uncleared. It then
	/// restores the colour and depth buffers that were active before.
	/// </summary>
	public static void Clear()
	{
		if (m_Instance == null)
			return;

		if (m_Instance.m_Workbench == null)
			return;

		RenderBuffer activeColorBuffer, activeDepthBuffer;
		activeColorBuffer = Graphics.activeColorBuffer;
		activeDepthBuffer = Graphics.activeDepthBuffer;

		Graphics.SetRenderTarget(m_Instance.m_RenderTarget.Texture);

		GL.Clear(false, true, Color.clear);

		Graphics.SetRenderTarget(activeColorBuffer, activeDepthBuffer);
	}

	/// <summary>
	/// Detaches the model, dropping the decal list and every cached texture. The parameters are
	/// never read, so callers pass null.
	/// </summary>
	void OnModelChanging(Model oldModel, Model newModel)
	{
		if (m_Workbench == null)
			return;

		if (m_Workbench.Model == null)
			return;

		m_Workbench.ReleaseResources_Internal();
		m_Workbench.Model = null;
	}

	/// <summary>
	/// Attaches only when nothing is attached. It then calls Update, so pending resolution and any
	/// scheduled render run immediately rather than next frame.
	/// </summary>
	void OnModelChanged(Model model)
	{
		if (m_Workbench == null)
			return;

		if (m_Workbench.Model != null)
			return;

		m_Workbench.Model = model;
		Update();
	}

	void OnShowPhotoStudio(bool show)
	{
		// When entering photo studio, disable the editor
		if (show)
			OnModelChanging(null, null);
	}

	/// <summary>
	/// Flags a lazy sort and invalidates the category cache. The process flag lets model records
	/// that name this sticker pick it up on the next Update.
	/// </summary>
	void InsertSticker(Sticker sticker)
	{
		m_Stickers.Add(sticker);
		m_NeedsSort = true;
		m_ProcessLoadedStickers = true;
		m_NonEmptyCategories = null;
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not skip the following entry. Stickers whose set atlas is
	/// still missing stay pending.
	/// </summary>
	void ProcessPendingStickers()
	{
		for (int i = m_PendingStickers.Count - 1; i >= 0; i--)
		{
			var sticker = m_PendingStickers[i];

			if (!EnsureThumbnail(sticker))
				continue;

			m_PendingStickers.RemoveAt(i);
			InsertSticker(sticker);
		}
	}

	/// <summary>
	/// Runs once per setting of the flag, and keeps the flag while no model exists. Only records
	/// with a null Sticker are looked up. A name that is not registered stays null and is tried
	/// again on the next pass. Each changed record is stored back into the list.
	/// </summary>
	void ProcessLoadedStickers()
	{
		if (!m_ProcessLoadedStickers)
			return;

		var model = Game.Instance.Model;
		if (model == null)
			return;

		m_ProcessLoadedStickers = false;

		for (int i = 0, count = model.Stickers.Count; i < count; i++)
		{
			var log = model.Stickers[i];
			if (log.Sticker != null)
				continue;

			log.Sticker = FindSticker(log.StickerName);
			model.Stickers[i] = log;
		}

		if (m_StickersLoaded != null)
			m_StickersLoaded();

		m_Workbench.CacheResources_Internal();
	}

	/// <summary>
	/// Example: categories 2, 1, 1 with names "b", "c", "a" sort as (1,"a"), (1,"c"), (2,"b").
	/// Ordinal comparison orders by character code, so "Z" comes before "a".
	/// </summary>
	void SortStickers()
	{
		if (!m_NeedsSort)
			return;

		m_Stickers.Sort(
			(x, y) =>
			{
				if (x.Category > y.Category) return +1;
				if (x.Category < y.Category) return -1;
				return String.CompareOrdinal(x.name, y.name);
			});

		m_NeedsSort = false;
	}

	/// <summary>
	/// Returns true when the sticker already has a thumbnail texture. It also returns true when its
	/// set's atlas is loaded and holds a rectangle under the sticker's name; the thumbnail is then
	/// filled from the atlas texture and that rectangle. False sends the caller to the pending
	/// path.
	/// </summary>
	bool EnsureThumbnail(Sticker sticker)
	{
		if (sticker.Thumbnail.Texture != null)
			return true;

		var atlas = m_Atlases.Find(obj => (obj.SetName == sticker.SetName));
		if (atlas == null)
			return false;

		Rect uvMapping;
		if (!atlas.Mapping.TryGetValue(sticker.name, out uvMapping))
			return false;

		sticker.Thumbnail = new Sticker.AtlasSprite { Texture = atlas.Texture, Mapping = uvMapping };
		return true;
	}

	/// <summary>
	/// Category order follows the list as it currently stands. That list is sorted only if Stickers
	/// was read since the last change.
	/// </summary>
	void CollectNonEmptyCategories()
	{
		if (m_NonEmptyCategories != null)
			return;

		var categories = new FastList<Category>();
		m_Stickers.ForEach(obj => { categories.AddUnique(obj.Category); });

		m_NonEmptyCategories = categories.ToArray();
	}

	bool IsStickerShader(Shader shader)
	{
		return GetEditableStickerShader(shader, false) != null;
	}

	/// <summary>
	/// A shader matches a pair when its name equals any of the pair's three names, so every variant
	/// maps back to the same pair. The rubber variant is returned only when it is requested and
	/// assigned; otherwise the editable one is. Null means the shader is not a sticker shader.
	/// </summary>
	Shader GetEditableStickerShader(Shader shader, bool rubber)
	{
		if (shader == null)
			return null;

		var name = shader.name;
		for (int i = 0, count = m_StickerShaders.Length; i < count; i++)
		{
			var pair = m_StickerShaders[i];
			if (name == pair.DefaultName || name == pair.EditableName || name == pair.RubberName)
				return (rubber && pair.Rubber != null ? pair.Rubber : pair.Editable);
		}

		return null;
	}

	/// <summary>
	/// Finds the product whose sticker set has this main asset name. It loads "atlas_coords" as
	/// JSON and "atlas_texture" as the texture, then parses the JSON into a name-to-rectangle map.
	/// A missing product or asset ends the coroutine with no atlas added; once an atlas is added,
	/// pending stickers are retried.
	/// </summary>
	IEnumerator LoadAtlas_Coroutine(string mainAssetName)
	{
		var dlc = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.Find(obj => obj.stickerSet != null && obj.stickerSet.ProductInfo.MainAssetName == mainAssetName);
		if (dlc == null)
			yield break;

		TextAsset json = null;
		yield return dlc.Load("atlas_coords", delegate(UnityEngine.Object asset) { json = asset as TextAsset; }, false, true);
		if (json == null)
			yield break;

		Texture2D texture = null;
		yield return dlc.Load("atlas_texture", delegate(UnityEngine.Object asset) { texture = asset as Texture2D; }, false, false);
		if (texture == null)
			yield break;

		m_Atlases.Add(new Atlas { SetName = mainAssetName, Texture = texture, Mapping = JsonMapper.ToObject<FastDictionary<string, Rect>>(json.text) });

		ProcessPendingStickers();
	}

	private sealed class Atlas
	{
		public string SetName;
		public Texture2D Texture;
		public FastDictionary<string, Rect> Mapping;
	}

	/// <summary>
	/// Wraps a sticker list for read-only access. A null list is replaced by one shared empty list,
	/// so Count and enumeration still work when no instance exists.
	/// </summary>
	public struct Enumerable : IEnumerable, IEnumerable<Sticker>
	{
		static readonly FastList<Sticker> m_Empty = new FastList<Sticker>();
		FastList<Sticker> m_Data;

		public Enumerable(FastList<Sticker> data)
		{
			m_Data = (data != null ? data : m_Empty);
		}

		IEnumerator<Sticker> IEnumerable<Sticker>.GetEnumerator()
		{
			return m_Data.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_Data.GetEnumerator();
		}

		public int Count { get { return m_Data.Count; } }
		public Sticker this[int idx] { get { return m_Data[idx]; } }
	}

	/// <summary>
	/// SetModel builds the renderer, mesh and bounds arrays in parallel, with one entry per
	/// material slot that uses a sticker shader. The used materials and their original shaders form
	/// a second pair of parallel arrays. An m_ActiveStickerId of -1 means no record is being
	/// edited.
	/// </summary>
	public sealed class ModelWorkbench : TexBasedDecals.ITextureProvider
	{
		/// <summary>
		/// Attached to each decal so a pick maps back to the record index and tells whether the
		/// reflected copy was hit.
		/// </summary>
		private struct DecalUserData
		{
			public int StickerId;
			public bool IsTwin;
		}

		/// <summary>
		/// Model bounds magnitude that gives a decal scale of 1; SetModel divides by it.
		/// </summary>
		const float DEFAULT_MODEL_SIZE_MAGNITUDE = 8.0000f;
		static readonly bool USE_ASYNC_LOAD = true;
		/// <summary>
		/// Maps clip space -1..1 to texture space 0..1 on each axis: x becomes 0.5x + 0.5, so -1
		/// goes to 0 and 1 goes to 1.
		/// </summary>
		static readonly Matrix4x4 PROJECTION_SCALE_OFFSET_TM = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity, new Vector3(0.5f, 0.5f, 0.5f));

		readonly StickerShop m_Owner;
		Model m_Model;
		Renderer[] m_Renderers;
		TexBasedDecals.S_DecalMesh[] m_Meshes;
		Bounds[] m_Bounds;
		Material[] m_UsedMaterials;
		Shader[] m_UsedShaders;
		int m_ActiveStickerId = -1;
		float m_DecalGlobalScale = 1.0000f;
		TexBasedDecals m_DecalRenderer;
		Camera m_DecalPickProjector;
		bool m_NeedsRender;
		/// <summary>
		/// Set when StartEditing is asked to postpone the static render;
		/// ProcessDelayedRenderTexture clears it and renders.
		/// </summary>
		bool m_DelayRenderTexture;
		/// <summary>
		/// Names whose load coroutine is running. A finished load keeps its texture only if its
		/// name is still listed here.
		/// </summary>
		FastList<string> m_PendingTextureNames = new FastList<string>();
		/// <summary>
		/// Names waiting for a timed retry; removing a name cancels its retry.
		/// </summary>
		FastList<string> m_DelayedTextureNames = new FastList<string>();
		FastList<Texture2D> m_CachedTextures = new FastList<Texture2D>();

		/// <summary>
		/// The pick projector camera is kept inactive under the shop, and Find only reads its
		/// matrices after aligning it.
		/// </summary>
		internal ModelWorkbench(StickerShop owner, TexBasedDecals renderer)
		{
			m_Owner = owner;
			m_DecalRenderer = renderer;
			
			m_DecalPickProjector = new GameObject("DecalPickProjector", typeof(Camera)).GetComponent<Camera>();

			m_DecalRenderer.m_RTex = m_Owner.m_RenderTarget.Texture;

			m_DecalPickProjector.transform.parent = m_Owner.transform;
			m_DecalPickProjector.depth = -1;
			m_DecalPickProjector.gameObject.SetActive(false);
		}

		Texture2D TexBasedDecals.ITextureProvider.GetTexture(string textureName)
		{
			return GetTexture(textureName);
		}

		public Model Model
		{
			get { return m_Model; }
			set { SetModel(value); }
		}

		public bool IsEditing { get { return m_ActiveStickerId != -1; } }
		public int ActiveStickerId { get { return m_ActiveStickerId; } }
		public int Count { get { return m_Model != null ? m_Model.Stickers.Count : 0; } }

		/// <summary>
		/// An out-of-range id or a missing model yields a default record instead of throwing.
		/// </summary>
		public Model.StickerRecord this[int stickerId]
		{
			get
			{
				if (stickerId < 0) return new Model.StickerRecord();
				if (m_Model == null) return new Model.StickerRecord();
				if (stickerId >= m_Model.Stickers.Count) return new Model.StickerRecord();
				return m_Model.Stickers[stickerId];
			}
		}

		/// <summary>
		/// Bounds is a struct, so the lambda expands copies and m_Bounds stays unchanged. Expand
		/// adds the amount to the full size, so each side grows by half of it. Example: size 0.2
		/// with scale 1 expands by 0.3, so every side moves out by 0.15.
		/// </summary>
		public bool Intersect(Ray ray, float size)
		{
			if (m_Bounds == null)
				return false;

			int intersectedIndex = Array.FindIndex(m_Bounds,
				obj =>
				{
					obj.Expand(size * 1.5f * m_DecalGlobalScale);
					return obj.IntersectRay(ray);
				});

			return (intersectedIndex != -1);
		}

		public bool Intersection(Vector2 screenPoint, out Vector3 worldPoint)
		{
			return Intersection(screenPoint, true, out worldPoint);
		}

		public bool Intersection(Vector2 screenPoint, bool resetIntersectionData, out Vector3 worldPoint)
		{
			if (m_Renderers == null || Game.Instance == null)
			{
				worldPoint = Vector3.zero;
				return false;
			}

			SubPart unused;
			return (Game.Instance.ModelPartSelector.ComputeWorldPos(screenPoint, m_Renderers, resetIntersectionData, out worldPoint, out unused) != null);
		}

		/// <summary>
		/// The new record starts Temporary, which makes StartEditing skip the static render for it;
		/// StopEditing clears that flag. The method returns the new record's index, which is the
		/// last one.
		/// </summary>
		public int Add(Sticker sticker, Paint paint)
		{
			if (m_Model == null)
				return -1;

			if (sticker == null)
				return -1;

			var log = new Model.StickerRecord
				{
					StickerName = sticker.name,
					Sticker = sticker,
					PaintName = (paint != null ? paint.name : string.Empty),
					Paint = paint,
					Temporary = true
				};

			PrepareTexture(sticker);
			m_Model.Stickers.Add(log);

			return (Count - 1);
		}

		/// <summary>
		/// Aligns a tiny projector (size 0.005, depth 50) at the picked point along the view ray.
		/// It then moves the projector back one unit along its forward axis before reading its
		/// matrices.
		/// </summary>
		public int Find(Vector2 screenPoint)
		{
			if (m_DecalRenderer == null)
				return -1;

			if (m_DecalPickProjector == null)
				return -1;

			if (m_Model == null)
				return -1;

			if (Game.Instance == null)
				return -1;

			Vector3 pickedWorldPoint;
			Ray viewRay = StickerUtility.ConstructViewRay(GameCamera.Instance.CurrentCamera, screenPoint);
			Mesh pickedMesh = PickMeshAndWorldPoint(screenPoint, viewRay, out pickedWorldPoint);

			float size = 0.005f;
			float distance = 0;
			float depth = 50;
			StickerUtility.AlignProjector(m_DecalPickProjector, viewRay, pickedWorldPoint, 0, size, distance, depth);

			var tm = m_DecalPickProjector.transform;
			tm.position -= tm.forward;

			Matrix4x4 transformMatrix = m_DecalPickProjector.worldToCameraMatrix;
			Matrix4x4 projectionMatrix = m_DecalPickProjector.projectionMatrix;

			// When a mesh was hit, only decal meshes built from that mesh are tested; otherwise
			// every mesh is tested.
			var pickedMeshes = (pickedMesh != null ? Array.FindAll(m_Meshes, obj => (obj.Mesh == pickedMesh)) : m_Meshes);
			int decalIndex = m_DecalRenderer.PickNearestDecal(projectionMatrix * transformMatrix, this, pickedMeshes);
			if (decalIndex == -1)
				return -1;

			var decal = m_DecalRenderer.GetDecal(decalIndex);
			if (decal.UserData == null)
				return -1;

			var userData = (DecalUserData)decal.UserData;
			// Picking a reflected copy reflects the record's projector across the symmetry plane
			// and toggles IsTwin. The copy that was hit becomes the record's own projector, and
			// the former original becomes the twin. The rotation is rebuilt from the reflected
			// forward and up columns, and a render is scheduled.
			if (userData.IsTwin == true)
			{
				var entry = m_Model.Stickers[userData.StickerId];

				var modelTransform = m_Model.transform;
				var centerPosition = modelTransform.position;
				var normalAxis = GetReflectionNormal(modelTransform, m_Model.AxisOfSymmetry);

				var entryTM = Matrix4x4.TRS(entry.Projector.Position, Quat.Normalize(entry.Projector.Rotation), Vector3.one);
				var reflectTM = Matrix.ReflectMatrix(entryTM, centerPosition, normalAxis);

				entry.Projector.IsTwin = !entry.Projector.IsTwin;
				entry.Projector.Position = reflectTM.GetColumn(3);
				entry.Projector.Rotation = Quaternion.LookRotation(reflectTM.GetColumn(2), reflectTM.GetColumn(1));

				m_Model.Stickers[userData.StickerId] = entry;
				ScheduleRender();
			}

			return userData.StickerId;
		}

		/// <summary>
		/// Fails when there is no model, another record is already being edited, or the id is out
		/// of range. ModifySticker sees the record before editing starts. After the switch to
		/// editable shaders, the static texture is redrawn with this record's decal disabled,
		/// unless the record is Temporary or the redraw is delayed. RenderDynamic then draws the
		/// record through material properties.
		/// </summary>
		public bool StartEditing(int stickerId, bool delayRenderTexture)
		{
			if (m_Model == null)
				return false;

			if (m_ActiveStickerId != -1)
				return false;

			if (stickerId < 0 || stickerId >= Count)
				return false;

			m_ActiveStickerId = stickerId;
			var entry = m_Model.Stickers[m_ActiveStickerId];

			if (m_Model.ModifySticker != null)
				m_Model.ModifySticker(entry);

			if (SwapShaders())
			{
				if (!entry.Temporary)
				{
					m_DelayRenderTexture |= delayRenderTexture;
					if (!m_DelayRenderTexture)
						RenderStatic();
				}
			}

			RenderDynamic();
			return true;
		}

		/// <summary>
		/// Marks the record permanent and reports it through ApplySticker, then clears the active
		/// id. If the shaders changed back, every record, this one included, is drawn into the
		/// static texture.
		/// </summary>
		public void StopEditing()
		{
			if (m_ActiveStickerId == -1)
				return;

			if (m_Model != null)
			{
				var entry = m_Model.Stickers[m_ActiveStickerId];
				entry.Temporary = false;
				m_Model.Stickers[m_ActiveStickerId] = entry;

				if (m_Model.ApplySticker != null)
					m_Model.ApplySticker(entry);
			}

			m_ActiveStickerId = -1;

			if (SwapShaders())
				RenderStatic();
		}

		/// <summary>
		/// Replaces the edited record's sticker. The old texture is released only when no record
		/// still names the old sticker. A render is scheduled here only if the new texture is
		/// already cached; otherwise the load coroutine schedules it once loading settles.
		/// </summary>
		public void Modify(Sticker sticker)
		{
			if (m_Model == null)
				return;

			if (m_ActiveStickerId == -1)
				return;

			if (sticker == null)
				return;

			var entry = m_Model.Stickers[m_ActiveStickerId];
			if (entry.Sticker == sticker)
				return;

			var oldStickerName = entry.StickerName;
			var oldSticker = entry.Sticker;

			entry.StickerName = sticker.name;
			entry.Sticker = sticker;
			m_Model.Stickers[m_ActiveStickerId] = entry;

			if (m_Model.ModifySticker != null)
				m_Model.ModifySticker(entry);

			if (oldSticker != null && !m_Model.Stickers.Exists(obj => (obj.StickerName == oldStickerName)))
				ReleaseResources(oldSticker);

			if (PrepareTexture(sticker))
				ScheduleRender();
		}

		/// <summary>
		/// Returns early when every value equals the record's current one, so repeated unchanged
		/// input triggers no callback or render. SwapShaders runs because a paint change can switch
		/// between the rubber and the normal editable shader.
		/// </summary>
		public void Modify(Vector3 projectorPosition, Quaternion projectorRotation, float projectorSize,
			float cameraDistance, E_CameraAlign cameraAlign, Paint paint, bool through, bool twins, bool mirror)
		{
			if (m_Model == null)
				return;

			if (m_ActiveStickerId == -1)
				return;

			var log = m_Model.Stickers[m_ActiveStickerId];

			bool modified = false;
			modified |= (log.Projector.Position != projectorPosition);
			modified |= (log.Projector.Rotation != projectorRotation);
			modified |= (log.Projector.Size != projectorSize);
			modified |= (log.Camera.Distance != cameraDistance);
			modified |= (log.Camera.Align != cameraAlign);
			modified |= (log.Paint != paint);
			modified |= (log.PassThrough != through);
			modified |= (log.Twins != twins);
			modified |= (log.Mirror != mirror);

			if (!modified)
				return;

			log.Projector.Position = projectorPosition;
			log.Projector.Rotation = projectorRotation;
			log.Projector.Size = projectorSize;
			log.Camera.Distance = cameraDistance;
			log.Camera.Align = cameraAlign;
			log.PaintName = (paint != null ? paint.name : string.Empty);
			log.Paint = paint;
			log.PassThrough = through;
			log.Twins = twins;
			log.Mirror = mirror;

			m_Model.Stickers[m_ActiveStickerId] = log;

			if (m_Model.ModifySticker != null)
				m_Model.ModifySticker(log);

			SwapShaders();
			ScheduleRender();
		}

		/// <summary>
		/// Removing the record shifts later records down one index. Rebuilding the static decal
		/// list renumbers the StickerId stored in each decal. The texture is released only when no
		/// remaining record names the same sticker.
		/// </summary>
		public void Delete()
		{
			if (m_Model == null)
				return;

			if (m_ActiveStickerId == -1)
				return;

			var record = m_Model.Stickers[m_ActiveStickerId];
			m_Model.Stickers.RemoveAt(m_ActiveStickerId);

			if (m_Model.DeleteSticker != null)
				m_Model.DeleteSticker(record);

			if (!m_Model.Stickers.Exists(obj => (obj.StickerName == record.StickerName)))
				ReleaseResources(record.Sticker);

			m_ActiveStickerId = -1;

			SwapShaders();
			RefreshStaticDecals();
		}

		/// <summary>
		/// Releases every cached texture first. The records are copied so that DeleteSticker is
		/// called for each one after the list is already empty.
		/// </summary>
		public void DeleteAll()
		{
			if (m_Model == null)
				return;

			// Release all textures at once
			ReleaseResources(true);

			// Clear the sticker array
			var records = m_Model.Stickers.ToArray();
			m_Model.Stickers.Clear();

			if (m_Model.DeleteSticker != null)
			{
				foreach (var it in records)
					m_Model.DeleteSticker(it);
			}

			m_ActiveStickerId = -1;

			SwapShaders();
			ScheduleRender();
		}

		/// <summary>
		/// Moves the edited record to the end of the list, not one step: with 5 records, id 2
		/// becomes 4. With nothing edited, the id stays -1.
		/// </summary>
		public int MoveUp()
		{
			m_ActiveStickerId = SwapStickers(m_ActiveStickerId, +1);
			return m_ActiveStickerId;
		}

		/// <summary>
		/// Moves the edited record to index 0; with nothing edited, the id stays -1.
		/// </summary>
		public int MoveDown()
		{
			m_ActiveStickerId = SwapStickers(m_ActiveStickerId, -1);
			return m_ActiveStickerId;
		}

		public void ProcessDelayedRenderTexture()
		{
			if (!m_DelayRenderTexture)
				return;

			m_DelayRenderTexture = false;
			RenderStatic();
		}

		/// <summary>
		/// Skipped while no render is scheduled, the model is missing or incomplete, or textures
		/// are loading with none cached yet. In those cases the flag stays set until a render runs.
		/// When no record is being edited, the static texture is rendered; otherwise only the
		/// edited record's material properties are set.
		/// </summary>
		internal void Update_Internal()
		{
			if (!m_NeedsRender)
				return;

			if (m_Model == null)
				return;

			if (!m_Model.completed)
				return;

			if (m_CachedTextures.Count == 0 && m_PendingTextureNames.Count > 0)
				return;

			if (m_ActiveStickerId == -1)
				RenderStatic();
			else
				RenderDynamic();

			m_NeedsRender = false;
		}

		/// <summary>
		/// Starts loads for every record's sticker texture. Records with no sticker or an empty
		/// texture name are skipped by PrepareTexture.
		/// </summary>
		internal void CacheResources_Internal()
		{
			if (m_Model == null)
				return;

			if (!m_Model.completed)
				return;

			// Preload stickers' resources
			foreach (var it in m_Model.Stickers)
				PrepareTexture(it.Sticker);
		}

		internal void ReleaseResources_Internal()
		{
			m_DecalRenderer.Clear();
			ReleaseResources(true);
		}

		void ScheduleRender()
		{
			m_NeedsRender = true;
		}

		/// <summary>
		/// Rebuilds the decal list, then asks the decal renderer to update its texture, using this
		/// workbench as the texture provider.
		/// </summary>
		void RenderStatic()
		{
			RefreshStaticDecals();
			m_DecalRenderer.UpdateTexture(this, m_Meshes);
		}

		/// <summary>
		/// Each record yields one decal, plus a reflected one when Twins is set and the model has a
		/// symmetry axis; both share the record index. A paint alpha of zero or below marks rubber,
		/// which is sent as white. PassThrough turns off back-face culling and depth testing. The
		/// edited record's decals are inserted but disabled.
		/// </summary>
		void RefreshStaticDecals()
		{
			m_DecalRenderer.Clear();

			var modelTransform = m_Model.transform;
			var centerPosition = modelTransform.position;
			var normalAxis = GetReflectionNormal(modelTransform, m_Model.AxisOfSymmetry);

			for (int i = 0, count = m_Model.Stickers.Count; i < count; i++)
			{
				var entry = m_Model.Stickers[i];

				var stickerTextureName = DeduceTextureName(entry.Sticker);
				var paintColor = DeduceColor(entry.Paint);
				bool isRubber = (paintColor.a <= 0);
				bool enableBFCulling = !entry.PassThrough;
				bool enableDepthTest = !entry.PassThrough;
				bool enableDecal = (i != m_ActiveStickerId);

				Matrix4x4 proj, trans;
				CreateCameraMatrices(entry, out trans, out proj);
				m_DecalRenderer.InsertDecal(new TexBasedDecals.S_Decal
				{
					TexName = stickerTextureName,
					ProjTM = proj * trans.inverse,
					Color = (isRubber ? Color.white : paintColor),
					IsRubber = isRubber,
					EnableBFCulling = enableBFCulling,
					EnableDepthTest = enableDepthTest,
					UserData = new DecalUserData { StickerId = i },
					Enabled = enableDecal
				});

				if (entry.Twins == true && m_Model.AxisOfSymmetry != E_AxisOfSymmetry.NoAxis)
				{
					trans = Matrix.ReflectMatrix(trans, centerPosition, normalAxis);

					m_DecalRenderer.InsertDecal(new TexBasedDecals.S_Decal
					{
						TexName = stickerTextureName,
						ProjTM = proj * trans.inverse,
						Color = (isRubber ? Color.white : paintColor),
						IsRubber = isRubber,
						EnableBFCulling = enableBFCulling,
						EnableDepthTest = enableDepthTest,
						UserData = new DecalUserData { StickerId = i, IsTwin = true },
						Enabled = enableDecal
					});
				}
			}
		}

		/// <summary>
		/// Feeds the edited record to every used material as shader properties instead of drawing
		/// it into the texture. _EditDecalAdjTM is the inverse transpose of the projection-view
		/// matrix. When the first record is edited and others exist, a non-rubber colour's alpha is
		/// scaled by 0.85, so 1.0 becomes 0.85. Without a twin, the second colour is set to clear.
		/// </summary>
		void RenderDynamic()
		{
			var entry = m_Model.Stickers[m_ActiveStickerId];
			var entryTexture = GetTexture(entry.Sticker);
			Color entryColor = DeduceColor(entry.Paint);
			bool isRubber = (entryColor.a <= 0);
			Vector4 decalOptions = new Vector4(entry.PassThrough ? 0 : 1, 0, 0, 0);

			var modelTransform = m_Model.transform;
			var centerPosition = modelTransform.position;
			var normalAxis = GetReflectionNormal(modelTransform, m_Model.AxisOfSymmetry);

			if (isRubber)
				entryColor = Color.white;
			else if (m_ActiveStickerId == 0 && Count > 1)
				entryColor.a *= 0.85f;

			Matrix4x4 proj, trans;
			CreateCameraMatrices(entry, out trans, out proj);

			for (int i = 0, count = m_UsedMaterials.Length; i < count; i++)
			{
				var mat = m_UsedMaterials[i];
				mat.SetTexture("_EditDecalTex", entryTexture);
				mat.SetMatrix("_EditDecalTM", PROJECTION_SCALE_OFFSET_TM * proj * trans.inverse);
				mat.SetMatrix("_EditDecalAdjTM", (proj * trans.inverse).inverse.transpose);
				mat.SetColor("_EditDecalColor", entryColor);
				mat.SetColor("_DecalParams", decalOptions);

				if (entry.Twins == true && m_Model.AxisOfSymmetry != E_AxisOfSymmetry.NoAxis)
				{
					var twinTrans = Matrix.ReflectMatrix(trans, centerPosition, normalAxis);

					mat.SetMatrix("_EditDecalTM2", PROJECTION_SCALE_OFFSET_TM * proj * twinTrans.inverse);
					mat.SetMatrix("_EditDecalAdjTM2", (proj * twinTrans.inverse).inverse.transpose);
					mat.SetColor("_EditDecalColor2", entryColor);
				}
				else
					mat.SetColor("_EditDecalColor2", Color.clear);
			}
		}

		/// <summary>
		/// Rebuilds every per-model array, skipping renderers without a mesh. Each slot with a
		/// sticker shader adds its renderer, bounds and mesh, so a renderer with two such slots
		/// appears twice. Each material is bound to the decal texture once, and its current shader
		/// is stored as its default. Scale example: a bounds magnitude of 16 gives 16 / 8 = 2.
		/// </summary>
		void SetModel(Model model)
		{
			if (m_Model == model)
				return;

			m_Model = model;
			m_Renderers = null;
			m_Meshes = null;
			m_Bounds = null;
			m_UsedMaterials = null;
			m_UsedShaders = null;

			if (m_Model == null)
				return;

			var renderers = m_Model.GetComponentsInChildren<Renderer>();

			var newRenderersList = new FastList<Renderer>(8);
			var newMeshesList = new FastList<TexBasedDecals.S_DecalMesh>(8);
			var newBoundsList = new FastList<Bounds>(8);
			var newMaterialsList = new FastList<Material>(8);
			var newShadersList = new FastList<Shader>(8);
			foreach (var rd in renderers)
			{
				var materials = rd.sharedMaterials;
				var localToWorldMatrix = rd.transform.localToWorldMatrix;
				var mesh = GetMesh(rd);
				if (mesh == null)
					continue;

				for (int i = 0, count = materials.Length; i < count; i++)
				{
					var mat = materials[i];
					var shd = mat.shader;
					if (!m_Owner.IsStickerShader(shd))
						continue;

					newRenderersList.Add(rd);
					newBoundsList.Add(rd.bounds);
					newMeshesList.Add(new TexBasedDecals.S_DecalMesh { Mesh = mesh, LocalToWorldMatrix = localToWorldMatrix, MaterialIndex = i, Color = mat.color });

					if (!newMaterialsList.Contains(mat))
					{
						mat.SetTexture("_DecalsTex", m_DecalRenderer.m_RTex);
						newMaterialsList.Add(mat);
						newShadersList.Add(shd);
					}
				}
			}

			m_Renderers = newRenderersList.ToArray();
			m_Meshes = newMeshesList.ToArray();
			m_Bounds = newBoundsList.ToArray();
			m_UsedMaterials = newMaterialsList.ToArray();
			m_UsedShaders = newShadersList.ToArray();
			m_DecalGlobalScale = (m_Model.bounds.size.magnitude / DEFAULT_MODEL_SIZE_MAGNITUDE);

			CacheResources_Internal();
		}

		/// <summary>
		/// Returns the record's new index, or the id unchanged when there is no model, the id is
		/// out of range, or the record is already at the target end.
		/// </summary>
		int SwapStickers(int stickerId, int direction)
		{
			if (m_Model == null)
				return stickerId;

			int num = Count;
			if (stickerId < 0 || stickerId >= num)
				return stickerId;

			int swapIndex = (direction > 0 ? (num - 1) : 0);
			if (swapIndex == stickerId)
				return stickerId;

			var record = m_Model.Stickers[stickerId];
			m_Model.Stickers.RemoveAt(stickerId);
			m_Model.Stickers.Insert(swapIndex, record);

			ScheduleRender();
			return swapIndex;
		}

		/// <summary>
		/// Returns a zero vector when the model has no axis; the callers here reflect only when an
		/// axis is set.
		/// </summary>
		Vector3 GetReflectionNormal(Transform transform, E_AxisOfSymmetry axisOfSymmetry)
		{
			switch (axisOfSymmetry)
			{
				case E_AxisOfSymmetry.AxisX: return transform.right;
				case E_AxisOfSymmetry.AxisY: return transform.up;
				case E_AxisOfSymmetry.AxisZ: return transform.forward;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Stops this workbench's coroutines and forgets pending and delayed names. A full release
		/// drops every cached texture. A partial release keeps textures whose name some record's
		/// sticker still uses. Unused assets are unloaded only when something was dropped or a load
		/// was cancelled.
		/// </summary>
		void ReleaseResources(bool full)
		{
			Coroutines.Stop(this);

			if (m_CachedTextures.Count > 0 || m_PendingTextureNames.Count > 0 || m_DelayedTextureNames.Count > 0)
			{
				bool needUnload = false;
				needUnload |= (m_PendingTextureNames.Count > 0);
				needUnload |= (m_DelayedTextureNames.Count > 0);
				m_PendingTextureNames.Clear();
				m_DelayedTextureNames.Clear();

				if (full)
				{
					needUnload |= (m_CachedTextures.Count > 0);
					m_CachedTextures.Clear();
				}
				else if (m_Model != null)
				{
					for (int i = m_CachedTextures.Count - 1; i >= 0; i--)
					{
						// As long as we can, we keep stickers that we are currently using in cache
						string textureName = (m_CachedTextures[i] != null ? m_CachedTextures[i].name : null);
						if (textureName != null && m_Model.Stickers.Exists(obj => (obj.Sticker.TextureName == textureName)))
							continue;

						needUnload = true;
						m_CachedTextures.RemoveAtWithSwap(i);
					}
				}

				if (needUnload)
					Resources.UnloadUnusedAssets();
			}
		}

		/// <summary>
		/// Dropping the name from the pending list makes a running load discard its result.
		/// Dropping it from the delayed list cancels a retry.
		/// </summary>
		void ReleaseResources(Sticker sticker)
		{
			if (sticker == null)
				return;

			var textureName = sticker.TextureName;
			m_PendingTextureNames.RemoveWithSwap(textureName);
			m_DelayedTextureNames.RemoveWithSwap(textureName);

			int resIndex = m_CachedTextures.FindIndex(obj => (obj.name == textureName));
			if (resIndex == -1)
				return;

			m_CachedTextures.RemoveAtWithSwap(resIndex);
			Resources.UnloadUnusedAssets();
		}

		string DeduceTextureName(Sticker sticker)
		{
			const string k_MissingTextureName = "<missing>";
			return (sticker != null ? sticker.TextureName : k_MissingTextureName);
		}

		Texture2D GetTexture(Sticker sticker)
		{
			string textureName = DeduceTextureName(sticker);
			return GetTexture(textureName);
		}

		/// <summary>
		/// "&lt;missing&gt;" comes from DeduceTextureName for records without a sticker. An
		/// uncached name also falls back to the placeholder, so callers get a texture while
		/// loading.
		/// </summary>
		Texture2D GetTexture(string textureName)
		{
			const string k_MissingTextureName = "<missing>";
			if (textureName == k_MissingTextureName)
				return m_Owner.m_StickerPlaceholder;

			var texture = m_CachedTextures.Find(obj => (obj.name == textureName));
			if (texture == null)
				texture = m_Owner.m_StickerPlaceholder;

			return texture;
		}

		/// <summary>
		/// Returns true only when the texture is already cached. An empty name, a load in progress
		/// or a newly started load all give false. Starting a load cancels any timed retry for the
		/// same name.
		/// </summary>
		bool PrepareTexture(Sticker sticker)
		{
			var textureName = (sticker != null ? sticker.TextureName : string.Empty);
			if (string.IsNullOrEmpty(textureName))
				return false;

			if (m_PendingTextureNames.IndexOf(textureName) != -1)
				return false;

			if (m_CachedTextures.Exists(obj => (obj.name == textureName)))
				return true;

			m_PendingTextureNames.Add(textureName);
			m_DelayedTextureNames.RemoveWithSwap(textureName);
			Coroutines.Start(this, LoadTexture_Coroutine(sticker.SetName, textureName));
			return false;
		}

		/// <summary>
		/// Loads from the product that holds the set when one exists, otherwise from Resources. If
		/// a product load returns nothing while its package is cached or still loading, a retry
		/// follows after 1 or 5 seconds. The result is kept only if the name is still pending. A
		/// render is scheduled only once no load is pending, and runs at once when the shop is
		/// disabled.
		/// </summary>
		IEnumerator LoadTexture_Coroutine(string mainAssetName, string textureName)
		{
			var dlcs = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs;
			var dlc = (dlcs != null ? dlcs.Find(obj => obj.stickerSet != null && obj.stickerSet.ProductInfo.MainAssetName == mainAssetName) : null);

			Texture2D texture = null;
			if (dlc != null)
			{
				yield return dlc.Load(textureName, delegate(UnityEngine.Object asset) { texture = asset as Texture2D; }, false, false);

				if (texture == null && (dlc.dlcPackage.isCached || dlc.dlcPackage.isLoadInProgress))
				{
					float delay = (dlc.dlcPackage.isCached ? 1 : 5); // Uncached assets will be loaded a bit later. We're just being optimistic here...
					RegisterTextureForDelayedLoad(mainAssetName, textureName, delay);
				}
			}
			else if (USE_ASYNC_LOAD)
			{
				ResourceRequest request = Resources.LoadAsync(textureName);
                while (!request.isDone)
					yield return null;

				texture = request.asset as Texture2D;
			}
			else
			{
				// Polls each frame until this name is last in the pending list or has been
				// removed, then loads synchronously.
				int index = -1; // Let the engine loads stuffs first...
				do
				{
					yield return null;
					index = m_PendingTextureNames.IndexOf(textureName);
				}
				while (index < m_PendingTextureNames.Count - 1 && index != -1);

				texture = Resources.Load(textureName) as Texture2D;
			}

			int indexOf = m_PendingTextureNames.IndexOf(textureName);
			if (indexOf == -1)
				yield break;

			m_PendingTextureNames.RemoveAtWithSwap(indexOf);

			if (texture != null)
				m_CachedTextures.Add(texture);

			if (m_PendingTextureNames.Count > 0)
				yield break;

			ScheduleRender();

			if (m_Owner.enabled == false)
				Update_Internal();
		}

		void RegisterTextureForDelayedLoad(string mainAssetName, string textureName, float delay)
		{
			if (m_DelayedTextureNames.Contains(textureName))
				return;

			m_DelayedTextureNames.Add(textureName);
			Coroutines.Start(this, DelayedLoadTexture_Coroutine(mainAssetName, textureName, delay));
		}

		/// <summary>
		/// After the wait, a name still in the delayed list moves to the pending list and a fresh
		/// load starts. A name removed in the meantime is dropped.
		/// </summary>
		IEnumerator DelayedLoadTexture_Coroutine(string mainAssetName, string textureName, float delay)
		{
			yield return new WaitForSeconds(delay);

			int index = m_DelayedTextureNames.IndexOf(textureName);
			if (index == -1)
				yield break;

			m_PendingTextureNames.Add(textureName);
			m_DelayedTextureNames.RemoveAtWithSwap(index);

			Coroutines.Start(this, LoadTexture_Coroutine(mainAssetName, textureName));
		}

		/// <summary>
		/// No paint gives opaque white. Paint without a material gives clear, whose zero alpha
		/// marks rubber elsewhere.
		/// </summary>
		Color DeduceColor(Paint paint)
		{
			if (paint == null)
				return Color.white;

			return (paint.material != null ? paint.material.color : Color.clear);
		}

		/// <summary>
		/// The half-width is size times the decal scale. Example: size 0.5 with scale 2 gives a 2
		/// by 2 orthographic box from depth 0.2 to 50. X is flipped when exactly one of Mirror and
		/// IsTwin is set, so the two cancel each other.
		/// </summary>
		void CreateCameraMatrices(Model.StickerRecord record, out Matrix4x4 transformMatrix, out Matrix4x4 projectionMatrix)
		{
			float extent = record.Projector.Size * m_DecalGlobalScale;

			projectionMatrix = Matrix4x4.Ortho(-extent, +extent, -extent, +extent, 0.2f, 50.0f);
			transformMatrix = Matrix4x4.TRS(record.Projector.Position, Quat.Normalize(record.Projector.Rotation), Vector3.one);

			// right-to-left coordinate system
			transformMatrix.SetColumn(2, -transformMatrix.GetColumn(2));

			// Apply mirror mode
			if (record.Mirror != record.Projector.IsTwin)
				transformMatrix.SetColumn(0, -transformMatrix.GetColumn(0));
		}

		/// <summary>
		/// Gives each used material back its stored shader when nothing is edited. While editing,
		/// it gets the editable variant, or the rubber one for zero-alpha paint. Returns true if
		/// any material changed, which StartEditing and StopEditing use to decide whether to redraw
		/// the static texture.
		/// </summary>
		bool SwapShaders()
		{
			if (m_Model == null)
				return false;

			var record = (m_ActiveStickerId != -1 ? m_Model.Stickers[m_ActiveStickerId] : new Model.StickerRecord());
			bool isRubber = (DeduceColor(record.Paint).a <= 0);

			bool swapped = false;
			for (int i = 0, count = m_UsedMaterials.Length; i < count; i++)
			{
				var mat = m_UsedMaterials[i];
				var shaderDefault = m_UsedShaders[i];
				var shaderEditable = m_Owner.GetEditableStickerShader(shaderDefault, isRubber);

				if (m_ActiveStickerId == -1 && mat.shader != shaderDefault)
				{
					mat.shader = shaderDefault;
					swapped = true;
				}
				else if (m_ActiveStickerId != -1 && mat.shader != shaderEditable)
				{
					mat.shader = shaderEditable;
					swapped = true;
				}
			}

			return swapped;
		}

		/// <summary>
		/// Skinned renderers give their shared mesh and others give their MeshFilter's; SetModel
		/// skips renderers with neither.
		/// </summary>
		Mesh GetMesh(Renderer renderer)
		{
			var smr = (renderer as SkinnedMeshRenderer);
			if (smr != null)
				return smr.sharedMesh;

			var meshFilter = renderer.GetComponent<MeshFilter>();
			if (meshFilter != null)
				return meshFilter.sharedMesh;

			return null;
		}

		/// <summary>
		/// The hit renderer, or its sub-part's renderer, is looked up in m_Renderers, and the first
		/// match indexes the parallel m_Meshes. With no hit, the world point becomes where the view
		/// ray meets the model bounds. Null is then returned, so Find tests every mesh.
		/// </summary>
		Mesh PickMeshAndWorldPoint(Vector2 screenPoint, Ray viewRay, out Vector3 worldPoint)
		{
			var activeRendererIndex = -1;
			SubPart activeSubPart;

			var part = Game.Instance.ModelPartSelector.ComputeWorldPos(screenPoint, m_Renderers, true, out worldPoint, out activeSubPart);
			if (part != null)
			{
				activeRendererIndex = Array.IndexOf(m_Renderers, part.renderer);
				if (activeRendererIndex == -1 && activeSubPart != null)
					activeRendererIndex = Array.IndexOf(m_Renderers, activeSubPart.renderer);
			}

			if (activeRendererIndex == -1 && m_Model != null)
			{
				float dist;
				m_Model.bounds.IntersectRay(viewRay, out dist);
				worldPoint = viewRay.origin + viewRay.direction * dist;
			}

			return (activeRendererIndex != -1 ? m_Meshes[activeRendererIndex].Mesh : null);
		}
	}
}

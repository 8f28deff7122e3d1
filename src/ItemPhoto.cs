/*
 * Holds one saved photo's metadata plus lazily loaded full and thumbnail textures and their
 * materials. Effect and border changes are recorded as desired ids. They reach disk only when
 * UpgradeAndSaveThumbnail runs, either called directly or when an existing thumbnail texture is
 * replaced or cleared. Static members supply a shared full-size capture texture whose size comes
 * from device memory and screen aspect ratio, and DuplicateRenderTextureToThumbnail downsizes a
 * render into a given thumbnail.
 */
using UnityEngine;

public class ItemPhoto {
  public ItemPhoto(PhotoMeta.ItemData metaData, string modelName) {
    m_ModelName = modelName;
    m_MetaData = metaData;
    m_EffectIdDesire = metaData.EffectId;
    m_BorderIdDesire = metaData.BorderId;
  }

  /// <summary>
  /// Created on first read at photoSizeX by photoSizeY. Assigning null destroys it so the next read
  /// recreates it at the current size; assigning any other value has no effect.
  /// </summary>
  public static Texture2D texturePhoto
  {
    get
    {
      if(null == m_PhotoTexture)
      {
        m_PhotoTexture = new Texture2D(photoSizeX, photoSizeY, TextureFormat.RGB24, false);
        m_PhotoTexture.filterMode = FilterMode.Point;
        m_PhotoTexture.name = "ItemPhoto-staticPhotoTexture";
      }
      return m_PhotoTexture;
    }
    set
    {
      if(null == value)
      {
        GameObject.Destroy(m_PhotoTexture);
        m_PhotoTexture = null;
      }
    }
  }

  private static Texture2D m_PhotoTexture = null;

  // Material that is used only for the thumbnail image
  public Material materialThumbnail {
    get {
      return m_MaterialThumbnail;
    }
    // Only a null assignment destroys the current material, after detaching its texture; any other
    // value replaces the reference without destroying the old one.
    set {
      if(null == value)
      {
        if(null != m_MaterialThumbnail)
        {
          m_MaterialThumbnail.mainTexture = null;
          GameObject.DestroyImmediate(m_MaterialThumbnail);
          m_MaterialThumbnail = null;
        }
      }
      else
      {
        m_MaterialThumbnail = value;
      }
    }
  }

  // Thumbnail image
  public Texture2D textureThumbnail {
    get {
      if(null == m_TextureThumbnail) {
        m_TextureThumbnail = GameSave.LoadPhotoThumbnail(m_ModelName, m_MetaData.Guid);
      }
      return m_TextureThumbnail;
    }

    // When a different value replaces an existing thumbnail, pending effect and border changes are
    // rendered and saved first. The old texture is destroyed only after that, because
    // UpgradeAndSaveThumbnail still reads it through the getter. The same path runs when Destroy
    // assigns null.
    set {
      if(value != m_TextureThumbnail)
      {
        if(null != m_TextureThumbnail)
        {
          UpgradeAndSaveThumbnail();
          // Destroy texture2D (thumbnail) we created in the game
          GameObject.DestroyImmediate(m_TextureThumbnail);
        }
      }
      m_TextureThumbnail = value;
    }
  }

  public Material materialFull {
    get {
      return m_Material;
    }
    set {
      if(null == value)
      {
        if(null != m_Material)
        {
          m_Material.mainTexture = null;
          GameObject.DestroyImmediate(m_Material);
          m_Material = null;
        }
      }
      else
      {
        m_Material = value;
      }
    }
  }

  public Texture2D textureFull {
    get {
      if(null == m_Texture) {
        m_Texture = GameSave.LoadPhoto(m_ModelName, m_MetaData.Guid);
      }
      return m_Texture;
    }

    // A different value destroys the previous full texture immediately.
    set {
      if(value != m_Texture)
      {
        if(null != m_Texture)
        {
          GameObject.DestroyImmediate(m_Texture);
        }
      }
      m_Texture = value;
    }
  }

  public Material materialRender
  {
    get;
    set;
  }

  public RenderTexture textureRender
  {
    get;
    set;
  }

  /// <summary>
  /// SystemInfo.systemMemorySize is in megabytes, so devices under 640 MB get 1280 instead of 1920.
  /// </summary>
  public static int photoSizeX {
    get {
      int defaultSize = 1920;

      if(640 > SystemInfo.systemMemorySize)
      {
        defaultSize = 1280;
      }
      return defaultSize;
    }
    private set
    {
    }
  }

  /// <summary>
  /// Example: on a 1920x1080 screen the ratio is about 1.778, so 1920 gives a height of 1080.
  /// </summary>
  public static int photoSizeY {
    get {
      int sizeY = (int)(photoSizeX / screenAspectRatio);
      return sizeY;
    }
    private set
    {
    }
  }

  /// <summary>
  /// Computed once and then cached. A portrait ratio is inverted, so 1080x1920 also gives about
  /// 1.778, and the value is always at least 1.
  /// </summary>
  public static float screenAspectRatio {
    get {
      if(m_ScreenAspectRatio == 0)
      {
        m_ScreenAspectRatio = (float)Screen.width / (float)Screen.height;
        if( 1 > m_ScreenAspectRatio)
        {
          m_ScreenAspectRatio = 1.0f / m_ScreenAspectRatio;
        }
      }
      return m_ScreenAspectRatio;
    }
    private set {}
  }

  private static float m_ScreenAspectRatio;

  public int effectId {
    get {
      return m_MetaData.EffectId;
    }
  }

  public int borderId {
    get {
      return m_MetaData.BorderId;
    }
  }

  public int effectIdDesire {
    get {
      return m_EffectIdDesire;
    }
  }

  public int borderIdDesire {
    get {
      return m_BorderIdDesire;
    }
  }

  public string modelName {
    get {
      return m_ModelName;
    }
  }

  public void SetDesiredEffect(int effectId) {
    m_EffectIdDesire = effectId;
  }
  
  public void SetDesiredBorder(int borderId) {
    m_BorderIdDesire = borderId;
  }

  public void SaveThumbnail(int effectId, int borderId) {
    m_MetaData.EffectId = effectId;
    m_MetaData.BorderId = borderId;
    // update and save to disk
    GameSave.SavePhotoThumbnail(m_ModelName, m_MetaData.Guid, textureThumbnail, false, 100);
    // update meta data, too
    PhotoMeta meta = PhotoMeta.Load(m_ModelName);
    meta.UpdateItem(m_MetaData);
    meta.Save();
  }
  
  /// <summary>
  /// Desired ids are reset to the saved ones first, which makes any later UpgradeAndSaveThumbnail
  /// call a no-op for this deleted photo.
  /// </summary>
  public void DeleteTextureFilesFromDisc() {
    m_EffectIdDesire   = m_MetaData.EffectId;
    m_BorderIdDesire   = m_MetaData.BorderId;
    GameSave.DeletePhoto(m_ModelName, m_MetaData.Guid);           // remove textures from disc
    // remove from json storage and save other data back to disc
    PhotoMeta meta = PhotoMeta.Load(m_ModelName);
    meta.DeleteItem(m_MetaData);
    meta.Save();
  }

  /// <summary>
  /// Because textureFull is cleared before textureThumbnail, a pending upgrade triggered by the
  /// thumbnail reset loads the full photo again through GameSave.LoadPhoto.
  /// </summary>
  public void Destroy() {
    materialFull    = null;
    textureFull     = null;
    materialThumbnail     = null;
    textureThumbnail      = null;
  }
  
  // Renders the desired effect and border into the thumbnail and saves it to disk
  public void UpgradeAndSaveThumbnail()
  {
  	// Runs only when a desired id differs from the saved one. The effect and border that are
  	// rendered come from PhotoEditor's current selection; the desired ids decide whether to render
  	// and what gets saved.
  	if(m_EffectIdDesire != m_MetaData.EffectId ||
  	   m_BorderIdDesire != m_MetaData.BorderId )
  	{
      m_RenderTextureThumb = RenderTexture.GetTemporary((int)m_TextureThumbnail.width, m_TextureThumbnail.height, 0, RenderTextureFormat.ARGB32);
      if(null != m_RenderTextureThumb)
      {
        if(null != PhotoEditor.Instance.customFilterMaterial)
        {
          PhotoEditor.Instance.photoRenderManager.modelNameTextureName = m_ModelName;
          PhotoEditor.Instance.photoRenderManager.SetInputTexture(textureFull);
          PhotoEditor.Instance.photoRenderManager.SetOutputTexture(m_RenderTextureThumb);
          Material filterMaterial = new Material(PhotoEditor.Instance.customFilterMaterial);
          filterMaterial.mainTexture = textureFull;
          PhotoEditor.Instance.photoRenderManager.SetOutputMaterial(filterMaterial);
          ItemPhotoEffect pe = PhotoEditor.Instance.selectedPhotoEffect;
          if(null != pe)
          {
            pe.photoEffect.ProcessEffect(null, true);
          }

          ItemPhotoBorder pb = PhotoEditor.Instance.selectedPhotoBorder;
          if(null != pb)
          {
            pb.photoBorder.ProcessBorderPhotoStudio();
          }
          PhotoEditor.Instance.photoRenderManager.ExecuteRenderBatch(true);
          filterMaterial.mainTexture = null;
          GameObject.Destroy(filterMaterial);
        }
      }
      RenderUtils.RenderTextureToTexture2D(m_RenderTextureThumb, textureThumbnail);
      SaveThumbnail(m_EffectIdDesire, m_BorderIdDesire);
      
      RenderTexture.ReleaseTemporary(m_RenderTextureThumb);
      m_RenderTextureThumb = null;
    }
  }
  
  RenderTexture m_RenderTextureThumb;

  public static void DuplicateRenderTextureToThumbnail(Texture2D thumbnail, RenderTexture renderTexture)
  {
      // Note: don't destroy "thumbnail" parameter, we don't create it.
      if(null != renderTexture)
      {
          RenderUtils.RenderTextureToTexture2D(renderTexture, texturePhoto);
          // downsize texture to fit thumbnail
          int texWidth = texturePhoto.width/2;
          int texHeight = texturePhoto.height/2;
          Texture2D tmpCopy2 = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
          TextureScale.Bilinear(texturePhoto, texWidth, texHeight, tmpCopy2);
          // Each step divides by 1.6 and clears the low bit to keep sizes even. Example with a
          // 1920x1080 capture and a 256x144 thumbnail: 960x540 becomes 600x336, then 374x210, then
          // 232x130, where the loop stops and the final resize targets 256x144.
          texWidth = (int)(texWidth / 1.6f); texHeight = (int)(texHeight / 1.6f);
          texWidth &= ~1; texHeight &= ~1;
          // Shrinks tmpCopy2 step by step while both sides are still larger than the thumbnail, so
          // the last resize starts from a nearby size.
          while(texWidth > thumbnail.width && texHeight > thumbnail.height)
          {
              TextureScale.Bilinear(tmpCopy2, texWidth, texHeight, null);
              texWidth = (int)(texWidth / 1.6f); texHeight = (int)(texHeight / 1.6f);
              texWidth &= ~1; texHeight &= ~1;
          }
          TextureScale.Bilinear(tmpCopy2, thumbnail.width, thumbnail.height, thumbnail);
          GameObject.Destroy(tmpCopy2);
      }
  }
  
  private Material  m_Material;
  private Texture2D m_Texture;
  private Material  m_MaterialThumbnail;
  private Texture2D m_TextureThumbnail;
  private PhotoMeta.ItemData m_MetaData;
  private string m_ModelName;
  private int m_EffectIdDesire;
  private int m_BorderIdDesire;
}

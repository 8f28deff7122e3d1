using System;
using System.IO;

using UnityEngine;

/// <summary>
/// Common logic for stickers.
/// </summary>
[DisallowMultipleComponent]
public sealed class Sticker : MonoBehaviour {
// * Definitions.

  /// <summary>
  /// Contains the data to build the 'thumbnail' image of this sticker.
  /// </summary>
  [Serializable]
  public struct AtlasSprite {
    /// <summary>
    /// The texture atlas containing the image.
    /// </summary>
    [DisableInInspector]
    public Texture2D Texture;
    /// <summary>
    /// The rectangular region of the image in the atlas.
    /// </summary>
    [DisableInInspector]
    public Rect Mapping;
  }

// * Parameters.

  /// <summary>
  /// The name of the texture to load at play time.
  /// In fact it is the asset path, relative to the project directory.
  /// </summary>
  [SerializeField, ObjectPicker(typeof(Texture2D), false)]
  private string m_Texture;
  /// <summary>
  /// The ID of the translation for this sticker's label.
  /// </summary>
  [LocalizedTextID, SerializeField]
  private int m_NameID;
  /// <summary>
  /// The image for a thumbnail of this sticker.
  /// </summary>
  [SerializeField]
  private AtlasSprite m_Thumbnail;

// * Members.

  /// <summary>
  /// Name for this object.
  /// </summary>
  private string m_Name;

  /// <summary>
  /// The object referencing this sticker's category.
  /// </summary>
  private Category m_Category;

  /// <summary>
  /// The name of the parent 'set' object, or empty if none.
  /// </summary>
  private string m_SetName;

  /// <summary>
  /// The cached texture name, without path nor extension.
  /// </summary>
  private string m_TextureShortName;

// * Properties.

  /// <summary>
  /// Accesses the name of this object.
  /// </summary>
  public new string name {
    get { return this.m_Name; }
  }

  /// <summary>
  /// Accesses the category for this sticker.
  /// </summary>
  public Category Category {
    get { return this.m_Category; }
  }

  /// <summary>
  /// Accesses the 'set' this sticker is in.
  /// </summary>
  public string SetName {
    get { return this.m_SetName; }
  }

  /// <summary>
  /// Accesses the short texture name.
  /// </summary>
  public string TextureName {
    get { return this.GetTextureShortName(); }
  }

  /// <summary>
  /// Accesses the texture name path.
  /// </summary>
  public string TextureNamePath {
    // This never returns null, even when no texture was assigned.
    get { return this.m_Texture ?? string.Empty; }
  }

  /// <summary>
  /// Accesses the thumbnail data.
  /// </summary>
  public AtlasSprite Thumbnail {
    get { return this.m_Thumbnail; }
    set { this.m_Thumbnail = value; }
  }

  /// <summary>
  /// Accesses the name ID.
  /// </summary>
  public int NameId {
    get { return this.m_NameID; }
  }

// * Unity interface.

  /// <summary>
  /// Initializes a new instance.
  /// </summary>
  private void Awake() {
    // The name is captured once here, so later renames of the GameObject are not seen through this
    // hiding property.
    this.m_Name = base.name;
    this.DeduceCategory();
    this.DeduceSetName();
  }

  /// <summary>
  /// Registration for initial stickers.
  /// </summary>
  private void Start() {
    // Registration waits for Start, so Awake has already filled the name, category and set.
    StickerShop.RegisterSticker(this);
  }

  /// <summary>
  /// Clean up when removed.
  /// </summary>
  private void OnDestroy() {
    StickerShop.UnregisterSticker(this);
  }

// * Internal helpers.

  /// <summary>
  /// Builds the cached short texture name.
  /// </summary>
  /// <returns>The sticker's texture name.</returns>
  private string GetTextureShortName() {
    // The short name is computed lazily and retried while still empty, e.g.
    // "Assets/Stickers/star.png" gives "star". It stays null while no texture path is set.
    if (string.IsNullOrEmpty(this.m_TextureShortName) &&
        !string.IsNullOrEmpty(this.m_Texture)) {
      this.m_TextureShortName = Path.GetFileNameWithoutExtension(
        this.m_Texture);
    }
    return this.m_TextureShortName;
  }

  /// <summary>
  /// Finds the category this sticker belongs to.
  /// </summary>
  private void DeduceCategory() {
    this.m_Category = null;
    // The search starts at the parent, so a Category on the sticker's own object is ignored. The
    // nearest ancestor wins, and the value stays null if there is none.
    for (Transform transform = this.transform.parent;
          transform != null && this.m_Category == null;
          transform = transform.parent) {
      this.m_Category = transform.GetComponent<Category>();
    }
  }

  private void DeduceSetName() {
    this.m_SetName = string.Empty;
    for (Transform transform = this.transform.parent;
         transform != null && string.IsNullOrEmpty(this.m_SetName);
         transform = transform.parent) {
      StickerSet set = transform.GetComponent<StickerSet>();
      // The "(Clone)" suffix is stripped so a set created with Instantiate reports the same name
      // as its source object. A set whose stripped name is empty does not stop the search, so the
      // climb continues to higher sets.
      this.m_SetName = set != null ? set.name.Replace("(Clone)", string.Empty)
                                   : string.Empty;
    }
  }

} // class Sticker

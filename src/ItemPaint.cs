/*
 * Wraps a Paint for GUI lists with a display color, an id, a material slot and flags for where the
 * paint is used. The extension class gives bit operations on UseMask.
 */
using UnityEngine;

public class ItemPaint : System.IEquatable<ItemPaint> {
  [System.Flags]
  public enum UseMask {
    None = 0x0,
    Paint = 0x1, Sticker = 0x2
  }

  /// <summary>
  /// The paint's own color is used unless it is clear. Otherwise the material color is scaled by
  /// 1.7 on every channel, alpha included, so (0.5, 0.4, 0.2, 1) becomes (0.85, 0.68, 0.34, 1.7).
  /// The id is the hash of the paint's id.
  /// </summary>
  public ItemPaint(Paint _paint) {
    paint     = _paint;
    color     = paint.color != Color.clear? paint.color : paint.material.color * 1.7f;
    id        = paint.id.GetHashCode();
    name      = paint.name;
    material  = null;
    showSeparator   = false;
    useMask         = UseMask.None;
  }
  
  public void Destroy() {
  }

  public int      id {get; private set;}
  public Color    color {get; private set;}
  public string   name {get; private set;}
  public Material material {get; set;}

  public bool     showSeparator {get; set;}
  public UseMask  useMask {get; set;}

  public Paint    paint {
    get; set;
  }

  /// <summary>
  /// Two items are equal when their paints compare equal with ==.
  /// </summary>
  public bool Equals(ItemPaint obj) {
    return paint == obj.paint;
  }
}

public static class ItemPaintUseMaskExtension {              // these methods mimic the .NET 4 Flags enum functions
  /// <summary>
  /// Example: Paint|Sticker (3) with Sticker (2) gives (3 &amp; 2) == 2, true. Checking None always
  /// gives true.
  /// </summary>
  public static bool HasFlag(this ItemPaint.UseMask flags, ItemPaint.UseMask flag) {
    return (flags & flag) == flag;
  }

  public static bool HasAny(this ItemPaint.UseMask flags) {
    return flags != ItemPaint.UseMask.None;
  }

  public static ItemPaint.UseMask SetFlag(this ItemPaint.UseMask flags, ItemPaint.UseMask flag) {
    return flags | flag;
  }

  /// <summary>
  /// Example: Paint|Sticker (3) with Paint removed gives 3 &amp; ~1 = 2, which is Sticker.
  /// </summary>
  public static ItemPaint.UseMask RemoveFlag(this ItemPaint.UseMask flags, ItemPaint.UseMask flag) {
    return (ItemPaint.UseMask)((int)flags & ~(int)flag);
  }
}

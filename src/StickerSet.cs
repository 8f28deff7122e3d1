/*
 * Component exposing its serialized StickerInfo; Unity's Reset callback rebuilds it from the
 * object name and the child Category.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class StickerSet : ProductBase
{
    [SerializeField]
    StickerInfo m_StickerInfo;

    public override ProductInfo ProductInfo
    {
        get { return m_StickerInfo; }
    }

    void Reset()
    {
        var category = GetComponentInChildren<Category>();
        m_StickerInfo = new StickerInfo(this.name, category.NameId);
    }
}

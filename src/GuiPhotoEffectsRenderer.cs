using UnityEngine;

public class GuiPhotoEffectsRenderer : GuiListItemRenderer
{
    // rendrer item's content
    private ItemPhotoEffect m_Data;
    private GuiImage m_Image;
    private GuiText m_EffectLabel;
    private Material m_OrigItemMaterial = null;

    /// <summary>
    /// Shared by all instances so each cloned material gets a distinct name suffix, e.g. Foo_0,
    /// Foo_1.
    /// </summary>
    static private long photoEffectPostfixCounter = 0;

    //======================================== PROPERTIES ========================================
    public ItemPhotoEffect Data
    {
        get { return m_Data; }
        set
        {
            m_Data = value;
            OnData();
        }
    }

    //======================================== METHODS ========================================
    protected override void OnClearData()
    {
        // recover original material
        if (null != m_OrigItemMaterial) {
            m_Image.Material = m_OrigItemMaterial;
        }

        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Image = this.GetChild<GuiImage>(false);
        m_EffectLabel = this.GetChild<GuiText>(false);
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    //======================================== SUPPORT ========================================
    private void OnData()
    {
        // because of not understand why, but material on m_Image gathering automatically to null during PhotoEditor's work
        if (m_Data != null) {
            // restore current's item material from original one if it was nullified
            if (null == m_Image.Material && null != m_OrigItemMaterial) {
                m_Image.Material = m_OrigItemMaterial;
            }

            // create new its own one material if it is not created yet
            if (null != m_Image.Material) {
                // Each effect item gets one material cloned from the original, created once and
                // kept on the item so later rows reuse it.
                if (null == m_Data.m_Material) {
                    // The original is captured only once, before any cloned material replaces it
                    // on the image.
                    if (null == m_OrigItemMaterial) {
                        m_OrigItemMaterial = m_Image.Material;
                    }

                    m_Data.m_Material = new Material(m_OrigItemMaterial);
                    m_Data.m_Material.name = m_Data.m_Material.name + "_" + photoEffectPostfixCounter;
                    ++photoEffectPostfixCounter;

                    // The clone differs from the original only by showing this effect's render
                    // texture.
                    m_Data.m_Material.mainTexture = m_Data.photoEffect.textureRender;
                }

                m_Image.Material = m_Data.m_Material;
            }
            m_Image.IsVisible = true;

            // set item's label name
            if (null != m_EffectLabel) {
                m_EffectLabel.TextID = m_Data.photoEffect.labelId;
            }
        }
    }
}

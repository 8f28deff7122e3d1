/*
 * Renders one border thumbnail. Each ItemPhotoBorder gets a material cloned from this renderer's
 * original image material, named with a static counter suffix, textured with textureRender, cached
 * on the item and reused. The original material is remembered so OnClearData and later OnData
 * calls can restore it.
 */
using UnityEngine;

public class GuiPhotoBorderRenderer : GuiListItemRenderer
{
    #region Properties

    public ItemPhotoBorder Data
    {
        get { return m_Data; }
        set
        {
            m_Data = value;
            OnData();
        }
    }

    #endregion

    #region Implementation

    protected override void OnClearData()
    {
        // Restores the original material before clearing so a recycled renderer does not keep the
        // previous item's material.
        if (null != m_OrigItemMaterial)
        {
            m_Image.Material = m_OrigItemMaterial;
        }

        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Image = GetChild<GuiImage>(false);
        m_BorderLabel = GetChild<GuiText>("BorderLabel", false);
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }
    #endregion

    #region Logic
    private void OnData()
    {
        if (m_Data != null)
        {
            // Puts the original back when the image currently has no material.
            if (null == m_Image.Material && null != m_OrigItemMaterial)
            {
                m_Image.Material = m_OrigItemMaterial;
            }
            #region renderTex
            if (null != m_Image.Material)
            {
                if (null == m_Data.m_Material)
                {
                    // The original is captured only once, so later clones come from it rather than
                    // from the item material now on the image.
                    if (null == m_OrigItemMaterial)
                    {
                        m_OrigItemMaterial = m_Image.Material;
                    }
                    m_Data.m_Material = new Material(m_OrigItemMaterial);
                    m_Data.m_Material.name += "_" + photoBorderPostfixCounter;
                    ++photoBorderPostfixCounter;
                    m_Data.m_Material.mainTexture = m_Data.photoBorder.textureRender;
                }
                m_Image.Material = m_Data.m_Material;
            }
            #endregion

            m_Image.IsVisible = true;
            if (null != m_BorderLabel)
            {
                // The label is optional; TextID comes from the border's labelId.
                m_BorderLabel.TextID = m_Data.photoBorder.labelId;
            }
        }
    }
    #endregion

    #region Members

    ItemPhotoBorder m_Data;

    GuiImage m_Image;
    GuiText m_BorderLabel;
    static long photoBorderPostfixCounter = 0;

    Material m_OrigItemMaterial;

    #endregion
}

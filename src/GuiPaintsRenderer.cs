/*
 * Displays one paint entry in a list. Assigning Data pushes the paint's colour, separator flag and
 * name text into child widgets that were cached in OnInitialize. OnInitialize must therefore run
 * before Data is first set.
 */
using UnityEngine;

public class GuiPaintsRenderer : GuiListDraggableItemRenderer
{
    #region Properties

    public Category Category { get; set; }

    public ItemPaint Data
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
        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Image = this.GetChild<GuiImage>("Image", false);
        m_Separator = this.GetChild<GuiImage>("Separator", false);
        m_PaintName = this.GetChild<GuiText>("Label", false);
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
            // Colour is applied only when the image has a material, but the image is made visible
            // either way.
            if (m_Image.Material)
            {
                m_Image.Color = m_Data.color;
            }
            m_Image.IsVisible = true;

            // The separator shows only if the item asks for one and this renderer has no Category
            // assigned.
            m_Separator.IsVisible = m_Data.showSeparator && Category == null;

            // A nameTextId of zero or less hides the label, though TextID is still assigned.
            m_PaintName.IsVisible = this.Data.paint.nameTextId > 0;
            m_PaintName.TextID = this.Data.paint.nameTextId;
        }
    }

    #endregion

    #region Members

    private ItemPaint m_Data;

    GuiImage m_Image;
    GuiImage m_Separator;
    GuiText m_PaintName;

    #endregion
}

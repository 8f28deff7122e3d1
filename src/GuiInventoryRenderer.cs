/*
 * Shows one InventoryButton in the scrolling list: its icon through a per-button material copy,
 * and its group count. When none of its groups can be placed, or the tutorial forbids dragging,
 * the item is faded and cannot be dragged. Assigning Data applies all of this, and the
 * placeability result is also sent out through a static event.
 */
using System;
using UnityEngine;

public class GuiInventoryRenderer : GuiListDraggableItemRenderer
{
    #region Constants

    const string IMAGE = "/Item/Image";
    const string COUNT = "/Item/Count/Value";
    const string DISABLED = "Disabled";

    #endregion
    #region Static events

    /// <summary>
    /// Raised on every item update with whether the item can be placed, plus the renderer itself.
    /// </summary>
    public static event Action<bool, GuiInventoryRenderer> CanBePlaced;

    /// <summary>
    /// Shared counter that gives each copied material a distinct name suffix.
    /// </summary>
    static int m_MaterialNameSuffix = 0;

    #endregion
    #region Private variables

    InventoryButton m_Data;

    GuiImage m_Image;
    GuiText m_Count;
    Material m_OriginalMtl = null;

    #endregion
    #region Properties

    Model model
    {
        get
        {
            return Game.Instance.Model;
        }
    }

    public bool IsDragged
    {
        get;
        set;
    }

    public InventoryButton Data
    {
        get
        {
            return m_Data;
        }
        set
        {
            m_Data = value;
            OnData();
        }
    }

    #endregion

    #region Functions

    private void UpdateItem(bool isDragged)
    {
        m_Data.invalidate = false;
        // A dragged item, or one whose icon is hidden, shows one less to count the group in
        // flight; for instance, 3 groups while dragged show 2.
        int showItemCount = (isDragged || !m_Data.renderItem) ? m_Data.multiCount - 1 : m_Data.multiCount;

        m_Count.Text = "" + showItemCount;

        if (!isDragged && m_Data.renderItem)
        {
            m_Count.IsVisible = ((m_Data.multiCount > 0) && !m_Data.isSingle);
            m_Image.IsVisible = true;
        }
        else
        {
            // When nothing is left to show, the image and count hide; otherwise the image stays
            // visible.
            if (m_Data.isSingle || m_Data.multiCount <= 1)
            {
                m_Image.IsVisible = false;
                m_Count.IsVisible = false;
            }
            else
			{
				m_Image.IsVisible = true;
			}
        }

        bool canBePlaced = false;
        if (m_Data.defaultGroup != null)
        {
            for (int j = 0; j < m_Data.multiCount; ++j)
            {
                if (m_Data.groups[j].CanBePlaced(false))
                {
                    canBePlaced = true;
                    break;
                }
            }

            // Work-group buttons stay unplaceable until their own bag, and any current bag, is
            // assembled.
            if (canBePlaced && model.hasBox && m_Data.defaultGroup.isWorkGroup)
            {
                if (!m_Data.defaultGroup.basePart.Bag.assembled ||
                    (model.Box.currentBag != null && !model.Box.currentBag.assembled))
                {
                    canBePlaced = false;
                }
            }
        }

        if (CanBePlaced != null)
        {
            CanBePlaced(canBePlaced, this);
        }

        // si estamos en el modo tutorial
        bool tutorial = false;
        if (!Tutorial.Instance.finished)
        {
			if (Tutorial.Instance.progress <= Tutorial.E_Progress.MoveBag)
            {
                tutorial = true;
            }

            if (Tutorial.Instance.progress >= Tutorial.E_Progress.FirstPartInserted
                && Tutorial.Instance.progress < Tutorial.E_Progress.AttachPartInScrewDriverMode)
            {
                tutorial = true;
            }
		}

        // Unplaceable or tutorial-locked items fade to 20% and cannot be dragged; a dragged item's
        // image shows at half opacity.
        if (canBePlaced && !tutorial)
        {
            m_Image.FadeAlpha = isDragged ? 0.5f : 1;
            m_Count.FadeAlpha = 1;
            IsDraggable = true;
        }
        else
        {
            m_Image.FadeAlpha = 0.2f;
            m_Count.FadeAlpha = 0.2f;
            IsDraggable = false;
        }

        RefreshPressedState();
    }

    protected override void OnClearData()
    {
        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Image = this.GetChild<GuiImage>(IMAGE, false);
        m_Count = this.GetChild<GuiText>(COUNT, false);
        m_OriginalMtl = (m_Image != null) ? m_Image.Material : null;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        RefreshPressedState();
    }

    private void OnData()
    {
        if (m_Data != null)
        {
            if (m_OriginalMtl != null)
            {
                // The material copy is made once per button and kept on it, so every renderer that
                // later shows the same button reuses it.
                if (m_Data.material == null)
                {
                    m_Data.material = new Material(m_OriginalMtl);
                    m_Data.material.name += "_" + m_MaterialNameSuffix++;
                    m_Data.material.SetTexture("_MainTex", m_Data.texture);
                }
                m_Image.Material = m_Data.material;
            }
            UpdateItem(IsDragged);
        }
    }

    private void RefreshPressedState()
    {
        if (m_Image == null) return;
        // Pressed draggable items grow by 10%.
        if (IsDraggable && IsPressed)
        {
            m_Image.GuiTransform.LocalScale = new Vector2(1.1f, 1.1f);
        }
        else
        {
            m_Image.GuiTransform.LocalScale = Vector2.one;
        }
    }

    #endregion
}

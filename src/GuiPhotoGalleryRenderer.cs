/*
 * Draws one gallery row as three photo slots cloned from a "PhotoGroup_" template. Each slot shows
 * a thumbnail, a model name and a photo count, and opens PhotoEditor for that model when its
 * button is released. OnInitialize looks up the parent GuiPhotoGalleryInventory and builds the
 * slot array. Setting Data fills the used slots and hides the rest, and OnClearData puts the
 * template material back before clearing. A thumbnail material is created once per photo and
 * stored on that photo's ItemPhoto, so a row the scroller reuses for the same photo picks up the
 * existing material instead of making a new one.
 */
using UnityEngine;

public class GuiPhotoGalleryRenderer : GuiListItemRenderer
{
    /// <summary>
    /// Slot i is the placeholder "PhotoGroup_i", and its working clone is named "PhotoGroup_i
    /// (Instance)".
    /// </summary>
    private const string PHOTO_ITEM = "PhotoGroup_";

    private GuiPhotoGalleryInventory m_Inventory;
    private GuiPhotoGalleryInventory.ItemPhotos m_Data;
    private GalleryItemRenderer[] m_ItemRenderers;

    /// <summary>
    /// Shared by all row instances and appended to each new material's name, so every created
    /// material gets a distinct suffix.
    /// </summary>
    static private long backgroundPostfixCounter = 0;

    /// <summary>
    /// Looks up a slot's child widgets by name once and hooks the slot's button to the row's
    /// release handler.
    /// </summary>
    private class GalleryItemRenderer
    {
        public GuiGroup m_PhotoGroup;       // PhotoGroup_0 ... PhotoGroup_2
        public GuiGroup m_EmptyGroup;       // 'Empty' group for empty PhotoGroup-es
        public GuiGroup m_OccupiedGroup;    // 'Occupied' group for not empty PhotoGroup-es
        public GuiImage m_Image;
        public GuiText m_PhotosCount;
        public GuiText m_ModelName;
        public Material m_OrigItemMaterial;
        public GuiButton m_ItemButton;

        public GalleryItemRenderer(GuiGroup renderer, GuiButtonHandler buttonReleased)
        {
            m_PhotoGroup = renderer;
            m_EmptyGroup = m_PhotoGroup.GetChild<GuiGroup>("Empty", false);
            m_OccupiedGroup = m_PhotoGroup.GetChild<GuiGroup>("Occupied", false);
            m_Image = m_PhotoGroup.GetChild<GuiImage>("Thumbnail", false);
            m_PhotosCount = m_PhotoGroup.GetChild<GuiText>("Number", false);
            m_ModelName = m_PhotoGroup.GetChild<GuiText>("Name", false);

            // Keeps the material the slot had when built. OnClearData restores it, and OnData
            // copies it for each photo's own thumbnail material.
            m_OrigItemMaterial = m_Image.Material;

            m_ItemButton = m_PhotoGroup.GetChild<GuiButton>("Button", false);
            m_ItemButton.Released += buttonReleased;
            m_ItemButton.InputOpacity = E_InputOpacity.Transparent;
        }

    }

    //======================================== PROPERTIES ========================================
    public GuiPhotoGalleryInventory.ItemPhotos Data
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
        for (int i = 0; i < GuiPhotoGalleryInventory.GALLERY_ITEMS_PER_LINE; ++i) {
            // Restoring the template material means a cleared slot no longer points at a photo's
            // material.
            m_ItemRenderers[i].m_Image.Material = m_ItemRenderers[i].m_OrigItemMaterial;
        }

        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // get parent gallery
        m_Inventory = Parent.GetComponent<GuiPhotoGalleryInventory>();

        m_ItemRenderers = new GalleryItemRenderer[GuiPhotoGalleryInventory.GALLERY_ITEMS_PER_LINE];

        PrepareItemRenderers(GuiPhotoGalleryInventory.GALLERY_ITEMS_PER_LINE, this.GetChild<GuiGroup>("PagePhotoGroup", true), ref m_ItemRenderers); 
    }

    protected override void OnDeinitialize()
    {
        // OnClearData indexes m_ItemRenderers, so it has to run before the array is set to null.
        OnClearData();
        m_ItemRenderers = null;
        base.OnDeinitialize();
    }

    //======================================== SUPPORT ========================================
    // Prepare group for item renderers creation
    private void PrepareItemRenderers(int count, GuiGroup line, ref GalleryItemRenderer[] renderers)
    {
        string itemRendererName;
        GuiGroup copy;
        // Slot 0's group is the template that every slot is cloned from.
        string itemGalleriesName = PHOTO_ITEM + 0;
        GuiGroup galleriesItem0 = line.GetChild<GuiGroup>(itemGalleriesName, false);

        for (int i = 0; i < count; ++i) {
            itemRendererName = PHOTO_ITEM + i + " (Instance)";
            // An existing clone, found by its " (Instance)" name, is reused, so running
            // initialization again does not clone a second time.
            copy = line.GetChild<GuiGroup>(itemRendererName, false);
            if (copy == null) {  // create Photogallery items
                GuiGroup galleriesItemI = line.GetChild<GuiGroup>(PHOTO_ITEM + i, false);
                // The clone takes the placeholder's parent and local position, and the placeholder
                // is then hidden. For i = 0 this hides the template itself once it has been
                // copied.
                GuiBehaviour baseItem = galleriesItem0.Instantiate();

                copy = baseItem.GetComponent<GuiGroup>();
                copy.Name = itemRendererName;
                copy.GuiTransform.Parent = galleriesItemI.GuiTransform.Parent;
                copy.GuiTransform.LocalPosition = galleriesItemI.GuiTransform.LocalPosition;
                galleriesItemI.IsVisible = false;
            }
            // Every slot button goes to the same handler, which finds the slot by comparing button
            // references.
            renderers[i] = new GalleryItemRenderer(copy, OnButtonReleased);
        }
    }

    private void OnData()
    {
        // because of not understand why, but material on m_Image gathering automatically to null during PhotoEditor's work
        if (m_Data != null) {
            for (int i = 0; i < m_ItemRenderers.Length; ++i) {
                // Slots past the row's entry count are hidden; a final row with one photo shows
                // slot 0 and hides slots 1 and 2.
                if (m_Data.m_GallerySubItems.Count > i) {
                    // restore current's item material from original one if it was nullified
                    if (null == m_ItemRenderers[i].m_Image.Material && null != m_ItemRenderers[i].m_OrigItemMaterial) {
                        m_ItemRenderers[i].m_Image.Material = m_ItemRenderers[i].m_OrigItemMaterial;
                    }

                    // create new its own one material if it is not created yet
                    if (null != m_ItemRenderers[i].m_Image.Material) {
                        // The material is made lazily from the template material, not the current
                        // one, and it gets the photo's thumbnail texture; later assignments of the
                        // same photo reuse it.
                        if (null == m_Data.m_GallerySubItems[i].m_ItemPhoto.materialThumbnail) {
                            m_Data.m_GallerySubItems[i].m_ItemPhoto.materialThumbnail = new Material(m_ItemRenderers[i].m_OrigItemMaterial);
                            m_Data.m_GallerySubItems[i].m_ItemPhoto.materialThumbnail.name = m_Data.m_GallerySubItems[i].m_ItemPhoto.materialThumbnail.name + "_" + backgroundPostfixCounter;
                            ++backgroundPostfixCounter;
                            m_Data.m_GallerySubItems[i].m_ItemPhoto.materialThumbnail.mainTexture = m_Data.m_GallerySubItems[i].m_ItemPhoto.textureThumbnail;
                        }
                        m_ItemRenderers[i].m_Image.Material = m_Data.m_GallerySubItems[i].m_ItemPhoto.materialThumbnail;
                    }

                    m_ItemRenderers[i].m_OccupiedGroup.IsVisible = true;                                            // image
                    m_ItemRenderers[i].m_EmptyGroup.IsVisible = false;                                              // empty message
                    m_ItemRenderers[i].m_ModelName.TextID = m_Data.m_GallerySubItems[i].m_ModelNameId;              // model name
                    m_ItemRenderers[i].m_PhotosCount.Text = m_Data.m_GallerySubItems[i].m_PhotosCount.ToString();   // number of photos for PackageName (below image)
                    m_ItemRenderers[i].m_Image.IsVisible = true;                                                    // activate image and image click
                    m_ItemRenderers[i].m_PhotoGroup.IsVisible = true;
                } else {
                    m_ItemRenderers[i].m_PhotoGroup.IsVisible = false;
                }
            }
        }
    }

    private void OnButtonReleased(GuiButton button)
    {
        // prevent accidental input on drag
        if (!m_Inventory.scroller.IsDragging) {
            for (int i = 0, last = m_ItemRenderers.Length; i < last; ++i) {
                // The count check keeps a press on a hidden slot of a short row from reading past
                // the row's entries.
                if (button == m_ItemRenderers[i].m_ItemButton &&
                    m_Data.m_GallerySubItems.Count > i) {
                    // Opens the editor with the frontend the inventory stored in Show, plus the
                    // model's name text id and package name.
                    PhotoEditor.Instance.Show(true, m_Inventory.Frontend,
                                              m_Data.m_GallerySubItems[i].m_ModelNameId,
                                              m_Data.m_GallerySubItems[i].m_PackageName);
                    break;
                }
            }
        }
    }
}

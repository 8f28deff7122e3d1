/*
 * Shows one list slot through three child groups (empty, create, used) and, for the used state,
 * puts a texture on an image by cloning the image's starting material. OnInitialize must run
 * before the setters: it finds the children and caches the image's material, mapping and color,
 * which later calls restore. Setting Texture swaps in a fresh per-texture material and destroys
 * the previous clone. OnClearData destroys any clone and returns the image to its cached look.
 */
using System;
using UnityEngine;

public sealed class GuiJobRenderer : GuiListItemRenderer
{
    public enum E_Type
    {
        Empty,
        Create,
        Used,
    }


    public bool IsCurrent
    {
        set
        {
            // Only toggles the "Current" child inside the used group, so it has no visible effect
            // unless Type is Used.
            this.m_Current.IsVisible = value;
        }
    }

    public E_Type Type
    {
        set
        {
            SetType(value);
        }
    }

    public Texture Texture
    {
        set
        {
            SetTexture(value);
        }
    }

    public Rect Mapping
    {
        set
        {
            this.m_Image.Mapping = value;
        }
    }


    public GuiButton ButtonDelete
    {
		get {
			// Looked up from the used group on first access and then cached, so m_Used must
			// already be set by OnInitialize.
			if (object.ReferenceEquals(null, this.m_ButtonDelete)) {
				this.m_ButtonDelete = this.m_Used.GetChild<GuiButton>("ButtonDelete");
			} //if
            return this.m_ButtonDelete;
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        this.m_Empty = this.GetChild<GuiGroup>("/Empty");
        this.m_Create = this.GetChild<GuiGroup>("/Create");
        this.m_Used = this.GetChild<GuiGroup>("/Used");

        this.m_Image = this.m_Used.GetChild<GuiImage>("Image");
        this.m_Current = this.m_Used.GetChild<GuiBehaviour>("Current");

        // These cached values are the baseline restored by OnClearData and by SetTexture(null);
        // the cached material itself is never destroyed here.
        this.m_CachedMaterial = this.m_Image.Material;
        this.m_CachedMapping = this.m_Image.Mapping;
        this.m_CachedColor = this.m_Image.Color;
    }

    protected override void OnClearData()
    {
        // Only a clone made by SetTexture differs from the cached material; its texture reference
        // is cleared and just the clone is destroyed.
        if( this.m_Image.Material != this.m_CachedMaterial) {
            Material cleared = this.m_Image.Material;
            cleared.mainTexture = null;
            this.m_Image.Material = this.m_CachedMaterial;
            this.m_Image.Mapping = this.m_CachedMapping;
            this.m_Image.Color = this.m_CachedColor;
            GameObject.Destroy(cleared);
        }
    }

    private void SetType(E_Type type)
    {
        this.m_Type = type;

        // Exactly one of the three groups is visible after this.
        this.m_Empty.IsVisible = this.m_Type == E_Type.Empty;
        this.m_Create.IsVisible = this.m_Type == E_Type.Create;
        this.m_Used.IsVisible = this.m_Type == E_Type.Used;
    }

    private void SetTexture(Texture texture)
    {
        this.m_Texture = texture;
        // An unchanged texture keeps the current material, so repeated sets do not churn clones.
        if (this.m_Image.Material.mainTexture == this.m_Texture) { return; }

        Material cleared = this.m_Image.Material;
        if (this.m_Texture != null)
        {
            // The static counter is shared by all renderers and gives each clone a distinct name,
            // e.g. base "Job", texture "Art" and counter 0 give "Job_Art_0", then the counter
            // becomes 1.
            Material m = new Material(this.m_CachedMaterial);
            m.name = String.Format("{0}_{1}_{2}", this.m_CachedMaterial.name, this.m_Texture.name, GuiJobRenderer.m_NextMaterialIndex);
            m.mainTexture = this.m_Texture;
            ++GuiJobRenderer.m_NextMaterialIndex;
            this.m_Image.Material = m;
            // Full-texture mapping and a white tint show the new texture unmodified.
            this.m_Image.Mapping = new Rect(0, 0, 1, 1);
            this.m_Image.Color = Color.white;
        }
        else
        {
            this.m_Image.Material = this.m_CachedMaterial;
            this.m_Image.Mapping = this.m_CachedMapping;
            this.m_Image.Color = this.m_CachedColor;
        }

        // The replaced material is destroyed only when it was a clone; the cached material is kept
        // for reuse.
        if (cleared != null && cleared != this.m_CachedMaterial)
        {
            cleared.mainTexture = null;
            GameObject.Destroy(cleared);
        }
    }

    private GuiGroup m_Empty = null;
    private GuiGroup m_Create = null;
    private GuiGroup m_Used = null;

    private GuiImage m_Image = null;
    private GuiBehaviour m_Current = null;

    private GuiButton m_ButtonDelete = null;

    private E_Type m_Type;

    private Texture m_Texture = null;

    private Material m_CachedMaterial;
    private Rect m_CachedMapping;
    private Color m_CachedColor;
    private static int m_NextMaterialIndex = 0;
}

/*
 * Manages one renderer object that belongs to a Part. Its constructor replaces the object's
 * materials with per-slot materials from the model, builds a ghost array from the owner's ghost
 * material, saves the object's layer and checks the owner's NoGhostSubParts by name. The owning
 * Part then drives it through SetMaterials, SetTransparency, SetOriginalLayer and Destroy. Natural
 * sub-parts come from the Part's own hierarchy; the others were added later and are destroyed on
 * reset.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubPart
{
    private Part                m_Owner;
    private Material[]          m_DefaultMaterials;
    /// <summary>
    /// The same object as the owner's GhostMaterial; the owner destroys it, this class never does.
    /// </summary>
    private Material            m_GhostMaterial;
    private Material[]          m_GhostMaterials;
    private bool                m_ExcludeFromGhost;
    private int                 m_OriginalLayer;
    private bool                m_Natural = true;

    /// <summary>
    /// Static and shared by all sub-parts, separate from Part's own; each constructor overwrites
    /// it.
    /// </summary>
    private static Color        defaultTintOfGhost = Color.white;

    public SubPart(Part owner, GameObject subPart, bool natural, ref Material ghostMtl, Model model)
    {
        m_Owner = owner;
        
        gameObject = subPart;
        renderer = gameObject.GetComponent<Renderer>();
        m_GhostMaterial = ghostMtl;
        m_OriginalLayer = gameObject.layer;
        m_Natural = natural;

        m_DefaultMaterials = renderer.sharedMaterials;
        m_GhostMaterials = new Material[m_DefaultMaterials.Length];

        defaultTintOfGhost = m_GhostMaterial.HasProperty("_TintColor") ? m_GhostMaterial.GetColor("_TintColor") : Color.gray;

        for (int i = 0; i < m_DefaultMaterials.Length; i++)
        {
            m_DefaultMaterials[i] = model.InstantiateMaterialOrMultiMaterial(m_DefaultMaterials[i], owner, this, i);
            m_GhostMaterials[i] = m_GhostMaterial;
        }

        renderer.sharedMaterials = m_DefaultMaterials;

        // Matched by GameObject name, not by reference, so any sub-part with a listed name is
        // excluded; FindIndex gives -1 when none matches.
        m_ExcludeFromGhost = m_Owner.NoGhostSubParts.FindIndex(sp => sp != null && sp.name == gameObject.name) == -1 ? false : true;
    }

    public GameObject gameObject { get; private set; }
    public Renderer renderer { get; private set; }

    public Material[] materials
    {
        get { return m_DefaultMaterials; }
        set { m_DefaultMaterials = value; }
    }

    public void Destroy()
    {
        // Destroys the per-slot materials; a non-natural sub-part also has its GameObject
        // destroyed.
        for(int i = 0; i < m_DefaultMaterials.Length; i++)
        {
            MonoBehaviour.DestroyImmediate(m_DefaultMaterials[i]);
        }
        m_DefaultMaterials = null;

        DestroyNonNatural();
    }

    /// <summary>
    /// Returns whether the object was destroyed, which Part.ResetPart uses to drop the entry from
    /// its list.
    /// </summary>
    public bool DestroyNonNatural()
    {
        if (m_Natural)
        {
            return false;
        }

        MonoBehaviour.Destroy(gameObject);
        return true;
    }

    public void SetOriginalLayer()
    {
        gameObject.layer = m_OriginalLayer;
    }

    public void SetMaterials(bool ghost)
    {
        // Excluded sub-parts keep their default materials while the owner is ghosted, but still
        // switch back to defaults.
        if (ghost && m_ExcludeFromGhost)
        {
            return;
        }

        if (ghost)
        {
            if (renderer.sharedMaterial != m_GhostMaterial)
            {
                renderer.sharedMaterials = m_GhostMaterials;
            }
        }
        else
        {
            if (renderer.sharedMaterial != m_DefaultMaterials[0])
            {
                renderer.sharedMaterials = m_DefaultMaterials;
            }
        }
    }

    public void SetTransparency(float amount, bool showRed = false)
    {
        // Excluded sub-parts never wear the ghost material, so they are never tinted.
        if (m_ExcludeFromGhost)
        {
            return;
        }


        Material[] mtls = m_GhostMaterials;
        for (int i = 0; i < mtls.Length; i++)
        {
            if (!mtls[i].HasProperty("_TintColor"))
            {
                return;
            }

            var color = mtls[i].GetColor("_TintColor");
            if (showRed)
            {
                color = Color.red * 0.5f;
            }
            else
            {
                color = defaultTintOfGhost;
            }
            color.a = amount;
            mtls[i].SetColor("_TintColor", color);
        }
    }

    public void GetPaintableMaterials(List<int> paintable)
    {
        // Same shader-prefix test as Part.GetPaintableMaterials, run on this sub-part's slots.
        for (int i = 0; i < m_DefaultMaterials.Length; i++)
        {
            if (m_DefaultMaterials[i].shader.name.FastStartsWith("Telrotro/TelrotroLit_LM + env + opt"))
            {
                paintable.Add(i);
            }
        }
    }
}

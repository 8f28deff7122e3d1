/*
 * Sets up one assemblable part at Awake. It finds its model, its main renderer, its per-part
 * materials, the parts that list it as a connector, its child sub-parts and its skinned bones, in
 * that order, because each step reads what an earlier one set. At runtime Show switches the
 * renderer and its sub-parts between default materials and a ghost material shared with those
 * sub-parts, and SetTransparency tints that ghost. CanBePlaced checks connector, manual-page and
 * required-part rules against the model's work group. Paint calls copy a paint material's
 * parameters into a slot, while paintMemory keeps a copy of the slot from before painting so
 * ResetPaint can restore it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

#pragma warning disable 0618

[System.Serializable]
public class Part : MonoBehaviour
{
    [System.Serializable]
    public class SoundInfo
    {
        public AudioClip Snap;
        public AudioClip UnSnap;
        public AudioClip Rotate;
    }

    [System.Serializable]
    public class HintDef
    {
        public GameObject Anchor;
        public float AngularDeflection;
        public int TextID;

        /// <summary>
        /// Unity doesn't serialize this counter, so it isn't stored with the part and starts at 0
        /// at runtime.
        /// </summary>
        [NonSerialized]
        public int ShowCount;
    }

    /// <summary>
    /// One entry of paintMemory: the painted slot (a null subPart means the part's own renderer), a
    /// copy of that slot's material from before the first paint, and the last paint applied.
    /// </summary>
    public class PaintRecord
    {
        public SubPart subPart;
        public int index;
        public Material originalMaterial;
        public Paint paint;

        public PaintRecord(SubPart _subPart, int _index, ref Material _originalMaterial, ref Paint _paint)
        {
            subPart = _subPart;
            index = _index;
            // new Material(source) makes an independent copy, so later paints on the live slot
            // leave the saved original unchanged; the record owns this copy and the reset methods
            // destroy it.
            originalMaterial = new Material(_originalMaterial);            
            paint = _paint;
        }
    }

    public Texture2D        ThumbnailOverride;
    public Vector3          ThumbnailAngle;
    /// <summary>
    /// Another part's FindConnections asks HasConnector whether that part is named here.
    /// </summary>
    public Part[]           Connectors;
    /// <summary>
    /// Counted by CheckRequiredParts across this part's Group and the model's work group.
    /// </summary>
    public List<Part>       RequiredParts;
    /// <summary>
    /// Matched by GameObject name in the SubPart constructor; matching sub-parts keep their default
    /// materials in ghost mode.
    /// </summary>
    public List<GameObject> NoGhostSubParts;
	/// <summary>
	/// Assigned at runtime by MultiPart.Awake and not serialized; isMultiPart is true only after it
	/// is set.
	/// </summary>
	[NonSerialized]
    public MultiPart        ParentMultiPart;
    /// <summary>
    /// Part.Awake sets this to -1 and MultiPart.Awake sets it to the list position; MultiGroup
    /// sorts groups by it.
    /// </summary>
    public int              multiPartIndex;
    public Group            Group;
    public Bag              Bag;                
    public HintDef          Hint = new HintDef();

    /// <summary>
    /// Hidden from the inspector because InitSounds overwrites all three clips with the model's
    /// clips at Awake.
    /// </summary>
    [HideInInspector]
    public SoundInfo        SoundSetup = new SoundInfo();

    /// <summary>
    /// Filled only for skinned parts; SetLayer moves every bone to the part's layer.
    /// </summary>
    private List<Transform>  Bones;
    private Model           model;
    /// <summary>
    /// Parts whose Connectors contain this part, gathered once at Awake; empty means no part lists
    /// this one as a connector.
    /// </summary>
    private ArrayList       CanConnectTo;
    /// <summary>
    /// Per-part materials on the main renderer; painting writes into these, and DestroyMaterials
    /// destroys them.
    /// </summary>
    private Material[]      m_DefaultMaterials;

    /// <summary>
    /// Instance of the model's ghost material owned by this part and passed to every SubPart it
    /// creates.
    /// </summary>
    private Material        GhostMaterial;
    /// <summary>
    /// Same length as the default array, with every slot pointing at GhostMaterial, so a ghosted
    /// renderer keeps its slot count.
    /// </summary>
    private Material[]      m_GhostMaterials;
    
    private int             OriginalLayer;

    /// <summary>
    /// Static, so one value is shared by all parts; each InitMaterials overwrites it with its
    /// ghost's _TintColor, or gray when the shader has none.
    /// </summary>
    private static Color    defaultTintOfGhost = Color.white;
    
    public bool isMultiPart
    {
        get { return ParentMultiPart != null; }
    }

    public List<SubPart> SubParts { get; private set; }
    public E_ShowStyle ShowStyle { get; private set; }
    public Renderer renderer { get; private set; }
    public bool isSkinned { get { return renderer is SkinnedMeshRenderer; } }
    public bool isBone { get; private set; }
    public List<Transform> bones { get { return Bones; } }
    public Material[] materials { get { return m_DefaultMaterials; } }
    public List<PaintRecord> paintMemory { get; private set; }

    public AudioClip SnapSound
    {
        get { return SoundSetup.Snap; }
        private set { SoundSetup.Snap = value; }
    }

    public AudioClip UnSnapSound
    {
        get { return SoundSetup.UnSnap; }
        private set { SoundSetup.UnSnap = value; }
    }

    public AudioClip RotateSound
    {
        get { return SoundSetup.Rotate; }
        private set { SoundSetup.Rotate = value; }
    }

    public Quaternion InitRotation { get; private set; }

    //////////////////////////////////////////////////////////////////////////////////////////////////
    // UNITY SECTION
    //////////////////////////////////////////////////////////////////////////////////////////////////
    void Awake()
    {
        ShowStyle           = E_ShowStyle.Normal;
        CanConnectTo        = new ArrayList();
        SubParts            = new List<SubPart>();
        Bones               = new List<Transform>();
        OriginalLayer       = gameObject.layer;
        isBone              = false;
        multiPartIndex      = -1;

        // A Model found upward from this object, falling back to the game's current model; every
        // later init step reads from it.
        model = GameObjectUtils.GetFirstComponentUpward<Model>(gameObject);

        if (model == null)
        {
            model = Game.Instance.Model;
        }

        // Order matters: InitMaterials needs the renderer, FindSubParts passes the ghost material
        // InitMaterials created, and FindBones scans the sub-part renderers found just before it.
        FindRenderer();
        InitMaterials();
        FindConnections();
        FindSubParts(gameObject);
        FindBones();
        InitSounds();

        var tr = transform;
        InitRotation = tr.rotation;
    }

    void OnDestroy()
    {
        // The part's ghost and default materials are destroyed first, then each SubPart destroys
        // its own materials, and sub-parts added through AddSubPart also have their objects
        // destroyed.
        DestroyMaterials();

        for (int i = 0; i < SubParts.Count; i++)
        {
            SubParts[i].Destroy();
        }
    }

    public void ResetPart()
    {
        // Only the part itself and its bones go back to their original layer here; sub-parts are
        // restored one by one below.
        SetOriginalLayer(false);

        if(SubParts != null)
        {
            // Walks backward so that RemoveAt doesn't shift an unvisited entry; sub-parts added
            // through AddSubPart are destroyed and dropped, while those found at Awake stay.
            for (int i = SubParts.Count - 1; i >= 0; i--)
            {
                SubParts[i].SetOriginalLayer();
                if(SubParts[i].DestroyNonNatural())
                {
                    SubParts.RemoveAt(i);
                }
            }
        }

        ResetPaint();
    }

    public void SetLayer(int layer, bool subParts, bool subPartsSetOriginal = false)
    {
        gameObject.layer = layer;

        // The renderer can sit on a child and bones anywhere in the hierarchy, so they are moved
        // along with this object.
        if (isSkinned)
        {
            renderer.gameObject.layer = layer;

            for (int i = 0; i < bones.Count; i++)
            {
                bones[i].gameObject.layer = layer;
            }
        }

        if (!subParts)
        {
            return;
        }

        for (int i = 0; i < SubParts.Count; i++)
        {
            // With subPartsSetOriginal each sub-part returns to its own saved layer instead of
            // taking the given layer.
            if(subPartsSetOriginal)
            {
                SubParts[i].SetOriginalLayer();
            }
            else
            {
                SubParts[i].gameObject.layer = layer;
            }
        }
    }

    public void SetOriginalLayer(bool subParts)
    {
        // Sub-parts, when included, return to their own original layers rather than the part's.
        SetLayer(OriginalLayer, subParts, true);
    }


    //////////////////////////////////////////////////////////////////////////////////////////////////
    // PRIVATE SECTION
    //////////////////////////////////////////////////////////////////////////////////////////////////
    private void InitMaterials()
    {
        // A per-part instance, so tinting it in SetTransparency affects only this part and its
        // sub-parts.
        GhostMaterial       = (Material)Instantiate(model.GhostMaterial);
        // sharedMaterials returns a new array, so replacing entries below doesn't touch the
        // renderer until the array is assigned back.
        m_DefaultMaterials  = renderer.sharedMaterials;
        m_GhostMaterials    = new Material[m_DefaultMaterials.Length];

        defaultTintOfGhost = GhostMaterial.HasProperty("_TintColor") ? GhostMaterial.GetColor("_TintColor") : Color.gray;

        for (int i = 0; i < m_DefaultMaterials.Length; i++)
        {
            // Each slot is replaced by what the model returns for this part and slot index; the
            // part owns these and DestroyMaterials destroys them.
            m_DefaultMaterials[i] = model.InstantiateMaterialOrMultiMaterial(m_DefaultMaterials[i], this, null, i);
            m_GhostMaterials[i] = GhostMaterial;
        }

        renderer.sharedMaterials = m_DefaultMaterials;
        // paintMemory is created here, so the paint methods can only run after Awake.
        paintMemory = new List<PaintRecord>();
    }

    private void DestroyMaterials()
    {
        // Sub-parts hold the same GhostMaterial reference but never destroy it; only the owning
        // part does.
        DestroyImmediate(GhostMaterial);
        m_GhostMaterials = null;

        for (int i = 0; i < m_DefaultMaterials.Length; i++)
        {
            DestroyImmediate(m_DefaultMaterials[i]);
        }
        m_DefaultMaterials = null;
    }

    private void FindRenderer()
    {
        // The object's own renderer is kept only if its bounds are non-zero; otherwise the first
        // SkinnedMeshRenderer on this object or its children is used, then any Renderer there.
        // Example: a zero-size MeshRenderer on the root and a skinned mesh on a child give the
        // child's SkinnedMeshRenderer, which makes isSkinned true.
        renderer = gameObject.GetComponent<Renderer>();

        if (renderer != null)
        {
            if (renderer.bounds.size.sqrMagnitude > 0)
            {
                return;
            }
        }

        renderer = GetComponentInChildren<SkinnedMeshRenderer>();
        
        if (renderer == null)
        {
            renderer = GetComponentInChildren<Renderer>();
        }
    }

    private void InitSounds()
    {
        SnapSound = model.SnapSound;   
        UnSnapSound = model.UnSnapSound;
        RotateSound = model.RotateSound;  
    }

    private void FindConnections()
    {
        // Asks every model part whether it lists this part among its Connectors; only parts
        // already in model.AllParts when Awake runs are seen.
        for (int i = 0; i < model.AllParts.Count; i++)
        {
            if (model.AllParts[i].HasConnector(this))
            {
                CanConnectTo.Add(model.AllParts[i]);
            }
        }
    }

    private void FindSubParts(GameObject parent)
    {
        // Recurses through children but stops at any child with its own Part, which is a separate
        // part. A child with a renderer other than the main one becomes a natural SubPart;
        // children without a renderer are still searched deeper.
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            Transform child = parent.transform.GetChild(i);
            if (!child.GetComponent<Part>())
            {
                Renderer childRenderer = child.GetComponent<Renderer>();
                if ((childRenderer != null) && (childRenderer != renderer))
                {
                    SubParts.Add(new SubPart(this, child.gameObject, true, ref GhostMaterial, model));
                }
                FindSubParts(child.gameObject);
            }
        }
    }
    
    private void FindBones()
    {
        // Only skinned parts collect bones, first from the main renderer and then from each
        // sub-part's renderer; isBone marks a part whose own transform is one of them.
        if (!isSkinned)
        {
            return;
        }

        AddBones(renderer);

        for (int i = 0; i < SubParts.Count; i++)
        {
            AddBones(SubParts[i].gameObject.GetComponent<Renderer>());
        }
                    
        if (bones.Contains(transform))
        {
            isBone = true;
        }
    }
    
    private void AddBones(Renderer render)
    {        
        // Non-skinned or missing renderers give null here and add nothing.
        SkinnedMeshRenderer skinnedMeshRenderer = render as SkinnedMeshRenderer;

        if (skinnedMeshRenderer == null)
        {
            return;
        }

        for (int i = 0; i < skinnedMeshRenderer.bones.Length; i++)
        {
            // Skips bones already collected, and null bone slots.
            if (bones.Contains(skinnedMeshRenderer.bones[i]))
            {
                continue;
            }

            if (skinnedMeshRenderer.bones[i] != null)
            {
                bones.Add(skinnedMeshRenderer.bones[i]);
            }
        } 
    }

    /// <summary>
    /// Adds the specified GameObject as a child of the part and adds all referenced materials to the SubPart list.
    /// </summary>
    /// <param name="subPartObject"></param>
    public void AddSubPart(GameObject subPartObject)
    {
        // Created as non-natural, so ResetPart destroys it and drops it from SubParts. It starts
        // with its default materials, and its renderer is enabled only in Normal style, so in
        // Ghost or Hide it stays off until ShowSubParts enables it.
        subPartObject.transform.parent = transform;
        SubPart sp = new SubPart(this, subPartObject, false, ref GhostMaterial, model);
        sp.renderer.enabled = (ShowStyle == E_ShowStyle.Normal) ? true : false;
        SubParts.Add(sp);
    }
    
    //////////////////////////////////////////////////////////////////////////////////////////////////
    // PUBLIC SECTION
    //////////////////////////////////////////////////////////////////////////////////////////////////

    public bool HasConnector(Part part)
    {
        // Compares references one by one; FindConnections calls this on every model part for each
        // part at Awake.
        for (int i = 0; i < Connectors.Length; i++)
        {
            if (Connectors[i] == part)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Order of checks: a part that no part lists as a connector can be placed whenever the work
    /// group isn't empty. Otherwise the work group must be empty or connect to this part. Then,
    /// unless the model has a box whose bags are all assembled, this Group must hold the manual
    /// page's required parts or required multi-parts: with both lists non-empty either match
    /// suffices, with only one non-empty that one must match, and with both empty there is no page
    /// check. Required parts are checked last, and only if asked.
    /// </summary>
    public bool CanBePlaced(bool checkRequiredParts)
    {
        if (!model.WorkGroup.empty && CanConnectTo.Count == 0)
        {
            return true;
        }

        if (model.WorkGroup.empty || model.WorkGroup.HasConnector(this))
        {
			if (!model.hasBox || !model.Box.allBagsAssembled)
			{
				if (Game.Instance.AssemblyManual.pageRequiredParts.Count > 0)
				{
					if (!TelrotroUtils.CheckGroupForRequiredPart(Game.Instance.AssemblyManual.pageRequiredParts, Group))
					{
                        if(Game.Instance.AssemblyManual.pageRequiredMultiParts.Count > 0)
                        {
                            if (!TelrotroUtils.CheckGroupForRequiredMultiPart(Game.Instance.AssemblyManual.pageRequiredMultiParts, Group))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
					}
				}
                else if (Game.Instance.AssemblyManual.pageRequiredMultiParts.Count > 0 && !TelrotroUtils.CheckGroupForRequiredMultiPart(Game.Instance.AssemblyManual.pageRequiredMultiParts, Group))
                {
                    return false;
                }
			}

			if (!checkRequiredParts)
			{
				return true;
			}

            return CheckRequiredParts();
        }
        return false;
    }

    public bool CheckRequiredParts()
    {
        // Passes when the required parts found in this part's Group plus those in the work group
        // add up to the whole list. Example: 3 required, 1 in the group and 2 in the work group
        // give 3 == 3 and true; 1 and 1 give false.
        int requiredPartsInGroup = TelrotroUtils.CountParts(RequiredParts, Group);
        int requiredPartsInWorkGroup = TelrotroUtils.CountParts(RequiredParts, model.WorkGroup);

        return (requiredPartsInGroup + requiredPartsInWorkGroup) == RequiredParts.Count ? true : false;
    }

    public void Show(E_ShowStyle show, bool setMaterials = true, bool force = false)
    {
        // ShowStyle is recorded first, so a sub-part added later through AddSubPart uses it.
        ShowStyle = show;
        switch (show)
        {
            case E_ShowStyle.Normal:
                // Renderers are toggled only when the main renderer's state changes, and sub-part
                // renderers follow that change.
                if (!renderer.enabled)
                {
                    renderer.enabled = true;
                    ShowSubParts(true);
                }
                
                if (setMaterials)
                {
                    SetMaterials(false);                  
                }
                break;
            case E_ShowStyle.Ghost:
                if (!renderer.enabled)
                {
                    renderer.enabled = true;
                    ShowSubParts(true);
                }

                if (setMaterials)
                {
                    SetMaterials(true);                   
                }
                break;
            case E_ShowStyle.Hide:
                if (renderer.enabled)
                {
                    renderer.enabled = false;
                    ShowSubParts(false);
                }

                // Hide also restores default materials, so a later Show with setMaterials false
                // brings the part back in its default look.
                if (setMaterials)
                {
                    SetMaterials(false);
                }
                break;
        }
    }

    private void ShowSubParts(bool show)
    {
        for (int i = 0; i < SubParts.Count; i++)
        {
            // Each sub-part's renderer is fetched again with GetComponent, so every sub-part
            // object must still carry one.
            SubParts[i].gameObject.GetComponent<Renderer>().enabled = show;
        }
    }

    //sample: PaintMaterial(null, 0, Paint()), subPart - null for Part or reference to subpart in subparts list
    public bool PaintMaterial(SubPart subPart, int materialIndex, Paint paint)
    {
        // A null subPart targets the part's own renderer slots; both paths record the old state,
        // then apply the paint.
        if (subPart != null)
        {
            return PaintMaterialOnSubPart(subPart, materialIndex, paint);
        }
        else
        {
            return PaintMaterialOnPart(materialIndex, paint);
        }
    }

    private bool PaintMaterialOnPart(int materialIndex, Paint paint)
    {
        // Out-of-range slots return false without recording anything.
        if (materialIndex < 0 || materialIndex >= m_DefaultMaterials.Length)
        {
            return false;
        }

        Material[] mtls = m_DefaultMaterials;

        // One record per slot is kept. On a repaint the new record copies the earlier record's
        // saved original, so the material from before the first paint survives any number of
        // repaints, and the old copy is destroyed. Example: paint slot 0 red, then blue; the
        // record still holds the unpainted material, and ResetPaint restores that, not red.
        PaintRecord pr = paintMemory.Find(pd => pd.subPart == null && pd.index == materialIndex);
        PaintRecord lastRecord;
        
        if (pr != null)
        {
            lastRecord = new PaintRecord(null, materialIndex, ref pr.originalMaterial, ref paint);
            Destroy(pr.originalMaterial);
            paintMemory.Remove(pr);
        }
        else
        {
            lastRecord = new PaintRecord(null, materialIndex, ref mtls[materialIndex], ref paint);
        }       
        
        paintMemory.Add(lastRecord);

        // The material group is looked up only when the model has a cross-section manager;
        // otherwise null goes to the callback.
        MaterialGroup materialGroup = model.CrossSectionMgr ? model.CrossSectionMgr.FindMaterialGroup(mtls[materialIndex]) : null;

        // The model's optional PaintPart callback sees the live slot material and can change paint
        // by ref before it is applied below.
        if(model.PaintPart != null)
        {
            model.PaintPart(this, null, materialIndex, mtls[materialIndex], materialGroup, ref paint);
        }       

        // Paint is applied by copying its material's parameters into the live slot material, so
        // the renderer keeps the same material instances.
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, mtls[materialIndex]);

        return true;
    }

    private bool PaintMaterialOnSubPart(SubPart subPart, int materialIndex, Paint paint)
    {
        // Same steps as PaintMaterialOnPart, on the sub-part's materials, with records keyed by
        // the sub-part and slot.
        if (materialIndex < 0 || materialIndex >= subPart.materials.Length)
        {
            return false;
        }

        Material[] mtls = subPart.materials;

        PaintRecord pr = paintMemory.Find(pd => pd.subPart == subPart && pd.index == materialIndex);
        PaintRecord lastRecord;

        if (pr != null)
        {
            lastRecord = new PaintRecord(subPart, materialIndex, ref pr.originalMaterial, ref paint);
            Destroy(pr.originalMaterial);
            paintMemory.Remove(pr);
        }
        else
        {
            lastRecord = new PaintRecord(subPart, materialIndex, ref mtls[materialIndex], ref paint);
        }

        paintMemory.Add(lastRecord);

        MaterialGroup materialGroup = model.CrossSectionMgr ? model.CrossSectionMgr.FindMaterialGroup(mtls[materialIndex]) : null;

        if (model.PaintPart != null)
        {
            model.PaintPart(this, subPart, materialIndex, mtls[materialIndex], materialGroup, ref paint);
        }

        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, mtls[materialIndex]);

        return true;
    }

    private void ResetPaintOnPart(PaintRecord pr, Material[] mtls)
    {
        // Copies the saved original's parameters back into the live slot and destroys the saved
        // copy; the caller removes or clears the record.
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(pr.originalMaterial, mtls[pr.index]);
        Destroy(pr.originalMaterial);
    }

    private void ResetPaintOnSubPart(PaintRecord pr)
    {
        Material[] mtls = pr.subPart.materials;
        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(pr.originalMaterial, mtls[pr.index]);
        Destroy(pr.originalMaterial);
    }

    public void ResetPaint()
    {
        if (paintMemory.Count == 0)
        {
            return;
        }

        Material[] mtls = m_DefaultMaterials;

        // Restores every painted slot on the part and its sub-parts; the list is cleared after the
        // loop because each saved copy is now destroyed.
        for (int i = 0; i < paintMemory.Count; i++)
        {
            if (paintMemory[i].subPart == null)
            {
                ResetPaintOnPart(paintMemory[i], mtls);
            }
            else
            {
                ResetPaintOnSubPart(paintMemory[i]);
            }
        }

        paintMemory.Clear();
    }

    public void ResetPaint(SubPart subPart, int materialIndex)
    {
        if (paintMemory.Count == 0)
        {
            return;
        }

        // Only this one slot is undone; a slot with no record is left as it is.
        PaintRecord pd = GetPaintRecord(subPart, materialIndex);

        if (pd != null)
        {
            if (subPart != null)
            {
                ResetPaintOnSubPart(pd);
            }
            else
            {
                Material[] mtls = m_DefaultMaterials;
                ResetPaintOnPart(pd, mtls);
            }
            paintMemory.Remove(pd);
        }
    }

    public PaintRecord GetPaintRecord(SubPart subPart, int materialIndex)
    {
        // Matches by sub-part reference and slot index, where a null subPart means the part's own
        // renderer; the paint methods keep at most one record per slot.
        for (int i = 0; i < paintMemory.Count; i++)
        {
            PaintRecord pd = paintMemory[i];
            if (pd.subPart == subPart && pd.index == materialIndex)
            {
                return pd;
            }
        }
        return null;
    }

    private void SetMaterials(bool ghost)
    {
        // Only the first slot is compared, so the array isn't reassigned when the renderer is
        // already in the requested mode. Sub-parts are switched every time, and those excluded
        // from ghosting ignore ghost mode.
        if (ghost)
        {
            if (renderer.sharedMaterial != GhostMaterial)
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

        for (int i = 0; i < SubParts.Count; i++)
        {
            SubParts[i].SetMaterials(ghost);
        }
    }

    public void SetTransparency(float amount, bool showRed = false)
    {
        // The tint goes on the ghost material, so it shows only while ghost materials are
        // assigned. The read tint is replaced: showRed gives half-intensity red, otherwise the
        // shared default tint, and amount becomes alpha. Example: amount 0.3 with showRed gives
        // (0.5, 0, 0, 0.3).
        Material[] mtls = m_GhostMaterials;
        for (int i = 0; i < mtls.Length; i++)
        {
            // A ghost shader without _TintColor ends the whole method here, before the sub-part
            // loop runs.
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

        for (int i = 0; i < SubParts.Count; i++)
        {
            SubParts[i].SetTransparency(amount, showRed);
        }
    }

    public void GetPaintableMaterials(List<int> paintable)
    {
        // Appends the indexes of default slots whose shader name starts with a fixed prefix; the
        // list isn't cleared first, so entries from earlier calls stay.
        for (int i = 0; i < m_DefaultMaterials.Length; i++)
        {
            if (m_DefaultMaterials[i].shader.name.FastStartsWith("Telrotro/TelrotroLit_LM + env + opt"))
            {
                paintable.Add(i);
            }
        }
    }
}

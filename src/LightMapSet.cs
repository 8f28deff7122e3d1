/*
 * Swaps the _MainTex texture on a set of materials under the owning Model to match what is shown.
 * On Awake it finds the Model above itself and collects the renderer materials to drive; while
 * enabled it listens for work-group and cross-section changes. A light map for the active cross
 * section takes priority. Otherwise the LightMaps entry whose required parts are all in the work
 * group and whose banned parts are absent is chosen, preferring the one with the most required
 * parts. Animation light maps can be set by index and cleared back to the work-group choice.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LightMapSet : MonoBehaviour
{
    [System.Serializable]
    public class LightMapDef
    {
        public Texture Texture;
        public List<Part> RequiredParts;
        public List<Part> BannedParts;
        public LightMapDef()
        {
            RequiredParts = new List<Part>();
            BannedParts = new List<Part>();
        }
    }
    [System.Serializable]
    public class LightMapDef_CrossSection
    {
        public Texture Texture;
        public CrossSection CrossSection;
    }
    [System.Serializable]
    public class LightMapDef_Anim
    {
        public Texture Texture;
    }

    /// <summary>
    /// defaultIndex selects DefaultTexture; invalidIndex marks that no LightMaps entry is applied,
    /// either before the first choice or after a cross-section or animation texture.
    /// </summary>
    const int defaultIndex = -1;
    const int invalidIndex = -2;

    public Material Material = null;
    public List<Material> Materials = null;
    public List<LightMapDef> LightMaps = null;
    public List<LightMapDef_CrossSection> LightMaps_CrossSection = null;
    public List<LightMapDef_Anim> LightMaps_Anim = null;

    Texture DefaultTexture = null;
    List<Material> TargetMaterials;
    /// <summary>
    /// Index last applied through SetTexture(int), used to skip applying the same light map again.
    /// </summary>
    int LightMapIndex;
    Model Model;

    /// <summary>
    /// LightMapIndex is set before the Model check so it has a value even when no Model is found;
    /// in that case TargetMaterials stays null and every texture change does nothing.
    /// </summary>
    void Awake()
    {
        Model = GameObjectExtension.GetFirstComponentUpward<Model>(gameObject);
        LightMapIndex = invalidIndex;
        if ((Model == null))
            return;

        // A Materials list with a non-null first entry wins over the single Material field. The
        // first entry's texture becomes the default, and matches for all listed materials are
        // merged without duplicates.
        if (Materials != null && Materials.Count > 0 && Materials[0] != null)
        {
            DefaultTexture = Materials[0].GetTexture("_MainTex");
            TargetMaterials = FindMaterialReferences(Model.RootObject, Materials[0]);
            for (int i = 1; i < Materials.Count; ++i)
            {
                List<Material> mats = FindMaterialReferences(Model.RootObject, Materials[i]);
                if (mats == null)
                    continue;
                for (int j = 0; j < mats.Count; ++j)
                    ContainersUtils.AddUnique(TargetMaterials, mats[j]);
            }
        }
        else if (Material != null)
        {
            DefaultTexture = Material.GetTexture("_MainTex");
            TargetMaterials = FindMaterialReferences(Model.RootObject, Material);
        }
    }

    void OnEnable()
    {
        // Awake may leave Model null, so subscribing is skipped; OnDisable has the same guard so
        // each add has a matching remove.
        if (Model == null) return;
        Model.WorkGroupChanged += OnWorkGroupChanged;
        Model.CrossSectionChanged += OnCrossSectionChanged;
    }

    void OnDisable()
    {
        if (Model == null) return;
        Model.WorkGroupChanged -= OnWorkGroupChanged;
        Model.CrossSectionChanged -= OnCrossSectionChanged;
    }

    /// <summary>
    /// Walks every renderer under root, inactive ones included; returns null when material is
    /// missing. A slot whose material has the source name gets a new material from
    /// TelrotroUtils.InstantiateMaterial, renamed with _LM so its name no longer equals the source
    /// name. The whole array is reassigned because sharedMaterials returns a copy. Slots whose name
    /// starts with the source name plus " (Instance)", Unity's naming for per-renderer copies, are
    /// collected as they are.
    /// </summary>
    List<Material> FindMaterialReferences(GameObject root, Material material) 
    {
        if (!material) return null;
        
        List<Material> ret = new List<Material>();
                
        Renderer[] rens = root.GetComponentsInChildren<Renderer>(true);
        string match = material.name + " (Instance)";
        for (int r = 0; r < rens.Length; ++r)
        {
            for (int i = 0; i < rens[r].sharedMaterials.Length; ++i)
                if (rens[r].sharedMaterials[i].name == material.name)
                {
                    Material[] mats = rens[r].sharedMaterials;
                    mats[i] = TelrotroUtils.InstantiateMaterial(rens[r].sharedMaterials[i]);
                    mats[i].name += "_LM";
                    rens[r].sharedMaterials = mats;
                    ret.Add(rens[r].sharedMaterials[i]);
                }
                else if (rens[r].sharedMaterials[i].name.StartsWith(match))
                {
                    ret.Add(rens[r].sharedMaterials[i]);
                }
        }

        return ret;
    }

    /// <summary>
    /// Uses the current index and its required-part count as the bar to beat. An entry wins only if
    /// none of its banned parts is in the group, all of its required parts are, and it needs
    /// strictly more of them. With entry 1 current at 2 required parts, entry 3 needing 3 present
    /// parts takes over, while entry 0 needing 2 does not. If nothing beats the bar the current
    /// index is kept, and invalidIndex becomes defaultIndex.
    /// </summary>
    int GetCurrentLightMapIndex(Group group)
    {
        bool banned = false;
        int numSlotsFilled = 0;
        int maxSlotsFilled = LightMapIndex >= 0 ? LightMaps[LightMapIndex].RequiredParts.Count : 0;
        int currentIndex = LightMapIndex;

        for (int i = 0; i < LightMaps.Count; ++i)
        {
            banned = TelrotroUtils.CheckBannedParts(LightMaps[i].BannedParts, group);
            if (banned)
                continue;

            numSlotsFilled = TelrotroUtils.CountParts(LightMaps[i].RequiredParts, group);

            if (numSlotsFilled == LightMaps[i].RequiredParts.Count && numSlotsFilled > maxSlotsFilled)
            {
                maxSlotsFilled = numSlotsFilled;
                currentIndex = i;
            }
        }

        if (currentIndex == invalidIndex)
            currentIndex = defaultIndex;

        return currentIndex;
    }
    /// <summary>
    /// Fails when the Model has no cross-section manager, no cross sections or no active one;
    /// otherwise gives the texture of the first entry bound to the active cross section.
    /// </summary>
    bool GetCurrentCrossSectionLightMap(out Texture texture)
    {
        texture = null;

        if (!Model.CrossSectionMgr ||
          !Model.CrossSectionMgr.hasCrossSections ||
          !Model.CrossSectionMgr.activeCrossSection)
            return false;

        for (int i = 0; i < LightMaps_CrossSection.Count; ++i)
            if (LightMaps_CrossSection[i].CrossSection == Model.CrossSectionMgr.activeCrossSection)
            {
                texture = LightMaps_CrossSection[i].Texture;
                return true;
            }
        
        return false;
    }

    /// <summary>
    /// Records the index after applying it so SetActiveLightMap can tell when the choice changes.
    /// </summary>
    void SetTexture(int index)
    {
        Texture texture = index == defaultIndex ? DefaultTexture : LightMaps[index].Texture;
        SetTexture(texture);
        LightMapIndex = index;
    }
    /// <summary>
    /// Writes the texture into _MainTex of every collected material, which changes all renderers
    /// that share them.
    /// </summary>
    void SetTexture(Texture texture)
    {
        if (TargetMaterials == null) return;

        for (int i = 0; i < TargetMaterials.Count; ++i)
            TargetMaterials[i].SetTexture("_MainTex", texture);
    }

    public void SetDefaultLightMap()
    {
        SetTexture(defaultIndex);
    }

    /// <summary>
    /// A cross-section light map overrides the work-group choice. Otherwise the texture is applied
    /// only when forced or when the index differs from the last one applied.
    /// </summary>
    public void SetActiveLightMap(Group group, bool force = false)
    {
        if (SetActiveCrossSectionLightMap())
            return;

        int index = GetCurrentLightMapIndex(group);        
        if (force || index == invalidIndex || index != LightMapIndex)
            SetTexture(index);
    }
    public void SetAnimLightMap(int index)
    {
        SetActiveAnimLightMap(index);
    }
    public void ResetAnimationLightMap()
    {
        SetActiveLightMap(Model.WorkGroup);
    }

    void SetActiveAnimLightMap(int index)
    {
        // Out-of-range indices are ignored and the current texture stays.
        if (index < 0 || index >= LightMaps_Anim.Count) return;

        Texture texture = LightMaps_Anim[index].Texture;
        SetTexture(texture);
        // Setting invalidIndex here and in SetActiveCrossSectionLightMap means the next work-group
        // choice always differs from LightMapIndex, since GetCurrentLightMapIndex never returns
        // invalidIndex, so that light map is applied again.
        LightMapIndex = invalidIndex;
    }

    bool SetActiveCrossSectionLightMap()
    {
        Texture texture;
        if (!GetCurrentCrossSectionLightMap(out texture))
            return false;

        SetTexture(texture);
        LightMapIndex = invalidIndex;
        return true;
    }

    void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        // Only changes that add a group trigger a new choice.
        if (addedGroup == null) return;

        SetActiveLightMap(workGroup);
    }
    void OnCrossSectionChanged(CrossSection active)
    {
        SetActiveLightMap(Model.WorkGroup);
    }

    void DumpProps(Object obj)
    {
        if (!obj) return;
        System.Type type = obj.GetType();
        MemberInfo[] mis = type.GetMembers();
        foreach (MemberInfo mi in mis)
        {            
        }
    }
}

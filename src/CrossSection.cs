/*
 * Toggles a cross-section view of a model. Activate shows one object list, hides another and
 * switches every tracked material to a hidden shader; Deactivate reverses all three. Awake
 * collects those materials once, giving matching renderer slots their own instances and recording
 * each one with its original shader. Work group changes decide availability from RequiredParts,
 * and paint events on the current model copy painted parameters onto the tracked instances.
 * ObjectsToHide entries can be replaced and later restored from the copy taken in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CrossSection : MonoBehaviour
{
    /// <summary>
    /// A tracked material together with the shader that Deactivate restores.
    /// </summary>
    public struct MaterialRecord
    {
        public Material     material;
        public Shader       originalShader;
    }

    /// <summary>
    /// Falls back to Shader.Find("Telrotro/Fully Transparent") when unset.
    /// </summary>
    public Shader                               HiddenMtlShader;
    public List<GameObject>                     ObjectsToShow;
    public List<GameObject>                     ObjectsToHide;
    public List<Material>                       MaterialsToHide;
    public List<Part>                           RequiredParts;
    

    /// <summary>
    /// Snapshot of ObjectsToHide taken in Awake, used by ResetInjection.
    /// </summary>
    private List<GameObject>                    OriginalObjectsToHide;
    /// <summary>
    /// Parallel to MaterialsToHide by index; an entry is null where that material is null.
    /// </summary>
    private List<List<MaterialRecord>>          MaterialReferences;
    private Model                               model;

    public bool isAvailable {get; private set;}

    private void Awake()
    {
        isAvailable = false;

        model = gameObject.GetFirstComponentUpward<Model>();
        OriginalObjectsToHide = new List<GameObject>(ObjectsToHide);

        if (HiddenMtlShader == null) {
            HiddenMtlShader = Shader.Find("Telrotro/Fully Transparent");
        }

        FindMaterialReferences();
    }

    private void OnEnable()
    {
        if (Game.Instance != null) {
            Game.Instance.ModelPreChange += OnModelPreChange;        
        }
        model.WorkGroupChanged += OnWorkGroupChanged;

        // Each enable starts in the normal, uncut view.
        Deactivate();
    }

    private void OnDisable()
    {
        if (Game.Instance != null) {
            Game.Instance.ModelPreChange -= OnModelPreChange;
        }
        model.WorkGroupChanged -= OnWorkGroupChanged;
    }

    private void FindMaterialReferences()
    {
        MaterialReferences = new List<List<MaterialRecord>>();

        Renderer[] renderers = model.RootObject.GetComponentsInChildren<Renderer>(true);
        for (int i=0; i<MaterialsToHide.Count; i++) {
            List<MaterialRecord> references = FindMaterialReferences(ref renderers, MaterialsToHide[i]);
            MaterialReferences.Add(references);
        }
    }

    /// <summary>
    /// An exact name match is replaced in its slot by an instance. Every slot whose name starts
    /// with the material name plus " (Instance)" is then recorded, including instances made
    /// earlier. For "Glass", both a slot named "Glass" and one named "Glass (Instance)" are
    /// covered.
    /// </summary>
    List<MaterialRecord> FindMaterialReferences(ref Renderer[] meshRenderers, Material material)
    {
        if (!material) {
            return null;
        }

        List<MaterialRecord> references = new List<MaterialRecord>();
        for (int j=0; j<meshRenderers.Length; j++) {
            for (int k=0; k<meshRenderers[j].sharedMaterials.Length; k++) {
                string sharedMaterialname = material.name + " (Instance)";
                // The array is re-read after assignment, so the check below sees the newly placed
                // instance.
                if (meshRenderers[j].sharedMaterials[k].name == material.name) {
                    Material[] mats = meshRenderers[j].sharedMaterials;
                    mats[k] = TelrotroUtils.InstantiateMaterial(meshRenderers[j].sharedMaterials[k]);
                    meshRenderers[j].sharedMaterials = mats;
                }
                if (meshRenderers[j].sharedMaterials[k].name.StartsWith(sharedMaterialname)) {
                    MaterialRecord record;
                    record.material = meshRenderers[j].sharedMaterials[k];
                    record.originalShader = meshRenderers[j].sharedMaterials[k].shader;

                    references.Add(record);
                }
            }
        }

        return references;
    }


    public void Activate()
    {
        ShowObjects(ref ObjectsToShow, true);
        ShowObjects(ref ObjectsToHide, false);
        ShowMaterials(false);
    }

    public void Deactivate()
    {
        ShowObjects(ref ObjectsToShow, false);
        ShowObjects(ref ObjectsToHide, true);
        ShowMaterials(true);
    }

    /// <summary>
    /// Checks the current list, including injected replacements.
    /// </summary>
    public bool ShouldBeHidden(GameObject obj)
    {
        return ObjectsToHide.Contains(obj);
    }

    public bool ShouldBeHidden(Group group)
    {
        for(int i = 0; i < group.parts.Count; ++i)
        {
            if(ShouldBeHidden(group.parts[i].gameObject))
            {
                return true;
            }
        }

        return false;
    }

    private void ShowObjects(ref List<GameObject> objects, bool show)
    {
        for (int i = 0; i < objects.Count; i ++)
        {
            if (objects[i] != null)
            {
                objects[i].SetActive(show);
            }
        }
    }

    private void ShowMaterials(bool show)
    {
        for (int i = 0; i < MaterialReferences.Count; i ++)
        {
            if (MaterialReferences[i] == null) {
                continue;
            }
            for (int j = 0; j < MaterialReferences[i].Count; j ++)
            {
                MaterialReferences[i][j].material.shader = show ? MaterialReferences[i][j].originalShader : HiddenMtlShader;
            }
        }
    }

    /// <summary>
    /// Replaces only the first occurrence; returns false when objectToHide is absent.
    /// </summary>
    public bool InjectObjectToHide(GameObject objectToHide, GameObject newObjectToHide)
    {
        int objectIndex = ObjectsToHide.IndexOf(objectToHide);
        if (objectIndex == -1)
        {
            return false;
        }

         ObjectsToHide[objectIndex] = newObjectToHide;
         return true;
    }

    public void ResetInjection()
    {
        for (int i = 0; i < ObjectsToHide.Count; ++i)
        {
            if (ObjectsToHide[i] != OriginalObjectsToHide[i])
            {
                ObjectsToHide[i] = OriginalObjectsToHide[i];
            }
        }
    }

    /// <summary>
    /// Availability follows whether the new work group contains the required parts.
    /// </summary>
    private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        isAvailable = TelrotroUtils.CheckGroupForRequiredPart(RequiredParts, workGroup);
    }

    /// <summary>
    /// Moves the paint subscription from the outgoing model to the incoming one.
    /// </summary>
    private void OnModelPreChange(Model oldModel, Model newModel)
    {
        if (oldModel != null && oldModel.PaintPart != null) {
            oldModel.PaintPart -= OnPaintPart;
        }
        if (newModel != null) {
            newModel.PaintPart += OnPaintPart;
        }
    }

    /// <summary>
    /// For each material in the painted group that matches a hidden material by name,
    /// paint.material's parameters are copied onto every tracked instance of it except the one just
    /// painted. The tracked instances therefore match the painted one while the section view is
    /// toggled.
    /// </summary>
    private void OnPaintPart(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint)
    {
        if (materialGroup == null || materialGroup.m_Materials == null || materialGroup.m_Materials.Count == 0) {
            return;
        }
        for (int i=0; i<materialGroup.m_Materials.Count; i++) {
            for (int j=0; j<MaterialsToHide.Count; j++) {
                if (MaterialsToHide[j] && materialGroup.m_Materials[i].name == MaterialsToHide[j].name) {
                    for (int k=0; k<MaterialReferences[j].Count; k++) {
                        if (MaterialReferences[j][k].material.GetInstanceID() == paintedMaterial.GetInstanceID()) {
                            continue;
                        }
                        TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, MaterialReferences[j][k].material, false);
                    }
                }
            }
        }
    }
}

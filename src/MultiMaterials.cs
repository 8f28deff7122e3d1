/*
 * Serializable holders let a component keep a list of material groups, each a list of materials.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialItem
{
    public Material Material;
}

[System.Serializable]
public class GroupOfMaterials
{
    public List<MaterialItem> Materials;
}

public class MultiMaterials : MonoBehaviour
{
    public List<GroupOfMaterials> MaterialGroups;
}

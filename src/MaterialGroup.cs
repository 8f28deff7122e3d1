/*
 * Serializable list of materials, matched by name in CrossSection's paint handling.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MaterialGroup
{
    public List<Material>   m_Materials;
}

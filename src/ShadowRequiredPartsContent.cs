/*
 * Inspector-editable list of Part references, each wrapped in a serializable RequiredPart.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RequiredPart
{
    public Part m_Part;
}

public class ShadowRequiredPartsContent : MonoBehaviour 
{
    public List<RequiredPart> Parts;
}

/*
 * Links the parts it lists back to itself when it awakes.
 */
using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0618

[System.Serializable]
public class MultiPart : MonoBehaviour
{
    public MultiPart() {}

    public List<Part> parts;

    public MultiGroup multiGroup;

    private void Awake()
    {
        InitMultiParts();
    }

    private void InitMultiParts()
    {
        for(int i = 0; i < parts.Count; i++)
        {
            // Each non-null part gets this as ParentMultiPart and its list position as
            // multiPartIndex.
            if(parts[i] != null)
            {
                parts[i].ParentMultiPart = this;
                parts[i].multiPartIndex = i;
            }
        }
    }    
}

/*
 * Keeps a list of Parts as one group backed by its own GameObject from GroupBase, and keeps
 * derived state in step with that list. Each add or remove recomputes a hash over the parts'
 * parent multi-part names, plus the bounding box and volume; the first part added also fixes the
 * group position. Display, layer and transparency calls are passed on to every part, while
 * placement and connector queries combine the per-part answers. The hash is zero whenever the
 * group is empty or holds any part that is not a multi-part.
 */
using UnityEngine;
using System.Collections.Generic;

public class Group : GroupBase
{
    public MultiGroup multiGroup = null;
    int HashCode = 0;
    
    /// <summary>
    /// Starts empty; isMulti begins true and can only be cleared as parts are added.
    /// </summary>
    public Group(string name, bool workGroup = false)
      : base(name)
    {
        parts = new List<Part>();
        isMulti = true;
        isWorkGroup = workGroup;        
    }
    
    /// <summary>
    /// Same as the name-only constructor, then adds the given part, so the group position is taken
    /// from it.
    /// </summary>
    public Group( Part part, string name, bool workGroup = false )
      : base(name)
    {
        parts = new List<Part>();
        isMulti = true;
        isWorkGroup = workGroup;
        AddPart(part);
    }
    
    public List<Part> parts { get; private set; }
    public bool empty { get { return parts.Count == 0; } }
    public bool single { get { return parts.Count == 1; } }
    public bool assembled { get { return parts.Count > 1; } }
    /// <summary>
    /// First part in the list, or null when the group is empty.
    /// </summary>
    public Part basePart { get { return empty ? null : parts[ 0 ]; } }    
    /// <summary>
    /// Stays true only while every part added since construction is a multi-part.
    /// </summary>
    public bool isMulti { get; private set; }
    public bool isWorkGroup { get; private set; } 
    public int hash { get { return HashCode; } private set { HashCode = value; } }
    
    public E_ShowStyle showStyle { get { return parts.Count > 0 ? parts[0].ShowStyle : E_ShowStyle.Hide; } }

    /// <summary>
    /// Returns false only for a null part; otherwise the part is pointed at this group, appended,
    /// and hash and bounds are recomputed.
    /// </summary>
    public bool AddPart( Part part )
    {
        if (part == null) return false;
                    
        // Only the first part sets the group position, and bones use their renderer's transform
        // instead of their own. Position must be set before CalculateBounds because the box is
        // seeded at it.
        if( empty )
            if( !part.isBone )
                position = part.transform.position;
            else
                position = part.renderer.transform.position;
            
        part.Group = this;
        parts.Add( part );        
        CalculateHash();        
        // Because of &=, one non-multi part clears isMulti for good.
        isMulti &= part.isMultiPart;
        CalculateBounds(false);

        return true;
    }
    
    /// <summary>
    /// Refuses when the group has one or no parts, so a group never loses its last part this way;
    /// RemoveAllParts or Destroy empty it instead.
    /// </summary>
    public bool RemovePart( Part part )
    {
        if (parts.Count <= 1) return false;

        parts.Remove(part);        
        part.Group = null;

        CalculateHash();        
        CalculateBounds(false);

        return true;
    }
    
    /// <summary>
    /// Empties the list, then the hash becomes zero and ResetBounds collapses both boxes to the
    /// group position with zero volume.
    /// </summary>
    public void RemoveAllParts()
    {
        parts.Clear();
        CalculateHash();  
        ResetBounds();            
    }
    
    /// <summary>
    /// Adds each part of source one at a time, so hash and bounds are recomputed per part; source
    /// keeps its own list.
    /// </summary>
    public void AddGroup(Group source)
    {        
        for( int i = 0; i < source.parts.Count; i++ )            
            AddPart( source.parts[i] );
    }
    
    /// <summary>
    /// Sums the hash codes of each part's parent multi-part name, so part order does not matter:
    /// names hashing to 10 and 5 give 15 either way. Any non-multi part resets the result to zero
    /// at once.
    /// </summary>
    void CalculateHash()
    {
        hash = 0;
        for( int i = 0; i < parts.Count; i++ )
        {
            if( !parts[i].isMultiPart )
            {
                hash = 0;
                return;
            }
            hash += parts[i].ParentMultiPart.name.GetHashCode();
        }
    }

    /// <summary>
    /// Seeds a zero-size box at the group position, so the position always lies inside the result,
    /// then grows it by each part's renderer bounds and the renderer bounds of its SubParts.
    /// </summary>
    protected override void CalculateBounds(bool animOnly)
    {
        Bounds bbox = new Bounds(position, Vector3.zero);

        for (int i = 0; i < parts.Count; i++)
        {
            TelrotroUtils.ExtendBounds(ref bbox, parts[i].renderer.bounds);

            // Added to consider dummy objects' box bounding to adapt camera position
            for (int j = 0; j < parts[i].SubParts.Count; j++)
            {
                TelrotroUtils.ExtendBounds(ref bbox, parts[i].SubParts[j].gameObject.GetComponent<Renderer>().bounds);
            }
        }

        // With animOnly, bounds keeps its previous value and only boundsAnim follows the current
        // renderer positions.
        if( !animOnly )
            bounds = new Bounds(bbox.center, bbox.size);

        boundsAnim = bbox;
        // Volume is recomputed either way, but GetSize reads bounds, not boundsAnim.
        ComputeVolume();
    }

    public void AnimateBounds()
    {
        CalculateBounds(true);
    }

    public void RecalculateBounds()
    {
        CalculateBounds(false);
    }

    /// <summary>
    /// An empty group has zero volume, a single part without SubParts gets its own unrotated
    /// volume, and anything else uses the box volume from GetSize.
    /// </summary>
    private void ComputeVolume()
    {
        switch (parts.Count)
        {
            case 0:
                volume = 0.0f;
                break;

            case 1:
                if (parts[0].SubParts.Count == 0)
                    volume = GetLocalVolume(parts[0]);
                else
                    volume = GetSize();
                break;

            default:
                volume = GetSize();
                break;
        }
    }

    /// <summary>
    /// Moves the part to the origin with identity rotation so its world renderer bounds line up
    /// with its own axes, reads the box volume, then restores the pose. A unit cube turned 45°
    /// about y has world bounds of about 1.41 × 1 × 1.41, roughly 2, but gives 1 here. Scale is
    /// left as it is, so it still counts.
    /// </summary>
    private float GetLocalVolume(Part part)
    {
        Transform t = part.transform;

        Vector3 nPos = t.position;
        Quaternion nRot = t.rotation;

        t.position = Vector3.zero;
        t.rotation = Quaternion.identity;

        float value = part.renderer.bounds.size.x * part.renderer.bounds.size.y * part.renderer.bounds.size.z;

        t.position = nPos;
        t.rotation = nRot;

        return value;
    }

    /// <summary>
    /// With destroyParts, each part's GameObject is destroyed too; the list is then emptied, the
    /// hash zeroed and the group's own GameObject destroyed by GroupBase.
    /// </summary>
    public override void Destroy( bool destroyParts = false )
    {
        if( destroyParts )
            for( int i = 0; i < parts.Count; i++ )
                UnityEngine.Object.Destroy( parts[i].gameObject );

        parts.Clear();
        CalculateHash();                    
        base.Destroy( destroyParts );        
    }

    public override bool Contains( Part part )
    {        
        return parts.Contains( part );
    }
    
    /// <summary>
    /// True when any part's ParentMultiPart is this exact object; null never matches.
    /// </summary>
    public bool Contains( MultiPart multiPart )
    {
        if( multiPart == null ) return false;
        
        Part part = parts.Find( delegate( Part p ) { return p.ParentMultiPart == multiPart; } );

        return part != null;
    }

    /// <summary>
    /// True as soon as one part can be placed; an empty group gives false.
    /// </summary>
    public override bool CanBePlaced( bool checkRequiredParts )
    {
        for( int i = 0; i < parts.Count; i++ )
            if( parts[i].CanBePlaced( checkRequiredParts ) )
                return true;
        
        return false;
    }
    
    /// <summary>
    /// Every part must pass; an empty group gives true.
    /// </summary>
    public bool CheckRequiredParts()
    {
        for( int i = 0; i < parts.Count; i++ )
            if( parts[i].CheckRequiredParts() == false )
                return false;        
            
        return true;
    }

    /// <summary>
    /// True if any part of the other group connects to any part of this one; if either group is
    /// empty the result is false.
    /// </summary>
    public override bool HasConnector( Group group )
    {
        for (int i = 0; i < group.parts.Count; i++)
            if (HasConnector(group.parts[i]))
                return true;

        return false;
    }

    public override bool HasConnector( Part part )
    {
        for( int i = 0; i < parts.Count; i++ )
            if( parts[i].HasConnector( part ) )
                return true;

        return false;
    }
    
    public override void Show( E_ShowStyle show, bool setMaterials = true )
    {
        for( int i = 0; i < parts.Count; i++ )
            parts[i].Show( show, setMaterials );               
    }

    public override void SetTransparency( float amount, bool showRed = false )
    {
        for (int i = 0; i < parts.Count; i++)
            parts[i].SetTransparency(amount, showRed);
    }
    
    /// <summary>
    /// Unity's LayerMask.NameToLayer gives -1 for an unknown name, and that value is passed on
    /// unchanged.
    /// </summary>
    public void SetLayer( string layerName )
    {
        int layer = LayerMask.NameToLayer( layerName );
        
        SetLayer( layer );
    }
    
    /// <summary>
    /// Only the parts change layer; the group's own GameObject keeps its layer.
    /// </summary>
    public void SetLayer( int layer )
    {
        for( int i = 0; i < parts.Count; i++ )
            parts[i].SetLayer( layer, true );        
    }
    
    public void SetOriginalLayer()
    {        
        for( int i = 0; i < parts.Count; i++ )
            parts[i].SetOriginalLayer(true);
    }
}

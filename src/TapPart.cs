/*
 * Manages tap points on a model, where copies of a mesh are spawned when the player taps a point
 * or when the required parts are present. Awake builds availableTapPoints from the TapPoints
 * transforms, each paired with its first child as a second side. Placing a point clones the hidden
 * template mesh there, attaches it to the first required part and removes the point from the
 * available list. GetVisibleTapPoints chooses for each available point the side whose right axis
 * points along the camera's line of sight, and Place(int) keeps that visible index list in step
 * with removals. Save data records placed points by name, either as an '@'-joined string or as a
 * Save_TapPart object, and loading rebuilds availability and places them again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TapPart : MonoBehaviour 
{
    public class Save_TapPart
    {
        public string m_TapPartName;
        public List<string> m_TapPointNames;

        public Save_TapPart()
        {
        }

        public Save_TapPart( TapPart tapPart )
        {
            int emptyTapPoints = 0;
            m_TapPartName = tapPart.name;
            m_TapPointNames = new List<string>();
            for ( int i = 0; i < tapPart.TapPoints.Count; i++ )
            {
                // A TapPoints entry with no matching available point has already been placed, so
                // only the names of placed points are stored.
                int idx = tapPart.availableTapPoints.FindIndex( tp => tapPart.TapPoints[i].name == tp.TapPointA.name );
                if ( idx < 0 )
                {
                    emptyTapPoints++;
                    m_TapPointNames.Add( tapPart.TapPoints[i].name );
                }                
            }
        }
    }

    public class TapPoint
    {
        /// <summary>
        /// TapPointA is the TapPoints transform whose name identifies the point in saves and cross
        /// sections, and TapPointB is its first child or null.
        /// </summary>
        public Transform TapPointA;
        public Transform TapPointB;
        public bool Transparent;
    }

    public struct VisibleTapPoint
    {
        /// <summary>
        /// index refers into availableTapPoints as it was when the list was built, and pointA
        /// records which side was chosen.
        /// </summary>
        public int index;
        public bool pointA;

        public VisibleTapPoint ( int _index, bool _pointA )
        {
            index = _index;
            pointA = _pointA;
        }
    }
    

    #region Serialization
    /// <summary>
    /// Separator between the part name and each placed point name in the string save format.
    /// </summary>
    const string kwdPointAtTapPart              = "@";
    
    public MeshRenderer             Mesh;
    public AudioClip                TapSound;
    public List < Part >            RequiredParts;
    public List<Transform>          TapPoints;

    public int visibleTapPointCount
    {
        get
        {
            // Zero until UpdateVisibleTapPoints has built a list, and also when it produced null.
            return visibleTapPointsIndex != null ? visibleTapPointsIndex.Count : 0;
        }
    }
    public List < TapPoint >          availableTapPoints { get; private set; }
    List < VisibleTapPoint >    visibleTapPointsIndex { get; set; }
    
    Model                       model;
    /// <summary>
    /// Without this flag, the first OnEnable, which runs before Start, would subscribe, and Start
    /// would then subscribe the same handlers a second time.
    /// </summary>
    bool                        startCalled = false;
    GUIStyle                    btnStyle;

    #endregion
    
    void Awake()
    {
        model = GameObjectExtension.GetFirstComponentUpward <Model> ( gameObject );
        // A missing TapSound falls back to the model's sound.
        if ( TapSound == null )
            TapSound        = model.TapSound;
        
        if ( Game.Instance != null )
        {
            Game.Instance.ModelPreChange += OnModelPreChange;
            Game.Instance.ModelPostChange += OnModelPostChange;
        }

        // The Mesh field serves as a template: it is hidden here and cloned for each placed point.
        InitMesh();
        InitTapPoints();
    }
    
    void Start()
    {
        startCalled = true;

        GameCamera.Instance.CameraTransformUpdate += OnCameraUpdate;
        GameCamera.Instance.OnCameraUpdateFinished += OnCameraUpdateFinished;
        model.WorkGroupChanged += OnWorkGroupChanged;
        model.CrossSectionChanged += OnCrossSectionChanged;
    }
    

    void OnEnable()
    {
        // Make sure start has been called since OnDisable will be called before Start on startup.
        if ( !startCalled )
            return;

        GameCamera.Instance.CameraTransformUpdate += OnCameraUpdate;
        GameCamera.Instance.OnCameraUpdateFinished += OnCameraUpdateFinished;
        model.WorkGroupChanged += OnWorkGroupChanged;
        model.CrossSectionChanged += OnCrossSectionChanged;
    }

    void OnDisable()
    {
        if ( GameCamera.Instance != null )
        {
            GameCamera.Instance.CameraTransformUpdate -= OnCameraUpdate;
            GameCamera.Instance.OnCameraUpdateFinished -= OnCameraUpdateFinished;
        }

        model.WorkGroupChanged -= OnWorkGroupChanged;
        model.CrossSectionChanged -= OnCrossSectionChanged;
    }
    void OnDestroy()
    {
        if ( GameCamera.Instance )
        {
            GameCamera.Instance.CameraTransformUpdate -= OnCameraUpdate;
            GameCamera.Instance.OnCameraUpdateFinished -= OnCameraUpdateFinished;
        }

        if ( Game.Instance )
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
        }
        DestroyMeshInstances();
    }

    void OnModelPreChange ( Model oldModel, Model newModel )
    {
    }

    void OnModelPostChange( Model newModel )
    {
        // After a model swap, if the required parts are in the work group, every remaining point
        // is placed at once without sound.
        if ( CheckRequiredParts() )
        {
            PlaceAll();
        }
    }

    void OnWorkGroupChanged ( Group workGroup, Group addedGroup, E_ChangeWG_Reason reason )
    {
        // Only group additions trigger placement. Each point gets a 0.2 s step of delay, so with 3
        // points index 0 fires at 0.2 s and index 2 at 0.6 s.
        if ( reason == E_ChangeWG_Reason.Group_Add && CheckRequiredParts ( ) )
        {
            for ( int i = availableTapPoints.Count - 1; i >= 0; i-- )
            {
                StartCoroutine( _PlaceDelayed( availableTapPoints[i], true, ( i + 1 ) * 0.2f ) );
            }
        }
    }

    IEnumerator _PlaceDelayed( TapPoint tapPoint, bool playSound, float delaySecs )
    {
        yield return new WaitForSeconds( delaySecs );
        // A point placed in the meantime is skipped, because Place checks that it is still
        // available.
        Place( tapPoint, playSound );
    }

    void OnCrossSectionChanged ( CrossSection active )
    {
        for ( int i = 0; i < availableTapPoints.Count; i++ )
        {
            // A point is transparent when the active cross section hides an object named like its
            // TapPointA, and a null cross section clears all the flags; only points still
            // available are updated.
            int index = active != null ? active.ObjectsToHide.FindIndex ( tp => availableTapPoints[i].TapPointA.name == tp.name ) : -1;
            if ( index != -1 )
            {
                availableTapPoints[i].Transparent = true;
            }
            else
            {
                availableTapPoints[i].Transparent = false;
            }
        }
    }

    void ShowMesh ( MeshRenderer mesh, bool show )
    {
        // Both the renderer and its GameObject are toggled.
        mesh.enabled = show;
        mesh.gameObject.SetActive ( show );

    }

    void InitTapPoints()
    {
        // Rebuilding from scratch makes every point available again, while meshes spawned by
        // earlier placements are left as they are.
        availableTapPoints = new List< TapPoint > ( );
        availableTapPoints.Capacity = TapPoints.Count;
        for ( int i = 0; i < TapPoints.Count; i++  )
        {
            TapPoint tp = new TapPoint ( );
            tp.TapPointA = TapPoints[i];
            tp.TapPointB = TapPoints[i].childCount > 0 ? TapPoints[i].GetChild ( 0 ) : null;
            availableTapPoints.Add ( tp );
        }
    }

    void InitMesh()
    {
        ShowMesh ( Mesh, false );
    }

    void DestroyMeshInstances()
    {
    }

    public bool CheckRequiredParts ( )
    {
        // Without a work group, the required parts count as absent.
        if ( model.WorkGroup == null )
            return false;

        return TelrotroUtils.CheckRequiredParts( RequiredParts, model.WorkGroup );
    }

    public Transform GetVisibleTapPoint ( int visibleIndex )
    {
        // The visible index maps through visibleTapPointsIndex to an available point, and then
        // side A or B is picked.
        return visibleTapPointsIndex[visibleIndex].pointA ? availableTapPoints[visibleTapPointsIndex[visibleIndex].index].TapPointA : availableTapPoints[visibleTapPointsIndex[visibleIndex].index].TapPointB;
    }

    public string GetVisibleTapPointName(int visibleIndex)
    {
        int index = visibleTapPointsIndex[visibleIndex].index;
        // The name comes from side A even when side B is the visible side.
        return availableTapPoints[index].TapPointA.name;
    }

    public Transform GetVisibleTapPoint ( string tapPointName )
    {
        // The name must belong to a point that is currently visible, otherwise FindIndex gives -1
        // and the list indexer throws.
        int availableIndex = availableTapPoints.FindIndex( tp => tp.TapPointA.name == tapPointName );
        int visibleTapPointIndex = visibleTapPointsIndex.FindIndex( vtp => vtp.index == availableIndex );

        return visibleTapPointsIndex[visibleTapPointIndex].pointA ? availableTapPoints[visibleTapPointsIndex[visibleTapPointIndex].index].TapPointA : availableTapPoints[visibleTapPointsIndex[visibleTapPointIndex].index].TapPointB;
    }

    public bool IsTransparent(int visibleIndex)
    {
        return availableTapPoints[visibleTapPointsIndex[visibleIndex].index].Transparent;
    }

    bool IsFacingCamera ( Transform point, Camera camera )
    {
        // True when the point's right axis and the camera's forward direction point into the same
        // half-space.
        return Vector3.Dot ( point.right, camera.transform.forward ) > 0.0f;
    }

    List < VisibleTapPoint > GetVisibleTapPoints ( )
    {
        // Returns null rather than an empty list when there are no points or the required parts
        // are missing, so visibleTapPointCount then reads 0.
        if ( availableTapPoints             == null || 
             availableTapPoints.Count       == 0    ||
             CheckRequiredParts()           == false )

            return null;
        
        List < VisibleTapPoint > list       = new List < VisibleTapPoint > ();

        Vector3 cameraPosition              = GameCamera.Instance.Transform.position;

        for ( int i = 0; i < availableTapPoints.Count; i++ )
        {
            // Each dot measures how closely a side's right axis follows the camera-to-point
            // direction, and a missing side B scores -1.
            Vector3 pointAVector        = ( availableTapPoints[i].TapPointA.position - cameraPosition ).normalized;
            float pointADot             = Vector3.Dot ( availableTapPoints[i].TapPointA.right, pointAVector );

            float pointBDot             = availableTapPoints[i].TapPointB != null ? Vector3.Dot ( availableTapPoints[i].TapPointB.right, ( availableTapPoints[i].TapPointB.position - cameraPosition ).normalized ) : -1;

            // A side is chosen only if its dot exceeds 0.5, which is within 60 degrees, and beats
            // the other side. For example, A 0.8 and B 0.3 picks A, while A 0.4 and B 0.45 picks
            // neither.
            if ( pointADot > 0.5f && pointADot > pointBDot )
            {
                list.Add ( new VisibleTapPoint ( i, true ) );
            }
            else if ( pointBDot > 0.5f && pointBDot > pointADot )
            {
                list.Add ( new VisibleTapPoint ( i, false ) );
            }
        }

        return list;
    }

    public void Reset()
    {
        InitTapPoints();
    }

    public string GetSaveData ( )
    {
        // The format is the part name followed by '@' and each placed point's name, for example
        // Lid@P1@P3.
        string saveString = name;
        int emptyTapPoints = 0;
        for ( int i = 0; i < TapPoints.Count; i++ )
        {
            int idx = availableTapPoints.FindIndex ( tp => TapPoints[i].name == tp.TapPointA.name );
            if ( idx < 0 )
            {
                emptyTapPoints++;
                saveString = saveString + kwdPointAtTapPart + TapPoints[i].name;
            }
        }

        // When nothing is placed, an empty string is returned instead of the bare part name.
        return emptyTapPoints > 0 ? saveString : string.Empty;
    }

    public Save_TapPart GetSaveData_Json()
    {
        Save_TapPart tapPart = new Save_TapPart ( this );
        return tapPart;
    }

    public bool Load ( string data )
    {
        // Empty data returns false and leaves availability untouched.
        if ( string.IsNullOrEmpty ( data ) )
            return false;

        InitTapPoints ( );
        
        // Splitting also yields the part name as the first token, which finds no tap point unless
        // a point shares that name.
        string[] placedPoints = data.Split(new string[] {kwdPointAtTapPart}, System.StringSplitOptions.RemoveEmptyEntries);
        for ( int i = 0; i < placedPoints.Length; i++ )
        {
            TapPoint tapPoint = availableTapPoints.Find ( tp => tp.TapPointA.name == placedPoints[i] );
            if ( tapPoint != null )
                Place ( tapPoint, false );
        }
        // Refreshing after placement makes the visible indices refer to the shortened available
        // list.
        UpdateVisibleTapPoints();
        return true;
    }

    public bool Load_Json ( Save_TapPart saveTapPart )
    {
        // Save objects belonging to a different part name are rejected.
        if ( saveTapPart == null || saveTapPart.m_TapPartName != name )
            return false;

        InitTapPoints ( );

        for ( int i = 0; i < saveTapPart.m_TapPointNames.Count; ++i )
        {
            TapPoint tapPoint = availableTapPoints.Find ( tp => tp.TapPointA.name == saveTapPart.m_TapPointNames[i] );
            if ( tapPoint != null )
                Place ( tapPoint, false );
        }

        UpdateVisibleTapPoints ( );
        return true;
    }

    public bool Place ( int visibleIndex, bool playSound = true )
    {
        // visibleIndex must be within the current visible list, which UpdateVisibleTapPoints must
        // already have built.
        int index = visibleTapPointsIndex[visibleIndex].index;

        if ( index < 0 || index >= availableTapPoints.Count )
            return false;

        TapPoint tapPoint = availableTapPoints[index];
        bool result = Place ( tapPoint, playSound );
        // Removing an available point shifts the later ones down by one, so visible entries above
        // it are decremented. For example, visible indices 1,3,4 after placing available index 3
        // become 1,3.
        visibleTapPointsIndex.RemoveAt ( visibleIndex );
        for ( int i = 0; i < visibleTapPointsIndex.Count; i++ )
        {
            if ( visibleTapPointsIndex[i].index > index )
                visibleTapPointsIndex[i] = new VisibleTapPoint ( visibleTapPointsIndex[i].index - 1, visibleTapPointsIndex[i].pointA );
        }
        return result;
    }

    public bool Place ( TapPoint tapPoint, bool playSound = true )
    {
        // Points already placed are refused, so repeated or delayed placement of the same point
        // does nothing.
        if ( !availableTapPoints.Contains ( tapPoint ) )
            return false;
        // The clone takes side A's position and rotation even when side B was the visible side.
        MeshRenderer renderer = Instantiate(Mesh, tapPoint.TapPointA.position, tapPoint.TapPointA.rotation) as MeshRenderer;
        GameObject go = renderer.gameObject;
        go.layer = LayerMask.NameToLayer ( Model.nameWorkGroup );
        ShowMesh ( renderer, true );
        // The clone is attached to the first required part, so RequiredParts needs at least one
        // entry.
        RequiredParts[0].AddSubPart ( go );

        if ( model.CrossSectionMgr )
            model.CrossSectionMgr.InjectObjectToHide ( tapPoint.TapPointA.gameObject, go );

        availableTapPoints.Remove( tapPoint );
        if ( playSound )
            Player.Instance.PlayUniqueSound ( TapSound );
        
        // Listeners receive this part and the placed point after the point has left the available
        // list.
        if ( model.TapPointPlaced != null ) 
            model.TapPointPlaced ( this, tapPoint );

        return true;
    }

    public void PlaceAll()
    {
        // Iterates backwards because each Place removes the current element.
        for ( int i = availableTapPoints.Count - 1; i >= 0; i-- )
        {
            Place( availableTapPoints[i], false );       
        }
    }

    public bool UpdateVisibleTapPoints()
    {
        // Returns false when GetVisibleTapPoints produced null.
        visibleTapPointsIndex = GetVisibleTapPoints();
        return ( visibleTapPointsIndex != null );
    }

    void OnCameraUpdate ( Camera camera )
    {
    }

    void OnCameraUpdateFinished ( Camera camera )
    {
    }
}

/*
 * Positions a ModelShadow caster and an optional receiver plane around either the current model's
 * work group or the group being dragged, as chosen by TrackedTarget. In WorkGroup mode it
 * subscribes to model swaps in Awake, retargets the shadow, and then follows WorkGroupChanged
 * events. In Drag mode it subscribes to player drag events in Start and repositions every frame
 * while dragging. Update also fades the shadow by how steeply the camera looks down at the
 * receiver plane. UpdateShadowReceiver places the receiver under the tracked bounds, scales it to
 * their footprint and feeds the caster-to-receiver distance back to the shadow.
 */
using UnityEngine;


[RequireComponent ( typeof ( ModelShadow ) )]
public class ShadowCaster : MonoBehaviour
{
    [System.Serializable]
    public enum E_TrackTarget
    {
        WorkGroup,
        Drag
    }
    
    /// <summary>
    /// Widens the dragged-group footprint and the receiver scale by 30 percent.
    /// </summary>
    private const float blurExtensionMod = 1.3f;

    /// <summary>
    /// Read in Awake and Start to choose the subscriptions, so it must be set before the component
    /// wakes; changing it later does not move them.
    /// </summary>
    public E_TrackTarget TrackedTarget;

    public GameObject ShadowReceiver;

    Model model
    {
        get
        {
            return Game.Instance.Model;
        }
    }

    private Transform        Transform;
    private ModelShadow      Shadow;
    /// <summary>
    /// Snap state seen on the previous drag update, used to detect switches between the snapped
    /// original group and the free dragged group.
    /// </summary>
    private bool             wasSnapped;


    // Use this for initialization
    void Awake()
    {
        Transform = transform;
        // Only WorkGroup mode hooks model changes here, while Drag mode hooks player events in
        // Start.
        switch ( TrackedTarget )
        {
            case E_TrackTarget.WorkGroup:
                 Game.Instance.ModelPreChange  += ModelPreChange;
                 Game.Instance.ModelPostChange += ModelPostChange;
                 break;
        }
        Shadow = GetComponent < ModelShadow > ();    
    }
    
    // Use this for initialization
    void Start()
    {
        switch ( TrackedTarget )
        {
            case E_TrackTarget.Drag:
                 Player.Instance.DragBegins += DragBegins;
                 Player.Instance.DragEnds   += DragEnds;
                 Player.Instance.DragSwaps  += DragSwaps;
                 break;
        }
    }

    void OnDestroy()
    {
        if ( Game.Instance && Game.Instance.Model )
            Game.Instance.Model.WorkGroupChanged -= WorkGroupChanged;
    }
    
    // Update is called once per frame
    void Update()
    {
        // Drag mode repositions from the drag state every frame, whereas WorkGroup mode moves only
        // on events and refreshes just the lighting fade each frame.
        switch ( TrackedTarget )
        {
            case E_TrackTarget.Drag:
                 UpdateDrag();
                 UpdateWorkGroupLight();
                 break;

            case E_TrackTarget.WorkGroup:
                 UpdateWorkGroupLight();
                 break;
        }
    }

    void UpdatePosition()
    {
        if ( ! model   ||
               model.WorkGroup == null )
            return;

        switch ( TrackedTarget )
        {
            case E_TrackTarget.Drag :
                 UpdateDrag();
                 break;
             
            case E_TrackTarget.WorkGroup :
                 UpdateWorkGroup();
                 break;
        }
    }

    void UpdateShadowReceiver ( bool dragEnds = false )
    {
        if ( ! ShadowReceiver )
            return;

        Bounds bounds;

        // Passing dragEnds true makes DragEnds use the work-group bounds even if the player still
        // reports dragging.
        if ( Player.Instance.IsDragging  &&
           ! dragEnds )
        {

            if ( !model.WorkGroup.empty )
            {
                // Bounding box encompassing both snapped and draggedGroup
                bounds = new Bounds ( model.WorkGroup.bounds.center, model.WorkGroup.bounds.size );
                
                // Blurring the size of the dragged Group
                // Make shadow less "sharp" and avoid popping while dragging
                Vector3 blurCenter = Player.Instance.BlackBoard.DragGroup.DraggedGroup.bounds.center;
                Vector3 blurSize   = Player.Instance.BlackBoard.DragGroup.DraggedGroup.bounds.size * blurExtensionMod;
                
                // Over-blurred shadow worked better to eliminate popping
                blurCenter.y = model.WorkGroup.bounds.center.y;
                blurSize.y   = 0.01f;
                
                Bounds blurBounds = new Bounds ( blurCenter, blurSize );
                
                bounds.Encapsulate ( blurBounds );
            }
            else
                bounds = Player.Instance.BlackBoard.DragGroup.DraggedGroup.bounds;
        }
        else
            bounds = new Bounds ( model.WorkGroup.bounds.center, model.WorkGroup.bounds.size );

        // The receiver sits at the bottom face of the bounds, which is the centre minus half the
        // height.
        float distance = bounds.extents.y;
        Vector3 offset = new Vector3 ( 0.0f, distance, 0.0f );
        
        ShadowReceiver.transform.position = bounds.center - offset;
        
        // Caster-to-receiver height plus a 20 percent margin; for example, a caster at y 3 and a
        // receiver at y 1 give 2.4.
        float castingDistance = Mathf.Abs ( Transform.position.y - ShadowReceiver.transform.position.y );
        Shadow.SetCastingDistance ( castingDistance * 1.2f );

        // For example, a footprint 1.98 wide gives (1.98+0.02)/10*1.3 = 0.26.
        float scaleX = ( bounds.size.x + 0.02f ) / 10.0f * blurExtensionMod;
        float scaleZ = ( bounds.size.z + 0.02f ) / 10.0f * blurExtensionMod;

        ShadowReceiver.transform.localScale = new Vector3 ( scaleX, 1.0f, scaleZ );
    }

    void UpdateDrag()
    {
        if ( ! Player.Instance.IsDragging )
            return;

        DragGroup dragGroup = Player.Instance.BlackBoard.DragGroup;
        // While snapped, the shadow follows the original group; otherwise it follows the dragged
        // copy.
        Group group         = dragGroup.IsSnapped ? dragGroup.OriginalGroup : dragGroup.DraggedGroup;
        // The caster sits above the group's centre by the group's full height plus 0.02.
        Vector3 offset      = new Vector3 ( 0.0f, group.bounds.size.y + 0.02f , 0.0f );

        Transform.position  = group.bounds.center + offset;

        UpdateShadowReceiver();

        // Need to refresh shadow mesh when targets are swapped
        if ( wasSnapped != dragGroup.IsSnapped )
        {
            wasSnapped = dragGroup.IsSnapped;
            Shadow.SetTarget ( model,  group );
        }
    }

    void UpdateWorkGroup()
    {
        // An empty work group leaves both caster and receiver where they were.
        if ( model.WorkGroup.empty )
            return;

        float distance;
        Vector3 offset;
       
        distance = model.WorkGroup.bounds.extents.y;
        // Half the height plus 0.2 from the centre puts the caster 0.2 above the work group's top
        // face.
        offset   = new Vector3 ( 0.0f, distance + 0.2f, 0.0f );        

        Transform.position = model.WorkGroup.bounds.center + offset;

        UpdateShadowReceiver();
    }

    void UpdateWorkGroupLight()
    {
        if ( ! model   ||
               model.WorkGroup == null )
            return;

        if ( ! ShadowReceiver )
            return;

        Vector3 cameraPos = GameCamera.Instance.WorldCamera.transform.position;
        Vector3 wgCenter  = model.WorkGroup.bounds.center;

        // lightnessMod is 1 whenever the camera is below the receiver plane.
        if ( cameraPos.y < ShadowReceiver.transform.position.y )
        {
            Shadow.lightnessMod = 1.0f;
        }
        else
        {
            // Dropping both points to receiver height turns the angle below into the camera's
            // elevation above that plane, seen from the work-group centre. For example, 0 degrees
            // gives 1, 10 gives 0.5, and 20 or more gives 0.
            cameraPos.y = ShadowReceiver.transform.position.y;
            wgCenter.y  = cameraPos.y;

            Vector3 cameraVector = GameCamera.Instance.WorldCamera.transform.position - wgCenter;
            Vector3 planeVector = cameraPos - wgCenter;

            float angle = Vector3.Angle ( cameraVector, planeVector );

            Shadow.lightnessMod = 1.0f - Mathf.Clamp ( angle / 20.0f, 0.0f, 1.0f );
        }
    }

    void ModelPreChange ( Model oldModel, Model newModel )
    {
        if ( oldModel )
        {
            oldModel.WorkGroupChanged -= WorkGroupChanged;
        }
    }

    void ModelPostChange ( Model newModel )
    {
        // A model with a skybox disables the caster and skips retargeting, and the next model
        // change without a skybox enables it again.
        enabled = ! newModel.hasSkybox;

        if ( ! enabled )
            return;

        if ( newModel )
        {
            Shadow.SetTarget ( newModel, newModel.WorkGroup );
            newModel.WorkGroupChanged += WorkGroupChanged;

            // Set the initial ShadowReceiver Appropriately
            UpdateShadowReceiver();
        }

        // This handler is only subscribed in WorkGroup mode, so UpdatePosition takes the
        // work-group branch.
        UpdatePosition();
    }

    void WorkGroupChanged ( Group workGroup, Group addedGroup, E_ChangeWG_Reason reason )
    {
        UpdatePosition();
    }

    public void DragBegins ( Group originalGroup, Group draggedGroup )
    {
        // Resetting here makes the first snap during this drag count as a change in UpdateDrag.
        wasSnapped = false;
        Shadow.SetTarget ( model, draggedGroup );
    }

    public void DragEnds ( Group originalGroup, Group draggedGroup, bool successfullyPlaced )
    {
        // The shadow is cleared, then the receiver is placed from the work-group bounds by passing
        // dragEnds true.
        Shadow.SetTarget ( null, null );
        UpdateShadowReceiver ( true );
    }
    
    public void DragSwaps ( Group prevOriginalGroup, Group newDraggedGroup, Group newOriginalGroup )
    {
        // A swap retargets to the new dragged group without changing wasSnapped.
        Shadow.SetTarget ( model, newDraggedGroup );
    }
}

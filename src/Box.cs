/*
 * Drives a box whose cover and bags open through Animator parameters and which can slide in and
 * out of view. Init builds the bag list from Bag components matched to serialized cases. Activate
 * fetches the Animator, so it must run before the members that read m_Animator. Touches arrive
 * through TouchHitTest, which toggles the cover, pulls out the first unfinished bag, or hands the
 * current bag to Game for assembly. Changing the current bag index moves parts between the model's
 * work group and each bag's work group store, and progress floats read back from the Animator
 * block taps while animations run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Box : MonoBehaviour
{
    /// <summary>
    /// InitBags pairs a Bag with a case when the case root's name equals the Bag object's name.
    /// </summary>
    [System.Serializable]
    public class BagCase
    {
        public Transform    m_CaseRoot;
        public Renderer     m_Cover;
    }

    const float dbg_DofDistBag = 5.0f;
    /// <summary>
    /// Focus distance passed to GameCamera when the box is activated.
    /// </summary>
    const float dbg_DofDistBox = 7.0f;

    /// <summary>
    /// Its renderer bounds are the tap target in CoverTapped, and Awake swaps in its own cover
    /// material.
    /// </summary>
    public GameObject       m_Cover;
    public Transform        m_CameraDefault;
    public Transform        m_CameraTarget;
    /// <summary>
    /// While the box slides, UpdateContent moves the content root here instead of to the box's own
    /// position.
    /// </summary>
    public Transform        m_AnimationRoot;
    public BagCase[]        m_BagCases;

    private const int       invalidIndex = -1;
    private const string    paramOpenBox = "OpenBox";
    private const string    paramBoxProgress = "BoxProgress_Open";
    /// <summary>
    /// Bag parameters are prefixes completed with the bag's object name, so "OpenBag_" plus a bag
    /// named "A" gives "OpenBag_A".
    /// </summary>
    private const string    paramOpenBag = "OpenBag_";
    private const string    paramBagProgress = "BagProgress_";

    /// <summary>
    /// Index into m_Bags, or -1 when no bag is current; currentBag is derived from it.
    /// </summary>
    private int                     m_CurrentBagIndex = invalidIndex;
    private List<Bag>               m_Bags;
    private Vector3                 m_OriginalPosition;
    /// <summary>
    /// Pointer position at the last mouse-button press, compared by HasTouchMoved.
    /// </summary>
    private Vector3                 m_TouchPos = Vector3.zero;

    private Model                   m_Model;
    /// <summary>
    /// True only while _AnimateBox runs; through isAnimating it blocks taps and redirects the
    /// content root.
    /// </summary>
    private bool                    m_AnimateInProgress;
    private Animator                m_Animator;
    private Material                m_CoverMaterial;
    /// <summary>
    /// Set once Update has called GuiMenuBox.gmb.chaixiemodel, so that call is not repeated while
    /// it stays true.
    /// </summary>
    public bool chaixie = false;
    public bool isBagOut { get; private set; }
	
    /// <summary>
    /// True only while the progress is strictly between 0.01 and 0.99. With a single bag this reads
    /// the box progress, and with no current bag the progress is 0, so it is false.
    /// </summary>
    private bool bagAnimInProgress
    {
        get 
        {
            float progress = GetCurrentBagOpenProgress();
            return progress > 0.01f && progress < 0.99f;
        }
    }
	
    /// <summary>
    /// Same mid-animation test as bagAnimInProgress, applied to the cover's open progress.
    /// </summary>
    private bool coverAnimInProgress
    {
        get 
        {
            float progress = m_Animator.GetFloat(paramBoxProgress);
            return progress > 0.01f && progress < 0.99f;
        }
    }

    /// <summary>
    /// Set by PullBag and cleared when UpdateCurrentBag finishes; TouchHitTest ignores touches
    /// while it is set.
    /// </summary>
    private bool pullInProgress { get; set; }

    private GameObject contentRoot
    {
        get
        {
            return model.boxContentRoot;
        }
    }
	
    /// <summary>
    /// Finds the cover slot whose material is named "Cover", falling back to slot 0 when none
    /// matches. That slot is replaced with the material from TelrotroUtils.InstantiateMaterial,
    /// which OnDestroy later destroys. For materials [Body, Cover], slot 1 is used.
    /// </summary>
    private void Awake()
    {
        renderer = GetComponentInChildren<Renderer>();
        // Rest position that _AnimateBox slides from and back to.
        m_OriginalPosition = renderer.transform.position;

        Material mtl = null;
        int iMatIndex;
        for( iMatIndex = 0; iMatIndex < m_Cover.GetComponent<Renderer>().sharedMaterials.Length; ++iMatIndex )
        {
            if( m_Cover.GetComponent<Renderer>().sharedMaterials[iMatIndex].name == "Cover" )
            {
                mtl = m_Cover.GetComponent<Renderer>().sharedMaterials[iMatIndex];
                break;
            }
        }
        if( mtl == null )
        {
            mtl = m_Cover.GetComponent<Renderer>().sharedMaterial;
            iMatIndex = 0;
        }
        if( mtl != null )
        {
            m_CoverMaterial = TelrotroUtils.InstantiateMaterial(mtl);

            // sharedMaterials returns an array, so the changed slot only takes effect once the
            // array is assigned back.
            Material[] mats = m_Cover.GetComponent<Renderer>().sharedMaterials;
            mats[iMatIndex] = m_CoverMaterial;
            m_Cover.GetComponent<Renderer>().sharedMaterials  = mats;
            if (m_CoverMaterial != null) {
                // The model setter writes the same texture, so the box art is applied whichever of
                // the two runs later.
                m_CoverMaterial.SetTexture("_LightMap", model.AssetBundleInfo.BoxArt);
            }
        }
    }
	
    private void Start()
    {


    }

    private void OnDestroy()
    {
        // Releases the cover material created in Awake.
        Destroy( m_CoverMaterial );
        m_CoverMaterial = null;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// InitAnimator must run here, before any member that reads m_Animator is used.
    /// </summary>
    public void Activate()
    {
        SetActive(true);
        InitAnimator();

        GameCamera.Instance.SetDofFocusDistance(dbg_DofDistBox, 10.0f);
        Show(true);
    }
	
    public void Deactivate()
    {
        Show(false);
        SetActive(false);
    }

    /// <summary>
    /// InitBags replaces the list and resets the current bag before each Bag is initialised.
    /// </summary>
    public void Init(Transform bagsRoot)
    {
        InitBags(bagsRoot);

        isBagOut = false;

        for (int i = 0; i < bags.Count; i ++)
        {
            bags[i].Init();
        }
    }
	
    public void Deinit()
    {
        for (int i = 0; i < bags.Count; i ++)
        {
            bags[i].Deinit();
        }
    }

    public void CreateWorkGroups()
    {
        for (int i = 0; i < bags.Count; i ++)
        {
            bags[i].CreateWorkGroup();
        }
    }

    public void DestroyWorkGroups()
    {
        // Clearing first puts the model's work group back into the current bag's store before the
        // stores are destroyed.
        ClearCurrentBag();

        for (int i = 0; i < bags.Count; i ++)
        {
            bags[i].DestroyWorkGroup();
        }
    }

    public void SetCurrentBag(string bagName)
    {
        // Looks the bag up by object name; an unknown name clears the current bag.
        Bag fitchoBag = bags.Find(b => b.name == bagName);
        SetCurrentBag(fitchoBag != null ? fitchoBag.chapterIndex : invalidIndex);
    }

    /// <summary>
    /// The argument is a chapter index. The model's hidden work group goes into the old bag's store
    /// and is cleaned from the model; then the new bag's stored parts are loaded into the work
    /// group and removed from its store. Passing the already-current chapter does nothing.
    /// </summary>
    public void SetCurrentBag(int chapterIndex)
    {
        int countNew = FindBagByChapter(chapterIndex);
        if (m_CurrentBagIndex == countNew)
        {
            return;
        }

        if (!ReferenceEquals(model.WorkGroup, null))
        {
            //do not animate the hide
            model.WorkGroup.Show(E_ShowStyle.Hide, true);
        }

        if (currentBag != null && currentBag.workGroupStore != null)
        {
            currentBag.workGroupStore.AddGroup(model.WorkGroup);
            model.CleanWorkGroup();
        }

        m_CurrentBagIndex = countNew;

        if (currentBag != null && currentBag.workGroupStore != null)
        {
            model.AddToWorkGroup(currentBag.workGroupStore, E_ChangeWG_Reason.SetCurrentBag);
            currentBag.workGroupStore.RemoveAllParts();
        }
    }
	
    public void ClearCurrentBag()
    {
        SetCurrentBag(invalidIndex);
    }

    /// <summary>
    /// Values outside 0..Count-1 give -1, and FindIndex also gives -1 when no bag has that chapter.
    /// </summary>
    private int FindBagByChapter(int chapterIndex)
    {
        if (chapterIndex < 0 || chapterIndex >= bags.Count)
        {
            return invalidIndex;
        }
        return bags.FindIndex(b => b.chapterIndex == chapterIndex);
    }

    public Model model 
    {
        get { return m_Model; } 
        set 
        { 
            m_Model = value;

            if (m_CoverMaterial != null) {
                m_CoverMaterial.SetTexture("_LightMap", model.AssetBundleInfo.BoxArt);
            }
        }
    }

    public Vector3 position 
    { 
        get { return gameObject.transform.position; } 
    }

    /// <summary>
    /// First Renderer found in this object or its children, set in Awake; bounds and the slide
    /// animation use it.
    /// </summary>
    public new Renderer renderer { get; private set; }

    public Bounds bounds 
    { 
        get { return renderer.bounds; } 
    }

    public Transform cameraDefault 
    {
        get { return m_CameraDefault; } 
    }
	
    public Bag currentBag 
    {
        get { return m_CurrentBagIndex != invalidIndex ? m_Bags[m_CurrentBagIndex] : null; }
    }
	
    public int currentBagIndex
    {
        get { return m_CurrentBagIndex; }
    }

    public List<Bag> bags 
    {
        get { return m_Bags; }
    }
	
    /// <summary>
    /// Single-bag boxes use the box's cover progress instead of per-bag Animator parameters.
    /// </summary>
    public bool isSingleBag 
    {
        get { return m_Bags != null && m_Bags.Count == 1; }
    }

    public bool isShown 
    {
        get { return gameObject.activeSelf; }
    }

    public bool isAnimating 
    {
        get { return m_AnimateInProgress; }
    }
	
    public bool isAnimSlideOut { get; private set; }
    public bool isCoverOpened { get; private set; }

    /// <summary>
    /// True for an empty bag list.
    /// </summary>
    public bool allBagsAssembled
    {
        get
        {
            for (int i = 0; i < bags.Count; ++i)
            {
                if (!bags[i].assembled)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Returns -1 unless the model is completed or every bag is assembled. It then prefers the
    /// first bag that still holds loose parts, otherwise the highest chapter whose store has parts.
    /// For chapters 0, 1 and 2 with stored parts only in 0 and 2 and no loose parts, it gives 2.
    /// </summary>
    public int completedBagChapterIndex
    {
        get
        {
            if (!model.completed && !allBagsAssembled)
            {
                //not completed
                return -1;
            }

            //find a part left in case that it's reassembly time
            int partLeftIndex = bags.FindIndex(b => b.parts.Count > 0);
            if (partLeftIndex >= 0)
            {
                return bags[partLeftIndex].chapterIndex;
            }

            int chapterIndex = -1;
            //return the highest bag index tha has something assembled
            for (int i = 0; i < bags.Count; ++i)
            {
                if (bags[i].workGroupStore.parts.Count > 0 && bags[i].chapterIndex > chapterIndex)
                {
                    chapterIndex = bags[i].chapterIndex;
                }
            }
            return chapterIndex;
        }

    }

    public void TouchHitTest(Vector3 screenPos)
    {
        // Taps are ignored while the box slides or a bag is being pulled.
        if (isAnimating || pullInProgress) {
            return;
        }

        if (!isBagOut || isSingleBag) {
            if ( CoverTapped(screenPos) )
            {
                // On a finished box, tapping the cover goes straight to assembly of the chapter
                // chosen by completedBagChapterIndex.
                if (model.completed || model.Box.allBagsAssembled) {
                    SetCurrentBag(completedBagChapterIndex);
                    Game.Instance.StartBagAssembly(currentBag, true);
                } else {
                    //! TUTORIAL
                    if (SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress &&
                        SingletonMonoBehaviourPersistent<Tutorial>.Instance.advancing) {
                        // While the tutorial is in progress and advancing, the cover tap is
                        // swallowed.
                        return;
                    }

                    OpenCloseCover( !isCoverOpened, true );
                }
                return;
            }
        }

        bool select_subBGS = false;
        // GetSelectedBag gives a list index, or -1 while the cover is closed or a bag is
        // animating.
        int iBgIndexLo = GetSelectedBag(screenPos);
        if (iBgIndexLo >= 0) {
            if( !isSingleBag )
            {
                if( !isBagOut && !allBagsAssembled )
                {
                    // With several bags and none out, a tap on any bag selects the lowest
                    // unfinished chapter, not the tapped bag.
                    int iSelectableBgIndex = FindFirstUnfinishedBag();
                    if( iSelectableBgIndex != invalidIndex )
                    {
                        SetCurrentBag( iSelectableBgIndex );
                    }
                    PullBag(true);
                }
                else
                {
                    select_subBGS = true;
                }
            }
            else
            {
                select_subBGS = true;
            }

            // Once a bag is out, or for a single bag, the tap starts assembly of the current bag.
            // On a finished box it first switches to completedBagChapterIndex.
            if( select_subBGS ) {
                if( model.completed || model.Box.allBagsAssembled )
                {
                    SetCurrentBag( completedBagChapterIndex );
                }

                Game.Instance.StartBagAssembly( currentBag, true );
            }
        }
    }

    /// <summary>
    /// Returns the chapter index, not the list index, of the lowest-chapter unassembled bag; the
    /// sorted copy leaves m_Bags unchanged. Chapters [2, 0, 1] with chapter 0 assembled give 1.
    /// </summary>
    private int FindFirstUnfinishedBag()
    {
        var bagsList = bags.OrderBy(b =>  b.chapterIndex).ToList();
        for (int i = 0; i < bagsList.Count; ++i)
        {
            if (!bagsList[i].assembled)
            {
                return bagsList[i].chapterIndex;
            }
        }
        return invalidIndex;
    }

    private void Update()
    {
        // Runs only while the "meirirenwu" pref is not 4, WanChengRenWu.time is non-zero and
        // chaixie is still false.
        if (PlayerPrefs.GetInt("meirirenwu") != 4 && WanChengRenWu.time != 0&&!chaixie)
        {
            GuiMenuBox.gmb.chaixiemodel();
            chaixie = true;
        }
        UpdateContent();
        RememberTouchPoint();
    }

    /// <summary>
    /// Parts are refreshed before the renderer and content become visible.
    /// </summary>
    private void Show( bool show )
    {
        if (show) {
            UpdateShownParts();
        }
        renderer.enabled = show;
        ShowContent( show );
    }

    public void UpdateShownParts()
    {
        for (int i = 0; i < m_Bags.Count; i ++)
        {
            m_Bags[i].UpdateShownParts();
        }
    }

    /// <summary>
    /// Returns the first bag in list order whose renderer bounds the camera ray hits. Bounds are
    /// axis-aligned boxes, so overlapping bags resolve to the earlier one.
    /// </summary>
    private int GetSelectedBag(Vector3 screenPos)
    {
        if( !isCoverOpened || bagAnimInProgress )
        {
            return invalidIndex;
        }

        Vector3 pos = screenPos;
        Ray ray = GameCamera.Instance.BoxCamera.ScreenPointToRay(pos);

        for (int i = 0; i < m_Bags.Count; ++i)
        {
            if (m_Bags[i].GetComponent<Renderer>().bounds.IntersectRay(ray))
            {
                return i;
            }
        }
        return invalidIndex;
    }

    private void RememberTouchPoint()
    {
        if( Input.GetMouseButtonDown(0) ) {
            m_TouchPos = Input.mousePosition;
        }
    }
	
    /// <summary>
    /// True when the pointer has moved more than GameGui.ToDpi(20) from the position stored by
    /// RememberTouchPoint.
    /// </summary>
    private bool HasTouchMoved()
    {
        if (Vector3.Distance(m_TouchPos, Input.mousePosition) > GameGui.ToDpi(20)) {
            return true;
        }
        return false;
    }
	
    /// <summary>
    /// Taps are refused while the cover is mid-animation or another GUI screen is on top.
    /// </summary>
    private bool CoverTapped(Vector3 screenPos)
    {
        if (coverAnimInProgress)
        {
            return false;
        }

        if (IsAnyWindowOpen())
        {
            return false;
        }

        Vector3 pos = screenPos;
        Ray ray = GameCamera.Instance.BoxCamera.ScreenPointToRay(pos);
        if (m_Cover.GetComponent<Renderer>().bounds.IntersectRay(ray))
        {
            return true;
        }

        return false;
    }
	
    private bool IsAnyWindowOpen()
    {
        GuiView topScreen = GuiFrontendTelrotro.TopScreen();
        // A missing top screen counts as no window open; any top screen other than "Screen_Box"
        // counts as open.
        return topScreen ? topScreen.name != "Screen_Box" : false;
    }

    /// <summary>
    /// The state and Animator bool change at once, and sound plays only when opening; the rest
    /// happens in _OpenCloseCover.
    /// </summary>
    public Coroutine OpenCloseCover(bool open, bool playSound)
    {
        isCoverOpened = open;
        if (m_Animator != null) {
            m_Animator.SetBool(paramOpenBox, isCoverOpened);
        }
        if (open && playSound && BoxManager.Instance.BoxOpening != null) {
            Player.Instance.PlayUniqueSound( BoxManager.Instance.BoxOpening );
        }

        return StartCoroutine( _OpenCloseCover(open) );
    }

    /// <summary>
    /// Advances the tutorial at its OpenBox step, waits for the animations to settle, then picks a
    /// bag. Opening a single-bag box makes chapter 0 current and marks it out. Opening a multi-bag
    /// box with no current bag selects the first unfinished one.
    /// </summary>
    public IEnumerator _OpenCloseCover(bool open)
    {
        if( open && SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress )
        {
            if( SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress == Tutorial.E_Progress.OpenBox )
            {
                SingletonMonoBehaviourPersistent<Tutorial>.Instance.Advance( true, false, true );
            }
        }

        // At speed 100 (set in _InitAnimator and _AnimateBox), one frame is enough. At normal
        // speed, 0.1 s lets the progress leave its start value so the wait loop below does not end
        // at once.
        if (m_Animator != null && m_Animator.speed >= 100f)
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Closing a single-bag box stores its work group back before the cover finishes.
        if( isSingleBag && !open )
        {
            ClearCurrentBag();
        }

        while( bagAnimInProgress || coverAnimInProgress ) {
            yield return new WaitForEndOfFrame();
        }

        if( open ) {
            if( isSingleBag ) {
                SetCurrentBag(0);
                isBagOut = true;
                currentBag.FadeCover(true);
            } else if( currentBag == null ) {
                int iSelectableBgIndex = FindFirstUnfinishedBag();
                if( iSelectableBgIndex != invalidIndex )
                {
                    SetCurrentBag( iSelectableBgIndex );
                }
            }
        } else {
            if( isSingleBag ) {
                isBagOut = false;
            }
        }
    }
	
    /// <summary>
    /// Returns null when no bag is current. The open state is stored on the bag in m_OpenBag so
    /// _InitAnimator can restore it later. Single bags have no Animator parameter of their own.
    /// </summary>
    private Coroutine PullBag(bool pullOut)
    {
        if( currentBag == null )
        {
            return null;
        }

        if( pullOut )
        {
            isBagOut = true;
        }

        pullInProgress = true;
        currentBag.m_OpenBag = pullOut;

        if (isSingleBag) {
            UpdateCurrentBag( pullOut );
            return null;
        }
	    //normal code with animation
        string paramName = paramOpenBag + currentBag.name;
        m_Animator.SetBool(paramName, pullOut);
        currentBag.FadeCover(pullOut);

        return UpdateCurrentBag(pullOut);
    }
	
    /// <summary>
    /// The single-bag path finishes at once; pullInProgress is cleared here instead of in the
    /// coroutine.
    /// </summary>
    private Coroutine UpdateCurrentBag(bool pullOut)
    {
        if (isSingleBag)
        {
            if( !isBagOut && !pullOut )
            {
                ClearCurrentBag();
            }

            pullInProgress = false;
            return null;
        }
        return StartCoroutine(_UpdateCurrentBag(pullOut));
    }

    /// <summary>
    /// Holds for at least 0.1 s and until the bag animation and cover fade end. The bag is captured
    /// first, so a later change of current bag does not redirect the fade check.
    /// </summary>
    private IEnumerator _UpdateCurrentBag(bool pullOut)
    {
        float timeElapsed = 0.0f;
        Bag bag = currentBag;
        while( bagAnimInProgress || timeElapsed < 0.1f || bag.fadeInProgress ) {
            yield return new WaitForEndOfFrame();
            timeElapsed += Time.deltaTime;
        }
        pullInProgress = false;

        if (!pullOut) {
            isBagOut = false;
        }
    }

    /// <summary>
    /// A single bag reports the box cover progress; no current bag reports 0.
    /// </summary>
    private float GetCurrentBagOpenProgress()
    {
        if( isSingleBag ) {
            return m_Animator.GetFloat( paramBoxProgress );
        }

        if( currentBag == null )
        {
            return 0.0f;
        }

        string paramName = paramBagProgress + currentBag.name;
        return m_Animator.GetFloat( paramName );
    }

    /// <summary>
    /// Writes the progress directly, so a restored bag snaps open or shut without playing its
    /// animation.
    /// </summary>
    private void SetCurrentBagOpenProgress(float progress)
    {
        if (currentBag == null)
        {
            return;
        }

        string paramName = paramBagProgress + currentBag.name;
        m_Animator.SetFloat(paramName, progress);
    }

    public Coroutine AnimateBox(bool slideOut)
    {
        return StartCoroutine( _AnimateBox(slideOut) );
    }

    /// <summary>
    /// Slide distance: the bounds centre is projected to screen, its x set to 0 for the left screen
    /// edge at that depth, and taken back to world. The distance is the centre-to-edge length plus
    /// 0.9 times the bounds diagonal, applied along world forward. A centre 3 units from the edge
    /// with a 2-unit diagonal gives 4.8.
    /// </summary>
    public IEnumerator _AnimateBox(bool slideOut)
    {
        if( renderer == null ) {
            yield break;
        }

        m_AnimateInProgress = true;
        isAnimSlideOut = slideOut;
		
        Transform t = renderer.transform;
		
        Vector3 pivot = GameCamera.Instance.BoxCamera.WorldToScreenPoint(bounds.center);
        pivot.x = 0;
        Vector3 leftSide = GameCamera.Instance.BoxCamera.ScreenToWorldPoint(pivot);
				
        float size = bounds.size.magnitude;
        float distance = (bounds.center - leftSide).magnitude + size * .9f;
        Vector3 amount = Vector3.forward * distance;
		
        Vector3 startPos, targetPos;
        if( slideOut ) {
            startPos = m_OriginalPosition;
            t.position = startPos;
			
            targetPos = startPos - amount;
        } else {
            startPos = m_OriginalPosition - amount;
            t.position = startPos;

            targetPos = m_OriginalPosition;
        }

		Vector3 velocity = Vector3.zero;
		Vector3 pos = startPos;

        // The loop stops within this tolerance, so the final position is set exactly below.
        float dist_limit = slideOut ? 0.2f : 0.05f;
        while( Vector3.Distance(pos, targetPos) > dist_limit )
        {
			pos = Vector3.SmoothDamp(t.position, targetPos, ref velocity, 0.25f);
            t.position = pos;
            yield return new WaitForEndOfFrame();
		}

        // After sliding out, the Animator runs at speed 100 to close the cover and the current
        // bag, waits for bag progress to reach 0, then allows two frames before returning to speed
        // 1.
        if( slideOut ) {
            m_Animator.speed = 100.0f;
            m_Animator.SetBool( paramOpenBox, false );
            if( m_CurrentBagIndex != invalidIndex ) {
                string paramName = paramOpenBag + bags[m_CurrentBagIndex].name;
                m_Animator.SetBool( paramName, false );

                while( GetCurrentBagOpenProgress() > 0.0f ) {
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            m_Animator.speed = 1.0f;
        }
		
        // Both directions end at the rest position.
        t.position = m_OriginalPosition;
        m_AnimateInProgress = false;

        if( isSingleBag ) {
            ShowContent(!slideOut);
        }

        yield return null;
    }

    /// <summary>
    /// The content root is moved onto the box before it is shown or hidden.
    /// </summary>
    public void ShowContent(bool show)
    {
        contentRoot.transform.position = transform.position;
        contentRoot.gameObject.SetActive(show);
    }

    /// <summary>
    /// The content root follows m_AnimationRoot while the box slides and the box itself otherwise.
    /// </summary>
    private void UpdateContent()
    {
        if( contentRoot == null )
        {
            return;
        }

        if( isAnimating ) {
            contentRoot.transform.position = m_AnimationRoot.position;
        } else {
            contentRoot.transform.position = transform.position;
        }
    }
	
    /// <summary>
    /// Includes inactive children. Bags without a matching case are left out of the list.
    /// caseOriginalPos is the case's offset from its parent, or zero when there is no case root.
    /// </summary>
    private void InitBags(Transform bagsRoot)
    {
        if (m_BagCases == null || m_BagCases.Length == 0) {
            m_Bags = new List<Bag>();
            return;
        }
        //get sub bags gameobjects and make them list instead of array so they support Remove
        var tmpBags = bagsRoot.GetComponentsInChildren<Bag>(true);
        m_Bags = new List<Bag>();
        m_Bags.Capacity = tmpBags.Length;

        for (int i = 0; i < tmpBags.Length; i++) {
            var bagCase = m_BagCases.FirstOrDefault(bc => bc.m_CaseRoot.name == tmpBags[i].name);
            if (bagCase == null) {
                continue;
            }
            float scale = tmpBags[i].m_Scale;
            tmpBags[i].transform.localScale = new Vector3(scale, scale, scale);
            tmpBags[i].cover = bagCase.m_Cover;
            tmpBags[i].caseRoot = bagCase.m_CaseRoot;
            tmpBags[i].caseOriginalPos = tmpBags[i].caseRoot != null ?
                tmpBags[i].caseRoot.transform.position - tmpBags[i].caseRoot.transform.parent.position
                : Vector3.zero;
            m_Bags.Add(tmpBags[i]);
        }
        // Resets the current bag, then keeps the content hidden until Show.
        ClearCurrentBag();

        ShowContent(false);
    }
    /// <summary>
    /// Every Animator layer gets full weight before states are re-applied.
    /// </summary>
    private void InitAnimator()
    {
        m_Animator = gameObject.GetComponentInChildren<Animator>();

        for (int current = 0; current < m_Animator.layerCount; ++current) {
            m_Animator.SetLayerWeight(current, 1);
        }
        StartCoroutine(_InitAnimator());
    }
    /// <summary>
    /// At speed 100, re-applies the cover state, keeping it open only on an unfinished box. A bag
    /// that was out is pushed back in, and an unassembled current bag gets its stored open
    /// progress. An assembled bag is cleared, and two frames pass before speed returns to 1.
    /// </summary>
    private IEnumerator _InitAnimator()
    {
        //speed animations up
        m_Animator.speed = 100;
        OpenCloseCover(isCoverOpened && (!model.completed && !model.Box.allBagsAssembled), false);
        yield return new WaitForEndOfFrame();

        if (currentBag != null)
        {
            if (isBagOut) {
                yield return PullBag(false);
            }
            if (!currentBag.assembled) {
                //restore bag open state
                SetCurrentBagOpenProgress(currentBag.m_OpenBag ? 1 : 0);
            } else {
                ClearCurrentBag();
            }
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        //reset speed back to normal
        m_Animator.speed = 1;
    }
}

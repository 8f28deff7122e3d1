/*
 * Keeps a scrolling inventory list of buttons and lets the user drag a group out of it into the
 * scene. Each button stands for one or more part groups of the current model. The list is rebuilt
 * from the model when the model changes, when focus comes back or on repaint. Between rebuilds it
 * is edited piece by piece as drags succeed or groups return. The scroller pulls item data through
 * the data-provider interface, which also records each item's on-screen rect. Update and
 * OnItemPressed together block drags that begin while the list scrolls fast, and a coroutine flies
 * a rendered image of a returned work group into its new button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiInventory : MonoBehaviour, IGuiListDataProvider
{
    #region Public types

    /// <summary>
    /// Audio clips played at drag start, on a failed drop and when a work group flies back into the
    /// list; all default to null.
    /// </summary>
    [System.Serializable]
    public class SoundInfo
    {
        public AudioClip DragStart = null;
        public AudioClip DragCancel = null;
        public AudioClip PutBack = null;
    }

    #endregion
    #region Public attributes

    public SoundInfo SoundSetup = new SoundInfo();
    /// <summary>
    /// Seconds the put-back flight lasts; also the divisor that turns elapsed time into the
    /// animation's 0-to-1 progress.
    /// </summary>
    public float PutBackAnimDuration = 0.7f;

    #endregion
    #region Private attributes

    const int invalidIndex = -1;
    /// <summary>
    /// Interval in seconds between the scroll-speed samples taken in Update.
    /// </summary>
    const float c_DRAG_CHECK_DELTA = 0.07f;
    /// <summary>
    /// Largest scroll distance between two samples that still lets a drag start.
    /// </summary>
    const float c_SCROLL_CHECK_DELTA = 70.0f;

    GuiScroller m_Scroller;
    /// <summary>
    /// Index into m_Items of the button being dragged, or invalidIndex when there is none;
    /// OnDragEnds, OnItemDragging and the renderer's dragged flag all read it.
    /// </summary>
    int m_DraggedButtonIndex = invalidIndex;
    bool m_IsDragActive = false;
    List<InventoryButton> m_Items = new List<InventoryButton>();
    GuiTransform m_GuiTransform;
    /// <summary>
    /// m_EnableDrag is the live result of the scroll-speed check; m_EnableDragFinal is that value
    /// latched at the last press, and only the latched one gates dragging.
    /// </summary>
    bool m_EnableDrag = true;
    bool m_EnableDragFinal = true;

    Rect m_AnimWgRect;
    GuiImage m_AnimatedItemImage;
    Rect m_TopRect;
    Rect m_BottomRect;
    /// <summary>
    /// Scroll position seen at the last renderer update; it restores the view after a rebuild and
    /// pins scrolling during parts of the tutorial.
    /// </summary>
    float m_LastScrollPosition = 0.0f;
    /// <summary>
    /// Scroll position and time of the last scroll-speed sample.
    /// </summary>
    float m_ScrollPositionDelayed;
    float m_DragTimer = 0.0f;

    #endregion
    #region IGuiListDataProvider implementation
    /// <summary>
    /// The scroller calls this for each visible row. Besides filling the renderer, it copies the
    /// renderer's screen rect back into the button, where GetItemPosition and the put-back
    /// animation read it. It also copies the renderer's draggable state, which BeginDrag checks.
    /// Renderers of other types are ignored.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiInventoryRenderer rend = renderer as GuiInventoryRenderer;
        if (rend == null) return;

        InventoryButton data = m_Items[index];

        // Only the row whose index matches the dragged button is marked dragged, and only while
        // the player is actually dragging.
        rend.IsDragged = Player.Instance.IsDragging && m_DraggedButtonIndex == rend.ItemIndex;
        rend.Data = data;
        m_Items[index].TrueScreenRect = rend.GuiTransform.Position;
        m_Items[index].CanBeDragged = rend.IsDraggable;
        
        m_LastScrollPosition = m_Scroller.ScrollPosition;
    }

    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            return m_Items.Count;
        }
    }

    #endregion
    #region Private properties

    Model model
    {
        get
        {
            return Game.Instance ? Game.Instance.Model : null;
        }
    }

    float btnWidth
    {
        get
        {
            // Buttons are square, sized to the scroller's width.
            return m_Scroller.GuiTransform.Position.width;
        }
    }

    float btnHeight
    {
        get
        {
            return btnWidth;
        }
    }

    #endregion
    #region Public properties

    public AudioClip SoundDragStart
    {
        get { return SoundSetup.DragStart; }
    }

    public AudioClip SoundDragCancel
    {
        get { return SoundSetup.DragCancel; }
    }

    public AudioClip SoundPutBack
    {
        get { return SoundSetup.PutBack; }
    }

    public GuiTransform GuiTransform
    {
        get
        {
            return m_GuiTransform;
        }
    }

    #endregion

    #region MonoBehaviour functions

	void Awake()
	{
	}

    /// <summary>
    /// Gets the item position.
    /// </summary>
    /// <returns>The item position (rectangle that the canvas reports)</returns>
    /// <param name="index">Index of the item in content box</param>
    public Rect GetItemPosition(int index)
    {
        // Returns the last rect a renderer reported for that button; an index past the end yields
        // an empty rect.
        if (index < m_Items.Count)
            return m_Items[index].TrueScreenRect;

        return new Rect();
    }

    // Use this for initialization
    void Start()
    {
		m_GuiTransform = GetComponent<GuiTransform>();

        // Paired with the unsubscription in OnDestroy.
        Player.Instance.DragEnds += OnDragEnds;

        // The flying image used by the put-back animation belongs to the workbench screen.
        var mainMenu = GuiFrontendTelrotro.GetScreen<GuiMenuWorkbench>();

        m_AnimatedItemImage = mainMenu.m_AnimatedItemImage;
    }

    void OnDestroy()
    {
        if (Player.Instance != null)
        {
            Player.Instance.DragEnds -= OnDragEnds;
        }

        if (model != null)
        {
            model.WorkGroupReturn -= OnWorkGroupReturn;
            if (model.WorkGroupChanged != null)
            {
                model.WorkGroupChanged -= OnWorkGroupChanged;
            }
        }
    }

    /// <summary>
    /// Every c_DRAG_CHECK_DELTA seconds this compares the scroll position with the previous sample.
    /// For example, samples of 0 and 100 differ by more than 70, so drags stay disabled until a
    /// later sample moves by 70 or less. Without a scroller, drags stay enabled.
    /// </summary>
    void Update()
    {
        if (m_Scroller != null)
        {
            float timeNow = Time.timeSinceLevelLoad;
            if (timeNow - m_DragTimer >= c_DRAG_CHECK_DELTA)
            {
                if (Mathf.Abs(m_Scroller.ScrollPosition - m_ScrollPositionDelayed) <= c_SCROLL_CHECK_DELTA)
                {
                    m_EnableDrag = true;
                }
                else
                {
                    m_EnableDrag = false;
                }
                m_ScrollPositionDelayed = m_Scroller.ScrollPosition;
                m_DragTimer = timeNow;
            }
        }
        else
        {
            if (m_EnableDrag == false) m_EnableDrag = true;
        }

    }

    #endregion
    #region Public functions

    /// <summary>
    /// Connects the scroller to this data provider and subscribes to scroller, game, manual and
    /// tutorial events; OnDeinitialize undoes the same subscriptions. Until this runs m_Scroller is
    /// null, and most methods need it.
    /// </summary>
    public void OnInitialize()
    {
		if (m_Scroller == null) {
			m_Scroller = GetComponent<GuiScroller> ();
		}
        m_Scroller.DataProvider = this;

        m_Scroller.ItemChanged += OnInventoryChanged;
        m_Scroller.ItemDragging += OnItemDragging;
        m_Scroller.ItemDragged += OnItemDragged;
        m_Scroller.ItemPressed += OnItemPressed;
        m_Scroller.Selection = invalidIndex;
        m_Scroller.InputOpacity = E_InputOpacity.SemiTransparent;

		Game.Instance.ModelPreChange += OnModelPreChange;
		Game.Instance.ModelPostChange += OnModelPostChange;
		Game.Instance.ModelShowBox += OnModelShowBox;

		if (Game.Instance.AssemblyManual != null) {
			Game.Instance.AssemblyManual.RequiredParts += OnRequiredParts;
			Game.Instance.AssemblyManual.PageWasFinished += OnPageWasFinished;
		}

        // Tutorial advances are only followed while the tutorial is unfinished.
        if (!Tutorial.Instance.finished)
            Tutorial.Instance.AdvanceTutorial += OnTutorialAdvance;
    }

    /// <summary>
    /// Latches the scroll check at press time. A drag that follows a press made during fast
    /// scrolling is then ignored by OnItemDragging, even if scrolling has since slowed.
    /// </summary>
    private void OnItemPressed(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        if (m_EnableDrag == true) 
        {
            m_EnableDragFinal = true;
        }
        else {
            m_EnableDragFinal = false;
        }
    }

    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;

        m_Scroller.ItemChanged -= OnInventoryChanged;
        m_Scroller.ItemDragging -= OnItemDragging;
        m_Scroller.ItemDragged -= OnItemDragged;
        m_Scroller.ItemPressed -= OnItemPressed;

        if (Game.Instance != null)
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
            Game.Instance.ModelShowBox -= OnModelShowBox;

			if (Game.Instance.AssemblyManual != null) {
				Game.Instance.AssemblyManual.RequiredParts -= OnRequiredParts;
				if(Game.Instance.AssemblyManual.PageWasFinished != null){
					Game.Instance.AssemblyManual.PageWasFinished -= OnPageWasFinished;
				}
			}
        }

        if (Tutorial.Instance != null)
            Tutorial.Instance.AdvanceTutorial -= OnTutorialAdvance;

        m_LastScrollPosition = 0.0f; 
    }

    /// <summary>
    /// Clears the sample state so the next Update samples at once and measures the scroll distance
    /// from position zero.
    /// </summary>
    public void NullDragTest()
    {
        m_DragTimer = 0f;
        m_ScrollPositionDelayed = 0.0f;
    }

    #endregion
    #region Private functions

    void OnInventoryChanged(GuiWidget widget, int prevValue, int currValue)
    {}

    /// <summary>
    /// The first dragging event with no active drag tries to start one. Later events forward the
    /// touch position to the drag group only when the touch has moved more than 0.01, whose square
    /// is 0.0001.
    /// </summary>
    void OnItemDragging(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        if (!m_EnableDragFinal)
        {
            return;
        }

        TouchEvent ev = (TouchEvent)GuiEvent.Current.InputEvent;
        if (m_DraggedButtonIndex == invalidIndex)
        {
            BeginDrag(ev.Position, index);
        }
        else if (ev.DeltaPosition.sqrMagnitude > 0.0001f)
        {
            Player.Instance.BlackBoard.DragGroup.UpdateDrag(ev.Position);
        }
    }

    void OnItemDragged(GuiCoreList list, GuiBehaviour renderer, int index)
    {
        // Releasing an item that never started a drag does nothing.
        if (m_DraggedButtonIndex == invalidIndex) return; // no drag was applied
        EndDrag();
    }

    #endregion
    #region Methods

    public void Show(bool show)
    {
        // Selection is cleared on each real change; the list is repainted only when it becomes
        // visible.
        if (m_Scroller.IsVisible == show) return;

        m_Scroller.IsVisible = show;
        m_Scroller.Selection = -1;

        if (show) m_Scroller.Invalidate();
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Returns the index of the button whose default group has the same hash, or invalidIndex. A
    /// hash of zero never matches, so such groups always get a button of their own.
    /// </summary>
    int FindButton(int hash)
    {
        if (hash == 0)
            return invalidIndex;

        return m_Items.FindIndex(
            delegate(InventoryButton btn)
            {
                return btn.defaultGroup.hash == hash;
            }
        );
    }

    /// <summary>
    /// Rebuilds m_Items from scratch. It first adds one button per assembled bag other than the
    /// current one, if the bag's store is not empty and its parts group is not the work group. Then
    /// it adds the current bag's part groups, merging groups with equal hashes into one button.
    /// Each button then sorts its groups and renders its icon. Finally the scroll position is
    /// restored and OnScrolling is subscribed; DestroyButtons removes that subscription, so the two
    /// calls stay paired.
    /// </summary>
    private void CreateButtons(float initScrollPosition = 0.0f)
    {
        bool defaultView = true;

        GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(true);

        m_Items = new List<InventoryButton>();

		// The cross section is hidden while icons render and then set back to its earlier state.
		bool shown = false;
		if (model.CrossSectionMgr) {
			shown = model.CrossSectionMgr.isShown;
			model.CrossSectionMgr.ShowCrossSection(false);
		}

        // Assembled bags
        if (model.hasBox)
        {
            for (int i = 0; i < model.Box.bags.Count; ++i)
            {
                if (!model.Box.bags[i].assembled || model.Box.bags[i] == model.Box.currentBag || model.Box.bags[i].workGroupStore.empty)
                    continue;

                Group groupPartsInRightPosition = model.Box.bags[i].assembledParts[0].Group;
                if (groupPartsInRightPosition == model.WorkGroup)
                    continue;
                

                if (groupPartsInRightPosition != null)
                {
                    InventoryButton btn = new InventoryButton(groupPartsInRightPosition, new Vector2(btnWidth, btnHeight), defaultView, true, true, false);
                    btn.renderItem = true;
                    m_Items.Add(btn);
                }
            }
        }

        // defaultView is true here, so this is true only when a manual exists and is in expert
        // mode.
        bool expertMode = (null != Game.Instance.AssemblyManual && defaultView == Game.Instance.AssemblyManual.book.ExpertMode);
        for (int i = 0; i < model.PartGroups.Count; ++i)
        {
            // Without a box, every part group is listed.
            Bag bag = model.hasBox ? model.Box.currentBag : null;
            if (bag != null)
            {
                // Parts outside the current bag are skipped. The bag's single initial part is also
                // skipped, unless expert mode is on or the tutorial is still running.
                if (model.PartGroups[i].basePart.Bag != bag ||
                    (model.PartGroups[i].single && bag.initialPart == model.PartGroups[i].basePart && !expertMode &&
                    (Tutorial.Instance == null || Tutorial.Instance.finished)))
                {
                    continue;
                }
            }
            int btnIndex = FindButton(model.PartGroups[i].hash);
            if (btnIndex == invalidIndex)
            {
                InventoryButton btn = new InventoryButton(model.PartGroups[i], new Vector2(btnWidth, btnHeight), defaultView, false, true, false);
                btn.renderItem = true;
                m_Items.Add(btn);
            }
            else
            {
                m_Items[btnIndex].AddItem(model.PartGroups[i]);
            }
        }

        for (int i = 0; i < m_Items.Count; ++i)
        {
            m_Items[i].SortItems();
      		m_Items[i].RenderIcon (true, true, true, null);
        }

		if (model.CrossSectionMgr) {
			model.CrossSectionMgr.ShowCrossSection(shown);
		}

        m_Scroller.ScrollPosition = initScrollPosition;
        if (initScrollPosition.Equals(0.0f))
        {
            m_Scroller.Selection = 0;
            m_Scroller.Selection = invalidIndex;
        }

        // Unity's Invoke calls the scroller's Invalidate by name after 0.01 seconds, so the
        // repaint comes after this frame's changes.
        m_Scroller.Invoke("Invalidate", 0.01f);
        
        GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(false);


        // tutorial loader
        if(Tutorial.Instance.progress == Tutorial.E_Progress.ConnectFirstPart)
            m_Scroller.SetSelection(11);


        m_Scroller.Scrolling += OnScrolling;
    }

    /// <summary>
    /// Adds a group to the list. If a button has the same hash, the group merges into it. Otherwise
    /// a new button goes in at index: invalidIndex means the size-sorted spot from FindIndexBySize,
    /// and any out-of-range index appends. Returns the merged button's index or the requested
    /// insertion index.
    /// </summary>
    private int CreateButton(Group group, int index, bool defaultView, bool orthoProjection = false, bool renderItem = false)
    {
		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(true);
        if (m_Items == null)
        {
            m_Items = new List<InventoryButton>();
        }

        int btnIndex = FindButton(group.hash);
        if (btnIndex == invalidIndex)
        {
            if (index == invalidIndex)
            {
                index = FindIndexBySize(group);
            }

            InventoryButton btn = new InventoryButton(group, new Vector2(btnWidth, btnHeight), defaultView, false, orthoProjection, true);
            btn.renderItem = renderItem;
            if (index < 0 || index >= m_Items.Count)
            {
                m_Items.Add(btn);
            }
            else
            {
                m_Items.Insert(index, btn);
            }
        }
        else
        {
            m_Items[btnIndex].AddItem(group);
            m_Items[btnIndex].invalidate = true;
            m_Items[btnIndex].renderItem = renderItem;
        }
        m_Scroller.Invalidate();
		GameCamera.Instance.BorrowLightFromMainCameraToTextureCamera(false);
        return (btnIndex == invalidIndex) ? index : btnIndex;
    }

    private void DestroyButton(int index)
    {
        // Out-of-range indexes are ignored; the button is destroyed before it leaves the list.
        if (index < 0 || index >= m_Items.Count) return;

        m_Items[index].Destroy();
        m_Items.RemoveAt(index);

        m_Scroller.Invalidate();
    }

    public void DestroyButton(Group group)
    {
        // Only removes a button whose default group is this group and which holds nothing else.
        int index = m_Items.FindIndex(
            delegate(InventoryButton ib)
            {
                return ib.defaultGroup == group && ib.multiCount == 1;
            });
        if (index < 0) return;

        DestroyButton(index);
    }

    public void DestroyButtons(bool destroyAssembledBags = true)
    {
        if (m_Items == null || m_Items.Count == 0) return;

        // i steps back after each removal so the element shifted into slot i is not skipped; bag
        // buttons survive when destroyAssembledBags is false.
        for (int i = 0; i < m_Items.Count; ++i)
        {
            if(!destroyAssembledBags && m_Items[i].isBag) continue;
            m_Items[i].Destroy();
            m_Items.RemoveAt(i--);
        }
        // The drag index is cleared because the positions it referred to are gone.
        m_DraggedButtonIndex = invalidIndex;

        if (m_Scroller != null)
        {
            m_Scroller.Invalidate();
            m_Scroller.Scrolling -= OnScrolling;
        }
    }

    /// <summary>
    /// Expects m_Items ordered by descending volume and returns the spot that keeps that order,
    /// after any items of equal volume. With volumes 10, 5 and 2 and a new volume of 6, the scan
    /// stops at 10 and returns 1; an empty list gives 0.
    /// </summary>
    int FindIndexBySize(Group group)
    {
        float size = group.volume;
        int index = m_Items.Count - 1;
        while (index >= 0 && size > m_Items[index].defaultGroup.volume)
            --index;

        return index + 1;
    }

    #endregion

    #region Drag & Drop

    /// <summary>
    /// Refuses to start while the tutorial is advancing, is at or before MoveBag, or is between
    /// FirstPartInserted and AttachPartInScrewDriverMode. It also refuses when the manual's book
    /// reports touch, or when the renderer marked the button as not draggable. The drag index is
    /// set only if the drag group accepts the drag.
    /// </summary>
    public void BeginDrag(Vector3 screenPos, int index)
    {
        if( !Tutorial.Instance.finished ){
            if (Tutorial.Instance.advancing){
                return;
            }

			if (Tutorial.Instance.progress <= Tutorial.E_Progress.MoveBag)
			{
				return;
			}
			if (Tutorial.Instance.progress >= Tutorial.E_Progress.FirstPartInserted && 
				Tutorial.Instance.progress <= Tutorial.E_Progress.AttachPartInScrewDriverMode)
			{
				return;
			}
        }

        if (Game.Instance.AssemblyManual.book.IsTouch) return;

        if (!m_Items[index].CanBeDragged) return;

        InventoryButton button = m_Items[index];
        m_IsDragActive = Player.Instance.BlackBoard.DragGroup.BeginDrag(button.defaultGroup, screenPos);
        if (m_IsDragActive)
        {
            m_DraggedButtonIndex = index;
            m_Scroller.Invalidate();
            Player.Instance.PlaySound(SoundDragStart, false);
        }
    }

    /// <summary>
    /// Ends the player's drag, allowing snaps only while the work group is empty, then clears the
    /// selection and the drag index. Removing the button is left to OnDragEnds.
    /// </summary>
    public void EndDrag()
    {
        if (Player.Instance.IsDragging)
        {
            bool allowSnaps = model.WorkGroup.empty;
            Player.Instance.BlackBoard.DragGroup.EndDrag(allowSnaps);
        }

        m_Scroller.Selection = invalidIndex;
        m_DraggedButtonIndex = invalidIndex;
        m_Scroller.Invalidate();
    }

    /// <summary>
    /// Handles a drag end for the button still recorded as dragged. A successful drop removes a
    /// single button outright. For a multi button it takes the placed group out and removes the
    /// button once it is empty. A failed drop only plays the cancel sound.
    /// </summary>
    void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
    {
        if (m_DraggedButtonIndex < 0 || m_DraggedButtonIndex >= m_Items.Count) return;

        if (successfullyPlaced)
        {
            if (m_Items[m_DraggedButtonIndex].isSingle)
            {
                DestroyButton(m_DraggedButtonIndex);
            }
            else
            {
                m_Items[m_DraggedButtonIndex].RemoveItem(originalGroup);
                if (m_Items[m_DraggedButtonIndex].multiCount == 0)
                {
                    DestroyButton(m_DraggedButtonIndex);
                }
            }
        }
        else
        {
            Player.Instance.PlaySound(SoundDragCancel, false);
        }

        m_Scroller.Invalidate();
    }

    #endregion
    #region Group return animation

    void OnWorkGroupReturn(Group newGroup)
    {
        Player.Instance.PlaySound(SoundPutBack, false);
        StartCoroutine( _AnimateWorkGroupReturn(newGroup) );
    }

    /// <summary>
    /// Renders the returned group into a texture, adds its button with the icon hidden, then
    /// scrolls to it and waits two frames so its renderer reports a screen rect. A copy of the
    /// shared image's material shows the texture, starting at the group's screen spot. It flies to
    /// the button along a cubic Bezier while its width smooth-steps to the button's. The target is
    /// reread each frame, so it follows scrolling. At the end the image is hidden and restored, the
    /// texture and material copy are destroyed and the button's icon is shown.
    /// </summary>
    IEnumerator _AnimateWorkGroupReturn(Group newGroup)
    {
        WaitForEndOfFrame waitOneFrame = new WaitForEndOfFrame();

        Vector3 screenPos = GameCamera.Instance.WorldCamera.WorldToScreenPoint(newGroup.position);
        Vector2 canvasPos = m_AnimatedItemImage.Canvas.ScreenToCanvasPoint(screenPos);

        // remove element in 3D world and create a copy in the inventory
        GameCamera.Instance.ResetOrbitCamera();
        Material oldMaterial = m_AnimatedItemImage.Material;
        Material newMaterial = new Material(m_AnimatedItemImage.Material);
        newMaterial.name = "AnimatedItemImageMaterial";
        newMaterial.mainTexture = CreateWgTexture(newGroup);
        int buttonIndex = CreateButton(newGroup, -1, true, true, false);
        InventoryButton button = m_Items[buttonIndex];
        button.renderItem = false;
        GameCamera.Instance.RevertOrbitCameraAfterReset();

        // and scroll inventory so the item is visible
        m_Scroller.StopScrolling();
        m_Scroller.Selection = buttonIndex;
        yield return waitOneFrame;
        yield return waitOneFrame;

        // prepare animation image
        m_AnimatedItemImage.Material = newMaterial;
        m_AnimatedItemImage.Mapping = new Rect(0, 0, 1, 1);
        Rect initRect = m_AnimatedItemImage.GuiTransform.LocalPosition;
        Vector2 initScale = m_AnimatedItemImage.GuiTransform.LocalScale;
        float initRot = m_AnimatedItemImage.GuiTransform.LocalRotation;

        Rect newRect = initRect;
        newRect.width /= GameCamera.Instance.WorldCamera.aspect;
        newRect.center = canvasPos;
        m_AnimatedItemImage.GuiTransform.LocalPosition = newRect;
        m_AnimatedItemImage.GuiTransform.LocalScale *= GameCamera.Instance.TextureCamera.fieldOfView / GameCamera.Instance.WorldCamera.fieldOfView;
        m_Scroller.Invalidate();
        yield return waitOneFrame;
        yield return waitOneFrame;

        // starting animation
        m_AnimatedItemImage.IsVisible = true;

        float wstart = m_AnimatedItemImage.GuiTransform.LocalPosition.width;
        Vector2 startPos = newRect.center;
        Vector2 p1 = Vector2.zero;
        Vector2 p2 = Vector2.zero;
        // A start in the upper half of the screen curves via the top-right corner and a point at
        // 40% width and 75% height; otherwise it curves via the bottom-right corner and a point at
        // 25% height.
        if (startPos.y > m_AnimatedItemImage.Canvas.ScreenSize.y / 2)
        {
            p1 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x, m_AnimatedItemImage.Canvas.ScreenSize.y);
            p2 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x * 0.4f, m_AnimatedItemImage.Canvas.ScreenSize.y * 0.75f);
        }
        else
        {
            p1 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x, 0);
            p2 = new Vector2(m_AnimatedItemImage.Canvas.ScreenSize.x * 0.4f, m_AnimatedItemImage.Canvas.ScreenSize.y * 0.25f);
        }

        float initTime = Time.time;
        while (Time.time - initTime < PutBackAnimDuration)
        {
            // For example, 0.35 s into a 0.7 s flight, t is 0.5.
            float t = (Time.time - initTime) / PutBackAnimDuration;

            float wnew = Mathf.SmoothStep(wstart, button.TrueScreenRect.width, t);
            newRect = m_AnimatedItemImage.GuiTransform.LocalPosition;
            newRect.width = wnew;
            newRect.height = wnew;
            newRect.center = Bezier3(startPos, p1, p2, button.TrueScreenRect.center, t);

            m_AnimatedItemImage.GuiTransform.LocalPosition = newRect;

            yield return waitOneFrame;
        }

        // Snaps exactly onto the button, since the loop ends before t reaches 1.
        m_AnimatedItemImage.GuiTransform.LocalPosition = button.TrueScreenRect;

        yield return waitOneFrame;

        // and restore image
        m_AnimatedItemImage.IsVisible = false;
        m_AnimatedItemImage.GuiTransform.LocalScale = initScale;
        m_AnimatedItemImage.GuiTransform.LocalRotation = initRot;
        m_AnimatedItemImage.GuiTransform.LocalPosition = initRect;
        m_AnimatedItemImage.Material = oldMaterial;
        Destroy(newMaterial.mainTexture);
        newMaterial.mainTexture = null;
        Destroy(newMaterial);

        button.renderItem = true;
        m_Scroller.Selection = invalidIndex;
        m_Scroller.Invalidate();

        GameCamera.Instance.ResetOrbitCameraView();
    }

    /// <summary>
    /// Renders the texture camera's current view into a new 512 by 512 render texture, which the
    /// caller then owns and must destroy.
    /// </summary>
    RenderTexture CreateWgTexture(Group group)
    {
        RenderTexture target = new RenderTexture(512, 512, 8, RenderTextureFormat.ARGB32);
        target.name = "InventoryWG";
        GameCamera.Instance.SetupRenderToTexture(false);
        GameCamera.Instance.RenderToTexture(target, GameCamera.Instance.TextureCamera, null);
        return target;
    }

    #endregion

    #region Callbacks

    private void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
    }

    /// <summary>
    /// Moves the work-group subscriptions from the old model to the new one; OnModelPostChange then
    /// rebuilds the list.
    /// </summary>
    void OnModelPreChange(Model oldModel, Model newModel)
    {
        if (oldModel != null)
        {
            oldModel.WorkGroupReturn -= OnWorkGroupReturn;
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }

        if (newModel != null)
        {
            newModel.WorkGroupReturn += OnWorkGroupReturn;
            newModel.WorkGroupChanged += OnWorkGroupChanged;
        }
    }

    void OnModelPostChange(Model newModel)
    {
        DestroyButtons();
        CreateButtons();
    }

    void OnModelShowBox(Model newModel, bool reallyOpen)
    {
        // Showing the box clears all buttons, bag buttons included.
        DestroyButtons();
    }

    void OnRequiredParts(List<Part> parts, List<MultiPart> multiParts)
    {
        m_Scroller.Invalidate();
    }

    private void OnPageWasFinished(bool leftPage, int finishedIndex) 
    {
    }

    #endregion

    #region Focus - Unload
    /*
    * Ends an active drag when the application loses focus
    * and rebuilds the buttons when the focus comes back.
    */
    System.Collections.IEnumerator OnApplicationFocus (bool focus) {
        // when focus is lost
        if (!focus && m_DraggedButtonIndex != invalidIndex)
        {
            // Losing focus ends any drag in progress.
            EndDrag();   
        }

        // Waits one frame before rebuilding when focus returns.
        yield return null;

        if (focus)
        {
            RepaintButtons();
        }
    }

    #endregion

	/// <summary>
	/// Rebuilds all buttons at the last recorded scroll position. The work group is hidden during
	/// the rebuild and shown normally afterwards. Does nothing without a model or a work group.
	/// </summary>
	public void RepaintButtons()
	{		
        if(model != null && model.WorkGroup != null){

            model.WorkGroup.Show(E_ShowStyle.Hide);

            DestroyButtons();
            CreateButtons(m_LastScrollPosition);

            model.WorkGroup.Show(E_ShowStyle.Normal);
        }
    }

    void OnTutorialAdvance(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately) 
    {
        if (m_Scroller && stepCompleted) {
            m_Scroller.Invalidate();
        }
    }

    /// <summary>
    /// While the tutorial runs, scrolling before AttachPartInScrewDriverMode snaps back to the top.
    /// At ConnectFirstPart, or while the tutorial is advancing, it is held at the last recorded
    /// position.
    /// </summary>
    void OnScrolling()
    {
        if (!Tutorial.Instance.finished)
        {
            if (Tutorial.Instance.progress < Tutorial.E_Progress.AttachPartInScrewDriverMode)
            {
                m_Scroller.StopScrolling();
                m_Scroller.ScrollToPosition(0);
            }
            else if (Tutorial.Instance.progress == Tutorial.E_Progress.ConnectFirstPart || Tutorial.Instance.advancing)
            {
                m_Scroller.StopScrolling();
                m_Scroller.ScrollPosition = m_LastScrollPosition;
            }
        }
    }

    /// <summary>
    /// Cubic Bezier from s to e with control points st and et, expanded into powers of t and
    /// evaluated Horner-style; t = 0 gives s and t = 1 gives e.
    /// </summary>
    Vector2 Bezier3(Vector2 s, Vector2 st, Vector2 et, Vector2 e, float t)
    {
        return (((-s + 3 * (st - et) + e) * t + (3 * (s + et) - 6 * st)) * t + 3 * (st - s)) * t + s;
    }
}

/*
 * Supplies page data to a scrolling list: CreatePages builds one PageData per page, renderers of
 * type T register through UpdateRenderer, and Update fills the page each registered renderer shows
 * with materials for the matching products. Two flags gate the work: m_Idle is set until
 * CreatePages and again once pages are released, and m_Pending is set between the box-art loader's
 * cache-will-be-released and cache-released events. While either is set, no renderer registers and
 * Update does nothing. The scroller and itemsPerPage must be set before CreatePages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class GuiListProductProvider<T> : IDisposable where T : GuiListItemRenderer
{
    private sealed class PageRenderer
    {
        public PageRenderer(T rnd)
        {
            // -1 marks a renderer whose page has not yet been handled by Update.
            oldIndex = -1;
            m_Renderer = rnd;
        }

        private PageRenderer()
        {
        }

        public T renderer { get { return m_Renderer; } }
        public int oldIndex { get; set; }

        private T m_Renderer;
    }

    public GuiListProductProvider()
    {
        m_RegisteredRenderers = new List<PageRenderer>();
        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased += new Action(this.OnArtsCacheWillBeReleased);
        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheReleased += new Action(this.OnArtsCacheReleased);
    }

    ~GuiListProductProvider()
    {
        this.Dispose(false);
    }

    public GuiScrollingList scroller
    {
        set { m_Scroller = value; }
    }
    public int itemsPerPage
    {
        set { m_actualPageItemCount = value; }
    }
    public Material defaultMaterial
    {
        set { m_defMat = value; }
    }


    public void Dispose()
	{
		this.Dispose( true );
	}

	private void Dispose( bool disposing )
	{
		// The finalizer path only marks the object disposed; unsubscribing from the loader and
		// destroying pages happen only through Dispose().
		if ( !m_IsDisposed && disposing ) {
            if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
            {
                SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased -= new Action(this.OnArtsCacheWillBeReleased);
                SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheReleased -= new Action(this.OnArtsCacheReleased);
            }
            DestroyPages();
		}
        m_IsDisposed = true;
	}

    public PageData UpdateRenderer(int index, GuiListItemRenderer renderer)
    {
        //register renderers
        var rnd = renderer as T;
        if (rnd == null)
        {
            return null;
        }

        // Exists compares the wrapped renderer, because each call builds a new wrapper object.
        if (!m_Idle && !m_Pending && !m_RegisteredRenderers.Exists(item => item.renderer == rnd))
        {
            m_RegisteredRenderers.AddUnique(new PageRenderer(rnd));
        }

        // The caller must pass an index within m_Pages; renderers not of type T get null instead.
        return m_Pages[index];
    }

    public int ItemsCount
    {
        get { return m_Pages != null ? m_Pages.Length : 0; }
    }

    public void Update(ProductInfo[] items)
    {
        if (m_Pages == null) { return; }
        if (items == null) { return; }
        if (m_Idle || m_Pending) { return; }

        //update loaded flags

        for (int i = 0; i < m_RegisteredRenderers.Count; ++i)
        {
            int currIndex = m_RegisteredRenderers[i].renderer.ItemIndex;
            int oldIndex = m_RegisteredRenderers[i].oldIndex;
            // The renderer now shows a different page than at the last Update.
            if (oldIndex != currIndex)
            {
                // Without a page, the old page is released only if it lies past the last visible
                // page; continue leaves oldIndex unchanged, so the same check repeats on later
                // updates.
                if (currIndex < 0)
                {
                    if (oldIndex > -1 && oldIndex > m_Scroller.LastVisible)
                    {
                        //clear material in invisible render target (deferred clear)
                        m_Pages[oldIndex].ReleaseMaterials();
                    }
                    continue;
                }
                else
                {
                    if (oldIndex > -1)
                    {
                        // The old page is released only after it scrolled out of the visible
                        // range; a page still in view keeps its materials.
                        if (oldIndex < m_Scroller.FirstVisible || oldIndex > m_Scroller.LastVisible)
                        {
                            //clear material in invisible render target (deferred clear)
                            m_Pages[oldIndex].ReleaseMaterials();
                        }
                    }
                }
                
                m_RegisteredRenderers[i].oldIndex = currIndex;
            }

            PageData data = m_Pages[currIndex];
            // With 4 items per page, page 2 starts at product 8 and fills slots from products 8 to
            // 11, stopping early once items runs out.
            int baseItemIndex = currIndex * m_actualPageItemCount;
            for (int j = 0; j < data.m_Materials.Length; ++j)
            {
                if (baseItemIndex + j < items.Length)
                {
                    data.InitializeMaterials(j, items[baseItemIndex + j], m_defMat, this.m_Scroller);
                } else {
                    break;
                }

            } //for j

        } //i


    } //Update

    public void CreatePages(int pageCount)
    {
        m_Pages = new PageData[pageCount];
        for (int i = 0; i < m_Pages.Length; ++i)
        {
            m_Pages[i] = new PageData(m_actualPageItemCount);
        }

        m_Idle = false;
        // The scroller is invalidated so it requests data for the new pages.
        m_Scroller.Invalidate();
    }

    public void DestroyPages()
    {
        // The loader is interrupted before the pages' materials and box arts are released.
        if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
        {
            //abort resource loading
            SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.Interrupt();
        }

        ReleaseAllPages(); 
    }

    public bool IsPageLoaded()
    {
        if (m_RegisteredRenderers == null || m_RegisteredRenderers.Count <= 0)
        {
            //no visible pages
            return false;
        }

        //pages must be visible
        if (m_Pages == null) { return false; }

        bool isPagesLoaded = true;

        for (int i = 0; i < m_RegisteredRenderers.Count; ++i)
        {
            if (m_RegisteredRenderers[i].renderer.IsVisible)
            {
                // Each visible renderer's ItemIndex is used as a page index; a single unloaded
                // visible page makes the result false.
                isPagesLoaded &= m_Pages[m_RegisteredRenderers[i].renderer.ItemIndex].loaded;
            }
        } //i

        return isPagesLoaded;

    } //IsPageLoaded

    /// <summary>
    /// Pages are dropped before the loader's cache goes away, and m_Pending blocks registration and
    /// Update until CacheReleased; m_Idle stays set, so CreatePages must run again afterwards.
    /// </summary>
    private void OnArtsCacheWillBeReleased()
    {
        DestroyPages();
        m_Pending = true;
    }
    private void OnArtsCacheReleased()
    {
        m_Pending = false;
    }


    private void ReleaseAllPages()
    {
        if (m_Pages == null) { return; }
        // Setting m_Idle stops registration and updates until CreatePages runs.
        m_Idle = true;
        for (int i = 0; i < m_Pages.Length; ++i)
        {
            m_Pages[i].ReleaseMaterials();
        }
        m_Pages = null;

        // Registrations are cleared because their oldIndex values point into the discarded page
        // array.
        m_RegisteredRenderers.Clear();

        if (m_Scroller != null)
        {
            m_Scroller.Invalidate();
        }
    }

    private GuiScrollingList m_Scroller;
    private PageData[] m_Pages;

    private List<PageRenderer> m_RegisteredRenderers;

    private Material m_defMat;
    private int m_actualPageItemCount = 1;
    private bool m_Idle = true;
    private bool m_Pending = false;
    private bool m_IsDisposed = false;
}

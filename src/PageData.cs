/*
 * Holds one page's slots as parallel arrays of materials, box-art requests and loaded flags, sized
 * by items per page. InitializeMaterials creates a slot's material and art request on first use,
 * asks the loader to download the art, and assigns the product's texture once one exists.
 * ReleaseMaterials destroys the materials, deletes the arts and resets every slot. loaded reports
 * whether the slots below the highest filled index are loaded.
 */
using UnityEngine;

public sealed class PageData
{
    public PageData(int itemsPerPage)
    {
        this.m_Materials = new Material[itemsPerPage];
        this.m_Arts = new BoxArt[itemsPerPage];
        this.m_LoadedFlags = new bool[itemsPerPage];
        // -1 means no slot has been filled.
        this.m_MaxIndex = -1;
    }

    private PageData()
    {
    }


    public bool loaded { get { return GetLoadedFlag(); } }

    
    public void ReleaseMaterials()
    {
        if (m_Materials == null) return;
        for (int i = 0; i < m_Materials.Length; ++i)
        {
            if (m_Materials[i] != null)
            {
                m_Materials[i].mainTexture = null;
                GameObject.Destroy(m_Materials[i]);
                m_Materials[i] = null;

                // Box arts are deleted only for slots that had a material.
                if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
                {
                    SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DeleteBoxArt(m_Arts[i]);
                }
            }
            m_Arts[i] = null;
            m_LoadedFlags[i] = false;
        }
        m_MaxIndex = -1;
    } //ReleaseMaterials

    public void InitializeMaterials(int index, ProductInfo who, Material defMat, GuiScrollingList toInvalidate = null)
    {
        if (m_Materials[index] == null)
        {
            int rawIndex = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawIndex(who);
            m_Arts[index] = new BoxArt( rawIndex, who.ProductType );
            m_Materials[index] = new Material(defMat);
        }
        // The download is requested on each call until the product's texture is on the material,
        // and the flag stays false while none is available.
        if (m_Materials[index].mainTexture != who.BoxArt)
        {
            m_LoadedFlags[index] = false;
            SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_Arts[index], false);

            if (who.BoxArt != null)
            {
                m_Materials[index].mainTexture = who.BoxArt;
                m_LoadedFlags[index] = true;
                if (m_MaxIndex < index)
                {
                    m_MaxIndex = index;
                }
                if (toInvalidate != null)
                {
                    toInvalidate.Invalidate();
                }
            }
        }
    } //InitializeMaterials


    private bool GetLoadedFlag()
    {
        int loadedCount = 0;
        // Only indices below m_MaxIndex are counted: with m_MaxIndex 2 and slots 0 and 1 loaded, 2
        // equals 2 and the page is loaded; with -1 the count 0 never matches, so an empty page
        // reports not loaded.
        for (int i = 0; i < m_MaxIndex; ++i)
        {
            if (m_LoadedFlags[i])
            {
                ++loadedCount;
            }
        }
        if (loadedCount == m_MaxIndex) { return true; }
        return false;
    }

    public Material[] m_Materials;
    public BoxArt[] m_Arts;
    private bool[] m_LoadedFlags;
    private int m_MaxIndex;

   
}

/*
 * Loads product box-art textures on demand, caches them with reference counts per requester, and
 * pre-fetches box art for the product index in the background. DownloadBoxArt looks up a BoxArt
 * request through the ProductIndexLoader and answers built-in and already-cached products at once.
 * Otherwise it starts a DlcPackage download tracked in m_downloadCache, and OnBoxArtLoaded moves
 * the finished entry into m_cache and raises BoxArtLoaded. Update walks the product list one entry
 * at a time through DownloadBoxArtPreCached, whose completions only advance the position. URLs
 * that fail or report non-positive sizes are kept in m_wrongArts and skipped until ClearFailed or
 * ReleaseCache, and a network reload of the product index releases the cache and restarts
 * pre-fetching.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

//
// Classes
//
public sealed class BoxArtLoader : SingletonMonoBehaviourPersistent< BoxArtLoader >
{
	//
	// Fields/Consts
	//
	private const int    CacheSize = 16;
	/// <summary>
	/// Once this many downloads are pending, DownloadBoxArt ignores new requests unless called with
	/// force.
	/// </summary>
	private const int    MaxDownloads = 3;
	/// <summary>
	/// Finished entries, looked up by product type and index; CacheSize is only a soft limit
	/// because eviction removes only entries without subscribers.
	/// </summary>
	private List< CachedBoxArt > m_cache;
	/// <summary>
	/// Requests whose download is in flight; an entry leaves when OnBoxArtLoaded handles its URL or
	/// when Interrupt clears the list.
	/// </summary>
	private List< CachedBoxArt > m_downloadCache;
	/// <summary>
	/// URLs that failed or reported non-positive sizes; both download paths skip them.
	/// </summary>
	private List< string > m_wrongArts;
	/// <summary>
	/// URL of the pre-fetch download in flight; DownloadBoxArt drops requests for a URL listed
	/// here, and the pre-fetch completion clears the list.
	/// </summary>
	private List< string > m_preCachedArts;
	/// <summary>
	/// Position of the next product to pre-fetch in pil.productInfo; Int32.MaxValue halts
	/// pre-fetching until ResetPreCachedArts.
	/// </summary>
	private int m_downloadedPreCachedIdx = 0;
	/// <summary>
	/// Position whose pre-fetch was last started, so Update does not start it again while it is
	/// still running.
	/// </summary>
	private int m_downloadedPreCachedIdxLast = -1;
	//
	// Events
	//
	public event Action< int, E_ProductType > BoxArtLoaded;
	/// <summary>
	/// Asked with the uncompressed box-art size before a download; with no handler downloads are
	/// allowed. A false answer skips one on-demand request but halts pre-fetching entirely.
	/// </summary>
	public event Func< long, bool >           CheckCanDownload;
	public event Action CacheReleased;
	public event Action CacheWillBeReleased;
	
	//
	// Properties
	//
    private ProductIndexLoader pil { get { return SingletonMonoBehaviourPersistent< ProductIndexLoader >.Instance; } }
	
	//
	// Core
	//
	public void DownloadBoxArt( BoxArt obj, bool force = false )
	{
		if ( obj == null )
			return;
        
        // A repeat request for a product already downloading is dropped, and its BoxArt is not
        // added as a subscriber.
        var downloadCached = m_downloadCache.Find( item => item.getInfo.ProductType == obj.type && item.getIndex == obj.index );
        if ( downloadCached != null )
			return;
		
		ProductInfo info = pil.GetRawItem( obj.index, obj.type );
        if ( info == null )
            return;
        
        // Built-in products raise BoxArtLoaded with (-1, None) immediately and are never cached.
        if ( IsBuiltIn( info ) )
        {
		    OnBoxArtLoadedBuiltIn();
		    return;
        }

        CachedBoxArt cached = m_cache.Find( item => item.getInfo.ProductType == obj.type && item.getIndex == obj.index );
        if ( cached != null )
		{
            // The event fires only for a new subscriber, so repeat requests from the same BoxArt
            // do not raise it again.
            if ( !cached.ConstainsSubscriber( obj ) )
            {
			    cached.AddSubscriber( obj );
		        OnBoxArtLoadedCached( cached );
            }
			return;
		}

        if ( m_downloadCache.Count >= MaxDownloads && !force )
            return;
        
		if ( CheckCanDownload == null || CheckCanDownload( info.BoxArtSize.Uncompressed ) == true )
		{
		    int version = pil.dlcVersion;
			string url = DLC.GetProductBoxArtUrl( version, info );
		    // A non-positive compressed or uncompressed size marks the URL as wrong without
		    // downloading anything.
		    if ( info.BoxArtSize.Uncompressed <= 0 || info.BoxArtSize.Compressed <= 0 )
		    {
		        if ( !m_wrongArts.Contains( url ) )
    		        m_wrongArts.Add( url );
			    return;
		    }

	        if ( m_wrongArts.Contains( url ) )
	            return;
		        
		    // The pre-fetch of this URL is still running, so the request is dropped rather than
		    // started twice.
		    if ( m_preCachedArts.Contains( url ) )
		        return;
		        
			DlcPackage pkg = new DlcPackage( url, version, gameObject );
			pkg.AssetLoaded += OnBoxArtLoaded;
			// The first requester subscribes now, so the entry is valid when it reaches m_cache.
			CachedBoxArt newCached = new CachedBoxArt( obj.index, info, url );
			newCached.AddSubscriber( obj );
            m_downloadCache.Add( newCached );
			StartCoroutine( pkg._DownloadAssetBundle( true, info.MainAssetName ) );
		}
	}
	
	/// <summary>
	/// Unsubscribes a BoxArt from its finished entry; if it was subscribed, the private overload
	/// may evict unreferenced entries when the cache is full. Entries still downloading are
	/// untouched.
	/// </summary>
	public void DeleteBoxArt( BoxArt obj )
	{
		if ( obj == null )
			return;
        
        CachedBoxArt cached = m_cache.Find( item => item.getInfo.ProductType == obj.type && item.getIndex == obj.index );
        if ( cached == null )
			return;

        if ( cached.RemoveSubscriber( obj ) )
		    DeleteBoxArt( cached, false );
	}
	
	public void ReleaseCache()
	{
		if ( m_cache == null )
			return;
			
        if ( CacheWillBeReleased != null )
            CacheWillBeReleased();
	
		// Pending downloads are forgotten first, so their later completions find no entry and
		// OnBoxArtLoaded destroys the texture.
		Interrupt();
        // Walks backwards because PermanentDestroy removes each entry from m_cache.
        for ( int i = m_cache.Count - 1; i >= 0; i-- )
            DeleteBoxArt( m_cache[ i ], true );
        m_cache.Clear();
        m_wrongArts.Clear();

        if ( CacheReleased != null )
            CacheReleased();
	}
	
	public void Interrupt()
	{
	    // Only stops tracking; started coroutines keep running, and their results are discarded
	    // when they arrive.
	    m_downloadCache.Clear();
	}

	public void ClearFailed()
	{
	    m_wrongArts.Clear();
	}

	//
	// Unity Monobehaviour
	//
	protected override void BaseAwake()
	{
	    m_cache = new List< CachedBoxArt >( CacheSize );
	    m_downloadCache = new List< CachedBoxArt >( MaxDownloads );
	    m_wrongArts = new List< string >();
	    m_preCachedArts = new List< string >();
	    pil.ProductIndexLoaded += OnPilLoaded;
	}
	
	protected override void BaseDestroy()
	{
	    if ( pil != null )
	        pil.ProductIndexLoaded -= OnPilLoaded;
	        
		ReleaseCache();
	}

    private void Update()
    {
        // Starts at most one pre-fetch per frame and none while the last one is unfinished: after
        // index 0 starts, Last is 0, and nothing happens until OnBoxArtLoadedPreCached moves the
        // position to 1. Skipped products advance one per frame.
        if ( pil.isFullyLoaded )
        {
            int infoCount = pil.productInfo.Count;
            if ( infoCount > 0
            &&   m_downloadedPreCachedIdx < infoCount
            &&   m_downloadedPreCachedIdxLast != m_downloadedPreCachedIdx
            &&   DownloadBoxArtPreCached( pil.productInfo[ m_downloadedPreCachedIdx ] ) )
                m_downloadedPreCachedIdxLast = m_downloadedPreCachedIdx;
        }
    }
	
	//
	// Private
	//
	private bool DownloadBoxArtPreCached( ProductInfo inf )
    {
		if ( inf == null )
		{
		    m_downloadedPreCachedIdx++;
			return false;
		}
        
        if ( IsBuiltIn( inf ) )
        {
            m_downloadedPreCachedIdx++;
            return false;
        }
        
        // Hidden products, or products without an id, are pre-fetched only when they belong to a
        // bundle.
        if ( !inf.Visible || string.IsNullOrEmpty( inf.ProductId ) )
        {
            if ( !pil.IsPartOfBundle( inf ) )
            {
                m_downloadedPreCachedIdx++;
                return false;
            }
        }
        
        if ( pil.IsInCache( inf ) )
        {
            m_downloadedPreCachedIdx++;
            return false;
        }
            
		if ( CheckCanDownload == null || CheckCanDownload( inf.BoxArtSize.Uncompressed ) == true )
		{
		    int version = pil.dlcVersion;
			string url = DLC.GetProductBoxArtUrl( version, inf );
		    if ( inf.BoxArtSize.Uncompressed <= 0 || inf.BoxArtSize.Compressed <= 0 )
		    {
		        if ( !m_wrongArts.Contains( url ) )
    		        m_wrongArts.Add( url );
		        m_downloadedPreCachedIdx++;
			    return false;
		    }

	        if ( m_wrongArts.Contains( url ) )
	        {
	            m_downloadedPreCachedIdx++;
	            return false;
	        }

            // Skips products that an on-demand download is already fetching.
            if ( m_downloadCache.Exists( item => item.address == url ) )
            {
                m_downloadedPreCachedIdx++;
                return false;
            }
	        
			DlcPackage pkg = new DlcPackage( url, version, gameObject );
			pkg.AssetLoaded += OnBoxArtLoadedPreCached;

			m_preCachedArts.Add( url );

			StartCoroutine( pkg._DownloadAssetBundle( false, inf.MainAssetName ) );
			
			// The position is not advanced here; the completion handler advances it.
			return true;
		}
		
		m_downloadedPreCachedIdx = Int32.MaxValue;
		return false;
	}
	
	private void ResetPreCachedArts()
	{
	    m_preCachedArts.Clear();
	    m_downloadedPreCachedIdx = 0;
	    m_downloadedPreCachedIdxLast = -1;
	}
	
	/// <summary>
	/// With final set the entry is destroyed outright. Otherwise eviction runs only once m_cache
	/// holds CacheSize items and removes unsubscribed entries until the count drops below
	/// CacheSize. With 16 entries of which 3 are unreferenced, one is destroyed and the loop stops
	/// at 15.
	/// </summary>
	private void DeleteBoxArt( CachedBoxArt item, bool final )
	{
		if ( final )
		{
			PermanentDestroy( item );
			return;
		}
		
	    if ( m_cache.Count >= CacheSize )
	    {
	        List< CachedBoxArt > bad = m_cache.FindAll( cached => !cached.isValid );
	        for ( int i = 0; m_cache.Count >= CacheSize && i < bad.Count; ++i )
				if ( bad[ i ] != null )
		            PermanentDestroy( bad[ i ] );
	    }
	}
	
	private void PermanentDestroy( CachedBoxArt item )
	{
		if ( item != null )
		{
			m_cache.Remove( item );
			item.DestroyItem();
		}
	}

    //
    // Event Handlers
    //
    private void OnBoxArtLoaded( GameObject parent, UnityEngine.Object asset, string url, bool failed )
    {
		// A successful load that is not a texture is ignored, and its entry stays in
		// m_downloadCache.
		Texture2D tex = asset as Texture2D;
		if ( tex == null && failed == false )
			return;
			
		CachedBoxArt cached = null;
		if ( failed )
		{
			// The failed entry leaves the download list and its URL goes to m_wrongArts; its
			// subscribers get no event.
			cached = m_downloadCache.Find( item => item.address == url );
			m_downloadCache.Remove( cached );
			if ( !m_wrongArts.Contains( url ) )
				m_wrongArts.Add( url );
			return;
		}
		
		if ( tex != null )
		{
			cached = m_downloadCache.Find( item => item.address == url );
		}
		
		// No matching entry, as after Interrupt or ReleaseCache, means nothing owns the texture,
		// so it is destroyed.
		if ( cached == null )
		{
			UnityEngine.Object.DestroyImmediate( tex, true );
			return;
		}
		
		m_downloadCache.Remove( cached );
		// The setter publishes the texture to info.BoxArt for the subscribers added before it
		// arrived.
		cached.artTexture = tex;
		ContainersUtils.AddUnique( m_cache, cached );
		
        if ( BoxArtLoaded != null )
            BoxArtLoaded( cached.getIndex, cached.getInfo.ProductType );
	}
	
    /// <summary>
    /// Keeps nothing of the asset: it records a failure, advances the pre-fetch position when this
    /// URL is the one in flight, and clears the in-flight list. A stale completion arriving after
    /// ResetPreCachedArts finds the list empty and does not advance.
    /// </summary>
    private void OnBoxArtLoadedPreCached( GameObject parent, UnityEngine.Object asset, string url, bool failed )
    {
    	if ( failed && !m_wrongArts.Contains( url ) )
			m_wrongArts.Add( url );
			
	    if ( m_preCachedArts.Contains( url ) )
	    	m_downloadedPreCachedIdx++;
	    	
    	m_preCachedArts.Clear();
	}
    
    private void OnBoxArtLoadedCached( CachedBoxArt cached )
    {
        if ( BoxArtLoaded != null )
            BoxArtLoaded( cached.getIndex, cached.getInfo.ProductType );
    }

    private void OnBoxArtLoadedBuiltIn()
    {
        if ( BoxArtLoaded != null )
            BoxArtLoaded( -1, E_ProductType.None );
    }
    
    private bool IsBuiltIn( ProductInfo info )
    {
		if ( TelrotroUtils.IsTutorialModel( info ) )
			return true;
        
		if ( TelrotroUtils.IsBuiltInProduct( info ) )
			return true;
        
        return false;
    }
    
    /// <summary>
    /// Only a reload from the network invalidates box art; a local load keeps the cache and the
    /// pre-fetch position.
    /// </summary>
    private void OnPilLoaded( bool fromNet )
    {
        if ( !fromNet )
            return;
            
        ReleaseCache();
        ResetPreCachedArts();
    }
    
    //
    // Nested
    //
    private sealed class CachedBoxArt
    {
        private Texture2D art;
        private int rawItemIndex;
        private ProductInfo info;
        /// <summary>
        /// Subscribers; info.BoxArt holds the texture only while this list is non-empty.
        /// </summary>
        private List< BoxArt > referencedObjects;
        private string url;
        
        public CachedBoxArt( int index, ProductInfo inf, string aurl )
        {
            rawItemIndex = index;
            info = inf;
            art = null;
            url = aurl;
            referencedObjects = new List< BoxArt >();
        }
        
        private CachedBoxArt() {}
        
        public int getIndex { get { return rawItemIndex; } }
        public ProductInfo getInfo { get { return info; } }
        public Texture2D artTexture { set { SetTexture( value ); } }
        public bool isValid { get { return referencedObjects.Count > 0; } }
        public string address { get { return url; } }
        public int refCount { get { return referencedObjects.Count; } }
        
        public void AddSubscriber( BoxArt obj )
        {
			ContainersUtils.AddUnique( referencedObjects, obj );
            // Publishes only when info.BoxArt is unset, and before the download finishes art is
            // still null.
            if ( referencedObjects.Count > 0 && info.BoxArt == null )
                info.BoxArt = art;
        }
        
        public bool RemoveSubscriber( BoxArt obj )
        {
		    // Returns whether obj was subscribed. The last removal unpublishes the texture but
		    // keeps it in art, so a later AddSubscriber can publish it again.
		    bool value = referencedObjects.Remove( obj );
            if ( referencedObjects.Count == 0 )
                info.BoxArt = null;
            return value;
        }
        
        public bool ConstainsSubscriber( BoxArt obj )
        {
            return referencedObjects.Contains( obj );
        }
        
        /// <summary>
        /// Unpublishes the texture and destroys it, including asset objects; the entry is unusable
        /// afterwards because info is null.
        /// </summary>
        public void DestroyItem()
        {
            info.BoxArt = null;
            info = null;
            Texture2D tmp = art;
            art = null;
            UnityEngine.Object.DestroyImmediate( tmp, true );
        }
        
        private void SetTexture( Texture2D tex )
        {
            // A null texture is ignored; without subscribers the texture is stored but left
            // unpublished.
            if ( tex != null )
            {
                art = tex;
                if ( isValid )
                    info.BoxArt = art;
                else
                    info.BoxArt = null;
            }
        }
    }
}

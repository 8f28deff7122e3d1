/*
 * Fetches a model package's inspiration images and turns each one into a texture plus its own GUI
 * material. Downloaded files are cached under temporaryCachePath/Inspirations/<package>.
 * SetPackage resolves the package's ModelInfo, and FetchImages starts one coroutine per image
 * name. Each coroutine tries the cache file, then the DLC URL, then appends an ImageInfo to
 * m_Images, failed or not, and raises InspirationDownloaded. The selection index cycles over
 * m_Images, and ClearDownloaded and Destroy free the textures and materials this class created.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

internal sealed class InspirationManager
{
    public Action<Texture2D, string> InspirationDownloaded;

    public int InspirationCount
    {
        get
        {
            if (m_ModelInfo == null || m_ModelInfo.InspirationImages == null)
            {
                return 0;
            }
            return m_ModelInfo.InspirationImages.Length;
        }
    }

    public bool HasAnyInspiration
    {
        get
        {
            return InspirationCount > 0;
        }
    }

    /// <summary>
    /// Counts failed fetches too, so it reaches InspirationCount once every fetch has ended;
    /// DownloadedCount counts only successes.
    /// </summary>
    public int FinishedCount
    {
        get
        {
            return m_Images.Count;
        }
    }

    public int DownloadedCount
    {
        get
        {
            return m_Images.FindAll(image => !image.DownloadFailed).Count;
        }
    }

    /// <summary>
    /// Returns null while the index is -1 or out of range.
    /// </summary>
    public InspirationManager.ImageInfo SelectedImage
    {
        get
        {
            if (m_SelectedImage >= 0 && m_SelectedImage < m_Images.Count)
            {
                return m_Images[m_SelectedImage];
            }
            return null;
        }
    }

    /// <summary>
    /// The material is copied so that Destroy can destroy this class's copy without touching the
    /// caller's.
    /// </summary>
    public InspirationManager(string packageName, Material guiMaterial)
    {
        m_GuiMaterial = new Material(guiMaterial);
        SetPackage(packageName);
    }

    /// <summary>
    /// ModelInfo is looked up in order: the tutorial model info, then the product index (only once
    /// it is fully loaded), then the currently loaded game model's AssetBundleInfo. That last
    /// fallback does not check the package name. GetCachePath(true) creates the cache directory.
    /// Images already in m_Images are kept.
    /// </summary>
    public void SetPackage(string packageName)
    {
        m_PackageName = packageName;
        m_CacheDir = GetCachePath(true);
        m_ModelInfo = null;
        if (PersistentInfo.Instance.tutorialModelInfo.PackageName == packageName)
        {
            m_ModelInfo = PersistentInfo.Instance.tutorialModelInfo;
        }
        else if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isFullyLoaded)
        {
            m_ModelInfo = (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productInfo.Find(mi => mi.PackageName == packageName) as ModelInfo);
        }
        if (m_ModelInfo == null)
        {
            if (Game.Instance != null && Game.Instance.Model != null)
            {
                m_ModelInfo = Game.Instance.Model.AssetBundleInfo;
                return;
            }
            m_ModelInfo = null;
        }
    }

    public void Destroy()
    {
        ClearDownloaded();
        if (m_GuiMaterial != null)
        {
            UnityEngine.Object.Destroy(m_GuiMaterial);
            m_GuiMaterial = null;
        }
    }

    /// <summary>
    /// The selection goes back to -1, so the next result to arrive selects index 0 again.
    /// </summary>
    public void ClearDownloaded()
    {
        for (int i = 0; i < m_Images.Count; i++)
        {
            if (m_Images[i].Texture != null)
            {
                UnityEngine.Object.Destroy(m_Images[i].Texture);
            }
            if (m_Images[i].GuiMaterial != null)
            {
                UnityEngine.Object.Destroy(m_Images[i].GuiMaterial);
            }
        }
        m_Images.Clear();
        m_SelectedImage = -1;
    }

    /// <summary>
    /// Names in the model info's own array are rewritten in place to the .jpg extension, for
    /// example "a.png" becomes "a.jpg". The cache is pruned before any fetch starts, so files kept
    /// there match the new names. Entries are appended as each fetch ends, so their order follows
    /// completion, not this array.
    /// </summary>
    public void FetchImages()
    {
        if (!HasAnyInspiration)
        {
            return;
        }
        string[] inspirationImages = m_ModelInfo.InspirationImages;
        for (int i = 0; i < inspirationImages.Length; i++)
        {
            inspirationImages[i] = SetDefaultExtension(inspirationImages[i]);
        }
        ClearCacheFromUnused(inspirationImages);
        for (int j = 0; j < inspirationImages.Length; j++)
        {
            FetchImage(inspirationImages[j]);
        }
    }

    /// <summary>
    /// Wraps to 0 past the end. With no images, this gives 0, while SelectPrevImage gives -1.
    /// </summary>
    public void SelectNextImage()
    {
        m_SelectedImage++;
        if (m_SelectedImage >= m_Images.Count)
        {
            m_SelectedImage = 0;
        }
    }

    public void SelectPrevImage()
    {
        m_SelectedImage--;
        if (m_SelectedImage < 0)
        {
            m_SelectedImage = m_Images.Count - 1;
        }
    }

    private void FetchImage(string filename)
    {
        Coroutines.Start(_FetchImage(filename), false);
    }

    private IEnumerator _FetchImage(string filename)
    {
        Texture2D texture = null;
        string cacheFilePath = Path.Combine(m_CacheDir, filename);
        string sourceUrl = "file://" + cacheFilePath;
        if (File.Exists(cacheFilePath))
        {
            byte[] imgBytes = null;
            try
            {
                imgBytes = File.ReadAllBytes(cacheFilePath);
            }
            catch (Exception)
            {
            }
            if (imgBytes != null)
            {
                texture = CreateTextureFromByteArray(imgBytes);
            }
        }
        if (texture == null)
        {
            string url = ConstructFileUrl(filename);
            sourceUrl = url;
            using (WWW www = new WWW(url))
            {
                float prevProgress = 0f;
                float timeSinceProgressChanged = UnityEngine.Time.time;
                // The download is abandoned after more than DOWNLOAD_TIMEOUT seconds without a
                // change in progress. Once progress reaches 1 the timer keeps being reset, so a
                // finished transfer waiting for isDone is not cut off.
                while (!www.isDone && string.IsNullOrEmpty(www.error))
                {
                    yield return null;
                    if (prevProgress != www.progress || prevProgress >= 1f)
                    {
                        prevProgress = www.progress;
                        timeSinceProgressChanged = UnityEngine.Time.time;
                    }
                    else if (UnityEngine.Time.time - timeSinceProgressChanged > DOWNLOAD_TIMEOUT)
                    {
                        break;
                    }
                }
                // A break from the loop leaves isDone false, so a timed-out download is reported
                // as failed.
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        // A failed cache write is ignored; the texture is still built from the
                        // downloaded bytes.
                        File.WriteAllBytes(cacheFilePath, www.bytes);
                    }
                    catch (Exception)
                    {
                    }
                    texture = CreateTextureFromByteArray(www.bytes);
                }
            }
        }
        if (texture != null)
        {
            OnTextureDownloaded(texture, sourceUrl, filename);
        }
        else
        {
            OnDownloadFailed(sourceUrl);
        }
        yield break;
    }

    /// <summary>
    /// Decoding is tried into a DXT1 texture first, then into RGB24. A result counts only if
    /// LoadImage succeeds and both sides exceed 8 pixels, so a 8x100 image is rejected. Null is
    /// returned when both attempts fail.
    /// </summary>
    private Texture2D CreateTextureFromByteArray(byte[] imgData)
    {
        Texture2D texture2D = new Texture2D(1, 1, TextureFormat.DXT1, false);
        if (!texture2D.LoadImage(imgData) || texture2D.width <= 8 || texture2D.height <= 8)
        {
            UnityEngine.Object.Destroy(texture2D);
            texture2D = new Texture2D(1, 1, TextureFormat.RGB24, false);
            if (!texture2D.LoadImage(imgData) || texture2D.width <= 8 || texture2D.height <= 8)
            {
                UnityEngine.Object.Destroy(texture2D);
                texture2D = null;
            }
        }
        return texture2D;
    }

    /// <summary>
    /// The first result to arrive selects index 0, so SelectedImage is non-null as soon as one
    /// entry exists.
    /// </summary>
    private void OnTextureDownloaded(Texture2D texture, string url, string filename)
    {
        if (m_SelectedImage == -1)
        {
            m_SelectedImage = 0;
        }
        AddTexture(texture, filename);
        if (InspirationDownloaded != null)
        {
            InspirationDownloaded(texture, url);
        }
    }

    /// <summary>
    /// The failed entry has no texture or material, so SelectedImage can return an item with both
    /// null. Listeners get a null texture.
    /// </summary>
    private void OnDownloadFailed(string url)
    {
        if (m_SelectedImage == -1)
        {
            m_SelectedImage = 0;
        }
        ImageInfo item = new ImageInfo
        {
            DownloadFailed = true
        };
        m_Images.Add(item);
        if (InspirationDownloaded != null)
        {
            InspirationDownloaded(null, url);
        }
    }

    /// <summary>
    /// Texture and material are both named "&lt;package&gt;_&lt;filename&gt;", and each image gets
    /// its own copy of the GUI material with the texture as _MainTex.
    /// </summary>
    private void AddTexture(Texture2D texture, string uniqueMaterialName)
    {
        InspirationManager.ImageInfo imageInfo = new InspirationManager.ImageInfo();
        imageInfo.Texture = texture;
        imageInfo.Texture.name = string.Format("{0}_{1}", m_PackageName, uniqueMaterialName);
        imageInfo.GuiMaterial = new Material(m_GuiMaterial);
        imageInfo.GuiMaterial.name = imageInfo.Texture.name;
        imageInfo.GuiMaterial.SetTexture("_MainTex", texture);
        m_Images.Add(imageInfo);
    }

    private string ConstructFileUrl(string filename)
    {
        return DLC.GetInspirationImageUrl(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.dlcVersion, m_PackageName, filename);
    }

    private string GetCachePath(bool createDir = true)
    {
        string text = string.Format("{0}/Inspirations/{1}", Application.temporaryCachePath, m_PackageName);

        if (createDir)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(text);
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
        }
        return text;
    }

    private string SetDefaultExtension(string filename)
    {
        return Path.ChangeExtension(filename, IMAGE_EXTENSION_DEFAULT);
    }

    /// <summary>
    /// File names must match a used name exactly, case included; any file that fails to delete is
    /// left in place.
    /// </summary>
    private void ClearCacheFromUnused(string[] used)
    {
        string[] files = Directory.GetFiles(m_CacheDir);
        for (int i = 0; i < files.Length; i++)
        {
            string fileName = Path.GetFileName(files[i]);
            bool flag = false;
            for (int j = 0; j < used.Length; j++)
            {
                if (used[j].Equals(fileName))
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                try
                {
                    File.Delete(files[i]);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    private const string IMAGE_EXTENSION_DEFAULT = ".jpg";

    private const string IMAGE_EXTENSION_PVR = ".pvr";

    /// <summary>
    /// Seconds without download progress before giving up.
    /// </summary>
    private const float DOWNLOAD_TIMEOUT = 60f;

    private string m_PackageName;

    private ModelInfo m_ModelInfo;

    private string m_CacheDir;

    private FastList<InspirationManager.ImageInfo> m_Images = new FastList<InspirationManager.ImageInfo>();

    /// <summary>
    /// -1 means no image is selected.
    /// </summary>
    private int m_SelectedImage = -1;

    private Material m_GuiMaterial;

    public sealed class ImageInfo
    {
        public Texture2D Texture;

        public Material GuiMaterial;

        public bool DownloadFailed;
    }
}

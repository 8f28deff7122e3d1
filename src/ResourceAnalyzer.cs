/*
 * Builds a text report of loaded Unity objects and memory use, and optionally writes it to a file.
 * Analyze clears earlier results and runs CollectResources once for each enabled category; each
 * run fills a LoadedObject list keyed by the type name. CreateLog then sorts each list and appends
 * summary and per-object lines to the shared StringBuilder through LogMessage, and SaveFile writes
 * that buffer to a new file. Sizes come from the Profiler, except for MonoBehaviour rows, where
 * Size holds an instance count per script class and TypeOf marks it so GetSize prints a bare
 * number.
 */
using Talnovio.BloodBrothers2;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;


/// <summary>
/// Resource analyzer shows: texture, mesh and animation sizes
/// </summary>
public class ResourceAnalyzer : MonoBehaviour
{
    /// <summary>
    /// Set by Start to the instance that started most recently; null until some ResourceAnalyzer
    /// has run Start.
    /// </summary>
    public static ResourceAnalyzer Instance = null;

    /// <summary>
    /// One report row. Width and Heigth stay 0 except for textures, and Format holds the pixel
    /// format for a Texture2D or the main texture name for a material.
    /// </summary>
    public class LoadedObject
    {
        public LoadedObject(string name, uint size = 0, int width = 0, int heigth = 0, string format = "")
        {
            this.Name = name;
            this.Size = size;
            this.Width = width;
            this.Heigth = heigth;
            this.Format = format;
        }

        /// <summary>
        /// When true, Size is an instance count rather than bytes, so the listing and the totals
        /// print it unformatted.
        /// </summary>
        public bool TypeOf = false;

        public string Name { get; set; }
        public uint Size { get; set; }
        public int Width { get; set; }
        public int Heigth { get; set; }
        public string Format { get; set; }
    }

    /// <summary>
    /// Sort class
    /// </summary>
    private class LoadedObject_SortBySizeDescending : IComparer<LoadedObject>
    {
        public LoadedObject_SortBySizeDescending()
        {

        }

        /// <summary>
        /// Larger Size sorts first, and equal sizes fall back to a case-insensitive name order; for
        /// sizes 300 and 100 this returns -1, so the 300 row comes first.
        /// </summary>
        public int Compare(LoadedObject x, LoadedObject y)
        {
            if (x.Size < y.Size)
                return 1;
            else if (x.Size > y.Size)
                return -1;

            return String.Compare(x.Name, y.Name, true);
        }
    }

    /// <summary>
    /// Also gates LogMessage: when false nothing is appended, so CreateLog produces no text and no
    /// file is written.
    /// </summary>
    public bool SaveToFile = true;
    public bool m_ListTextures = true;
    public bool m_ListSounds = true;
    public bool m_ListMeshs = true;
    public bool m_ListAnimations = true;
    public bool m_ListMaterials = true;
    public bool m_ListMonoBehaviours = true;

    /// <summary>
    /// Report buffer filled by LogMessage through CreateLog and read by SaveFile; Analyze empties
    /// it at the start of each run.
    /// </summary>
    private StringBuilder m_StringBuilder = new StringBuilder();
    private IComparer<LoadedObject> m_SizeComparer = new LoadedObject_SortBySizeDescending();
    /// <summary>
    /// Row lists keyed by each category type's full name, for example "UnityEngine.Texture".
    /// </summary>
    private Dictionary<string, List<LoadedObject>> m_LoadedObjects = new Dictionary<string, List<LoadedObject>>();

    public static void CreateAnalyzer(){
    }

    /// <summary>
    /// Registred Unity3D callback – This function is called just one time, when script is loaded.
    /// </summary>
    void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// Starts Analyze resources.
    /// </summary>
    /// <param name="button">GuiButton</param>
    public void Analyze(GuiButton button)
    {
        // Clearing both first keeps a repeated run from mixing rows or text from the previous one.
        m_LoadedObjects.Clear();
        m_StringBuilder.Length = 0;

        if (m_ListTextures)
        {
            CollectResources<Texture>();
        }

        if (m_ListSounds)
        {
            CollectResources<AudioClip>();
        }

        if (m_ListMeshs)
        {
            CollectResources<Mesh>();
        }

        if (m_ListAnimations)
        {
            CollectResources<AnimationClip>();
        }

        if (m_ListMaterials)
        {
            CollectResources<Material>();
        }

        if (m_ListMonoBehaviours)
        {
            CollectResources<MonoBehaviour>();
        }

        // CreateLog reads m_LoadedObjects, so it must run after collection; SaveFile then writes
        // what CreateLog buffered.
        CreateLog();

        if (SaveToFile)
        {
            SaveFile();
        }
    }

    /// <summary>
    /// Collects resources with type. 
    /// Using only UnityEngine classes: Texture, AudioClip, Mesh, AnimationClip...
    /// MonoBehaviours returns: type.ToString
    /// </summary>
    /// <typeparam name="T"></typeparam>
    private void CollectResources<T>() where T:UnityEngine.Object
    {
        var list = new List<LoadedObject>();
        // The list is registered before it is filled, so a category with no loaded objects still
        // shows up with zero size and zero count.
        m_LoadedObjects[typeof(T).ToString()] = list;

        // FindObjectsOfTypeAll also returns loaded assets and inactive objects, not only objects
        // active in the scene.
        var objs = Resources.FindObjectsOfTypeAll(typeof(T));
        for (var i = 0; i < objs.Length; i++)
        {
            var item = objs[i] as T;
            LoadedObject obj = null;
            // Script instances are grouped by concrete class name. The first instance adds a row
            // with Size 1, and each later one only raises that row's count through ExistInList.
            if (typeof(T) == typeof(MonoBehaviour))
            {
                if (ExistInList(list, item.GetType().ToString()) == false)
                {
                    obj = new LoadedObject(item.GetType().ToString(), 1, 0, 0, string.Empty);
                    obj.TypeOf = true;
                }
                else
                {
                    continue;
                }
            }
            else
            {
                obj = new LoadedObject(item.name, GetRightSize<T>(item), 0, 0, string.Empty);
            }

            // Texture includes its subclasses, but only a Texture2D exposes a format here, so any
            // other texture leaves Format empty.
            if (item is Texture)
            {
                var tex = item as Texture;
                var tex2D = item as Texture2D;
                obj.Width = tex.width;
                obj.Heigth = tex.height;
                obj.Format = tex2D != null ? tex2D.format.ToString() : string.Empty;
            }
            else if (item is Material)
            {
                var mat = item as Material;
                // The property is checked first because not every shader declares _MainTex.
                if (mat.HasProperty("_MainTex"))
                {
                    if(mat.GetTexture("_MainTex") != null){
                        obj.Format = mat.GetTexture("_MainTex").name;
                    }
                }
            }

            list.Add(obj);
        }
    }

    /// <summary>
    /// Determines whether exist in list the specified objectList and name.
    /// </summary>
    /// <returns><c>true</c> if in array; otherwise, <c>false</c>.</returns>
    /// <param name="objectList">Object list.</param>
    /// <param name="name">Name.</param>
    private bool ExistInList(List<LoadedObject> objectList, string name)
    {
        var result = false;
        // Scans from the end. On a name match it increments that row's Size as a side effect, so a
        // true result has already counted the instance.
        for(int i = objectList.Count -1; i >= 0; --i){
            if(objectList[i].Name == name){
                objectList[i].Size++;
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Creates the log.
    /// </summary>
    private void CreateLog()
    {
        // The Memory section reports process-wide Profiler totals, whichever categories are
        // enabled.
        LogMessage(string.Format(("Memory").PadRight(80, '-')));
        LogMessage(string.Format(" -TotalAllocated: {0}", GetSize(Profiler.GetTotalAllocatedMemory())));
        LogMessage(string.Format(" -TotalReserved: {0}", GetSize(Profiler.GetTotalReservedMemory())));
        LogMessage(string.Format(" -TotalUnusedReserved: {0}", GetSize(Profiler.GetTotalUnusedReservedMemory())));
        LogMessage(string.Format(" -MonoHeapSize: {0}", GetSize(Profiler.GetMonoHeapSize())));
        LogMessage(string.Format(" -MonoUsedSize: {0}", GetSize(Profiler.GetMonoUsedSize())));

        LogMessage(string.Format(("AssetsSize").PadRight(80, '-')));
        // These object counts are queried again here and do not depend on the m_List flags.
        LogMessage(string.Format(" -Total {0} count: {1}", "Object".PadRight(28,' '), Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length));
        LogMessage(string.Format(" -Total {0} count: {1}", "GameObject".PadRight(28,' '), Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length));
        LogMessage(string.Format(" -Total {0} count: {1}", "ScriptableObject".PadRight(28,' '), Resources.FindObjectsOfTypeAll(typeof(ScriptableObject)).Length));
        LogMessage(string.Format(" -Total {0} count: {1}", "MonoBehaviour".PadRight(28,' '), Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour)).Length));
        foreach (var type in m_LoadedObjects.Keys)
        {
            var objList = m_LoadedObjects[type];
            // Sorting descending by size puts the largest rows first.
            objList.Sort(m_SizeComparer);
            LogMessage(string.Format(" -Total {0} size: {1} Total count: {2}", type.PadRight(29,' '), GetTotalSize(objList).PadRight(12,' '), objList.Count));
        }

        foreach (var type in m_LoadedObjects.Keys)
        {
            var objList = m_LoadedObjects[type];
            objList.Sort(m_SizeComparer);
            LogMessage(string.Format("Listing {0}", type).PadRight(80, '-'));
            LogMessage(string.Format(" - Total size: {0} Total count: {1}", GetTotalSize(objList), objList.Count));
            for (var i = 0; i < objList.Count; i++)
            {
                var obj = objList[i];
                var newSize = string.Empty;
                // Dimensions are printed only when both are positive, so non-texture rows get an
                // empty column.
                if (obj.Width > 0 && obj.Heigth > 0)
                {
                    newSize = string.Format("{0}x{1}", obj.Width, obj.Heigth);
                }
                // Negating TypeOf prints count rows as raw numbers and byte rows with scaled
                // units.
                LogMessage(string.Format("   - {0} | {1} | {2} | {3}", obj.Name.PadRight(50, ' '), newSize.PadRight(9, ' '), GetSize(obj.Size, !obj.TypeOf).PadRight(12, ' '),obj.Format));
            }
        }
    }

    /// <summary>
    /// Gets the runtime memory size of the object.
    /// </summary>
    /// <returns>The right size.</returns>
    /// <param name="obj">Object.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    private uint GetRightSize<T>(T obj) where T:UnityEngine.Object
    {
        // Converts the Profiler's per-object byte count to uint.
        return (uint)(Profiler.GetRuntimeMemorySize(obj));
    }

    /// <summary>
    /// Gets the total size in bites
    /// </summary>
    /// <returns>The total size.</returns>
    /// <param name="objectList">Object list.</param>
    private string GetTotalSize(List<LoadedObject> objectList)
    {
        // A single counting row makes the whole total print as a raw number; for example, script
        // rows with counts 4, 2 and 1 give "7".
        uint newSize = 0;
        bool typeOf = false;
        for(int i = 0; i < objectList.Count; ++i)
        {
            newSize += objectList[i].Size;
            if(objectList[i].TypeOf){
                typeOf = true;
            }
        }
        return GetSize(newSize,!typeOf);
    }

    /// <summary>
    /// Logs the message.
    /// </summary>
    /// <param name="message">Message.</param>
    private void LogMessage(string message)
    {
        if(SaveToFile){
            m_StringBuilder.AppendLine(message);
        }
    }

    /// <summary>
    /// Saves the file.
    /// </summary>
    private void SaveFile()
    {
		// The file name carries a timestamp to the minute, so two runs in the same minute produce
		// the same name; the loop below resolves that.
		string DateText = string.Format("{0:dd.MM.yyyy-HH.mm}", DateTime.Now);
        var versionInfo = BuildInfo.Version;
        var revision = versionInfo.Revision;
		string path = string.Format("{0}/LogResources/ResAn_{1}_r{2}_{3}", Application.persistentDataPath, Application.loadedLevelName, revision, DateText);
		string file = path + ".txt";

        // On a name clash the first retry is path~2.txt, then path~3.txt, until an unused name is
        // found.
        int counter = 1;
        while(File.Exists(file)){
            ++counter;
            file = path + "~" + counter + ".txt";
        }

        var dirInfo = Path.GetDirectoryName(file);
        // Creates the LogResources folder on first use; otherwise opening the StreamWriter on that
        // path would throw.
        if(!string.Equals(dirInfo, string.Empty) && !Directory.Exists(dirInfo)){
            Directory.CreateDirectory(dirInfo);
        }

		// The false argument means overwrite rather than append; because the name is unused, the
		// file is created.
		using (StreamWriter sw = new StreamWriter(file, false))
		{
			sw.Write(m_StringBuilder.ToString());
		}
    }

    /// <summary>
    /// Gets the size in MB GB.
    /// </summary>
    /// <returns>The formatted size.</returns>
    /// <param name="sizeInBytes">Size in bytes.</param>
    /// <param name="enabled">Whether to format the size with units.</param>
    private string GetSize(uint sizeInBytes, bool enabled = true)
    {
        // When enabled is false the raw number is returned unchanged; this is used for instance
        // counts.
        var result = sizeInBytes.ToString();
        if (enabled == true)
        {
            var size = Convert.ToDouble(sizeInBytes);
            int nType = 0;
            // Divides by 1024 until the value is no longer above 1024, counting the steps to
            // choose the unit: 1536 gives 1.50 KB, 3145728 gives 3.00 MB, and exactly 1024 stays
            // 1024.00 B.
            while (size > 1024)
            {
                size /= 1024;
                ++nType;
            }

            switch (nType)
            {
                case 0:
                    result = string.Format("{0:0.00} B", size);
                    break;
                case 1:
                    result = string.Format("{0:0.00} KB", size);
                    break;
                case 2:
                    result = string.Format("{0:0.00} MB", size);
                    break;
                case 3:
                    result = string.Format("{0:0.00} GB", size);
                    break;
                default:
                    result = string.Format("{0:0.00} N/A size", size);
                    break;
            }
        }

        return result;
    }
}

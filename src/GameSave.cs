/*
 * Stores the game's settings, shop and DLC bookkeeping, and each model's save slots and photos.
 * Single values and JSON-encoded lists go through one PlayerPrefsCrypto instance, and most setters
 * call Write so the change is saved at once. Each model has DictionaryFile data under the relative
 * path Models/<name>/, which holds numbered save slots plus "current", "last" and "buildNum" keys.
 * Slot thumbnails and photos are image files under Application.persistentDataPath. The static
 * constructor runs before any member is used and migrates older stored data first. The model save,
 * load and delete methods read Tutorial.Instance, so it must exist when they are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using Debug = UnityEngine.Debug;
using UnityEngine;
using LitJson;

//! handles saving data.
//
// All saved data is stored in PlayerPrefs except for the saved models, which are in DictionaryFiles
public static class GameSave
{
  /// <summary>
  /// Layout number of the stored data; the static constructor compares the "Version" key against
  /// it.
  /// </summary>
  private const int VERSION = 2;
  static PlayerPrefsCrypto m_PlayerPrefsCrypto = new PlayerPrefsCrypto();
  /// <summary>
  /// Because this property is named PlayerPrefs, every PlayerPrefs.X call in this class goes to the
  /// m_PlayerPrefsCrypto instance and not to UnityEngine.PlayerPrefs.
  /// </summary>
  static PlayerPrefsCrypto PlayerPrefs { get { return m_PlayerPrefsCrypto; } }
  static IAP.Transaction[] m_IAPs = null;
  /// <summary>
  /// On the first read, the deserialized transactions are cached in m_IAPs. Setting IAPTransactions
  /// to a non-null array replaces the cache through the private setter.
  /// </summary>
  public static IAP.Transaction[] IAPs { get { if (m_IAPs == null) m_IAPs = IAPTransactions; return m_IAPs; } private set { m_IAPs = value; } }
  static int m_dlcVersion = 0;
  /// <summary>
  /// Only values above zero are cached, so while the stored DLC version is 0 every read goes back
  /// to the "DLCVersion" key. The DLCVersion setter refreshes the cache in the same assignment.
  /// </summary>
  public static int dlcVersion { get { if (m_dlcVersion <= 0) m_dlcVersion = DLCVersion; return m_dlcVersion; } private set { m_dlcVersion = value; } }
  static string m_LastOffer = null;
  /// <summary>
  /// A null m_LastOffer means not loaded yet. The LastOfferNotification setter refreshes it while
  /// storing.
  /// </summary>
  public static string LastOffer { get { if (m_LastOffer == null) m_LastOffer = LastOfferNotification; return m_LastOffer; } private set { m_LastOffer = value; } }

  /// <summary>
  /// The stored version is read here, defaulting to 1, so Migrate runs only while the stored
  /// version is older than VERSION and then stores VERSION.
  /// </summary>
  static GameSave()
  {
    int version = PlayerPrefs.GetInt("Version", 1);

    if (version < VERSION)
    {
      if (Migrate(version, VERSION))
      {
        PlayerPrefs.SetInt("Version", VERSION);
        PlayerPrefs.Save();
      }
    }
  }

  //! sound on/off
  public static bool SoundEnabled
  {
    // Booleans are stored as ints, and any nonzero value reads as true. The default of 1 turns
    // sound on when nothing is stored.
    get { return PlayerPrefs.GetInt("SoundEnabled", (int)1) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("SoundEnabled", value ? 1 : 0); Write(); }
  }

  //! music on/off
  public static bool MusicEnabled
  {
    get { return PlayerPrefs.GetInt("MusicEnabled", (int)1) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("MusicEnabled", value ? 1 : 0); Write(); }
  }

  //! sound volume
  public static float VolumeSound
  {
    // Returns -1 until a volume has been stored, so callers can tell an unset volume from a saved
    // one.
    get { return PlayerPrefs.GetFloat("VolumeSound", -1f); }
    set { PlayerPrefs.SetFloat("VolumeSound", value); Write(); }
  }

  //! music volume
  public static float VolumeMusic
  {
    get { return PlayerPrefs.GetFloat("VolumeMusic", -1f); }
    set { PlayerPrefs.SetFloat("VolumeMusic", value); Write(); }
  }

  //! invert axiz x in 3d view
  public static bool InvertAxisX
  {
    get { return PlayerPrefs.GetInt("InvertAxisX", 0) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("InvertAxisX", value ? 1 : 0); Write(); }
  }

  //! invert axiz y in 3d view
  public static bool InvertAxisY
  {
    // Y defaults to inverted (1), while X defaults to not inverted (0).
    get { return PlayerPrefs.GetInt("InvertAxisY", 1) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("InvertAxisY", value ? 1 : 0); Write(); }
  }

  //! sensitivity on axis X in 3d view
  public static float SensitivityX
  {
    // Like the volumes, this returns -1 until a sensitivity has been stored.
    get { return PlayerPrefs.GetFloat("SensitivityX", -1f); }
    set { PlayerPrefs.SetFloat("SensitivityX", value); Write(); }
  }

  //! sensitivity on axis Y in 3d view
  public static float SensitivityY
  {
    get { return PlayerPrefs.GetFloat("SensitivityY", -1f); }
    set { PlayerPrefs.SetFloat("SensitivityY", value); Write(); }
  }

  public static bool ShowWhiteGhosts
  {
    get { return PlayerPrefs.GetInt("ShowWhiteGhosts", (int)1) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("ShowWhiteGhosts", value ? 1 : 0); Write(); }
  }

  public static bool ShowRedGhosts
  { 
    get { return PlayerPrefs.GetInt("ShowRedGhosts", (int)1) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("ShowRedGhosts", value ? 1 : 0); Write(); }
  }

  //! player play time
  public static float TimeSinceFirstRun
  {
    get { return PlayerPrefs.GetFloat("TimeSinceFirstRun", 0f); }
    set { PlayerPrefs.SetFloat("TimeSinceFirstRun", value); GameSave.Write(); }
  }

  //! ad time
  public static string NextAdTime
  {
    get { return PlayerPrefs.GetString("NextAdTime", string.Empty); }
    set { PlayerPrefs.SetString("NextAdTime", value); GameSave.Write(); }
  }

  public static long ProductIndexVersion
  {
    // The long round-trips through its decimal string, and long.Parse throws on anything else.
    // Migrate turns a version-1 JSON value under this key into the bare number that this getter
    // parses.
    get { return long.Parse(PlayerPrefs.GetString("ProductIndexVersion", "0")); }
    set { PlayerPrefs.SetString("ProductIndexVersion", value.ToString()); Write(); }
  }

  //! version of the DLC data
  public static int DLCVersion
  {
    // The getter is private; outside code reads the cached dlcVersion instead, and this setter
    // writes both the key and the cache.
    private get { return PlayerPrefs.GetInt("DLCVersion", 0); }
    set { PlayerPrefs.SetInt("DLCVersion", m_dlcVersion = value); Write(); }
  }

  //! date of last DLC check
  public static long LastDlcCheckTime
  {
    get
    {
      int hi = PlayerPrefs.GetInt("LastDlcCheckTimeHI", 0);
      int lo = PlayerPrefs.GetInt("LastDlcCheckTimeLO", 0);
      // Casting lo through uint keeps its bits unsigned. With hi = 1 and lo = -1 (stored for
      // 0xFFFFFFFF), the result is 4294967296 + 4294967295 = 8589934591, not 4294967295.
      return ((long)hi << 32) + (long)(uint)lo;
    }
    set
    {
      // The value is split into two 32-bit ints because only int slots are used. For 0x100000005,
      // the high half is 1 and the low half is 5.
      int hi = (int)((ulong)value >> 32);
      int lo = (int)((ulong)value & 0xFFFFFFFF);

      PlayerPrefs.SetInt("LastDlcCheckTimeHI", hi);
      PlayerPrefs.SetInt("LastDlcCheckTimeLO", lo);
    }
  }

  //! return name of the last model loaded
  public static string CurrentModel
  {
    // When nothing is stored, this falls back to the tutorial's start model, or to an empty string
    // if there is no Tutorial instance.
    get { return PlayerPrefs.GetString("CurrentModel", Tutorial.Instance != null ? Tutorial.Instance.startModel : string.Empty); }
    set { PlayerPrefs.SetString("CurrentModel", value); Write(); }
  }

  //! AnyModelWasBuiltEver flag
  public static bool AnyModelWasBuiltEver
  {
    get { return PlayerPrefs.GetInt("AnyModelWasBuiltEver", 0) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("AnyModelWasBuiltEver", value ? 1 : 0); Write(); }
  }

  public static bool AutomaticLogInDisabled
  {
    get { return PlayerPrefs.GetInt("AutomaticLogInDisabled", (int)0) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("AutomaticLogInDisabled", value ? 1 : 0); Write(); }
  }

  public static string TutorialProgress
  {
    // Defaults to the name of the Start progress value, so a fresh install begins the tutorial
    // from its start.
    get { return PlayerPrefs.GetString("TutorialProgress", Tutorial.E_Progress.Start.ToString()); }
    set { PlayerPrefs.SetString("TutorialProgress", value); Write(); }
  }

  public static int Language
  {
    get { return PlayerPrefs.GetInt("OptionsLanguage", 0); }
    set { PlayerPrefs.SetInt("OptionsLanguage", value); GameSave.Write(); }
  }

  public static int AmazonVersion
  {
    get { return PlayerPrefs.GetInt("AmazonVersion", 8); }
    set { PlayerPrefs.SetInt("AmazonVersion", value); Write(); }
  }

  public static IAPReceipt IAPReceipt
  {
    // The "{}" default deserializes into an IAPReceipt whose constructor leaves it with no
    // purchases and an empty signature.
    get { return JsonMapper.ToObject<IAPReceipt>(PlayerPrefs.GetString("IAPReceipt", "{}")); }
    set { PlayerPrefs.SetString("IAPReceipt", value != null ? JsonMapper.ToJson(value) : "{}"); }
  }

  public static IAP.Transaction[] IAPTransactions
  {
    private get { return JsonMapper.ToObject<IAP.Transaction[]>(PlayerPrefs.GetString("IAPTransactions", "[]")); }
    // A non-null value also replaces the IAPs cache through the assignment inside the call. Null
    // stores "[]" and leaves the cache as it was.
    set { PlayerPrefs.SetString("IAPTransactions", value != null ? JsonMapper.ToJson(IAPs = value) : "[]"); }
  }

  public static bool ShopBubbleShown
  {
    get { return PlayerPrefs.GetInt("ShopBubbleShown", (int)0) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("ShopBubbleShown", value ? 1 : 0); Write(); }
  }

  public static int ItemsPerPageShop
  {
    get { return PlayerPrefs.GetInt("ItemsPerPageShop", 2); }
    set { PlayerPrefs.SetInt("ItemsPerPageShop", value); GameSave.Write(); }
  }

  public static int ItemsPerPageCollection
  {
    get { return PlayerPrefs.GetInt("ItemsPerPageCollection", 2); }
    set { PlayerPrefs.SetInt("ItemsPerPageCollection", value); GameSave.Write(); }
  }

  public static bool InspirationBubbleShown
  {
    get { return PlayerPrefs.GetInt("InspirationBubbleShown", (int)0) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("InspirationBubbleShown", value ? 1 : 0); Write(); }
  }

  public static bool StickerColorBubbleShown
  {
    get { return PlayerPrefs.GetInt("StickerColorBubbleShown", (int)0) == 0 ? false : true; }
    set { PlayerPrefs.SetInt("StickerColorBubbleShown", value ? 1 : 0); Write(); }
  }

  public static int NewsInSocialClub
  {
    get { return PlayerPrefs.GetInt("NewsInSocialClub", (int)0); }
    set { PlayerPrefs.SetInt("NewsInSocialClub", value); Write(); }
  }

  public static DateTime ContestNotifiedEndDateTime
  {
    get
    {
      // If parsing fails, TryParse leaves DateTime.MinValue. Either way the result is tagged Utc,
      // which matches the setter converting to UTC before formatting.
      string dateTimeString = PlayerPrefs.GetString("ContestNotifiedEndDateTime", "2014-01-01 12:00:00");
      DateTime outDateTime;
      DateTime.TryParse(dateTimeString, out outDateTime);
      return DateTime.SpecifyKind(outDateTime, DateTimeKind.Utc);
    }
    set
    {
      // The fixed "yyyy-MM-dd HH:mm:ss" format drops fractions of a second, so a stored value
      // reads back truncated to whole seconds.
      PlayerPrefs.SetString("ContestNotifiedEndDateTime", value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
      Write();
    }
  }

  public static DateTime ContestNotifiedStartDateTime
  {
    get
    {
      string dateTimeString = PlayerPrefs.GetString("ContestNotifiedStartDateTime", "2014-01-01 12:00:00");
      DateTime outDateTime;
      DateTime.TryParse(dateTimeString, out outDateTime);
      return DateTime.SpecifyKind(outDateTime, DateTimeKind.Utc);
    }
    set
    {
      PlayerPrefs.SetString("ContestNotifiedStartDateTime", value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
      Write();
    }
  }

  public static string LastOfferNotification
  {
    // The getter is private; outside code reads the cached LastOffer, and this setter refreshes
    // that cache.
    private get { return PlayerPrefs.GetString("LastOfferNotification", "mrdPackage"); }
    set { PlayerPrefs.SetString("LastOfferNotification", m_LastOffer = value); Write(); }
  }

  /// <summary>
  /// Every setter that persists immediately goes through here.
  /// </summary>
  public static void Write()
  {
    PlayerPrefs.Save();
  }

  /// <summary>
  /// count is "last" + 1. With no saves, "last" defaults to -1 and count is 0; with "last" at 2,
  /// count is 3 (slots 0 to 2).
  /// </summary>
  public static void GetModelSavesInfo(string modelName, out int current, out int count)
  {
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
    bf.Load();
    current = bf.GetInt("current", 0);
    count = bf.GetInt("last", -1) + 1;
  }

  public static void SetCurrentModelSave(string modelName, int slot)
  {
    // -1 stands for no slot, so nothing changes.
    if (slot == -1)
      return;

    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
    bf.Load();
    int count = bf.GetInt("last", -1);
    bf.SetInt("current", slot);
    // "last" only grows here, so the chosen slot always falls inside the counted range; for
    // example, last 1 and slot 3 give last 3.
    bf.SetInt("last", Mathf.Max(count, slot));
    bf.Save();
  }
  
  public static string LoadModel(string modelName, ref int buildNum)
  {
    return LoadModel(modelName, -1, ref buildNum);
  }

  /// <summary>
  /// The slot is resolved in order: -1 becomes the stored "current", then an unfinished tutorial
  /// overrides any slot with its save slot. A missing slot key returns an empty string, and
  /// buildNum is one value per model, not per slot.
  /// </summary>
  public static string LoadModel(string modelName, int slot, ref int buildNum)
  {
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
    bf.Load();
    if (slot == -1)
      slot = bf.GetInt("current", 0);
    if (!Tutorial.Instance.finished)
      slot = Tutorial.Instance.saveSlot;
    buildNum = bf.GetInt("buildNum", 0);
    return bf.GetString(ConstructModelSlotKey(slot), string.Empty);
  }

  public static void SaveModel(string modelName, string modelData, int buildNum)
  {
    SaveModel(modelName, -1, modelData, buildNum);
  }

  public static void SaveModel(string modelName, int slot, string modelData, int buildNum)
  {
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
    bf.Load();
    // "current" can be -1 after DeleteModel removes the only slot, so the clamp sends the next
    // default save to slot 0.
    if (slot == -1)
      slot = Mathf.Max(bf.GetInt("current", 0), 0);
    int currentCount = bf.GetInt("last", 0);
    if (!Tutorial.Instance.finished)
      slot = Tutorial.Instance.saveSlot;

    bf.SetString(ConstructModelSlotKey(slot), modelData);
    bf.SetInt("current", slot);
    // While the tutorial runs, the slot is written and made current, but "last" is not raised, so
    // GetModelSavesInfo does not count a slot beyond the old range.
    if (Tutorial.Instance.finished)
      bf.SetInt("last", Mathf.Max(currentCount, slot));
    bf.SetInt("buildNum", buildNum);
    bf.Save();
  }

  /// <summary>
  /// Points the tutorial start model's "current" at slot 0 without touching any slot data.
  /// </summary>
  public static void SetFirstSaveModelSlot()
  {
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(Tutorial.Instance.startModel, ".saves"));
    bf.Load();
    bf.SetInt("current", 0);
    bf.Save();
  }

  public static void DeleteModel(string modelName)
  {
    DeleteModel(modelName, -1);
  }

  /// <summary>
  /// Removes a slot and shifts every later slot and thumbnail down by one, so the slots stay
  /// numbered 0 to "last" with no gaps. The tutorial's save slot is the exception and is only
  /// cleared.
  /// </summary>
  public static void DeleteModel(string modelName, int slot)
  {
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
    bf.Load();
    if (slot == -1)
    {
      slot = bf.GetInt("current", 0);
      // A stored "current" of -1 means the model has no saves left, so there is nothing to delete.
      if (slot == -1)
        return;
    }

    int lastSlot = bf.GetInt("last", 0);
    int oldCurrent = bf.GetInt("current", 0);
    int deletedSlot = slot;

    bf.DeleteKey(ConstructModelSlotKey(slot));
    DeleteModelThumb(modelName, slot);

    // For the tutorial save slot, only its key and thumbnail are removed; the other slots,
    // "current" and "last" stay unchanged.
    if (slot != Tutorial.Instance.saveSlot)
    {
      // Example: with last = 3, deleting slot 1 copies save_2 into save_1 and save_3 into save_2,
      // renames thumbnails 2→1 and 3→2, then drops save_3.
      for (; slot < lastSlot; slot++)
      {
        string modelInfo = bf.GetString(ConstructModelSlotKey(slot + 1), string.Empty);
        bf.SetString(ConstructModelSlotKey(slot), modelInfo);
        RenameModelThumb(modelName, slot + 1, slot);
      }
      bf.DeleteKey(ConstructModelSlotKey(lastSlot));

      // Current moves down with the slots after the deleted one, and off a deleted last slot; slot
      // equals lastSlot after the loop, so the deleted slot is kept in deletedSlot.
      if (deletedSlot < oldCurrent || lastSlot <= oldCurrent)
        bf.SetInt("current", Mathf.Max(oldCurrent - 1, -1));
      // The floor of -1 means removing the only slot 0 leaves last = -1, which GetModelSavesInfo
      // reports as a count of 0.
      bf.SetInt("last", Mathf.Max(lastSlot - 1, -1));
    }

    bf.Save();
  }

  // thumb

  public static Texture2D LoadModelThumb(string modelName, int slot)
  {
    // Returns null when the slot has no thumbnail file.
    string filePath = ConstructModelThumbFilePath(modelName, slot);
    if (!File.Exists(filePath))
      return null;
    byte[] bytes = File.ReadAllBytes(filePath);
    // The 4x4 size is a placeholder; LoadImage resizes the texture to the decoded image.
    Texture2D img = new Texture2D(4, 4, TextureFormat.RGB24, false);
    img.LoadImage(bytes);
    img.filterMode = FilterMode.Point;
    img.name = string.Format("save_{0}", slot);
    return img;
  }
  public static void SaveModelThumb(string modelName, int slot, byte[] bytes)
  {
    string filePath = ConstructModelThumbFilePath(modelName, slot);
    string dirPath = Path.GetDirectoryName(filePath);
    if (!Directory.Exists(dirPath))
      Directory.CreateDirectory(dirPath);
    File.WriteAllBytes(filePath, bytes);
  }
  /// <summary>
  /// The target is deleted first because File.Move throws when the destination exists. If the
  /// source is missing, the target is still gone, so the shifted slot ends up with no thumbnail
  /// rather than a stale one.
  /// </summary>
  private static void RenameModelThumb(string modelName, int sourceSlot, int targetSlot)
  {
    string sourceFile = ConstructModelThumbFilePath(modelName, sourceSlot);
    string targetFile = ConstructModelThumbFilePath(modelName, targetSlot);
    string dirPath = Path.GetDirectoryName(sourceFile);
    if (!Directory.Exists(dirPath))
      return;

    if (File.Exists(targetFile))
      File.Delete(targetFile);
    if (!File.Exists(sourceFile))
      return;
    File.Move(sourceFile, targetFile);
  }
  private static void DeleteModelThumb(string modelName, int slot)
  {
    string filePath = ConstructModelThumbFilePath(modelName, slot);
    string dirPath = Path.GetDirectoryName(filePath);
    if (!Directory.Exists(dirPath))
      return;
    if (!File.Exists(filePath))
      return;
    File.Delete(filePath);
  }
  private static string ConstructModelSlotKey(int slot)
  {
    // The same "save_N" form is used for slot keys, thumbnail file names and texture names.
    return string.Format("save_{0}", slot);
  }
  private static string ConstructModelFilePath(string modelName, string file)
  {
    // Builds a path relative to the model's folder; for example, model "car" with ".saves" gives
    // "Models/car/.saves".
    return string.Format("Models/{0}/{1}", modelName, file);
  }
  private static string ConstructAchievementsFilePath(string fileName, string file)
  {
    // Unlike model files, there is no Models/ prefix: "{fileName}/.al".
    return string.Format("{0}/{1}", fileName, file);
  }
  private static string ConstructModelThumbFilePath(string modelName, int slot)
  {
    string modelThumbRelativePath = string.Format("Models/{0}/Saves/save_{1}.png", modelName, slot.ToString());
    // For example, model "car" with slot 2 gives <persistentDataPath>/Models/car/Saves/save_2.png.
    return string.Format("{0}/{1}", Application.persistentDataPath, modelThumbRelativePath);
  }

  //! load photo by guid
  public static Texture2D LoadPhoto(string modelName, string photoGuid)
  {
    return LoadPhoto(modelName, photoGuid, false);
  }
  public static Texture2D LoadPhotoThumbnail(string modelName, string photoGuid)
  {
    return LoadPhoto(modelName, photoGuid, true);
  }
  
  //! save photo by guid
  public static void SavePhoto(string modelName, string photoGuid, Texture2D image)
  {
    byte[] bytes = image.EncodeToPNG();
    SavePhoto(modelName, photoGuid, bytes, false);
  }
	
  public static void SavePhotoThumbnail(string modelName, string photoGuid, Texture2D image, bool isJpeg, int jpegQuality)
  {
    // JPEG bytes are still written under the .png name from ConstructPhotoFilePath; Unity's
    // LoadImage decodes both PNG and JPEG.
    byte[] bytes = isJpeg ? image.EncodeToJPG(jpegQuality) : image.EncodeToPNG();
    SavePhoto(modelName, photoGuid, bytes, true);
  }

  //! delete photo by guid
  public static void DeletePhoto(string modelName, string photoGuid)
  {
    // Removes the full image and its thumbnail independently; either one may be missing.
    string filePath = ConstructPhotoFilePath(modelName, photoGuid, false);
    if (File.Exists(filePath))
      File.Delete(filePath);
    string thumbFilePath = ConstructPhotoFilePath(modelName, photoGuid, true);
    if (File.Exists(thumbFilePath))
      File.Delete(thumbFilePath);
  }

  //! load photo meta data
  public static void LoadPhotoMetas(out string[] names, out string[] data)
  {
    string appDir = string.Format("{0}/{1}", Application.persistentDataPath, "Models/");
    // The folder is made by the first saved model or photo.
    string[] dirs = Directory.Exists(appDir) ? Directory.GetDirectories(appDir) : new string[0];
    // names and data are parallel arrays: entry i holds a model's folder name and its photo
    // metadata.
    names = new string[dirs.Length];
    data = new string[dirs.Length];

    for (int i = 0; i < dirs.Length; i++)
    {
      string dir = dirs[i];
      // The model name is the last path segment of the directory.
      string modelName = dir.Substring(dir.LastIndexOf('/') + 1);
      names[i] = modelName;
      // A model folder without .photos data yields "{}".
      data[i] = LoadPhotoMeta(modelName);
    }
  }

  public static string LoadPhotoMeta(string modelName)
  {
    // Photo metadata is a single string kept under the "data" key of the model's ".photos" file.
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".photos"));
    bf.Load();
    return bf.GetString("data", "{}");
  }

  public static void SavePhotoMeta(string modelName, string metaData)
  {
    DictionaryFile bf = new DictionaryFile(ConstructModelFilePath(modelName, ".photos"));
    bf.Load();
    bf.SetString("data", metaData);
    bf.Save();
  }

  public static string LoadAchievementsMeta(string fileName)
  {
    // Achievement metadata uses the same "data" key and "{}" default as photo metadata, but in a
    // ".al" file.
    DictionaryFile bf = new DictionaryFile(ConstructAchievementsFilePath(fileName, ".al"));
    bf.Load();
    return bf.GetString("data", "{}");
  }

  public static void SaveAchievementsMeta(string fileName, string metaData)
  {
    DictionaryFile bf = new DictionaryFile(ConstructAchievementsFilePath(fileName, ".al"));
    bf.Load();
    bf.SetString("data", metaData);
    bf.Save();
  }

  /// <summary>
  /// A missing file gives an empty byte array, so this still returns a new texture rather than
  /// null, unlike LoadModelThumb.
  /// </summary>
  static Texture2D LoadPhoto(string modelName, string photoGuid, bool thumb)
  {
    Texture2D phototex = null;
  
    // load image from disk
    string filePath = ConstructPhotoFilePath(modelName, photoGuid, thumb);
		Plugin_Miririo.filepath = filePath;
    byte[] bytes = File.Exists(filePath) ? File.ReadAllBytes(filePath) : new byte[0];
    phototex = new Texture2D(4, 4, TextureFormat.RGB24, false);
    phototex.LoadImage(bytes);    
    phototex.filterMode = FilterMode.Point;
    // The name is "thumb-<guid>" or "image-<guid>", depending on which file was read.
    phototex.name = string.Format("{0}-{1}", thumb ? "thumb" : "image", photoGuid);
  
    System.GC.Collect();
    return phototex;
  }

  static void SavePhoto(string modelName, string photoGuid, byte[] bytes, bool thumb)
  {
    // save image to disk
    string filePath = ConstructPhotoFilePath(modelName, photoGuid, thumb);
    // Creating the folder lets the first photo of a model be saved. It also creates the Models/
    // folders that LoadPhotoMetas scans.
    string dirPath = Path.GetDirectoryName(filePath);
    if (!Directory.Exists(dirPath))
      Directory.CreateDirectory(dirPath);
    File.WriteAllBytes(filePath, bytes);
  }

  static string ConstructPhotoFilePath(string modelName, string file, bool thumb)
  {
    // For example, model "car" with guid g gives Models/car/Photos/g.png, or
    // Models/car/Photos/Thumbs/g.png for the thumbnail.
    string modelThumbRelativePath = string.Format("Models/{0}/Photos/{1}{2}.png", modelName, thumb ? "Thumbs/" : string.Empty, file);
    return string.Format("{0}/{1}", Application.persistentDataPath, modelThumbRelativePath);
  }

  public static void SaveProductIndex(ProductIndex pi)
  {
    // Each of the four lists goes under its own key; LoadProductIndex reads them back with the
    // same names.
    PlayerPrefs.SetString("ProductIndex.BargainInfo", pi.BargainInfoToJson());
    PlayerPrefs.SetString("ProductIndex.ModelInfo", pi.ModelInfoToJson());
    PlayerPrefs.SetString("ProductIndex.PaintInfo", pi.PaintInfoToJson());
    PlayerPrefs.SetString("ProductIndex.StickerInfo", pi.StickerInfoToJson());
    Write();
  }

  public static bool LoadProductIndex(ProductIndex pi)
  {
    // Any one key counts as a stored index. All four lists are then cleared and only the stored
    // ones are refilled. With no key present, false is returned and pi is left untouched.
    if (PlayerPrefs.HasKey("ProductIndex.BargainInfo") ||
      PlayerPrefs.HasKey("ProductIndex.ModelInfo") ||
      PlayerPrefs.HasKey("ProductIndex.PaintInfo") ||
      PlayerPrefs.HasKey("ProductIndex.StickerInfo"))
    {
      pi.bargainInfo.Clear();
      pi.modelInfo.Clear();
      pi.paintInfo.Clear();
      pi.stickerInfo.Clear();

      // A null default is passed so that a null result can be treated as "this list is absent".
      string bargainInfo = PlayerPrefs.GetString("ProductIndex.BargainInfo", null);
      string modelInfo = PlayerPrefs.GetString("ProductIndex.ModelInfo", null);
      string paintInfo = PlayerPrefs.GetString("ProductIndex.PaintInfo", null);
      string stickerInfo = PlayerPrefs.GetString("ProductIndex.StickerInfo", null);

      if (bargainInfo != null)
        pi.bargainInfo.AddRange(JsonMapper.ToObject<List<BargainInfo>>(bargainInfo));
      if (modelInfo != null)
        pi.modelInfo.AddRange(JsonMapper.ToObject<List<ModelInfo>>(modelInfo));
      if (paintInfo != null)
        pi.paintInfo.AddRange(JsonMapper.ToObject<List<PaintInfo>>(paintInfo));
      if (stickerInfo != null)
        pi.stickerInfo.AddRange(JsonMapper.ToObject<List<StickerInfo>>(stickerInfo));

      return true;
    }

    return false;
  }

  public static void LoadProductFlagsAndCacheStatus(List<ProductDlc> products)
  {
    // Starting with empty maps means a missing or empty JSON string yields no statuses and no
    // cached versions.
    Dictionary<string, ProductDlc.E_NewStatus> statuses = new Dictionary<string, ProductDlc.E_NewStatus>();
    Dictionary<string, int> cachedVersions = new Dictionary<string, int>();

    string statusesJson = PlayerPrefs.GetString("ProductIndex.NewStatuses", null);
    if (!string.IsNullOrEmpty(statusesJson))
      statuses = JsonMapper.ToObject<Dictionary<string, ProductDlc.E_NewStatus>>(statusesJson);

    string cachedVersionsJson = PlayerPrefs.GetString("ProductDLCs.CachedVersions", null);
    if (!string.IsNullOrEmpty(cachedVersionsJson))
      cachedVersions = JsonMapper.ToObject<Dictionary<string, int>>(cachedVersionsJson);

    for (int i = 0; i < products.Count; i++)
    {
      // NewStatus is reset first, so a saved status replaces the old one. A product with no saved
      // status that is Visible is marked NewInCollection; an invisible one stays None.
      products[i].NewStatus = ProductDlc.E_NewStatus.None;
      if (statuses.ContainsKey(products[i].ProductInfo.ProductId))
        products[i].NewStatus |= statuses[products[i].ProductInfo.ProductId];
      else if (products[i].ProductInfo.Visible)
        products[i].NewStatus |= ProductDlc.E_NewStatus.NewInCollection;

      // -1 stands for "no cached version", the same value GetProductCachedVersion returns.
      int version = -1;
      if (cachedVersions.ContainsKey(products[i].ProductInfo.ProductId))
        version = cachedVersions[products[i].ProductInfo.ProductId];
      products[i].dlcPackage.cachedVersion = version;
    }
  }

  public static void SaveNewStatuses(List<ProductDlc> products)
  {
    Dictionary<string, ProductDlc.E_NewStatus> statuses = new Dictionary<string, ProductDlc.E_NewStatus>();

    // The map is rebuilt only from this list, so saved statuses of products not in it are dropped.
    // For duplicate ids, the later product wins.
    for (int i = 0; i < products.Count; i++)
      statuses[products[i].ProductInfo.ProductId] = products[i].NewStatus;

    PlayerPrefs.SetString("ProductIndex.NewStatuses", JsonMapper.ToJson(statuses));
    Write();
  }

  public static void ClearNewStatuses()
  {
    PlayerPrefs.DeleteKey("ProductIndex.NewStatuses");
    Write();
  }

  public static void SetProductCachedVersion(string productId, int cachedVersion)
  {
    Dictionary<string, int> cachedVersions = new Dictionary<string, int>();
    string cachedVersionsJson = PlayerPrefs.GetString("ProductDLCs.CachedVersions", null);
    if (!string.IsNullOrEmpty(cachedVersionsJson))
      cachedVersions = JsonMapper.ToObject<Dictionary<string, int>>(cachedVersionsJson);

    // A negative version removes the entry, so later reads return -1 for that product.
    if (cachedVersion >= 0)
      cachedVersions[productId] = cachedVersion;
    else
      cachedVersions.Remove(productId);
    PlayerPrefs.SetString("ProductDLCs.CachedVersions", JsonMapper.ToJson(cachedVersions));
    Write();
  }

  public static int GetProductCachedVersion(string productId)
  {
    Dictionary<string, int> cachedVersions = new Dictionary<string, int>();

    string cachedVersionsJson = PlayerPrefs.GetString("ProductDLCs.CachedVersions", null);
    if (!string.IsNullOrEmpty(cachedVersionsJson))
      cachedVersions = JsonMapper.ToObject<Dictionary<string, int>>(cachedVersionsJson);

    // Returns -1 when no version is cached for the product or nothing is stored at all.
    int version = -1;
    if (cachedVersions.ContainsKey(productId))
      version = cachedVersions[productId];
    return version;
  }

  public static void ClearCachedVersions()
  {
    PlayerPrefs.DeleteKey("ProductDLCs.CachedVersions");
    Write();
  }

  /// <summary>
  /// Only version 1 is handled. The method always returns true, so the constructor stamps VERSION
  /// for any older stored version.
  /// </summary>
  static bool Migrate(int currentVersion, int desiredVersion)
  {
    if (currentVersion == 1)
    {
      // The IAPs getter reads and caches the stored transactions, then the setter writes them back
      // as JSON. A null array becomes an empty one.
      IAP.Transaction[] transactions = IAPs;
      if (transactions == null)
        transactions = new IAP.Transaction[0]; 
      IAPTransactions = transactions;

      string productIndexVersion = PlayerPrefs.GetString("ProductIndexVersion", string.Empty);
      if (!string.IsNullOrEmpty(productIndexVersion))
      {
        JsonData jsonData = null;
        // Malformed JSON is caught and handled like JSON without "m_Version": the key is deleted.
        try { jsonData = JsonMapper.ToObject(productIndexVersion); } catch (JsonException) { jsonData = null; }
        
        if (jsonData != null && jsonData.HasValue("m_Version"))
        {
          // The embedded version is stored both as the plain-number string that
          // ProductIndexVersion parses and as the int DLC version.
          PlayerPrefs.SetString("ProductIndexVersion", jsonData["m_Version"].ToString());
          PlayerPrefs.SetInt("DLCVersion", (int)jsonData["m_Version"]);
        }
        else PlayerPrefs.DeleteKey("ProductIndexVersion");
      }

      currentVersion = VERSION; // r2
    }

    return true;
  }

  public static int AchievedStars
  {
    get { return PlayerPrefs.GetInt("AchievedStars", 0); }
    set { PlayerPrefs.SetInt("AchievedStars", value); Write(); }
  }
  public static int TotalStars
  {
    get { return PlayerPrefs.GetInt("TotalStars", 0); }
    set { PlayerPrefs.SetInt("TotalStars", value); Write(); }
  }

  public static string[] CompletedExperdModels
  {
    // Both arrays are kept as JSON strings with "[]" for empty or null. These setters do not call
    // Write.
    get { return JsonMapper.ToObject<string[]>(PlayerPrefs.GetString("CompletedExperdModels", "[]")); }
    set { PlayerPrefs.SetString("CompletedExperdModels", value != null ? JsonMapper.ToJson(value) : "[]"); }
  }
  public static string[] UnlockedModels
  {
    get { return JsonMapper.ToObject<string[]>(PlayerPrefs.GetString("UnlockedModels", "[]")); }
    set { PlayerPrefs.SetString("UnlockedModels", value != null ? JsonMapper.ToJson(value) : "[]"); }
  }

  //! cloud timestamp
  public static string CloudTimestamp
  {
    // With nothing stored, this returns the default DateTime as a fixed-width 18-digit string.
    // Strings in this format sort in time order.
    get { return PlayerPrefs.GetString("CloudTimestamp", new DateTime().ToString("yyyyMMddHHmmssffff")); }
    set { PlayerPrefs.SetString("CloudTimestamp", value); Write(); }
  }

  //! local timestamp
  public static string LocalTimestamp
  {
    get { return PlayerPrefs.GetString("LocalTimestamp", new DateTime().ToString("yyyyMMddHHmmssffff")); }
    set { PlayerPrefs.SetString("LocalTimestamp", value); Write(); }
  }
}

/// <summary>
/// The parameterless constructors let JsonMapper build these objects. Its defaults mean a "{}"
/// receipt has an empty Purchases array and an empty Signature rather than nulls.
/// </summary>
public class IAPReceipt
{
  public Purchase[] Purchases { get; set; }
  public string Signature { get; set; }

  public IAPReceipt()
  {
    Purchases = new Purchase[0];
    Signature = string.Empty;
  }

  /// <summary>
  /// One purchase entry: a transaction id and the product ids it covers, filled in by JsonMapper.
  /// </summary>
  public class Purchase
  {
    public string TransactionId { get; set; }
    public string[] ProductIds { get; set; }

    public Purchase()
    {
    }
  }
}

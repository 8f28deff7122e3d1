using UnityEngine;

// Gives the text asset (in the form TextDatabaseUtility.ProcessTextAsset reads) for a platform and language.
public delegate TextAsset TextDatabaseAssetDelegate(RuntimePlatform platform, GameLanguage language);

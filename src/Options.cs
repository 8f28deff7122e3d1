/*
 * Holds the user settings as a scene component. Awake publishes it as Instance and copies every
 * value from GameSave, Save writes them back and calls GameSave.Write, and OnDestroy saves before
 * clearing Instance. Components such as the jukebox subscribe to OptionsChanged. Nothing in this
 * class invokes that delegate, so the code that changes settings has to raise it.
 */
using UnityEngine;

[System.Serializable]
public class Options : MonoBehaviour
{
    [System.Serializable]
    public class Camera_Settings
    {
        public bool InvertAxisX;
        public bool InvertAxisY = true;

        public float SensitivityX = 0.4f;
        public float SensitivityY = 0.4f;

        public float SlowDownX = 7f;
        public float SlowDownY = 7f;
    }

    public delegate void OptionsChangedDelegate(Options options);

    public const float MIN_CAMERA_SENSITIVITY = 0.05f; //!< Ne pas descendre en dessous de cette valeur pour éviter toute déconvenue.

    public AmazonPartnerSettings.NationalVersion AmazonVersion = AmazonPartnerSettings.NationalVersion._Last;

    // The saved language Unknown stands for the device's language.
    public enum E_Language { AsDevice = GameLanguage.Unknown }

    public GameLanguage SelectedLanguage;

    public OptionsChangedDelegate OptionsChanged;

    public bool ShowWhiteGhosts = true;
    public bool ShowRedGhosts = true;

    public bool EnableSound = true;
    public bool EnableMusic = true;
    /// <summary>
    /// This field keeps the chosen level even while sound is disabled. VolumeSound reads 0 in that
    /// case, but Save stores this raw value.
    /// </summary>
    public float m_VolumeSound = 1.0f;
    public float VolumeMusic = 0.7f;

    public Camera_Settings CameraSettings = new Camera_Settings();

    public static Options Instance { get; private set; }

    public float VolumeSound
    {
        get { return EnableSound ? m_VolumeSound : 0f; }
        set { m_VolumeSound = value; }
    }

    void Awake()
    {
        Instance = this;

        ShowWhiteGhosts = GameSave.ShowWhiteGhosts;
        ShowRedGhosts = GameSave.ShowRedGhosts;

        EnableSound = GameSave.SoundEnabled;
        EnableMusic = GameSave.MusicEnabled;

        // A negative saved volume is ignored, leaving the field's default of 1.0 for sound or 0.7
        // for music.
        if (GameSave.VolumeSound >= 0.0f)
            VolumeSound = GameSave.VolumeSound;

        if (GameSave.VolumeMusic >= 0.0f)
            VolumeMusic = GameSave.VolumeMusic;

        CameraSettings.InvertAxisX = GameSave.InvertAxisX;
        CameraSettings.InvertAxisY = GameSave.InvertAxisY;

        // A saved sensitivity below MIN_CAMERA_SENSITIVITY is ignored, which keeps the default of
        // 0.4.
        if (GameSave.SensitivityX >= Options.MIN_CAMERA_SENSITIVITY)
            CameraSettings.SensitivityX = GameSave.SensitivityX;

        if (GameSave.SensitivityY >= Options.MIN_CAMERA_SENSITIVITY)
            CameraSettings.SensitivityY = GameSave.SensitivityY;

        // The stored integers are cast to the enums without a range check.
        SelectedLanguage = (GameLanguage)GameSave.Language;
        AmazonVersion = (AmazonPartnerSettings.NationalVersion)GameSave.AmazonVersion;
    }

    void OnDestroy()
    {
        Save();
        Instance = null;
    }

    public void Save()
    {
        GameSave.ShowWhiteGhosts = ShowWhiteGhosts;
        GameSave.ShowRedGhosts = ShowRedGhosts;

        GameSave.SoundEnabled = EnableSound;
        GameSave.MusicEnabled = EnableMusic;

        // The raw level is saved rather than VolumeSound, so turning sound off does not persist a
        // volume of 0.
        GameSave.VolumeSound = m_VolumeSound;
        GameSave.VolumeMusic = VolumeMusic;

        GameSave.InvertAxisX = CameraSettings.InvertAxisX;
        GameSave.InvertAxisY = CameraSettings.InvertAxisY;

        GameSave.SensitivityX = CameraSettings.SensitivityX;
        GameSave.SensitivityY = CameraSettings.SensitivityY;

        GameSave.Language = (int)SelectedLanguage;
        GameSave.AmazonVersion = (int)AmazonVersion;

        GameSave.Write();
    }
}

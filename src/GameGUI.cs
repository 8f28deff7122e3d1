/*
 * Holds GUI settings for the scene: serialized icon, text and colour sets for the game-screen
 * buttons, plus static DPI helpers. The helpers scale pixel sizes authored for 160 dpi to the
 * current screen. Awake publishes the component as Instance and fetches the ChooseModel on the
 * same GameObject; OnDestroy clears Instance. The button sizes are properties, so they are
 * recomputed from Screen.dpi on every read.
 */
using UnityEngine;

public class GameGui : MonoBehaviour
{
    #region Types
    [System.Serializable]
    public class GameScreenButtons
    {
        public Texture PutBackEnabledIcon;
        public Texture PutBackDisabledIcon;
        public string PutBackText;

        public Texture ManualEnabledIcon;
        public string ManualText;

        public Texture AssembleIcon;
        public string AssembleText;

        public Texture CrossSectionIcon;
        public string CrossSectionText;

        public Texture ChooseModelIcon;
        public string ChooseModelText;

        public Texture MusicEnabledIcon;
        public Texture MusicDisabledIcon;
        public string MusicEnabledText;
        public string MusicDisabledText;

        public Texture2D InventoryBackground;

        public Texture PlayAnimIcon;
        public Texture StopAnimIcon;
        public Texture TapPointIcon;
    }

    [System.Serializable]
    public class ColorSetup
    {
        public Color ButtonTextEnabled;
        public Color ButtonTextDisabled;
        public Color ButtonTextActive = new Color(1.0f, 0.5f, 0f, 1f);
    }

    #endregion
    #region Public
    public const float dpi_base = 160;

    public const float font_size_base = 13;

    public GameScreenButtons GameButtonSetup;

    public ColorSetup Colors;

    public static GameGui Instance { get; private set; }

    /// <summary>
    /// When Screen.dpi reports 0 or less, the base is used, which makes dpi_ratio exactly 1.
    /// </summary>
    public static float dpi { get { return Screen.dpi > 0 ? Screen.dpi : dpi_base; } }

    public static float dpi_ratio { get { return dpi / dpi_base; } }

    /// <summary>
    /// At 320 dpi the ratio is 2, so the button width is 256 and its height is 140.
    /// </summary>
    public static float btnWidth { get { return ToDpi(128); } }
    public static float btnHeight { get { return ToDpi(70); } }
    public static float btnSpacingV { get { return ToDpi(5); } }
    public static float btnSpacingH { get { return ToDpi(10); } }

    public ChooseModel ChooseModel { get; private set; }

    #endregion
    #region Private || Protected
    private GUIStyle btnStyle;
    private GUIContent btnContent;

    private Model model { get { return Game.Instance.Model; } }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        Instance = this;
        // This is null when the GameObject carries no ChooseModel component.
        ChooseModel = GetComponent<ChooseModel>();
    }

    void OnDestroy()
    {
        Instance = null;
    }
    #endregion

    /// <summary>
    /// For example, ToDpi(10) at 240 dpi returns 10 * 1.5 = 15.
    /// </summary>
    public static float ToDpi(float value)
    {
        return value * dpi_ratio;
    }
}

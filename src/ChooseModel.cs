/*
 * Draws a menu of buttons, one per available model, with Unity's immediate-mode GUI. The menu
 * marks the active model and lets the user start downloads for models not yet present. Start waits
 * two frames, then anchors the menu at the bottom right of the screen and collects the model list
 * from the root transform; SetMenuBaseRect can move the anchor later. OnGUI runs for every GUI
 * event, builds the button style once, and draws buttons only while MenuShown is set through Show,
 * Toggle or DelayedShow. Buttons fill the space above the anchor from the top down, and extra
 * columns open to its left.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ChooseModel : MonoBehaviour
{
    #region Public

    public bool isShown { get { return MenuShown; } }

    #endregion

    #region Private || Protected
    private float btnWidth { get { return GameGui.btnWidth; } }
    private float btnHeightSmall { get { return GameGui.ToDpi(30); } }
    private float btnHeight { get { return GameGui.btnHeight; } }
    private float btnSpacingV { get { return GameGui.btnSpacingV; } }
    private float btnSpacingH { get { return GameGui.btnSpacingH; } }

    private List<ProductBase> Models;
    private bool MenuShown;
    private Rect menuBaseRect;
    private GUIStyle btnStyle;
    #endregion
    #region MonoBehaviour
    void Awake()
    {
    }

    /// <summary>
    /// Start is a coroutine, so Models stays null and the anchor stays empty until both
    /// end-of-frame waits have passed. ShowModelMenu reads Models only while the menu is shown.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // The anchor is one button wide. Its right edge is inset by the horizontal spacing, and
        // its top sits two button heights plus one vertical spacing above the bottom of the
        // screen.
        menuBaseRect = new Rect(Screen.width - btnSpacingH - btnWidth,
            Screen.height - btnHeight * 2f - btnSpacingV * 1f, btnWidth, btnHeight);

        Models = TelrotroUtils.GetAvailableModels(transform.root);
    }

    void OnGUI()
    {
        InitGUI();
        ShowModelMenu();
    }
    #endregion

    #region Public

    public void Toggle()
    {
        Show(!isShown);
    }

    public void Show(bool show)
    {
        MenuShown = show;
    }

    /// <summary>
    /// Each call starts its own coroutine, so several pending calls are applied in the order their
    /// delays expire.
    /// </summary>
    public void DelayedShow(bool show, float delay)
    {
        StartCoroutine(_DelayedShow(show, delay));
    }

    /// <summary>
    /// The width is doubled, so every model button spans twice the given width. The x and y values
    /// are kept as the point that columns hang from.
    /// </summary>
    public void SetMenuBaseRect(Rect rect)
    {
        menuBaseRect = rect;
        menuBaseRect.width *= 2f;
    }

    #endregion

    #region Private

    private IEnumerator _DelayedShow(bool show, float delay)
    {
        yield return new WaitForSeconds(delay);

        Show(show);
    }

    private void InitGUI()
    {
        // The style is built once, on the first GUI event, because GUI.skin can only be read
        // inside OnGUI. The font is 11 scaled by DPI and rounded by the +0.5 truncation; at 320
        // dpi this gives 22.5, truncated to 22.
        if (btnStyle == null)
        {
            btnStyle = new GUIStyle(GUI.skin.button);
            btnStyle.fontSize = (int)(GameGui.ToDpi(11) + 0.5f);
        }
    }

    private void ShowModelMenu()
    {
        if (!MenuShown)
            return;

        for (int i = 0; i < Models.Count; i++)
        {
            // The implicit bool conversion skips entries that are null or whose Unity object has
            // been destroyed.
            if (!Models[i])
                continue;

            string text = string.Empty;

            Model model = null;
            ProductDlc dlc = null;

            // The shared style's text colours are set just before each button is drawn, so every
            // button uses its own colours. The active model is always yellow. A DLC that is not
            // active shows green when ready, half-bright green when cached, and dark blue
            // otherwise.
            switch (TelrotroUtils.GetModelNature(Models[i]))
            {
                case E_ModelNature.CookedIn:
                    model = Models[i] as Model;

                    text = model.RootObject.name;
                    btnStyle.normal.textColor = (model == Game.Instance.Model) ? Color.yellow : Color.white;
                    btnStyle.hover.textColor = (model == Game.Instance.Model) ? Color.yellow : Color.white;
                    break;
                case E_ModelNature.Downloadable:
                    dlc = Models[i] as ProductDlc;
                    model = dlc.model;

                    text = model != null ? model.RootObject.name : dlc.name;
                    // While a download runs, its progress is appended with two decimals, for
                    // example "Car (0.45)".
                    if (dlc.dlcPackage.isLoadInProgress)
                        text += " (" + dlc.dlcPackage.progress.ToString("F2") + ")";
                        

                    Color c = dlc.dlcPackage.isReady ? Color.green :
                        (dlc.dlcPackage.isCached ? Color.green * 0.5f : Color.blue * 0.7f);

                    btnStyle.normal.textColor = (model == Game.Instance.Model) ? Color.yellow : c;
                    btnStyle.hover.textColor = (model == Game.Instance.Model) ? Color.yellow : Color.white;
                    break;

                // For a model of any other nature, the method returns, and every later model in
                // the list is left undrawn for this GUI event.
                default:
                    return;
            }

            // modelSlots is the number of small buttons that fit above the anchor, capped at the
            // model count. For example, with y = 500 and a height of 30, there are 16 slots. With
            // 20 models, i = 16 starts a second column one width further left, at y = 500 - 16*30
            // = 20.
            int modelSlots = Mathf.Min((int)(menuBaseRect.y / btnHeightSmall), Models.Count);

            float x = menuBaseRect.x - (i / modelSlots) * menuBaseRect.width;
            float y = menuBaseRect.y - (modelSlots - i % modelSlots) * btnHeightSmall;

            // A click on a model that is present only hides the menu after 0.2 s. A click on a DLC
            // that is not yet loaded starts its download, unless a download is already in
            // progress.
            if (GUI.Button(new Rect(x, y, menuBaseRect.width, btnHeightSmall), text, btnStyle))
            {
                if (model)
                    DelayedShow(false, 0.2f);
                else if (!dlc.dlcPackage.isLoadInProgress)
                    dlc.Download();
            }
        }
    }
    #endregion
}

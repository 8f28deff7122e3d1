/*
 * A popup text box that hides itself once it has been visible for more than one second and its
 * animation has completed. The caption and visible time are cleared on initialize and on hide.
 * OnVisible hides the popup at once when it has no text id of 1 or more and no text.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This GUI forms part of the Popup Achievement prefab.
/// It shows a learned achievement text for a short time.
/// </summary>
[AddComponentMenu("Gui/View/GuiViewPopUpAchievement")]
public class GuiViewPopUpAchievement : GuiViewTextBox {
    private GuiBehaviourAnimation m_GuiBehavAnim=null;
    private float m_VisibleTime=0f;
    private bool m_Initialized=false;

    public void ShowPopUpAchievement(string txt) {
    }

    public void ShowPopUpAchievement(int txtID) {
    }

    public void HidePopUpAchievement() {
        // hide calls before onInitialize don't have effect
        if (!m_Initialized) { 
            return; 
        }
        // m_GuiBehavAnim is fetched in OnInitialize, which the flag check above guarantees has
        // run.
        m_GuiBehavAnim.Stop();
        gameObject.SetActive(false);
    }

    protected override void OnInitialize() {
        base.OnInitialize();

        m_GuiBehavAnim = GetComponent<GuiBehaviourAnimation>();

        InputOpacity = E_InputOpacity.Transparent;
        ResetStates();
        m_Initialized = true;
    }

    protected override void OnDeinitialize() {
        // Cleared before base deinitialization, so HidePopUpAchievement does nothing from here on.
        m_Initialized = false;
        base.OnDeinitialize();
    }

    protected override void OnHidden() {
        ResetStates();
        base.OnHidden();
    }

    protected override void OnVisible() {
        base.OnVisible();
        if ((Caption.TextID < 1) && string.IsNullOrEmpty(Caption.Text)) {
            HidePopUpAchievement();
            return;
        }
    }

    protected override void OnUpdate() {
        // Time counts from the last ResetStates. Both conditions must hold, so an animation longer
        // than a second keeps the popup up until it completes.
        m_VisibleTime += Time.deltaTime;
        if(m_VisibleTime > 1.0f
           && m_GuiBehavAnim.IsComplete) {
		    gameObject.SetActive(false);
	    }
    }

    private void ResetStates() {
        m_VisibleTime = 0f;
        // A text id of 0 and an empty text make OnVisible hide the popup unless new text is set
        // before it shows.
        Caption.TextID = 0;
        Caption.Text = string.Empty;
    }

    private IEnumerator Hide(float time) {
        yield return new WaitForSeconds(time);
        Close();
    }
}

/*
 * Shows and hides one hint text group in response to the show and hide events raised by the
 * persistent StaticHint singleton. The handlers are subscribed in OnInitialize and removed in
 * OnDeinitialize. Between those two calls the shared state is the text's TextID, where 0 means no
 * hint, along with the group's visibility and its animation. Show requests are dropped while
 * another hint source is active, and hiding the view resets the singleton.
 */
using UnityEngine;

public class GuiViewHint : GuiView
{
    private GuiBehaviour     m_Group    = null;
    private GuiText          m_Text     = null;
    private GuiBehaviourAnimation m_GuiBehavAnim = null;

    //---------------------------------------------------------------------

    #region Engine events

    public GuiViewHint()
    {
        InputOpacity = E_InputOpacity.Opaque;
    }

    //-----------------------------------------------------------------

    protected override void OnInitialize()
    {
        base.OnInitialize();

        //---

        SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowStaticHint += OnShowStaticHint;
        SingletonMonoBehaviourPersistent<StaticHint>.Instance.HideStaticHint += OnHideStaticHint;

        //---

        m_Group = GetChild("/StaticHint", true);
        // The text is looked up inside the group, so the group lookup has to succeed first.
        m_Text  = m_Group.GetChild<GuiText>(true);
        m_GuiBehavAnim = m_Group.GetComponent<GuiBehaviourAnimation>();
    }

    //-----------------------------------------------------------------

    protected override void OnVisible()
    {
        base.OnVisible();

        // A TextID of 0 is the empty value that OnHideStaticHint writes. If the view becomes
        // visible with no pending hint, the group and its animation stay off.
        if (m_Text.TextID == 0)
        {
            m_Group.IsVisible = false;
            m_GuiBehavAnim.Stop();
        }
    }

    //-----------------------------------------------------------------

    protected override void OnHidden ()
    {
        var inst = SingletonMonoBehaviourPersistent<StaticHint>.Instance;
        // Reset is called only when FastIsNull reports that the singleton still exists.
        if ( !ObjectExtension.FastIsNull(inst) ) 
            inst.Reset ();
            
        base.OnHidden();
    }

    //-----------------------------------------------------------------

    protected override void OnDeinitialize ()
    {
        m_Group = null;
        m_Text  = null;
        m_GuiBehavAnim = null;

        // The handlers are removed only while the singleton exists, which mirrors the guard in
        // OnHidden.
        if (!ObjectExtension.FastIsNull(SingletonMonoBehaviourPersistent<StaticHint>.Instance))
        {
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowStaticHint -= OnShowStaticHint;
            SingletonMonoBehaviourPersistent<StaticHint>.Instance.HideStaticHint -= OnHideStaticHint;
        }

        base.OnDeinitialize();
    }

    #endregion

    #region Local callbacks

    private void OnShowStaticHint(int textID, bool force)
    {
        // Gates are checked in order. A workbench hint blocks everything. When a tutorial exists,
        // its own hint blocks the request, and before the tutorial has finished only a forced
        // request gets through. With no tutorial, every request that passes the first gate is
        // shown.
        if (GuiMenuWorkbench.HintShown)
            return;

        if (Tutorial.Instance != null)
        {
            if (Tutorial.Instance.hintShown)
                return;
            else
                if (!Tutorial.Instance.finished && !force)
                    return;
        }

        m_Text.TextID = textID;
        m_Group.IsVisible = true;
        m_GuiBehavAnim.Play();
    }

    //-----------------------------------------------------------------

    private void OnHideStaticHint()
    {
        // After OnDeinitialize has cleared the references, this call does nothing.
        if ((m_Group == null) || (m_Text == null) || (m_GuiBehavAnim == null))
            return;

        // Setting TextID back to 0 is what OnVisible checks to keep the group hidden.
        m_Text.TextID     = 0;
        m_Group.IsVisible = false;

        m_GuiBehavAnim.Stop();       
    }

    #endregion
}

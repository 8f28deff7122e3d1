/*
 * A list item that shows a category name on both its idle and highlight labels. Setting data
 * pushes the string to the labels only when it differs from the stored value, and OnClearData
 * resets it to empty.
 */
using UnityEngine;

public abstract class GuiProductCategoryRendererBase : GuiListItemRenderer
{
    private const string PSTATE_IDLE = "/State_Idle/Label";
    private const string PSTATE_HIGHLIGHT = "/State_Highlight/Label";

    private GuiText m_Label_Idle;
    private GuiText m_Label_Highlight;

    private string m_Data = string.Empty;
    public string data
    {
        get { return m_Data; }
        set
        {
            // Equal values are ignored. Because m_Data starts empty, clearing a renderer that
            // never received data leaves the labels' designed text untouched.
            if (value != m_Data)
            {
                m_Data = value;
                OnData();
            }
        }
    }

    protected override void OnClearData()
    {
        data = string.Empty;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Label_Idle = this.GetChild<GuiText>(PSTATE_IDLE, false);
        m_Label_Highlight = this.GetChild<GuiText>(PSTATE_HIGHLIGHT, false);
    }

    protected override void OnDeinitialize()
    {
        m_Label_Idle = null;
        m_Label_Highlight = null;
        base.OnDeinitialize();
    }

    protected virtual void OnData()
    {
        m_Label_Idle.Text = data;
        // The highlight label copies the idle label, so both states always show the same text.
        m_Label_Highlight.Text = m_Label_Idle.Text;
    }
}

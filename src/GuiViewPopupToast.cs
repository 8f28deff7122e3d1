/*
 * Transient message box. ShowToast sets the text, either as a string or as a text ID, and plays
 * the interpolator forward. Once the forward play reports done, OnUpdate counts visible time, and
 * after m_ActiveTime seconds HideToast plays it in reverse. m_AnimActive blocks new messages from
 * the start of a show until the reverse play finishes, so a toast requested while another is
 * showing is dropped rather than queued. The public methods do nothing until OnInitialize has
 * wired the interpolator events.
 */
using UnityEngine;

public sealed class GuiViewPopupToast : GuiViewTextBox
{
    //----------------------------------------------------------------------------------------------
    #region Public data members

    //----------------------------------------------------------------------------------------------
    [SerializeField]
    private float m_ActiveTime = 3.0f;

    #endregion
    //----------------------------------------------------------------------------------------------
    #region Private data members

    //----------------------------------------------------------------------------------------------
    private float m_VisibleTime = 0.0f;

    //----------------------------------------------------------------------------------------------
    private bool m_Initialized = false;
    
    //----------------------------------------------------------------------------------------------
    private GuiTransformInterpolator m_Animation;

    //----------------------------------------------------------------------------------------------
    private bool m_AnimDone = false;

    //----------------------------------------------------------------------------------------------
    private bool m_AnimActive = false;
    #endregion
    //----------------------------------------------------------------------------------------------
    #region Public Methods

    //----------------------------------------------------------------------------------------------
    public void ShowToast(string txt)
    {
        if (!m_Initialized)
        {
            return;
        }

        // A message arriving during a show or hide cycle is discarded.
        if(m_AnimActive)
        {
            return;
        }
        Text.Text = txt;

        ShowToast();
    }

    //----------------------------------------------------------------------------------------------
    public void ShowToast(int txtID)
    {
        if (!m_Initialized)
        {
            return;
        }

        if(m_AnimActive)
        {
            return;
        }
        Text.TextID = txtID;

        ShowToast();
    }

    //----------------------------------------------------------------------------------------------
    public void HideToast(bool immediatelly = false)
    {
        if (!m_Initialized)
        {
            return;
        }
        
        // The text and visible time are cleared as the hide starts, before the reverse animation
        // runs.
        ResetStates();
        
        // Plays the interpolator in reverse; passing true for immediatelly asks for the end state
        // at once.
        m_Animation.Play(true, immediatelly);
    }

    #endregion
    //----------------------------------------------------------------------------------------------
    #region Overriden GuiView members

    // Called by unity after Awake
    //
    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Animation = GetComponent<GuiTransformInterpolator>();
        m_Animation.Initialize();
        // These subscriptions drive m_AnimDone and m_AnimActive and are removed in OnDeinitialize.
        m_Animation.InterpolatorDone += OnInterpolatorDone;
        m_Animation.InterpolatorReverseDone += OnInterpolatorReverseDone;
        InputOpacity = E_InputOpacity.Transparent;
        ResetStates();
        m_Initialized = true;
    }

    // Called by unity before destroy
    //
    protected override void OnDeinitialize()
    {
        if (m_Animation != null)
        {
            m_Animation.InterpolatorDone -= OnInterpolatorDone;
            m_Animation.InterpolatorReverseDone -= OnInterpolatorReverseDone;
            m_Animation.Stop();
        }
        m_Initialized = false;
        base.OnDeinitialize();
    }

    // Called by unity from base.Update before OnLateUpdate when this.Visible
    //
    protected override void OnVisible()
    {
        base.OnVisible();

        // A toast shown with no text ID (below 1) and no text is hidden at once.
        if (Text.TextID < 1 && string.IsNullOrEmpty(Text.Text))
        {
            HideToast(true);
        }
    }

    // Called by unity from base.Update when this.Visible
    //
    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Time is counted only after the show animation has finished, so the animation's own
        // duration is not part of m_ActiveTime.
        if (m_AnimDone)
        {
            m_VisibleTime += Time.deltaTime;

            if (m_VisibleTime > m_ActiveTime)
            {
                HideToast();
            }
        }
    }

    #endregion
    //----------------------------------------------------------------------------------------------
    #region Private Methods

    //----------------------------------------------------------------------------------------------
    private void ResetStates()
    {
        m_VisibleTime = 0.0f;
        Text.TextID = 0;
        Text.Text = string.Empty;
    }

    //----------------------------------------------------------------------------------------------
    private void ShowToast()
    {
        // The active flag is set before playing, so calls made during the show animation are
        // already rejected.
        m_AnimActive = true;
        m_Animation.Play(false, false);
    }

    //----------------------------------------------------------------------------------------------
    private void OnInterpolatorDone(GuiTransformInterpolator gti)
    {
        m_AnimDone = true;
    }

    //----------------------------------------------------------------------------------------------
    private void OnInterpolatorReverseDone(GuiTransformInterpolator gti)
    {
        // The reverse play finishing ends the cycle and lets the next ShowToast call through.
        m_AnimDone = false;
        m_AnimActive = false;
    }

    #endregion
}

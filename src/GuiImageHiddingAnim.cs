/*
 * Variant of the GUI image animation whose main phase also moves the widget toward a target
 * position, scales it toward a target scale and turns it toward a target rotation, then holds
 * those targets while fading out. Callers pick a Start overload to set start and end values, then
 * call Update every frame. These overloads do not fire the AnimStart callback that the base
 * Start() fires.
 */
using UnityEngine;

public sealed class GuiImageHiddingAnim : GuiImageBaseAnim
{
	private Vector2 m_FinalScale;
	private Vector2 m_FinalPosition;
	private float  m_FinalRotation;

    /// <summary>
    /// The base constructor snapshots the widget first; this one then defaults the targets to unit
    /// scale at the origin.
    /// </summary>
    public GuiImageHiddingAnim(GuiDisplayObject widget, float initScaleFactor, float fadeInDuration, float mainDuration, float fadeOutDuration, GuiTransform wTrans)
		: base(widget, initScaleFactor, fadeInDuration, mainDuration, fadeOutDuration, wTrans)
	{
		InitBaseParams(widget, initScaleFactor, fadeInDuration, mainDuration, fadeOutDuration);
	}


    public GuiImageHiddingAnim(GuiDisplayObject widget, float initScaleFactor, float fadeInDuration, float mainDuration, float fadeOutDuration)
        : base(widget, initScaleFactor, fadeInDuration, mainDuration, fadeOutDuration)
    {
        InitBaseParams(widget, initScaleFactor, fadeInDuration, mainDuration, fadeOutDuration);
    }

    private GuiImageHiddingAnim() 
    {
    }

	public void Start(Vector2 finalPosition, Vector2 finalScale, Vector2 initialScale)
	{
		m_FinalScale = finalScale;
		m_FinalPosition = finalPosition;
		m_FinalRotation = 0.0f;
		m_TmpScale = initialScale;
        m_TmpPos = m_InitPos;
		InitStartParams();
	}
	
	public void Start(Vector2 finalPosition, Vector2 finalScale, float finalRotation, Vector2 initialScale)
	{
		m_FinalScale = finalScale;
		m_FinalPosition = finalPosition;
		m_FinalRotation = finalRotation;
		m_TmpScale = initialScale;
        m_TmpPos = m_InitPos;
		InitStartParams();
	}

	public void Start(Vector2 finalPosition, Vector2 finalScale)
	{
		m_FinalScale = finalScale;
		m_FinalPosition = finalPosition;
        m_FinalRotation = 0.0f;
		m_TmpScale = m_InitScale;
        m_TmpPos = m_InitPos;
		InitStartParams();
	}
	
	public void StartFrom(Vector2 initPosition, Vector2 finalPosition, Vector2 finalScale)
 	{
        // Moving the transform before InitStartParams makes initPosition the recorded initial
        // position, which Stop later restores.
        Rect rct = m_WidgetTransform.LocalPosition;
        rct.center = initPosition;
        m_WidgetTransform.LocalPosition = rct;

        m_FinalScale = finalScale;
        m_FinalPosition = finalPosition;
        m_FinalRotation = 0.0f;
        m_TmpScale = m_InitScale;
        m_TmpPos = initPosition;

        InitStartParams();
    }

    /// <summary>
    /// Animates from initPosition back to the widget's snapshotted position and scale.
    /// </summary>
    public void Start(Vector2 initPosition)
	{
		m_FinalScale = m_InitScale;
		m_FinalPosition = m_InitPos;
        m_FinalRotation = 0.0f;
        
        m_TmpScale = m_InitScale;
		m_TmpPos = initPosition;
		InitStartParams();
	}
	
	public void StartFromTo(Vector2 initPosition, Vector2 finalPosition)
	{
        Rect rct = m_WidgetTransform.LocalPosition;
        rct.center = initPosition;
        m_WidgetTransform.LocalPosition = rct;
        // Unit scale is used now, as the start scale and as the target, so scale runs from the
        // start factor down to 1.
        m_WidgetTransform.LocalScale = Vector2.one;

		m_FinalScale = Vector2.one;
		m_FinalPosition = finalPosition;
        m_FinalRotation = 0.0f;

        m_TmpScale = Vector2.one;
		m_TmpPos = initPosition;
		InitStartParams();
	}
	
	public override void Update(float dt)
	{
		if (m_Timer >= 0.0f)
		{
            m_Timer += dt;
            
            if (m_Timer < m_FadeInEffectDuration)
            {
                float fadeInTimer = m_Timer / m_FadeInEffectDuration;
                float alpha = Mathf.Sin(fadeInTimer);
                m_Widget.FadeAlpha = alpha;
            }
            else if (m_Timer < m_FadeInEffectDuration + m_MainEffectDuration)
            {
                m_Widget.FadeAlpha = 1.0f;
                
                float mainTimer = m_Timer - m_FadeInEffectDuration;
                // Position and scale ease with SmoothStep while rotation moves linearly. Example:
                // factor 2, start scale (1,1) and final (0.5,0.5) give a start of (2,2), a delta
                // of (1.5,1.5) and (1.25,1.25) halfway.
                Vector2 posDelta = m_FinalPosition - m_TmpPos;
                float ts1 = mainTimer / m_MainEffectDuration;
                
                Vector2 scaleDeltaEnd = (m_TmpScale * m_ScaleFactorAtStart - m_FinalScale);
                
                Rect rct = m_WidgetTransform.LocalPosition;
                rct.center =  m_TmpPos + posDelta * Mathf.SmoothStep(0.0f, 1.0f, ts1);
                m_WidgetTransform.LocalPosition = rct;
                m_WidgetTransform.LocalScale = m_TmpScale * m_ScaleFactorAtStart
                        - scaleDeltaEnd * Mathf.SmoothStep(0.0f, 1.0f, ts1);
				m_WidgetTransform.LocalRotation = m_InitRot + (m_FinalRotation - m_InitRot) * ts1;
            }
            else if (m_Timer < m_TotalDuration)
            {
                // During fade-out the widget is pinned to the exact target position and scale.
                Rect rct = m_WidgetTransform.LocalPosition;
                rct.center = m_FinalPosition;

                m_WidgetTransform.LocalPosition = rct;
                m_WidgetTransform.LocalScale = m_FinalScale;
                
                float fadeOutTimer = m_Timer - (m_FadeInEffectDuration + m_MainEffectDuration);
                float alphaFadeOut = Mathf.Cos(fadeOutTimer / m_FadeOutEffectDuration);
                m_Widget.FadeAlpha = alphaFadeOut;
            }
            else
            {
        		Stop();
            }
		}
	}

    /// <summary>
    /// Hides the base method of the same name and only sets the default targets; the base
    /// constructor has already captured scale, rotation, position and durations.
    /// </summary>
    private void InitBaseParams(GuiDisplayObject widget, float initScaleFactor, float fadeInDuration, float mainDuration, float fadeOutDuration)
    {
        m_FinalScale = Vector2.one;
        m_FinalPosition = Vector2.zero;
    }

	/// <summary>
	/// Also hides the base version: it re-reads the current centre into m_InitPos on every start,
	/// so Stop resets to where the widget was when this run began.
	/// </summary>
	private void InitStartParams()
	{
		m_Widget.IsVisible = true;
        m_InitPos = m_WidgetTransform.LocalPosition.center;
		m_WidgetTransform.LocalScale = m_TmpScale * m_ScaleFactorAtStart;
		m_Timer = 0.0f;
	}
}

/*
 * Drives a three-phase effect on a GUI widget: fade alpha in, ease scale from a start factor back
 * to the captured scale, then fade out and Stop. Construction snapshots the widget's scale,
 * rotation and position and hides it. Start shows the widget and sets the timer to 0, after which
 * Update(dt) must run every frame until the timer passes the total duration. AnimStart and
 * AnimStop receive Time.time when the effect begins and ends.
 */
using UnityEngine;

public class GuiImageBaseAnim
{
    public delegate void AnimStartDelegate(float stime);
    public AnimStartDelegate AnimStart;
    
    public delegate void AnimStopDelegate(float etime);
	public AnimStopDelegate AnimStop;

    public float TotalDuration { get { return m_TotalDuration; } }
    /// <summary>
    /// The timer is -1 after construction, Stop and Finish, so the animation counts as running only
    /// from Start until it ends.
    /// </summary>
    public bool IsRunning { get { return m_Timer >= 0; } }
    
    protected float m_FadeInEffectDuration = 0;
    protected float m_MainEffectDuration = 0;
    protected float m_FadeOutEffectDuration = 0;

	protected float m_Timer = 0; // negative if no effect in process
    protected float m_TotalDuration = 0;

    protected GuiDisplayObject m_Widget;
    protected GuiTransform m_WidgetTransform;
	
	protected Vector2 m_InitScale;
	protected Vector2 m_InitPos;
	protected float m_InitRot;

    protected float m_ScaleFactorAtStart;
	
	protected Vector2 m_TmpScale;
	protected Vector2 m_TmpPos;

	public GuiImageBaseAnim(GuiDisplayObject widget, float initScaleFactor, float fadeInDuration, float mainDuration, float fadeOutDuration, GuiTransform wTrans)
	{
        m_WidgetTransform = wTrans;
		InitBaseParams(widget, initScaleFactor, fadeInDuration, mainDuration, fadeOutDuration);
	}

    public GuiImageBaseAnim(GuiDisplayObject widget, float initScaleFactor, float fadeInDuration, float mainDuration, float fadeOutDuration)
    {
        InitBaseParams(widget, initScaleFactor, fadeInDuration, mainDuration, fadeOutDuration);
    }

    protected GuiImageBaseAnim() 
    {
    }

    public Vector2 InitialPosition { get { return m_InitPos; } }
    public Vector2 InitialScale { get { return m_InitScale; } }
    public float InitialRotation { get { return m_InitRot; } }

    public virtual void Start()
	{
		m_TmpScale = m_InitScale;
		m_TmpPos = m_InitPos;
		InitStartParams();
		
		if (!object.Equals(AnimStart, null))
		{
			AnimStart(Time.time);
		}
	}

	/// <summary>
	/// Restores the snapshotted position, scale and rotation, hides the widget at zero alpha and
	/// marks it idle before notifying AnimStop.
	/// </summary>
	public virtual void Stop()
	{
        Rect rct = m_WidgetTransform.LocalPosition;
        rct.center = m_InitPos;
        m_WidgetTransform.LocalPosition = rct;
        m_WidgetTransform.LocalScale = m_InitScale;
		m_WidgetTransform.LocalRotation = m_InitRot;
		m_Widget.FadeAlpha = 0.0f;
		m_Widget.IsVisible = false;
		m_Timer = -1;
		
		if (!object.Equals(AnimStop, null))
		{
			AnimStop(Time.time);
		}
	}

	/// <summary>
	/// Unlike Stop, resets only the timer and scale; visibility, alpha, position and rotation stay
	/// as they are.
	/// </summary>
	public void Finish()
	{
       m_Timer = -1;
       m_WidgetTransform.LocalScale = m_InitScale;

       if (!object.Equals(AnimStop, null))
       {
           AnimStop(Time.time);
       }
	}

	public virtual void Update(float dt)
	{
		if (m_Timer >= 0)
		{
            m_Timer += dt;
            
            // Phases use strict less-than checks against cumulative end times, so a zero-length
            // phase is skipped once dt has moved the timer past 0. Fade-in alpha is the sine of
            // the phase fraction, about 0.48 halfway through.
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
                float ts1 = mainTimer / m_MainEffectDuration;
                
                // Example: factor 1.5 and initial scale (1,1) start at (1.5,1.5) with delta
                // (0.5,0.5); halfway, SmoothStep gives 0.5 and the scale is (1.25,1.25).
                Vector2 scaleDeltaEnd = (m_TmpScale * m_ScaleFactorAtStart - m_InitScale);
                m_WidgetTransform.LocalScale = m_TmpScale * m_ScaleFactorAtStart
                    - scaleDeltaEnd * Mathf.SmoothStep(0.0f, 1.0f, ts1);
            }
            else if (m_Timer < m_TotalDuration)
            {
                m_WidgetTransform.LocalScale = m_InitScale;
                float fadeOutTimer = m_Timer - (m_FadeInEffectDuration + m_MainEffectDuration);
                // Alpha is the cosine of the fade-out fraction, falling from 1; Stop then sets it
                // to 0.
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
	/// puts the provided 2d position into right coords
	/// </summary>
	/// <returns>the new fixed position</returns>
	public Vector2 RecalculatePosition(Vector2 pos)
	{
		// getting width/height ratio
		float ratio = m_Widget.Canvas.Size.x / Screen.width;
        // Example: canvas width 1600 on an 800x500 screen gives ratio 2 and a screen height of
        // 1000 in canvas units, so y shifts down by 200; at 800x600 the shift is 0.
        return new Vector2(pos.x, pos.y - (1200.0f - (Screen.height * ratio)));
	}
	
	public Rect RecalculatePosition(Rect pos)
	{
		Rect rct = pos;
		
		Vector2 cnt = rct.center;
		float ratio = m_Widget.Canvas.Size.x / Screen.width;
		cnt.y -= (1200.0f - (Screen.height * ratio));
		rct.center = cnt;
		
		return rct;
	}

	private void InitStartParams()
	{
		m_Widget.IsVisible = true;
		m_WidgetTransform.LocalScale = m_TmpScale * m_ScaleFactorAtStart;
		m_Timer = 0;
	}

	private void InitBaseParams(GuiDisplayObject widget, float initScaleFactor,float fadeInDuration, float mainDuration, float fadeOutDuration)
	{
        // A transform passed to the six-argument constructor is kept; otherwise the widget's own
        // GuiTransform is used.
        if (m_WidgetTransform == null)
        {
            m_WidgetTransform = widget.GuiTransform;
        }

		m_InitScale = m_WidgetTransform.LocalScale;
        m_InitRot = m_WidgetTransform.LocalRotation;

        m_ScaleFactorAtStart = initScaleFactor;

        m_Timer = -1;
        m_Widget = widget;
        m_Widget.FadeAlpha = 0;
		
		m_FadeInEffectDuration = fadeInDuration;
        m_MainEffectDuration = mainDuration;
        m_FadeOutEffectDuration = fadeOutDuration;
		
		m_TotalDuration = m_FadeInEffectDuration + m_MainEffectDuration + m_FadeOutEffectDuration;
		m_InitPos = m_WidgetTransform.LocalPosition.center;

        m_Widget.IsVisible = false;
    }
}

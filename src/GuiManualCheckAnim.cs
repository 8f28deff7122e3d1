/*
 * Plays a hiding animation of the workbench screen's "Background" image whenever the assembly
 * manual finishes a page beyond the furthest one seen so far. Start builds the animation, OnEnable
 * and OnDisable attach to the manual's page-finished event, and Update advances the animation each
 * frame unless a celebration is open. While it runs, the manual's waitTimeToChangeTex holds the
 * animation's total duration; it returns to zero when the animation stops, on StopAnimation and on
 * OnDisable.
 */
using UnityEngine;


public sealed class GuiManualCheckAnim : MonoBehaviour
{
    public float FadeInTime = 0.15f;
    public float MainTime = 0.25f;
    public float FadeOutTime = 0.0f;
    public float ScaleFactor = 8.0f;

    /// <summary>
    /// Reached through Behaviour, which fetches the GuiBehaviour component on first use.
    /// </summary>
    private GuiCanvas Canvas { get { return this.Behaviour.GuiTransform.Canvas; } }
    private GuiBehaviour Behaviour
    {
        get
        {
            if ( object.Equals( m_Behaviour, null ) ) {
                m_Behaviour = this.gameObject.GetComponent<GuiBehaviour>();
            }
            return m_Behaviour;
        }
    }


    public void StopAnimation ()
    {
        if ( !object.Equals( Game.Instance, null ) && !object.Equals( Game.Instance.AssemblyManual, null ) ) {
            Game.Instance.AssemblyManual.waitTimeToChangeTex = 0.0f;
        } //if
        if (this.m_HiddingAnim != null)
            this.m_HiddingAnim.Stop();
    }
	public bool IsRunning() {
		return (this.m_HiddingAnim==null) ? false : this.m_HiddingAnim.IsRunning;
	}
	private void Start() {
        this.m_ManualCheckImage = null;
        this.m_Initialized = false;
        this.m_Behaviour = null;

        GuiMenuWorkbench screenW = GuiFrontendTelrotro.GetScreen<GuiMenuWorkbench>();
		if( !screenW.FastIsNull() ) {
            this.m_ManualCheckImage = screenW.GetChild<GuiImage>("Background", false);
		}

        // Without the image, m_Initialized stays false, so Update and OnPageWasFinished do
        // nothing.
        if ( this.m_ManualCheckImage.FastIsNull() ) {
            this.ShowWarningMessageAndQuit();
        } else {
            this.m_HiddingAnim = new GuiImageHiddingAnim(this.m_ManualCheckImage, this.ScaleFactor, this.FadeInTime, this.MainTime, this.FadeOutTime, this.m_ManualCheckImage.GuiTransform.Parent);
            // Removing before adding keeps exactly one OnAnimStop subscription.
            this.m_HiddingAnim.AnimStop -= this.OnAnimStop;
            this.m_HiddingAnim.AnimStop += this.OnAnimStop;

			this.m_LastPage = 0;

            this.m_Initialized = true;
        } //if
	}

    public void ResetLastPage()
    {
        m_LastPage = 0;
    }


	private void Update() {
        if (this.m_Initialized)
        {
            // An open celebration stops the animation on every frame it stays open.
            if (Game.Instance.Model != null && !Game.Instance.Model.celebrationOpen)
            {
                m_HiddingAnim.Update(Time.deltaTime);
            } else {
                m_HiddingAnim.Stop();
            }
        }
	}

    private void OnEnable()
    {
        if (!object.Equals(Game.Instance.AssemblyManual, null))
        {
            Game.Instance.AssemblyManual.PageWasFinished += this.OnPageWasFinished;
        }
    }

    private void OnDisable()
    {
        if (!object.Equals(Game.Instance, null) && !object.Equals(Game.Instance.AssemblyManual, null))
        {
            Game.Instance.AssemblyManual.PageWasFinished -= this.OnPageWasFinished;
            Game.Instance.AssemblyManual.waitTimeToChangeTex = 0;
        }
    }

    private void OnDestroy()
    {
        if (m_HiddingAnim != null)
        {
            m_HiddingAnim.AnimStop -= this.OnAnimStop;
        }
        this.m_ManualCheckImage = null;
        this.m_Initialized = false;
    }

    private void OnPageWasFinished(bool leftPage, int finishedIndex)
    {
        if (this.m_Initialized &&
            !object.Equals(Game.Instance.AssemblyManual, null) &&
            finishedIndex > this.m_LastPage && //only first time (i.e. when manual move forward) 
            Game.Instance.Model != null && !Game.Instance.Model.celebrationOpen)
        {
            float shrinkScale = Game.Instance.AssemblyManual.actualScale;
            if (shrinkScale < 0.00001f)
            {
                return; // skip animation when manual is minimized
            }

            // skip while the manual cover is not open
            if (Game.Instance.AssemblyManual.LeftPageIndex < 1) {
                return;
            }

            m_LastPage = finishedIndex;

            //compute bending corner position in canvas space
            Vector2 manualDownLeftCanvas = this.Canvas.WorldToCanvasPoint(Game.Instance.AssemblyManual.leftDownCornerW);
            Vector2 manualUpRightCanvas = this.Canvas.WorldToCanvasPoint(Game.Instance.AssemblyManual.rightUpCornerW);
            // gap runs from the upper-right to the lower-left corner; projecting it onto normDir,
            // the negative x axis rotated by the slip angle, gives gapVertical, which locates the
            // lower-right corner, and gapHorizont then runs along the bottom edge to the
            // lower-left corner.
            Vector2 gap = manualDownLeftCanvas - manualUpRightCanvas;
            var normDir = (Vector2)( Quaternion.AngleAxis( Game.Instance.AssemblyManual.actualSlipAngle, Vector3.forward ) * -Vector2.right );
            Vector2 gapVertical = normDir * Vector2.Dot(gap, normDir);
            Vector2 rightCornerCanvas = manualUpRightCanvas + gapVertical;
            Vector2 gapHorizont = manualDownLeftCanvas - rightCornerCanvas;

            Vector2 moveFingerPos = Vector2.zero;
            // The target lies 60% down the right edge for a left page and 10% down for a right
            // page, then moves 16% of the bottom edge toward the left.
            if (leftPage)
            {
                moveFingerPos = manualUpRightCanvas + normDir * gapVertical.magnitude * 0.6f;
            }
            else
            {
                moveFingerPos = manualUpRightCanvas + normDir * gapVertical.magnitude *0.1f;
            }
            moveFingerPos += gapHorizont.normalized * gapHorizont.magnitude * 0.16f;

            // The manual waits for the full animation before changing its texture.
            Game.Instance.AssemblyManual.waitTimeToChangeTex = this.m_HiddingAnim.TotalDuration;

            //set start anim position
            Vector2 startPos = this.Canvas.ScreenSize;
            // The animation starts from the centre of the canvas.
            startPos *= 0.5f;

            // The starting scale shrinks with the manual's current scale.
            this.m_HiddingAnim.StartFrom(startPos, moveFingerPos, m_HiddingAnim.InitialScale * shrinkScale);
        }
        else if (this.m_HiddingAnim != null)
        {
            // A failed condition, such as a page that was not new, stops any running animation.
            this.m_HiddingAnim.Stop();
        }
    }

    private void ShowWarningMessageAndQuit()
    {
    }

    private void OnAnimStop(float endTime)
    {
        if (Game.Instance == null) return;
        if (Game.Instance.AssemblyManual == null) return;
        Game.Instance.AssemblyManual.waitTimeToChangeTex = 0.0f;
    }



    private GuiImage m_ManualCheckImage;
    private bool m_Initialized = false;
    private GuiBehaviour m_Behaviour;

    private GuiImageHiddingAnim m_HiddingAnim;
	private int m_LastPage;
}

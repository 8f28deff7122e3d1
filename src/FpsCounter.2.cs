/*
 * Measures frames per second as an average over updateInterval seconds and shows it in a GuiText
 * when one is attached. Awake applies the target frame rate and, unless the option is AppDefault,
 * the vSync count. Start computes an on-screen rect when no GuiText is present and deactivates the
 * parent object.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
	public float updateInterval = 0.5f;
	private const int defaultWidth = 1024;
	private const int defaultHeight= 768;

	public int targetFrameRate = -1;

	public E_VSyncOption vSync = E_VSyncOption.AppDefault;
	public bool showFpsCounter = true;
	public Vector2 position;
	
	public float fps{get;private set;}
	
	private Rect m_Rect;
	
    private int   m_Frames;
    private float m_Interval;
	private float m_NextUpdateTime;
    private GuiText m_GuiText;
	
	void Awake ()
	{
		fps = 0.0f;
		
        m_GuiText = GetComponent<GuiText>();
         
        Application.targetFrameRate = targetFrameRate;
        
        if(vSync != E_VSyncOption.AppDefault)
		    QualitySettings.vSyncCount = (int)vSync;
	}
	
	void Start()
	{
		if(m_GuiText == null)
		{
			if(position.x == 0.0f && position.y == 0.0f)
			{
				m_Rect = new Rect(GameGui.btnWidth + 4 * GameGui.btnSpacingH + GameGui.ToDpi(32), GameGui.ToDpi(10), GameGui.ToDpi(40f), GameGui.ToDpi(20f));
			}
			else
			{
				int maxXY, minXY;
				if(Screen.width > Screen.height)
				{
					maxXY = Screen.width;
					minXY = Screen.height;
				}
				else
				{
					maxXY = Screen.height;
					minXY = Screen.width;	
				}
				
				// position is given for a 1024x768 layout and scaled by the long and short screen
				// sides, e.g. x 512 on a 2048-wide landscape screen becomes 1024.
				m_Rect = new Rect(position.x * (maxXY / (float)defaultWidth), position.y * (minXY / (float)defaultHeight), GameGui.ToDpi(40f), GameGui.ToDpi(20f));
			}
		}
		
		GameObject parent = transform.parent != null ? transform.parent.gameObject : null;
		if(null != parent)
		{
			parent.SetActive(false);
		}
	}

    void Update()
    {
		// Avoid division by zero.
		if ((Time.deltaTime <= Mathf.Epsilon) || (Time.timeScale <= Mathf.Epsilon))
        {
			return;
		}
		
		m_Frames++;

		// deltaTime is already scaled by timeScale, so this ratio is the real-time frame rate,
		// e.g. 0.02 s at timeScale 1 adds 50. Dividing the sum by the frame count gives the mean.
		m_Interval += Time.timeScale / Time.deltaTime;
		if (m_NextUpdateTime <= Time.timeSinceLevelLoad)
		{
			fps = m_Interval / m_Frames;
            m_Interval = 0.0f;
			m_Frames = 0;
			m_NextUpdateTime = Time.timeSinceLevelLoad + updateInterval;
            if(m_GuiText != null)
            {
                m_GuiText.Text = fps.ToString("F1");
            }
        }
	}

	public enum E_VSyncOption
	{
		AppDefault = -1,
		Disable = 0,
		EveryFrame = 1,
		EverySecondFrame = 2,
	}
}

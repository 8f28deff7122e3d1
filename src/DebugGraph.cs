using UnityEngine;

/// <summary>
/// Very simple way to observe value changes over time, so that you can quickly observe it visually.
/// Put the script on a camera, and add values to it with DebugGraph.AddData(). AddData() is a static method, so it's accessible from anywhere in your code.
/// </summary>
public class DebugGraph : MonoBehaviour
{
    /// <summary>
    /// All state is static, so only one DebugGraph instance is effectively used. Each Awake
    /// overwrites m_GameObject with its own object.
    /// </summary>
    static private Material m_LineMaterial;
    static private bool m_RenderEnabled;
    static private DebugGraphRenderer m_Graph;
    static private GameObject m_GameObject;

    public static bool Enabled
    {
        get
        {
            // False until some instance has run Awake, and whenever that object is inactive.
            return m_GameObject != null && m_GameObject.activeSelf;
        }
        set
        {
            if (m_GameObject != null)
            {
                m_GameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Is the graph currently rendering.
    /// SHOULD ONLY BE SET FROM HERE.
    /// </summary>
    public static bool RenderEnabled
    {
        get
        {
            // m_RenderEnabled starts false, so graphs stay hidden until the first toggle.
            return Enabled && m_RenderEnabled;
        }
        set
        {
            m_RenderEnabled = value;

            OnRenderEnabled();
        }
    }

    /// <summary>
    /// Toggles render mode, if not in render mode already.
    /// </summary>
    /// <returns>False if not in debug mode, and nothing could be toggled. Otherwise true.</returns>
    public static bool ToggleRender()
    {
        if (Enabled == false)
        {
            return false;
        }

        RenderEnabled = !RenderEnabled;

        // Returns the new render state, so it is false both when disabled and when toggled off.
        return RenderEnabled;
    }

    /// <summary>
    /// Adds data to the data renderer.
    /// /!\ Currently it never removes them.
    /// </summary>
    /// <param name="dataIndex">With this identifier values can be added to the graph. Needs to be setup, once, with dataName and color.</param>
    /// <param name="dataValue">Value to add to graph. Rendering scales up or down depending on the min and max values of the last items.</param>
    /// <param name="dataName">Used once, on first use of the id. The data name for this data type. IE. FPS.</param>
    /// <param name="color">Used once, on first use of the id. The color for this data line.</param>
    static public void AddData(int dataIndex, float dataValue, string dataName, Color color)
    {
        // Values added before Start has created m_Graph are dropped without notice.
        if (m_Graph != null)
        {
            m_Graph.AddData(dataIndex, dataValue, dataName, color);
        }
    }

    void Awake()
    {
        m_GameObject = gameObject;
        // Unity sends OnPostRender only to components on a Camera, so elsewhere the lines are
        // never drawn.
        if (m_GameObject.GetComponent<Camera>() == null)
        {
            Debug.LogWarning("The DebugGraph component should be placed on a Camera GameObject. Now it's here: " + m_GameObject.name, m_GameObject);
        }
    }

    void OnGUI()
    {
        if (Enabled && RenderEnabled && m_Graph != null)
        {
            m_Graph.OnGUI();
        }
    }

    void OnPostRender()
    {
        if (Enabled && RenderEnabled && m_Graph != null)
        { 
            m_Graph.OnPostRender();
        }
    }

    void Start()
    {
        m_Graph = new DebugGraphRenderer();

        CreateLineMaterial();

        const float rectangleHeight = 166;
        const float horMargin = 10;
        const float vertMargin = 30;

        // The panel size is read from the screen once, at Start. On 1920x1080 it is x 10, y
        // 1080-166-30 = 884, width 1900, height 166, with GUI y counted downward.
        m_Graph.Init(m_LineMaterial, new Rect(horMargin, Screen.height - rectangleHeight - vertMargin, Screen.width - 2 * horMargin, rectangleHeight));
    }

    void LateUpdate()
    {
        if (Enabled)
        {
            // Only the first touch is checked, and only on the frame where its third tap begins.
            if (Input.GetKeyDown(KeyCode.F8) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began && Input.touches[0].tapCount == 3))
            {
                ToggleRender();
            }
        }
    }

    static void OnRenderEnabled()
    {
    }

    static void CreateLineMaterial()
    {
        if (null == m_LineMaterial)
        {
            m_LineMaterial = new Material("Shader \"Lines/Colored Blended DebugDraw 2\" {SubShader { Pass {     Blend Off     ZWrite Off Cull Off Fog { Mode Off }     BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
            // HideAndDontSave keeps the material out of the hierarchy and stops it being unloaded
            // as unused. It is static, so it is created once and shared by all instances.
            m_LineMaterial.hideFlags = HideFlags.HideAndDontSave;
            m_LineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }
}

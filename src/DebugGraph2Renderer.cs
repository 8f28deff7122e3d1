using UnityEngine;

/// <summary>
/// Triggers the graph2 rendering (on the component's screen space).
/// </summary>
public class DebugGraph2Renderer : MonoBehaviour
{
    /// <summary>
    /// Unity calls this only for components on a Camera, once per render of that camera.
    /// </summary>
    public void OnPostRender()
    {
        DebugGraph2Manager.RenderViews();        
    }
}

/*
 * Publishes real time since startup to shaders as global _RealTime before rendering, edit mode
 * included.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderGlobalsUpdater : MonoBehaviour 
{
    void OnEnable()
    {
    }
    void LateUpdate()
    {
    }

    void OnPreRender()
    {
        Shader.SetGlobalFloat("_RealTime", Time.realtimeSinceStartup);
    }
}

/*
 * Places a reflection mesh just under the current model's work group and scales it to that group.
 * Each frame it sets the global "_LightnessOfReflection" from three factors: a visibility flag, a
 * static global coefficient and a camera-pitch fade. The renderer turns off when the result is
 * near zero. Model-change events reset visibility to 0 and then to 1. A work-group return hides
 * the reflection; a work-group change repositions, resizes and shows it. With anti-aliasing off,
 * the object deactivates itself in Start and subscribes to nothing.
 */
using UnityEngine;

public class ReflectionPlaneManager : MonoBehaviour
{
    [HideInInspector]
    public static float m_GlobalReflectionLightnessCoeff = 1;

    [Range(5f, 25f)]
    public int m_FadeReflectionAngleHi = 7;

    [Range(0f, 4f)]
    public int m_FadeReflectionAngleLo = 3;

    Model m_Model;
    float m_Visibility = 0;
    MeshRenderer m_MeshRenderer;
    Material m_Material;

    float m_MeshSize = 1;

    void Start()
    {
        m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
        Bounds bounds = m_MeshRenderer.bounds;
        // Largest extent of the renderer's bounds at start, used as the reference size in
        // ResizePlane.
        m_MeshSize = Mathf.Max(bounds.size.x, bounds.size.z);
        m_MeshSize = Mathf.Max(m_MeshSize, bounds.size.y);

        // A per-instance material copy, so changes here leave the shared asset untouched; it is
        // destroyed in OnDestroy.
        m_Material = GameObject.Instantiate(m_MeshRenderer.sharedMaterial) as Material;
        m_MeshRenderer.sharedMaterial = m_Material;

        // U5FTUE-548: check antialising to enable/disable reflection
        if (0 != QualitySettings.antiAliasing)
        {
            if (null != Game.Instance)
            {
                Game.Instance.ModelPreChange += OnModelPreChange;
                Game.Instance.ModelPostChange += OnModelPostChange;
            }

            Shader.SetGlobalFloat("_LightnessOfReflection", 0);
        }
        else
        {
            m_MeshRenderer.enabled = false;
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Mirrors the condition Start used for subscribing.
        if (0 != QualitySettings.antiAliasing && null != Game.Instance)
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
        }

        if (null != m_Model)
        {
            m_Model.WorkGroupReturn -= OnWorkGroupReturn;
            m_Model.WorkGroupChanged -= OnWorkGroupChanged;
        }
        m_Model = null;

        if (null != m_Material)
        {
            Destroy(m_Material);
        }
        m_Material = null;
    }

    void Update()
    {
        // U5FTUE-149
        float angleHi = m_FadeReflectionAngleHi;
        float angleLow = m_FadeReflectionAngleLo;
        float coefficientReflectionFade = 1.0f;

        Vector3 modelToCamera = GameCamera.Instance.transform.position - transform.position;
        float cameraAnglePitch = Mathf.Abs(90.0f - Vector3.Angle(modelToCamera, Vector3.up)); // [range:0-90] curr 30 degree

        // Same fade as the shadow plane. With Hi 7 and Lo 3, pitch 6.5 gives 0.5, pitch 3 or lower
        // gives 0, and pitch 10 or higher gives 1.
        if (angleHi + angleLow > cameraAnglePitch)
        {
            coefficientReflectionFade = Mathf.Max((cameraAnglePitch - angleLow) / angleHi, 0);
        }

        float lightness = coefficientReflectionFade * m_Visibility * m_GlobalReflectionLightnessCoeff;
        Shader.SetGlobalFloat("_LightnessOfReflection", lightness);

        // Below 0.001 the reflection would be invisible, so the renderer is switched off rather
        // than drawn.
        if (0.001f > lightness)
        {
            if (m_MeshRenderer.enabled)
            {
                m_MeshRenderer.enabled = false;
            }
        }
        else
        {
            if (!m_MeshRenderer.enabled)
            {
                m_MeshRenderer.enabled = true;
            }
        }
    }

    void UpdateReflectionPos()
    {
        if (null != m_Model && null != m_Model.WorkGroup)
        {
            // Set Reflection pos
            Vector3 origin = m_Model.WorkGroup.bounds.center;
            origin.y = m_Model.WorkGroup.bounds.min.y;
            // Sits slightly below the work group's lowest point.
            origin.y -= 0.0646f;
            transform.localPosition = origin;
        }
    }

    void OnModelPreChange(Model oldModel, Model newModel)
    {
        Shader.SetGlobalFloat("_LightnessOfReflection", 0);
        if (oldModel != null)
        {
            oldModel.WorkGroupReturn -= OnWorkGroupReturn;
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }
        m_Model = null;
        m_Visibility = 0;
    }

    void OnModelPostChange(Model newModel)
    {
        m_Model = newModel;

        if (newModel != null)
        {
            newModel.WorkGroupReturn += OnWorkGroupReturn;
            newModel.WorkGroupChanged += OnWorkGroupChanged;
            UpdateReflectionPos();
        }

        m_Visibility = 1.0f;
        m_GlobalReflectionLightnessCoeff = 1.0f;
        ResizePlane();
    }

    void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        UpdateReflectionPos();
        m_Visibility = 1.0f;
        ResizePlane();
    }

    void OnWorkGroupReturn(Group newGroup)
    {
        m_Visibility = 0;
    }

    void ResizePlane()
    {
        if (null != m_Model && null != m_Model.WorkGroup)
        {
            Bounds bounds = m_Model.WorkGroup.bounds;
            float size = Mathf.Max(bounds.size.x, bounds.size.z);
            size = Mathf.Max(size, bounds.size.y);

            // Makes the plane 8 times the work group's largest extent relative to the size
            // measured in Start. For example, a reference of 10 and a group extent of 2 give scale
            // 1.6.
            gameObject.transform.localScale = Vector3.one * size * 8.0f / m_MeshSize;
        }
    }
}

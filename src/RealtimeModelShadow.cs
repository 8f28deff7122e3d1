/*
 * Renders a soft contact shadow under the current model's work group into 128×128 render textures
 * and shows it on a generated plane. A static counter, bumped by RefreshRealtimeShadow from drag,
 * work-group and model events, tells Update how many render passes to run. Each pass renders the
 * work group from a ring of projector cameras and accumulates those projections onto a mixer plane
 * seen by a top-down camera. It then ping-pongs blur passes between two textures and feeds the
 * result to the visible plane's material. OnModelPostChange must run before any render, because it
 * builds both planes and sets the projector distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class RealtimeModelShadow : MonoBehaviour
{
    [Range(10,85)]
    public float m_CameraAngle = 70.0f;

    [Range(2, 78)]
    public int m_CameraCount = 24;

    // Slow device option
    [Range(1,3)]
    public int m_ProjectorLayers = 3;

    [Range(0,16)]
    public int m_BlurCount = 3;

    [Range(0.2f, 1.0f)]
    public float m_LightnessOfShadow = 0.63f;

    [Range(5, 25)]
    public int m_FadeShadowAngleHi = 20;

    [Range(0, 4)]
    public int m_FadeShadowAngleLo = 3;

    public Camera m_ProjectorCamera;
    public Camera m_MixProjectionCamera;

    public Material m_ProjectionMaterial;
    public Material m_BlurMaterial;
    public Material m_ViewMaterial;

    public bool m_RealTimeRender = false;

    Model m_Model;
    Material m_ProjectionMaterialI;
    Material m_BlurMaterialI;
    Material m_ViewMaterialI;

    RenderTexture m_ProjectorRenderTexture;
    RenderTexture m_ProjectionMixRenderTexture;

    List<RenderTexture> m_ProjectionBlurRenderTextures;
    GameObject m_ShadowPlaneView;
    GameObject m_ShadowPlaneMixer;

    Matrix4x4 m_TextureMatrix = Matrix4x4.identity;
    /// <summary>
    /// x is yaw and y is pitch in degrees, used to place the projector camera around the work
    /// group.
    /// </summary>
    Vector2 m_CameraFTAngle = Vector2.zero;
    Vector3 m_CameraFTDir = Vector3.back;
    Quaternion m_CameraFTRotation = Quaternion.identity;
    
    float m_Distance;
    /// <summary>
    /// Work-group emptiness seen on the previous processed frame, used to detect an empty to
    /// non-empty transition.
    /// </summary>
    bool m_WorkgroupEmpty = true;

    /// <summary>
    /// Static, so every instance shares one request count, and whichever instance updates first
    /// consumes it.
    /// </summary>
    static private int m_ProcessShadow = 0;
    static public void RefreshRealtimeShadow()
    {
        m_ProcessShadow++;
    }

    // Use this for initialization
    void Start()
    {
        // All five render textures share this size and a 24-bit depth buffer; the mix texture and
        // both blur textures must match because they are sampled by one plane in turn.
        int size = 128;
        m_ProjectorRenderTexture = new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32);
        m_ProjectorRenderTexture.name = "m_ProjectorRenderTexture";
        m_ProjectorRenderTexture.Create();

        m_ProjectionMixRenderTexture = new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32);
        m_ProjectionMixRenderTexture.name = "m_ProjectionMixRenderTexture";
        m_ProjectionMixRenderTexture.Create();

        m_ProjectionBlurRenderTextures = new List<RenderTexture>();
        m_ProjectionBlurRenderTextures.Add(new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32));
        m_ProjectionBlurRenderTextures.Add(new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32));
        m_ProjectionBlurRenderTextures[0].name = "ProjectionBlurRenderTexture0";
        m_ProjectionBlurRenderTextures[1].name = "ProjectionBlurRenderTexture1";
        m_ProjectionBlurRenderTextures[0].Create();
        m_ProjectionBlurRenderTextures[1].Create();

        m_ProjectionMaterialI = Instantiate(m_ProjectionMaterial) as Material;
        m_BlurMaterialI = Instantiate(m_BlurMaterial) as Material;
        m_ViewMaterialI = Instantiate(m_ViewMaterial) as Material;

        m_ProjectionMaterialI.mainTexture = m_ProjectorRenderTexture;
        m_ViewMaterialI.mainTexture = m_ProjectionBlurRenderTextures[0];

        m_ProjectorCamera.targetTexture = m_ProjectorRenderTexture;
        m_ProjectorCamera.pixelRect = new Rect(0, 0, m_ProjectorRenderTexture.width, m_ProjectorRenderTexture.height);
        m_ProjectorCamera.aspect = (float)m_ProjectorRenderTexture.width / (float)m_ProjectorRenderTexture.height;

        m_MixProjectionCamera.targetTexture = m_ProjectionMixRenderTexture;
        m_MixProjectionCamera.pixelRect = new Rect(0, 0, m_ProjectionMixRenderTexture.width, m_ProjectionMixRenderTexture.height);
        m_MixProjectionCamera.aspect = (float)m_ProjectionMixRenderTexture.width / (float)m_ProjectionMixRenderTexture.height;

        // Scales and offsets x, y and z by 0.5, mapping clip space −1..1 to texture space 0..1:
        // for example, x = −1 becomes 0 and x = 1 becomes 1.
        m_TextureMatrix[0, 0] = 0.5f;
        m_TextureMatrix[1, 1] = 0.5f;
        m_TextureMatrix[2, 2] = 0.5f;
        m_TextureMatrix[0, 3] = 0.5f;
        m_TextureMatrix[1, 3] = 0.5f;
        m_TextureMatrix[2, 3] = 0.5f;

        if (null != Game.Instance)
        {
            Game.Instance.ModelPreChange += OnModelPreChange;
            Game.Instance.ModelPostChange += OnModelPostChange;
            Game.Instance.ModelShowBox += OnModelShowBox;
        }
        if (null != Player.Instance)
        {
            Player.Instance.DragEnds += OnDragEnds;
        }
    }

    void OnDestroy()
    {
        if (null != m_Model)
        {
            m_Model.WorkGroupReturn -= OnWorkGroupReturn;
            m_Model.WorkGroupChanged -= OnWorkGroupChanged;
        }
        if (null != Game.Instance)
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
            Game.Instance.ModelShowBox -= OnModelShowBox;
        }
        if (null != Player.Instance)
        {
            Player.Instance.DragEnds -= OnDragEnds;
        }

        if (null != m_ProjectorRenderTexture)
        {
            // Unsubscribing above comes first, so no callback runs against released textures.
            Destroy(m_ProjectorRenderTexture);
        }

        if (null != m_ProjectionMixRenderTexture)
        {
            Destroy(m_ProjectionMixRenderTexture);
        }

        if (null != m_ProjectionBlurRenderTextures[0])
        {
            Destroy(m_ProjectionBlurRenderTextures[0]);
        }
        if (null != m_ProjectionBlurRenderTextures[1])
        {
            Destroy(m_ProjectionBlurRenderTextures[1]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Pending requests are honoured only here; m_RealTimeRender forces a render every frame.
        if (0 < m_ProcessShadow || m_RealTimeRender)
        {
            // Outside real-time mode, several requests in one frame collapse into a single pass.
            m_ProcessShadow = m_RealTimeRender ? 1 : Mathf.Min(m_ProcessShadow, 1);

            // When the work group has just become non-empty, a second pass is added.
            // OnModelPostChange relies on this by resetting m_WorkgroupEmpty to true.
            if (null != m_Model && m_WorkgroupEmpty && !m_Model.WorkGroup.empty && (0 < m_ProcessShadow && 2 > m_ProcessShadow))
            {
                m_ProcessShadow++;
            }
            m_WorkgroupEmpty = true;
            if (null != m_Model)
            {
                m_WorkgroupEmpty = m_Model.WorkGroup.empty;
            }

            // Post-decrement: a count of 2 renders twice and leaves −1, which the clamp below
            // brings back to 0.
            while (0 < m_ProcessShadow--)
            {
                ProcessRender();
            }
        }

        m_ProcessShadow = Mathf.Max(m_ProcessShadow, 0);
        if (null != m_Model)
        {
            if (PhotoStudio.Instance.selectedBackground == null ||
                PhotoStudio.Instance.selectedBackground.background.category != BackgroundBase.E_Category.E_CModel)
            {
                // U5FTUE-188
                float angleHi = m_FadeShadowAngleHi;
                float angleLow = m_FadeShadowAngleLo;
                float coefficientShadow = 1.0f;

                Vector3 modelToCamera = GameCamera.Instance.transform.position - m_ShadowPlaneView.transform.position; 
                // Elevation of the camera above the plane in degrees, 0 when level and 90 when
                // looking straight down.
                float cameraAnglePitch = Mathf.Abs(90.0f - Vector3.Angle(modelToCamera, Vector3.up)); // [range:0-90] curr 30 degree
                
                // Linear fade as the camera drops toward the plane. With Hi 20 and Lo 3, pitch 13
                // gives (13−3)/20 = 0.5, pitch 3 or lower gives 0, and pitch 23 or higher keeps 1.
                if (angleHi + angleLow > cameraAnglePitch)
                {
                    coefficientShadow = Mathf.Max((cameraAnglePitch - angleLow) / angleHi, 0);
                }
                m_ViewMaterialI.SetFloat("_LightnessOfShadow", m_LightnessOfShadow * coefficientShadow);
            }
            else
            {
                // Backgrounds of category E_CModel keep full shadow lightness at any camera angle.
                m_ViewMaterialI.SetFloat("_LightnessOfShadow", m_LightnessOfShadow);
            }
        }
    }

    // Private
    void ProcessRender()
    {
        if (null != m_Model)
        {
            // there might be parts in spare area but they do not cast shadow no matter above or below the shadow plane
            if (null != m_Model.WorkGroup)
            {
                // When the model has its own shadow plane and the work group holds its required
                // parts, the model's plane is shown instead of the generated one, and no rendering
                // happens.
                if (null != m_Model.ShadowPlane && TelrotroUtils.CheckRequiredParts(m_Model.ShadowReqParts, m_Model.WorkGroup))
                {

                    if (m_Model.WorkGroup.empty)
                    {
                        m_Model.ShadowPlane.SetActive(false);
                    }
                    else
                    {
                        m_Model.ShadowPlane.SetActive(true);
                    }
                    m_ShadowPlaneView.SetActive(false);
                }
                else
                {
                    if (null != m_Model.ShadowPlane)
                    {
                        m_Model.ShadowPlane.SetActive(false);
                    }
                    m_ShadowPlaneView.SetActive(true);

                    // set shadow plane pos
                    Vector3 origin = m_Model.WorkGroup.bounds.center;
                    origin.y = m_Model.WorkGroup.bounds.min.y;
                    m_ShadowPlaneView.transform.localPosition = origin;
                    m_ShadowPlaneMixer.transform.localPosition = origin;

                    // set shadow plane size
                    float viewSize = 2.0f * Mathf.Max(Mathf.Max(m_Model.bounds.size.x, m_Model.bounds.size.y), m_Model.bounds.size.z);
                    float mixSize = 2.0f * Mathf.Max(Mathf.Max(m_Model.WorkGroup.bounds.size.x, m_Model.WorkGroup.bounds.size.y), m_Model.WorkGroup.bounds.size.z);
                    float scale = mixSize / viewSize;
                    m_ShadowPlaneView.transform.localScale = Vector3.one * scale;
                    m_ShadowPlaneMixer.transform.localScale = Vector3.one * scale;

                    // Half-height equals the plane's half-width, so the scaled plane exactly fills
                    // the mix texture.
                    m_MixProjectionCamera.orthographicSize = mixSize * 0.5f;

                    // set projector camera angle
                    m_ProjectorCamera.orthographicSize = m_Model.WorkGroup.bounds.size.magnitude;

                    // set mix projection camera pos
                    Vector3 mixPos = origin + Vector3.up * (m_Model.WorkGroup.bounds.size.y + 1);
                    m_MixProjectionCamera.transform.localPosition = mixPos;

                    // Prepare mix projection camera
                    m_ShadowPlaneMixer.GetComponent<Renderer>().sharedMaterial = m_ProjectionMaterialI;
                    m_MixProjectionCamera.targetTexture = m_ProjectionMixRenderTexture;
                    // Clears the mix texture once; switching to Nothing afterwards lets each
                    // projector pass draw over the accumulated result.
                    m_MixProjectionCamera.clearFlags = CameraClearFlags.SolidColor;
                    m_MixProjectionCamera.Render();
                    m_MixProjectionCamera.clearFlags = CameraClearFlags.Nothing;

                    Game.Instance.ModelPartSelector.PrepareTelrotroModelCurrentVisibility(null);

                    // Drops the remainder so every layer gets the same number of cameras. With 24
                    // cameras and 3 layers, that gives 8 per ring, 45° apart, each adding alpha
                    // 1/24; 10 cameras would give 9 in total, 3 per ring at 120°.
                    int projectorCount = m_CameraCount - (m_CameraCount % m_ProjectorLayers);
                    int partCount = projectorCount / m_ProjectorLayers;
                    float angle = 360f / (float)partCount;
                    float alpha = 1f / (float)projectorCount;
                    Shader.SetGlobalFloat("_SingleColorAlpha", alpha);

                    for (int i = m_ProjectorLayers; 0 < i--; )
                    {
                        // Higher layers tilt toward vertical and rotate their start yaw. With
                        // angle 70, 3 layers and 45° steps, the rings sit at pitch 87.3, 78.7 and
                        // 70, starting at yaw 30, 15 and 0.
                        float alphaUshape = (float)i / (float)m_ProjectorLayers;
                        m_CameraFTAngle.y = m_CameraAngle + (90.0f - m_CameraAngle) * alphaUshape * 1.3f;
                        m_CameraFTAngle.x = angle * alphaUshape;
                        for (int j = partCount; 0 < j--; )
                        {
                            PrepareCameraAndRender();
                            m_CameraFTAngle.x += angle;
                        }
                    }

                    BlurEffect(m_BlurCount);
                }
            }
            else
            {
                if (null != m_Model.ShadowPlane)
                {
                    m_Model.ShadowPlane.SetActive(false);
                }
                m_ShadowPlaneView.SetActive(false);
            }
        }
    }

    void OnModelShowBox(Model newModel, bool reallyOpen)
    {
        if (reallyOpen)
        {
            if (null != newModel.ShadowPlane)
            {
                newModel.ShadowPlane.SetActive(false);
            }
            if (null != m_ShadowPlaneView)
            {
                m_ShadowPlaneView.SetActive(false);
            }
        }
    }

    void OnDragEnds(Group originalGroup, Group draggedGroup, bool successfullyPlaced)
    {
        if (successfullyPlaced)
        {
            RefreshRealtimeShadow();
        }
    }

    void OnWorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        if (E_ChangeWG_Reason.AssembleAll == reason || E_ChangeWG_Reason.AssemblePage == reason)
        {
            RefreshRealtimeShadow();
        }
    }

    void OnWorkGroupReturn(Group newGroup)
    {
        RefreshRealtimeShadow();
    }

    /// <summary>
    /// With count 0, the view samples the mix texture directly. Otherwise each pass blurs the
    /// previous result into the other texture, starting with index 0. With count 3 the writes go to
    /// 0, 1, 0, and the view shows texture 0.
    /// </summary>
    void BlurEffect(int count)
    {
        if (count == 0)
        {
            m_ViewMaterialI.mainTexture = m_ProjectionMixRenderTexture;
        }
        else
        {
            int iTexture = 1;
            m_ShadowPlaneMixer.GetComponent<Renderer>().sharedMaterial = m_BlurMaterialI;
            m_BlurMaterialI.mainTexture = m_ProjectionMixRenderTexture;
            m_MixProjectionCamera.clearFlags = CameraClearFlags.SolidColor;
            while (count-- > 0)
            {
                iTexture = (iTexture + 1) & 1;
                m_MixProjectionCamera.targetTexture = m_ProjectionBlurRenderTextures[iTexture];
                m_MixProjectionCamera.Render();
                m_BlurMaterialI.mainTexture = m_ProjectionBlurRenderTextures[iTexture];
            }
            m_ViewMaterialI.mainTexture = m_ProjectionBlurRenderTextures[iTexture];

            // U5FTUE-17: camera become heavy a little bit, work well in fast pc, so reduce the camera pc
            if (1 < m_ProcessShadow)
            {
                m_ShadowPlaneView.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Places the projector on a sphere of radius m_Distance around the work-group centre at the
    /// current yaw and pitch. It publishes world-to-projector-texture as _LightVPMatrix for the
    /// projection shader, then renders the projector view and adds it onto the mix texture.
    /// </summary>
    void PrepareCameraAndRender()
    {
        if (null != m_Model && null != m_Model.WorkGroup)
        {
            m_CameraFTAngle = EulerAnglesClip(m_CameraFTAngle);
            // Pitch goes in the Euler x slot and yaw in the y slot; rotating Vector3.back gives
            // the direction from the centre out to the camera.
            m_CameraFTRotation = Quaternion.Euler(m_CameraFTAngle.y, m_CameraFTAngle.x, 0.0f);
            m_CameraFTDir = m_CameraFTRotation * Vector3.back; 
            m_ProjectorCamera.transform.position = m_Model.WorkGroup.bounds.center + m_CameraFTDir * m_Distance;
            m_ProjectorCamera.transform.LookAt(m_Model.WorkGroup.bounds.center);

            Matrix4x4 world2shadowParam = m_TextureMatrix * m_ProjectorCamera.projectionMatrix * m_ProjectorCamera.worldToCameraMatrix;
            Shader.SetGlobalMatrix("_LightVPMatrix", world2shadowParam);

            m_ProjectorCamera.Render();
            m_MixProjectionCamera.Render();
        }
    }

    void OnModelPreChange(Model oldModel, Model newModel)
    {
        // Zero alpha keeps projector passes from adding to the shadow while no model is assigned.
        Shader.SetGlobalFloat("_SingleColorAlpha", 0.0f);
        if (oldModel != null)
        {
            oldModel.WorkGroupReturn -= OnWorkGroupReturn;
            oldModel.WorkGroupChanged -= OnWorkGroupChanged;
        }
        m_Model = null;
    }

    void OnModelPostChange(Model newModel)
    {
        m_Model = newModel;
        if (newModel != null)
        {
            newModel.WorkGroupReturn += OnWorkGroupReturn;
            newModel.WorkGroupChanged += OnWorkGroupChanged;
        }

        if (null != m_ShadowPlaneView)
        {
            // Planes are sized from the model's bounds in CreateShadowPlane, so they are rebuilt
            // for every model.
            Destroy(m_ShadowPlaneView);
            m_ShadowPlaneView = null;
        }
        if (null != m_ShadowPlaneMixer)
        {
            Destroy(m_ShadowPlaneMixer);
            m_ShadowPlaneMixer = null;
        }

        m_CameraFTAngle.y = m_CameraAngle;
        m_CameraFTAngle.x = 0.0f;

        m_ShadowPlaneView = CreateShadowPlane("ShadowPlane", m_ViewMaterialI);
        m_ShadowPlaneView.layer = LayerMask.NameToLayer("Shadow");
        m_ShadowPlaneView.transform.parent = gameObject.transform;

        // CreateShadowPlane also moves the mix camera and sets its clip planes from the model
        // bounds, so calling it twice here leaves those settings unchanged.
        m_ShadowPlaneMixer = CreateShadowPlane("ShadowPlaneMixer", m_ProjectionMaterialI);
        m_ShadowPlaneMixer.layer = LayerMask.NameToLayer("ShadowProjection");
        m_ShadowPlaneMixer.transform.parent = gameObject.transform;

        m_ShadowPlaneView.SetActive(true);
        m_ShadowPlaneMixer.SetActive(true);

        // The projector orbit radius is the model's bounds diagonal, but at least
        // CameraMinDistance, plus 0.3. For example, a diagonal of 2 and a minimum of 3 give 3.3,
        // with a far plane at 6.6.
        m_Distance = m_Model.bounds.size.magnitude;
        m_Distance = (m_Distance > m_Model.CameraMinDistance) ? m_Distance : m_Model.CameraMinDistance;
        m_Distance += 0.3f;

        m_ProjectorCamera.nearClipPlane = 0.29f; // 0.29f M1TUE-955 some parts will clipped if the workgroup touch shadow plane.
        m_ProjectorCamera.farClipPlane = m_Distance * 2.0f;
        m_ProjectorCamera.orthographicSize = m_Distance;
        
        Shader.SetGlobalFloat("_SingleColorAlpha", 0.0f);
        m_ProjectorCamera.Render();

        // Forces the next Update to treat a non-empty work group as newly filled, which turns the
        // single clamped request into two passes.
        m_WorkgroupEmpty = true;
        RefreshRealtimeShadow();
        RefreshRealtimeShadow(); // 2 times to prevent failure of getting shadow at 1st time on load on Unity Player
    }

    /// <summary>
    /// Wraps each angle back by a single 360° step when it passes ±360. Yaw grows by at most one
    /// step per call, so one step is enough here.
    /// </summary>
    Vector2 EulerAnglesClip(Vector2 angles)
    {
        float angle360 = 360.0f;
        if (angle360 < angles.x)
        {
            angles.x -= angle360;
        }
        else if (-angle360 > angles.x)
        {
            angles.x += angle360;
        }

        if (angle360 < angles.y)
        {
            angles.y -= angle360;
        }
        else if (-angle360 > angles.y)
        {
            angles.y += angle360;
        }

        return angles;
    }

    /// <summary>
    /// Builds a flat square of side twice the model's largest extent, centred at the model's base.
    /// The UVs span 0..1 over the square, so vertex (−m,0,−m) maps to (0,0) and (m,0,m) maps to
    /// (1,1).
    /// </summary>
    GameObject CreateShadowPlane(string name, Material material)
    {
        GameObject newPlane = new GameObject();
        newPlane.name = name;
        MeshFilter newFilter = newPlane.AddComponent<MeshFilter>();
        newPlane.AddComponent<MeshRenderer>();

        float meshSize = Mathf.Max(Mathf.Max(m_Model.bounds.size.x, m_Model.bounds.size.y), m_Model.bounds.size.z);
        float mapSize = meshSize * 2.0f;
        Vector3 origin = m_Model.bounds.center;
        origin.y = m_Model.bounds.min.y;
        newPlane.transform.localPosition = origin;

        // Set mix projection camera pos
        Vector3 mixPos = origin + Vector3.up * (m_Model.bounds.size.y + 1);
        m_MixProjectionCamera.transform.localPosition = mixPos;
        m_MixProjectionCamera.nearClipPlane = 0.5f;
        m_MixProjectionCamera.farClipPlane = m_Model.bounds.size.y + 2;

        // Matches the mesh's half-width, so the unscaled plane fills the mix view.
        m_MixProjectionCamera.orthographicSize = meshSize;

        // Make mesh
        Vector3[] vertices = new Vector3[4];
        vertices[0] = new Vector3(-meshSize, 0, -meshSize);
        vertices[1] = new Vector3(+meshSize, 0, -meshSize);
        vertices[2] = new Vector3(+meshSize, 0, +meshSize);
        vertices[3] = new Vector3(-meshSize, 0, +meshSize);

        int[] indices = { 0, 3, 1, 1, 3, 2 };
        BookHelper.RevertTriangles(indices);

        Vector3[] normals = new Vector3[vertices.Length];
        for (int i = 0, imax = normals.Length; i < imax; i++)
        {
            normals[i] = new Vector3(0, 1, 0); 
        }

        Vector4[] tangents = new Vector4[vertices.Length];
        for (int i = 0, imax = tangents.Length; i < imax; i++)
        {
            tangents[i] = new Vector4(1, 0, 0, -1); 
        }

        Vector2[] uvs = new Vector2[vertices.Length];
        for (int i = 0, imax = uvs.Length; i < imax; i++)
        {
            Vector3 vertex = vertices[i];
            Vector2 uv = uvs[i];
            uv.x = (vertex.x + meshSize) / mapSize;
            uv.y = (vertex.z + meshSize) / mapSize;
            uvs[i] = uv;
        }

        Mesh newMesh = new Mesh();
        newMesh.vertices = vertices;
        newMesh.triangles = indices;
        newMesh.tangents = tangents;
        newMesh.normals = normals;
        newMesh.uv = uvs;
        newMesh.name = name + "_mesh";
        newMesh.RecalculateBounds();

        newFilter.mesh = newMesh;

        newPlane.GetComponent<Renderer>().material = material;

        return newPlane;
    }
    
    /// <summary>
    /// Runs one frame step after focus returns, then rebuilds the planes and queues new renders for
    /// the current model.
    /// </summary>
    System.Collections.IEnumerator OnApplicationFocus(bool focus)
    {
        yield return null;
        if (focus && m_Model != null)
        {
            OnModelPostChange(m_Model);
        }
    }
}

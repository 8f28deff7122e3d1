/*
 * Builds a flat, tessellated rectangle mesh for one page from the book bounds, and shades a fold
 * on it by tilting vertex normals near a cut line. InitPage must run first. It sizes the page,
 * builds the mesh through TrianglesTesselation, keeps the rest vertices in m_VerticesOrig, and
 * sets the MeshFilter and UVs. CutPage then stores the cut side and a long bisector segment in
 * local space, which GetLeftEdgePoints, UpdateNormals and FindAndSnapNearestVerticeOnUpEdge read.
 * Reset returns vertices, UVs and normals to rest and sets the center shader values, but only
 * after m_Reset has been cleared.
 */
using System;
using System.Collections;
using UnityEngine;

public class PageBase : MonoBehaviour
{
    public enum E_PageCut
    {
        E_PC_Left,
        E_PC_Right
    };

    /// <summary>
    /// Public but hidden in the Inspector; Reset writes m_CutLineBaseCenter, m_CutLineDirCenter and
    /// m_ShadowParams.
    /// </summary>
    [HideInInspector]
    public Vector2 m_CutLineBase = Vector2.zero;
    [HideInInspector]
    public Vector2 m_CutLineDir = Vector2.zero;
    [HideInInspector]
    public Vector2 m_CutLineBaseCenter = Vector2.zero;
    [HideInInspector]
    public Vector2 m_CutLineDirCenter = Vector2.zero;

    [HideInInspector]
    public Vector4 m_ShadowParams = Vector4.zero;

    protected Mesh m_Mesh;

    /// <summary>
    /// Rest positions of the page. Tessellation only appends vertices, so indices 0 to 3 stay the
    /// corners (bottom-left, bottom-right, top-right, top-left) and 4 stays the center, as
    /// GetLeftEdgePoints and FindAndSnapNearestVerticeOnUpEdge expect.
    /// </summary>
    protected Vector3[] m_VerticesOrig;
    protected Vector3[] m_Vertices;
    protected Vector2[] m_UVs;
    protected Vector2[] m_UVs2;
    protected Vector3[] m_Normals;

    protected float m_PageWidth;
    protected float m_PageHeight;
    protected float m_PageWidthHalf;
    protected float m_PageHeightHalf;

    protected E_PageCut m_EPageCut;

    protected Vector3 m_BisectorTop = Vector3.zero;
    protected Vector3 m_BisectorBottom = Vector3.zero;

    protected float m_NormalFactor;
    protected float m_ShadowIntensity;
    protected float m_ShadowIntensityCenter;
    /// <summary>
    /// Width of the shaded strips as a fraction of the page width; a width of 2 and a factor of 0.3
    /// give strips 0.6 wide.
    /// </summary>
    protected float m_ShadowGradientLenghtFactor = 0.3f;

    /// <summary>
    /// The page height is divided by this to give the longest allowed triangle edge; UpdateNormals
    /// does nothing while it is 3 or less.
    /// </summary>
    protected float m_PageTessellationFactor = 16.0f;

    /// <summary>
    /// True while the mesh already shows its rest state, so Reset skips its work; InitPage and
    /// CutPage clear it through ClearReset.
    /// </summary>
    protected bool m_Reset = true;

    public void  InitPage(Bounds inBookBounds, float inPageTessellationFactor, float inShadowIntensity, float inShadowIntensityCenter, float shadowGradientLenghtFactor)
    {
        ClearReset();
        m_ShadowGradientLenghtFactor = shadowGradientLenghtFactor;

        m_ShadowIntensity = inShadowIntensity;
        m_ShadowIntensityCenter = inShadowIntensityCenter;
        // Width is max.x, the distance from the bounds' origin to the right edge, and height is
        // twice max.y; a max of (2, 1.5) gives a 2 by 3 page centered on the object, with half
        // sizes 1 and 1.5.
        m_PageWidth = inBookBounds.max.x;
        m_PageHeight = inBookBounds.max.y * 2.0f;
        m_PageWidthHalf = m_PageWidth * 0.5f;
        m_PageHeightHalf = m_PageHeight * 0.5f;
        m_PageTessellationFactor = inPageTessellationFactor;

        // Four corners plus the center (index 4), joined into four triangles fanned around the
        // center, form the coarse mesh that TrianglesTesselation then splits.
        ArrayList meshDataVertices = new ArrayList();
        meshDataVertices.Add(new Vector3(-m_PageWidthHalf, -m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(m_PageWidthHalf, -m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(m_PageWidthHalf, m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(-m_PageWidthHalf, m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(0, 0, 0));

        ArrayList meshDataTriangles = new ArrayList();
        meshDataTriangles.Add(new TriangleIndices(0, 3, 4));
        meshDataTriangles.Add(new TriangleIndices(0, 4, 1));
        meshDataTriangles.Add(new TriangleIndices(3, 2, 4));
        meshDataTriangles.Add(new TriangleIndices(4, 2, 1));

        TrianglesTesselation(meshDataVertices, meshDataTriangles);

        m_Vertices = new Vector3[meshDataVertices.Count];
        for (int i = 0, e = meshDataVertices.Count; i < e; ++i )
        {
            m_Vertices[i] = (Vector3)meshDataVertices[i];
        }

        // Taken before any deformation; Reset and the snapping lookup read this copy.
        m_VerticesOrig = new Vector3[m_Vertices.Length];
        m_Vertices.CopyTo(m_VerticesOrig, 0);

        m_Normals = new Vector3[m_Vertices.Length];
        for (int i = 0, e = m_Normals.Length; i < e; ++i)
        {
            m_Normals[i] = new Vector3(0.0f, 0.0f, -1.0f);
        }

        int[] triangles = new int[meshDataTriangles.Count * 3];
        int indice = 0;

        for (int i = 0, e = meshDataTriangles.Count; i < e; ++i)
        {
            TriangleIndices ti = (TriangleIndices)meshDataTriangles[i];
            triangles[indice++] = ti.m_Indice0;
            triangles[indice++] = ti.m_Indice1;
            triangles[indice++] = ti.m_Indice2;
        }

        BookHelper.RevertTriangles(triangles);

        Vector4[] tangents = new Vector4[m_Vertices.Length];
        for (int i = 0, e = tangents.Length; i < e; ++i)
        {
            tangents[i] = new Vector4( 1.0f, 0.0f, 0.0f, -1.0f );
        }


        m_Mesh = new Mesh();
        m_Mesh.vertices = m_Vertices;
        m_Mesh.triangles = triangles;
        m_Mesh.tangents = tangents;
        m_Mesh.name = "PageMesh";

        // ClearNormals writes m_Mesh.normals, so it must follow the mesh creation; MarkDynamic
        // tells Unity the vertex data will change often.
        ClearNormals();
        m_Mesh.RecalculateBounds();
        m_Mesh.MarkDynamic();

        

        // Requires a MeshFilter on the same GameObject.
        MeshFilter mf = (MeshFilter)GetComponent(typeof(MeshFilter));
        mf.mesh = m_Mesh;

        // The UV arrays must exist before UpdatePageUVCoodrinates, which fills them in place and
        // assigns them to the mesh.
        m_UVs = new Vector2[m_Vertices.Length];
        m_UVs2 = new Vector2[m_Vertices.Length];
        UpdatePageUVCoodrinates(m_Vertices);
    }

    /// <summary>
    /// Rebuilds the mesh with a new tessellation factor, reusing the page size and shadow values
    /// from InitPage, so InitPage must have run; m_Reset is left as it was.
    /// </summary>
    public void RecreateMesh(float inPageTessellationFactor)
    {
        m_PageTessellationFactor = inPageTessellationFactor;

        ArrayList meshDataVertices = new ArrayList();
        meshDataVertices.Add(new Vector3(-m_PageWidthHalf, -m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(m_PageWidthHalf, -m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(m_PageWidthHalf, m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(-m_PageWidthHalf, m_PageHeightHalf));
        meshDataVertices.Add(new Vector3(0, 0, 0));

        ArrayList meshDataTriangles = new ArrayList();
        meshDataTriangles.Add(new TriangleIndices(0, 3, 4));
        meshDataTriangles.Add(new TriangleIndices(0, 4, 1));
        meshDataTriangles.Add(new TriangleIndices(3, 2, 4));
        meshDataTriangles.Add(new TriangleIndices(4, 2, 1));

        TrianglesTesselation(meshDataVertices, meshDataTriangles);

        m_Vertices = new Vector3[meshDataVertices.Count];
        for (int i = 0, e = meshDataVertices.Count; i < e; ++i)
        {
            m_Vertices[i] = (Vector3)meshDataVertices[i];
        }

        m_VerticesOrig = new Vector3[m_Vertices.Length];
        m_Vertices.CopyTo(m_VerticesOrig, 0);

        m_Normals = new Vector3[m_Vertices.Length];
        for (int i = 0, e = m_Normals.Length; i < e; ++i)
        {
            m_Normals[i] = new Vector3(0.0f, 0.0f, -1.0f);
        }

        int[] triangles = new int[meshDataTriangles.Count * 3];
        int indice = 0;

        for (int i = 0, e = meshDataTriangles.Count; i < e; ++i)
        {
            TriangleIndices ti = (TriangleIndices)meshDataTriangles[i];
            triangles[indice++] = ti.m_Indice0;
            triangles[indice++] = ti.m_Indice1;
            triangles[indice++] = ti.m_Indice2;
        }

        BookHelper.RevertTriangles(triangles);

        Vector4[] tangents = new Vector4[m_Vertices.Length];
        for (int i = 0, e = tangents.Length; i < e; ++i)
        {
            tangents[i] = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
        }


        m_Mesh = new Mesh();
        m_Mesh.vertices = m_Vertices;
        m_Mesh.triangles = triangles;
        m_Mesh.tangents = tangents;

        MeshFilter mf = (MeshFilter)GetComponent(typeof(MeshFilter));
        mf.mesh = m_Mesh;

        ClearNormals();
        m_Mesh.RecalculateBounds();
        m_Mesh.MarkDynamic();


        m_UVs = new Vector2[m_Vertices.Length];
        m_UVs2 = new Vector2[m_Vertices.Length];
        UpdatePageUVCoodrinates(m_Vertices);
    }

    public void SetShadowIntensityValue(float inShadowIntensity, float inShadowIntensityCenter)
    {
        m_ShadowIntensity = inShadowIntensity;
        m_ShadowIntensityCenter = inShadowIntensityCenter;
    }

    public void ClearReset()
    {
        m_Reset = false;
    }

    /// <summary>
    /// Returns, in world space, where the page's left side currently lies. For a left cut these are
    /// the points where the bisector crosses the top and bottom edges; otherwise they are the rest
    /// top-left and bottom-left corners.
    /// </summary>
    public void GetLeftEdgePoints(ref Vector3 outTopLeftEdgePoint, ref Vector3 outBottomLeftEdgePoint)
    {
        if (m_EPageCut == E_PageCut.E_PC_Left)
        {
            // The intersection flag from BookHelper.LineIntersection is never read.
            bool s = false;
            outTopLeftEdgePoint = BookHelper.LineIntersection(
                m_VerticesOrig[3],
                m_VerticesOrig[2],
                m_BisectorTop,
                m_BisectorBottom,
                ref s);

            outBottomLeftEdgePoint = BookHelper.LineIntersection(
                m_VerticesOrig[0],
                m_VerticesOrig[1],
                m_BisectorTop,
                m_BisectorBottom,
                ref s);

            // Only x is clamped to the page; y comes from the edge line itself.
            outTopLeftEdgePoint.x = Mathf.Clamp(outTopLeftEdgePoint.x, -m_PageWidthHalf, m_PageWidthHalf);
            outBottomLeftEdgePoint.x = Mathf.Clamp(outBottomLeftEdgePoint.x, -m_PageWidthHalf, m_PageWidthHalf);
        }
        else
        {
            outTopLeftEdgePoint = m_VerticesOrig[3];
            outBottomLeftEdgePoint = m_VerticesOrig[0];
        }

        outTopLeftEdgePoint = transform.TransformPoint(outTopLeftEdgePoint);
        outBottomLeftEdgePoint = transform.TransformPoint(outBottomLeftEdgePoint);
    }

    /// <summary>
    /// Stores the cut side and turns the two world points into a local line spanning the whole
    /// page. The normal factor and shadow values are kept for UpdateNormals, and m_Reset is cleared
    /// so the next Reset restores the rest mesh.
    /// </summary>
    public void CutPage(E_PageCut inPageCut, Vector3 inT0Bisector, Vector3 inT1Bisector, float inNormalFactor, float inShadowIntensity, float inShadowIntensityCenter)
    {
        m_EPageCut = inPageCut;

        Vector3 t0l = transform.InverseTransformPoint(inT0Bisector);
        Vector3 t1l = transform.InverseTransformPoint(inT1Bisector);

        Vector3 vertPos = Vector3.up;
            
        // The midpoint is the line's base. The direction runs from the lower point to the higher
        // one, so its y component is never negative.
        Vector3 dirVector = (t0l + t1l) * 0.5f;

        if (t0l.y > t1l.y)
        {
            vertPos = (t0l - t1l).normalized;
        }
        else
        {
            vertPos = (t1l - t0l).normalized;  
        }

        // Each end sits twice the page height from the midpoint. Example: local points (0, 1) and
        // (0, -1) with height 3 give direction (0, 1), top (0, 6) and bottom (0, -6).
        m_BisectorTop = dirVector + vertPos * 2.0f * m_PageHeight;
        m_BisectorBottom = dirVector - vertPos * 2.0f * m_PageHeight;

        m_NormalFactor = inNormalFactor;
        m_ShadowIntensity = inShadowIntensity;
        m_ShadowIntensityCenter = inShadowIntensityCenter;
        ClearReset();
    }

    /// <summary>
    /// Moves one tessellated vertex onto the given point, but only when the line direction points
    /// upward. Candidates are vertices from index 5 on whose rest x approximately equals the
    /// point's x. The nearest one, closer than the page height, has its current position moved; if
    /// none qualifies, nothing changes.
    /// </summary>
    protected void FindAndSnapNearestVerticeOnUpEdge(Vector3 inLineDir, Vector3 inEdgeUpIntersection)
    {
        int iVert = -1;
        float dist = m_PageHeight * m_PageHeight;
        
        if (0 < Vector3.Dot(Vector3.up, inLineDir))
        {
            for (int i = 5, e = m_Vertices.Length; i < e; ++i)
            {
							if (Mathf.Approximately(m_VerticesOrig[i].x, inEdgeUpIntersection.x))
                {
                    float d = ( m_VerticesOrig[i]  - inEdgeUpIntersection).sqrMagnitude;
                    if (d < dist)
                    {
                        iVert = i;
                        dist = d;
                    }
                }
            }
        }

        if(-1 < iVert)
        {
            m_Vertices[iVert] = inEdgeUpIntersection;
        }
    }

    /// <summary>
    /// Restores the rest vertices, UVs, bounds and normals, and sets the center cut line and shadow
    /// values. The page's side is read from the sign of its local x.
    /// </summary>
    public virtual void Reset()
    {
        if (m_Reset == false)
        {
            m_VerticesOrig.CopyTo(m_Vertices, 0);

            UpdatePageUVCoodrinates(m_Vertices);

            m_Mesh.vertices = m_Vertices;
            m_Mesh.RecalculateBounds();
            ClearNormals();
            m_Reset = true;

            // Pages at negative local x get base (1, 0) and the others (0, 0); both use direction
            // (-1, 0).
            if (0.0f > transform.localPosition.x)
            {
                m_CutLineBaseCenter = new Vector2(1.0f, 0.0f);
            }
            else
            {
                m_CutLineBaseCenter = new Vector2(0.0f, 0.0f);
            }
            m_CutLineDirCenter = new Vector2(-1.0f, 0.0f);
            // Packs 1, the center shadow intensity, and the gradient factor twice.
            m_ShadowParams = new Vector4(1.0f, m_ShadowIntensityCenter, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor);
        }

    }

    /// <summary>
    /// Blends vertex normals between flat (0, 0, -1) and normals tilted toward (-1, 0, 0), near the
    /// bisector and near the page edge facing the parent's origin. With a tessellation factor of 3
    /// or less it returns early and the mesh keeps its previous normals.
    /// </summary>
    protected void UpdateNormals(Vector3 inLineDir)
    {
        if (3.0f < m_PageTessellationFactor)
        {
            Vector3 normal0 = new Vector3(0.0f, 0.0f, -1.0f);
            // Slerp by intensity: 0 gives (-1, 0, 0) and 1 gives flat. normalCut then moves
            // further toward flat by m_NormalFactor.
            Vector3 normal = Vector3.Slerp( new Vector3(-1.0f, 0.0f, 0.0f), normal0, m_ShadowIntensity).normalized;
            Vector3 normalCut = Vector3.Slerp(normal, normal0, m_NormalFactor).normalized;

            Vector3 normalCenter = Vector3.Slerp(new Vector3(-1.0f, 0.0f, 0.0f), normal0, m_ShadowIntensityCenter).normalized;

            float minMaxClam = m_PageWidth * m_ShadowGradientLenghtFactor;
            // The distance is negated for a left cut, so only vertices with a distance of at least
            // 0 get a new normal; the others keep their value in m_Normals.
            float dirSign = ( E_PageCut.E_PC_Left == m_EPageCut ) ? -1.0f : 1.0f;

            float dirBookSign = (0.0f < transform.localPosition.x) ? 1.0f: -1.0f;

            for (int i = 0, e = m_Vertices.Length; i < e; ++i)
            {
                Vector3 v = m_Vertices[i];

                Vector3 resultNormal = m_Normals[i];

                float distFactor = BookHelper.PointDistanceToLine(v, m_BisectorBottom, inLineDir) * dirSign;

                if (0.0f <= distFactor)
                {
                    // The normal goes from normalCut at the line to flat at minMaxClam from it;
                    // beyond that it is flat.
                    if (minMaxClam > distFactor)
                    {
                        resultNormal = Vector3.Slerp(normalCut, normal0, Mathf.Clamp(distFactor / minMaxClam, 0, 1));
                    }
                    else
                    {
                        resultNormal = normal0;
                    }
                }

                // v2 is the distance from the page edge facing the parent's origin. Example: width
                // 2, factor 0.3 and x = -0.7 on a page at positive local x give v2 = 0.3, halfway
                // between normalCenter and flat.
                float v2 = v.x * dirBookSign + m_PageWidthHalf;
                if (v2 < minMaxClam)
                {
                    Vector3 nCenter = Vector3.Slerp(normalCenter, normal0, v2 / minMaxClam);
                    // A larger z lies farther from (0, 0, -1), so the more tilted of the two
                    // normals wins.
                    resultNormal = (resultNormal.z > nCenter.z) ? resultNormal : nCenter;
                }
                m_Normals[i] = resultNormal;
            }

            m_Mesh.normals = m_Normals;
        }
    }

    /// <summary>
    /// Sets every normal to flat except those in the strip near the edge facing the parent's
    /// origin, which get the same center gradient as in UpdateNormals, then uploads them to the
    /// mesh.
    /// </summary>
    protected void ClearNormals()
    {
        Vector3 normal0 = new Vector3(0.0f, 0.0f, -1.0f);
        Vector3 normalCenter = Vector3.Slerp(new Vector3(-1.0f, 0.0f, 0.0f), normal0, m_ShadowIntensityCenter).normalized;

        float minMaxClam = m_PageWidth * m_ShadowGradientLenghtFactor;
        float dirBookSign = (0.0f < transform.localPosition.x) ? 1.0f: -1.0f;

        for (int i = 0, e = m_Vertices.Length; i < e; ++i)
        {
            Vector3 v = m_Vertices[i];
            float v2 = v.x * dirBookSign + m_PageWidthHalf;
            if (v2 < minMaxClam)
            {
                m_Normals[i] = Vector3.Slerp(normalCenter, normal0, v2 / minMaxClam);
            }
            else
            {
                m_Normals[i] = normal0;
            }
        }

        m_Mesh.normals = m_Normals;
    }

    /// <summary>
    /// A mutable index triple; being a reference type, edits made through the list during
    /// tessellation change the stored triangle.
    /// </summary>
    protected class TriangleIndices : UnityEngine.Object
    {
        public int m_Indice0;
        public int m_Indice1;
        public int m_Indice2;

        public TriangleIndices(int inIndice0, int inIndice1, int inIndice2)
        {
            m_Indice0 = inIndice0;
            m_Indice1 = inIndice1;
            m_Indice2 = inIndice2;
        }
    }


    /// <summary>
    /// Splits triangles until no edge exceeds the page height divided by the tessellation factor;
    /// height 3 and factor 16 allow edges up to 0.1875. Each pass walks backward from its starting
    /// count, so triangles appended during a pass wait for the next. Passes repeat until one makes
    /// no split.
    /// </summary>
    protected void TrianglesTesselation(ArrayList inVerticesList, ArrayList inTrianglesList)
    {
        bool isChanged = true;
        float maxTriEdgeSize = m_PageHeight / m_PageTessellationFactor;
        while (isChanged)
        {
            isChanged = false;
            int i = inTrianglesList.Count;
            while (0 < i--)
            {
                TriangleIndices ti = (TriangleIndices)inTrianglesList[i];

                Vector3 v0 = (Vector3)inVerticesList[ti.m_Indice0];
                Vector3 v1 = (Vector3)inVerticesList[ti.m_Indice1];
                Vector3 v2 = (Vector3)inVerticesList[ti.m_Indice2];

                float r01 = (v0 - v1).magnitude;
                float r12 = (v1 - v2).magnitude;
                float r20 = (v2 - v0).magnitude;

                // The longest edge, if too long, gets its midpoint appended. One index of this
                // triangle is replaced by that midpoint and a second triangle is appended to cover
                // the rest. Example: triangle (0, 4, 1) on a 2 by 3 page has a bottom edge of 2,
                // longer than the 1.80 center edges, so it is split at (0, -1.5).
                if (r01 > r12)
                {
                    if (r01 > r20)
                    {
                        if (r01 > maxTriEdgeSize)
                        {
                            TriangleIndices newTi = new TriangleIndices(ti.m_Indice0, (int)inVerticesList.Count, ti.m_Indice2);
                            ti.m_Indice0 = inVerticesList.Count;

                            inTrianglesList.Add(newTi);
                            inVerticesList.Add((v0 + v1) * 0.5f);

                            isChanged = true;
                        }
                    }
                    else
                    {
                        if (r20 > maxTriEdgeSize)
                        {
                            TriangleIndices newTi = new TriangleIndices(ti.m_Indice0, ti.m_Indice1, (int)inVerticesList.Count);
                            ti.m_Indice0 = inVerticesList.Count;

                            inTrianglesList.Add(newTi);
                            inVerticesList.Add((v2 + v0) * 0.5f);
                            isChanged = true;
                        }
                    }
                }
                else
                {
                    if (r12 > r20)
                    {
                        if (r12 > maxTriEdgeSize)
                        {
                            TriangleIndices newTi = new TriangleIndices(ti.m_Indice0, ti.m_Indice1, (int)inVerticesList.Count);
                            ti.m_Indice1 = inVerticesList.Count;

                            inTrianglesList.Add(newTi);
                            inVerticesList.Add((v1 + v2) * 0.5f);
                            isChanged = true;
                        }
                    }
                    else
                    {
                        if (r20 > maxTriEdgeSize)
                        {
                            TriangleIndices newTi = new TriangleIndices(ti.m_Indice0, ti.m_Indice1, (int)inVerticesList.Count);
                            ti.m_Indice0 = inVerticesList.Count;

                            inTrianglesList.Add(newTi);
                            inVerticesList.Add((v2 + v0) * 0.5f);
                            isChanged = true;
                        }
                    }
                }
            }
        }

    }

    protected void UpdatePageUVCoodrinates(Vector3[] inVertices)
    {
        // Stretches uv2's v range so one unit covers one page width on both axes. Example: width 2
        // and height 3 give 0.25, so v runs from -0.25 to 1.25.
        float widthPerHeightAdd = (m_PageHeight / m_PageWidth - 1.0f) * 0.5f;

        // uv maps x onto 0.36 to 1 and y onto 0 to 1.
        UVMapping(m_UVs, inVertices, 0.36f, 1.0f, 0.0f, 1.0f);
        UVMapping(m_UVs2, inVertices, 0.0f, 1.0f, -widthPerHeightAdd, 1.0f + widthPerHeightAdd);

        m_Mesh.uv = m_UVs;
        m_Mesh.uv2 = m_UVs2;
    }

    /// <summary>
    /// Maps page coordinates linearly into the given rectangle: the left and bottom edges get
    /// inUVLeft and inUVBottom, the right and top edges get inUVRight and inUVTop. It loops over
    /// inUVs, so inVertices must be at least as long.
    /// </summary>
    protected void UVMapping(Vector2[] inUVs, Vector3[] inVertices, float inUVLeft, float inUVRight, float inUVBottom, float inUVTop)
    {
        float uvW = (inUVRight - inUVLeft);
        float uvH = (inUVTop - inUVBottom);

        for (int i = 0, e = inUVs.Length; i < e; ++i)
        {
            Vector3 v = inVertices[i];
            Vector2 uv = inUVs[i];
            uv.x = (v.x + m_PageWidthHalf) / m_PageWidth;
            uv.x = uv.x * uvW + inUVLeft;

            uv.y = (v.y + m_PageHeightHalf) / m_PageHeight;
            uv.y = uv.y * uvH + inUVBottom;

            inUVs[i] = uv;
        }
    }

    /// <summary>
    /// Requires a MeshRenderer on the same GameObject; the mesh itself is left unchanged.
    /// </summary>
    public void SetVisible(bool inOn)
    {
            MeshRenderer mr = (MeshRenderer)GetComponent(typeof(MeshRenderer));
            mr.enabled = inOn;
       
    }
}

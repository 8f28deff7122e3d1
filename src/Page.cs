/*
 * Folds a page mesh along the bisector line from m_BisectorBottom to m_BisectorTop, using state
 * held in PageBase. Vertices on the cut side are slid along their own row onto the bisector. Where
 * the bisector crosses the page's outer vertical edge, vertices can snap to that point. UVs,
 * vertices, bounds and normals are then refreshed, and cut-line and shadow parameters are computed
 * for shading.
 */
using UnityEngine;

/** \<summary> Simple representation of book Page </summary> */
public class Page : PageBase
{
  #region PUBLIC METHODS
  public void UpdatePage()
  {
    // While m_Reset is set, the mesh and shadow parameters keep their previous values.
    if (m_Reset) return; //костыль для смены страницы при обновлении Мануала

    // if bisector line intersectos right or left edge, provide 2.5D cut
    bool hitAlone = false;
    Vector3 aloneCutPoint = Vector3.zero;

    // A negative local x means the left page, so the edge through vertices 0 and 3 is tested.
    // Otherwise vertices 1 and 2 are used. The crossing counts only if its y lies between that
    // edge's two vertices.
    if (0 > transform.localPosition.x)
    {
      aloneCutPoint = BookHelper.LineIntersection(m_VerticesOrig[0], m_VerticesOrig[3], m_BisectorTop, m_BisectorBottom, ref hitAlone);
      if (hitAlone)
      {
        if (aloneCutPoint.y < m_VerticesOrig[0].y || aloneCutPoint.y > m_VerticesOrig[3].y)
        {
          hitAlone = false;
        }
      }
    }
    else
    {
      aloneCutPoint = BookHelper.LineIntersection(m_VerticesOrig[1], m_VerticesOrig[2], m_BisectorTop, m_BisectorBottom, ref hitAlone);
      if (hitAlone)
      {
        if (aloneCutPoint.y < m_VerticesOrig[1].y || aloneCutPoint.y > m_VerticesOrig[2].y)
        {
          hitAlone = false;
        }
      }
    }

    Vector3 pageNormVector = (m_BisectorTop - m_BisectorBottom).normalized;
    bool sideRightOrLeft = 0 < transform.localPosition.x ? true : false;

    // For each vertex in mesh
    for (int vertInd = 0, verticesCount = m_Vertices.Length; vertInd < verticesCount; ++vertInd)
    {
      bool doIntersect = false;

      Vector3 vertex = m_VerticesOrig[vertInd];
      // check vertex side
      float vertexSide = BookHelper.PointDistanceToLine(vertex, m_BisectorBottom, pageNormVector);

      if (E_PageCut.E_PC_Right == m_EPageCut)
      {
        if (0 < vertexSide)
        {
          vertex = BookHelper.LineIntersection(vertex, new Vector3(m_PageWidth, vertex.y), m_BisectorBottom, m_BisectorTop, ref doIntersect);

          // On the right page, a slid vertex past half width is replaced by the edge crossing
          // point.
          if (hitAlone && vertex.x > m_PageWidthHalf && sideRightOrLeft)
          {
            vertex = aloneCutPoint;
          }
        }
      }
      else
      {
        if (0 > vertexSide)
        {
          vertex = BookHelper.LineIntersection(vertex, new Vector3(-m_PageWidth, vertex.y), m_BisectorBottom, m_BisectorTop, ref doIntersect);

          if (hitAlone && vertex.x < -m_PageWidthHalf && !sideRightOrLeft)
          {
            vertex = aloneCutPoint;
          }
        }
      }

      m_Vertices[vertInd] = vertex;
    }

    if (hitAlone)
    {
      FindAndSnapNearestVerticeOnUpEdge(pageNormVector, aloneCutPoint);
    }

    UpdatePageUVCoodrinates(m_Vertices);

    // The vertices must be assigned before RecalculateBounds so the bounds follow the folded
    // shape.
    m_Mesh.vertices = m_Vertices;
    m_Mesh.RecalculateBounds();

    UpdateNormals(pageNormVector);

    // maths for page shadow animation (5%? of error should be acceptable)
    // result is given [-1; 1] over Book
    Vector3 up = BookHelper.LineIntersection(m_VerticesOrig[0], m_VerticesOrig[1], m_BisectorTop, m_BisectorBottom, ref hitAlone);
    Vector3 down = BookHelper.LineIntersection(m_VerticesOrig[2], m_VerticesOrig[3], m_BisectorTop, m_BisectorBottom, ref hitAlone);
    Vector3 d = (down - up).normalized;
    up.x += m_VerticesOrig[1].x;
    // Rescales x against the edge through vertices 0 and 1: with x0 = -2 and x1 = 2, up.x = 1
    // becomes (1 + 2) / 4 = 0.75.
    up.x /= m_VerticesOrig[1].x - m_VerticesOrig[0].x;
    // For a page 1.5 times taller than wide, the base y is (1.5 - 1) × -0.5 = -0.25.
    m_CutLineBase = new Vector2(up.x, (m_PageHeight/m_PageWidth-1) * -0.5f );
    m_CutLineDir = new Vector2(-d.y, d.x);
    // The centre line starts at x = 1 on the left page and at x = 0 on the right, always pointing
    // along -X.
    if( 0 > transform.localPosition.x )
    {
      m_CutLineBaseCenter = new Vector2(1f, 0f);
    }
    else
    {
      m_CutLineBaseCenter = new Vector2(0f, 0f);
    }
    m_CutLineDirCenter = new Vector2(-1f, 0f);
    // The first component is clamped to at most 1, and the last two components both carry the
    // gradient length factor.
    m_ShadowParams = new Vector4( Mathf.Min(1f, m_ShadowIntensity + m_NormalFactor), m_ShadowIntensityCenter, m_ShadowGradientLenghtFactor, m_ShadowGradientLenghtFactor );
  }
  #endregion
}

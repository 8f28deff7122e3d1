/*
 * Static 2D geometry helpers for the book meshes: wrapping an angle by one turn, intersecting two
 * infinite lines in the XY plane, and computing a signed point-to-line distance and unit normals.
 * Each normal is the line direction turned a quarter turn counter-clockwise.
 */
using UnityEngine;

public class BookHelper : Object
{
  static float m_Tau = 2 * Mathf.PI;

  /// <summary>
  /// Shifts by one full turn at most, so 7 becomes about 0.717 while 13 only becomes about 6.717;
  /// exactly 0 and tau are returned unchanged.
  /// </summary>
  public static float AngleClip(float inAngle)
  {
    float ang = inAngle;

    if (m_Tau < ang)
    {
      ang -= m_Tau;
    }
    else if (0 > ang)
    {
      ang += m_Tau;
    }

    return ang;
  }

  /// <summary>
  /// Treats both inputs as infinite lines A·x + B·y = C, using only x and y. For (0,0)-(1,1) and
  /// (0,1)-(1,0), the denominator is -2 and the result is (0.5, 0.5, 0). Parallel lines return zero
  /// with outHit false.
  /// </summary>
  public static Vector3 LineIntersection(Vector3 inStartA, Vector3 inEndA, Vector3 inStartB, Vector3 inEndB, ref bool outHit)
  {
    Vector3 intersection = Vector3.zero;

    float A1 = inEndA.y - inStartA.y;
    float B1 = inStartA.x - inEndA.x;
    float C1 = A1 * (inStartA.x) + B1 * (inStartA.y);

    float A2 = inEndB.y - inStartB.y;
    float B2 = inStartB.x - inEndB.x;
    float C2 = A2 * (inStartB.x) + B2 * (inStartB.y);

    float denominator = A1 * B2 - A2 * B1;

    if (denominator != 0)
    {
      outHit = true;
      float x1 = (B2 * C1 - B1 * C2) / (denominator);
      float y1 = (A1 * C2 - A2 * C1) / (denominator);
      intersection = new Vector3(x1, y1, 0);
    }
    else
    {
      outHit = false;
    }

    return intersection;
  }

  public static float PointDistanceToLine(Vector2 inPoint, Vector2 inLineBase, Vector2 inLineDir)
  {
    Vector2 norm = new Vector2(-inLineDir.y, inLineDir.x);
    norm.Normalize();
    return Vector2.Dot(inPoint, norm) - Vector2.Dot(inLineBase, norm);
  }

  public static Vector2 LineNormal(Vector2 inLineBase, Vector2 inLineDir)
  {
    Vector2 norm = new Vector2(-inLineDir.y, inLineDir.x);
    return norm.normalized;
  }

  public static Vector3 LineNormal3(Vector3 inLineBase, Vector3 inLineDir)
  {
    Vector3 norm = new Vector3(-inLineDir.y, inLineDir.x);
    return norm.normalized;
  }

  public static void RevertTriangles(int[] triangles)
  {
  }
};

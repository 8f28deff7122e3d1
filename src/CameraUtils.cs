/*
 * Static helpers for fitting cameras to objects: build an off-center perspective matrix, list the
 * eight corners of a Bounds, project them to screen space with a camera, then pick the extreme
 * projected points by x, y or depth, or compute the field of view that spans an object. Overloads
 * that return arrays allocate new ones; the ref overloads write into the caller's array instead.
 */
using UnityEngine;

public class CameraUtils
{
    /// <summary>
    /// Builds the standard off-axis perspective matrix, with clip-space depth mapped to -1..1 and w
    /// set to minus eye-space z. Example: left -1, right 1, bottom -1, top 1, near 1 gives x = y =
    /// 1 and a = b = 0, a symmetric 90-degree frustum. Equal left and right, bottom and top, or
    /// near and far divide by zero.
    /// </summary>
    public static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
    {
        float x = 2.0F * near / (right - left);
        float y = 2.0F * near / (top - bottom);
        float a = (right + left) / (right - left);
        float b = (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0F * far * near) / (far - near);
        float e = -1.0F;
        Matrix4x4 m;
        m = new Matrix4x4();
        m[0, 0] = x; m[0, 1] = 0; m[0, 2] = a; m[0, 3] = 0;
        m[1, 0] = 0; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0;
        m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = c; m[2, 3] = d;
        m[3, 0] = 0; m[3, 1] = 0; m[3, 2] = e; m[3, 3] = 0;
        return m;
    }

    public static Vector3[] GetBoundingVertices(Bounds b)
    {
        // Index 0 is the min corner and 1 the max corner; 2 to 7 are the six mixed corners, each
        // coordinate taken from one or the other.
        Vector3[] ret = new Vector3[8];
        ret[0] = b.min;
        ret[1] = b.max;
        ret[2] = new Vector3(ret[0].x, ret[0].y, ret[1].z);
        ret[3] = new Vector3(ret[0].x, ret[1].y, ret[0].z);
        ret[4] = new Vector3(ret[1].x, ret[0].y, ret[0].z);
        ret[5] = new Vector3(ret[0].x, ret[1].y, ret[1].z);
        ret[6] = new Vector3(ret[1].x, ret[0].y, ret[1].z);
        ret[7] = new Vector3(ret[1].x, ret[1].y, ret[0].z);
        return ret;
    }

    /// <summary>
    /// Same corner order as the allocating overload; toFill must already hold at least eight
    /// elements.
    /// </summary>
    public static void GetBoundingVertices(Bounds b, ref Vector3[] toFill)
    {
        toFill[0] = b.min;
        toFill[1] = b.max;
        toFill[2] = new Vector3(toFill[0].x, toFill[0].y, toFill[1].z);
        toFill[3] = new Vector3(toFill[0].x, toFill[1].y, toFill[0].z);
        toFill[4] = new Vector3(toFill[1].x, toFill[0].y, toFill[0].z);
        toFill[5] = new Vector3(toFill[0].x, toFill[1].y, toFill[1].z);
        toFill[6] = new Vector3(toFill[1].x, toFill[0].y, toFill[1].z);
        toFill[7] = new Vector3(toFill[1].x, toFill[1].y, toFill[0].z);
    }

    public static Vector3[] ProjectBoundsIntoScreenCoords(Vector3[] verts, Camera camToProject)
    {
        int num = verts.Length;
        Vector3[] ret = new Vector3[num];
        for (int i = 0; i < num; ++i)
        {
            // WorldToScreenPoint gives pixel x and y, and in z the distance in world units from
            // the camera, which FindClosestPoint and FindFurthermostPoint compare.
            ret[i] = camToProject.WorldToScreenPoint(verts[i]);
        }
        return ret;
    }

    public static void ProjectBoundsIntoScreenCoords(ref Vector3[] vertsToModify, Camera camToProject)
    {
        for (int i = 0, max = vertsToModify.Length; i < max; ++i)
        {
            vertsToModify[i] = camToProject.WorldToScreenPoint(vertsToModify[i]);
        }
    }

    /// <summary>
    /// Full angle in degrees that makes an object of width objSize at distance dist fill the view;
    /// objPos is not read. Example: size 2 at distance 1 gives 2 * atan(1) = 90 degrees.
    /// </summary>
    public static float GetFOVtoObserve(Vector3 objPos, float objSize, float dist)
    {
        return (2 * Mathf.Atan(objSize * 0.5f / dist) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Returns the whole vertices with the lowest and highest y, the first one winning ties; an
    /// empty array yields two zero vectors. A vertex that raises max.y cannot also lie below min.y,
    /// so one branch per vertex suffices.
    /// </summary>
    public static void FindMinAndMaxFromScreenAABBsVertical(Vector3[] verts, out Vector3 minVec, out Vector3 maxVec)
    {
        int count = verts.Length;
        if (count > 0)
        {
            maxVec = verts[0];
            minVec = verts[0];
            for (int i = 0; i < count; ++i)
            {
                if (verts[i].y > maxVec.y)
                {
                    maxVec = verts[i];
                }
                else if (verts[i].y < minVec.y)
                {
                    minVec = verts[i];
                }
            }
        }
        else
        {
            maxVec = Vector3.zero;
            minVec = Vector3.zero;
        }
    }

    /// <summary>
    /// Same search as the vertical version, but comparing x.
    /// </summary>
    public static void FindMinAndMaxFromScreenAABBsHorizontal(Vector3[] verts, out Vector3 minVec, out Vector3 maxVec)
    {
        int count = verts.Length;
        if (count > 0)
        {
            maxVec = verts[0];
            minVec = verts[0];
            for (int i = 0; i < count; ++i)
            {
                if (verts[i].x > maxVec.x)
                {
                    maxVec = verts[i];
                }
                else if (verts[i].x < minVec.x)
                {
                    minVec = verts[i];
                }
            }
        }
        else
        {
            maxVec = Vector3.zero;
            minVec = Vector3.zero;
        }
    }

    /// <summary>
    /// Smallest z, which is the point nearest the camera when the points came from
    /// WorldToScreenPoint; empty input returns Vector3.zero.
    /// </summary>
    public static Vector3 FindClosestPoint(Vector3[] verts)
    {
        int count = verts.Length;
        if (count > 0)
        {
            Vector3 minVec = verts[0];
            for (int i = 0; i < count; ++i)
            {
                if (verts[i].z < minVec.z)
                {
                    minVec = verts[i];
                }
            }
            return minVec;
        }
        else
        {
            return Vector3.zero;
        }
    }

    public static Vector3 FindFurthermostPoint(Vector3[] verts)
    {
        int count = verts.Length;
        if (count > 0)
        {
            Vector3 maxVec = verts[0];
            for (int i = 0; i < count; ++i)
            {
                if (verts[i].z > maxVec.z)
                {
                    maxVec = verts[i];
                }
            }
            return maxVec;
        }
        else
        {
            return Vector3.zero;
        }
    }
}

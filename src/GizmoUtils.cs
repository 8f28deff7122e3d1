using UnityEngine;

/// <summary>
/// Contains utils for drawing gizmos.
/// </summary>
public static class GizmoUtils
{	
	
    /// <summary>
    /// Draws an arrow, to visualize in editor look point (if SentOffset is 0) of much easier if don't want to see it from far away.
    /// </summary>
    public static void DrawOrientation(Transform inTransform, float inSize = 0.35f, float inPosOffset = -1)
    {
        // A negative offset means use inSize, so by default the arrow starts one length ahead of
        // the transform.
        inPosOffset = inPosOffset < 0 ? inSize : inPosOffset;

        Transform t = inTransform;
        Vector3 p1 = t.position + t.forward * (inPosOffset);
        Vector3 p2 = t.position + t.forward * (inPosOffset + inSize);

        Vector3 right;
        Vector3 up;
        up = new Vector3();
        right = new Vector3();

        Vector3 normForward = p2 - p1;
        // OrthoNormalize makes normForward unit length, so the head is always 0.12 long and 0.08
        // wide whatever inSize is.
        Vector3.OrthoNormalize(ref normForward, ref up, ref right);

        Vector3 edgeBegin = p2 - normForward * 0.12f;
        up *= 0.08f;
        right *= 0.08f;

        Gizmos.DrawLine(p2, p1);
        Gizmos.DrawLine(p2, edgeBegin + up);
        Gizmos.DrawLine(p2, edgeBegin - up);
        Gizmos.DrawLine(p2, edgeBegin + right);
        Gizmos.DrawLine(p2, edgeBegin - right);
    }

    /// <summary>
    /// Draws a cube and sphere above, like sort of human-like stick.
    /// </summary>
    public static void DrawStick(Transform inTransform, float inHeight = 1.8f, float inPosOffset = -1)
    {
        // The cube is centred at half height so its base sits on the transform. The sphere centre
        // is 0.3 above the top with radius 0.25, leaving a 0.05 gap.
        Gizmos.DrawCube(inTransform.position + Vector3.up * inHeight * 0.5f, new Vector3(0.4f, inHeight, 0.4f));
        Gizmos.DrawSphere(inTransform.position + Vector3.up * (inHeight + 0.3f), 0.25f);
    }
}

/*
 * Places an orthographic camera used as a sticker projector. A screen point becomes a view ray,
 * the ray is hit against a model (by an optional precise shop query, otherwise by the model's
 * bounds), and the projector is moved to the hit point and rolled by the sticker rotation,
 * optionally also aimed along the ray. SetupProjector runs first in every alignment, so clip
 * planes and size are set before the pose.
 */
using UnityEngine;

public static class StickerUtility
{
    public const int MAX_STICKERS = 100;

    public const float MIN_STICKER_SIZE = 0.025f;
    public const float DEFAULT_STICKER_SIZE = 1f;
    public const float MAX_STICKER_SIZE = 2f;

    public const float PROJECTOR_NEAR = 0.2f;
    public const float PROJECTOR_FAR = 50f;

    public const float PICKER_NEAR = 0f;
    public const float PICKER_FAR = 50f;
    public const float PICKER_SIZE = 0.0050000004f;

    public static Ray ConstructViewRay(Camera viewCamera, Vector2 screenPoint)
    {
        // Dividing by the screen size gives 0..1 viewport coordinates; for example, (400,300) on
        // 800x600 becomes (0.5,0.5).
        var viewportPoint = new Vector2(
            screenPoint.x/Screen.width,
            screenPoint.y/Screen.height);
        return viewCamera.ViewportPointToRay(viewportPoint);
    }

    public static void AlignProjector(Camera projector, Vector3 position, float rotation, float projectionSize)
    {
        AlignProjector(projector, position, rotation, projectionSize, PROJECTOR_NEAR, PROJECTOR_FAR);
    }

    public static void AlignProjector(Camera projector, Vector3 position, float rotation, float projectionSize, float near, float far)
    {
        SetupProjector(projector, projectionSize, near, far);

        var t = projector.transform;
        t.position = position;
        // Only roll is set, relative to the parent, so this overload does not aim the projector.
        t.localRotation = Quaternion.Euler(0f, 0f, rotation);
    }

    public static void AlignProjector(Camera projector, Ray viewRay, Vector3 position, float rotation, float projectionSize)
    {
        AlignProjector(projector, viewRay, position, rotation, projectionSize, PROJECTOR_NEAR, PROJECTOR_FAR);
    }

    public static void AlignProjector(Camera projector, Ray viewRay, Vector3 position, float rotation, float projectionSize, float near, float far)
    {
        SetupProjector(projector, projectionSize, near, far);

        var t = projector.transform;
        t.position = position;
        t.rotation = Quaternion.LookRotation(viewRay.direction);

        // After aiming along the ray, the roll component is replaced by the requested rotation
        // while pitch and yaw are kept.
        var angles = t.localRotation.eulerAngles;
        angles.z = rotation;
        t.localRotation = Quaternion.Euler(angles);
    }

    public static void AlignProjector(Camera projector, Camera viewCamera, Bounds modelBounds, Vector2 screenPoint,
        float rotation, float projectionSize, bool alignToScreen)
    {
        AlignProjector(projector, viewCamera, modelBounds, screenPoint, rotation, projectionSize,
            alignToScreen, false, false);
    }

    public static void AlignProjector(Camera projector, Camera viewCamera, Bounds modelBounds, Vector2 screenPoint,
        float rotation, float projectionSize, bool alignToScreen, bool usePreciseIntersection, bool resetIntersectionData)
    {
        var stickerRay = ConstructViewRay(viewCamera, screenPoint);

        Vector3 destPoint;
        if (!usePreciseIntersection ||
            // We preffer the precise intersection data from SHOP; 
            // but it works for the SHOP objects only, so other objects STILL needs this check
            !StickerShop.Workbench.Intersection(screenPoint, resetIntersectionData, out destPoint))
        {
            float distanceToHit;
            // Bounds is a value type, so growing it changes only this local copy. Each miss grows
            // the extents by 10%, up to nine times (about 2.36x in all); after that, the distance
            // from the camera to the bounds centre is used instead.
            int grower = 10; // Safe limit; the bounds are not grown forever
            while (!modelBounds.IntersectRay(stickerRay, out distanceToHit))
            {
                if ((--grower) > 0)
                {
                    modelBounds.extents *= 1.1f;
                }
                else
                {
                    distanceToHit = Vector3.Distance(viewCamera.transform.position, modelBounds.center);
                    break;
                }
            }

            // The hit point lies distanceToHit along the ray's normalized direction from its
            // origin.
            destPoint = stickerRay.origin + stickerRay.direction*distanceToHit;
        }

        if (alignToScreen)
        {
            AlignProjector(projector, stickerRay, destPoint, rotation, projectionSize);
        }
        else
        {
            AlignProjector(projector, destPoint, rotation, projectionSize);
        }
    }

    private static void SetupProjector(Camera projector, float projectionSize, float near, float far)
    {
        projector.nearClipPlane = near;
        projector.farClipPlane = far;
        // With aspect 1 the projected area is a square whose side is twice projectionSize.
        projector.aspect = 1f;

        projector.orthographic = true;
        projector.orthographicSize = projectionSize;
    }
}

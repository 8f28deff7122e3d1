/*
 * Classifies a tap point into one of seven rectangular zones built from the book bounds, or None.
 * InitPlaces must run first. Zones sit in an array in enum order, so each value below None is also
 * its index. Each rectangle can be moved, scaled or disabled, and a global shift is added to every
 * tap point. The first active zone in array order that contains the point wins, and the result is
 * kept for GetLastRequestResult.
 */
using System;
using UnityEngine;

/// <summary>
/// Places are divided into several parts.
/// </summary>
public class TapPlacesManager : UnityEngine.Object
{
    public enum E_TapPlaceType
    {
        MovePlace,
        ClosePlace,
        PageLeft,
        PageRight,
        BookLeft,
        BookRight,
        BookRightTouch,
        None
    }

    /// <summary>
    /// Indexed by E_TapPlaceType; the order also decides which of two overlapping zones wins.
    /// </summary>
    TapPlace[] m_TapPlaces;

    Vector3 m_TapPlacesShift;

    /// <summary>
    /// Holds MovePlace, the enum default, until GetTapPlaceType is first called.
    /// </summary>
    E_TapPlaceType m_LastRequestResult;


    public TapPlacesManager()
    {
    }

    /// <summary>
    /// Init places. All places placed in 2D bouding rectangle.
    /// </summary>
    public void InitPlaces(Bounds inBookBounds)
    {
        // MovePlace and ClosePlace are centered on the bounds' max corner; MovePlace is larger and
        // checked first, so it covers ClosePlace unless moved, scaled or disabled. PageLeft and
        // PageRight cover the outer 75 percent of each half. Taps nearer the middle fall to
        // BookLeft or BookRight. Example: bounds (-2, -1.5) to (2, 1.5) give PageLeft x from -2 to
        // -0.5.
        m_TapPlaces = new TapPlace[7]
        {
           new TapPlace( 
                E_TapPlaceType.MovePlace,
                new Vector2(inBookBounds.max.x - inBookBounds.max.x * 0.2f, inBookBounds.max.y - inBookBounds.max.x * 0.15f),
                new Vector2(inBookBounds.max.x + inBookBounds.max.x * 0.2f, inBookBounds.max.y + inBookBounds.max.x * 0.15f)),
            new TapPlace( 
                E_TapPlaceType.ClosePlace,
                new Vector2(inBookBounds.max.x - inBookBounds.max.x * 0.1f, inBookBounds.max.y - inBookBounds.max.x * 0.1f),
                new Vector2(inBookBounds.max.x + inBookBounds.max.x * 0.1f, inBookBounds.max.y + inBookBounds.max.x * 0.1f)),
            new TapPlace(
                E_TapPlaceType.PageLeft,
                new Vector2(inBookBounds.min.x,                                     inBookBounds.min.y),
                new Vector2(inBookBounds.min.x + inBookBounds.extents.x * 0.75f,    inBookBounds.min.y + inBookBounds.size.y)),
            new TapPlace(
                E_TapPlaceType.PageRight,
                new Vector2(inBookBounds.max.x - inBookBounds.extents.x * 0.75f,    inBookBounds.max.y - inBookBounds.size.y),
                new Vector2(inBookBounds.max.x,                                     inBookBounds.max.y)),
            new TapPlace(
                E_TapPlaceType.BookLeft,
                new Vector2(inBookBounds.min.x,                                     inBookBounds.min.y),
                new Vector2(inBookBounds.min.x + inBookBounds.extents.x,            inBookBounds.min.y + inBookBounds.size.y)),
            new TapPlace(
                E_TapPlaceType.BookRight,
                new Vector2(inBookBounds.max.x - inBookBounds.extents.x,            inBookBounds.max.y - inBookBounds.size.y),
                new Vector2(inBookBounds.max.x,                                     inBookBounds.max.y)),
            new TapPlace(
                E_TapPlaceType.BookRightTouch,
                new Vector2(inBookBounds.max.x,                                     inBookBounds.max.y - inBookBounds.size.y),
                new Vector2(inBookBounds.max.x * 2.0f,                              inBookBounds.max.y))
        };
    }

    /// <summary>
    /// Returns tap place type by approriate point.
    /// </summary>
    public E_TapPlaceType GetTapPlaceType(Vector3 inTapPosition)
    {
        inTapPosition += m_TapPlacesShift;
        E_TapPlaceType eTapPlaceType = E_TapPlaceType.None;
        for (int i = 0, e = m_TapPlaces.Length; i < e; ++i)
        {
            TapPlace tp = m_TapPlaces[i];

            // Strict comparisons leave out points lying exactly on a rectangle edge.
            if (tp.m_IsActive)

                if ((tp.m_Min.x < inTapPosition.x) && (tp.m_Max.x > inTapPosition.x) && (tp.m_Min.y < inTapPosition.y) && (tp.m_Max.y > inTapPosition.y))
                {
                    eTapPlaceType = tp.m_ETapPlaceType;
                    break;
                }
        }

        m_LastRequestResult = eTapPlaceType;

        return eTapPlaceType;
    }

    public E_TapPlaceType GetLastRequestResult()
    {
        return m_LastRequestResult;
    }

    public void SetTapPlaceShift(E_TapPlaceType inETapPlaceType, Vector2 inShift)
    {
        // Rejects None, whose value 7 is past the end of the array.
        if ((int)inETapPlaceType < 7 )
        {
            TapPlace tp = m_TapPlaces[(int)inETapPlaceType];
            tp.m_Shift = inShift;
            // The rectangle is rebuilt from the original corners around their center, so shift and
            // scale never compound. Example: (0, 0) to (2, 2) with scale 0.5 and shift (1, 0)
            // becomes (1.5, 0.5) to (2.5, 1.5).
            Vector2 c = (tp.m_MaxOrig + tp.m_MinOrig) * 0.5f;
            tp.m_Min = c + tp.m_Shift + (tp.m_MinOrig - c) * tp.m_Scale;
            tp.m_Max = c + tp.m_Shift + (tp.m_MaxOrig - c) * tp.m_Scale;
        }
    }

    public void SetTapPlaceScale(E_TapPlaceType inETapPlaceType, float inScale)
    {
        if ((int)inETapPlaceType < 7)
        {
            TapPlace tp = m_TapPlaces[(int)inETapPlaceType];
            tp.m_Scale = inScale;
            Vector2 c = (tp.m_MaxOrig + tp.m_MinOrig) * 0.5f;
            tp.m_Min = c + tp.m_Shift + (tp.m_MinOrig - c) * tp.m_Scale;
            tp.m_Max = c + tp.m_Shift + (tp.m_MaxOrig - c) * tp.m_Scale;
        }
    }

    public void ActiveTapPlace(E_TapPlaceType inETapPlaceType, bool inActive)
    {
        if ((int)inETapPlaceType < 7)
        {
            TapPlace tp = m_TapPlaces[(int)inETapPlaceType];
            tp.m_IsActive = inActive;
            // ClosePlace ends up inactive whatever inActive is; the constructor starts it active.
            if (inETapPlaceType == E_TapPlaceType.ClosePlace)
            {
                tp.m_IsActive = false;
            }
        }
    }

    /// <summary>
    /// Draws each zone's diagonal from min to max in red through inTransform, inactive zones
    /// included.
    /// </summary>
    public void DebugRender(Matrix4x4 inTransform)
    {
        for (int i = 0, e = m_TapPlaces.Length; i < e; ++i)
        {
            TapPlace tp = m_TapPlaces[i];
            Debug.DrawLine(inTransform.MultiplyPoint(tp.m_Min), inTransform.MultiplyPoint(tp.m_Max), Color.red);
        }
    }

    public void SetTapPlacesShift(Vector3 inTapPlacesShift)
    {
        m_TapPlacesShift = inTapPlacesShift;
    }

    /// <summary>
    /// One zone: its original corners, its current shift and scale, and the corners derived from
    /// them that GetTapPlaceType tests.
    /// </summary>
    class TapPlace : UnityEngine.Object
    {
        public TapPlace(E_TapPlaceType inETapPalceType, Vector2 inMin, Vector2 inMax)
        {
            m_ETapPlaceType = inETapPalceType;
            m_MinOrig = inMin;
            m_MaxOrig = inMax;
            m_Min = inMin;
            m_Max = inMax;
            m_Shift = Vector2.zero;
            m_Scale = 1.0f;
            m_IsActive = true;
        }

        public E_TapPlaceType m_ETapPlaceType = E_TapPlaceType.PageLeft;
        public Vector2 m_MinOrig;
        public Vector2 m_MaxOrig;
        public Vector2 m_Shift;
        public float m_Scale;
        public Vector2 m_Min;
        public Vector2 m_Max;
        public bool m_IsActive;
    }



}

/*
 * Keeps the registry of Paint components, unique by GameObject name and sorted by category then
 * colour, and lazily builds a cached array of the distinct categories in use. Paints add and
 * remove themselves through RegisterPaint and UnregisterPaint, and each change clears the category
 * cache. The nonEmptyCategories getter rebuilds that cache on its next read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PaintManager
{
    private List<Paint> m_Paints = new List<Paint>();
    private Category[] m_NonEmptyCategories;

    public List<Paint> paints
    {
        get
        {
            return m_Paints;
        }
    }

    public Category[] nonEmptyCategories
    {
        get
        {
            CollectNonEmptyCategories();
            return m_NonEmptyCategories;
        }
    }

    public bool RegisterPaint( Paint paint )
    {
        // Duplicates are detected by name rather than by reference, so a second paint with an
        // existing name is rejected and false is returned.
        if ( m_Paints.Find( p => p.name == paint.name ) != null )
            return false;

        m_Paints.Add( paint );
        SortPaints();
        // Clearing the cache makes the next nonEmptyCategories read call CollectNonEmptyCategories
        // to rebuild it.
        m_NonEmptyCategories = null;
        return true;
    }

    public bool UnregisterPaint( Paint paint )
    {
        if ( m_Paints.Find( p => p.name == paint.name ) == null )
            return false;

        m_Paints.Remove( paint );
        m_NonEmptyCategories = null;
        return true;
    }

    public Paint FindPaint( string name )
    {
        return paints.Find(p => p.name == name);
    }

    void CollectNonEmptyCategories()
    {
        if ( m_NonEmptyCategories != null )
            return;

        FastList<Category> categories = new FastList<Category>();
        // Categories are offered to AddUnique in the list's current sorted order.
        m_Paints.ForEach( obj => categories.AddUnique( obj.category ) );

        m_NonEmptyCategories = categories.ToArray();
    }

    /// <summary>
    /// The colour sort keeps the category order: categories first, then colours within a category.
    /// </summary>
    public void SortPaints()
    {
        // CompareColor itself falls back to category order for paints in different categories, so
        // the second sort alone yields category-then-colour order.
        m_Paints.Sort( CompareCategory );
        m_Paints.Sort( CompareColor );
    }

    private static int CompareCategory( Paint paint1, Paint paint2 )
    {
        return paint1.category.CompareTo( paint2.category );
    }

    private static int CompareColor( Paint paint1, Paint paint2 )
    {
        // Paints in different categories compare by their categories.
        if ( paint1.category != paint2.category )
            return CompareCategory( paint1, paint2 );

        float h1, s1, l1;
        float h2, s2, l2;

        Texture texture = null;
        // With texture null, both colours come from each Paint's own colour field rather than from
        // its material.
        Color color1 = texture != null ? paint1.material.color : paint1.color;
        Color color2 = texture != null ? paint2.material.color : paint2.color;

        RenderUtils.RGBtoHSL( color1, out h1, out s1, out l1 );
        RenderUtils.RGBtoHSL( color2, out h2, out s2, out l2 );

        // The weighted key uses hue on the 0-360 scale that the division assumes. For example, hue
        // 180, s 0.5, l 0.5 gives 1.5+1+0.5 = 3.0, and hue 0, s 1, l 0.5 gives 2.5, so the second
        // paint sorts first.
        h1 = (h1 / 360) * 3 + s1 * 2 + l1 * 1;
        h2 = (h2 / 360) * 3 + s2 * 2 + l2 * 1;

        if ( h1 > h2 )
            return 1;
        else if ( h1 < h2 )
            return -1;
        else
            return 0;
    }
}

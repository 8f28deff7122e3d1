/*
 * Groups several DebugGraph2 plots that share one screen rectangle and sample spacing and draws
 * them over a translucent background. Graphs are created, looked up and fed values by integer id.
 * Render, called by DebugGraph2Manager with its two materials, sets the viewport to the rectangle,
 * fills it with the background quad, then draws every visible graph's segments on top.
 */
using UnityEngine;
using System.Collections.Generic;


public class DebugGraph2View
{
    // ===========================================================================
    // PUBLIC methods
    // ===========================================================================

    public DebugGraph2View(Rect screenArea, int pixelsPerValue)
    {
        m_Rect = screenArea;
        m_PixelsPerValue = pixelsPerValue;

        m_Graphs = new Dictionary<int, DebugGraph2>(4);

        Visible = true;
        BackgroundColor = DEFAULT_BACKGROUND_COLOR;
    }

    public bool Visible { get; set; }
    public Color BackgroundColor { get; set; }

    public DebugGraph2 AddGraph(int id, Color color)
    {
        // A duplicate id is refused with null instead of replacing the existing graph.
        if (m_Graphs.ContainsKey(id))
            return null;

        // Each graph gets the full view width and the height minus 4-pixel top and bottom margins,
        // plus the view size so it can turn those pixels into 0..1 fractions.
        DebugGraph2 graph = new DebugGraph2(color, m_PixelsPerValue, DEFAULT_MARGIN_X, DEFAULT_MARGIN_Y, m_Rect.width - 2 * DEFAULT_MARGIN_X, m_Rect.height - 2 * DEFAULT_MARGIN_Y, m_Rect.width, m_Rect.height);
        m_Graphs.Add(id, graph);
        return graph;
    }

    public DebugGraph2 GetGraph(int id)
    {
        DebugGraph2 graph;
        m_Graphs.TryGetValue(id, out graph);
        return graph;
    }

    public bool RemoveGraph(int id)
    {
        return m_Graphs.Remove(id);
    }

    public bool AddValueToGraph(int id, float val)
    {
        DebugGraph2 graph;
        // Returns false, adding nothing, when no graph has this id.
        if(m_Graphs.TryGetValue(id, out graph))
        {
            graph.AddValue(val);
            return true;
        }
        return false;
    }

    // ===========================================================================
    // INTERNAL methods
    // ===========================================================================
    internal void Render(Material lineMaterial, Material backgroundMaterial)
    {
        // Viewport takes pixels, so the manager's 0..1 ortho space now spans exactly this
        // rectangle.
        GL.Viewport(m_Rect);

        // Background
        backgroundMaterial.SetPass(0);

        GL.Begin(GL.QUADS);
        GL.Color(BackgroundColor);
        GL.Vertex3(0, 1, -1);
        GL.Vertex3(1, 1, -1);
        GL.Vertex3(1, 0, -1);
        GL.Vertex3(0, 0, -1);
        GL.End();

        // Lines
        lineMaterial.SetPass(0);

        // One LINES batch for all graphs, since DebugGraph2.Render only emits vertex pairs.
        GL.Begin(GL.LINES);
        foreach (var kvp in m_Graphs)
        {
            DebugGraph2 graph = kvp.Value;
            if (graph.Visible)
                graph.Render();
        }
        GL.End();

    }

    // ===========================================================================
    // PRIVATE contents
    // ===========================================================================
    static private readonly int DEFAULT_MARGIN_X = 0;
    static private readonly int DEFAULT_MARGIN_Y = 4;

    static private readonly Color DEFAULT_BACKGROUND_COLOR = new Color(0, 0, 0, 0.7f);

    Rect m_Rect;
    int m_PixelsPerValue;
    Dictionary<int, DebugGraph2> m_Graphs;
}

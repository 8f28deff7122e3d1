/*
 * Holds a static registry of graph views keyed by integer id, plus the two materials they draw
 * with, and renders all visible views in one pass. The static constructor builds the dictionary
 * and materials before any member is used. RenderViews, called from a camera's OnPostRender by
 * DebugGraph2Renderer, sets up a 0..1 orthographic projection, then each view sets its own
 * viewport and draws.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DebugGraph2Manager
{
    // ===========================================================================
    // PUBLIC methods
    // ===========================================================================

    static DebugGraph2Manager()
    {
        m_Views = new Dictionary<int, DebugGraph2View>(4);
        CreateMaterials();
    }

    public static DebugGraph2View AddView(int id, Rect screenArea, int pixelsPerValue)
    {
        // A duplicate id is refused with null instead of replacing the existing view.
        if (m_Views.ContainsKey(id))
            return null;

        DebugGraph2View view = new DebugGraph2View(screenArea, pixelsPerValue);
        m_Views.Add(id, view);
        return view;
    }

    public static DebugGraph2View GetView(int id)
    {
        DebugGraph2View view;
        // Leaves null when the id is unknown.
        m_Views.TryGetValue(id, out view);
        return view;
    }

    public static bool RemoveView(int id)
    {
        return m_Views.Remove(id);
    }

    public static void RenderViews()
    {
        // Clears Unity's cached render state before the immediate-mode GL calls below.
        GL.InvalidateState();

        GL.PushMatrix();
        GL.LoadIdentity();
        // Unit orthographic projection: views and graphs address their area with coordinates from
        // 0 to 1.
        GL.LoadOrtho();

        foreach (var kvp in m_Views)
        {
            DebugGraph2View view = kvp.Value;
            if (view.Visible)
                view.Render(m_MaterialLine, m_MaterialBackground);
        }

        // Restores the matrices pushed above for whatever renders afterwards.
        GL.PopMatrix();
    }

    // ===========================================================================
    // PRIVATE and PROTECTED methods
    // ===========================================================================
    static void CreateMaterials()
    {
        // Create materials if they don't exist
        if (m_MaterialLine == null)
        {
            // Binding the vertex color channel is what lets each graph's GL.Color pick its line
            // color.
            m_MaterialLine = new Material("Shader \"Lines/Colored Blended DebugDraw 1\" {" +
                                          "\tSubShader { " +
                                          "\t\tPass { " +
                                          "\t\t\tBlend Off " +       // No transparency
                                          "\t\t\tZWrite Off" +       // No zbuffer
                                          "\t\t\tCull Off" +         // No culling
                                          "\t\t\tFog { Mode Off } " + // No fog
                                          "\t\t\tBindChannels { Bind \"vertex\", vertex Bind \"color\", color }" + // Bindings
                                          "\t\t}" +
                                          "\t}" +
                                          "}");
            // HideAndDontSave keeps material and shader out of the hierarchy, unsaved with the
            // scene and not unloaded by Resources.UnloadUnusedAssets.
            m_MaterialLine.hideFlags = HideFlags.HideAndDontSave;
            m_MaterialLine.shader.hideFlags = HideFlags.HideAndDontSave;
        }

        if (m_MaterialBackground == null)
        {
            // This shader blends by source alpha, so a view's BackgroundColor alpha, 0.7 by
            // default, sets how much of the scene shows through.
            m_MaterialBackground = new Material("Shader \"Plane/No zTest\" {" +
                                                "\tSubShader {" +
                                                "\t\tPass {" +
                                                "\t\t\tBlend" +
                                                "\t\t\tSrcAlpha OneMinusSrcAlpha" + // Transparency
                                                "\t\t\tZWrite Off" +     // No zbuffer
                                                "\t\t\tCull Off" +       // No culling
                                                "\t\t\tFog { Mode Off }" +    // No fog
                                                "\t\t\tBindChannels { Bind \"Color\", color }" + // Bindings
                                                "\t\t}" +
                                                "\t}" +
                                                "}");
            m_MaterialBackground.hideFlags = HideFlags.HideAndDontSave;
            m_MaterialBackground.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }



    // ===========================================================================
    // PRIVATE CONTENTS
    // ===========================================================================



    // Content
    static private Dictionary<int, DebugGraph2View> m_Views;

    // Material
    static private Material m_MaterialLine;
    static private Material m_MaterialBackground;
}

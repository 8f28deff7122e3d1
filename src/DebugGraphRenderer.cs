/*
 * Owns one DebugGraphLine per data id and draws them all in one screen rectangle: OnGUI paints a
 * box with each series' name and min:max labels, OnPostRender draws the lines into an inner
 * rectangle. Init must run before AddData, since new lines size themselves from the inner
 * rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugGraphRenderer
{
    private Dictionary<int, DebugGraphLine> m_DataLines = new Dictionary<int, DebugGraphLine>();

    private Material m_LineMaterial;
    private Rect m_Rectangle;
    private Rect m_RectangleInner;

    public void Init(Material lineMaterial, Rect rectangle)
    {
        m_LineMaterial = lineMaterial;
        m_Rectangle = rectangle;

        //Set up an inner rectangle, which is where the values should be presented:
        const float verticalMargin = 4;
        const float descriptionWidth = 160;
        const float valuesWidth = 120;

        // Leaves 160 pixels at the left for names, 120 at the right for values and 4-pixel
        // margins; e.g. outer width 1000 gives 716.
        m_RectangleInner = new Rect(
            m_Rectangle.x + descriptionWidth,
            m_Rectangle.y + verticalMargin,
            m_Rectangle.width - (verticalMargin + descriptionWidth + valuesWidth),
            m_Rectangle.height - 2 * verticalMargin
            );
    }

    public void OnGUI()
    {
        GUILayout.BeginArea(m_Rectangle);
        GUI.Box(new Rect(0, 0, m_Rectangle.width, m_Rectangle.height), string.Empty);

        GUILayout.BeginVertical();
        foreach(var kvp in m_DataLines)
        {
            kvp.Value.OnGUI(m_RectangleInner.xMax);
        }
        GUILayout.EndVertical();

        GUILayout.EndArea();
    }

    public void OnPostRender()
    {
        if (null != m_LineMaterial)
        {
            GL.InvalidateState();

            GL.PushMatrix();

            m_LineMaterial.SetPass(0);
            GL.LoadIdentity();

            GL.LoadOrtho();
            // GUI rectangles count y from the top and Viewport from the bottom, hence
            // Screen.height - yMax; e.g. 1080 and 1050 give 30.
            GL.Viewport(new Rect(m_RectangleInner.xMin, Screen.height - m_RectangleInner.yMax, m_RectangleInner.width, m_RectangleInner.height));

            foreach(var kvp in m_DataLines)
            { 
                GL.Begin(GL.LINES);

                kvp.Value.OnPostRender();
               
                GL.End();
            }

            GL.PopMatrix();
        }
    }

    public void AddData(int dataIndex, float dataValue, string dataName, Color dataColor)
    {
        if (m_DataLines.ContainsKey(dataIndex) == false)
        {
            DebugGraphLine graphLine = new DebugGraphLine();
            // The current count becomes the new line's offset, so the n-th distinct id gets offset
            // n; name and color are fixed here and ignored later.
            graphLine.Init(dataName, dataColor, m_DataLines.Count, m_RectangleInner);
            m_DataLines[dataIndex] = graphLine;
        }

        m_DataLines[dataIndex].AddValue(dataValue);
    }
}

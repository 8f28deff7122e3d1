/*
 * Stores recent samples of one named series in a capped list used as a ring buffer and draws them
 * as GL line segments, newest at the right. AddValue recomputes minimum, maximum and span on every
 * call; OnGUI prints them and OnPostRender scales the line with them. The offset from Init, the
 * series' position among all series, picks its label row and insets its plot band.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugGraphLine
{
	private const int PixelsPerSample = 2;
    private const int OffsetStep = 2;

    private List<float> m_Values = new List<float>();
    private string m_Name;
    private Color m_Color;
    private int m_MaxEntries;
    private int m_LastInsertedValueIndex = -1;
    private int m_Offset;
    private float m_MinValue;
    private float m_MaxValue;
    private float m_DataDimensions;
    private float m_RealHeight;
    private Rect m_Rect;


    public void Init(string dataName, Color dataColor, int offset, Rect rect)
    {
        m_Name = dataName;
        m_Color = dataColor;
        // The cast binds to rect.width before the integer division, so width 501.5 keeps 250
        // samples, one per 2 pixels.
        m_MaxEntries = (int)rect.width / PixelsPerSample;
        m_Offset = offset;

        m_Rect = rect;

        // Each offset step insets the band by 2 pixels top and bottom; e.g. height 158 at offset 2
        // leaves 150.
        m_RealHeight = m_Rect.height - 2 * m_Offset * OffsetStep;
    }

    public void AddValue(float dataValue)
    {
        // Once full, the slot after the last written one holds the oldest sample and is
        // overwritten, wrapping to 0.
        if (m_Values.Count >= m_MaxEntries)
        {
            m_LastInsertedValueIndex++;
            if (m_LastInsertedValueIndex == m_Values.Count)
            {
                m_LastInsertedValueIndex = 0;
            }

            m_Values[m_LastInsertedValueIndex] = dataValue;
        }
        else
        {
            m_Values.Add(dataValue);
            m_LastInsertedValueIndex = m_Values.Count - 1;
        }

        // Full rescan each call, since the overwritten slot may have held the old extreme.
        m_MaxValue = float.MinValue;
        m_MinValue = float.MaxValue;

        for (int i = m_Values.Count - 1; i >= 0; i--)
        {
            if (m_Values[i] > m_MaxValue)
            {
                m_MaxValue = m_Values[i];
            }

            if (m_Values[i] < m_MinValue)
            {
                m_MinValue = m_Values[i];
            }
        }

        m_DataDimensions = m_MaxValue - m_MinValue;
    }

    public void OnGUI(float valuesPos)
    {
        GUI.contentColor = m_Color;

        const float height = 20;
        const float lineSpacing = 16;
        GUI.Label(new Rect(6f, m_Offset * lineSpacing, 1000, height), m_Name);
        GUI.Label(new Rect(valuesPos, m_Offset * lineSpacing, 300, height), m_MinValue.ToString("0.000") + ":" + m_MaxValue.ToString("0.000"));
    }

    public void OnPostRender()
    {
        if (m_Values.Count > 0)
        {
            GL.Color(m_Color);

            Vector3 lastVec = new Vector3(m_Rect.xMax, m_Rect.yMax, 0);
            Vector3 currentVec = new Vector3();

            //Calculate starting and scaling values for the line drawing:
            float yScaling;
            float yOffset;

            if (m_DataDimensions > 0)
            {
                // Maps m_MinValue to offset*2 pixels above the bottom and m_MaxValue to that plus
                // m_RealHeight, as fractions of the rectangle height.
                yScaling = m_RealHeight / (m_Rect.height * m_DataDimensions);
                yOffset = m_Offset * OffsetStep / m_Rect.height - m_MinValue * yScaling;
            }
            else
            {
                yScaling = 0;
                yOffset = (m_Offset * OffsetStep + m_RealHeight * 0.5f) / m_Rect.height;//When they're all the same value, aim for the middle of the allowed plot space.
            }
            
            const float dataStep = 2f;
            float xPos = 1 + m_Offset / m_Rect.width;
            float xStep = dataStep / m_Rect.width;

            int dataI = m_LastInsertedValueIndex;
            bool connectingLine = true;
            // Walks from the newest sample backwards, 2 pixels left per step. The first point, and
            // the first after the walk wraps from index 0 to the list's end, is emitted twice as a
            // zero-length segment, so no segment joins those two.
            for (int i = 0; i < m_Values.Count; i++)
            {
                currentVec.x = xPos - i * xStep;
                currentVec.y = yOffset + m_Values[dataI] * yScaling;

                if (connectingLine)
                {
                    connectingLine = false;
                    GL.Vertex(currentVec);
                    GL.Vertex(currentVec);
                }
                else
                {
                    GL.Vertex(lastVec);
                    GL.Vertex(currentVec);
                }

                lastVec = currentVec;

                dataI--;

                if (dataI < 0)
                {
                    dataI = m_Values.Count - 1;
                    connectingLine = true;
                }
            }
        }
    }
}

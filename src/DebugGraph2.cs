/*
 * Keeps a fixed-size ring buffer of samples for one plot and draws it as GL line segments in 0..1
 * coordinates of its view. AddValue overwrites the oldest sample, tracks which slots hold the
 * minimum and maximum, and calls Refit when they change. Render walks from newest to oldest and
 * must run inside GL.Begin(GL.LINES) and GL.End with the view's viewport and ortho matrix set.
 */
using UnityEngine;


public class DebugGraph2
{
    // ===========================================================================
    // PUBLIC methods
    // ===========================================================================

    public DebugGraph2(Color col, int pixelsPerValue, float xOff, float yOff, float width, float height, float viewWidth, float viewHeight)
    {
        // Capacity is how many samples fit across the plot width, e.g. width 200 at 2 pixels per
        // value gives 100 slots.
        int numSamples = Mathf.FloorToInt(width / pixelsPerValue);
        
        m_Color = col;
        m_Values = new float[numSamples];

        // X is kept as a fraction of the view width, matching the 0..1 space of GL.LoadOrtho.
        m_XBase = xOff / viewWidth;
        m_XStep = (float)pixelsPerValue / viewWidth;

        m_YOff = yOff;
        m_Height = height;
        m_ViewHeight = viewHeight;

        Visible = true;
    }

    public bool Visible { get; set; }

    public float MinValue { get { return m_MinValue; } }
    public float MaxValue { get { return m_MaxValue; } }

    public void Reset()
    {
        m_InsertIndex = 0;
        m_InsertedNum = 0;
        m_MinValue = 0;
        m_MaxValue = 0;
        m_MinIndex = 0;
        m_MaxIndex = 0;
    }

    /// <summary>
    /// Set the expected (recommended) range for the values to be rendered.
    /// This affects the graph only if the values do not fit within this range;
    /// in this case the graph gets refitted to attempt and contain all the values.
    /// </summary>
    /// <param name="min">Minimum expected value</param>
    /// <param name="max">Maximum expected value</param>
    public void SetExpectedRange(float min, float max)
    {
        // Takes effect only at the next Refit, which runs when AddValue changes the minimum or
        // maximum.
        m_ExpectedMin = min;
        m_ExpectedMax = max;
    }

    public void AddValue(float val)
    {
        // Set the value
        m_Values[m_InsertIndex] = val;
        if (++m_InsertedNum >= m_Values.Length)
            m_InsertedNum = m_Values.Length;

        // Test whether this is the lowest or highest value, and refit if necessary
        bool refit = false;
        // The slot about to be replaced held an extreme, so both are rescanned over all stored
        // samples. After construction or Reset both indices are 0, so the first insert always
        // comes here and sets the initial scale.
        if (m_InsertIndex == m_MinIndex || m_InsertIndex == m_MaxIndex)
        {
            // Going to overwrite old min or max, refit
            m_MinIndex = m_MaxIndex = 0;
            m_MinValue = m_MaxValue = m_Values[0];
            for (int i = 1; i < m_InsertedNum; i++)
            {
                val = m_Values[i];
                if (val < m_MinValue)
                {
                    m_MinValue = val;
                    m_MinIndex = i;
                }
                else if (val > m_MaxValue)
                {
                    m_MaxValue = val;
                    m_MaxIndex = i;
                }
            }
            refit = true;
        }
        else if (val < m_MinValue)
        {
            refit = true;
            m_MinIndex = m_InsertIndex;
            m_MinValue = val;
        }
        else if (val > m_MaxValue)
        {
            refit = true;
            m_MaxIndex = m_InsertIndex;
            m_MaxValue = val;
        }

        if (refit)
            Refit();

        // Wrapping to 0 makes the next value replace the oldest one.
        if (++m_InsertIndex == m_Values.Length)
            m_InsertIndex = 0;
    }

    // ===========================================================================
    // PRIVATE/PROTECTED methods
    // ===========================================================================
    void Refit()
    {
        float yOffVal;
        float valRange;

        // The expected range is used only when every stored value lies inside it. Its defaults of
        // 1 and -1 can never contain a minimum that is not above the maximum, so until
        // SetExpectedRange is called the actual values are fitted.
        if (m_MinValue >= m_ExpectedMin && m_MaxValue <= m_ExpectedMax)
        {
            // Fit to expected range
            yOffVal = m_ExpectedMin;
            valRange = m_ExpectedMax - m_ExpectedMin;
        }
        else
        {
            // Fit to value range
            yOffVal = m_MinValue;
            valRange = m_MaxValue - m_MinValue;
        }

        if (valRange > 0)
        {
            // Maps yOffVal to the bottom margin and yOffVal + valRange to the top of the plot
            // area. E.g. view height 100, yOff 4, height 92, range 0..10: scale 0.092, value 5
            // gives 0.04 + 0.46 = 0.5.
            m_YScale = m_Height / (valRange * m_ViewHeight);
            m_YBase = (m_YOff / m_ViewHeight) - yOffVal * m_YScale;
        }
        else
        {
            // All values equal: a flat line centred in the plot area.
            m_YScale = 0;
            m_YBase = (m_YOff + m_Height * 0.5f) / m_ViewHeight;
        }
    }

    public void Render()
    {
        if (m_InsertedNum < 2)
            return;

        GL.Color(m_Color);

        int i = m_InsertedNum - 1;
        // The newest sample sits just before the insert index; an index of 0 here means the buffer
        // just wrapped, so the newest is in the last slot, which is InsertedNum - 1.
        int idx = (m_InsertIndex > 0) ? (m_InsertIndex - 1) : i;

        float x = GetX(i);
        float y = GetY(m_Values[idx]);

        // Each pass emits one segment from a sample to the one stored before it, one step further
        // left, so the newest ends up rightmost.
        for (; i > 0; i--)
        {
            GL.Vertex3(x, y, -1);

            if (--idx < 0)
                idx = m_Values.Length - 1;

            x -= m_XStep;
            y = m_YBase + m_YScale * m_Values[idx];
            GL.Vertex3(x, y, -1);
        }
    }

    float GetX(int idx)
    {
        return m_XBase + (idx * m_XStep);
    }

    float GetY(float val)
    {
        return m_YBase + (val * m_YScale);
    }
    // ===========================================================================
    // PROTECTED/PRIVATE contents
    // ===========================================================================

    // Content
    Color m_Color;

    float[] m_Values;

    int m_InsertIndex;
    int m_InsertedNum;

    float m_MinValue;
    float m_MaxValue;
    int m_MinIndex;
    int m_MaxIndex;

    float m_ExpectedMin = 1;
    float m_ExpectedMax = -1;

    // Transform
    float m_XBase;
    float m_XStep;

    float m_YBase;
    float m_YScale;
    float m_YOff;
    float m_Height;
    float m_ViewHeight;
}

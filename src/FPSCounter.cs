using UnityEngine;


/// <summary>
/// Measures frames per second averaged over the given update interval.
/// </summary>
public class FPSCounter
{
	int m_FrameCounter;
	float m_TimeAccum;
	readonly float m_UpdateInterval;

    public float Value { get; private set; }
	
	public FPSCounter(float updateInterval)
	{
        Value = 0f;
		m_FrameCounter = 0;
		m_TimeAccum = 0f;
		m_UpdateInterval = updateInterval;
	}

	public void Reset()
	{
        Value = 0f;
		m_FrameCounter = 0;
		m_TimeAccum = 0f;
	}

	public void Update(float deltaTime)
	{
		++m_FrameCounter;
		
		m_TimeAccum += deltaTime;
		// Value changes only once a full interval has passed: 30 frames over 0.5 s give 60. Time
		// beyond the interval is not carried into the next one.
		if (m_TimeAccum >= m_UpdateInterval)
		{
			// calculate FPS
            Value = m_FrameCounter / m_TimeAccum;

			// reset the counters
			m_FrameCounter = 0;
			m_TimeAccum = 0f;
		}
	}
}

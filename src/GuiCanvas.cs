using UnityEngine;

// The surface a frontend lays its widgets on: one canvas unit is one screen pixel, with y going
// down from the top edge (screen coordinates have y going up).
public sealed class GuiCanvas
{
	public delegate void LayoutChangedHandler(ref Rect previous, ref Rect current);

	// Raised at the frontend's first update (from an empty layout), then when the screen size
	// changes.
	public LayoutChangedHandler LayoutChanged;

	private Rect m_Layout;
	private bool m_LaidOut;

	internal GuiCanvas()
	{
		m_Layout = new Rect(0, 0, Screen.width, Screen.height);
	}

	public Vector2 Size
	{
		get { return m_Layout.size; }
	}

	public Vector2 ScreenSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public Vector2 ScreenToCanvasPoint(Vector2 point)
	{
		return new Vector2(point.x, Screen.height - point.y);
	}

	public Vector2 CanvasToScreenPoint(Vector2 point)
	{
		return new Vector2(point.x, Screen.height - point.y);
	}

	public Vector2 WorldToCanvasPoint(Vector3 point)
	{
		return ScreenToCanvasPoint(Camera.main.WorldToScreenPoint(point));
	}

	internal void Update()
	{
		Rect current = new Rect(0, 0, Screen.width, Screen.height);
		if (m_LaidOut && current == m_Layout)
		{
			return;
		}

		Rect previous = m_LaidOut ? m_Layout : new Rect();
		m_LaidOut = true;
		m_Layout = current;
		if (LayoutChanged != null)
		{
			LayoutChanged(ref previous, ref current);
		}
	}
}

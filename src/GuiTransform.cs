using UnityEngine;

// The screen rect of a widget. m_Rect is relative to the top-left corner of the parent widget's
// rect, in canvas units; a widget with no parent widget is placed on the canvas itself.
public sealed class GuiTransform : MonoBehaviour
{
	[SerializeField] private Rect m_Rect;
	[SerializeField] private GuiConstraints m_Constraints = GuiConstraints.Left | GuiConstraints.Top;

	[SerializeField] private Vector2 m_LocalScale = Vector2.one;
	[SerializeField] private float m_LocalRotation;

	public Rect LocalPosition
	{
		get { return m_Rect; }
		set { m_Rect = value; }
	}

	public Vector2 LocalPositionXY
	{
		get { return m_Rect.position; }
		set { m_Rect.position = value; }
	}

	public Vector2 LocalScale
	{
		get { return m_LocalScale; }
		set { m_LocalScale = value; }
	}

	public float LocalRotation
	{
		get { return m_LocalRotation; }
		set { m_LocalRotation = value; }
	}

	public GuiConstraints Constraints
	{
		get { return m_Constraints; }
	}

	// The rect on the canvas.
	public Rect Position
	{
		get
		{
			GuiTransform parent = Parent;
			if (parent == null)
			{
				return m_Rect;
			}
			Rect parentPosition = parent.Position;
			return new Rect(parentPosition.x + m_Rect.x, parentPosition.y + m_Rect.y, m_Rect.width, m_Rect.height);
		}
	}

	// The rect in screen pixels, y going up.
	public Rect ScreenPosition
	{
		get
		{
			Rect position = Position;
			return new Rect(position.x, Screen.height - position.yMax, position.width, position.height);
		}
	}

	// The transform of the nearest widget above this one. Setting it moves this widget under the
	// given one; a widget moved into an initialized view gets initialized.
	public GuiTransform Parent
	{
		get
		{
			GuiBehaviour parent = GuiBehaviour.FindAbove(transform.parent);
			return parent != null ? parent.GuiTransform : null;
		}
		set
		{
			transform.parent = value != null ? value.transform : null;
			GuiBehaviour behaviour = GetComponent<GuiBehaviour>();
			if (behaviour != null)
			{
				behaviour.OnAttached_Internal();
			}
		}
	}

	public GuiCanvas Canvas
	{
		get
		{
			GuiBehaviour behaviour = GetComponent<GuiBehaviour>();
			GuiView view = behaviour != null ? behaviour.View : null;
			return (view != null && view.Frontend != null) ? view.Frontend.Canvas : null;
		}
	}

	// A canvas rect as a rect relative to the parent widget.
	public Rect CanvasToLocalPosition(Rect rect)
	{
		GuiTransform parent = Parent;
		if (parent == null)
		{
			return rect;
		}
		Vector2 origin = parent.Position.position;
		return new Rect(rect.x - origin.x, rect.y - origin.y, rect.width, rect.height);
	}

	public void MoveTopLeftBy(float x, float y)
	{
		m_Rect.x += x;
		m_Rect.y += y;
	}

	public void MoveCenterTo(float x, float y)
	{
		m_Rect.center = new Vector2(x, y);
	}
}

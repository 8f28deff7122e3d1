/*
 * Resizes a target GuiTransform along one axis so that it fits the text outline plus the margins
 * the text had inside it at start. The Start coroutine settles orientation, minimum size and
 * margins, waits for the first render and then subscribes to TextChanged. Each change re-enables
 * the component, and the next Update resizes once and disables it again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Динамическая подгонка размеров под текст GuiText
/// </summary>
[RequireComponent(typeof(GuiText))]
public class GuiTextResizer : MonoBehaviour
{
	/// <summary>
	/// Ориентация при динамической подгонке размеров под текст
	/// </summary>
	[SerializeField] private GuiOrientation m_GuiOrientation = GuiOrientation.Vertical;
	
	/// <summary>
	/// Минимальный размер
	/// </summary>
	[SerializeField] private float m_MinimalHeight;

	/// <summary>
	/// Локальная позиция цели
	/// </summary>
	[SerializeField] private GuiTransform m_Target;
	
	private GuiText m_Text;
	private RectOffset m_Padding;
	private bool m_Started;
	
	IEnumerator Start()
	{
		m_Text = GetComponent<GuiText>();
		m_Text.TextAutoSize = TextAutoSize.Overflow;
		
		// Any takes the axis from the current text style; Horizontal forces horizontal text, and
		// Vertical replaces only a horizontal style with Vertical.
		switch (m_GuiOrientation)
		{
			case GuiOrientation.Any:
				m_GuiOrientation = (m_Text.TextStyle == TextStyle.Horizontal) ? GuiOrientation.Horizontal : GuiOrientation.Vertical;
				break;
				
			case GuiOrientation.Horizontal:
				m_Text.TextStyle = (m_Text.TextStyle == TextStyle.Horizontal) ? m_Text.TextStyle : TextStyle.Horizontal;
				break;
				
			case GuiOrientation.Vertical:
				m_Text.TextStyle = (m_Text.TextStyle == TextStyle.Horizontal) ? TextStyle.Vertical : m_Text.TextStyle;
				break;
		}
		
		// In horizontal mode this value is the minimal width; zero or less takes the current
		// height or width of the text.
		if (m_MinimalHeight <= 0)
		{
			m_MinimalHeight = (m_GuiOrientation == GuiOrientation.Vertical ?
				m_Text.GuiTransform.LocalPosition.height : m_Text.GuiTransform.LocalPosition.width);
		}
		
		m_Target = m_Target ?? m_Text.Parent.GuiTransform;
		
		Rect textPosition = m_Text.GuiTransform.LocalPosition;
		Rect targetPosition = m_Target.LocalPosition;
		
		// Margins are measured against the target's size: target width 300 with text xMin 20 and
		// xMax 260 gives left 20 and right 40. The int cast drops any fractions.
		m_Padding = new RectOffset(
			(int) textPosition.xMin,
			(int) (targetPosition.width - textPosition.xMax),
			(int) textPosition.yMin,
			(int) (targetPosition.height - textPosition.yMax));
		
		// Until this loop ends, m_Started stays false, so Update does nothing.
		while (!m_Text.WasRendered)
			yield return null;
		
		m_Text.TextChanged += OnTextChanged;
		m_Started = true;
	}
	
	void Update()
	{
		if (!m_Started) return;
		
		DoResize();
		enabled = false;
	}
	
	void OnDestroy()
	{
		if (m_Text != null)
		{
			m_Text.TextChanged -= OnTextChanged;
		}
	}
	
	void OnTextChanged(GuiText text)
	{
		enabled = true;
	}
	
	void DoResize()
	{
		Rect workingTarget = m_Target.LocalPosition;
		Rect target = workingTarget;
		if (m_GuiOrientation == GuiOrientation.Horizontal)
		{
			// Example: margins 10 and 10, minimum 50 and outline width 120 give width 140. Pinned
			// on both sides or on neither, the rect stays centered: with old x 0 and width 100, x
			// becomes 50 − 70 = −20. Pinned on one side only, that edge stays where it is.
			target.width = m_Padding.left + Mathf.Max(m_MinimalHeight, m_Text.TextOutline.x) + m_Padding.right;
			
			bool left = m_Target.Constraints.HasFlag(GuiConstraints.Left);
			bool right = m_Target.Constraints.HasFlag(GuiConstraints.Right);
			
			if (left == right)
			{
				target.x = workingTarget.center.x - (target.width * 0.5f);
			}
			else if (left)
			{
				target.x = workingTarget.x;
			}
			else
			{
				target.x = workingTarget.xMax - target.width;
			}
		}
		else
		{
			target.height = m_Padding.top + Mathf.Max(m_MinimalHeight, m_Text.TextOutline.y) + m_Padding.bottom;
			
			bool top = m_Target.Constraints.HasFlag(GuiConstraints.Top);
			bool bottom = m_Target.Constraints.HasFlag(GuiConstraints.Bottom);
			
			if (top == bottom)
			{
				target.y = workingTarget.center.y - (target.height * 0.5f);
			}
			else if (top)
			{
				target.y = workingTarget.y;
			}
			else
			{
				target.y = workingTarget.yMax - target.height;
			}
		}
		
		m_Target.LocalPosition = target;
	}
}

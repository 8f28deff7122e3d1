/*
 * Builds the tween for one preset effect on the GuiBehaviour of the same object; the base animator
 * then sets its loops, easing and callbacks and may pause it behind other animators. Fades set
 * their own start alpha and tween to the end value, while slides, rotation and scale use
 * HOTween.From, so the element jumps to an offset state and eases back to the layout it already
 * had. OnReset, which the base class runs when the animator is disabled, returns fade-in alpha,
 * rotation and scale to their rest values.
 */
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Аниматор поведения
/// </summary>
public sealed class GuiBehaviourAnimation : GuiAnimation
{
	/// <summary>
	/// Тип анимации
	/// </summary>
	public enum AnimationType
	{
		FadeIn,
		SlideDown,
		SlideUp,
		SlideLeft,
		SlideRight,
		Rotate,
		Scale,
		FadeOut,
		ColorA
	}
	
	/// <summary>
	/// Тип анимации
	/// </summary>
	[SerializeField] private AnimationType m_AnimationType = AnimationType.FadeIn;
	
	/// <summary>
	/// Продолжительность анимации
	/// </summary>
	[SerializeField] [Range(0.1f, 10)] private float m_Duration = 0.1f;
	
	/// <summary>
	/// Масштаб величины - для анимаций, которым не требуется произвольно задаваемая сила
	/// </summary>
	[SerializeField] private float m_Scale = 0.5f;
	
	/// <summary>
	/// Произвольно задаваемая сила анимации - в некоторых случаях берётся по умолчанию
	/// </summary>
	[SerializeField] private float m_Value;
	
	/// <summary>
	/// Тип анимации
	/// </summary>
	public AnimationType Type
	{
		get { return m_AnimationType; }
	}
	
	protected override Tweener OnStart()
	{
		switch (m_AnimationType)
		{
			case AnimationType.FadeIn:
				Behaviour.FadeAlpha = 0;
				return HOTween.To(Behaviour, m_Duration, "FadeAlpha", 1f);
				
			case AnimationType.FadeOut:
				Behaviour.FadeAlpha = 1;
				return HOTween.To(Behaviour, m_Duration, "FadeAlpha", 0f);

			case AnimationType.SlideDown:
				// Offsets are a fraction of the element's own size: with height 200 and m_Scale
				// 0.5, SlideDown starts at y − 100 and SlideUp at y + 100. SlideLeft starts at x +
				// width·scale and SlideRight at x − width·scale.
				return DoSlide(new Vector2(0, -Behaviour.GuiTransform.LocalPosition.height * m_Scale));
				
			case AnimationType.SlideUp:
				return DoSlide(new Vector2(0, Behaviour.GuiTransform.LocalPosition.height * m_Scale));
				
			case AnimationType.SlideLeft:
				return DoSlide(new Vector2(Behaviour.GuiTransform.LocalPosition.width * m_Scale, 0));
				
			case AnimationType.SlideRight:
				return DoSlide(new Vector2(-Behaviour.GuiTransform.LocalPosition.width * m_Scale, 0));
				
			case AnimationType.Rotate:
				// A zero m_Value selects the default: a 360-degree turn here, and a start scale of
				// 1.25 for Scale.
				return DoRotate((m_Value != 0) ? m_Value : 360);
				
			case AnimationType.Scale:
				return DoScale((m_Value != 0) ? m_Value : 1.25f);
		}
		
		throw new System.NotImplementedException();
	}
	
	/// <summary>
	/// Slides and FadeOut are left where completion put them; FadeIn goes back to alpha 0, its own
	/// start value.
	/// </summary>
	protected override void OnReset()
	{
		switch (m_AnimationType)
		{
			case AnimationType.FadeIn:
				Behaviour.FadeAlpha = 0;
				break;
				
			case AnimationType.Rotate:
				Behaviour.GuiTransform.LocalRotation = 0;
				break;
				
			case AnimationType.Scale:
				Behaviour.GuiTransform.LocalScale = Vector2.one;
				break;
		}
	}
	
	/// <summary>
	/// The offset is added to the current LocalPositionXY, and From tweens from that point back to
	/// the current position.
	/// </summary>
	private Tweener DoSlide(Vector2 offset)
	{
		GuiTransform guiTransform = Behaviour.GuiTransform;

		Vector2 localPosition = guiTransform.LocalPositionXY;
		localPosition.x += offset.x;
		localPosition.y += offset.y;

		return HOTween.From(guiTransform, m_Duration, "LocalPositionXY", localPosition);
	}

	private Tweener DoRotate(float angle)
	{
		GuiTransform guiTransform = Behaviour.GuiTransform;
		return HOTween.From(guiTransform, m_Duration, "LocalRotation", angle);
	}

	private Tweener DoScale(float scale)
	{
		GuiTransform guiTransform = Behaviour.GuiTransform;
		return HOTween.From(guiTransform, m_Duration, "LocalScale", new Vector2(scale, scale));
	}
}

// Stand-in for the HOTween tweening library: a tween of one property or field (float, Vector2 or Rect) of a target, set by reflection with the easing.
using System;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public sealed class Tweener : TweenBase
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private readonly float m_Duration;
		private readonly PropertyInfo m_Property;
		private readonly FieldInfo m_Field;
		private object m_From;
		private object m_To;
		private bool m_Started;

		public EaseType easeType = EaseType.EaseOutQuad;

		public object target { get; private set; }

		internal Tweener(object target, float duration, string property, object value, bool from)
		{
			this.target = target;
			m_Duration = duration;

			// Walked by hand, so a member hidden by a derived class ("new") is found once, the nearest.
			for (Type type = target.GetType(); type != null && m_Property == null && m_Field == null; type = type.BaseType)
			{
				m_Property = type.GetProperty(property, Members);
				if (m_Property == null) m_Field = type.GetField(property, Members);
			}
			if (m_Property == null && m_Field == null)
				throw new ArgumentException("HOTween: " + target.GetType().Name + " has no property or field " + property);

			Type valueType = m_Property != null ? m_Property.PropertyType : m_Field.FieldType;
			value = valueType == typeof(float) ? Convert.ToSingle(value) : value;
			if (from)
			{
				m_From = value;
				m_To = Value;
				m_Started = true;
				Value = m_From;
			}
			else
			{
				m_To = value;
			}
		}

		internal override float Duration
		{
			get { return m_Duration; }
		}

		internal override bool IsTargetDestroyed
		{
			get
			{
				UnityEngine.Object unityObject = target as UnityEngine.Object;
				return !ReferenceEquals(unityObject, null) && unityObject == null;
			}
		}

		private object Value
		{
			get { return m_Property != null ? m_Property.GetValue(target) : m_Field.GetValue(target); }
			set
			{
				if (m_Property != null)
					m_Property.SetValue(target, value);
				else
					m_Field.SetValue(target, value);
			}
		}

		internal override void Goto(float position)
		{
			// A To tween starts from the value the property has when the tween starts to run.
			if (!m_Started)
			{
				m_From = Value;
				m_Started = true;
			}

			float t = HOTween.Ease(easeType, m_Duration > 0 ? Math.Min(position / m_Duration, 1f) : 1f);
			Value = Lerp(m_From, m_To, t);
		}

		private static object Lerp(object from, object to, float t)
		{
			if (from is Vector2 a)
			{
				Vector2 b = (Vector2)to;
				return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
			}
			if (from is Rect r)
			{
				Rect s = (Rect)to;
				return new Rect(r.x + (s.x - r.x) * t, r.y + (s.y - r.y) * t, r.width + (s.width - r.width) * t, r.height + (s.height - r.height) * t);
			}
			float f = (float)from;
			return f + ((float)to - f) * t;
		}
	}
}

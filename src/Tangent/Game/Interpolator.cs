/*
 * Generic tween between two values of any type, where subclasses supply the blend and the current
 * value lives in m_cur. Set retargets from the current value, or jumps when the time is at or
 * below float.Epsilon. ColorInterpolator blends colors with Color.Lerp.
 */
using UnityEngine;

namespace Tangent.Game
{
	abstract internal class Interpolator<Type>: Action
	{
		Type m_startValue;
		Type m_targetValue;
		Type m_cur;
		protected abstract Type Lerp(Type a, Type b, float r);

		protected Interpolator() { }
		protected override void OnExecution() { }

		protected override void OnUpdate()
		{
			m_cur = Lerp(m_startValue, m_targetValue, GetNormalizedExecutionTime());
		}

		protected override void OnExecutionCompletion(bool canceled) { m_cur = m_targetValue; }

		public Type Get() { return m_cur; }
		public Type GetTarget() { return m_targetValue; }

		public void Init(Type v) { m_cur = m_targetValue = m_startValue = v; }
		public void Set(Type v, float time)
		{
			if (time > float.Epsilon)
			{
				// Brings m_cur up to date so the new tween starts from the value it had reached.
				if (IsActiveNow()) OnUpdate();
				m_targetValue = v;
				m_startValue = m_cur;
				SetExecutionTime(time);
				Execute();
			}
			else
			{
				Init(v);
			}
		}
	}
	internal class ColorInterpolator: Interpolator<Color>
	{
		public ColorInterpolator() { }
		protected override Color Lerp(Color a, Color b, float r) { return Color.Lerp(a, b, r); }
	}
}

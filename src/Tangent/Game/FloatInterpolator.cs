/*
 * Tweens a float from a start value to a target over time and keeps the current value as the
 * action's main value. Set retargets from wherever the value is now, and a time at or below
 * float.Epsilon jumps straight to the target.
 */
using UnityEngine;

namespace Tangent.Game
{
	//-----------------------------------------------------------------------------
	internal class FloatInterpolator: Action
	{
		protected float m_startValue;
		protected float m_targetValue;

		public FloatInterpolator() { }

		protected override void OnExecution() { }

		protected override void OnUpdate()
		{
			float temp = Mathf.Lerp(m_startValue, m_targetValue, GetNormalizedExecutionTime());
			SetMainValue(temp);	
		}

		protected override void OnExecutionCompletion(bool canceled) { SetMainValue(m_targetValue); }

		public float Get() { return GetMainValue(); }
		public float GetTarget() { return m_targetValue; }

		public void Init(float v)
		{
			SetMainValue(v);
			m_startValue = m_targetValue = v;
		}
		public void Set(float v, float time)
		{
			if (time > float.Epsilon)
			{
				// Refreshes the value first so the new tween starts where the old one was: after
				// Init(0) and Set(10, 2), calling Set(20, 1) halfway through starts from 5.
				if (IsActiveNow()) OnUpdate();
				m_targetValue = v;
				m_startValue = GetMainValue();
				SetExecutionTime(time);
				Execute();
			}
			else
			{
				Init(v);
			}
		}
	}
}

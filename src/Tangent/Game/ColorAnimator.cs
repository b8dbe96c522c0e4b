/*
 * Tints the owner with a color that fades back to white over a set duration. SetColor stores the
 * color, sets the duration and starts; each update blends toward white, and completion resets the
 * owner to white.
 */
using UnityEngine;
using Tangent;

namespace Tangent.Game
{
	//---------------------------------------------------------------------------------------------
	public class ColorAnimator : IGOAction
	{
		private Color m_targetColor;

		public ColorAnimator() { }

		protected override void OnUpdate()
		{
			// At normalized time 0 the owner shows the target color, at 0.5 a halfway blend, and
			// at 1 plain white.
			GetOwner().SetColor(Color.Lerp(m_targetColor, Color.white, GetNormalizedExecutionTime()));
		}

		public void SetColor(Color c, float dur)
		{
			m_targetColor = c;
			SetExecutionTime(dur);
			Execute();
		}

		public Color GetColor() { return m_targetColor; }

		// to kill this action, use Cancel()
		protected override bool CheckExecutionCompletionCondition() { return false; }
		protected override void OnExecutionCompletion(bool canceled) { GetOwner().SetColor(Color.white); }
		protected override void OnExecution() {  }
	}
}

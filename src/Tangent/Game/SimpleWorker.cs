/*
 * Action that starts executing as soon as it is initialized, never triggers itself otherwise, and
 * does nothing on execution.
 */
using UnityEngine;

namespace Tangent.Game
{
	//---------------------------------------------------------------------------------------------
	public class SimpleWorker : Action
    {
		public SimpleWorker() {}

		protected override void OnInit() { Execute(); }
		protected override void OnExecution() { }
		protected override bool CheckExecutionTrigger() { return false; }
    }
}

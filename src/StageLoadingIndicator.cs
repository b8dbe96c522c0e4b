using UnityEngine;
using RennoTro;

/// <summary>
/// Stage loading indicator.
/// </summary>
public class StageLoadingIndicator : Stage
{
	public override void init()
	{
		// The timer resets each time this overlay is initialised.
		MonoSingleton<Timer>.instance.Reset();
	}
}

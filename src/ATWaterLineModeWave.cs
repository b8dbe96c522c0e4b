/*
 * Runs water-line mode: it marks the mode as WATER, starts the shared mode timer for 20 seconds
 * with an empty completion callback, and shows message 11112. The wave never gives a reward.
 */
using UnityEngine;
using RennoTro;
using Tangent.Game;

public class ATWaterLineModeWave : ATModeWave
{
    #region Wave Implements
    public override void InitMode()
    {
        base.InitMode();
        m_Mode = ATBattleManager.MODE.WATER;
    }
    public override void EnterMode(Vector3 pos)
    {
        base.EnterMode(pos);
        CreateNextWave(pos);
        SetMode();
    }
    #endregion
	#region Mode Implements
	protected override void SetMode()
	{
		ATBattleManager.ModeChanger rushModeTimer = ((ATBattleManager)BattleManager.Instance).GetModeTimer();
		// The water mode length is fixed at 20 seconds, not read from a pattern table.
		rushModeTimer.SetExecutionTime(20f);
		rushModeTimer.Execute();
		rushModeTimer.SetExecutionCompletionCallback(
			(Action cause) =>
			{
				
			}
			);
		ATEffectAnimator.SetText( LocalizationMgr.GetMessage( 11112 ));
	}
    #endregion
	#region Private Methods
    private void CreateNextWave(Vector3 pos)
    {
    }
	#endregion

    #region Implementation of ATWave
    public override bool IsReward()
    {
        // No finish line exists for this mode, so it never reports a reward.
        return false;
    }
    #endregion

}

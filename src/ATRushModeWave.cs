/*
 * Runs the rush mode of a wave: a timed stretch that raises hurdle and object speeds, then places
 * an end pattern ahead of the runner. EnterMode picks the rush pattern name, sets up the platform
 * builder, then starts the mode timer. When the timer finishes, the callback records a finish line
 * ahead of the runner and replaces the pattern queue with the matching "End_" pattern. IsReward
 * stays false until the runner passes that line.
 */
using UnityEngine;
using RennoTro;
using Tangent.Game;

public class ATRushModeWave : ATModeWave
{
    #region Private Variables
    /// <summary>
    /// Percentage bonus for object speed, read from the rush pattern settings.
    /// </summary>
    private float IncreaseObjSpeed;
    /// <summary>
    /// Hurdle speed factor: the stage's rush factor plus the pattern's increase, or the pattern's
    /// increase alone when there is no stage data.
    /// </summary>
    private float IncreaseSpeed;
    /// <summary>
    /// Z position where the end pattern starts; 0 means the timer has not finished yet.
    /// </summary>
    private float completeStartPosZ;
    #endregion

    #region Wave Implements
    public override void EnterMode(Vector3 pos)
    {
        base.EnterMode(pos);
        // CreateNextWave must run before SetMode, because the timer callback builds the end
        // pattern name from curWaveName.
        CreateNextWave(pos);
        SetMode();
    }

    #endregion

    #region Mode Implements
    protected override void SetMode()
    {
        float escapeTime = 0f;
        RushPatternSettingInfo rushPatternInfo = MonoSingleton<PatternsTableMgr>.instance.GetRushSettingData(m_EnterBattleModeNumber, largePortal);
        if (ingamemanager.IsTutorial())
        {
            // The tutorial uses a fixed length from the config table, not the pattern's RushTime.
            escapeTime = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TutorialEscapeModeSeconds");
        }
        else
        {
            escapeTime = rushPatternInfo.RushTime;
        }
        // Resetting to 0 keeps IsReward false while this rush is still running.
        completeStartPosZ = 0f;
        ATBattleManager.ModeChanger rushModeTimer = ((ATBattleManager)BattleManager.Instance).GetModeTimer();
        rushModeTimer.SetExecutionTime(escapeTime);
        rushModeTimer.Execute();
        rushModeTimer.SetExecutionCompletionCallback(
            (Action cause) =>
            {
                // The end pattern is placed 170 units ahead of the runner, so it is built before
                // the runner reaches it.
                completeStartPosZ = m_runner.GetPosition().z + 170f;
                DynamicPlatform.Instance.m_builder.AllStopPlacePattern();
                DynamicPlatform.Instance.m_builder.PlaceOnePattern(string.Format("End_{0}", curWaveName), completeStartPosZ);
            }
            );
        
		EpisodeStageInfo edata = ingamemanager.GetEpisodeStageInfo(m_stageId);
		if (edata != null)
		{
			IncreaseSpeed = edata.RushHurdleSpeedFactor + rushPatternInfo.IncreaseSpeed;
		}
		else
		{
			IncreaseSpeed = rushPatternInfo.IncreaseSpeed;
		}
		IncreaseObjSpeed = rushPatternInfo.IncreaseObjSpeed;
        ATEffectAnimator.SetText( LocalizationMgr.GetMessage( 11118 ));
    }

    public float GetIncreaseObjSpeed()
    {
        return IncreaseObjSpeed;
    }

    public float CalcIncreseObjSpeed(float speed)
    {
        float result = 0f;
        // Worked example: speed 20 with IncreaseObjSpeed 15 gives 20 * 0.15 = 3.00, rounded to two
        // places; a bonus of 0 or less gives 0.
        if (IncreaseObjSpeed > 0) result = TangentFramework.Utils.RoundValue(speed * (IncreaseObjSpeed * 0.01f), 2);

        return result;
    }

    public float GetIncreaseSpeed()
    {
        return IncreaseSpeed;
    }
    #endregion

    #region Private Methods
    private void CreateNextWave(Vector3 pos)
    {
        // The wave's patterns start 70 units ahead of the entry position.
        pos.z += 70f;

        if (ingamemanager.IsTutorial())
        {
            curWaveName = "TutorialRush";
        }
        else
        {
            MonoSingleton<PatternsTableMgr>.instance.SetRushPatternData(m_EnterBattleModeNumber, largePortal, ref curWaveName);
        }

        string portalPatternName = curWaveName;
        if (!ingamemanager.IsTutorial())
        {
            portalPatternName = string.Format("{0}", curWaveName);
        }
        else
            CLog.Log("Not PortalPatternName : " + portalPatternName + " waveIndex : " + m_waveIndex + " , EndWaveIndex : " + m_endwaveIndex + " IsTutorial : " + ingamemanager.IsTutorial());

        DynamicPlatform.Instance.SetupPlatformBuilder(pos);
    }
    #endregion

    #region Implementation of ATWave
    public override bool IsReward()
    {
        // True only after the timer has set the finish line and the runner has moved past it.
        return (completeStartPosZ > 0f && m_runner.GetPosition().z > completeStartPosZ);
    }
    #endregion


}

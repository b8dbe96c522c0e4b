/*
 * Runs a chase-portal encounter. Entering sets up the platform builder ahead of the runner, starts
 * a timed chase and spawns the pursuing ice king behind the platform centre. When the timer ends,
 * it deletes every enemy, returns the camera to normal and places an end pattern 20 units ahead.
 * The reward is earned once the runner passes that pattern's start. completeStartPosZ links the
 * timer callback to IsReward.
 */
using UnityEngine;
using Tangent.Game;
using RennoTro;

public class ATChaseModeWave : ATModeWave {

    InGameObject m_iceKing;
    float completeStartPosZ;
    public override void EnterMode(Vector3 pos)
    {
        base.EnterMode(pos);
        CreateNextWave(pos);
        SetMode();
        CreateIceKing();
    }

    protected override void SetMode()
    {
        float time = 0;
        ChasePatternSettingInfo settingInfo = MonoSingleton<PatternsTableMgr>.instance.GetChaseSettingData(m_EnterBattleModeNumber, largePortal);
        if (ingamemanager.IsTutorial())
        {
            // The tutorial takes its duration from config; otherwise the table's ChaseTime is
            // used.
            time = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TutorialEscapeModeSeconds");
        }
        else
        {
            time = settingInfo.ChaseTime;
        }

        // A value of 0 means the chase has not finished, so IsReward stays false until the
        // callback sets a positive z.
        completeStartPosZ = 0;
        ATBattleManager.ModeChanger modeTimer = ((ATBattleManager)BattleManager.Instance).GetModeTimer();
        modeTimer.SetExecutionTime(time);
        modeTimer.Execute();
        modeTimer.SetExecutionCompletionCallback(delegate (Action cause) {
            ((ATBattleManager)BattleManager.Instance).DeleteAllEnemies();
            TomInGameCamera.Instance.SetMode(ATBattleManager.MODE.NORMAL);

            // The end pattern is named "End_" plus the chase pattern name and placed relative to
            // the runner's position when time runs out.
            completeStartPosZ = m_runner.GetPosition().z + 20;
            DynamicPlatform.Instance.m_builder.PlaceOnePattern(string.Format("End_{0}", curWaveName), completeStartPosZ);
        });
        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("DropInChasePortal");
    }

    public override bool IsReward()
    {
        if (completeStartPosZ > 0 && m_runner.GetPosition().z > completeStartPosZ)
            return true;
        return false;
    }

    void CreateNextWave(Vector3 pos)
    {
        // The platform builder is set up 70 units ahead of the entry position.
        pos.z += 70;


        if (ingamemanager.IsTutorial())
            curWaveName = "TutorialChase";
        else
            MonoSingleton<PatternsTableMgr>.instance.SetChasePatternData(m_EnterBattleModeNumber, largePortal, ref curWaveName);
            string patternName = curWaveName;

        if (!ingamemanager.IsTutorial())
        {
            patternName = string.Format("{0}", patternName);
        }
        else
            CLog.Log("Not PortalPatternName : " + patternName + " waveIndex : " + m_waveIndex + " , EndWaveIndex : " + m_endwaveIndex + " IsTutorial : " + ingamemanager.IsTutorial());
        
        DynamicPlatform.Instance.SetupPlatformBuilder(pos);
    }

    public void CreateIceKing()
    {
        ChasePatternSettingInfo settingInfo = MonoSingleton<PatternsTableMgr>.instance.GetChaseSettingData(m_EnterBattleModeNumber, largePortal);

        m_iceKing = ((ATBattleManager)BattleManager.Instance).CreateEnemy(MonoSingleton<ItemTableMgr>.instance.GetItemData(400011).PrefabName, 1);
        // The ice king starts ChaseStartPosition units behind the platform centre, 5 units above
        // it.
        Vector3 pos = ((TomInGameManager)InGameManager.Instance).GetPlatformCenter() - Vector3.forward * settingInfo.ChaseStartPosition;
        m_iceKing.SetPosition(pos + Vector3.up * 5);

        // The direct cast requires the created enemy to be an ATIceKing.
        ATIceKing icekingObj = (ATIceKing)m_iceKing;
        icekingObj.SetChasePatternData(settingInfo);

        EpisodeStageInfo stageInfo = ingamemanager.GetEpisodeStageInfo( m_stageId );
        if (stageInfo != null)
        {
            // The cooldown factor is applied only when stage info exists for m_stageId.
            icekingObj.SetAttackCoolTime(stageInfo.ChasePortalCoolTimeFactor);
        }
    }

    public InGameObject GetIceKing()
    {
        return m_iceKing;
    }
}

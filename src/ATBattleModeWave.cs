/*
 * Runs one battle-portal encounter as a sequence of enemy waves. EnterMode sets the enemy level
 * range, places the first pattern ahead of the runner and starts the mode timer. OnUpdate then
 * switches the runner into battle mode once it passes the nearest enemy's z. Whenever three or
 * fewer hostiles remain, OnUpdate places the next wave, or clears the zone after the last one. The
 * timer callback returns to normal mode if enemies are still alive when time runs out.
 * m_battleZone is shared by every path, with -1 meaning no zone.
 */
using System.Collections.Generic;
using UnityEngine;
using Tangent.Game;
using RennoTro;

public class ATBattleModeWave : ATModeWave
{
    /// <summary>
    /// Battle trigger depth along z; any negative value means no zone is set, which
    /// IsBattleZoneValid relies on.
    /// </summary>
    private float m_battleZone = -1f;
    private Vector2 m_waveBand;
    private int m_enemyGroupID;

    private int m_minLevel;
    private int m_maxLevel;

    private Vector3 backstepLimitPos;
    private float startingZ = 0f;

    protected override void OnUpdate()
    {
        if (m_runner == null) return;
        // This is tested every update, so SetBattleMode is called again on each frame the runner
        // stays past the zone.
        if (IsBattleZoneValid() && m_runner.GetPosition().z > m_battleZone)
        {
            m_runner.SetBattleMode(true, m_battleZone);
        }

        List<InGameObject> enemyList = BattleManager.Instance.GetHostileObjects(m_runner);
        // This check also runs every update, so each frame with three or fewer hostiles advances
        // m_waveIndex again.
        if (enemyList.Count <= 3)
        {
            m_waveIndex++;
            if (m_waveIndex <= m_endwaveIndex)
            {
                CreateNextWave(ingamemanager.GetPlatformCenter() + Vector3.forward * 10);
            }
            else
            {
                ClearBattleZone();
            }
        }
    }

    protected override void OnExecutionCompletion(bool canceled)
    {
        ClearBattleZone();
    }

    public void SetBattleZone(float z)
    {
        m_battleZone = z;
    }

    public void ClearBattleZone()
    {
        if (IsBattleZoneValid())
        {
            // The runner is only taken out of battle mode if a zone was active; the field is reset
            // to -1 in both cases.
            m_runner.SetBattleMode(false, 0);
        }

        m_battleZone = -1;
    }

    private bool IsBattleZoneValid()
    {
        return m_battleZone >= 0;
    }

    public override void InitMode()
    {
        base.InitMode();

        ClearBattleZone();

        m_waveBand = Vector2.zero;
        m_enemyGroupID = 0;

        m_Mode = ATBattleManager.MODE.BATTLE;

        return;
    }

    public override void EnterMode(Vector3 pos)
    {
        base.EnterMode(pos);
        // Levels are computed before the first wave is placed; CalcEnemyLevel depends on
        // m_EnterBattleModeNumber already being set by the base EnterMode.
        CalcEnemyLevel();
        CreateNextWave(pos);
        SetMode();
    }

    protected override void SetMode()
    {
        ATBattleManager.ModeChanger modeTimer = ((ATBattleManager)BattleManager.Instance).GetModeTimer();
        modeTimer.SetExecutionTime(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ShootingModeSeconds") );
        // The timer runs only when no tutorial is active, but the completion callback is
        // registered in both cases.
        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
            modeTimer.Execute();
        modeTimer.SetExecutionCompletionCallback(delegate (Action cause) {
            // On timeout, the mode returns to NORMAL only if enemies survive; when every hostile
            // is gone, the mode is left as it is.
            if (!IsReward())
            {
                ((ATBattleManager)BattleManager.Instance).SetMode(ATBattleManager.MODE.NORMAL, null, false);
            }
        });
        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("DropInBattlePortal");

        ATEffectAnimator.SetText(LocalizationMgr.GetMessage(11112));
    }

    public override bool IsReward()
    {
        // Counts every object whose team is not 1, so the result is true only when team-1 objects
        // alone remain.
        List<InGameObject> findEnemies = BattleManager.Instance.GetAllInGameObjectList().FindAll(item => { return item.GetTeam() != 1; });
        if(findEnemies.Count == 0)
            return true;

        return false;
    }

    public override void ClearMode()
    {
        base.ClearMode();
        ClearBattleZone();
        if (m_runner != null)
        {
            // Turns battle mode off even when no zone was set, which ClearBattleZone alone would
            // skip.
            m_runner.SetBattleMode(false, 0);
        }
    }

    private void CreateNextWave(Vector3 pos)
    {
        m_enemyGroupID++;

        ClearBattleZone();

        m_waveBand = Vector2.zero;

        startingZ = 0;

        // The first wave starts 50 units ahead of the runner and later waves start 20 units ahead,
        // e.g. a runner at z=100 gives 150 or 120.
        if (m_waveIndex == 0)
            startingZ = m_runner.GetPosition().z + 50;
        else
            startingZ = m_runner.GetPosition().z + 20;

        if (ingamemanager.IsTutorial())
            curWaveName = "TutorialBattle";
        else
        {
            PatternsTableMgr patternMgr = MonoSingleton<PatternsTableMgr>.instance;
            // Fills curWaveName and m_endwaveIndex through ref, so the final-wave test below uses
            // the table's end index.
            patternMgr.SetEnemyPatternData(m_EnterBattleModeNumber, largePortal, ref curWaveName, ref m_endwaveIndex);
        }

        string patternName = curWaveName;
        curWaveName = SetWaveNamebyPlatformType(curWaveName);

        if(m_waveIndex >= m_endwaveIndex && !ingamemanager.IsTutorial())
        {
            // Final wave outside the tutorial: a raw name "W" on an ice platform yields
            // "W:I,End_W", the suffixed pattern plus its end pattern.
            patternName = string.Format("{0},End_{1}", curWaveName, patternName);
        }
        else
            CLog.Log("Not PortalPatternName : " + patternName + " waveIndex : " + m_waveIndex + " , EndWaveIndex : " + m_endwaveIndex + " IsTutorial : " + ingamemanager.IsTutorial());

        DynamicPlatform.Instance.m_builder.PlaceOnePattern(patternName, startingZ);

        // The zone is set at the z of the enemy nearest the runner, right after the new pattern is
        // placed.
        SetBattleZone(BattleManager.Instance.GetDistanceEnemyNearestToRunner(m_runner).z);
        PlatformNode platform = DynamicPlatform.Instance.TheOldest();
        if (platform != null)
        {
            // The backstep limit sits 10 units forward of the oldest platform's minimum corner and
            // keeps its old value when no platform exists.
            backstepLimitPos = platform.GetMin() + Vector3.forward * 10;
        }
    }

    string SetWaveNamebyPlatformType(string name)
    {
        PlatformBuilder.PLATFORM_ARRANGE_TYPE platform = ((ATBattleManager)BattleManager.Instance).GetCurNormalPlatformType();
        string addString = string.Empty;
        // Only the three kingdom types add a suffix; any other type returns the name unchanged.
        switch (platform)
        {
            case PlatformBuilder.PLATFORM_ARRANGE_TYPE.CandyKingdom:
                addString = ":C";
                break;
            case PlatformBuilder.PLATFORM_ARRANGE_TYPE.IceKingdom:
                addString = ":I";
                break;
            case PlatformBuilder.PLATFORM_ARRANGE_TYPE.MountainKingdom:
                addString = ":M";
                break;
        }
        return string.Format("{0}{1}", name, addString);
    }

    void CalcEnemyLevel()
    {
        // The first entry reads base levels from config; later entries add increments onto the
        // previous values, so the range accumulates.
        if (m_EnterBattleModeNumber == 1)
        {
            m_minLevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("BattleModeMonsterBaseMinLevel");
            m_maxLevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("BattleModeMonsterBaseMaxLevel");
        }
        else
        {
            EnemyPatternSettingInfo settingInfo = MonoSingleton<PatternsTableMgr>.instance.GetEnemySettingData(m_EnterBattleModeNumber, largePortal);
            m_minLevel += settingInfo.MinLevelIncrease;
            m_maxLevel += settingInfo.MaxLevelIncrease;
        }
        EpisodeStageInfo stageInfo = ingamemanager.GetEpisodeStageInfo( m_stageId );
        if (stageInfo != null)
        {
            // The stage offset is added on every entry. For example, base 3–5 with offset 2 gives
            // 5–7; a second entry with +1/+1 gives 8–10.
            int battlePortalLv = stageInfo.BattlePorterMobLvDefaultValue;
            m_minLevel += battlePortalLv;
            m_maxLevel += battlePortalLv;
        }
    }

    public Vector3 GetBackStepLimit()
    {
        return backstepLimitPos;
    }

    public int GetEnemyLevel()
    {
        // Unity's integer Random.Range excludes its maximum, so this returns min..max-1, or min
        // when both are equal.
        return UnityEngine.Random.Range(m_minLevel, m_maxLevel);
    }
}

/*
 * Base action for a wave-driven battle mode. EnterMode resets the wave index, counts entries,
 * records the stage id, then enables and executes the action. Execution counts as complete once
 * m_waveIndex passes m_endwaveIndex or the battle manager's mode no longer equals m_Mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class ATModeWave : Tangent.Game.Action
{
	//상속
	protected string curWaveName = string.Empty;
	protected TomInGameManager ingamemanager;

	protected TomRunnerController m_runner { get { return ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetMain(); } }

	protected int m_EnterBattleModeNumber;
	protected bool largePortal;

	//모드 웨이브
	protected int m_waveIndex;
	protected int m_endwaveIndex;
	protected int m_stageId;
	protected ATBattleManager.MODE m_Mode;


	protected override void OnInit()
	{
		ingamemanager = (TomInGameManager)InGameManager.Instance;
	}

	protected override void OnExecution()
	{
	}

	public virtual void InitMode()
	{
		m_EnterBattleModeNumber = 0;
	}

	public void SetLargePortal(bool large)
	{
		largePortal = large;
	}

	public virtual void EnterMode(Vector3 pos)
	{
		m_waveIndex = 0;
		m_EnterBattleModeNumber++;
		m_stageId = ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetStageId();
		Enable();
		Execute();
	}

	protected virtual void SetMode()
	{

	}

	protected override bool CheckExecutionCompletionCondition()
	{
		// With m_endwaveIndex 2, completion comes once the wave index reaches 3, or at once if the
		// mode changes.
		return m_waveIndex > m_endwaveIndex || ((ATBattleManager)Tangent.Game.BattleManager.Instance).GetMode() != m_Mode;
	}

	public virtual void ClearMode()
	{
		Disable();
	}

	public virtual bool IsReward()
	{
		return false;
	}

	public string GetCurWaveName()
	{
		return this.curWaveName;
	}
}

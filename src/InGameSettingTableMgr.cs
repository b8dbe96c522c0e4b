/*
 * Holds tuning values for in-game movement, jumping, portals, food, drops and skills, read from
 * the Setting table. LoadData registers with LoadDataMgr, clears the completion flag, and in the
 * callback keeps only the first parsed row before setting the flag. GetGameSettingData returns
 * null, and logs an error, before any row has loaded or after ClearData.
 */
using UnityEngine;
using RennoTro;
using TangentFramework;

// CSV to Info
public class InGameSettingInfo
{
    /// <summary>
    /// Rows are parsed straight into this type; there is no separate CSV class.
    /// </summary>
    public float baseSpeedRatio;
    public float finalSpeedRatio;

    public float speedIncreasePerDistance;

    public float speedDuringBattle = 10.0f;
    public float speedDuringEscape = 10.0f;
    public float backwardSpeedDuringBattle = 10;
    public float battleSpeedDownRangeRatio = 0.75f;
    public float backwardDistanceInBattle = 7;
    public int patternUnitCountPerBus = 2;
    /// <summary>
    /// Derived rather than stored: with the defaults, 7.5 / 2 = 3.75, and the int divisor is
    /// promoted to float.
    /// </summary>
    public float patternUnitSize { get { return rowLength / patternUnitCountPerBus; } }
    
    public float chaseMinSpeed = 3.0f;
    public float chaseCrushtime = 3.0f;

    public float rollingDuration = 2;
    public float jumpHeight = 3;
    public float shoesJumpHeight = 5;
    public float pogoJumpHeight = 30;
    public float jetpackJumpHeight = 6;
    public float jetpackSpeed = 40;
    
    public float gravityScale = 1.0f;

    public float busShiftSpeed = 8;
    public float busShiftTailSpeed = 4;
    public float shiftingTime = 0.5f;
    public float sidestepSpeedMultiplier = 5;

    public float pogoDownFallDistance = 60;

    public float portalGenDistance = 1000;
    public int sPortalSystemId, ePortalSystemId, rPortalSystemId;
    public float food1GenDistance = 100;           
    public float food2GenDistance = 100;            
    public float food3GenDistance = 100;

    public float rowLength = 7.5f;

    public float dropItemSpeed = 15;
    public float tagCoolTime = 5;

    public float chargeSkillValue = 0.125f;
    public float maxSkillValue = 2f;
    public float sPortalChance = 70;
    public float ePortalChance = 70;
    public float rPortalChance = 70;
    public float randomPortalChance = 70;
}

public class InGameSettingTableMgr : MonoSingleton<InGameSettingTableMgr>, ILoadData
{
    #region variables
	InGameSettingInfo m_inGameSettingTable = null;
    #endregion
    #region ILoadData interface
    public void LoadData()
	{
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Setting, this);
		LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Setting.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.Setting, delegate (WWWData docs)
		{
            InGameSettingInfo[] _InGameSettingCSVs = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<InGameSettingInfo[]>(docs.dataString) : Utils.GetInstance_Docs<InGameSettingInfo[]>(docs.Lines);
            if (_InGameSettingCSVs.Length > 0)
			{
				// Rows after the first are ignored.
				m_inGameSettingTable = _InGameSettingCSVs[0];
			}

			if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Setting.ToString()))
				LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Setting.ToString()] = true;
		});
	}

    public void BeforehandTranslate() {
    }

	public void SetInCludeData(){}
	public void SetGameEvent(CustomNetwork.GameEventInfo info) {}
	#endregion

	#region public function functions
	public InGameSettingInfo GetGameSettingData()
	{
		// Logs but still returns null, so callers must handle a missing table.
		if(m_inGameSettingTable == null)
			CLog.LogError("InGameSettingTableMgr, GetGameSettingData : Not Exist SettingData");

		return m_inGameSettingTable;
	}
    // Unit Test
    public void ClearData()
	{
		// Resets to null, so the next GetGameSettingData logs the missing-data error.
		m_inGameSettingTable = null;
    }
    #endregion
}

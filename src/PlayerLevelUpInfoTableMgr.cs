/*
 * Loads the player level table from a remote document and answers level and experience questions
 * against it. LoadData registers the manager with LoadDataMgr and marks the document incomplete.
 * Inside the request callback it turns each decoded PlayerLevelUpInfoCSV row into a
 * PlayerLevelUpInfo with its reward list, stores them in m_playerLevelUpInfoTable, and then marks
 * the document complete. The lookups read that shared list, so they need the callback to have run
 * first. Level 1 is answered without the table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TangentFramework;
using RennoTro;

/// <summary>
/// Raw row as decoded from the document; LevelUpReward_Json holds the reward entries, read under
/// the key "Reward".
/// </summary>
public class PlayerLevelUpInfoCSV
{
	public int Level;
	public int NeedExp;
	public string LevelUpReward_Json;
}

public class PlayerLevelUpInfo
{
	public int								Level;
	public int								Exp;
	public int								NeedExp;
	public List<PlayerLevelUpRewardInfo>	LevelUpReward = new List<PlayerLevelUpRewardInfo>();

	public PlayerLevelUpInfo()
	{
	}

	public PlayerLevelUpInfo( PlayerLevelUpInfoCSV csvinfo )
	{
		Level			= csvinfo.Level;
		// Exp and NeedExp both take the row's NeedExp, so for table rows Exp is the threshold that
		// GetPlayerLevelInfoFromExp and GetPlayerNeedToLevelUpExpPer compare against.
		Exp				= NeedExp = csvinfo.NeedExp;

		List<string[]> Temp_levelupItems	= Utils.ConvertJsonToStringList( "Reward", csvinfo.LevelUpReward_Json );
		foreach( string[] item in Temp_levelupItems )
		{
			// Entries with fewer than two fields are dropped, and any fields beyond the first two
			// are ignored.
			if( item.Length >= 2 )
				LevelUpReward.Add( new PlayerLevelUpRewardInfo( item[0], item[1] ) );
		}
	}

	/// <summary>
	/// Builds an entry without a table row, so NeedExp stays 0 and the reward list stays empty.
	/// </summary>
	public PlayerLevelUpInfo( int level, int exp )
	{
		Level	= level;
		Exp		= exp;
	}
}

public class PlayerLevelUpRewardInfo
{
	public int		ItemId;
	public int		Number;

	public PlayerLevelUpRewardInfo()
	{
	}

	public PlayerLevelUpRewardInfo( string itemid, string number )
	{
		// Convert.ToInt32 throws FormatException on text that is not an integer, and that
		// exception leaves the constructor of the whole level row.
		ItemId	= System.Convert.ToInt32( itemid );
		Number 	= System.Convert.ToInt32( number );
	}
}

public class PlayerLevelUpInfoTableMgr : MonoSingleton<PlayerLevelUpInfoTableMgr>, ILoadData
{
	/// <summary>
	/// Null until the first load callback that has at least one row; rows keep document order,
	/// which GetPlayerLevelInfoFromExp relies on.
	/// </summary>
	private List<PlayerLevelUpInfo>	m_playerLevelUpInfoTable;

	public void LoadData()
	{
		MonoSingleton<LoadDataMgr>.instance.AddToILoadDataList( DataGID.GameDataGID.PlayerLevelUpInfo, this );
		MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.PlayerLevelUpInfo.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive( (int)DataGID.GameDataGID.PlayerLevelUpInfo, delegate( WWWData docs )
      		{
				PlayerLevelUpInfoCSV[] data;
				if( GameDefine.IsTableEncodedAsJson )
					data = Utils.GetInstance_Docs<PlayerLevelUpInfoCSV[]>(docs.dataString);
				else
					data = Utils.GetInstance_Docs<PlayerLevelUpInfoCSV[]>(docs.Lines);

				// An empty result leaves the previous table in place rather than clearing it.
				if( data.Length > 0 )
				{
					m_playerLevelUpInfoTable = new List<PlayerLevelUpInfo>();
					foreach( PlayerLevelUpInfoCSV csvinfo in data )				
					{
						m_playerLevelUpInfoTable.Add( new PlayerLevelUpInfo( csvinfo ) );
					}
				}
				
				// The completion flag is set only if the key is still present in
				// m_DocsLoadComplete.
				if(MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.PlayerLevelUpInfo.ToString()))
					MonoSingleton<LoadDataMgr>.instance.m_DocsLoadComplete[DataGID.GameDataGID.PlayerLevelUpInfo.ToString()]	= true;
			});
	}
	
	public void BeforehandTranslate(){ }

	public void SetInCludeData()
	{
	}
	
	public void SetGameEvent( CustomNetwork.GameEventInfo info )
	{
	}
	
	/* ------------------------------------------------------- *
	 *  플레이어 레벨과 경험치를 넣으면 경험치 % 값을
	 *  리턴. 경험치 바 표시에 사용
	 * ------------------------------------------------------- */
	public float GetPlayerNeedToLevelUpExpPer(int level, int exp)
	{
		float expper = 0;

		PlayerLevelUpInfo nowinfo = GetPlayerLevelInfoFromLevel(level);

		// A level with no row gives null from the lookup, and that is reported here as 0 progress.
		if (nowinfo == null)
			return 0;

		// Ratio of exp to this level's threshold, e.g. 150 of 600 gives 0.25; the value is not
		// clamped, so exp above the threshold gives more than 1. Level 1 has Exp 0, so it
		// reports 0.
		if (nowinfo.Exp == 0)
			return 0;

		expper = ((float)exp / (float)nowinfo.Exp);
		
		return expper;
	}
	
	/* ------------------------------------------------------- *
	 *  Level 을 넣으면 PlayerLevelUpInfo 를 리턴
	 * ------------------------------------------------------- */
	public PlayerLevelUpInfo GetPlayerLevelInfoFromLevel(int level)
	{
		PlayerLevelUpInfo	info = new PlayerLevelUpInfo();

		// Level 1 is answered with a fresh entry without reading the table, so it works even if no
		// row has Level 1.
		if (level == 1)
		{
			info.Level	= 1;
			info.Exp	= 0;

			return info;
		}

		// Find returns the first row whose Level matches, or null; a null result is logged and
		// still returned to the caller.
		info = m_playerLevelUpInfoTable.Find(delegate (PlayerLevelUpInfo item) { return item.Level == level; } );
		
		if (info == null) {
			CLog.Log( "PlayerLevelUpInfoTableMgr, GetPlayerLevelInfoFromLevel : Null PlayerNeedForLevelUpData Input Level : "+level );
		}
		
		return info;
	}
	
	/* ------------------------------------------------------- *
	 *  exp 를 넣으면 PlayerLevelUpInfo 를 리턴
	 * ------------------------------------------------------- */
	public PlayerLevelUpInfo GetPlayerLevelInfoFromExp(int exp)
	{
		PlayerLevelUpInfo	info = new PlayerLevelUpInfo();
		
		// Experience below the first row's threshold counts as level 1 and keeps the given exp;
		// this indexing needs at least one row.
		if (exp < m_playerLevelUpInfoTable[0].Exp)
		{
			info.Level	= 1;
			info.Exp	= exp;

			return info;
		}

		// Walks adjacent row pairs and returns the row whose threshold is reached while the next
		// one's is not. For example, thresholds 100, 300, 600 and exp 350 return the 300 row. The
		// result is the table's own entry, so changing it changes the table.
		for (int i=0; i<m_playerLevelUpInfoTable.Count-1; i++)
		{
			if (exp >= m_playerLevelUpInfoTable[i].Exp && 
			    exp < m_playerLevelUpInfoTable[i+1].Exp)
			{
				return m_playerLevelUpInfoTable[i];
			}
		}

		// At or above the last row's threshold, the result is a new entry with the last row's
		// Level and Exp 0.
		info.Level		= m_playerLevelUpInfoTable[m_playerLevelUpInfoTable.Count-1].Level;
		info.Exp		= 0;

		return info;
	}
	
	/* ------------------------------------------------------- *
	 *  Level 을 넣으면	그레이드 업 보상의 리스트를
	 *  리턴
	 * ------------------------------------------------------- */
	public List<PlayerLevelUpRewardInfo> GetPlayerLevelUpRewardList( int level )
	{
		// Returns the row's own reward list, not a copy, or null for a level with no row.
		PlayerLevelUpInfo	info = m_playerLevelUpInfoTable.Find(delegate (PlayerLevelUpInfo item) { return item.Level == level; } );

		if ( null == info )
			return null;

		return info.LevelUpReward;
	}

	public List<PlayerLevelUpInfo>	GetDataForUnitTesting() { return m_playerLevelUpInfoTable; }

	public void ClearData()
	{
		// Clears the existing list object, so a load must have created it first.
		m_playerLevelUpInfoTable.Clear();
	}
}

/*
 * Loads the random item table into a dictionary keyed by InGameRandomItemId, with each row's
 * ApplyAbility JSON parsed into RandomAbilityInfo entries. LoadData follows the same registration
 * and completion-flag pattern as the other table managers. The table is rebuilt only when parsing
 * yields rows; otherwise the previous contents stay. A repeated id keeps its last row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;

public class InGameRandomItemCSV
{
	public int InGameRandomItemId;
	public string ApplyAbility;
	public int Chance;
}

public class InGameRandomItemInfo
{
	#region function
	/// <summary>
	/// The field initializer runs before this body, so a null ApplyAbility leaves an empty list
	/// rather than null.
	/// </summary>
	public InGameRandomItemInfo(InGameRandomItemCSV csvinfo)
	{
		InGameRandomItemId = csvinfo.InGameRandomItemId;
		if (csvinfo.ApplyAbility != null)
		{
			List<string[]> RowCs = Utils.ConvertJsonToStringList("ApplyAbility", csvinfo.ApplyAbility);
			foreach (var row in RowCs)
				ApplyAbility.Add(new RandomAbilityInfo(row));
		}
		Chance = csvinfo.Chance;
	}
	#endregion

	#region var
	public int InGameRandomItemId;
	public List<RandomAbilityInfo> ApplyAbility = new List<RandomAbilityInfo>();
	public int Chance;
	#endregion
}

public class RandomAbilityInfo
{
    public int AbilityId;
    public int Value1;
    public int Value2;
    public bool UseAblePercent;

    /// <summary>
    /// Reads columns in the order id, Value1, Value2, flag, so at least four are needed;
    /// Convert.ToInt32 throws on non-numeric text. UseAblePercent is true only when the flag is
    /// exactly 1.
    /// </summary>
    public RandomAbilityInfo(string[] value)
    {
        AbilityId = Convert.ToInt32(value[0]);
        Value1 = Convert.ToInt32(value[1]);
        Value2 = Convert.ToInt32(value[2]);
        UseAblePercent = Convert.ToInt32(value[3]) == 1;
    }
}


public class InGameRandomItemTableMgr : MonoSingleton<InGameRandomItemTableMgr>, ILoadData
{
	#region function
	#region ILoadData interface
	public void LoadData()
	{
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.InGameRandomItem, this);
		LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InGameRandomItem.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.InGameRandomItem, delegate (WWWData docs)
		{
            InGameRandomItemCSV[] _InGameRandomItemCSVs = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<InGameRandomItemCSV[]>(docs.dataString) : Utils.GetInstance_Docs<InGameRandomItemCSV[]>(docs.Lines);
            if (_InGameRandomItemCSVs.Length > 0)
			{
				// A fresh dictionary replaces the old one, so entries from an earlier load do not
				// carry over.
				m_inGameRandomItemTable = new Dictionary<int, InGameRandomItemInfo>();
				foreach (var _InGameRandomItemCSV in _InGameRandomItemCSVs)
				{
					m_inGameRandomItemTable[_InGameRandomItemCSV.InGameRandomItemId] = new InGameRandomItemInfo(_InGameRandomItemCSV);
				}
			}

			if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.InGameRandomItem.ToString()))
				LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InGameRandomItem.ToString()] = true;
		});
	}
    public void BeforehandTranslate() {
    }
	public void SetInCludeData(){}
	public void SetGameEvent(CustomNetwork.GameEventInfo info) {}
	#endregion

	#region private function
	/// <summary>
	/// Groups consecutive rows that share an id into lists, in the same way as the drop table
	/// grouping; it needs a non-empty array because infos[0] is read first.
	/// </summary>
	Dictionary<int, List<InGameRandomItemInfo>> SetInGameRandomItemData(InGameRandomItemCSV[] infos)
	{
		List<InGameRandomItemInfo> tempInfoList = new List<InGameRandomItemInfo>();
		Dictionary<int, List<InGameRandomItemInfo>> dicInfo = new Dictionary<int, List<InGameRandomItemInfo>>();

		int key = infos[0].InGameRandomItemId;
		for (int i = 0; i < infos.Length; i++)
		{
			InGameRandomItemInfo info = new InGameRandomItemInfo(infos[i]);
			tempInfoList.Add(info);

			if ((infos.Length - 1 == i) || (infos[i + 1].InGameRandomItemId != key))
			{
				dicInfo[key] = tempInfoList;
				if (infos.Length > (i + 1))
				{
					tempInfoList = new List<InGameRandomItemInfo>();
					key = infos[i + 1].InGameRandomItemId;
				}
			}
		}
		return dicInfo;
	}
	#endregion

	#region public function
	/// <summary>
	/// Returns null for an unknown id rather than throwing.
	/// </summary>
	public InGameRandomItemInfo GetInGameRandomItem(int id)
	{
		if(!m_inGameRandomItemTable.ContainsKey(id))
			return null;
		
		return m_inGameRandomItemTable[id];
	}
	/// <summary>
	/// Builds a new list on each call, so callers can change it without touching the table; the
	/// items themselves are shared.
	/// </summary>
	public List<InGameRandomItemInfo> GetInGameRandomItemList()
	{
		List<InGameRandomItemInfo> list = new List<InGameRandomItemInfo>();
		list.AddRange(m_inGameRandomItemTable.Values);
		
		return list;
	}
	// Unit Test
	public Dictionary<int, InGameRandomItemInfo> GetDataForUnitTesting()
	{
		return m_inGameRandomItemTable;
	}
	public void ClearData()
	{
		m_inGameRandomItemTable.Clear();
	}
	#endregion
	#endregion

	#region var
	// { itemId, itemInfo }
	Dictionary<int, InGameRandomItemInfo> m_inGameRandomItemTable = new Dictionary<int, InGameRandomItemInfo>();
	#endregion
}

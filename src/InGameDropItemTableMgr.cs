/*
 * Loads the in-game drop table from a remote document, groups its rows by MonsterItemId and picks
 * a weighted random drop on each lookup. LoadData registers with LoadDataMgr and marks the table
 * incomplete. Its callback then parses the rows as JSON or as lines, depending on
 * GameDefine.IsTableEncodedAsJson, builds the grouped table and marks it complete. GetDropItem and
 * CheckDropItemChance both roll 0..9999 against running Chance totals. Lookups need that callback
 * to have run with at least one row, because m_inGameDropItemTable has no initializer.
 */
using UnityEngine;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;

public class InGameDropItemCSV
{
	public int MonsterItemId;
	public int DropItemId;
	public int DropItemMinNumber;
	public int DropItemMaxNumber;
	public int Chance;
	public float Factor1;
}

public class InGameDropItemInfo
{
	#region function
	public InGameDropItemInfo(InGameDropItemCSV csvinfo)
	{
		MonsterItemId = csvinfo.MonsterItemId;
		DropItemId = csvinfo.DropItemId;
		DropItemMinNumber = csvinfo.DropItemMinNumber;
		DropItemMaxNumber = csvinfo.DropItemMaxNumber;
		DropItemNumber = 1;
		Chance = csvinfo.Chance;
		Factor1 = csvinfo.Factor1;
	}

	/// <summary>
	/// Writes DropItemNumber on this object, which is the shared table entry returned by
	/// GetDropItem, so the value stays until the next call.
	/// </summary>
	public void calcDropValue(int monsterLevel)
	{
        // Level 1 skips the curve and the config lookup and always yields 3.
        if(monsterLevel == 1)
        {
            DropItemNumber = 3;
            return;
        }

        int max_level = ConfigTableMgr.instance.GetConfigData("MaxMonsterLevel");

		// Interpolates from min to max along ((level-1)^2/(max_level-1)^2)^Factor1, and the int
		// cast truncates the result. Example: min 10, max 50, Factor1 0.5, max_level 11, level 6:
		// 25/100 = 0.25, 0.25^0.5 = 0.5, 40*0.5+10 = 30.
		float _value = (DropItemMaxNumber - DropItemMinNumber) * Mathf.Pow((Mathf.Pow((float)(monsterLevel - 1f), 2) / Mathf.Pow((float)(max_level - 1f), 2)), Factor1) + DropItemMinNumber;
		DropItemNumber = (int)_value;
	}
	#endregion

	#region var
	public int MonsterItemId;
	public int DropItemId;
	public int DropItemNumber;
	int DropItemMinNumber;
	int DropItemMaxNumber;
	public int Chance;
	public float Factor1;
	#endregion
}

public class InGameDropItemTableMgr : MonoSingleton<InGameDropItemTableMgr>, ILoadData
{
	#region function

	#region MonoSingleton Functions
	public override void Init() { }
	public override void Quit() { }
	#endregion

	#region ILoadData interface
	public void LoadData()
	{
		LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.InGameDropItem, this);
		LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InGameDropItem.ToString()] = false;
		WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.InGameDropItem, delegate (WWWData docs)
		{
            InGameDropItemCSV[] _InGameDropItemCSVs = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<InGameDropItemCSV[]>(docs.dataString) : Utils.GetInstance_Docs<InGameDropItemCSV[]>(docs.Lines);
            if (_InGameDropItemCSVs.Length > 0)
			{
				m_inGameDropItemTable = SetInGameDropItemData(_InGameDropItemCSVs);
			}

			if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.InGameDropItem.ToString()))
				LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InGameDropItem.ToString()] = true;
		});
	}
    public void BeforehandTranslate() {
    }
	public void SetInCludeData(){}
	public void SetGameEvent(CustomNetwork.GameEventInfo info) {}
	#endregion

	#region private function
	/// <summary>
	/// Packs each run of consecutive rows that share a MonsterItemId into one list, so rows must be
	/// grouped by id. A later run with an id already seen replaces the earlier list. Example: ids
	/// 5,5,7 give {5:[a,b], 7:[c]}. The input needs at least one row because infos[0] is read
	/// first; LoadData checks Length before calling.
	/// </summary>
	Dictionary<int, List<InGameDropItemInfo>> SetInGameDropItemData(InGameDropItemCSV[] infos)
	{
		List<InGameDropItemInfo> tempInfoList = new List<InGameDropItemInfo>();
		Dictionary<int, List<InGameDropItemInfo>> dicInfo = new Dictionary<int, List<InGameDropItemInfo>>();

		int key = infos[0].MonsterItemId;
		for (int i = 0; i < infos.Length; i++)
		{
			InGameDropItemInfo info = new InGameDropItemInfo(infos[i]);
			tempInfoList.Add(info);

			// A group closes on the last row or when the next id differs; the short-circuit keeps
			// infos[i+1] from being read past the end.
			if ((infos.Length - 1 == i) || (infos[i + 1].MonsterItemId != key))
			{
				dicInfo[key] = tempInfoList;
				if (infos.Length > (i + 1))
				{
					tempInfoList = new List<InGameDropItemInfo>();
					key = infos[i + 1].MonsterItemId;
				}
			}
		}
		return dicInfo;
	}
	#endregion

	#region public function

	/// <summary>
	/// Keys each row by the running Chance total. Example: chances 3000 and 5000 give keys 3000 and
	/// 8000; a roll of 4500 picks the second row, and a roll of 8000 or more returns null. A row
	/// with Chance 0 repeats the previous total and overwrites that key. An id missing from the
	/// table also returns null.
	/// </summary>
	public InGameDropItemInfo GetDropItem(int itemId, int level = 1)
	{
		InGameDropItemInfo item = null;
		if (m_inGameDropItemTable.ContainsKey(itemId))
        {
            int totalChance = 0;
            Dictionary<int, InGameDropItemInfo> chanceList = new Dictionary<int, InGameDropItemInfo>();
				foreach (InGameDropItemInfo _item in m_inGameDropItemTable[itemId])
            {
                totalChance += _item.Chance;
                chanceList[totalChance] = _item;
            }

            int chance = UnityEngine.Random.Range(0, 10000);

            foreach (int _chance in chanceList.Keys)
                if (chance < _chance)
                {
                    item = chanceList[_chance];
                    break;
                }
        }

        if (item != null)
        {
            // Only these two DropItemIds are scaled by level; other drops keep the DropItemNumber
            // they already hold, which the constructor sets to 1.
            if (item.DropItemId == 200001 || item.DropItemId == 2)
                item.calcDropValue(level);
        }
		
		return item;
	}

	// Unit Test
	public Dictionary<int, List<InGameDropItemInfo>> GetDataForUnitTesting()
	{
		return m_inGameDropItemTable;
	}
	public void ClearData()
	{
		m_inGameDropItemTable.Clear();
	}
	#endregion

	/// <summary>
	/// Returns null for an id missing from the table.
	/// </summary>
	List<InGameDropItemInfo> GetDropItemList(int itemId)
	{
		if (m_inGameDropItemTable.ContainsKey(itemId))
        {
			return m_inGameDropItemTable[itemId];
        }
		else
        {
			return null;
        }
	}

	/// <summary>
	/// Keys the totals by DropItemId, so a repeated DropItemId keeps only its later total. A roll
	/// above every total leaves dropid 0, and Find then looks for a row with DropItemId 0. The id
	/// must exist in the table, since list.Count is read without a null check. No level scaling is
	/// applied here.
	/// </summary>
	public InGameDropItemInfo CheckDropItemChance(int itemId)
	{
		List<InGameDropItemInfo> list = GetDropItemList(itemId);
		Dictionary<int, int> chanceList = new Dictionary<int, int>();
		int totalChance = 0;
		for (int i = 0; i < list.Count; i++)
		{
			totalChance += list[i].Chance;
			chanceList[list[i].DropItemId] = totalChance;
		}
		var enu = chanceList.GetEnumerator();
		int chance = UnityEngine.Random.Range(0, 10000);
		int dropid = 0;
		while (enu.MoveNext())
		{
			if(chance < enu.Current.Value)
			{
				dropid = enu.Current.Key;
				break;
			}
		}

		return list.Find(item => item.DropItemId == dropid );
	}

	#endregion

	#region var
	/// <summary>
	/// Keyed by MonsterItemId.
	/// </summary>
	Dictionary<int, List<InGameDropItemInfo>> m_inGameDropItemTable;
	#endregion
}

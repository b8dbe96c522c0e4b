/*
 * Loads two extraction sheets, groups each by id and links them once both have loaded. The Extract
 * callback builds m_extractTable from consecutive rows that share an Id. The ExtractNumber
 * callback builds m_extractNumberTable from rows that share an ExtractId, and each callback sets
 * its own completion flag. SetInCludeData must run after both loads: it copies each number list
 * into every ExtractInfo under the same key. The lookup methods then scan the groups by
 * SourceItemId or index them by Id.
 */
using System.Collections.Generic;
using TangentFramework;

//ItemId = KeyValue
public class ExtractTableMgr : RennoTro.MonoSingleton<ExtractTableMgr>, ILoadData
{
    //갯수들 받아놓음
    Dictionary<int, List<ExtractNumberInfo>> m_extractNumberTable;
    //확률 포함해서 받아놓음
    Dictionary<int, List<ExtractInfo>> m_extractTable;

    public override void Init()
    {

    }

    public override void Quit()
    {

    }

    public void LoadData()
    {
        // Only the Extract sheet is added to the load list, but both completion flags are reset
        // here.
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Extract, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Extract.ToString()] = false;
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ExtractNumber.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.Extract,
            (docs) =>
            {
                ExtractInfo[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<ExtractInfo[]>(docs.dataString) : Utils.GetInstance_Docs<ExtractInfo[]>(docs.Lines);
                // An empty sheet keeps the previous table (null if never loaded), while the flag
                // still turns true.
                if (infos.Length > 0)
                {
                    m_extractTable = SetExtractData(infos);
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Extract.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Extract.ToString()] = true;
                }
            });

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.ExtractNumber,
            (docs) =>
            {
                ExtractNumberInfo[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<ExtractNumberInfo[]>(docs.dataString) : Utils.GetInstance_Docs<ExtractNumberInfo[]>(docs.Lines);
                if (infos.Length > 0)
                {
                    m_extractNumberTable = SetExtractNumberData(infos);
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.ExtractNumber.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ExtractNumber.ToString()] = true;
                }
            });

    }

    public void BeforehandTranslate()
    {

    }

    public void SetInCludeData()
    {
        // Both tables must be non-null here, so each sheet needs at least one row.
        foreach (var itemid in m_extractNumberTable.Keys)
        {
            if (m_extractTable.ContainsKey(itemid))
            {
                var values = m_extractTable[itemid];
                foreach (var value in values)
                {
                    // Each ExtractInfo gets its own list holding the same ExtractNumberInfo
                    // objects, so adding to or removing from one list does not affect the others.
                    value.ListExtractNumber = new List<ExtractNumberInfo>(m_extractNumberTable[itemid]);
                }
            }
            else
            {
                // Number groups with no matching extract group are logged and otherwise left
                // unused.
                CLog.LogError("ExtractTableMgr, SetInClude : Not Exist ItemID(ItemAbility) : " + itemid);
            }
        }

    }
    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    /// <summary>
    /// Groups consecutive rows with equal Id, so rows for one Id must be contiguous; a later run
    /// with the same Id replaces the earlier list. For Ids [7, 7, 9] this gives 7 → rows 0–1 and 9
    /// → row 2. At least one row is required, which LoadData's Length check ensures.
    /// </summary>
    Dictionary<int, List<ExtractInfo>> SetExtractData(ExtractInfo[] infos)
    {
        List<ExtractInfo> list = new List<ExtractInfo>();
        Dictionary<int, List<ExtractInfo>> retlist = new Dictionary<int, List<ExtractInfo>>();
        int Id = infos[0].Id;
        for (int i = 0; i < infos.Length; i++)
        {

            ExtractInfo info = infos[i];
            list.Add(info);
            if ((infos.Length - 1 == i) || (infos[i + 1].Id != Id))
            {
                retlist[Id] = list;

                if (infos.Length > (i + 1))
                {
                    list = new List<ExtractInfo>();
                    Id = infos[i + 1].Id;
                }
            }
        }

        return retlist;
    }

    /// <summary>
    /// Same run-based grouping as SetExtractData, keyed on ExtractId.
    /// </summary>
    Dictionary<int, List<ExtractNumberInfo>> SetExtractNumberData(ExtractNumberInfo[] infos)
    {
        List<ExtractNumberInfo> list = new List<ExtractNumberInfo>();
        Dictionary<int, List<ExtractNumberInfo>> retlist = new Dictionary<int, List<ExtractNumberInfo>>();
        int Id = infos[0].ExtractId;
        for (int i = 0; i < infos.Length; i++)
        {

            ExtractNumberInfo info = infos[i];
            list.Add(info);
            if ((infos.Length - 1 == i) || (infos[i + 1].ExtractId != Id))
            {
                retlist[Id] = list;

                if (infos.Length > (i + 1))
                {
                    list = new List<ExtractNumberInfo>();
                    Id = infos[i + 1].ExtractId;
                }
            }
        }
        return retlist;
    }

    public bool IsExtract(int itemid)
    {
        foreach (var item in m_extractTable.Values)
        {
            // Linear scan over every group; returns true as soon as any row has the given
            // SourceItemId.
            int find = item.FindIndex((ExtractInfo i) => { return i.SourceItemId == itemid; });
            if (find != -1)
                return true;
        }
        return false;
    }

    public ExtractInfo GetExtractInfo_SourceId(int sourceId)
    {
        // Returns the first match met while enumerating the dictionary, so when several groups
        // share a source id the result follows dictionary order.
        foreach (var item in m_extractTable.Values)
        {
            var find = item.Find((ExtractInfo i) => { return i.SourceItemId == sourceId; });
            if (find != null)
                return find;
        }

        return null;
    }

    public ExtractInfo GetExtractInfo(int id)
    {
        if (!m_extractTable.ContainsKey(id))
            return null;

        // Only the first row of the group is returned.
        return m_extractTable[id][0];
    }


    public List<ExtractInfo> GetExtractList(int sourceId)
    {
        List<ExtractInfo> outlist = new List<ExtractInfo>();
        foreach (var item in m_extractTable.Values)
        {
            // Find takes at most one row per group, so the result has one entry for each group
            // that contains the source id.
            var find = item.Find((ExtractInfo i) => { return i.SourceItemId == sourceId; });
            if (find != null)
                outlist.Add(find);

        }
        return outlist;
    }

    public Dictionary<int, List<ExtractNumberInfo>> GetExtractNumberTable()
    {
        return m_extractNumberTable;
    }

    public Dictionary<int, List<ExtractInfo>> GetExtractTable()
    {
        return m_extractTable;
    }
    public void ClearData()
    {
        m_extractNumberTable.Clear();
        m_extractTable.Clear();
    }
}

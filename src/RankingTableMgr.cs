/*
 * Downloads two tables, rankings and ranking rewards, through separate WWWData requests and parses
 * each reply as JSON or as lines, depending on GameDefine.IsTableEncodedAsJson. Rankings go into a
 * dictionary of RankingInfo keyed by RankingId. Reward rows are grouped into lists keyed by the
 * same id. Each callback flips its own flag in LoadDataMgr's m_DocsLoadComplete map.
 * SetInCludeData needs both tables built before it runs, and then attaches each reward list to its
 * ranking entry; the getters and ClearData all assume the tables exist.
 */
using static DataGID;
using System.Collections.Generic;
using TangentFramework;
using UnityEngine;

public class RankingTableMgr : RennoTro.MonoSingleton<RankingTableMgr> 
    , ILoadData
{
    public enum RankingType
    {
        Total,
        Friend,
        None
    }

    public enum RankMethod
    {
        Absolute,
        Relative,
        None
    }

    /// <summary>
    /// Keyed by RankingId; each list holds one run of consecutive reward rows sharing that id. Both
    /// tables stay null until their callback receives a non-empty array.
    /// </summary>
    private Dictionary<int, List<RankingRewawrdInfo>> m_rankingRewardTable;
    private Dictionary<int, RankingInfo> m_rankingTable;

    public void LoadData()
    {
        // Only the Ranking id is registered as the loader, but both flags are reset to false here,
        // before the requests go out, so completion of each document is tracked separately.
        LoadDataMgr.instance.AddToILoadDataList(GameDataGID.Ranking, this);
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Ranking.ToString()] = false;
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.RankingReward.ToString()] = false;

        WWWData.Callback newRankingDataDownloaded = delegate (WWWData docs)
        {
            RankingCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<RankingCSV[]>(docs.dataString) : Utils.GetInstance_Docs<RankingCSV[]>(docs.Lines);

            // An empty result leaves any previous table in place (null on first load), yet the
            // flag below is still set to true.
            if (infos.Length > 0)
            {
                m_rankingTable = new Dictionary<int, RankingInfo>();
                foreach (RankingCSV csvinfo in infos)
                {
                    // When RankingId is duplicated, the later row overwrites the earlier one.
                    m_rankingTable[csvinfo.RankingId] = new RankingInfo(csvinfo);
                }
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.Ranking.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Ranking.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.Ranking,
            newRankingDataDownloaded);



        WWWData.Callback newRankingRewardDataDownloaded = delegate (WWWData docs)
        {
            RankingRewawrdInfo[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<RankingRewawrdInfo[]>(docs.dataString) : Utils.GetInstance_Docs<RankingRewawrdInfo[]>(docs.Lines);

            if (infos.Length > 0)
            {
                m_rankingRewardTable = SetRankingRewardData(infos);
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.RankingReward.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.RankingReward.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.RankingReward,
            newRankingRewardDataDownloaded);
    }

    /// <summary>
    /// Groups rows by runs of equal RankingId, so the sheet must keep each id's rows together; for
    /// ids 1,1,2,1 the result is first {1:[a,b], 2:[c]}, then key 1 is replaced by [d]. An empty
    /// array would fail at infos[0], which the caller avoids with its Length check.
    /// </summary>
    private Dictionary<int, List<RankingRewawrdInfo>> SetRankingRewardData(RankingRewawrdInfo[] infos)
    {
        List<RankingRewawrdInfo> rankingrewardinfolist = new List<RankingRewawrdInfo>();
        Dictionary<int, List<RankingRewawrdInfo>> rankingrewarinfotable = new Dictionary<int, List<RankingRewawrdInfo>>();

        int comparefriendshipid = infos[0].RankingId;

        for (int n = 0; n < infos.Length; ++n)
        {
            RankingRewawrdInfo rankingrewardinfo = infos[n];

            rankingrewardinfolist.Add(rankingrewardinfo);

            // A run ends on the last row or when the next id differs; testing n as the last index
            // first keeps infos[n+1] from being read past the end.
            if (((infos.Length - 1) == n) || (infos[n + 1].RankingId != comparefriendshipid))
            {
                rankingrewarinfotable[comparefriendshipid] = rankingrewardinfolist;

                // A fresh list is started only when rows remain, so the stored list is never
                // reused for the next id.
                if (infos.Length > n + 1)
                {
                    rankingrewardinfolist = new List<RankingRewawrdInfo>();
                    comparefriendshipid = infos[n + 1].RankingId;
                }
            }
        }

        return rankingrewarinfotable;
    }


    public void BeforehandTranslate() { }

    /// <summary>
    /// Requires both tables to be non-null. Each reward id without a ranking entry is logged and
    /// skipped, and the ranking shares the same List object as the reward table.
    /// </summary>
    public void SetInCludeData()
    {
        foreach( int rankingid in m_rankingRewardTable.Keys)
        {
            if( m_rankingTable.ContainsKey( rankingid))
            {
                m_rankingTable[rankingid].ListRankingReward = m_rankingRewardTable[rankingid];
            }
            else
            {
                CLog.Log("Not Exist RankingId : " + rankingid);
            }
        }
    }

    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    //====================== Getter & Setter ======================//
    public List<RankingInfo> GetRankingInfoByType(RankingType type)
    {
        // Linear scan over every ranking; returns a new list, empty when no entry has the
        // requested Type.
        List<RankingInfo> temp = new List<RankingInfo>();

        foreach( RankingInfo info in m_rankingTable.Values)
        {
            if( info.Type == type)
            { 
                temp.Add(info);
            }
        }

        return temp;
    }

    /// <summary>
    /// Both getters hand out the live dictionaries, so caller changes affect the manager.
    /// </summary>
    public Dictionary<int, List<RankingRewawrdInfo>> GetRankingRewardTable() { return m_rankingRewardTable; }
    public Dictionary<int, RankingInfo> GetRankingTable() { return m_rankingTable; }

    /// <summary>
    /// Clears in place, so dictionaries obtained earlier through the getters become empty too; both
    /// fields must already be non-null.
    /// </summary>
    public void ClearData()
    {
        m_rankingRewardTable.Clear();
        m_rankingTable.Clear();
    }
}

/*
 * Holds the episode and episode-stage tables loaded through LoadDataMgr and answers lookups on
 * them. LoadData registers this object, resets two completion flags and issues one WWWData request
 * per sheet; each callback turns its rows into a dictionary keyed by id and sets its flag to true.
 * BeforehandTranslate then overwrites names with localized text. The lookup methods read both
 * tables, so both loads must have finished first. GetEpisodeMapNames joins the two tables by stage
 * id, and GetCurEpisodeLastMapName caches the last entry of that join for each current episode.
 */
using System.Collections.Generic;
using TangentFramework;

public class EpisodeTableMgr : RennoTro.MonoSingleton<EpisodeTableMgr>, ILoadData
{
    Dictionary<int, EpisodeInfo> m_episodeTable;
    /// <summary>
    /// Stage rows keyed by StageId; GetEpisodeMapNames resolves each episode's StageIds here.
    /// </summary>
    Dictionary<int, EpisodeStageInfo> m_episodeEffectTable;

    /// <summary>
    /// Lazy cache from episode id to that episode's last map name, filled by
    /// GetCurEpisodeLastMapName; ClearData does not empty it.
    /// </summary>
    Dictionary<int, string> m_episodelastMapname = new Dictionary<int, string>();
   

    public override void Init()
    {

    }

    public override void Quit()
    {

    }

    public void LoadData()
    {
        //Episode
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Episode, this);
        // Marks this sheet as not yet loaded; the request callback sets it back to true.
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Episode.ToString()] = false;
        //EpisodeStage
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.EpisodeStage, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EpisodeStage.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.Episode,
            (docs) =>
            {
                // The same row type is read either from the raw text or from the split lines,
                // depending on GameDefine.IsTableEncodedAsJson.
                EpisodeCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<EpisodeCSV[]>(docs.dataString) : Utils.GetInstance_Docs<EpisodeCSV[]>(docs.Lines);
                // An empty sheet leaves m_episodeTable as it was (null if never loaded), yet the
                // flag below is still set to true.
                if (infos.Length > 0)
                {
                    m_episodeTable = new Dictionary<int, EpisodeInfo>();
                    foreach (EpisodeCSV epiinfo in infos)
                    {
                        // Indexer assignment, so a repeated Id keeps the last row.
                        m_episodeTable[epiinfo.Id] = new EpisodeInfo(epiinfo);
                    }
                }
                // Only updates an existing entry, so the callback never adds a flag that LoadData
                // did not create.
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Episode.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Episode.ToString()] = true;
                }
            });

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.EpisodeStage,
            (docs) =>
            {
                EpisodeStageCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<EpisodeStageCSV[]>(docs.dataString) : Utils.GetInstance_Docs<EpisodeStageCSV[]>(docs.Lines);
                if (infos.Length > 0)
                {
                    m_episodeEffectTable = new Dictionary<int, EpisodeStageInfo>();
                    foreach (EpisodeStageCSV epiinfo in infos)
                    {
                        m_episodeEffectTable[epiinfo.StageId] = new EpisodeStageInfo(epiinfo);
                    }
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.EpisodeStage.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.EpisodeStage.ToString()] = true;
                }
            });
    }

    public void BeforehandTranslate()
    {
        var enu = m_episodeTable.GetEnumerator();
        while (enu.MoveNext())
        {
            var item = enu.Current.Value;
            string Translate = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.Episode, item.Id);
            // Names are replaced only when the localization table returns a non-empty string, so
            // untranslated rows keep their sheet value.
            if (Translate != string.Empty)
                item.Name = Translate;
           
        }

        var enu2 = m_episodeEffectTable.GetEnumerator();
        while (enu2.MoveNext())
        {
            var item = enu2.Current.Value;
            // Stage names come from a separate localization table, looked up by StageId.
            string Translate = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.EpisodeStageName, item.StageId);
            if (Translate != string.Empty)
                item.Name = Translate;

        }
    }

    public void SetInCludeData()
    {

    }
    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    public Dictionary<int, EpisodeInfo> GetEpisodeList()
    {
        return m_episodeTable;
    }

    public EpisodeInfo GetEpisodeInfo(int episodeid)
    {
        // Unknown ids give null instead of throwing.
        if (!m_episodeTable.ContainsKey(episodeid))
            return null;

        return m_episodeTable[episodeid];
    }

    public EpisodeInfo GetCurEpisodeInfo()
    {
        return GetEpisodeInfo(PlayerData.instance.CurEpisodeID);
    }

    public string[] GetEpisodeMapNames(int episodeid, bool ingame = false)
    {
        EpisodeInfo epi = GetEpisodeInfo(episodeid);
        if (epi != null)
        {
            List<string> maplist = new List<string>();
            // Walks StageIds in order and skips any id missing from the stage table, so for a
            // known episode the result may be empty but is never null.
            for (int i = 0; i < epi.StageIds.Length; i++)
            {
                if (m_episodeEffectTable.ContainsKey(epi.StageIds[i]))
                {
                    // In-game mode wraps each stage's maps with markers: for StageIds [3] and
                    // stage 3 maps [a, b] this gives EpisodeStage3, a, b, EpisodeStageEnd, and
                    // without it just a, b.
                    if (ingame)
                    {
                        maplist.Add(string.Format("EpisodeStage{0}", epi.StageIds[i]));
                    }
                    maplist.AddRange(m_episodeEffectTable[epi.StageIds[i]].MapList);
                    if (ingame)
                    {
                        maplist.Add("EpisodeStageEnd");
                    }
                }
            }
            return maplist.ToArray();
        }
        return null;
    }


    public void ClearData()
    {
        m_episodeTable.Clear();
    }

    public string GetCurEpisodeLastMapName()
    {
        if (!m_episodelastMapname.ContainsKey(PlayerData.instance.CurEpisodeID))
        {
            var ei = GetCurEpisodeInfo();
            var map = GetEpisodeMapNames(ei.Id);
            // Uses the non-ingame list, so the cached value is a real map name rather than the
            // EpisodeStageEnd marker.
            m_episodelastMapname[PlayerData.instance.CurEpisodeID] = map[map.Length - 1];
        }
       return m_episodelastMapname[PlayerData.instance.CurEpisodeID ];

    }

    public EpisodeStageInfo GetEpisodeStageInfo(int id)
    {
        if (m_episodeEffectTable.ContainsKey(id))
            return m_episodeEffectTable[id];
        
        return null;
    }
}

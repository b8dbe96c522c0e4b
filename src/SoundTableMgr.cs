/*
 * Loads sound rows and groups their file names into lists per Sound_Type. Consecutive rows with
 * matching type text form one run, and each run is stored under the parsed type of its last row.
 * GetSoundDataList returns the stored list for a type, or null when that type never appeared.
 */
using System.Collections.Generic;
using static DataGID;
using TangentFramework;
using UnityEngine;

public class SoundCSV
{
    public string Type;
    public string Name;
}

public class SoundInfo
{
    public SoundTableMgr.Sound_Type Type;
    public string Name;

    public SoundInfo(SoundCSV csvinfo)
    {
        // Type names that match no member map to MAX.
        if (Utils.IsEnumParseName(typeof(SoundTableMgr.Sound_Type), csvinfo.Type))
            Type = (SoundTableMgr.Sound_Type)System.Enum.Parse(typeof(SoundTableMgr.Sound_Type), csvinfo.Type);
        else
            Type = SoundTableMgr.Sound_Type.MAX;

        Name = csvinfo.Name;
    }
};

public class SoundTableMgr : RennoTro.MonoSingleton<SoundTableMgr>
    , ILoadData
{
    /// <summary>
    /// MAX doubles as the bucket for unrecognized type names.
    /// </summary>
    public enum Sound_Type
    {
        BGM,
        Effect,
        UI,
        Narration,
        MAX
    }

    private Dictionary<Sound_Type, List<string>> m_soundTable;

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(GameDataGID.Sound, this);
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Sound.ToString()] = false;

        WWWData.Callback newSoundDataDownloaded = delegate (WWWData docs)
        {
            SoundCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<SoundCSV[]>(docs.dataString) : Utils.GetInstance_Docs<SoundCSV[]>(docs.Lines);

            if (infos != null && infos.Length > 0)
            {
                m_soundTable = SetSoundData(infos);
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.Sound.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Sound.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.Sound, 
            newSoundDataDownloaded);
    }

    public void BeforehandTranslate() { }
    public void SetInCludeData() { }
    public void SetGameEvent(CustomNetwork.GameEventInfo info) { }

    /// <summary>
    /// A run continues while the next row's Type text contains the current run's text as a
    /// substring, so "UI" followed by "UI" stays in one list. Later runs of the same type replace
    /// earlier ones, and an empty array would fail at infos[0], which the caller guards against.
    /// </summary>
    private Dictionary<Sound_Type, List<string>> SetSoundData(SoundCSV[] infos)
    {
        List<string> namelist = new List<string>();
        Dictionary<Sound_Type, List<string>> infotable = new Dictionary<Sound_Type, List<string>>();

        var type = infos[0].Type;

        for (int n = 0; n < infos.Length; ++n)
        {
            SoundInfo info = new SoundInfo(infos[n]);

            // Formatting with "{0}" turns a null Name into an empty string.
            namelist.Add(string.Format("{0}", info.Name));

            // Checking n as the last index first keeps infos[n + 1] in range.
            if (((infos.Length - 1) == n) || infos[n + 1].Type.Contains(type) == false)
            {
                infotable[info.Type] = namelist;

                if (infos.Length > n + 1)
                {
                    namelist = new List<string>();
                    type = infos[n + 1].Type;
                }
            }
        }

        return infotable;
    }

    /// <summary>
    /// Returns the stored list itself, so changes to it alter the table.
    /// </summary>
    public List<string> GetSoundDataList(Sound_Type type)
    {
        if(m_soundTable.ContainsKey(type) == false)
        {
            return null;
        }

        return m_soundTable[type];
    }

    public Dictionary<Sound_Type, List<string>> GetDataForUnitTesting() { return m_soundTable; }

    public void ClearData()
    {
        m_soundTable.Clear();
    }
}

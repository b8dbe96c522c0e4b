/*
 * Loads key/value string pairs straight into a dictionary with no conversion step.
 * GetStringConfigData reads a value by key, logging an error and returning an empty string when
 * the key is absent. ClearData empties the table in place.
 */
using static DataGID;
using System.Collections.Generic;
using TangentFramework;
using UnityEngine;

/// <summary>
/// Parsed directly from the sheet, so the field names must match the column names.
/// </summary>
public class StringConfigInfo
{
    public string Key;
    public string Value;
};


public class StringConfigTableMgr : RennoTro.MonoSingleton<StringConfigTableMgr>
    , ILoadData
{
    private Dictionary<string, string> m_stringConfigTable;

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(GameDataGID.StringConfig, this);
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.StringConfig.ToString()] = false;

        WWWData.Callback newStringConfigDataDownloaded = delegate (WWWData docs)
        {
            StringConfigInfo[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<StringConfigInfo[]>(docs.dataString) : Utils.GetInstance_Docs<StringConfigInfo[]>(docs.Lines);

            // An empty result keeps the previous table (null on first load) but still marks the
            // document complete.
            if (infos.Length > 0)
            {
                m_stringConfigTable = new Dictionary<string, string>();

                foreach (StringConfigInfo info in infos)
                {
                    // Duplicate keys resolve to the last row's value.
                    m_stringConfigTable[info.Key] = info.Value;
                }
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.StringConfig.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.StringConfig.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.StringConfig,
            newStringConfigDataDownloaded);
    }

    public void BeforehandTranslate() { }
    public void SetInCludeData() { }
    public void SetGameEvent(CustomNetwork.GameEventInfo info) { }
    /// <summary>
    /// A missing key and a key whose value is empty both return string.Empty, and callers cannot
    /// tell them apart.
    /// </summary>
    public string GetStringConfigData(string key)
    {
        if (m_stringConfigTable.ContainsKey(key) == false)
        {
            CLog.LogError("StringConfigTableMgr, GetStringConfigData : Not Exist Key : " + key);
            return string.Empty;
        }

        return m_stringConfigTable[key];
    }
    public Dictionary<string, string> GetDataForUnitTesting() { return m_stringConfigTable; }

    public void ClearData()
    {
        m_stringConfigTable.Clear();
    }
}

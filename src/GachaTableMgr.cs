/*
 * Loads the gacha sheet and the gacha item sheet, then attaches each gacha's item rows to it. The
 * Gacha callback builds m_gachaTable keyed by GachaId, and the GachaItem callback groups item rows
 * by GachaId through setGachaItemData; each callback sets its own completion flag. SetInCludeData
 * needs both tables and copies each item group into the matching GachaInfo.ListGachaItem.
 * BeforehandTranslate replaces gacha names and descriptions with localized text wherever a
 * translation exists.
 */
using System.Collections.Generic;
using TangentFramework;

public class GachaTableMgr : RennoTro.MonoSingleton<GachaTableMgr>, ILoadData
{
    public enum GachaType
    {
        Nomal = 1,
        Rare = 2,   //레어
        Unique = 3, // 유니크
    }


    //Key = gachaid
    Dictionary<int, List<GachaItemInfo>> m_gachaItemTable;
    Dictionary<int, GachaInfo> m_gachaTable;

    public override void Init()
    {

    }

    public override void Quit()
    {

    }

    public void LoadData()
    {
        // Only Gacha is added to the load list; the GachaItem flag is reset alongside it.
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Gacha, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Gacha.ToString()] = false;
        //GachaItem
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.GachaItem.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.Gacha,
            (docs) =>
            {
                GachaCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<GachaCSV[]>(docs.dataString) : Utils.GetInstance_Docs<GachaCSV[]>(docs.Lines);
                // With no rows, the previous table stays (null if never loaded), but the flag is
                // still set true.
                if (infos.Length > 0)
                {
                    m_gachaTable = new Dictionary<int, GachaInfo>();
                    foreach (GachaCSV gachainfo in infos)
                    {
                        // A repeated GachaId keeps the last row.
                        m_gachaTable[gachainfo.GachaId] = new GachaInfo(gachainfo);
                    }
                }

                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.Gacha.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Gacha.ToString()] = true;
                }
            });

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.GachaItem,
            (docs) =>
            {
                GachaItemInfo[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<GachaItemInfo[]>(docs.dataString) : Utils.GetInstance_Docs<GachaItemInfo[]>(docs.Lines);
                if (infos.Length > 0)
                {
                    if (infos.Length > 0)
                    {
                        m_gachaItemTable = setGachaItemData(infos);
                    }
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.GachaItem.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.GachaItem.ToString()] = true;
                }
            });
    }

    public void BeforehandTranslate()
    {
        foreach (var item in m_gachaTable.Values)
        {
            string Translate = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.GachaName, item.GachaId);
            // Empty translations leave the sheet text in place.
            if (Translate != string.Empty)
                item.Name = Translate;

            Translate = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.GachaDescription, item.GachaId);
            if (Translate != string.Empty)
                item.Description = Translate;
        }
    }

    public void SetInCludeData()
    {
        // Gachas with no item group keep the empty list made by the GachaInfo constructor.
        foreach (int key in m_gachaItemTable.Keys)
        {
            if (m_gachaTable.ContainsKey(key))
                m_gachaTable[key].ListGachaItem = new List<GachaItemInfo>(m_gachaItemTable[key]);
            else
                CLog.LogError("GachaTableMgr SetInCludeData : Not Exist GachaID : " + key);
        }
    }

    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    /// <summary>
    /// Groups consecutive rows with the same GachaId, so each gacha's items must be contiguous; a
    /// later run with that id replaces the earlier list. For GachaIds [1, 1, 2] the result is 1 →
    /// rows 0–1 and 2 → row 2. At least one row is required.
    /// </summary>
    Dictionary<int, List<GachaItemInfo>> setGachaItemData(GachaItemInfo[] infos)
    {
        List<GachaItemInfo> list = new List<GachaItemInfo>();
        Dictionary<int, List<GachaItemInfo>> retlist = new Dictionary<int, List<GachaItemInfo>>();
        int gachaId = infos[0].GachaId;
        for (int i = 0; i < infos.Length; i++)
        {

            GachaItemInfo info = infos[i];
            list.Add(info);
            if ((infos.Length - 1 == i) || (infos[i + 1].GachaId != gachaId))
            {
                retlist[gachaId] = list;

                if (infos.Length > (i + 1))
                {
                    list = new List<GachaItemInfo>();
                    gachaId = infos[i + 1].GachaId;
                }
            }
        }
        return retlist;
    }

    public List<GachaInfo> GetGachaList()
    {
        List<GachaInfo> list = new List<GachaInfo>();
        foreach (GachaInfo gachaInfo in m_gachaTable.Values)
        {
            // Gachas priced as InGameRandomBox or TiketGacha are left out of this list.
            if (gachaInfo.PriceType != ItemTableMgr.ItemInfo_ItemType.InGameRandomBox
                && gachaInfo.PriceType != ItemTableMgr.ItemInfo_ItemType.TiketGacha)
            {
                list.Add(gachaInfo);
            }
        }
        return list;
    }

    public GachaInfo GetGachaInfo(int key)
    {
        if (!m_gachaItemTable.ContainsKey(key))
            return null;

        return m_gachaTable[key];
    }

    public Dictionary<int, List<GachaItemInfo>> GetGachaItemTable()
    {
        return m_gachaItemTable;
    }

    public Dictionary<int, GachaInfo> GetGachaTable()
    {
        // Returns the live dictionary, so changes made by the caller affect this manager.
        return m_gachaTable;
    }

    public void ClearData()
    {
        m_gachaItemTable.Clear();
        m_gachaTable.Clear();
    }
}

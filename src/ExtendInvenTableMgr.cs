/*
 * Loads the inventory-extension sheet and groups its rows by Extend_Type, one list of steps per
 * type. LoadData registers with LoadDataMgr and clears the completion flag. The WWWData callback
 * builds the dictionary through SetExtendInvenData and then sets the flag to true.
 * GetExtendInvenList hands out a type's list directly.
 */
using System.Collections.Generic;
using TangentFramework;

public class ExtendInvenTableMgr : RennoTro.MonoSingleton<ExtendInvenTableMgr>, ILoadData
{
    public enum Extend_Type
    {
        CharacterInven,
        TreasureSlot,
        None,
    }

    /// <summary>
    /// Each list keeps the sheet's row order within its type.
    /// </summary>
    Dictionary<Extend_Type, List<ExtendInvenInfo>> m_extendInvenTable;

    public override void Init()
    {

    }

    public override void Quit()
    {

    }

    public void LoadData()
    {

        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.ExtendInven, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ExtendInven.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive((int)DataGID.GameDataGID.ExtendInven,
            (docs) =>
            {
                ExtendInvenCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<ExtendInvenCSV[]>(docs.dataString) : Utils.GetInstance_Docs<ExtendInvenCSV[]>(docs.Lines);
                if (infos.Length > 0)
                {
                    m_extendInvenTable = SetExtendInvenData(infos);
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.ExtendInven.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.ExtendInven.ToString()] = true;
                }
            });
    }

    public void BeforehandTranslate()
    {

    }

    public void SetInCludeData()
    {

    }
    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    /// <summary>
    /// Groups consecutive rows that share the same Type text, so each type's rows must be
    /// contiguous in the sheet; a later run of the same type replaces the earlier list. Rows [A, A,
    /// B] give A → rows 0–1 and B → row 2. At least one row is required, and the caller checks for
    /// that.
    /// </summary>
    Dictionary<Extend_Type, List<ExtendInvenInfo>> SetExtendInvenData(ExtendInvenCSV[] infos)
    {
        List<ExtendInvenInfo> list = new List<ExtendInvenInfo>();
        Dictionary<Extend_Type, List<ExtendInvenInfo>> retlist = new Dictionary<Extend_Type, List<ExtendInvenInfo>>();
        string type = infos[0].Type;

        for (int i = 0; i < infos.Length; i++)
        {

            ExtendInvenInfo info = new ExtendInvenInfo(infos[i]);
            list.Add(info);
            if ((infos.Length - 1 == i) || (infos[i + 1].Type != type))
            {
                // Keyed by the parsed enum of the run's last row, so different unrecognized Type
                // strings all land on None and overwrite one another.
                retlist[info.Type] = list;

                if (infos.Length > (i + 1))
                {
                    list = new List<ExtendInvenInfo>();
                    type = infos[i + 1].Type;
                }
            }
        }
        return retlist;
    }

    public List<ExtendInvenInfo> GetExtendInvenList(Extend_Type type)
    {
        if (!m_extendInvenTable.ContainsKey(type))
            CLog.Log("ExtendInvenTableMgr, GetExtendInvenList, Not Exist List Type : " + type);

        return m_extendInvenTable[type];
    }

    public Dictionary<Extend_Type, List<ExtendInvenInfo>> GetDataForUnitTesting()
    {
        return m_extendInvenTable;
    }

    public void ClearData()
    {
        m_extendInvenTable.Clear();
    }
}

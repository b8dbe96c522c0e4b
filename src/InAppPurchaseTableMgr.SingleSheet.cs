/*
 * Loads one in-app purchase sheet into a dictionary keyed by Id and keeps every row. LoadData
 * registers under DataGID InAppPurchase and resets that flag, but requests the sheet by
 * Table.TableGID.InAppPurchaseTableDataGID. The callback fills the table and then sets the flag.
 * BeforehandTranslate swaps names and descriptions for localized text.
 */
using System.Collections.Generic;
using TangentFramework;

public class InAppPurchaseTableMgr : RennoTro.MonoSingleton<InAppPurchaseTableMgr>, ILoadData
{
    public enum InAppPurchase_Type
    {
        Normal,
        Independent,
        FirstCash,
        Cash,
        LinePackage, //line item
        Event,
        None,
    }

    /// <summary>
    /// Keyed by InAppPurchaseInfo.Id; null until the first non-empty load.
    /// </summary>
    Dictionary<int, InAppPurchaseInfo> m_inapppurchaseTable;

    public override void Init()
    {
    }

    public override void Quit()
    {
    }

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.InAppPurchase, this);
        LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InAppPurchase.ToString()] = false;

        WWWData.RequestReadFromGoogleDrive(Table.TableGID.InAppPurchaseTableDataGID,
            (docs) =>
            {
                InAppPurchaseCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<InAppPurchaseCSV[]>(docs.dataString) : Utils.GetInstance_Docs<InAppPurchaseCSV[]>(docs.Lines);
                // An empty sheet keeps the previous dictionary (null if never loaded); the flag is
                // still set true.
                if (infos.Length > 0)
                {
                    m_inapppurchaseTable = new Dictionary<int, InAppPurchaseInfo>();
                    foreach (InAppPurchaseCSV inappinfo in infos)
                    {
                        // A repeated Id keeps the last row.
                        m_inapppurchaseTable[inappinfo.Id] = new InAppPurchaseInfo(inappinfo);
                    }
                }
                // Only flips a flag that LoadData created; it never adds a new key.
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(DataGID.GameDataGID.InAppPurchase.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.InAppPurchase.ToString()] = true;
                }
            });
    }

    public void BeforehandTranslate()
    {
        var enu = m_inapppurchaseTable.GetEnumerator();
        while (enu.MoveNext())
        {
            var item = enu.Current.Value;
            string Translate = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.InAppPurchase, item.Id);
            // Empty translations keep the sheet text.
            if (Translate != string.Empty)
                item.Name = Translate;

            Translate = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.InAppPurchaseDescription, item.Id);
            if (Translate != string.Empty)
                item.Description = Translate;
        }
    }

    public void SetInCludeData()
    {

    }
    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {

    }

    public Dictionary<int, InAppPurchaseInfo> GetInAppPurchaseTable()
    {
        // Returns the live dictionary, not a copy.
        return m_inapppurchaseTable;
    }

    public void ClearData()
    {
        m_inapppurchaseTable.Clear();
    }
}

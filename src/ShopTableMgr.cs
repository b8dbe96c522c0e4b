/*
 * Turns shop sheet rows into ShopInfo entries keyed by ShopId. ShopCSV holds the raw text columns.
 * The ShopInfo constructor parses the enum names, falling back to None, and treats the flag
 * columns as true only when they read "1". After loading, BeforehandTranslate replaces names and
 * descriptions with localized text when there is any. The getters filter by ShopType or look up a
 * single id.
 */
using static DataGID;
using System.Collections.Generic;
using TangentFramework;
using UnityEngine;

/// <summary>
/// Raw row shape used by the parser; the enum and flag columns arrive as text and are converted by
/// ShopInfo.
/// </summary>
public class ShopCSV
{
    public int ShopId;
    public string Name;
    public string Type;
    public string PriceType;
    public int Price;
    public int Prices_SaleFactor;
    public int ItemId;
    public int Number;
    public string Icon;
    public string Description;
    public string IsNew;
    public string IsEvent;
}

public class ShopInfo
{
    public int ShopId;
    public string Name;
    public ShopTableMgr.ShopType Type;
    public ItemTableMgr.ItemInfo_ItemType PriceType;
    public int Price;
    public int Prices_SaleFactor;
    public int ItemId;
    public int Number;
    public string Icon;
    public string Description;
    public bool IsNew;
    public bool IsEvent;

    public ShopInfo(ShopCSV csvinfo)
    {
        ShopId = csvinfo.ShopId;
        Name = csvinfo.Name;

        Prices_SaleFactor = csvinfo.Prices_SaleFactor;

        // Unknown or missing type names become None rather than throwing from Enum.Parse.
        if (Utils.IsEnumParseName(typeof(ShopTableMgr.ShopType), csvinfo.Type))
            Type = (ShopTableMgr.ShopType)System.Enum.Parse(typeof(ShopTableMgr.ShopType), csvinfo.Type);
        else
            Type = ShopTableMgr.ShopType.None;

        if (Utils.IsEnumParseName(typeof(ItemTableMgr.ItemInfo_ItemType), csvinfo.PriceType))
            PriceType = (ItemTableMgr.ItemInfo_ItemType)System.Enum.Parse(typeof(ItemTableMgr.ItemInfo_ItemType), csvinfo.PriceType);
        else
            PriceType = ItemTableMgr.ItemInfo_ItemType.None;

        Price = csvinfo.Price;
        ItemId = csvinfo.ItemId;
        Number = csvinfo.Number;
        Icon = csvinfo.Icon;
        Description = csvinfo.Description;
        // Exact string comparison against "1"; values such as "true", " 1" or "2" give false.
        IsNew = csvinfo.IsNew == 1.ToString() ? true : false;
        IsEvent = csvinfo.IsEvent == 1.ToString() ? true : false;
    }

    /// <summary>
    /// Prices_SaleFactor is a percentage, and 0 means no sale: Price 1000 with factor 80 gives 800,
    /// while Price 99 with factor 50 gives 4950/100 = 49 after integer truncation.
    /// </summary>
    public int PriceApplyEventFactor
    {
        get
        {
            if (Prices_SaleFactor == 0)
                return Price;
            else
                return Price * Prices_SaleFactor / 100;
        }
    }
};



public class ShopTableMgr : RennoTro.MonoSingleton<ShopTableMgr>
    , ILoadData
{
    /// <summary>
    /// None is what ShopInfo assigns when the Type column names no other member.
    /// </summary>
    public enum ShopType
    {
        Coin,
        Stamina,
        Stamina2,
        ExpPotion,
        None
    }

    /// <summary>
    /// Keyed by ShopId, with a later duplicate row replacing the earlier one; null until the
    /// callback receives a non-empty array.
    /// </summary>
    private Dictionary<int, ShopInfo> m_shopTable;

    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(GameDataGID.Shop, this);
        LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Shop.ToString()] = false;

        WWWData.Callback newShopDataDownloaded = delegate (WWWData docs)
        {
            ShopCSV[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<ShopCSV[]>(docs.dataString) : Utils.GetInstance_Docs<ShopCSV[]>(docs.Lines);

            // Null or empty results leave the table untouched, but the document is still marked
            // complete.
            if (infos != null && infos.Length > 0)
            {
                m_shopTable = new Dictionary<int, ShopInfo>();
                foreach (ShopCSV csvinfo in infos)
                {
                    m_shopTable[csvinfo.ShopId] = new ShopInfo(csvinfo);
                }
            }

            if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(GameDataGID.Shop.ToString()))
                LoadDataMgr.instance.m_DocsLoadComplete[GameDataGID.Shop.ToString()] = true;
        };
        WWWData.RequestReadFromGoogleDrive((int)GameDataGID.Shop,
            newShopDataDownloaded);
    }

    /// <summary>
    /// Needs m_shopTable loaded. An empty string from the localization table means no translation,
    /// so the sheet text is kept; the lookup uses ShopId with a second key of 0.
    /// </summary>
    public void BeforehandTranslate()
    {
        foreach (ShopInfo iter in m_shopTable.Values)
        {
            string translateString = string.Empty;
            
            translateString = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.ShopName, iter.ShopId, 0);

            if (translateString != string.Empty)
                iter.Name = translateString;

            translateString = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.ShopDescription, iter.ShopId, 0);

            if (translateString != string.Empty)
                iter.Description = translateString;
        }
    }
    public void SetInCludeData() { }
    public void SetGameEvent(CustomNetwork.GameEventInfo info) { }

    //====================== Getter & Setter ======================//

    public List<ShopInfo> GetShopListByType(ShopType type)
    {
        // Returns a new list in dictionary enumeration order, empty when nothing matches.
        List<ShopInfo> tempInfos = new List<ShopInfo>();
        foreach (ShopInfo info in m_shopTable.Values)
        {
            if (type == info.Type)
                tempInfos.Add(info);
        }

        return tempInfos;
    }
    public Dictionary<int, ShopInfo> GetShopTable() { return m_shopTable; }
    /// <summary>
    /// Logs an unknown id and returns null, so callers must check the result.
    /// </summary>
    public ShopInfo GetShopInfo(int shopId)
    {
        if (!m_shopTable.ContainsKey(shopId))
        {
            CLog.Log("Not Exist ShopId : " + shopId);
            return null;
        }

        return m_shopTable[shopId];
    }
    /// <summary>
    /// Returns the same live dictionary as GetShopTable.
    /// </summary>
    public Dictionary<int, ShopInfo> GetDataForUnitTesting() { return m_shopTable; }

    public void ClearData()
    {
        // Clears in place; requires the table to have been created by a load.
        m_shopTable.Clear();
    }
}

/*
 * Row types for the gacha sheets. GachaInfo converts a GachaCSV row, parsing PriceType into
 * ItemTableMgr.ItemInfo_ItemType, and starts with an empty item list that GachaTableMgr fills
 * later. FreeGachaInfo pairs a gacha id with a time stored as text.
 */
using System.Collections.Generic;

public class GachaCSV
{
    public int GachaId;
    public string Name;
    public string PriceType;
    public int Price;
    public int Prices_SaleFactor;
    public int FreeCoolTime;
    public string Icon;
    public string Description;
}

public class GachaInfo
{
    public int GachaId;
    public string Name;
    public ItemTableMgr.ItemInfo_ItemType PriceType;
    public int Price;
    public int Prices_SaleFactor;
    public int FreeCoolTime;
    public string Icon;
    public string Description;

    public List<GachaItemInfo> ListGachaItem;

    public GachaInfo(GachaCSV csvinfo)
    {
        GachaId = csvinfo.GachaId;
        Name = csvinfo.Name;
        Prices_SaleFactor = csvinfo.Prices_SaleFactor;
        // Unrecognized PriceType text becomes None instead of throwing.
        if (TangentFramework.Utils.IsEnumParseName(typeof(ItemTableMgr.ItemInfo_ItemType), csvinfo.PriceType))
            PriceType = (ItemTableMgr.ItemInfo_ItemType)System.Enum.Parse(typeof(ItemTableMgr.ItemInfo_ItemType), csvinfo.PriceType);
        else
            PriceType = ItemTableMgr.ItemInfo_ItemType.None;

        Price = csvinfo.Price;
        FreeCoolTime = csvinfo.FreeCoolTime;
        Icon = csvinfo.Icon;
        Description = csvinfo.Description;

        ListGachaItem = new List<GachaItemInfo>();
    }

    public int PriceApplyEventFactor
    {
        get
        {
            // A factor of 0 means no sale; any other value is a percentage applied with integer
            // division. For example, Price 99 at factor 50 gives 4950 / 100 = 49.
            if (Prices_SaleFactor == 0)
                return Price;
            return Price * Prices_SaleFactor / 100;
        }
    }
}

public class GachaItemInfo
{
    public int GachaId;
    public int ItemId;
    public int Number;
    public int ChanceIfBuy;

    public GachaItemInfo()
    {

    }

    /// <summary>
    /// Field-by-field copy, so the new object can be changed without affecting the source.
    /// </summary>
    public GachaItemInfo(GachaItemInfo info)
    {
        GachaId = info.GachaId;
        ItemId = info.ItemId;
        Number = info.Number;
        ChanceIfBuy = info.ChanceIfBuy;
    }
}

public class FreeGachaInfo
{
    public int GachaId;
    public string FreeGachaTime;

    public FreeGachaInfo()
    {
        
    }
    public FreeGachaInfo(int id, System.DateTime time)
    {
        GachaId = id;
        // Formatted with DateTime.ToString(), which follows the current culture's default pattern.
        FreeGachaTime = time.ToString();
    }
}

/// <summary>
/// The price of raising an item to EnhanceLevel, paid in coin or in cash.
/// </summary>
public class WhatNeedToEnhanceInfo
{
    public int ItemId;
    public ItemTableMgr.ItemInfo_ItemType ItemType;
    public int EnhanceLevel;
    public int CoinPrices;
    public int CashPrices;

    public WhatNeedToEnhanceInfo(WhatNeedToEnhanceCSV csvinfo)
    {
        ItemId = csvinfo.ItemId;
        ItemType = ItemTableMgr.ParseEnum(csvinfo.ItemType, ItemTableMgr.ItemInfo_ItemType.None);
        EnhanceLevel = csvinfo.EnhanceLevel;
        CoinPrices = csvinfo.CoinPrices;
        CashPrices = csvinfo.CashPrices;
    }
}

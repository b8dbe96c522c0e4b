/// <summary>
/// One row of the WhatNeedToEnhance sheet as read: the price of raising an item (a treasure, or a
/// character's skill) to EnhanceLevel.
/// </summary>
public class WhatNeedToEnhanceCSV
{
    public int ItemId;
    public string ItemType;
    public int EnhanceLevel;
    public int CoinPrices;
    public int CashPrices;
}

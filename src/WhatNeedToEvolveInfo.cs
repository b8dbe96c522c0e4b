/// <summary>
/// One row of the WhatNeedToEvolve sheet: ItemValue of SourceItemId needed to evolve ItemId.
/// PriceType "Cash" puts the row in ItemInfo.ListWhatNeedToEvolve_Cash, anything else in
/// ListWhatNeedToEvolve_Coin. SubType is the price type a character evolve picks its rows by;
/// Chance is the success chance out of 10000 of a coin evolve.
/// </summary>
public class WhatNeedToEvolveInfo
{
    public int ItemId;
    public string PriceType;
    public int SubType;
    public int SourceItemId;
    public int ItemValue;
    public int Chance;
}

/// <summary>
/// One row of the WhatNeedToBreakLimit sheet: ItemValue of SourceItemId needed for limit break
/// Step (1 for the first) of character ItemId.
/// </summary>
public class WhatNeedToBreakLimitInfo
{
    public int ItemId;
    public int Step;
    public int SourceItemId;
    public int ItemValue;
}

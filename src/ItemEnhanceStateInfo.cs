/// <summary>
/// Whether an owned item can still be raised a level.
/// </summary>
public class ItemEnhanceStateInfo
{
    public ItemTableMgr.ItemEnhanceState State;
}

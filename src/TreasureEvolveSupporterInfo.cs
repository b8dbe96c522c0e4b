/// <summary>
/// One row of the TreasureEvolveSupporter sheet: treasure SupporterItemId helps evolve treasure
/// ItemId.
/// </summary>
public class TreasureEvolveSupporterInfo
{
    public int ItemId;
    public int SupporterItemId;
}

/// <summary>
/// One row of the TreasureEvolveResult sheet: the item ability that evolving treasure ItemId
/// brings, described by its ItemEvolveDescription text.
/// </summary>
public class TreasureEvolveResultInfo
{
    public int ItemId;
    public int ItemAbilityId;
}

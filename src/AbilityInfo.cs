/// <summary>
/// What an ability does and when. Abilities whose id is a ItemTableMgr.StatType value are the
/// base stats of their items (HP = 1 ...).
/// </summary>
public class AbilityInfo
{
    public int AbilityId;
    public string Name;
    public string Icon;
    public ItemTableMgr.Ability_Effect Effect;
    public ItemTableMgr.Ability_TriggerType TriggerType;
    public ItemTableMgr.Ability_TriggerCondition TriggerCondition;

    public AbilityInfo(AbilityCSV csvinfo)
    {
        AbilityId = csvinfo.AbilityId;
        Name = csvinfo.Name;
        Icon = csvinfo.Icon;
        Effect = ItemTableMgr.ParseEnum(csvinfo.Effect, ItemTableMgr.Ability_Effect.None);
        TriggerType = ItemTableMgr.ParseEnum(csvinfo.TriggerType, ItemTableMgr.Ability_TriggerType.None);
        TriggerCondition = ItemTableMgr.ParseEnum(csvinfo.TriggerCondition, ItemTableMgr.Ability_TriggerCondition.None);
    }

    public bool IsStat()
    {
        return System.Enum.IsDefined(typeof(ItemTableMgr.StatType), AbilityId);
    }
}

/// <summary>
/// One row of the Ability sheet as read; AbilityInfo turns the names into enums.
/// </summary>
public class AbilityCSV
{
    public int AbilityId;
    public string Name;
    public string Icon;
    public string Effect;
    public string TriggerType;
    public string TriggerCondition;
}

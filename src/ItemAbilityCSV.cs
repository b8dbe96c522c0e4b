/// <summary>
/// One row of the ItemAbility sheet as read: an ability that an item carries.
/// </summary>
public class ItemAbilityCSV
{
    public int ItemAbilityId;
    public int ItemId;
    public int AbilityId;
    public string EnhanceType;
    public int DefaultLevel;
    public int MaxLevel;
    public int OpenLevel;
    public int OpenIfEvolved;
}

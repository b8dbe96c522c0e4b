/// <summary>
/// One row of the ItemAbilityEnhanceValue sheet: the values of an item ability at one level, rows
/// of an ItemAbilityId in level order from 1. Value2 is the main value; with UseAblePercent above 0
/// it is in hundredths of a percent (500 = 5%). ExecuteChance is in percent, 0 meaning always.
/// </summary>
public class ItemAbilityValueInfo
{
    public int ItemAbilityId;
    public int Value1;
    public int Value2;
    public int UseAblePercent;
    public float ExecuteChance;
    public float MinCoolTime;
    public float MaxCoolTime;
    public float EffectiveTime;
    public int AvailableNumber;
    public int TriggerConditionValue1;
    public int TriggerConditionValue2;
}

/// <summary>
/// An item ability at the level it has for the player.
/// </summary>
public class InGameAbilityValueInfo
{
    public ItemAbilityInfo ItemAbilityData;
    public int EnhanceLevel;

    public InGameAbilityValueInfo(ItemAbilityInfo itemAbilityData, int enhanceLevel)
    {
        ItemAbilityData = itemAbilityData;
        EnhanceLevel = enhanceLevel;
    }

    public ItemAbilityValueInfo GetAbilityValueInfo()
    {
        return ItemAbilityData.GetAbilityValueInfo(EnhanceLevel);
    }

    /// <summary>
    /// Value2 at EnhanceLevel, 0 when the level has no values.
    /// </summary>
    public int GetAbilityValue()
    {
        ItemAbilityValueInfo info = GetAbilityValueInfo();
        return info != null ? info.Value2 : 0;
    }
}

using System.Collections.Generic;

/// <summary>
/// An ability that an item carries, with its values per level: ListItemAbilityEnhanceValue[0] is
/// level 1. Ability and the value list are linked by ItemTableMgr.SetInCludeData.
/// </summary>
public class ItemAbilityInfo
{
    public int ItemAbilityId;
    public int ItemId;
    public int AbilityId;
    public ItemTableMgr.ItemAbility_EnhanceType EnhanceType;
    public int DefaultLevel;
    public int MaxLevel;
    public int OpenLevel;
    public int OpenIfEvolved;

    public AbilityInfo Ability;
    public List<ItemAbilityValueInfo> ListItemAbilityEnhanceValue = new List<ItemAbilityValueInfo>();
    public string AbilitySkillDescription;

    public ItemAbilityInfo(ItemAbilityCSV csvinfo)
    {
        ItemAbilityId = csvinfo.ItemAbilityId;
        ItemId = csvinfo.ItemId;
        AbilityId = csvinfo.AbilityId;
        EnhanceType = ItemTableMgr.ParseEnum(csvinfo.EnhanceType, ItemTableMgr.ItemAbility_EnhanceType.None);
        DefaultLevel = csvinfo.DefaultLevel;
        MaxLevel = csvinfo.MaxLevel;
        OpenLevel = csvinfo.OpenLevel;
        OpenIfEvolved = csvinfo.OpenIfEvolved;
    }

    /// <summary>
    /// Values at the given level; levels below 1 read level 1, levels past the list give null.
    /// </summary>
    public ItemAbilityValueInfo GetAbilityValueInfo(int level)
    {
        int index = level < 1 ? 0 : level - 1;
        return index < ListItemAbilityEnhanceValue.Count ? ListItemAbilityEnhanceValue[index] : null;
    }

    public ItemAbilityValueInfo GetAbilityValueInfo()
    {
        return GetAbilityValueInfo(DefaultLevel);
    }

    /// <summary>
    /// Value2 at DefaultLevel, 0 when the level has no values.
    /// </summary>
    public int GetAbilityValue()
    {
        ItemAbilityValueInfo info = GetAbilityValueInfo();
        return info != null ? info.Value2 : 0;
    }
}

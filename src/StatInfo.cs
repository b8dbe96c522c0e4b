/*
 * Holds an item's stats as a list of ability values and looks each one up by stat type, matching
 * an entry's ItemAbilityData.AbilityId against the StatType's integer value. Every getter goes
 * through GetStatInfo, which returns the first matching entry or null. The typed getters then read
 * the entry, its value or its ItemAbilityValueInfo, and return 0, 0f or null when the stat is
 * absent. With duplicate ids, only the first entry counts.
 */
using System.Collections.Generic;

/// <summary>
/// The base stats of an item at one level. A stat the item does not have reads as 0.
/// </summary>
public class StatInfo
{
    public List<InGameAbilityValueInfo> StatList = new List<InGameAbilityValueInfo>();

    public InGameAbilityValueInfo GetStatInfo(ItemTableMgr.StatType type)
    {
        return StatList.Find(item => item.ItemAbilityData.AbilityId == (int)type);
    }

    public ItemAbilityInfo GetStatAbilityInfo(ItemTableMgr.StatType type)
    {
        InGameAbilityValueInfo info = GetStatInfo(type);
        return info != null ? info.ItemAbilityData : null;
    }

    public int GetStatAbilityValue(ItemTableMgr.StatType type)
    {
        InGameAbilityValueInfo info = GetStatInfo(type);
        return info != null ? info.GetAbilityValue() : 0;
    }

    /// <summary>
    /// Shared by the four float getters. It is null when the stat is missing or when
    /// GetAbilityValueInfo returns null, so each of those getters reads 0f in both cases.
    /// </summary>
    ItemAbilityValueInfo GetValueInfo(ItemTableMgr.StatType type)
    {
        InGameAbilityValueInfo info = GetStatInfo(type);
        return info != null ? info.GetAbilityValueInfo() : null;
    }

    public float GetAbilityMinCoolTime(ItemTableMgr.StatType type)
    {
        ItemAbilityValueInfo info = GetValueInfo(type);
        return info != null ? info.MinCoolTime : 0f;
    }

    public float GetAbilityMaxCoolTime(ItemTableMgr.StatType type)
    {
        ItemAbilityValueInfo info = GetValueInfo(type);
        return info != null ? info.MaxCoolTime : 0f;
    }

    public float GetAbilityEffectiveTime(ItemTableMgr.StatType type)
    {
        ItemAbilityValueInfo info = GetValueInfo(type);
        return info != null ? info.EffectiveTime : 0f;
    }

    public float GetExecuteChange(ItemTableMgr.StatType type)
    {
        ItemAbilityValueInfo info = GetValueInfo(type);
        return info != null ? info.ExecuteChance : 0f;
    }
}

/// <summary>
/// Plain data holder pairing an ability id and enhancement level with a resource item id, count and
/// event factor.
/// </summary>
public class WhatNeedToSkillEnhanceInfo
{
    public int ItemAbilityId;
    public int EnhanceLevel;

    public int ResourceItemId;
    public int ResourceItemNumber;
    public int Resource_EventFactor;
};

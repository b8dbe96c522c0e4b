/*
 * Defines the ids of the game's data tables, nested in DataGID as GameDataGID. A table manager
 * casts its member to int to request that table's data. It also uses the member's name, through
 * ToString(), as its key in LoadDataMgr.m_DocsLoadComplete, so both the number and the name of
 * each member matter.
 */
using RennoTro;
using UnityEngine;

public class DataGID
{
    /// <summary>
    /// Renaming a member changes the completion key that the loader checks by name, as it does for
    /// Sound. Changing a value changes which table a manager requests.
    /// </summary>
    public enum GameDataGID
    {
        Config = 0,
        StringConfig = 1684941888,
        Localization = 1005201319,
        ItemLocalization = 490025229,
        Item = 1293775498,
        Ability = 1473791346,
        ItemAbility = 1330910200,
        ItemAbilityEnhanceValue = 1558372367,
        WhatNeedToEnhance = 641904770,
        WhatNeedToEvolve = 231248997,
        WhatNeedToBreakLimit = 1411409819,
        ChanceOfGreatSuccess = 1601700126,
        TreasureEvolveSupporter = 2120400964,
        TreasureEvolveResult = 1577401502,
        InAppPurchase = 412188311,
        Quest = 1358331556,
        QuestReward = 366146626,
        DailyQuest = 604502881,
        Gacha = 1251240851,
        GachaItem = 1689274872,
        PlayerLevelUpInfo = 662563837,
        CharacterNeedExpForLevelUp = 1042720395,
        Extract = 1833858157,
        ExtractNumber = 482002499,
        TeamEffect = 264106681,
        ExtendInven = 350562219,
        AttendanceReward = 112512573,
        Episode = 173680412,
        EpisodeStage = 2053436621,
        Sound = 513953272,
        InvitePlatformReward = 1489417010,
        Shop = 1216664060,
        Ranking = 1467161292,
        RankingReward = 1042247777,
        MedalShop = 803605373,
        InGameRandomItem = 1781555716,
        InGameDropItem = 1775114496,
        CharacterEquipmentInfo = 1715224716,
        Tutorial = 1760815019,
        CharacterSound = 555658209,
        Pattern = 1177086780,
        Pattern2 = 1122703855,
        Pattern3 = 1025039867,
        Pattern4 = 1589353939,
        Pattern5 = 822207852,
        TutorialPattern = 344952808,
        EnemyPattern = 290332467,
        EnemyPatternSetting = 1203551440,
        ChasePattern = 1335727088,
        ChasePatternSetting = 129427889,
        RushPattern = 68775004,
        RushPatternSetting = 422656902,
        WaterPattern = 1802821436,
        WaterPatternSetting = 735148908,
        Setting = 1182850358,
        ProhibitedNickName = 228298780,
        PortalChangeSystem = 903358500,
        WhatNeedToSkillEnhance = 949632546,
        /// <summary>
        /// MAX equals int.MaxValue, the top of the int range these ids are cast to.
        /// </summary>
        MAX = 2147483647
    }
}

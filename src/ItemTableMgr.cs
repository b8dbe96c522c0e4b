using System.Collections.Generic;
using RennoTro;
using TangentFramework;

/// <summary>
/// Holds the item table and the tables hung on its items: abilities and their values per level,
/// enhance, evolve and limit break prices, great success chances and treasure evolve rows. The
/// linked rows are joined to their items in SetInCludeData, once every sheet has loaded.
/// </summary>
public class ItemTableMgr : MonoSingleton<ItemTableMgr>, ILoadData
{
    public enum ItemInfo_ItemType
    {
        None = -1,
        Coin,
        Cash,
        Stamina,
        Stamina2,
        SocialPoint,
        Medal,
        Exp,
        GameMoney_1,
        Character,
        CharacterPiece,
        Treasure,
        Material,
        ConsumableItem,
        ExpPotion,
        TiketGacha,
        InGameRandomBox,
        InGame,
        InGameCoin,
        InGameScore,
        Object,
        Enemy
    }

    /// <summary>
    /// TomRunnerController clears the effects from AddHp up to 60, so every effect but None lies
    /// there.
    /// </summary>
    public enum Ability_Effect
    {
        None = 0,
        AddHp = 1,
        AddMaxHp,
        AddDamage,
        AddArmor,
        AddSpeed,
        AddCriticalChance,
        AddAttackRange,
        AddReduceHPSpeed,
        AddReduceCrushDamage,
        AddReducePoisonDamage,
        AddFoodHp,
        AddCoinYield,
        AddScoreYield,
        AddTeamExp,
        AddCoinYieldDuringIngame,
        AddScoreYieldDuringIngame,
        AddCoinItemYieldDuringIngame,
        AddScoreItemYieldDuringIngame,
        AddDropCoin,
        AddMagnet,
        AddRush,
        AddRushFinn,
        AddDuration,
        AddTime,
        GetShieldPoint,
        GainCoin,
        GainScore,
        CreateObject1,
        ChangeAllObject,
        ChangeAllBaddge,
        Magnet,
        Rush,
        SpeedUp,
        Invincible,
        DoubleCoin,
        DoubleScore,
        DoubleJump,
        BuffCoolTime
    }

    public enum Ability_TriggerCondition
    {
        None = 0,
        Always,
        Behavior_CoolTime,
        Behavior_Jump,
        Behavior_Jumping,
        Behavior_JumpOver,
        Behavior_SpeedUp,
        Behavior_Crash,
        Behavior_Rolling,
        Behavior_SlideAvoid,
        Behavior_ChaseMode_Avoid,
        Behavior_Day,
        Behavior_Night,
        Behavior_Pogo,
        Behavior_TagAction,
        Behavior_BattleMode,
        Behavior_BattleMode_KillMonster,
        Behavior_RushMode,
        BehaviorCount_Jump,
        BehaviorCount_Roll,
        KillCount_Monsters,
        MAX
    }

    /// <summary>
    /// None: a character's own ability. Active: a character's active skill. EffectiveWhileEquip:
    /// a treasure's ability while it is equipped. EffectiveWhileHave: while it is owned.
    /// </summary>
    public enum Ability_TriggerType
    {
        None = 0,
        Active,
        EffectiveWhileEquip,
        EffectiveWhileHave
    }

    /// <summary>
    /// Which level an item ability has: None the DefaultLevel, SkillLevel the player's level of
    /// that skill, ItemLevel the level of the owned character or treasure.
    /// </summary>
    public enum ItemAbility_EnhanceType
    {
        None = 0,
        SkillLevel,
        ItemLevel
    }

    public enum ItemEnhanceState
    {
        AbleEnhance = 0,
        MaxEnhance,
        BelowCap
    }

    /// <summary>
    /// The base stats. Each value is the AbilityId of the ability that holds the stat.
    /// </summary>
    public enum StatType
    {
        HP = 1,
        Damage,
        Armor,
        Speed,
        AttackRange,
        CriticalChance,
        ReduceHPSpeed,
        Score
    }

    public enum CharacterType
    {
        None = 0,
        Finn,
        Jake,
        Bublegum,
        Marceline
    }

    public enum OriginalCharacter
    {
        None = 0,
        Finn,
        Jake,
        burble,
        Marceline
    }

    static readonly DataGID.GameDataGID[] m_gids = {
        DataGID.GameDataGID.Item, DataGID.GameDataGID.Ability, DataGID.GameDataGID.ItemAbility,
        DataGID.GameDataGID.ItemAbilityEnhanceValue, DataGID.GameDataGID.WhatNeedToEnhance,
        DataGID.GameDataGID.WhatNeedToEvolve, DataGID.GameDataGID.WhatNeedToBreakLimit,
        DataGID.GameDataGID.ChanceOfGreatSuccess, DataGID.GameDataGID.TreasureEvolveSupporter,
        DataGID.GameDataGID.TreasureEvolveResult };

    Dictionary<int, ItemInfo> m_itemTable = new Dictionary<int, ItemInfo>();
    Dictionary<int, AbilityInfo> m_abilityTable = new Dictionary<int, AbilityInfo>();
    Dictionary<int, ItemAbilityInfo> m_itemAbilityTable = new Dictionary<int, ItemAbilityInfo>();
    Dictionary<int, List<ItemAbilityValueInfo>> m_itemAbilityValueTable = new Dictionary<int, List<ItemAbilityValueInfo>>();
    WhatNeedToEnhanceInfo[] m_enhanceRows = new WhatNeedToEnhanceInfo[0];
    WhatNeedToEvolveInfo[] m_evolveRows = new WhatNeedToEvolveInfo[0];
    WhatNeedToBreakLimitInfo[] m_breakLimitRows = new WhatNeedToBreakLimitInfo[0];
    ChanceOfGreatSuccessInfo[] m_greatSuccessRows = new ChanceOfGreatSuccessInfo[0];
    TreasureEvolveSupporterInfo[] m_supporterRows = new TreasureEvolveSupporterInfo[0];
    TreasureEvolveResultInfo[] m_evolveResultRows = new TreasureEvolveResultInfo[0];

    public override void Init()
    {
    }

    public override void Quit()
    {
    }

    /// <summary>
    /// Only the Item sheet registers this manager, so the post-processing runs once; the other
    /// sheets are flagged pending all the same.
    /// </summary>
    public void LoadData()
    {
        LoadDataMgr.instance.AddToILoadDataList(DataGID.GameDataGID.Item, this);
        foreach (DataGID.GameDataGID gid in m_gids)
        {
            LoadDataMgr.instance.m_DocsLoadComplete[gid.ToString()] = false;
        }

        Request<ItemCSV>(DataGID.GameDataGID.Item, infos =>
        {
            m_itemTable = new Dictionary<int, ItemInfo>();
            foreach (ItemCSV info in infos)
                m_itemTable[info.ItemId] = new ItemInfo(info);
        });
        Request<AbilityCSV>(DataGID.GameDataGID.Ability, infos =>
        {
            m_abilityTable = new Dictionary<int, AbilityInfo>();
            foreach (AbilityCSV info in infos)
                m_abilityTable[info.AbilityId] = new AbilityInfo(info);
        });
        Request<ItemAbilityCSV>(DataGID.GameDataGID.ItemAbility, infos =>
        {
            m_itemAbilityTable = new Dictionary<int, ItemAbilityInfo>();
            foreach (ItemAbilityCSV info in infos)
                m_itemAbilityTable[info.ItemAbilityId] = new ItemAbilityInfo(info);
        });
        Request<ItemAbilityValueInfo>(DataGID.GameDataGID.ItemAbilityEnhanceValue, infos =>
        {
            // Rows of one ItemAbilityId are kept in sheet order, which is level order from 1.
            m_itemAbilityValueTable = new Dictionary<int, List<ItemAbilityValueInfo>>();
            foreach (ItemAbilityValueInfo info in infos)
            {
                if (!m_itemAbilityValueTable.ContainsKey(info.ItemAbilityId))
                    m_itemAbilityValueTable[info.ItemAbilityId] = new List<ItemAbilityValueInfo>();
                m_itemAbilityValueTable[info.ItemAbilityId].Add(info);
            }
        });
        Request<WhatNeedToEnhanceCSV>(DataGID.GameDataGID.WhatNeedToEnhance,
            infos => m_enhanceRows = System.Array.ConvertAll(infos, info => new WhatNeedToEnhanceInfo(info)));
        Request<WhatNeedToEvolveInfo>(DataGID.GameDataGID.WhatNeedToEvolve, infos => m_evolveRows = infos);
        Request<WhatNeedToBreakLimitInfo>(DataGID.GameDataGID.WhatNeedToBreakLimit, infos => m_breakLimitRows = infos);
        Request<ChanceOfGreatSuccessInfo>(DataGID.GameDataGID.ChanceOfGreatSuccess, infos => m_greatSuccessRows = infos);
        Request<TreasureEvolveSupporterInfo>(DataGID.GameDataGID.TreasureEvolveSupporter, infos => m_supporterRows = infos);
        Request<TreasureEvolveResultInfo>(DataGID.GameDataGID.TreasureEvolveResult, infos => m_evolveResultRows = infos);
    }

    /// <summary>
    /// Reads one sheet; an empty sheet keeps what was there, and the sheet is flagged complete
    /// either way.
    /// </summary>
    void Request<T>(DataGID.GameDataGID gid, System.Action<T[]> setData)
    {
        WWWData.RequestReadFromGoogleDrive((int)gid,
            (docs) =>
            {
                T[] infos = GameDefine.IsTableEncodedAsJson ? Utils.GetInstance_Docs<T[]>(docs.dataString) : Utils.GetInstance_Docs<T[]>(docs.Lines);
                if (infos.Length > 0)
                {
                    setData(infos);
                }
                if (LoadDataMgr.instance.m_DocsLoadComplete.ContainsKey(gid.ToString()))
                {
                    LoadDataMgr.instance.m_DocsLoadComplete[gid.ToString()] = true;
                }
            });
    }

    /// <summary>
    /// Item names (SubId 0, evolved name SubId 1) and ability descriptions come from the item
    /// localization table where it has them.
    /// </summary>
    public void BeforehandTranslate()
    {
        ItemLocalizationTableMgr loc = ItemLocalizationTableMgr.instance;
        foreach (ItemInfo item in m_itemTable.Values)
        {
            string translate = loc.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemName, item.ItemId, 0);
            if (translate != string.Empty)
                item.Name = translate;
            translate = loc.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemName, item.ItemId, 1);
            if (translate != string.Empty)
                item.EvolveName = translate;
        }
        foreach (ItemAbilityInfo info in m_itemAbilityTable.Values)
        {
            string translate = loc.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemAbilitySkillDescription, info.ItemAbilityId, 0);
            if (translate != string.Empty)
                info.AbilitySkillDescription = translate;
        }
    }

    /// <summary>
    /// Joins every linked row to its item in sheet order; rows naming an unknown item or ability
    /// are logged and left out.
    /// </summary>
    public void SetInCludeData()
    {
        foreach (ItemInfo item in m_itemTable.Values)
        {
            item.ListItemAbility.Clear();
            item.ListWhatNeedToEnhance.Clear();
            item.ListWhatNeedToEvolve_Coin.Clear();
            item.ListWhatNeedToEvolve_Cash.Clear();
            item.ListWhatNeedToBreakLimit.Clear();
            item.ListChanceOfGreatSuccess.Clear();
            item.ListTreasureEvolveResult.Clear();
        }
        foreach (ItemAbilityInfo info in m_itemAbilityTable.Values)
        {
            info.Ability = GetAbilityData(info.AbilityId);
            List<ItemAbilityValueInfo> values;
            info.ListItemAbilityEnhanceValue = m_itemAbilityValueTable.TryGetValue(info.ItemAbilityId, out values) ? values : new List<ItemAbilityValueInfo>();
            if (info.Ability == null)
                CLog.LogError("ItemTableMgr, SetInClude : Not Exist AbilityId : " + info.AbilityId);
            if (Linked(info.ItemId, "ItemAbility"))
                m_itemTable[info.ItemId].ListItemAbility.Add(info);
        }
        foreach (WhatNeedToEnhanceInfo info in m_enhanceRows)
            if (Linked(info.ItemId, "WhatNeedToEnhance"))
                m_itemTable[info.ItemId].ListWhatNeedToEnhance.Add(info);
        foreach (WhatNeedToEvolveInfo info in m_evolveRows)
            if (Linked(info.ItemId, "WhatNeedToEvolve"))
                (info.PriceType == "Cash" ? m_itemTable[info.ItemId].ListWhatNeedToEvolve_Cash : m_itemTable[info.ItemId].ListWhatNeedToEvolve_Coin).Add(info);
        foreach (WhatNeedToBreakLimitInfo info in m_breakLimitRows)
            if (Linked(info.ItemId, "WhatNeedToBreakLimit"))
                m_itemTable[info.ItemId].ListWhatNeedToBreakLimit.Add(info);
        foreach (ChanceOfGreatSuccessInfo info in m_greatSuccessRows)
            if (Linked(info.ItemId, "ChanceOfGreatSuccess"))
                m_itemTable[info.ItemId].ListChanceOfGreatSuccess.Add(info);
        foreach (TreasureEvolveResultInfo info in m_evolveResultRows)
            if (Linked(info.ItemId, "TreasureEvolveResult"))
                m_itemTable[info.ItemId].ListTreasureEvolveResult.Add(info);
    }

    bool Linked(int itemId, string table)
    {
        if (m_itemTable.ContainsKey(itemId))
            return true;
        CLog.LogError("ItemTableMgr, SetInClude : Not Exist ItemID(" + table + ") : " + itemId);
        return false;
    }

    public void SetGameEvent(CustomNetwork.GameEventInfo info)
    {
    }

    public void ClearData()
    {
        m_itemTable.Clear();
        m_abilityTable.Clear();
        m_itemAbilityTable.Clear();
        m_itemAbilityValueTable.Clear();
    }

    /// <summary>
    /// A name that is not in the enum gives fallback.
    /// </summary>
    public static T ParseEnum<T>(string name, T fallback) where T : struct
    {
        if (!string.IsNullOrEmpty(name) && Utils.IsEnumParseName(typeof(T), name))
            return (T)System.Enum.Parse(typeof(T), name);
        return fallback;
    }

    //--------------------------------------------------------
    // Items
    //--------------------------------------------------------
    public ItemInfo GetItemData(int itemId)
    {
        ItemInfo info;
        return m_itemTable.TryGetValue(itemId, out info) ? info : null;
    }

    public Dictionary<int, ItemInfo> GetItemTable()
    {
        return m_itemTable;
    }

    public List<ItemInfo> GetItemsByType(ItemInfo_ItemType type)
    {
        return new List<ItemInfo>(m_itemTable.Values).FindAll(item => item.ItemType == type);
    }

    public string GetItemPrefabName(int itemId)
    {
        ItemInfo info = GetItemData(itemId);
        return info != null ? info.PrefabName : null;
    }

    public ItemInfo GetItemInfoByPrefabName(string prefabName)
    {
        return new List<ItemInfo>(m_itemTable.Values).Find(item => item.PrefabName == prefabName);
    }

    public ItemInfo GetItemInfoByInGameItemType(TomInGameObject.TYPE type)
    {
        return GetItemInfoListByInGameItemType(type).Find(item => true);
    }

    public List<ItemInfo> GetItemInfoListByInGameItemType(TomInGameObject.TYPE type)
    {
        return new List<ItemInfo>(m_itemTable.Values).FindAll(item => item.InGameItemType == type);
    }

    /// <summary>
    /// A character is bought with its pieces, so the piece is the character's PriceItemId; 0 when
    /// no character uses it.
    /// </summary>
    public int GetCharacterIdByCharacterPieceId(int pieceId)
    {
        ItemInfo info = GetItemsByType(ItemInfo_ItemType.Character).Find(item => item.PriceItemId == pieceId);
        return info != null ? info.ItemId : 0;
    }

    /// <summary>
    /// The treasures that itemId helps to evolve.
    /// </summary>
    public List<ItemInfo> GetTreasureEvolvedListFromThis(int itemId)
    {
        List<ItemInfo> list = new List<ItemInfo>();
        foreach (TreasureEvolveSupporterInfo info in m_supporterRows)
        {
            ItemInfo item = GetItemData(info.ItemId);
            if (info.SupporterItemId == itemId && item != null && !list.Contains(item))
                list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// BelowCap while a character's level is below its cap (DefaultCharacterMaxLevel plus
    /// PlusCharacterMaxLevelPerBreakLimit per limit break), or a treasure's below
    /// MaxTreasureEnhanceStep; AbleEnhance when a character at its cap can break the limit (the cap
    /// is below LevelAbleToCharacterEvolve). Anything else, or nothing, is at its max.
    /// </summary>
    public ItemEnhanceStateInfo GetItemEnhanceState(PlayerData.UserItem userItem)
    {
        ItemEnhanceStateInfo state = new ItemEnhanceStateInfo();
        state.State = ItemEnhanceState.MaxEnhance;
        ItemInfo info = userItem != null ? GetItemData(userItem.ItemId) : null;
        if (info == null)
            return state;

        ConfigTableMgr config = ConfigTableMgr.instance;
        if (info.ItemType == ItemInfo_ItemType.Character)
        {
            PlayerData.UserCharacterItem character = PlayerData.instance.GetUserCharacterInfo(userItem.ItemId);
            if (character == null)
                return state;
            int cap = config.GetConfigData("DefaultCharacterMaxLevel")
                + character.NumberBreakLimit * config.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
            if (character.EnhanceLevel < cap)
                state.State = ItemEnhanceState.BelowCap;
            else if (cap < config.GetConfigData("LevelAbleToCharacterEvolve"))
                state.State = ItemEnhanceState.AbleEnhance;
        }
        else if (info.ItemType == ItemInfo_ItemType.Treasure)
        {
            PlayerData.UserTreasureItem treasure = PlayerData.instance.GetUserTreasureInfo(userItem.UID);
            if (treasure != null && treasure.EnhanceLevel < config.GetConfigData("MaxTreasureEnhanceStep"))
                state.State = ItemEnhanceState.BelowCap;
        }
        return state;
    }

    //--------------------------------------------------------
    // Abilities
    //--------------------------------------------------------
    public AbilityInfo GetAbilityData(int abilityId)
    {
        AbilityInfo info;
        return m_abilityTable.TryGetValue(abilityId, out info) ? info : null;
    }

    /// <summary>
    /// The abilities of the item in sheet order; an unknown item gives an empty list.
    /// </summary>
    public List<ItemAbilityInfo> GetItemAbilityData(int itemId)
    {
        ItemInfo info = GetItemData(itemId);
        return info != null ? info.ListItemAbility : new List<ItemAbilityInfo>();
    }

    public Dictionary<int, List<ItemAbilityValueInfo>> GetItemAbilityValueTable()
    {
        return m_itemAbilityValueTable;
    }

    /// <summary>
    /// The ItemAbilityId of the item's ability abilityId, 0 when it has none.
    /// </summary>
    public int GetItemAbilityId(int itemId, int abilityId)
    {
        ItemAbilityInfo info = GetItemAbilityData(itemId).Find(item => item.AbilityId == abilityId);
        return info != null ? info.ItemAbilityId : 0;
    }

    /// <summary>
    /// The in-game item's first ability with that effect; None takes its first ability.
    /// </summary>
    public ItemAbilityInfo GetAbilityValueInGameItem(int itemId, Ability_Effect effect)
    {
        return GetItemAbilityData(itemId).Find(item => effect == Ability_Effect.None
            || (item.Ability != null && item.Ability.Effect == effect));
    }

    /// <summary>
    /// The item's stats at level; with EnhanceType None each stat keeps its DefaultLevel.
    /// </summary>
    public StatInfo GetItemStat(int itemId, int level, ItemAbility_EnhanceType enhanceType)
    {
        StatInfo stat = new StatInfo();
        foreach (ItemAbilityInfo info in GetItemAbilityData(itemId))
        {
            if (info.Ability != null && info.Ability.IsStat())
                stat.StatList.Add(new InGameAbilityValueInfo(info, enhanceType == ItemAbility_EnhanceType.None ? info.DefaultLevel : level));
        }
        return stat;
    }

    /// <summary>
    /// The character's stats at the player's level of it (level 1 when not owned).
    /// </summary>
    public StatInfo GetCharacterStat(int characterId)
    {
        PlayerData.UserCharacterItem character = PlayerData.instance.GetUserCharacterInfo(characterId);
        return GetItemStat(characterId, character != null ? character.EnhanceLevel : 1, ItemAbility_EnhanceType.ItemLevel);
    }

    /// <summary>
    /// Every skill (SkillLevel ability) of the character, at the player's skill level or its
    /// DefaultLevel.
    /// </summary>
    public SkillInfo GetCharacterSkill(int characterId)
    {
        SkillInfo skill = new SkillInfo();
        foreach (ItemAbilityInfo info in GetItemAbilityData(characterId))
        {
            if (info.EnhanceType == ItemAbility_EnhanceType.SkillLevel)
                skill.SkillList.Add(new InGameAbilityValueInfo(info, GetAbilityLevel(info, null)));
        }
        return skill;
    }

    /// <summary>
    /// The skills of the character that owns the item ability; empty when no character does.
    /// </summary>
    public SkillInfo GetCharacterSkillbyItemAbilityId(int itemAbilityId)
    {
        ItemAbilityInfo info;
        ItemInfo item = m_itemAbilityTable.TryGetValue(itemAbilityId, out info) ? GetItemData(info.ItemId) : null;
        if (item != null && item.ItemType == ItemInfo_ItemType.Character)
            return GetCharacterSkill(item.ItemId);
        return new SkillInfo();
    }

    /// <summary>
    /// Cool time in seconds, drawn between min and max.
    /// </summary>
    public float GetAbilityCoolTime(float minCoolTime, float maxCoolTime)
    {
        return UnityEngine.Random.Range(minCoolTime, maxCoolTime);
    }

    /// <summary>
    /// The level an item ability has for the player; treasure is the owned treasure for a
    /// treasure's ability.
    /// </summary>
    int GetAbilityLevel(ItemAbilityInfo info, PlayerData.UserTreasureItem treasure)
    {
        if (info.EnhanceType == ItemAbility_EnhanceType.SkillLevel)
        {
            PlayerData.UserItemSkill skill = PlayerData.instance.GetUserCharacterSkill(info.ItemId, info.ItemAbilityId);
            return skill != null ? skill.EnhanceLevel : info.DefaultLevel;
        }
        if (info.EnhanceType == ItemAbility_EnhanceType.ItemLevel)
        {
            if (treasure != null)
                return treasure.EnhanceLevel;
            PlayerData.UserCharacterItem character = PlayerData.instance.GetUserCharacterInfo(info.ItemId);
            if (character != null)
                return character.EnhanceLevel;
        }
        return info.DefaultLevel;
    }

    /// <summary>
    /// Whether the ability is opened: OpenLevel is the number of limit breaks it needs (0 from the
    /// start), OpenIfEvolved 1 needs the item evolved.
    /// </summary>
    bool IsOpen(ItemAbilityInfo info, int numberBreakLimit, int isEvolve)
    {
        return info.OpenLevel <= numberBreakLimit && (info.OpenIfEvolved == 0 || isEvolve == 1);
    }

    void AddValueInfo(List<ItemAbilityValueInfo> list, ItemAbilityInfo info, int level)
    {
        ItemAbilityValueInfo value = info.GetAbilityValueInfo(level);
        if (value != null)
            list.Add(value);
    }

    /// <summary>
    /// The opened abilities of the character (stats left out) that have the effect and condition;
    /// Ability_Effect.None takes every effect.
    /// </summary>
    List<ItemAbilityValueInfo> GetCharacterAbilities(int characterId, Ability_Effect effect, Ability_TriggerCondition? condition, Ability_TriggerType triggerType, int level)
    {
        List<ItemAbilityValueInfo> list = new List<ItemAbilityValueInfo>();
        PlayerData.UserCharacterItem character = PlayerData.instance.GetUserCharacterInfo(characterId);
        foreach (ItemAbilityInfo info in GetItemAbilityData(characterId))
        {
            AbilityInfo ability = info.Ability;
            if (ability == null || ability.IsStat() || ability.TriggerType != triggerType
                || (effect != Ability_Effect.None && ability.Effect != effect)
                || (condition != null && ability.TriggerCondition != condition.Value)
                || !IsOpen(info, character != null ? character.NumberBreakLimit : 0, character != null ? character.IsEvolve : 0))
                continue;
            AddValueInfo(list, info, level > 0 ? level : GetAbilityLevel(info, null));
        }
        return list;
    }

    public List<ItemAbilityValueInfo> GetApplyAbilityCharacterSkillByCondition(int characterId, Ability_Effect effect, Ability_TriggerCondition condition)
    {
        return GetCharacterAbilities(characterId, effect, condition, Ability_TriggerType.None, 0);
    }

    public List<ItemAbilityValueInfo> GetApplyActiveSkill(int characterId)
    {
        return GetCharacterAbilities(characterId, Ability_Effect.None, null, Ability_TriggerType.Active, 0);
    }

    /// <summary>
    /// The abilities of the player's treasures that apply: those of equipped treasures and the
    /// EffectiveWhileHave ones of every owned treasure, at each treasure's level.
    /// </summary>
    public List<ItemAbilityValueInfo> GetApplyAbilityTreasureItem(Ability_Effect effect, Ability_TriggerCondition condition)
    {
        List<ItemAbilityValueInfo> list = new List<ItemAbilityValueInfo>();
        List<PlayerData.UserTreasureItem> equipped = PlayerData.instance.GetEquipUserTreasureList();
        foreach (PlayerData.UserTreasureItem treasure in PlayerData.instance.GetUserTreasureList())
        {
            bool isEquipped = equipped.Find(item => item.UID == treasure.UID) != null;
            foreach (ItemAbilityInfo info in GetItemAbilityData(treasure.ItemId))
            {
                AbilityInfo ability = info.Ability;
                if (ability == null || ability.IsStat() || ability.Effect != effect || ability.TriggerCondition != condition
                    || !(isEquipped || ability.TriggerType == Ability_TriggerType.EffectiveWhileHave)
                    || !IsOpen(info, 0, treasure.IsEvolve))
                    continue;
                AddValueInfo(list, info, GetAbilityLevel(info, treasure));
            }
        }
        return list;
    }

    /// <summary>
    /// Everything that adds to an effect of the item: its own abilities and, for a character, the
    /// player's treasures. level above 0 takes that level for the item's own abilities.
    /// </summary>
    public List<ItemAbilityValueInfo> GetAdditiveAbilityList(int itemId, int level, Ability_Effect effect, long uid, Ability_TriggerCondition condition)
    {
        List<ItemAbilityValueInfo> list = GetCharacterAbilities(itemId, effect, condition, Ability_TriggerType.None, level);
        ItemInfo item = GetItemData(itemId);
        if (item != null && item.ItemType == ItemInfo_ItemType.Character)
            list.AddRange(GetApplyAbilityTreasureItem(effect, condition));
        return list;
    }

    /// <summary>
    /// baseValue plus each value: flat values as they are, percent values (hundredths of a
    /// percent) of value. 500 as a percent on a value of 200 adds 10.
    /// </summary>
    public float GetApplyAbilityValue(int baseValue, List<ItemAbilityValueInfo> list, long value)
    {
        float flat = baseValue;
        float percent = 0f;
        foreach (ItemAbilityValueInfo info in list)
        {
            if (info.UseAblePercent > 0)
                percent += info.Value2;
            else
                flat += info.Value2;
        }
        return flat + value * Utils.RoundValue(percent * 0.0001f, 2);
    }

    /// <summary>
    /// What the item's abilities and the player's treasures add to value for the effect.
    /// </summary>
    public float GetAdditiveAbilityValue(int itemId, int level, Ability_Effect effect, long value, Ability_TriggerCondition condition)
    {
        return GetApplyAbilityValue(0, GetAdditiveAbilityList(itemId, level, effect, 0L, condition), value);
    }
}

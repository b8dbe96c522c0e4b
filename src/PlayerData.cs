// The player's state (money, stamina, characters, items, quests, mails, friends, rankings), filled by the player data streams and read by the screens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using RennoTro;

public partial class PlayerData : MonoSingleton<PlayerData>
{
    /// <summary>
    /// Compared with each ranking entry's UserId to find the player's own row in GetFriendMyRank.
    /// </summary>
    public int m_UserId;
    public int UserCode;
    public string m_NickName = string.Empty;
    public int m_NumChangeNickName;
    long coin, cash;
    int stamina;
    // The lobby's top bar listens for "changeStatus" to show the new money and stamina.
    public long Coin { get { return coin; } set { coin = value; ChangeStatus(); } }
    public long Cash { get { return cash; } set { cash = value; ChangeStatus(); } }
    public int Stamina { get { return stamina; } set { stamina = value; ChangeStatus(); } }
    /// <summary>
    /// A plain field: unlike Stamina, setting it raises no "changeStatus" event.
    /// </summary>
    public int Stamina2;
    public int PlayerLevel = 1;
    public int PlayerExp;
    public int m_SocialPoint;
    public int m_RandomBooster;
    public int rankingReward;
    /// <summary>
    /// Starts at episode 1 until something else sets it.
    /// </summary>
    public int CurEpisodeID = 1;
    public Gamemode CurGamemode;
    public GamePath.EnumServerType ServerType;
    public bool IsServerWorking;
    public bool availableSendErrorLog;
    public int passed_iOSVersion;
    public string m_WebViewURL;
    public string m_PushId = string.Empty;
    public string m_IAP_PayLoad;
    public bool m_IsAllowtoreceivekakaomsg;
    public int m_FailedKakaoLoginCount;

    /// <summary>
    /// Holds a UID, not an item id; GetCurCharacterID maps it back and gives 0 when no owned
    /// character has that UID.
    /// </summary>
    public long m_CurCharacterUID;
    public string m_RelayCharacterIDs = string.Empty;
    /// <summary>
    /// Item ids of the relay slots in slot order; 0 marks an empty slot, and SetRelayCharacterList
    /// turns these into character objects.
    /// </summary>
    public int[] m_CurCharacterItemIDs = new int[0];
    public List<UserCharacterItem> m_RelayCharacterList = new List<UserCharacterItem>();
    public int m_RelayCharacterId;
    public bool forcePreventSetOnCharacter;

    public int m_TreasureInvenNumber;
    public int m_TreasureSlotNumber;
    public int m_ExtendTreasureInvenNumber;

    public DateTime m_ServerDateTime = DateTime.Now;
    public DateTime m_StaminaTime = DateTime.Now;
    /// <summary>
    /// Seconds until the next stamina point, as set by checkStaminaRefillTime; 0 while stamina is
    /// full.
    /// </summary>
    public int m_StaminaTimeSeconds;
    public DateTime m_Stamina2Time = DateTime.Now;
    public int m_Stamina2TimeSeconds;
    public long StaminaOldTime;
    public int m_MedalShopTime;
    public DateTime FriendGiftRefreshTime;

    public int m_AttendanceId;
    public int m_AttendanceReceiveRewardCount;

    public string m_MyTotalRank = string.Empty;
    public long m_MyTotalRankScore;
    public int m_PrevMyTotalRank;
    public string m_AbleWeeklyTotalRankReward = string.Empty;
    public string m_AbleWeeklyFriendRankReward = string.Empty;
    public int m_RankingRefreshTime;

    public bool IsWaitFriendCheck;
    public bool IsMailRequest;
    public bool IsEndGachaEffect;
    public bool IsInvincibleEditorMode;
    public bool IsInvincibleButCanReduceHPByTime;

    /// <summary>
    /// Kept in PlayerPrefs rather than on this object; a missing key reads as on, and any stored
    /// value other than 1 reads as off.
    /// </summary>
    public bool LocalPushStamina
    {
        get { return PlayerPrefs.GetInt("LocalPushStamina", 1) == 1; }
        set { PlayerPrefs.SetInt("LocalPushStamina", value ? 1 : 0); }
    }

    public bool LocalPushFreeDraw
    {
        get { return PlayerPrefs.GetInt("LocalPushFreeDraw", 1) == 1; }
        set { PlayerPrefs.SetInt("LocalPushFreeDraw", value ? 1 : 0); }
    }

    /// <summary>
    /// These collections are private, but the getters below hand out the live lists, so a caller
    /// that edits one changes the player's state directly.
    /// </summary>
    List<UserCharacterItem> m_CharacterList = new List<UserCharacterItem>();
    List<UserTreasureItem> m_TreasureList = new List<UserTreasureItem>();
    List<UserTreasureItem> m_EquipTreasureList = new List<UserTreasureItem>();
    List<UserItem> m_MaterialList = new List<UserItem>();
    List<UserItem> m_ConsumableList = new List<UserItem>();
    List<UserQuest> m_QuestList = new List<UserQuest>();
    List<int> m_TodayDailyQuest = new List<int>();
    /// <summary>
    /// Event quest definitions keyed by event UID; user quest events point into this table through
    /// LinkQuestEvent.
    /// </summary>
    Dictionary<long, CustomNetwork.QuestEventInfo> m_EventQuestList = new Dictionary<long, CustomNetwork.QuestEventInfo>();
    List<UserQuestEvent> m_QuestEventList = new List<UserQuestEvent>();
    List<UserMail> m_MailList = new List<UserMail>();
    List<UserMail> m_GachaMailList = new List<UserMail>();
    List<UserImageNotice> m_ImageNoticeList = new List<UserImageNotice>();
    List<UserMedalShop> m_MedalShopList = new List<UserMedalShop>();
    /// <summary>
    /// Gacha id mapped to the time from which its free-draw cool time counts.
    /// </summary>
    Dictionary<int, DateTime> m_FreeGachaList = new Dictionary<int, DateTime>();
    Dictionary<int, EpisodeBestScore> m_EpisodeBestScore = new Dictionary<int, EpisodeBestScore>();
    List<UserFriend> m_GameFriendList = new List<UserFriend>();
    List<UserFriend> m_PlatformFriendList = new List<UserFriend>();
    List<UserFriend> m_RecommendFriendList = new List<UserFriend>();
    List<UserFriend> m_WaitingFriendList = new List<UserFriend>();
    List<UserFriend> m_FriendRankList = new List<UserFriend>();
    List<UserFriend> m_TotalRankList = new List<UserFriend>();
    /// <summary>
    /// Kakao friends keyed by their id as a string.
    /// </summary>
    Dictionary<string, KakaoFriendInfo> m_KakaoFriendList = new Dictionary<string, KakaoFriendInfo>();
    /// <summary>
    /// Scene objects for characters, keyed by item id and created on demand by
    /// GetCharacterGameObject.
    /// </summary>
    Dictionary<int, GameObject> m_dicDisplayedCharacter = new Dictionary<int, GameObject>();
    bool m_IsAnimation;
    /// <summary>
    /// The running gacha effect coroutine, or null when none is running.
    /// </summary>
    Coroutine m_GachaEffect;

    #region Characters
    public List<UserCharacterItem> GetUserCharacterList() { return m_CharacterList; }

    /// <summary>
    /// First character with this item id, or null when the player does not own it.
    /// </summary>
    public UserCharacterItem GetUserCharacterInfo(int itemId)
    {
        return m_CharacterList.Find(item => item.ItemId == itemId);
    }

    /// <summary>
    /// Returns 0 when the character is not owned, the same value an unassigned UID has.
    /// </summary>
    public long GetCharacterUID(int itemId)
    {
        UserCharacterItem character = GetUserCharacterInfo(itemId);
        return character == null ? 0 : character.UID;
    }

    public int GetCharacterID(long uid)
    {
        UserCharacterItem character = m_CharacterList.Find(item => item.UID == uid);
        return character == null ? 0 : character.ItemId;
    }

    public int GetCurCharacterID() { return GetCharacterID(m_CurCharacterUID); }

    public int GetRelayCharacterID() { return m_RelayCharacterId; }

    /// <summary>
    /// A UID of 0 marks an item made locally; it gets one past the largest UID in the list, so with
    /// UIDs 3 and 7 the new one is 8, and in an empty list it is 1.
    /// </summary>
    public void AddCharacter(UserCharacterItem character)
    {
        if (character.UID == 0)
            character.UID = NewUID(m_CharacterList);
        m_CharacterList.Add(character);
    }

    /// <summary>
    /// Upserts by UID: a known UID has its entry replaced by the new object, not updated field by
    /// field.
    /// </summary>
    public void SyncToCharacter_Local(UserCharacterItem[] characters)
    {
        SyncByUID(m_CharacterList, characters);
    }

    /// <summary>
    /// Keeps slot positions: ids that are 0 or not owned become null entries, so {12, 0} gives
    /// [character 12, null]. A new list is built, so lists handed out earlier are left unchanged.
    /// </summary>
    public void SetRelayCharacterList()
    {
        m_RelayCharacterList = new List<UserCharacterItem>();
        foreach (int id in m_CurCharacterItemIDs)
            m_RelayCharacterList.Add(id == 0 ? null : GetUserCharacterInfo(id));
    }

    /// <summary>
    /// The current character comes first, then the non-null relay characters, for example "5,12";
    /// with no current character the first id is 0.
    /// </summary>
    public string GetChooseCharacters()
    {
        List<int> ids = new List<int>();
        ids.Add(GetCurCharacterID());
        foreach (UserCharacterItem relay in m_RelayCharacterList)
            if (relay != null)
                ids.Add(relay.ItemId);
        return string.Join(",", ids);
    }

    public UserItemSkill GetUserCharacterSkill(int characterId, int abilityId)
    {
        UserCharacterItem character = GetUserCharacterInfo(characterId);
        return character == null ? null : character.CharacterSkillList.Find(skill => skill.AbilityId == abilityId);
    }

    /// <summary>
    /// Looks only at requirements for the next step; a character at break limit 2 is checked
    /// against the step-3 entries.
    /// </summary>
    public List<UserItem> GetNotEnoughBreakLimitItemList(UserCharacterItem character)
    {
        List<UserItem> list = new List<UserItem>();
        if (character == null)
            return list;
        foreach (WhatNeedToBreakLimitInfo need in ItemTableMgr.instance.GetItemData(character.ItemId).ListWhatNeedToBreakLimit)
            if (need.Step == character.NumberBreakLimit + 1)
                AddIfNotEnough(list, need.SourceItemId, need.ItemValue);
        return list;
    }

    /// <summary>
    /// coin picks the coin requirement list; otherwise only cash requirements with SubType 1 are
    /// counted.
    /// </summary>
    public List<UserItem> GetNotEnoughEvolveItemList(UserCharacterItem character, bool coin)
    {
        List<UserItem> list = new List<UserItem>();
        if (character == null)
            return list;
        ItemInfo info = ItemTableMgr.instance.GetItemData(character.ItemId);
        // The cash list holds what an evolve takes by price type (SubType); the cash button's is 1.
        foreach (WhatNeedToEvolveInfo need in coin ? info.ListWhatNeedToEvolve_Coin : info.ListWhatNeedToEvolve_Cash.FindAll(n => n.SubType == 1))
            AddIfNotEnough(list, need.SourceItemId, need.ItemValue);
        return list;
    }

    /// <summary>
    /// Only material items are counted: a requirement that is missing from the table or is another
    /// item type is skipped. Needing 5 while holding 2 adds an entry with Number 3.
    /// </summary>
    void AddIfNotEnough(List<UserItem> list, int itemId, int number)
    {
        ItemInfo info = ItemTableMgr.instance.GetItemData(itemId);
        if (info == null || info.ItemType != ItemTableMgr.ItemInfo_ItemType.Material)
            return;
        UserItem have = GetUserMaterialInfo(itemId);
        int count = have == null ? 0 : have.Number;
        if (count < number)
            list.Add(new UserItem(itemId, number - count));
    }

    /// <summary>
    /// Creates any missing object for every owned character before returning; entries for
    /// characters no longer owned stay in the dictionary.
    /// </summary>
    public Dictionary<int, GameObject> GetdicDisplayedCharacter()
    {
        foreach (UserCharacterItem character in m_CharacterList)
            GetCharacterGameObject(character.ItemId);
        return m_dicDisplayedCharacter;
    }

    /// <summary>
    /// A destroyed Unity object compares equal to null, so a cached entry that was destroyed is
    /// rebuilt. The new object is named after the item id, has an Animator, and is parented under
    /// this singleton without keeping its world position.
    /// </summary>
    public GameObject GetCharacterGameObject(int itemId)
    {
        GameObject obj;
        if (!m_dicDisplayedCharacter.TryGetValue(itemId, out obj) || obj == null)
        {
            obj = new GameObject(itemId.ToString(), typeof(Animator));
            obj.transform.SetParent(transform, false);
            m_dicDisplayedCharacter[itemId] = obj;
        }
        return obj;
    }
    #endregion

    #region Items
    public List<UserTreasureItem> GetUserTreasureList() { return m_TreasureList; }
    public List<UserTreasureItem> GetEquipUserTreasureList() { return m_EquipTreasureList; }
    public List<UserItem> GetUserMaterialList() { return m_MaterialList; }
    public List<UserItem> GetUserConsumableList() { return m_ConsumableList; }

    public UserTreasureItem GetUserTreasureInfo(long uid) { return m_TreasureList.Find(item => item.UID == uid); }
    public UserItem GetUserMaterialInfo(int itemId) { return m_MaterialList.Find(item => item.ItemId == itemId); }
    public UserItem GetUserConsumableInfo(long uid) { return m_ConsumableList.Find(item => item.UID == uid); }
    public UserItem GetUserConsumableInfo_Id(int itemId) { return m_ConsumableList.Find(item => item.ItemId == itemId); }

    /// <summary>
    /// Searches characters, then materials, then consumables, then treasures, and returns the first
    /// match; with several treasures of one id the earliest is returned.
    /// </summary>
    public UserItem GetUserItem(int itemId)
    {
        return (UserItem)GetUserCharacterInfo(itemId) ?? GetUserMaterialInfo(itemId)
            ?? GetUserConsumableInfo_Id(itemId) ?? m_TreasureList.Find(item => item.ItemId == itemId);
    }

    public void AddTreasure(UserTreasureItem treasure)
    {
        if (treasure.UID == 0)
            treasure.UID = NewUID(m_TreasureList);
        m_TreasureList.Add(treasure);
    }

    /// <summary>
    /// Appends as is: no UID is assigned and any entry that already has this ItemId is left
    /// separate.
    /// </summary>
    public void AddMaterial(UserItem item) { m_MaterialList.Add(item); }

    public void AddConsumable(UserItem item)
    {
        if (item.UID == 0)
            item.UID = NewUID(m_ConsumableList);
        m_ConsumableList.Add(item);
    }

    /// <summary>
    /// Removes the treasure from the owned list and the equipped list; its EquipedSlotNumber is not
    /// changed.
    /// </summary>
    public void RemoveItem(UserTreasureItem treasure)
    {
        if (treasure == null)
            return;
        m_TreasureList.Remove(treasure);
        m_EquipTreasureList.Remove(treasure);
    }

    /// <summary>
    /// Consumables are searched before materials, and only the first match in the first list that
    /// has one changes. A UID of 0 on the argument matches any entry with that ItemId. Holding 5
    /// and removing 3 leaves 2; removing 7 drops the entry.
    /// </summary>
    public void RemoveItem(UserItem item)
    {
        foreach (List<UserItem> list in new List<UserItem>[] { m_ConsumableList, m_MaterialList })
        {
            UserItem have = list.Find(i => i.ItemId == item.ItemId && (item.UID == 0 || i.UID == item.UID));
            if (have == null)
                continue;
            have.Number -= item.Number;
            if (have.Number <= 0)
                list.Remove(have);
            return;
        }
    }

    /// <summary>
    /// Each of these upserts with the new object replacing the old: treasures by UID, materials and
    /// consumables by ItemId.
    /// </summary>
    public void SyncToTreasure_Local(UserTreasureItem[] treasures) { SyncByUID(m_TreasureList, treasures); }

    public void SyncToMaterial_Local(UserItem[] items) { SyncByItemId(m_MaterialList, items); }

    public void SyncToConsumable_Local(UserItem[] items) { SyncByItemId(m_ConsumableList, items); }

    /// <summary>
    /// Rebuilds the equipped list from scratch; entries whose UID is not owned, or whose slot is 0
    /// or less, are left out.
    /// </summary>
    public void SyncToEquipTreasure_Local(List<UserTreasureItem> equips)
    {
        m_EquipTreasureList.Clear();
        foreach (UserTreasureItem equip in equips)
        {
            UserTreasureItem treasure = GetUserTreasureInfo(equip.UID);
            if (treasure != null && equip.EquipedSlotNumber > 0)
                SyncUserEquipTreasure(equip.EquipedSlotNumber, treasure);
        }
    }

    /// <summary>
    /// The treasure is first unequipped; a slot of 0 or less stops there, so this also serves as
    /// the unequip call. Any treasure already in the target slot is unequipped by the recursive
    /// call with slot 0, which returns at the slot check, so it goes only one level deep. Equipping
    /// B into slot 2 while A holds it leaves A at slot 0 and B at slot 2.
    /// </summary>
    public void SyncUserEquipTreasure(int slotNumber, UserTreasureItem treasure)
    {
        if (treasure == null)
            return;
        m_EquipTreasureList.Remove(treasure);
        treasure.EquipedSlotNumber = 0;
        if (slotNumber <= 0)
            return;
        UserTreasureItem old = m_EquipTreasureList.Find(item => item.EquipedSlotNumber == slotNumber);
        if (old != null)
            SyncUserEquipTreasure(0, old);
        treasure.EquipedSlotNumber = slotNumber;
        m_EquipTreasureList.Add(treasure);
    }

    /// <summary>
    /// The array's contents are not read, only checked for null; the equipped list is rebuilt from
    /// the EquipedSlotNumber of the current treasures. It therefore reflects the server only after
    /// a treasure SyncUserItem has run.
    /// </summary>
    public void SyncUserEquipTreasure(CustomNetwork.ServerItemInfo[] items)
    {
        if (items == null)
            return;
        m_EquipTreasureList = m_TreasureList.FindAll(item => item.EquipedSlotNumber > 0);
    }

    /// <summary>
    /// Replaces the whole list for the type rather than merging. Entries flagged deleted are
    /// skipped, and any type other than Character, Treasure or Material goes to the consumable
    /// list.
    /// </summary>
    public void SyncUserItem(CustomNetwork.ServerItemInfo[] items, ItemTableMgr.ItemInfo_ItemType type)
    {
        if (items == null)
            return;
        if (type == ItemTableMgr.ItemInfo_ItemType.Character)
            m_CharacterList.Clear();
        else if (type == ItemTableMgr.ItemInfo_ItemType.Treasure)
            m_TreasureList.Clear();
        else
            ListOfType(type).Clear();
        foreach (CustomNetwork.ServerItemInfo info in items)
        {
            if (info.IsDeleted != 0)
                continue;
            UserItem item;
            if (type == ItemTableMgr.ItemInfo_ItemType.Character)
            {
                // The parameterless constructor is used, so the skill list holds only the skills
                // the server sent and nothing seeded from the table.
                UserCharacterItem character = new UserCharacterItem { Exp = info.Exp, NumberBreakLimit = info.NumberBreakLimit };
                if (info.Skill != null)
                    foreach (CustomNetwork.ItemSkill skill in info.Skill)
                        character.CharacterSkillList.Add(new UserItemSkill { UID = skill.UID, AbilityId = skill.AbilityId, EnhanceLevel = skill.EnhanceLevel });
                m_CharacterList.Add(character);
                item = character;
            }
            else if (type == ItemTableMgr.ItemInfo_ItemType.Treasure)
            {
                UserTreasureItem treasure = new UserTreasureItem { EquipedSlotNumber = info.EquipedSlotNumber };
                m_TreasureList.Add(treasure);
                item = treasure;
            }
            else
            {
                item = new UserItem();
                ListOfType(type).Add(item);
            }
            // These shared fields are set after the entry is already in its list; the object is
            // the same one, so the list sees them.
            item.ItemType = type;
            item.UID = info.UID;
            item.ItemId = info.ItemId;
            item.Number = info.Number;
            item.EnhanceLevel = info.EnhanceLevel;
            item.IsEvolve = info.IsEvolve;
        }
    }

    /// <summary>
    /// Materials arrive without UIDs and are matched by ItemId only.
    /// </summary>
    public void SyncUserItem(CustomNetwork.MaterialInfo[] items, ItemTableMgr.ItemInfo_ItemType type)
    {
        if (items == null)
            return;
        List<UserItem> list = ListOfType(type);
        list.Clear();
        foreach (CustomNetwork.MaterialInfo info in items)
            list.Add(new UserItem(type, info.ItemId, info.Number));
    }

    /// <summary>
    /// Consumables keep the server's UID, which GetUserConsumableInfo and RemoveItem match on.
    /// </summary>
    public void SyncUserItem(CustomNetwork.ConsumableItemInfo[] items, ItemTableMgr.ItemInfo_ItemType type)
    {
        if (items == null)
            return;
        List<UserItem> list = ListOfType(type);
        list.Clear();
        foreach (CustomNetwork.ConsumableItemInfo info in items)
            list.Add(new UserItem(type, info.ItemId, info.Number) { UID = info.UID });
    }

    /// <summary>
    /// Any type other than Material maps to the consumable list.
    /// </summary>
    List<UserItem> ListOfType(ItemTableMgr.ItemInfo_ItemType type)
    {
        return type == ItemTableMgr.ItemInfo_ItemType.Material ? m_MaterialList : m_ConsumableList;
    }

    /// <summary>
    /// Returns two parallel comma lists, item ids then UIDs: items (101, UID 5) and (102, UID 9)
    /// give {"101,102", "5,9"}, and an empty list gives two empty strings.
    /// </summary>
    public string[] ConvertItemIdToStringList(List<UserItem> items)
    {
        return new string[] { string.Join(",", items.Select(item => item.ItemId)), string.Join(",", items.Select(item => item.UID)) };
    }

    public string ConvertEquipTreasureIdToString(List<UserTreasureItem> treasures)
    {
        return string.Join(",", treasures.Select(item => item.ItemId));
    }

    static long NewUID<T>(List<T> list) where T : UserItem
    {
        return list.Count == 0 ? 1 : list.Max(item => item.UID) + 1;
    }

    /// <summary>
    /// Upserts by UID; if the incoming array repeats a UID, the later entry replaces the earlier
    /// one.
    /// </summary>
    static void SyncByUID<T>(List<T> list, T[] items) where T : UserItem
    {
        foreach (T item in items)
        {
            int index = list.FindIndex(have => have.UID == item.UID);
            if (index == -1)
                list.Add(item);
            else
                list[index] = item;
        }
    }

    static void SyncByItemId(List<UserItem> list, UserItem[] items)
    {
        foreach (UserItem item in items)
        {
            int index = list.FindIndex(have => have.ItemId == item.ItemId);
            if (index == -1)
                list.Add(item);
            else
                list[index] = item;
        }
    }
    #endregion

    #region Quests
    /// <summary>
    /// An existing quest is returned with its progress intact; a new one starts at the table's
    /// StartCumulativeValue. Unlike the overload below, it does not register with UserBehaviorMgr.
    /// </summary>
    public UserQuest AddQuest(QuestInfo info)
    {
        UserQuest quest = GetQuestData(info.Id);
        if (quest == null)
        {
            quest = new UserQuest { QuestId = info.Id, Value = info.StartCumulativeValue };
            m_QuestList.Add(quest);
        }
        return quest;
    }

    /// <summary>
    /// Upserts by QuestId and then registers the quest with UserBehaviorMgr, which happens on every
    /// call, including for server lists.
    /// </summary>
    public void AddQuest(UserQuest quest)
    {
        int index = m_QuestList.FindIndex(item => item.QuestId == quest.QuestId);
        if (index == -1)
            m_QuestList.Add(quest);
        else
            m_QuestList[index] = quest;
        UserBehaviorMgr.instance.SetUserBehaviorData(quest);
    }

    public void AddQuest(CustomNetwork.Questinfo[] quests)
    {
        if (quests == null)
            return;
        foreach (CustomNetwork.Questinfo info in quests)
            AddQuest(new UserQuest { QuestId = info.questid, Value = info.value, IsTakeReward = info.istakereward });
    }

    /// <summary>
    /// The list object itself is stored. Ids missing from the quest table stay in today's list but
    /// get no quest entry.
    /// </summary>
    public void SetTodayDailyQuest(List<int> questIds)
    {
        m_TodayDailyQuest = questIds;
        foreach (int id in questIds)
        {
            QuestInfo info = QuestTableMgr.instance.GetQuestInfo(id);
            if (info != null)
                AddQuest(info);
        }
    }

    public UserQuest GetQuestData(int questId) { return m_QuestList.Find(item => item.QuestId == questId); }

    /// <summary>
    /// Keeps quests whose table type is among the given types; RandomDaily quests count only if
    /// they are in today's list, and quests missing from the table are dropped.
    /// </summary>
    List<UserQuest> GetQuestList(params QuestTableMgr.Quest_Type[] types)
    {
        return m_QuestList.FindAll(quest =>
        {
            QuestInfo info = QuestTableMgr.instance.GetQuestInfo(quest.QuestId);
            return info != null && Array.IndexOf(types, info.Type) != -1
                && (info.Type != QuestTableMgr.Quest_Type.RandomDaily || m_TodayDailyQuest.Contains(quest.QuestId));
        });
    }

    public List<UserQuest> GetUserDailyQuestList() { return GetQuestList(QuestTableMgr.Quest_Type.FixedDaily, QuestTableMgr.Quest_Type.RandomDaily); }
    public List<UserQuest> GetUserWeeklyQuestList() { return GetQuestList(QuestTableMgr.Quest_Type.Weekly); }
    public List<UserQuest> GetUserNormalQuestList() { return GetQuestList(QuestTableMgr.Quest_Type.Normal); }
    public List<UserQuest> GetUserTutorialQuestList() { return GetQuestList(QuestTableMgr.Quest_Type.Tutorial); }

    /// <summary>
    /// QuestType.MAX and any value not listed here give an empty list.
    /// </summary>
    public List<UserQuest> GetUserQuestListByType(QuestType type)
    {
        switch (type)
        {
            case QuestType.Daily: return GetUserDailyQuestList();
            case QuestType.Weekly: return GetUserWeeklyQuestList();
            case QuestType.Normal: return GetUserNormalQuestList();
            case QuestType.Tutorial: return GetUserTutorialQuestList();
            case QuestType.Guide: return GetQuestList(QuestTableMgr.Quest_Type.Guide);
            case QuestType.FaceBookLogin: return GetQuestList(QuestTableMgr.Quest_Type.FaceBookLogin);
        }
        return new List<UserQuest>();
    }

    /// <summary>
    /// Follows the table's order for the episode and keeps only Normal quests the player already
    /// has an entry for.
    /// </summary>
    public List<UserQuest> GetUserEpisodeQuestList(int episodeId)
    {
        List<UserQuest> list = new List<UserQuest>();
        foreach (QuestInfo info in QuestTableMgr.instance.GetQuestListByEpisode(episodeId))
        {
            UserQuest quest = GetQuestData(info.Id);
            if (quest != null && info.Type == QuestTableMgr.Quest_Type.Normal)
                list.Add(quest);
        }
        return list;
    }

    /// <summary>
    /// A quest counts as cleared when its own reward was taken, or when any quest event wrapping
    /// that quest id has its reward taken.
    /// </summary>
    public bool IsClearQuest(int questId)
    {
        UserQuest quest = GetQuestData(questId);
        if (quest != null && quest.IsTakeReward == (int)TakeRewardStatus.TakeReward)
            return true;
        return m_QuestEventList.Exists(item => item.eventinfo != null && item.eventinfo.QuestId == questId && item.IsTakeReward == (int)TakeRewardStatus.TakeReward);
    }

    /// <summary>
    /// True once progress reaches the target and the reward is still untaken; Value 10 against
    /// Postcondition.Value 10 qualifies.
    /// </summary>
    public bool IsCompleteAbleQuest(int questId)
    {
        UserQuest quest = GetQuestData(questId);
        QuestInfo info = QuestTableMgr.instance.GetQuestInfo(questId);
        return quest != null && info != null && quest.IsTakeReward != (int)TakeRewardStatus.TakeReward && quest.Value >= info.Postcondition.Value;
    }

    /// <summary>
    /// Only daily, weekly and normal quests are checked, and a quest counts only if its open limits
    /// also pass; tutorial, guide and Facebook-login quests are not looked at.
    /// </summary>
    public bool CheckSuccessQuest()
    {
        List<UserQuest> quests = GetUserDailyQuestList();
        quests.AddRange(GetUserWeeklyQuestList());
        quests.AddRange(GetUserNormalQuestList());
        return quests.Exists(quest => IsCompleteAbleQuest(quest.QuestId) && CheckOpenLimit(quest.QuestId));
    }

    public bool IsClearFirstFaceBookLogin()
    {
        return GetUserQuestListByType(QuestType.FaceBookLogin).Exists(quest => quest.IsTakeReward == (int)TakeRewardStatus.TakeReward);
    }

    /// <summary>
    /// All limits must pass: a Level limit compares PlayerLevel with its first value, and a QuestId
    /// limit needs every listed quest cleared. Other limit types are ignored, and a quest missing
    /// from the table is never open.
    /// </summary>
    public bool CheckOpenLimit(int questId)
    {
        QuestInfo info = QuestTableMgr.instance.GetQuestInfo(questId);
        if (info == null)
            return false;
        foreach (OpenLimitInfo limit in info.ListOpenLimit)
        {
            if (limit.Type == QuestTableMgr.OpenLimitType.Level && limit.Value.Length > 0 && PlayerLevel < limit.Value[0])
                return false;
            if (limit.Type == QuestTableMgr.OpenLimitType.QuestId && Array.Exists(limit.Value, id => !IsClearQuest(id)))
                return false;
        }
        return true;
    }

    /// <summary>
    /// An item id of 0 on the behavior matches any item, and StageOpen behaviors also need the
    /// lobby-icon popup name to equal name. Event behaviors check only the event's reward state;
    /// other behaviors need an owned quest that is uncleared and open.
    /// </summary>
    public bool CheckUpdateQuest(UserBehavior behavior, int itemId, long number, bool inGame, string name = "")
    {
        if (behavior.m_ItemId != 0 && behavior.m_ItemId != itemId)
            return false;
        if (behavior.m_BehaviorType == QuestTableMgr.PostconditionType.StageOpen && QuestTableMgr.instance.GetQuestInfo(behavior.m_QuestId)?.LinkedPopup_LobbyIcon != name)
            return false;
        if (behavior.m_bEvent)
        {
            UserQuestEvent questEvent = GetUserQuestEvent(behavior.m_eventUID);
            return questEvent != null && questEvent.IsTakeReward != (int)TakeRewardStatus.TakeReward;
        }
        return GetQuestData(behavior.m_QuestId) != null && !IsClearQuest(behavior.m_QuestId) && CheckOpenLimit(behavior.m_QuestId);
    }

    /// <summary>
    /// Replaces the event definitions, then relinks every existing user event by its stored event
    /// UID. This way the result does not depend on whether this runs before or after
    /// AddQuestEvents.
    /// </summary>
    public void AddQuestEventInfos(CustomNetwork.QuestEventInfo[] infos)
    {
        if (infos == null)
            return;
        m_EventQuestList.Clear();
        foreach (CustomNetwork.QuestEventInfo info in infos)
            m_EventQuestList[info.UID] = info;
        foreach (UserQuestEvent questEvent in m_QuestEventList)
            LinkQuestEvent(questEvent, questEvent.eventinfo == null ? 0 : questEvent.eventinfo.UID);
    }

    /// <summary>
    /// Each event gets a placeholder eventinfo that holds only its event UID, so a later
    /// AddQuestEventInfos can still find the definition to link.
    /// </summary>
    public void AddQuestEvents(CustomNetwork.QuestEventUserInfo[] events)
    {
        if (events == null)
            return;
        m_QuestEventList.Clear();
        foreach (CustomNetwork.QuestEventUserInfo info in events)
        {
            UserQuestEvent questEvent = new UserQuestEvent { UID = info.UID, Value = info.Value, IsTakeReward = info.IsTakeReward };
            questEvent.eventinfo = new CustomNetwork.QuestEventInfo { UID = info.EventUID };
            m_QuestEventList.Add(questEvent);
            LinkQuestEvent(questEvent, info.EventUID);
        }
    }

    /// <summary>
    /// An unknown event UID leaves the current eventinfo in place. Behavior tracking is registered
    /// only when the event's quest exists in the quest table.
    /// </summary>
    void LinkQuestEvent(UserQuestEvent questEvent, long eventUID)
    {
        CustomNetwork.QuestEventInfo info;
        if (!m_EventQuestList.TryGetValue(eventUID, out info))
            return;
        questEvent.eventinfo = info;
        if (QuestTableMgr.instance.GetQuestInfo(info.QuestId) != null)
            UserBehaviorMgr.instance.SetUserBehaviorData(questEvent);
    }

    public Dictionary<long, CustomNetwork.QuestEventInfo> GetEventQuestList() { return m_EventQuestList; }

    public UserQuestEvent GetUserQuestEvent(long uid) { return m_QuestEventList.Find(item => item.UID == uid); }

    /// <summary>
    /// Returns the first event whose quest has the given type, or null; when several match, the
    /// dictionary's enumeration order decides.
    /// </summary>
    public QuestInfo GetEventQuestInfo(QuestTableMgr.Quest_Type type)
    {
        foreach (CustomNetwork.QuestEventInfo info in m_EventQuestList.Values)
        {
            QuestInfo quest = QuestTableMgr.instance.GetQuestInfo(info.QuestId);
            if (quest != null && quest.Type == type)
                return quest;
        }
        return null;
    }
    #endregion

    #region Mails, notices, shops, gacha, episodes
    public List<UserMail> GetMailList() { return m_MailList; }
    public List<UserMail> GetGachaMailList() { return m_GachaMailList; }

    /// <summary>
    /// The normal mailbox is searched before the gacha mailbox.
    /// </summary>
    public UserMail GetMailInfo(long uid)
    {
        return m_MailList.Find(mail => mail.UID == uid) ?? m_GachaMailList.Find(mail => mail.UID == uid);
    }

    public void AddMail(UserMail mail) { AddMail(m_MailList, mail); }
    public void AddGachaMail(UserMail mail) { AddMail(m_GachaMailList, mail); }
    /// <summary>
    /// These overloads replace the whole mailbox, and null gives an empty one.
    /// </summary>
    public void AddMail(CustomNetwork.MailInfo[] mails) { m_MailList = ToMails(mails); }
    public void AddGachaMail(CustomNetwork.MailInfo[] mails) { m_GachaMailList = ToMails(mails); }

    /// <summary>
    /// A new UID is one past the largest UID across both mailboxes, so local mails never share a
    /// UID between them: normal UIDs {4} and gacha UIDs {9} give 10. The mail is then upserted by
    /// UID into the chosen list.
    /// </summary>
    void AddMail(List<UserMail> list, UserMail mail)
    {
        if (mail.UID == 0)
            mail.UID = m_MailList.Concat(m_GachaMailList).Select(item => item.UID).DefaultIfEmpty(0).Max() + 1;
        int index = list.FindIndex(item => item.UID == mail.UID);
        if (index == -1)
            list.Add(mail);
        else
            list[index] = mail;
    }

    static List<UserMail> ToMails(CustomNetwork.MailInfo[] mails)
    {
        return mails == null ? new List<UserMail>() : mails.Select(mail => new UserMail(mail)).ToList();
    }

    /// <summary>
    /// Matches by reference in both mailboxes and builds new lists, so lists fetched before the
    /// call still hold the mail.
    /// </summary>
    public void RemoveMail(UserMail mail)
    {
        m_MailList = m_MailList.FindAll(item => item != mail);
        m_GachaMailList = m_GachaMailList.FindAll(item => item != mail);
    }

    public List<UserImageNotice> GetImageNoticeList() { return m_ImageNoticeList; }

    /// <summary>
    /// Replaces the notice list; null gives an empty one.
    /// </summary>
    public void SyncToImageNotice(CustomNetwork.ImageNotice[] notices)
    {
        m_ImageNoticeList = new List<UserImageNotice>();
        if (notices != null)
            foreach (CustomNetwork.ImageNotice notice in notices)
                m_ImageNoticeList.Add(new UserImageNotice { UID = notice.UID, ImageURL = notice.ImageURL, LinkURL = notice.LinkURL });
    }

    public List<UserMedalShop> GetUserMedalShopList() { return m_MedalShopList; }

    /// <summary>
    /// The two strings are parallel lists, and a missing availability value becomes 0: ids "3,4,5"
    /// with availability "1,0" give (3,1), (4,0), (5,0).
    /// </summary>
    public void AddMedalShops(CustomNetwork.MedalShopItemData data)
    {
        int[] ids = TangentFramework.Utils.ConvertToIntList(data.shopitemid);
        int[] available = TangentFramework.Utils.ConvertToIntList(data.itemAvailable);
        m_MedalShopList = new List<UserMedalShop>();
        for (int i = 0; i < ids.Length; i++)
            m_MedalShopList.Add(new UserMedalShop { MedalshopId = ids[i], ItemAvailable = i < available.Length ? available[i] : 0 });
    }

    public void SyncToFirstPurchase(CustomNetwork.MarketOrder[] orders)
    {
        if (orders != null)
            foreach (CustomNetwork.MarketOrder order in orders)
                InAppPurchaseTableMgr.instance.UpdateInAppPurchaseListItem(order.Id, order.FirstPurchaseBonus);
    }

    /// <summary>
    /// Both getters return the same dictionary.
    /// </summary>
    public Dictionary<int, DateTime> GetFreeGachaList() { return m_FreeGachaList; }
    public Dictionary<int, DateTime> GetFreeGachaCoolTimeList() { return m_FreeGachaList; }
    public void SetFreeGacha(int gachaId, DateTime time) { m_FreeGachaList[gachaId] = time; }

    /// <summary>
    /// DateTime.MinValue stands for a gacha with no recorded time.
    /// </summary>
    public DateTime GetFreeGachaCoolTime(int gachaId)
    {
        DateTime time;
        return m_FreeGachaList.TryGetValue(gachaId, out time) ? time : DateTime.MinValue;
    }

    /// <summary>
    /// Adds or overwrites entries; gachas missing from the server list keep their old times.
    /// </summary>
    public void SyncToFreeGacha(CustomNetwork.GachaData[] gachas)
    {
        if (gachas != null)
            foreach (CustomNetwork.GachaData gacha in gachas)
                SetFreeGacha(gacha.GachaId, gacha.CreateTime);
    }

    public EpisodeBestScore GetMyEpisodeDistance(int episodeId)
    {
        EpisodeBestScore score;
        return m_EpisodeBestScore.TryGetValue(episodeId, out score) ? score : null;
    }

    public long GetMyEpisode_BestScore(int episodeId)
    {
        EpisodeBestScore score = GetMyEpisodeDistance(episodeId);
        return score == null ? 0 : score.BestScore;
    }

    /// <summary>
    /// Replaces the entry with a new object that carries over the old BestScore; a new episode
    /// starts at 0.
    /// </summary>
    public void SetMyEpisodeDistance(int episodeId, int longestDistance, int lastDistance)
    {
        EpisodeBestScore old = GetMyEpisodeDistance(episodeId);
        m_EpisodeBestScore[episodeId] = new EpisodeBestScore { EpisodeId = episodeId, BestScore = old == null ? 0 : old.BestScore, LongestDistance = longestDistance, LastDistance = lastDistance };
    }

    public void SyncToEpisodeDistance(CustomNetwork.EpisodeBestScoreInfo[] scores)
    {
        if (scores != null)
            foreach (CustomNetwork.EpisodeBestScoreInfo info in scores)
                SetMyEpisodeDistance(info.EpisodeId, info.LongestDistance, info.LastDistance);
    }

    /// <summary>
    /// The entry is created first so the indexer below cannot miss. BestScore arrives as a string,
    /// and one that does not parse as a long is stored as 0.
    /// </summary>
    public void SyncToEpisodeBestScore(CustomNetwork.EpisodeBestScoreInfo[] scores)
    {
        if (scores == null)
            return;
        foreach (CustomNetwork.EpisodeBestScoreInfo info in scores)
        {
            if (GetMyEpisodeDistance(info.EpisodeId) == null)
                SetMyEpisodeDistance(info.EpisodeId, 0, 0);
            long best;
            m_EpisodeBestScore[info.EpisodeId].BestScore = long.TryParse(info.BestScore, out best) ? best : 0;
        }
    }
    #endregion

    #region Friends and rankings
    public List<UserFriend> GetGameFriendList() { return m_GameFriendList; }
    public List<UserFriend> GetPlatformFriendList() { return m_PlatformFriendList; }
    public List<UserFriend> GetRecommendFriendList() { return m_RecommendFriendList; }
    public List<UserFriend> GetWaitingFriendList() { return m_WaitingFriendList; }
    public List<UserFriend> GetFriendRankList() { return m_FriendRankList; }
    public List<UserFriend> GetTotalRankList() { return m_TotalRankList; }

    /// <summary>
    /// A new list with game friends first, then platform friends; the same person can appear twice
    /// unless RemoveRepeatedFriends has run.
    /// </summary>
    public List<UserFriend> GetAllFriendList()
    {
        List<UserFriend> list = new List<UserFriend>(m_GameFriendList);
        list.AddRange(m_PlatformFriendList);
        return list;
    }

    public UserFriend GetFriendMyRank() { return m_FriendRankList.Find(item => item.UserId == m_UserId); }

    /// <summary>
    /// Each of these replaces its list wholesale; null gives an empty list.
    /// </summary>
    public void AddGameFriends(CustomNetwork.FriendInfo[] friends) { m_GameFriendList = ToFriends(friends); }
    public void AddPlatformFriends(CustomNetwork.FriendInfo[] friends) { m_PlatformFriendList = ToFriends(friends); }
    public void AddRecommendFriendList(CustomNetwork.FriendInfo[] friends) { m_RecommendFriendList = ToFriends(friends); }
    public void AddWaitingFriends(CustomNetwork.FriendInfo[] friends) { m_WaitingFriendList = ToFriends(friends); }
    public void AddFriendRanks(CustomNetwork.FriendInfo[] friends) { m_FriendRankList = ToFriends(friends); }
    public void AddTotalRanks(CustomNetwork.FriendInfo[] friends) { m_TotalRankList = ToFriends(friends); }

    static List<UserFriend> ToFriends(CustomNetwork.FriendInfo[] friends)
    {
        return friends == null ? new List<UserFriend>() : friends.Select(friend => new UserFriend(friend)).ToList();
    }

    /// <summary>
    /// Ids on both sides use friend_userId when it is positive and otherwise UserId. Every matching
    /// friend in both lists gets the new send time, and a null array changes nothing.
    /// </summary>
    public void UpdatePlatformFriendSocialPoint(CustomNetwork.FriendInfo[] sent)
    {
        if (sent == null)
            return;
        foreach (CustomNetwork.FriendInfo info in sent)
            foreach (UserFriend friend in GetAllFriendList())
                if (FriendId(friend) == (info.friend_userId > 0 ? info.friend_userId : info.UserId))
                    friend.SendGiftTime = info.sendgifttime;
    }

    /// <summary>
    /// HashSet.Add returns false for an id it has already seen, so a platform friend is dropped
    /// when its id is among the game friends or appeared earlier in the platform list. Entries with
    /// an empty PlatformId are always kept.
    /// </summary>
    public void RemoveRepeatedFriends()
    {
        HashSet<string> seen = new HashSet<string>(m_GameFriendList.Select(friend => friend.PlatformId));
        m_PlatformFriendList = m_PlatformFriendList.FindAll(friend => string.IsNullOrEmpty(friend.PlatformId) || seen.Add(friend.PlatformId));
    }

    /// <summary>
    /// Prefers the friend's own user id when it is positive and falls back to UserId.
    /// </summary>
    static long FriendId(UserFriend friend) { return friend.Friend_UserId > 0 ? friend.Friend_UserId : friend.UserId; }

    public string ConvertFriendIdToString(List<UserFriend> friends)
    {
        return friends == null ? string.Empty : string.Join(",", friends.Select(FriendId));
    }

    public string ConvertStringToPlatformId(List<UserFriend> friends)
    {
        return friends == null ? string.Empty : string.Join(",", friends.Select(friend => friend.PlatformId));
    }

    /// <summary>
    /// A Whole fetch replaces the dictionary; other fetch types merge into it by id.
    /// </summary>
    public void SyncToKakaoFriend(KakaoFriendInfo[] infos, PlatformHelper.KakaoFriendsType type)
    {
        if (type == PlatformHelper.KakaoFriendsType.Whole)
            m_KakaoFriendList.Clear();
        foreach (KakaoFriendInfo info in infos)
            m_KakaoFriendList[info.id.ToString()] = info;
        // The friends who play too become the platform friends: the server answers their game accounts.
        List<string> registered = infos.Where(info => info.app_registered).Select(info => info.id.ToString()).ToList();
        if (registered.Count > 0)
            MonoSingleton<PlayerDataMgr>.instance.SendplatformFriends(registered, (p, success) => { });
    }

    public KakaoFriendInfo GetPlatformFriendInfo(string platformId)
    {
        KakaoFriendInfo info;
        return platformId != null && m_KakaoFriendList.TryGetValue(platformId, out info) ? info : null;
    }

    public List<KakaoFriendInfo> GetNoGamePlatformFriendList()
    {
        return m_KakaoFriendList.Values.Where(info => !info.app_registered).ToList();
    }

    public bool IsAllowToSendKakaoMsg(KakaoFriendInfo info) { return info != null && info.allowed_msg; }

    public void SyncToSendedInviteFriends()
    {
    }

    /// <summary>
    /// With no platform helper, the callback is told the update failed.
    /// </summary>
    public void UpdatePlatformFriendList(Action<bool> callback, PlatformHelper.KakaoFriendsType type)
    {
        if (NativeHelperContainer.platformHelper != null)
            NativeHelperContainer.platformHelper.GetKakaoFriendList(callback, type);
        else if (callback != null)
            callback(false);
    }

    /// <summary>
    /// When there is no Facebook login, the callback gets true and the platform friend list is left
    /// unchanged.
    /// </summary>
    public void UpdateFaceBooKFriendList(Action<bool> callback)
    {
        if (NativeHelperContainer.facebookHelper == null || !NativeHelperContainer.facebookHelper.CheckFaceBookLogin())
        {
            if (callback != null)
                callback(true);
            return;
        }
        NativeHelperContainer.facebookHelper.GetFriends(result =>
        {
            // Needs no error text and a non-empty body; only then is the platform list replaced
            // with the "id"/"name" pairs from the "data" array.
            bool success = string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.RawResult);
            if (success)
            {
                List<UserFriend> friends = new List<UserFriend>();
                JsonData data = JsonMapper.ToObject(result.RawResult)["data"];
                for (int i = 0; i < data.Count; i++)
                    friends.Add(new UserFriend { PlatformId = data[i]["id"].ToString(), NickName = data[i]["name"].ToString() });
                m_PlatformFriendList = friends;
            }
            if (callback != null)
                callback(success);
        });
    }
    #endregion

    #region Stamina and effects
    /// <summary>
    /// Grants one point per full charging period since m_StaminaTime, up to the cap. With a cap of
    /// 5, a 10-minute period (600 s) and 2 stamina last counted 1500 s ago, two points are added to
    /// make 4. m_StaminaTime moves forward 1200 s to 300 s ago, so 300 s remain. At the cap the
    /// clock resets to now.
    /// </summary>
    public void checkStaminaRefillTime()
    {
        int max = ConfigTableMgr.instance.GetConfigData("RechargeableMaxStamina");
        int seconds = ConfigTableMgr.instance.GetConfigData("StaminaChargingTime") * 60;
        if (Stamina >= max || seconds <= 0)
        {
            m_StaminaTime = DateTime.Now;
            m_StaminaTimeSeconds = 0;
            return;
        }
        int refill = Math.Max(0, (int)((DateTime.Now - m_StaminaTime).TotalSeconds / seconds));
        // Going through the Stamina property raises "changeStatus" even when nothing was refilled.
        Stamina = Math.Min(max, Stamina + refill);
        m_StaminaTime = Stamina >= max ? DateTime.Now : m_StaminaTime.AddSeconds(refill * seconds);
        m_StaminaTimeSeconds = Stamina >= max ? 0 : (int)(m_StaminaTime.AddSeconds(seconds) - DateTime.Now).TotalSeconds;
    }

    public void ActiveAnimation(bool active) { m_IsAnimation = active; }

    public bool IsAnimationing() { return m_IsAnimation; }

    /// <summary>
    /// Any effect already running is stopped first, so at most one gacha effect plays at a time.
    /// </summary>
    public void GachaEffectStart(GameObject boxEffect, GameObject whiteEffect, ItemInfo info, int count, GameObject backGround, List<GameObject> effectParts, bool openResult)
    {
        StopGachaEffect();
        m_GachaEffect = StartCoroutine(GachaEffect(boxEffect, whiteEffect, info, count, backGround, effectParts, openResult));
    }

    /// <summary>
    /// Shows the background and the box for 2 s, adds the white flash for 1 s, then hides all of
    /// them and the extra parts. Only if openResult is set does it then open the result popup with
    /// the item and count.
    /// </summary>
    IEnumerator GachaEffect(GameObject boxEffect, GameObject whiteEffect, ItemInfo info, int count, GameObject backGround, List<GameObject> effectParts, bool openResult)
    {
        ActiveAnimation(true);
        if (backGround != null)
            backGround.SetActive(true);
        boxEffect.SetActive(true);
        yield return new WaitForSeconds(2f);
        whiteEffect.SetActive(true);
        yield return new WaitForSeconds(1f);
        boxEffect.SetActive(false);
        whiteEffect.SetActive(false);
        if (backGround != null)
            backGround.SetActive(false);
        if (effectParts != null)
            foreach (GameObject part in effectParts)
                part.SetActive(false);
        ActiveAnimation(false);
        m_GachaEffect = null;
        if (openResult)
            StageMgr.instance.OpenPopup("StageGachaAndUnLockResult", UTIL.Hash("Type", info, "Count", count, "ResultType", "Gacha"), new Action<string>((str) => { }), false);
    }

    /// <summary>
    /// Clears the animation flag even when no effect was running; objects the stopped effect had
    /// shown stay as they were.
    /// </summary>
    public void StopGachaEffect()
    {
        if (m_GachaEffect != null)
            StopCoroutine(m_GachaEffect);
        m_GachaEffect = null;
        ActiveAnimation(false);
    }
    #endregion

    /// <summary>
    /// Skipped when no ListenerManager instance exists, so setting money or stamina before it is up
    /// raises no event.
    /// </summary>
    void ChangeStatus()
    {
        if (ListenerManager.instance != null)
            ListenerManager.instance.SendDirectEvent("changeStatus");
    }
}

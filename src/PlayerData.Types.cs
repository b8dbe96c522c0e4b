// PlayerData's nested data classes and enums (the player's items, friends, quests, mails ...), kept apart from its state and methods.
using System;
using System.Collections.Generic;

public partial class PlayerData
{
    /// <summary>
    /// Selects the game mode; the only one this file reads or writes is CurGamemode.
    /// </summary>
    public enum Gamemode
    {
        AdventureRun,
        AdventureRunTutorial,
    }

    public enum MarketType
    {
        Google,
        Culture,
        koreaPaymentPc,
    }

    public enum PlayerPropertyType
    {
        MONEY,
        VIP_POINT,
        STAR_FOR_EPISODE,
        OPEN_EPISODE,
    }

    public enum QuestType
    {
        Normal,
        Daily,
        Weekly,
        Tutorial,
        Guide,
        FaceBookLogin,
        MAX,
    }

    /// <summary>
    /// A static class, not an enum, so PlayerData.eServerType.Distribution names the same constant
    /// as GamePath.EnumServerType.Distribution.
    /// </summary>
    public static class eServerType
    {
        public const GamePath.EnumServerType Distribution = GamePath.EnumServerType.Distribution;
    }

    /// <summary>
    /// IsTakeReward fields are compared with (int)TakeReward, which is 1; any other stored value
    /// counts as "reward not yet taken".
    /// </summary>
    public enum TakeRewardStatus
    {
        TakeReward = 1,
    }

    /// <summary>
    /// One owned item of any kind: ItemId is the table entry, UID tells apart single instances
    /// (characters, treasures, consumables), and Number is the stack count.
    /// </summary>
    public class UserItem
    {
        public ItemTableMgr.ItemInfo_ItemType ItemType;
        public long UID;
        public int ItemId;
        public int Number;
        public int EnhanceLevel;
        public int IsEvolve;

        public UserItem()
        {
        }

        public UserItem(int itemId, int number)
        {
            ItemId = itemId;
            Number = number;
        }

        /// <summary>
        /// A single instance with its own UID, so the count is fixed at 1.
        /// </summary>
        public UserItem(int itemId, long uid)
        {
            ItemId = itemId;
            UID = uid;
            Number = 1;
        }

        public UserItem(int itemId, long uid, int number)
        {
            ItemId = itemId;
            UID = uid;
            Number = number;
        }

        public UserItem(ItemTableMgr.ItemInfo_ItemType type, int itemId, int number)
        {
            ItemType = type;
            ItemId = itemId;
            Number = number;
        }
    }

    public class UserItemSkill
    {
        public long UID;
        public int AbilityId;
        public int EnhanceLevel;
    }

    /// <summary>
    /// A character entry; NumberBreakLimit is the break-limit step already reached, and the next
    /// requirement is step NumberBreakLimit + 1.
    /// </summary>
    public class UserCharacterItem : UserItem
    {
        public int Exp;
        public int NumberBreakLimit;
        public List<UserItemSkill> CharacterSkillList = new List<UserItemSkill>();

        public UserCharacterItem()
        {
        }

        /// <summary>
        /// Builds a fresh character at enhance level 1, seeding one skill per SkillLevel ability
        /// from the item table at its default level; UID and the skills' UIDs stay 0 until
        /// PlayerData.AddCharacter assigns the item's.
        /// </summary>
        public UserCharacterItem(int itemId) : base(ItemTableMgr.ItemInfo_ItemType.Character, itemId, 1)
        {
            EnhanceLevel = 1;
            foreach (ItemAbilityInfo ability in ItemTableMgr.instance.GetItemAbilityData(itemId))
                if (ability.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.SkillLevel)
                    CharacterSkillList.Add(new UserItemSkill { AbilityId = ability.ItemAbilityId, EnhanceLevel = ability.DefaultLevel });
        }
    }

    /// <summary>
    /// EquipedSlotNumber 0 means not equipped; PlayerData.SyncUserEquipTreasure sets and clears it
    /// together with the equipped list.
    /// </summary>
    public class UserTreasureItem : UserItem
    {
        public int EquipedSlotNumber;

        public UserTreasureItem()
        {
        }

        public UserTreasureItem(int itemId) : base(ItemTableMgr.ItemInfo_ItemType.Treasure, itemId, 1)
        {
        }
    }

    public class UserFriend
    {
        public long UserId;
        public long Friend_UserId;
        public string PlatformId = string.Empty;
        public string NickName = string.Empty;
        public int Rank;
        public long BestScroe;
        public int ItemId;
        public DateTime SendGiftTime;
        public bool AllowToReceiveKakaoMsg;

        public UserFriend()
        {
        }

        /// <summary>
        /// Null platform id and nickname become empty strings so string comparisons and joins need
        /// no null checks; any nonzero message flag reads as true.
        /// </summary>
        public UserFriend(CustomNetwork.FriendInfo info)
        {
            UserId = info.UserId;
            Friend_UserId = info.friend_userId;
            PlatformId = info.platformId ?? string.Empty;
            NickName = info.nickname ?? string.Empty;
            Rank = info.rank;
            BestScroe = info.bestscore;
            ItemId = info.itemid;
            SendGiftTime = info.sendgifttime;
            AllowToReceiveKakaoMsg = info.allowtoreceiveKakaoMsg != 0;
        }
    }

    /// <summary>
    /// Value is the quest's progress, compared against the quest table's Postcondition.Value;
    /// IsTakeReward 1 marks the reward as collected.
    /// </summary>
    public class UserQuest
    {
        public int QuestId;
        public long Value;
        public int IsTakeReward;
    }

    /// <summary>
    /// eventinfo may at first be a placeholder that holds only the event UID, until
    /// PlayerData.LinkQuestEvent swaps in the full event info.
    /// </summary>
    public class UserQuestEvent
    {
        public long UID;
        public CustomNetwork.QuestEventInfo eventinfo;
        public long Value;
        public int IsTakeReward;
    }

    /// <summary>
    /// ItemId and Amount copy the first gift in giftList; a mail with no gifts leaves them at 0.
    /// </summary>
    public class UserMail
    {
        public long UID;
        public int TextId;
        public string Text = string.Empty;
        public string NickName = string.Empty;
        public int ItemId;
        public int Amount;
        public double ReceiveLimit;
        public List<UserItem> giftList = new List<UserItem>();

        public UserMail()
        {
        }

        /// <summary>
        /// Gifts built here carry UID 0 and the mail's UID stays 0, so PlayerData.AddMail gives it
        /// a UID.
        /// </summary>
        public UserMail(List<ProductItem> items, string text)
        {
            Text = text;
            foreach (ProductItem item in items)
                giftList.Add(new UserItem(item.ItemId, item.Number));
            SetFirstGift();
        }

        public UserMail(CustomNetwork.MailInfo info)
        {
            UID = info.UID;
            TextId = info.TextId;
            Text = info.Text;
            NickName = info.NickName;
            ReceiveLimit = info.receivelimit;
            // A server mail with no gift list is kept as a mail with an empty giftList.
            if (info.giftList != null)
                foreach (OngoingGameData.ItemInfo item in info.giftList)
                    giftList.Add(new UserItem(item.ItemId, item.UID, item.Number));
            SetFirstGift();
        }

        /// <summary>
        /// Runs after giftList is filled; with no gifts it returns early, leaving ItemId and Amount
        /// as they were.
        /// </summary>
        void SetFirstGift()
        {
            if (giftList.Count == 0)
                return;
            ItemId = giftList[0].ItemId;
            Amount = giftList[0].Number;
        }
    }

    public class UserImageNotice
    {
        public long UID;
        public string ImageURL;
        public string LinkURL;
    }

    public class UserMedalShop
    {
        public int MedalshopId;
        public int ItemAvailable;
    }

    /// <summary>
    /// BestScore is kept separately from the two distances; PlayerData.SetMyEpisodeDistance
    /// replaces the distances but carries BestScore over.
    /// </summary>
    public class EpisodeBestScore
    {
        public int EpisodeId;
        public long BestScore;
        public int LongestDistance;
        public int LastDistance;
    }
}

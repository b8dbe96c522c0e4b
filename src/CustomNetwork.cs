/*
 * Builds a game client's server layer on top of HttpNetwork: one error handler, a set of nested
 * packet classes, and one method per server endpoint. Each request method calls SendWithParams
 * with an endpoint path, the caller's callback, a new instance of one of the nested packet
 * classes, and alternating parameter names and values. Almost every request reads
 * PlayerData.instance.m_UserId at call time and sends it as "userid", so the id must be set before
 * those calls. When a request fails, OnError shows a retry popup that can send the same packet
 * object again, unless the tutorial check handles the failure first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TangentFramework;
using DG.Tweening;
using RennoTro;

/// <summary>
/// Sends requests through HttpNetwork and shows a retry-or-quit popup when a request fails; the
/// nested classes only hold data, and each request creates a new packet, so no packet is shared
/// between calls.
/// </summary>
public class CustomNetwork : HttpNetwork
{
    /// <summary>
    /// Runs when a packet fails. It works out the message to show, lets the tutorial check take the
    /// failure first, and otherwise asks the player to retry or quit.
    /// </summary>
    protected override void OnError(HttpNetwork.Packet p)
    {
        // The base handling runs first, so anything it does with the failed packet happens before
        // the popup and before any resend from the Yes branch.
        base.OnError(p);
        WWW www = p.GetWWW();
        // The fixed text from GameDefine is the default message, and every player sees it unless
        // the check below replaces it.
        string error = GameDefine.PopupErrorTextWhenTryToConnectServer;
        if (PlayerData.instance.UserCode > 2 && www.error != null)
            error = www.error;

        // A true result means the tutorial code has handled the failure, so no popup opens and the
        // loading indicator is left as it is.
        bool result = TutorialMgr.instance.CheckTutorialServerError();
        if (!result)
        {
            // The server-layer loading indicator is turned off before the popup opens. The Yes
            // branch turns it on again when it resends.
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            // Opens a two-button popup with the chosen message. The lambda receives the pressed
            // button as a string, and only "Yes" and "No" are acted on.
            StageMgr.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", error), 
            (str) =>
            {
                // Retry path. It reuses the failed packet p itself, so the endpoint, parameters
                // and callback stay those of the original request, and no new packet is built.
                if (str == "Yes")
                {
                    // The same packet is sent again and then passed to AddPacket. This order is
                    // kept as written, followed by the indicator being shown again while the
                    // resend is in flight.
                    p.Send();
                    // Hands the resent packet back to the base class through AddPacket, the same
                    // call path used for tracked requests.
                    AddPacket(p);
                    StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
                }
                else if( str == "No" )
                {
                    // Declining the retry quits the application, so no request is left pending.
                    // Any button string other than "Yes" or "No" does nothing, and the indicator
                    // stays off.
                    Application.Quit();
                }
            });
        }
    }
    /// <summary>
    /// Overrides the base offline hook with an empty body, so this subclass takes no action when
    /// the base class calls it.
    /// </summary>
    protected override void DiffaultOfflineFunc(HttpNetwork.Packet p)
    {

    }

    #region Packet Class
    /// <summary>
    /// Reply holder for connect/init. It derives straight from HttpNetwork.Packet, so, unlike most
    /// replies, it has none of the CommonPacket currency or stamina fields.
    /// </summary>
    public class ConnectInitInfo : HttpNetwork.Packet
    {
        public int isServerWorking;
        public string webViewURL;
        public int serverType;
        public string checkingSeverMsg;
        public int availableSendErrorLog;
        public int passed_iOSVersion;
    }

    /// <summary>
    /// Base for most replies. It holds the currency, two stamina counters with their timers, medal
    /// shop time and social point, so any reply derived from it can carry updated wallet and
    /// stamina values.
    /// </summary>
    public class CommonPacket : HttpNetwork.Packet
    {
        /// <summary>
        /// Starts as the device's local DateTime.Now when the packet is constructed, so until a
        /// reply sets it, the value is client time and not server time.
        /// </summary>
        public DateTime ServerDateTime = DateTime.Now;
        public long coin;
        public long cash;
        public int Stamina;
        /// <summary>
        /// Each stamina counter has its timer twice, once as a string and once as whole seconds;
        /// the second stamina set below follows the same pattern.
        /// </summary>
        public string StaminaTime;
        public int StaminaTimeSeconds;

        /// <summary>
        /// Second stamina counter with its own string and seconds timers, kept apart from the first
        /// set.
        /// </summary>
        public int Stamina2;
        public string Stamina2Time;
        public int Stamina2TimeSeconds;
        public int MedalShopTime;
        public int socialpoint;

        /// <summary>
        /// The success flag is an int here, while FriendList and BuyItemInfo carry bool flags of
        /// their own.
        /// </summary>
        public int isSucceeded;
    }

    /// <summary>
    /// Login reply. It inherits CommonPacket, so one login fills wallet and stamina along with
    /// profile, inventories, quest lists, events, notices, account and market data.
    /// </summary>
    public class LoginInfo : CommonPacket
    {
        public int userid;
        public int usercode;
        public long bestscore;
        public int curcharacterid;
        public string nickname;
        public int playerlevel;
        public int playerexp;
        public int characterid;
        /// <summary>
        /// Relay character as an int. A separate string field RelayCharacterId appears further
        /// down, and the two names differ only in case.
        /// </summary>
        public int relaycharacterId;
        public int ExtendNumberOfTreasureInven;
        public int treasureinvennumber;
        public int treasureslotnumber;
        public string dailyquestids;
        /// <summary>
        /// Characters and treasures share the ServerItemInfo shape; materials and consumables use
        /// their own smaller item classes.
        /// </summary>
        public ServerItemInfo[] characterlist;
        public ServerItemInfo[] treasurelist;
        public MaterialInfo[] materiallist;
        public ConsumableItemInfo[] consumableItemList;
        /// <summary>
        /// Quest progress is split into normal, weekly and daily lists of the same Questinfo shape,
        /// plus event quests. QUESTINFO repeats the same four lists.
        /// </summary>
        public Questinfo[] normallist;
        public Questinfo[] weeklyllist;
        public Questinfo[] dailyllist;
        public QuestEventUserInfo[] eventquestlist;
        public ImageNotice[] imagenotice;
        public string pushid;
        public string iap_payload;
        public int randombooster;
        public int rankingreward;
        /// <summary>
        /// A DateTime value, unlike the stamina timers, which come as a string plus seconds.
        /// </summary>
        public DateTime friendgiftrefreshtime;
        public AttendanceRewawrdInfo[] attendancerewards;
        public GachaData[] freegachalist;
        public int numchangenickname;
        public PlatformAccountInfo platformAccount;
        public string mainplatformid;
        public int allowtoreceivekakaomsg;
        /// <summary>
        /// Delayed-action state: an executed flag and the time it is scheduled for.
        /// PlayerDelayQueue, the UserSecession reply, carries the same object.
        /// </summary>
        public PlayerDelayQueueInfo userdelayqueue;
        public int totalsendcount;
        public MarketOrder[] marketorder;
        public string RelayCharacterId;

        public GameEventInfo[] gameEventInfo;
        public QuestEventInfo[] questEventInfo;

        public EpisodeBestScoreInfo[] myepisodebestscore;
    }

    /// <summary>
    /// Pairs an int executed flag with an execution time. It is not a packet itself and only
    /// appears inside LoginInfo and PlayerDelayQueue.
    /// </summary>
    public class PlayerDelayQueueInfo
    {
        public int wasexcuted;
        public DateTime executiondatetime;
    }

    /// <summary>
    /// Reply type for user/UserSecession. Beyond the common fields it carries only the delay-queue
    /// state.
    /// </summary>
    public class PlayerDelayQueue : CommonPacket
    {
        public PlayerDelayQueueInfo userdelayqueue;
    }

    /// <summary>
    /// Game event entry with an id, comment, document id, row name and link. Value_Json holds
    /// item-id and value pairs as EventValue entries.
    /// </summary>
    public class GameEventInfo
    {
        public int UID;
        public string Comment;
        public int DocsId;
        public string RowName;
        public string LinkURL;
        public EventValue[] Value_Json;
    }

    public class EventValue
    {
        public int ItemId;
        public int Value;
    }

    /// <summary>
    /// One owned character or treasure. UID is a long instance id, while ItemId is an int
    /// definition id, so two copies of the same item share ItemId but not UID.
    /// </summary>
    public class ServerItemInfo
    {
        /// <summary>
        /// Instance id as a long. ChoiceCharacter, PutOnTreasure and the other per-item requests
        /// take a long UID of this same type.
        /// </summary>
        public long UID;
        public int ItemId;
        public int Exp;
        public int EnhanceLevel;
        public int IsEvolve;
        public int IsDeleted;
        public int EquipedSlotNumber;
        public int NumberBreakLimit;
        public int Number;
        public DateTime CreateDate;
        public DateTime SellDate;
        public ItemSkill[] Skill; // 상급 아이템 취급 (스킬 효과 있는 아이템)
    }

    public class ConsumableItemInfo
    {
        public long UID;
        public int ItemId;
        public int Number;
    }

    /// <summary>
    /// One skill on an item instance. User_Treasure_UID is a long like ServerItemInfo.UID, and
    /// EnhanceLevel and IsEvolve appear here as well as on the item.
    /// </summary>
    public class ItemSkill
    {
        public long UID;
        public long User_Treasure_UID;
        public int AbilityId;
        public int EnhanceLevel;
        public int IsEvolve;
        public int Value;
        public DateTime CreateDate;
    }

    /// <summary>
    /// Generic item-list reply, reused by the character list, break limit, evolve, treasure list,
    /// sell, put on, take off and treasure evolve requests.
    /// </summary>
    public class ITEMLIST : CommonPacket
    {
        public ServerItemInfo[] list;
    }

    public class ChoiceCharacterInfo : CommonPacket
    {
        public long characteruid;
        public string relaycharacterids;
    }

    public class Questinfo
    {
        public int questid;
        public int value;
        public int istakereward;
    }

    /// <summary>
    /// Upload entry for quest progress. Its value is a long, while the Questinfo reply entries
    /// store value as an int.
    /// </summary>
    public class UpdateQuestinfo
    {
        public string questtype; //노멀 데일리..
        public int questid;
        public long value;
    }

    /// <summary>
    /// Quest reply reused by GetQuestList, UpdateQuest, CompleteQuest, UpdateEventQuest and
    /// CompleteEventQuest. It includes player level and experience, so completing a quest can
    /// update them.
    /// </summary>
    public class QUESTINFO : CommonPacket
    {
        public Questinfo[] normallist;
        public Questinfo[] weeklyllist;
        public Questinfo[] dailyllist;
        public QuestEventUserInfo[] eventquestlist;

        public int playerlevel;
        public int playerexp;
        public int complaterefresh;
        public string dailyquestids;
    }

    /// <summary>
    /// Upload entry for event quest progress, identified by a long EventUID.
    /// </summary>
    public class UpdateQuestEventInfo
    {
        public long EventUID;
        public long Value;
    }

    public class QuestEventInfo
    {
        public long UID;
        public string Comment;
        public int QuestId;
        public string LinkURL;
    }

    public class QuestEventUserInfo
    {
        public long UID;
        public long EventUID;
        public int Value;
        public int IsTakeReward;
    }

    /// <summary>
    /// One mail entry. Gifts use OngoingGameData.ItemInfo, the same type the game start and result
    /// requests send, and receivelimit is an int.
    /// </summary>
    public class MailInfo
    {
        public long UID;
        public long Send_UserId;
        public int TextId;
        public string Text;
        public string NickName;
        public OngoingGameData.ItemInfo[] giftList;
        public DateTime CreateDate;
        public int receivelimit;
    }

    /// <summary>
    /// Mail reply for listing, receiving one mail and receiving all. getitemlist is a single
    /// ExtractGetItemInfo, not an array.
    /// </summary>
    public class MailList : CommonPacket
    {
        public MailInfo[] maillist;
        public MailInfo[] gachamaillist;
        public ExtractGetItemInfo getitemlist;
        public int playerlevel;
        public int playerexp;
    }

    public class FriendInfo
    {
        public long UserId;
        public long friend_userId;
        public DateTime createdate;
        public int status;
        public string platformId;
        public string nickname;
        public int playerlevel;
        public DateTime logindate;
        public int rank;
        public long bestscore;
        public int itemid;
        public int friendcount_Of_Friend;
        public DateTime sendgifttime;
        public int allowtoreceiveKakaoMsg;
        public string run_character;
    }

    public class InviteFriendInfo
    {
        public string ToUserPlatformId;
        public DateTime SendTime;
    }

    public class InviteFriendRewardInfo
    {
        public int Number;
        public int RewardItemId;
        public int RewardItemNumber;
    }

    /// <summary>
    /// Friend reply reused by list, delete, social point and invite requests. issuccess is a bool,
    /// separate from the inherited int isSucceeded.
    /// </summary>
    public class FriendList : CommonPacket
    {
        public FriendInfo[] friendlist;
        public FriendInfo[] sendsocialpointfriendlist;
        public bool issuccess;
        public int sendfriendcount;
    }

    public class PlatformFriendList : CommonPacket
    {
        public FriendInfo[] platformfriendlist;
    }

    public class RecommendFriendRefresh : CommonPacket
    {
        public FriendInfo [] recommendfriends;
    }

    /// <summary>
    /// Reply for the recommend list, accept and deny requests. sucCnt and failCnt are plain int
    /// counters.
    /// </summary>
    public class RecommendFriendList : CommonPacket
    {
        public FriendInfo[] waitingfriends;
        public FriendInfo[] recommendfriends;
        public int sucCnt;
        public int failCnt;
    }

    public class MaterialInfo
    {
        public int ItemId;
        public int Number;
    }

    public class MaterialList : CommonPacket
    {
        public MaterialInfo[] materiallist;
    }

    public class CouponReward : CommonPacket
    {
        public MaterialInfo[] rewarditemlist;
    }

    public class ConsumableItemList : CommonPacket
    {
        public ConsumableItemInfo[] consumableItemList;
    }

    public class GAMESTART : CommonPacket
    {
        public int PlayCode;
        public string DateNameOfDB;
    }

    /// <summary>
    /// Game result reply. It carries level and experience, reward boxes, refreshed consumable,
    /// treasure and material lists, and a platform friend rank list.
    /// </summary>
    public class GAMERESULT : CommonPacket
    {
        public int playerlevel;
        public int playerexp;
        public int randombooster;
        public ExtractGetItemInfo[] getrewardrandomboxs;
        public ConsumableItemInfo[] consumableItemList;
        public ServerItemInfo[] treasurelist;
        public MaterialInfo[] materiallist;        
        public FriendInfo[] platformfriendranklist;
    }

    public class ExtendInven : CommonPacket
    {
        public int ExtendInvenNumber;
        public int InvenNumber;

        public int TreasureSlotNumber;
    }

    /// <summary>
    /// Gacha or extraction result. GachaId, ItemId and Count are strings, while ChangeItem is an
    /// int.
    /// </summary>
    public class ExtractGetItemInfo
    {
        public string GachaId;
        public string ItemId;
        public string Count;

        public int ChangeItem;
    }

    /// <summary>
    /// The explicit constructor is empty and matches the default, so instances start with null
    /// arrays and the CommonPacket defaults.
    /// </summary>
    public class CharacterDataInfo : CommonPacket
    {
        public ServerItemInfo[] list;
        public MaterialInfo[] materiallist;
        public CharacterDataInfo()
        {
        }
    }

    /// <summary>
    /// Reply for both Extract and Gacha: one result entry, refreshed treasure and material lists,
    /// and a gacha creation time.
    /// </summary>
    public class ExtractTreasureData : CommonPacket
    {
        public ExtractGetItemInfo getitemlist;
        public ServerItemInfo[] treasurelist;
        public MaterialInfo[] materiallist;
        public DateTime GachaCreateTime;
    }

    public class UpgradeTreasure : CommonPacket
    {
        public int isGreatSuccess;
        public ServerItemInfo[] list;
    }

    public class ImageNotice
    {
        public long UID;
        public string ImageURL;
        public string LinkURL;
    }

    /// <summary>
    /// Lobby reply. friendRequest and mailRequest are bools, unlike the int flags used elsewhere in
    /// these packets.
    /// </summary>
    public class LobbyInfo : CommonPacket
    {
        public ImageNotice[] imagenotice;
        public GachaData[] freegachalist;
        public int playerlevel;
        public int playerexp;
        public int rankingreward;
        public GameEventInfo[] gameEventInfo;
        public QuestEventInfo[] questEventInfo;

        public bool friendRequest;
        public bool mailRequest;
    }

    public class UseCharacterExpItemInfo : CommonPacket
    {
        public ServerItemInfo[] list;
        public ConsumableItemInfo[] consumableItemList;
    }

    public class GachaData
    {
        public int GachaId;
        public DateTime CreateTime;
    }

    public class BuyShopInfo : CommonPacket
    {
        public ConsumableItemInfo[] consumableItemList;
    }

    public class BuyItemInfo : CommonPacket
    {
        public bool randomItem;
        public int ranodItemId;
        public ConsumableItemInfo[] consumableitemlist;
    }

    /// <summary>
    /// Ranking list reply. my_rank is a MyRankData, which itself derives from CommonPacket, so it
    /// carries its own copy of the common fields.
    /// </summary>
    public class RankData : CommonPacket
    {
        public FriendInfo[] ranklist;
        public MyRankData my_rank;
        public string rankreward;
        public int refreshtime;
    }

    /// <summary>
    /// Used both nested in RankData and as the direct reply of GetMyRanking. Ranks are strings and
    /// scores are longs.
    /// </summary>
    public class MyRankData : CommonPacket
    {
        public string rank;
        public long score;
        public string friendrank;
        public long friendscore;
    }

    public class RankRweard : CommonPacket
    {
        public int rankingreward;
        public string rankreward;
    }

    public class PushIdInfo : CommonPacket
    {
        public string pushid;
    }

    public class ChangeNickNameData : CommonPacket
    {
        public string nickname;
        public int numchangenickname;
    }

    public class PlatformAccountInfo
    {
        public string nickName;
        public int playerLevel;
        public string clientId;
        public int playDateTime;
    }

    public class BuyMaterialInfo : CommonPacket
    {
        public MaterialInfo[] materiallist;
        public ConsumableItemInfo[] consumableitemlist;
    }

    public class MedalShopItemData : CommonPacket
    {
        public string shopitemid;
        public string itemAvailable;
    }

    public class MedalShopBuyInfo : CommonPacket
    {
        public int rankingreward;
        public MaterialInfo[] materiallist;
    }

    /// <summary>
    /// Derives from CommonPacket even though LoginInfo holds these as array elements, so each
    /// element also has the common fields.
    /// </summary>
    public class AttendanceRewawrdInfo : CommonPacket
    {
        public int AttendanceId;
        public int ReceiveRewardCount;
    }

    /// <summary>
    /// Purchase reply with one granted result, the market order list and a payload string.
    /// </summary>
    public class IAPInfo : CommonPacket
    {
        public ExtractGetItemInfo getitems;
        public MarketOrder[] marketorder;
        public string iappayload;
    }

    public class ToReceiveKaKaoMagInfo : CommonPacket
    {
        public int allowtoreceivekakaomsg;
    }

    public class KakaoMessageData : CommonPacket
    {
        public int totalsendcount;
        public int rankingreward;
    }

    public class MarketOrder
    {
        public int Id;
        public int FirstPurchaseBonus;
    }

    /// <summary>
    /// Best score per episode. BestScore is a string while the two distances are ints.
    /// </summary>
    public class EpisodeBestScoreInfo
    {
        public int EpisodeId;
        public string BestScore;
        public int LongestDistance;
        public int LastDistance;
    }

    public class EpisodeBestScore : CommonPacket
    {
        public EpisodeBestScoreInfo[] myepisodebestscore;
    }
    #endregion
    #region 서버 통신 ( Packet.Send() )

    /// <summary>
    /// Sends connect/init with a fixed parameter pair and no user id, replying into
    /// ConnectInitInfo.
    /// </summary>
    public void ConnectInit(HttpNetwork.Callback cb)
    {
        // 서버 초기화 정보
        SendWithParams("connect/init", cb , new ConnectInitInfo(), "test", "1");
    }

    // 유유져 체크 로그인
    public void CheckLogin(string mainplatformId, int marketType, HttpNetwork.Callback cb)
    {
        // Identifies the device by SystemInfo.deviceUniqueIdentifier and also sends client
        // version, the build number read from GamePath.BuildNumberFileName, device model and OS
        // string. The reply is a full LoginInfo.
        SendWithParams("user/CheckLogin", cb, new LoginInfo(), 
            "clientid",SystemInfo.deviceUniqueIdentifier, "ClientVersion",GameDefine.Version_Client, "MainPlatformID", mainplatformId, "MarketType",marketType, 
            "BuildNumber", UTIL.ReadBuildNumber(GamePath.BuildNumberFileName), "device", SystemInfo.deviceModel, "os_version", SystemInfo.operatingSystem);
    }

    // 카카오 유저 체크 로그인
    public void LoginWithKakao(string mainplatformId, string platformId, int marketType, HttpNetwork.Callback cb)
    {
        // Same identity fields as CheckLogin plus platformId, but without the device model and
        // os_version parameters.
        SendWithParams("user/LoginWithKakao", cb, new LoginInfo(), 
            "clientid", SystemInfo.deviceUniqueIdentifier, "ClientVersion", GameDefine.Version_Client, "MainPlatformID", mainplatformId, "platformId", platformId, "MarketType", marketType,
            "BuildNumber", UTIL.ReadBuildNumber(GamePath.BuildNumberFileName));
    }

    // 플랫폼 계정 선택
    public void SelectPlatformAccount(string clientid, string mainPlatformId, string newclientid, HttpNetwork.Callback cb)
    {
        // Takes both the old and the new client id explicitly and does not send m_UserId. The
        // reply is a bare CommonPacket.
        SendWithParams("user/SelectPlatformAccount", cb, new CommonPacket(),
            "clientid", clientid, "MainPlatformID", mainPlatformId, "newClientid", newclientid);
    }

    // 게임시작
    public void GameStart(int gameMode, int episodeID, int characterID, List<OngoingGameData.ItemInfo> useItems, HttpNetwork.Callback cb)
    {
        // The item list becomes a single JSON string through Utils.BuildJson. The int characterID
        // goes out under the key usingcharacteruid.
        SendWithParams("game/GameStart", cb, new GAMESTART(),
              "userid", PlayerData.instance.m_UserId, "gamemode", gameMode, "episodeid", episodeID, "usingcharacteruid", characterID,"useitem_json",Utils.BuildJson(useItems));
    }

    // 게임끝
    public void GameResult(long playerCode, string dbDateName, long score, long coin, string chooseCharacter , string relayingCharacter,List<OngoingGameData.ItemInfo> useItems, List<OngoingGameData.ItemInfo> resultItems, int userandomitem, int playerExp, int characterExp , int episodeId, string frienduserIds,
        int distance, string equip, int playerlevel, HttpNetwork.Callback cb)
    {
        // Sends the run outcome. The play code and date-name pair has the same shape as the
        // PlayCode and DateNameOfDB fields of GAMESTART. Used and result item lists are each sent
        // as JSON strings.
        SendWithParams("game/GameResult", cb, new GAMERESULT(),
            "userid", PlayerData.instance.m_UserId, "playcode", playerCode, "datenameofdb", dbDateName, "score", score, "result_json", Utils.BuildJson(resultItems), "useitem_json", Utils.BuildJson(useItems), "userandomitem", userandomitem,
            "playerexp", playerExp, "characterexp", characterExp, "coin", coin, "episodeId", episodeId,"frienduserIds", frienduserIds,"relayingcharacter", relayingCharacter
            ,"distance", distance , "equip", equip, "playerlevel", playerlevel, "choosecharacter", chooseCharacter);
    }

    //캐릭터 리스트 정보 받아 옴
    public void GetCharacterList(HttpNetwork.Callback cb)
    {
        // Fetches the character list with only the user id, replying into the shared ITEMLIST.
        SendWithParams("character/GetCharacterList", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId);
    }

    //캐릭터 선택
    public void ChoiceCharacter(long characterUID , int characterID,string relayCharacter ,HttpNetwork.Callback cb)
    {
        // Sends both the long instance UID and the int definition id, plus the relay character as
        // a string.
        SendWithParams("character/ChoiceCharacter", cb, new ChoiceCharacterInfo(),
            "userid", PlayerData.instance.m_UserId,"uid",characterUID,"characterid", characterID,"relaycharacterid", relayCharacter);
    }

    //캐릭터 돌파
    public void CharacterBreakLimit(long characterUID ,int characterID, HttpNetwork.Callback cb)
    {
        SendWithParams("character/CharacterBreakLimit", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId, "uid", characterUID, "characterid", characterID);
    }

    //캐릭터 구매
    public void BuyCharacter(int characterID, int priceType, HttpNetwork.Callback cb)
    {
        // Reply is CharacterDataInfo, so both character and material lists can come back after a
        // purchase.
        SendWithParams("character/BuyCharacter", cb, new CharacterDataInfo(),
            "userid", PlayerData.instance.m_UserId, "characterid", characterID ,"pricetype",priceType);
    }

    //캐릭터 각성
    public void EvolveCharacter(long characterUID, int priceType, HttpNetwork.Callback cb)
    {
        SendWithParams("character/EvolveCharacter", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId, "uid", characterUID, "pricetype", priceType);
    }

    //캐릭터 강화
    public void EnhanceCharacterSkill(long characterUID, int skillAbilityid,int priceType, HttpNetwork.Callback cb)
    {
        SendWithParams("character/EnhanceCharacterSkill", cb, new CharacterDataInfo(),
            "userid", PlayerData.instance.m_UserId, "uid", characterUID, "abilityid", skillAbilityid, "pricetype",priceType);
    }

    //경험치 올리기
    public void UseCharacterExpItem(long characterUID, int itemID ,long expItemUID, int useCount, HttpNetwork.Callback cb)
    {
        // Sends the character UID, the item's definition id, the exp item's own UID and a use
        // count; the reply holds refreshed character and consumable lists.
        SendWithParams("character/UseCharacterExpItem", cb, new UseCharacterExpItemInfo(),
           "userid", PlayerData.instance.m_UserId, "uid", characterUID, "itemid", itemID, "ExpItemUID", expItemUID, "usecount", useCount);
    }
    // 보물상자 리스트 받아오기
    public void GetTreasureList(HttpNetwork.Callback cb)
    {
        SendWithParams("item/GetTreasureList", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId);
    }

    //퀘스트 리스트 받아오기
    public void GetQuestList(HttpNetwork.Callback cb)
    {
        SendWithParams("quest/GetQuestList", cb, new QUESTINFO(),
            "userid", PlayerData.instance.m_UserId);
    }

    //우편 리스트 받아오기
    public void GetMailList(HttpNetwork.Callback cb)
    {
        SendWithParams("mail/GetMailList", cb, new MailList(),
            "userid", PlayerData.instance.m_UserId);
    }

    //재료 아이템 리스트 받아오기
    public void GetMaterialList(HttpNetwork.Callback cb)
    {
        SendWithParams("material/GetMaterialList", cb, new MaterialList(),
            "userid", PlayerData.instance.m_UserId);
    }

    //친 구 리스트 받아오기
    public void GetFriendList(HttpNetwork.Callback cb)
    {
        SendWithParams("friend/GetFriendList", cb, new FriendList(),
            "userid", PlayerData.instance.m_UserId);
    }

    //친구 신청
    public void ApplyGameFriend(string applyFriendId, HttpNetwork.Callback cb)
    {
        // Friend application replies with a RecommendFriendRefresh, a new recommendation list,
        // rather than a friend list.
        SendWithParams("friend/ApplyGameFriend", cb, new RecommendFriendRefresh(),
            "userid", PlayerData.instance.m_UserId,"applyid",applyFriendId);
    }
    
    //친구 신청 수락하기
    public void AcceptGameFriend(string acceptFriendId, HttpNetwork.Callback cb)
    {
        // The id string goes out under the plural key acceptfriends, and the reply is the full
        // RecommendFriendList.
        SendWithParams("friend/AcceptFriend", cb, new RecommendFriendList(),
           "userid", PlayerData.instance.m_UserId, "acceptfriends", acceptFriendId);
    }

    //친구 삭제
    public void DeleteGameFriend(long deleteFriendId, HttpNetwork.Callback cb)
    {
        SendWithParams("friend/DeleteGameFriend", cb, new FriendList(),
           "userid", PlayerData.instance.m_UserId, "deleteuserid", deleteFriendId);
    }

    //추천친구 리스트 받아오기
    public void GetRecommendFriend(HttpNetwork.Callback cb)
    {
        SendWithParams("friend/GetRecommendFriendList", cb, new RecommendFriendList(),
            "userid", PlayerData.instance.m_UserId);
    }

    //추천친구 리스트 다시 받아 오기
    public void GetRecommendFriendRefresh(HttpNetwork.Callback cb)
    {
        SendWithParams("friend/GetRecommendFriendListRefresh", cb, new RecommendFriendRefresh(),
           "userid", PlayerData.instance.m_UserId);
    }

    //친구에게 소셜포인트 보내기
    public void SendSocialPoint( string sendfrienduserid , HttpNetwork.Callback cb)
    {
        SendWithParams("friend/SendSocialPoint", cb, new FriendList(),
           "userid", PlayerData.instance.m_UserId, "frienduserid", sendfrienduserid);
    }

    // 친구 신청 거절하기
    public void DenyGameFriend(string denyfrienduserid, HttpNetwork.Callback cb)
    {
        SendWithParams("friend/DenyGameFriend", cb, new RecommendFriendList(),
           "userid", PlayerData.instance.m_UserId, "denyfriendid", denyfrienduserid);
    }

    //친구초대 보냄
    public void InviteFriend(string frienduserplatformid, HttpNetwork.Callback cb)
    {
        SendWithParams("friend/InviteFriend", cb, new FriendList(),
           "userid", PlayerData.instance.m_UserId, "friendplatformID", frienduserplatformid);
    }
    
    //친구초대 했던 유저 체크
    public void SendplatformFriends(string frienduserplatformid, HttpNetwork.Callback cb, int type = 1)
    {
        // The type parameter defaults to 1 when the caller leaves it out.
        SendWithParams("friend/SendplatformFriends", cb, new PlatformFriendList(),
            "userid", PlayerData.instance.m_UserId, "friendplatformIds", frienduserplatformid, "type", type);
    }

    public void SetPushID(string pushid, HttpNetwork.Callback cb)
    {
        // Registers the push id and replies with PushIdInfo, which echoes a pushid field.
        SendWithParams("user/SetPushID", cb, new PushIdInfo(), "userid", PlayerData.instance.m_UserId,"pushid", pushid);
    }

    public void SetNickName(string nickname, int sendType, HttpNetwork.Callback cb)
    {
        // sendType goes out under the key from, and the reply includes the remaining nickname
        // change count.
        SendWithParams("user/SetNickName", cb, new ChangeNickNameData(), "userid", PlayerData.instance.m_UserId, "nickname", nickname,"from",sendType);
    }

    //보물상자 팔기
    public void SellTreasure(long treasureUID ,int itemid ,HttpNetwork.Callback cb)
    {
        SendWithParams("item/SellTreasure", cb, new ITEMLIST(), "userid", PlayerData.instance.m_UserId,"uid", treasureUID,"itemid",itemid);
    }

    //재료 아이템 팔기
    public void SellMaterial(int itemid,int number, HttpNetwork.Callback cb)
    {
        SendWithParams("material/SellMaterial", cb, new ITEMLIST(), "userid", PlayerData.instance.m_UserId, "itemid", itemid,"number",number);
    }
    
    //쿠폰 사용하기
    public void UseCoupon(string couponcode, HttpNetwork.Callback cb)
    {
        SendWithParams("mail/UseCoupon", cb, new CouponReward(), "userid", PlayerData.instance.m_UserId, "couponcode", couponcode);
    }

    // 소비 아이템 리스트 받아오기
    public void GetConsumableItemList(HttpNetwork.Callback cb)
    {
        SendWithParams("item/GetConsumableItemList", cb, new ConsumableItemList(),
            "userid", PlayerData.instance.m_UserId);
    }

    //보물상자 장착
    public void PutOnTreasure(long treasureUID, int slotNumber, HttpNetwork.Callback cb)
    {
        SendWithParams("item/PutOnTreasure", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId, "treasureuid", treasureUID, "slotnumber", slotNumber);
    }

    // 보물상자 해제
    public void TakeOffTreasure(long treasureUID, HttpNetwork.Callback cb)
    {
        SendWithParams("item/TakeOffTreasure", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId, "treasureuid", treasureUID);
    }

    //보물상자 인벤토리 확장
    public void ExtendTreasureInven(int priceType,HttpNetwork.Callback cb)
    {
        SendWithParams("item/ExtendTreasureInven", cb, new ExtendInven(),
            "userid", PlayerData.instance.m_UserId, "pricetype", priceType);
    }

    // 보물상자 슬롯 확장
    public void ExtendTreasureSlot(int priceType, HttpNetwork.Callback cb)
    {
        SendWithParams("item/ExtendTreasureSlot", cb, new ExtendInven(),
            "userid", PlayerData.instance.m_UserId, "pricetype", priceType);
    }

    //보물상자 강화
    public void EnhanceTreasure(long treasureUID, int priceType, HttpNetwork.Callback cb)
    {
        SendWithParams("item/EnhanceTreasure", cb, new UpgradeTreasure(),
            "userid", PlayerData.instance.m_UserId, "treasureuid", treasureUID,"pricetype", priceType);
    }

    //보물상자 각성
    public void EvolveTreasure(long treasureUID, int priceType,int priceValue, HttpNetwork.Callback cb)
    {
        SendWithParams("item/EvolveTreasure", cb, new ITEMLIST(),
            "userid", PlayerData.instance.m_UserId, "treasureuid", treasureUID, "pricetype", priceType,"pricevalue",priceValue);
    }

    //뽑기
    public void Extract(string itemId,string itemUID,HttpNetwork.Callback cb)
    {
        SendWithParams("item/Extract", cb, new ExtractTreasureData(),
            "userid", PlayerData.instance.m_UserId, "itemid", itemId, "itemuid", itemUID);
    }

    //테마에 따른 갯차 돌리기
    public void Gacha(int gachaId, int butType, HttpNetwork.Callback cb)
    {
        // Starts empty, so with no owned characters gachaList is sent as an empty string.
        string equipCharacterList = string.Empty;
        List<PlayerData.UserCharacterItem> equipCharacters = PlayerData.instance.GetUserCharacterList();
        // Joins each character's ItemId with commas and no trailing comma. ItemIds 101, 205 and
        // 307 give "101,205,307", and a single character gives "101".
        for (int i = 0; i < equipCharacters.Count; i++)
        {
            equipCharacterList += equipCharacters[i].ItemId;
            if (i != equipCharacters.Count - 1)
                equipCharacterList += ",";
        }

        // The list built above goes out as gachaList, and the butType argument goes out under the
        // key buytype.
        SendWithParams("item/Gacha", cb, new ExtractTreasureData(),
            "userid", PlayerData.instance.m_UserId, "gachaid", gachaId, "buytype", butType, "gachaList", equipCharacterList);
    }

    //퀘스트 진행
    public void UpdateQuest( List<UpdateQuestinfo> _updateQuestList, HttpNetwork.Callback cb)
    {
        // The whole list is serialized to one JSON string under questinfo; the reply is a full
        // QUESTINFO.
        SendWithParams("quest/UpdateQuest", cb, new QUESTINFO(),
            "userid", PlayerData.instance.m_UserId, "questinfo", Utils.BuildJson(_updateQuestList));
    }

    //퀘스트 보상 받기
    public void CompleteQuest(string questType, int questId, HttpNetwork.Callback cb)
    {
        // Quest type is a string and quest id an int, matching the UpdateQuestinfo shape without a
        // value.
        SendWithParams("quest/CompleteQuest", cb, new QUESTINFO(),
            "userid", PlayerData.instance.m_UserId, "questtype", questType, "questid",questId);
    }

    //우편아이템 받기
    public void ReceiveMail(long messageUID, HttpNetwork.Callback cb)
    {
        SendWithParams("mail/ReceiveMail", cb, new MailList(),
            "userid", PlayerData.instance.m_UserId, "messageuid", messageUID);
    }

    // 우편아이템 모두 받기
    public void ReceiveAllMail( HttpNetwork.Callback cb)
    {
        SendWithParams("mail/ReceiveAllMail", cb, new MailList(),
            "userid", PlayerData.instance.m_UserId);
    }

    //이벤트 퀘스트 진행
    public void UpdateEventQuest(List<UpdateQuestEventInfo> _updateQuestEventList, HttpNetwork.Callback cb)
    {
        // Event progress list serialized to JSON under eventquestinfo.
        SendWithParams("quest/UpdateEventQuest", cb, new QUESTINFO(),
            "userid", PlayerData.instance.m_UserId, "eventquestinfo", Utils.BuildJson(_updateQuestEventList));
    }

    //이벤트 퀘스트 완료
    public void CompleteEventQuest(string eventUID, HttpNetwork.Callback cb)
    {
        // The event UID is passed as a string and sent under the key UID.
        SendWithParams("quest/CompleteEventQuest", cb, new QUESTINFO(),
            "userid", PlayerData.instance.m_UserId, "UID", eventUID);
    }

    //로비 입장
    public void EnterLobby(HttpNetwork.Callback cb)
    {
        SendWithParams("game/EnterLobby", cb, new LobbyInfo(),
            "userid", PlayerData.instance.m_UserId);
    }

    //소비상점 구매
    public void BuyShopItem(int shopId, HttpNetwork.Callback cb)
    {
        SendWithParams("shop/BuyShopItem", cb, new BuyShopInfo(),
            "userid", PlayerData.instance.m_UserId, "shopid", shopId);
    }
    
    //랭킹 리스트 받기
    public void GetRankingList(int episodeId, HttpNetwork.Callback cb)
    {
        SendWithParams("game/GetRankingList", cb, new RankData(),
            "userid", PlayerData.instance.m_UserId, "episodeId", episodeId);
    }
    
    //나의 랭킹 보기
    public void GetMyRanking(int episodeId, int weekly,string frienduserIds, HttpNetwork.Callback cb)
    {
        SendWithParams("game/GetMyRanking", cb, new MyRankData(),
            "userid", PlayerData.instance.m_UserId, "episodeId", episodeId, "weekly", weekly,"frienduserIds", frienduserIds);
    }

    //친구 랭킹 리스트 받기
    public void GetFriendRanking(int episodeId, string frienduserIds, HttpNetwork.Callback cb)
    {
        SendWithParams("game/GetFriendRanking", cb, new RankData(),
            "userid", PlayerData.instance.m_UserId, "episodeId", episodeId,"frienduserIds", frienduserIds);
    }

    //부활하기
    public void InGameRevival(HttpNetwork.Callback cb)
    {
        SendWithParams("game/InGameRevival", cb, new CommonPacket(),
        "userid", PlayerData.instance.m_UserId);
    }

    //아이템 구매하기
    public void BuyConsumableItem(int itemId,int randombuycount ,HttpNetwork.Callback cb)
    {
        // randombuycount goes with the item id; the reply can report a random item and the
        // refreshed consumable list.
        SendWithParams("shop/BuyConsumableItem", cb, new BuyItemInfo(),
            "userid", PlayerData.instance.m_UserId,"itemid",itemId, "randombuycount", randombuycount);
    }

    // 랭킹보상 받기
    public void RankingReward(string rank, int episodeId , string rewardtype , HttpNetwork.Callback cb)
    {
        // Rank and reward type are strings, and the episode id is an int; the reply is RankRweard.
        SendWithParams("game/RankingReward", cb, new RankRweard(),
            "userid", PlayerData.instance.m_UserId, "rank", rank, "episodeId", episodeId,"rewardType",rewardtype);
    }
    
    public void setMailPlatformID(string mainPlatformId ,  HttpNetwork.Callback cb)
    {
        // Sends the main platform id with the current user id and replies into a bare
        // CommonPacket.
        SendWithParams("user/setMailPlatformID", cb, new CommonPacket(),
            "userid", PlayerData.instance.m_UserId, "mainplatformId", mainPlatformId);
    }

    //재료 구매하기
    public void BuyMaterial(int buyItemId  ,int buyNumber , int priceType, HttpNetwork.Callback cb)
    {
        SendWithParams("shop/BuyMaterial", cb, new BuyMaterialInfo(),
            "userid", PlayerData.instance.m_UserId, "buyitemid",buyItemId, "number", buyNumber, "pricetype", priceType);
    }
    
    //메달상점 리스트 받기
    public void MedalStore(HttpNetwork.Callback cb)
    {
        SendWithParams("shop/MedalStore", cb, new MedalShopItemData(),
            "userid", PlayerData.instance.m_UserId);
    }

    //메달 상점 리스트 다시 받아오기
    public void MedalShopItemRefresh(HttpNetwork.Callback cb)
    {
        SendWithParams("shop/MedalShopRefresh", cb, new MedalShopItemData(),
            "userid", PlayerData.instance.m_UserId);
    }

    //메달상점 물건 구매
    public void BuyMedalShop(int medalShopId, HttpNetwork.Callback cb)
    {
        SendWithParams("shop/BuyMedalShop", cb, new MedalShopBuyInfo(),
            "userid", PlayerData.instance.m_UserId, "medalshopid", medalShopId);
    }

    //IAP 상품 구매
    public void BuyPurchaseItem(string orderId, string productId, string purchasetoken, string transactionId, string signature, string receipt, int marketType,int passBuy, bool offlineMode, HttpNetwork.Callback cb)
    {
        // Null signature, product id or purchase token are replaced by empty strings before
        // sending. Order id, transaction id and receipt are passed through unchanged.
        if (signature == null)
            signature = string.Empty;
        if (productId == null)
            productId = string.Empty;
        if (purchasetoken == null)
            purchasetoken = string.Empty;

        // Offline mode sends the same parameters minus userid, so this path does not depend on
        // m_UserId being set.
        if (offlineMode)
        {
            SendWithParams("shop/BuyPurchaseItem", cb, new IAPInfo(),
           "orderid", orderId, "productid", productId, "purchasetoken", purchasetoken, "transactionid", transactionId, "signature", signature, "receiptdata", receipt, "isofflinemode", offlineMode,
            "markettype", marketType , "passBuy",passBuy);
        }
        else
        {
            // Online mode adds the current user id in front of the same purchase parameters.
            SendWithParams("shop/BuyPurchaseItem", cb, new IAPInfo(),
            "userid", PlayerData.instance.m_UserId, "orderid", orderId, "productid", productId, "purchasetoken", purchasetoken, "transactionid", transactionId, "signature", signature, "receiptdata", receipt, "isofflinemode", offlineMode,
            "markettype", marketType , "passBuy",passBuy);
        }
    }

    //유저 탈퇴
    public void UserSecession(int isSecession, HttpNetwork.Callback cb)
    {
        // Besides the user id it sends the platform user id as a string and the header value read
        // from NativeHelperContainer.platformHelper.
        SendWithParams("user/UserSecession", cb, new PlayerDelayQueue(), 
            "userid", PlayerData.instance.m_UserId , "platformid",PlatformHelper.kakaoUserId.ToString(), "kakaokaheader" , NativeHelperContainer.platformHelper._kakaoKAHeader, "isSecession",isSecession);
    }

    //카카오 게임 메시지 받기 /받지않기
    public void SetReceiveKaKaoMsg(int isAllowToReceive , HttpNetwork.Callback cb)
    {
        // The allow flag is passed as an int under allowtoreceive.
        SendWithParams("game/SetReceiveKaKaoMsg", cb, new ToReceiveKaKaoMagInfo(),
            "userid", PlayerData.instance.m_UserId, "allowtoreceive", isAllowToReceive);
    }

    //카카오 게임메시지 보내기
    public void SendKaKaoGameMessage( string sendFriendUserIds , HttpNetwork.Callback cb)
    {
        // Friend ids are passed as one string under frienduserids; the reply carries a total send
        // count and ranking reward.
        SendWithParams("friend/SendKaKaoGameMessage", cb, new KakaoMessageData(),
          "userid", PlayerData.instance.m_UserId, "frienduserids", sendFriendUserIds);
    }

    //에피소드별 나의 최고 점수 받기
    public void GetMyEpisodeBestScore( HttpNetwork.Callback cb)
    {
        // The method name and the endpoint path differ: it calls game/GetTotalEpisodeBestScore.
        SendWithParams("game/GetTotalEpisodeBestScore", cb, new EpisodeBestScore(), "userid", PlayerData.instance.m_UserId);
    }

    public void FacebookIdIsChanged( string  id , HttpNetwork.Callback cb)
    {
        // Sends the new id under facebookid with the current user id.
        SendWithParams("user/FacebookIdIsChanged", cb, new CommonPacket(), "userid", PlayerData.instance.m_UserId, "facebookid", id);
    }

    // 에러발송
    public void SendErrorLog(string pastlogString , string logString, string stackTrace , int type , string stage ,  HttpNetwork.Callback cb)
    {
        // Only a positive m_UserId is sent. An id of 0 or below, for example -1, goes out as 0, so
        // a log can be sent before any user id is known.
        int userId = 0;
        if (PlayerData.instance.m_UserId > 0)
            userId = PlayerData.instance.m_UserId;

        // Identified by device id as well as user id, so logs from before login still carry a
        // device.
        SendWithParams("user/insertNewErrorLog", cb, new CommonPacket(),
            "clientid", SystemInfo.deviceUniqueIdentifier, "logstring", logString, "stacktrace", stackTrace, "type", type, "userid", userId,"stage", stage);
    }

    //현재 수행중인 DAILY 퀘스트 제거
    public void DeleteQuest(int questId, HttpNetwork.Callback cb)
    {
        // Sends only the quest id with the user id; the reply is a bare CommonPacket.
        SendWithParams("quest/DeleteQuest", cb, new CommonPacket(), 
            "userid", PlayerData.instance.m_UserId, "questid", questId);
    }

    //게임어드민 샛팅창 입력 Update
    public void UpdateUserData(long Coin ,int Cash , int Stemina , HttpNetwork.Callback cb)
    {
        // Sends coin as a long and cash and stamina as ints to the admin helper endpoint for the
        // current user.
        SendWithParams("user/UpdateUserData_ForAdminHelper", cb, new CommonPacket(), "userid", PlayerData.instance.m_UserId, "coin",Coin , "cash",Cash, "stamina", Stemina);
    }

    //게임어드민 샛팅창 아이템 지급
    public void UserSendMail(int itemid , int value, HttpNetwork.Callback cb)
    {
        // Sends an item id and value to mail/userSendMail for the current user.
        SendWithParams("mail/userSendMail", cb, new CommonPacket(), "userid", PlayerData.instance.m_UserId,"itemid",itemid , "value",value);
    }
    
    //게임어드민 샛팅창 디버그용 보유 캐릭터 파편 최고 레벨
    public void GetAllPieceOfCharacter100( HttpNetwork.Callback cb)
    {
        // Sends only the user id; the reply is a bare CommonPacket.
        SendWithParams("item/GetAllPieceOfCharacter100", cb, new CommonPacket(), "userid", PlayerData.instance.m_UserId);
    }

    //게임어드민 샛팅창 디버그용 보유 보물상자 최고 레벨
    public void GetAllTreasure(HttpNetwork.Callback cb)
    {
        SendWithParams("item/GetAllTreasure", cb, new CommonPacket(), "userid", PlayerData.instance.m_UserId);
    }
    
    public void CheckUserCode(HttpNetwork.Callback cb)
    {
        // Sends only the current user id and expects a bare CommonPacket reply.
        SendWithParams("user/CheckUserCode", cb, new CommonPacket(),"userid", PlayerData.instance.m_UserId);
    }
    
    public void DeleteOldAccountForUnitTesting( HttpNetwork.Callback cb)
    {
        // Identified by device id alone, with no user id, and it expects a full LoginInfo reply.
        SendWithParams("user/deleteOldAccountForUnitTesting", cb, new LoginInfo(),
            "clientid", SystemInfo.deviceUniqueIdentifier);
    }
    
    #endregion
}

using System.Collections.Generic;
using static PlayerData;
using static TangentFramework.HttpNetwork;

/// <summary>
/// Contract for every server call the client makes; each method sends one request and reports the
/// reply through an OnResult callback rather than returning a value, so callers must continue their
/// flow inside the callback.
/// </summary>
public abstract class AbstractPlayerDataStream
{
    /// <summary>
    /// The packet is passed even when success is false, so a callback can read the server's reply
    /// on failure; handlers should check success before trusting the packet's contents.
    /// </summary>
    public delegate void OnResult(Packet p, bool success);
    /// <summary>
    /// Called on the first connection after the platform login, before any per-player request,
    /// since later calls depend on the session it establishes.
    /// </summary>
    public abstract void ConnectInit(OnResult resultFunc); // 카카오 초기 접속시에 불러옴
    /// <summary>
    /// Used when only the main platform ID is known; the reply tells the caller whether an account
    /// already exists for it.
    /// </summary>
    public abstract void CheckLogin(string mainplatformId, OnResult resultFunc); // 플랫폼ID 만 받은 상태에서 불러옴
    /// <summary>
    /// Entry point when the game is launched from a Kakao push, so both the main platform ID and
    /// the platform ID are already available.
    /// </summary>
    public abstract void LoginWithKakao(string mainplatformId,string platformId, OnResult resultFunc); // 카카오 푸시로 들어오는 경우
    /// <summary>
    /// Lets the player keep the original account when one platform ID maps to more than one client
    /// ID; newclientid is the one being replaced.
    /// </summary>
    public abstract void SelectPlatformAccount(string clientid, string mainPlatformId,string newclientid, OnResult resultFunc); // 원래 계정 선택
    /// <summary>
    /// Items in useitems are the ones spent at the start of the run; the same list is expected
    /// again as useItems in GameResult so the server can match the run.
    /// </summary>
    public abstract void GameStart(int gameMode, int episodeID, int characterID, List<OngoingGameData.ItemInfo> useitems, OnResult resultFunc);
    // 그냥 끝나는 경우
   public abstract void GameResult(long playerCode, string dbDateName, long score, long coin, string chooseCharacter, string relayingCharacter,
       List<OngoingGameData.ItemInfo> useItems, List<OngoingGameData.ItemInfo> resultItems,int userandomitem, int playerExp, int characterExp,
                                          int episodeId, List<UserFriend> friendusers,int distance, OnResult resultFunc);
   /// <summary>
   /// Character data is fetched separately from login, so screens that show characters must call
   /// this before reading the character list.
   /// </summary>
   public abstract void GetCharacterList(OnResult resultFunc);
//   캐릭터 리스트를 받아옴. 
   public abstract void ChoiceCharacter(long characterUID,int characterID,string relayCharacterID,OnResult resultFunc);  
// 캐릭 UID, 캐릭 고유번호, 릴레이되는 놈들의 고유번호
   public abstract void CharacterBreakLimit(long characterUID, int characterID, OnResult resultFunc);
// 캐릭 UID, 캐릭 고유번호 받음
   public abstract void BuyCharacter(int characterID,int priceType, OnResult resultFunc);
 //구매할 유닛의 넘버, 가격 종류
   public abstract void EvolveCharacter(long characterUID,int priceType, OnResult resultFunc);
   //진화할 유닛의 유니크 번호, 지불 방식에 따른 넘버
   public abstract void EnhanceCharacterSkill(long characterUID,int skillAbilityid,int priceType, OnResult resultFunc);
   //강화할 유닛의 유니크 번호, 강화할 스킬 번호, 지불 방식에 따른 넘버
   public abstract void UseCharacterExpItem(long characterUID, int itemID, long expItemUID, int useCount, OnResult resultFUnc);
//  경험치에 사용될 놈들의 UID, 아이템 넘버, 
   public abstract void GetTreasureList(OnResult resultFunc); // 보기 캐릭터 명수만 받아옴
// 유물을 기본적으로 받아오고, 캐릭터를 불러올때  받아오는 놈들로 개수를 한정 시킴
   public abstract void GetQuestList(OnResult resultFunc);
   //전체 퀘스트 리스트를 받아옴
   public abstract void GetMailList(OnResult resultFunc);
   //메일 리스트를 받아옮
   public abstract void GetMaterialList(OnResult resultFunc);
   //재료 리스트를 받아옮
   public abstract void GetFriendList(OnResult resultFunc);
   // 친구리스트를 받아옴
   public abstract void ApplyGameFriend(List<UserFriend> applyFriendlist,OnResult resultFunc);
   // 친구 리스트를 신청함
   public abstract void AcceptGameFriend(List<UserFriend> acceptFriendlist,OnResult resultFunc);
   // 친구추가
   public abstract void DeleteGameFriend(long deleteFriendId,OnResult resultFunc);
   // 친구삭제
   public abstract void GetRecommendFriendListRefresh(OnResult resultFunc);
   // 추천친구 리스트 받아옴 ( 리프레쉬 )
   public abstract void GetRecommendFriend(OnResult resultFunc);
   // 추천친구 리스트 받아옴 ( 이 모드에서는 카카오 친구리스트가 필요하게 된다. )
   public abstract void SendSocialPoint(List<UserFriend> sendfrienduserid,OnResult resultFunc);
// 소셜 포인트 보내기
   public abstract void DenyGameFriend(List<UserFriend> denyfriendlist,OnResult resultFunc);
// 친구 거절하기
   public abstract void InviteFriend(string frienduserplatformid, OnResult resultFunc);
// 친구 초대하기// 푸시를 보낸다.
   public abstract void SendplatformFriends(List<string> frienduserplatformlist, OnResult resultFunc);
// 검색된 플랫폼 유저들
   public abstract void SetPushID(string pushid,OnResult resultFunc);
// 푸시 아이디 설정
   public abstract void SetNickName(string nickname,int sendType,OnResult resultFunc);
// 닉네임 설정
   public abstract void SellTreasure(long treasureUID,int itemid,OnResult resultFunc);
// 신상
   public abstract void SellMaterial(int itemid, int number, OnResult resultFunc);
// 신상
   public abstract void UseCoupon(string couponcode, OnResult resultFunc);
// 신상
   public abstract void GetConsumableItemList(OnResult resultFunc);
//  소모 아이템 리스트 받아오기
   public abstract void PutOnTreasure(long treasureUID, int slotNumber,OnResult resultFunc);
// 유물 캐릭터 장착
   public abstract void TakeOffTreasure(long treasureUID,OnResult resultFunc);
// 유물 캐릭터 장착 해제
   public abstract void ExtendTreasureInven(int PiceType,OnResult resultFunc);
// 유물 인벤 확장
   public abstract void ExtendTreasureSlot(int PriceType,OnResult resultFunc);
// 유물 슬롯 확장
   public abstract void EnhanceTreasure(long treasureUID, int priceType,OnResult resultFunc);
// 유물 강화
   public abstract void EvolveTreasure(long treasureUID, int priceType, int priceValue, OnResult resultFunc);
// 유물 진화
   public abstract void Extract(List<UserItem> items, OnResult resultFunc);
// 아이템 추출
   public abstract void Gacha(int gachaId, int butType, OnResult resultFunc);
// 가챠구매
   public abstract void UpdateQuest(List<UserBehavior> updatequestList,OnResult resultFunc,bool IsActiveLoading = true);
// 퀘스트 업데이트.
   public abstract void CompleteQuest(string questType, int questId, OnResult resultFunc);
// 퀘스트 완료 
    public abstract void ReceiveMail(long messageUID, OnResult resultFunc);
// 우편받기
    public abstract void ReceiveAllMail(OnResult resultFunc);
// 전체우편받기
    public abstract void UpdateEventQuest(List<UserBehavior> updatequestList, OnResult resultFunc);
// 이벤트 퀘스트 업데이트
    public abstract void CompleteEventQuest(string eventUID, OnResult resultFunc);
//  이벤트 퀘스트 완료
    public abstract void EnterLobby(OnResult resultFunc);
// 로비들어옴.
    public abstract void BuyShopItem(int shopId, OnResult resultFunc);
// 캐쉬 아이템구매.
    public abstract void GetRankingList(int episodeId, OnResult resultFunc);
// 랭킹 보기
    public abstract void GetMyRanking(int episodeId,int weekly ,string frienduserIds,OnResult resultFunc);
// 개인랭킹 
    public abstract void GetFriendRanking(int episodeId
        ,List<UserFriend> friendusers ,OnResult resultFunc,bool useLoadingIndicator);
// 친구랭킹
    public abstract void InGameRevival(OnResult resultFunc);
    // 인게임 부활 
    public abstract void BuyConsumableItem(int itemId, int randombuycount, OnResult resultFunc);
    //         소모아이템 구매 
    public abstract void RankingReward(string rank,int episodeId,string rewardtype,OnResult resultFunc);
    //    랭킹 보상  
    public abstract void SetMailPlatformID(string mainPlatformId,OnResult resultFunc);
    //   메일 플랫폼 아이디 설정 
    public abstract void BuyMaterial(int buyItemId, int buyNumber,int priceType,OnResult resultFunc);
    //   재료 구매
    public abstract void MedalStore(OnResult resultFunc);
    //  메달 스토어 입장
    public abstract void MedalShopItemRefresh(OnResult resultFunc);
    /// <summary>
    /// Buying from the medal shop uses the IDs returned by MedalStore or MedalShopItemRefresh, so
    /// one of those must have been called first.
    /// </summary>
    public abstract void BuyMedalShop(int medalShopId, OnResult resultFunc);
    //  인앱결재  
    public abstract void BuyPurchaseItem(InAppPurchaseTableMgr.IAPPayLoad payload, string TransactionId, string signature, string receipt, int marketType, int passBuy, OnResult resultFunc);

    // 고객 탈퇴/등록 
    public abstract void UserSecession(int isSecession, OnResult resultFunc);
    // 카카오톡 알림 읽음 우부 셋팅 
    public abstract void SetReceiveKaKaoMsg(int isAllowToReceive, OnResult resultFunc);
    // 카카오 메시지 보내기 
    public abstract void SendKaKaoGameMessage(List<UserFriend> sendFriends, int templateId, long value, OnResult resultFunc);
    // 에피소드 별 최고기록
    public abstract void GetMyEpisodeBestScore(OnResult resultFunc);
    // 페이스북 아이디 바뀌었음
    public abstract void FacebookIdIsChanged(string id, OnResult resultFunc);

    /// <summary>
    /// Removes the current account on the server; it is meant only for testing and must not be
    /// reachable from normal play.
    /// </summary>
    public abstract void DeleteOldAccountForUnitTesting(OnResult resultFunc);

    /// <summary>
    /// Overwrites coin, cash and stamina with the given totals rather than adding to them.
    /// </summary>
    public abstract void UpdateUserData(long Coin, int Cash, int Stemina, OnResult resultFunc);

    /// <summary>
    /// Sends an item of the given ID and amount to the player's own mailbox.
    /// </summary>
    public abstract void UserSendMail(int itemid, int value, OnResult resultFunc);

    /// <summary>
    /// Grants character pieces in bulk; like the other bulk grants it changes the account directly
    /// on the server.
    /// </summary>
    public abstract void GetAllPieceOfCharacter100(OnResult resultFunc);

    /// <summary>
    /// Grants every treasure to the account; the inventory should be reloaded with GetTreasureList
    /// afterwards.
    /// </summary>
    public abstract void GetAllTreasure(OnResult resultFunc);

    /// <summary>
    /// 클라이언어트가 가지고 있는 UserCode와 서버의 UserCode가 일치하는지 체크합니다. 같은 UserCode가 발견된 경우 처리되지 않은 패킷 처리를 위해 받아오게 됩니다. 
    /// </summary>
    public abstract void CheckUserCode(AbstractPlayerDataStream.OnResult resultFunc);
}

using UnityEngine;
using System;
using System.Collections.Generic;
using TangentFramework;
using RennoTro;

/// <summary>
/// This is a single access point that forwards each request to the current stream, either server or
/// local. It holds no player data itself. Results only reach the caller through the OnResult
/// callback.
/// </summary>
public class PlayerDataMgr : MonoSingleton<PlayerDataMgr>
{
	/// <summary>
	/// Every public request method dereferences this field without a null check.
	/// CreatePlayerDataSteam must run first.
	/// </summary>
	private AbstractPlayerDataStream playerDataStream;

	/// <summary>
	/// This field is a cache only. The persisted value is the source of truth, read through
	/// OnlineMode.
	/// </summary>
	private bool m_isOnlineMode = true;
    public bool OnlineMode { 
        get { 
            // The stored flag wins over the in-memory field on every read, so a value saved in an
            // earlier session overrides the default of true. The default of -1 means nothing was
            // saved yet, and the field keeps its current value.
            int savedOnlinemode = UTIL.PreGetIntWithDecrypt("OnlineMode", -1);
            // The value is stored as 0 or 1 by the setter. Convert.ToBoolean treats any nonzero
            // int as true, so a stored 2 would also read as online.
            if(savedOnlinemode != -1)
                m_isOnlineMode = Convert.ToBoolean(savedOnlinemode);
            return m_isOnlineMode;
        }
        set {
            // The value is persisted before the field is updated, so the next getter read returns
            // the new value even if it comes from storage.
            UTIL.PreSetIntWithEncrypt("OnlineMode", Convert.ToInt32(value));
            m_isOnlineMode = value; 
            // The HTTP layer keeps its own flag. Any path that changes the mode without this
            // setter leaves HttpNetwork out of step with the chosen stream.
            HttpNetwork.offlineMode = !m_isOnlineMode;
		}
	}
	#region Init	
    /// <summary>
    /// This overrides the singleton's Init. It runs the scene check each time Init is called, not
    /// just once per application.
    /// </summary>
    public override void Init()
	{
		// Only the out-game scene creates a stream at startup. In any other scene playerDataStream
		// stays null until CreatePlayerDataSteam is called, and every forwarding method below
		// would throw a NullReferenceException.
		if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "OutGameScene")
		{
			// Init always starts online. A stored offline choice does not take effect here,
			// because the setter overwrites it with true.
			MonoSingleton<PlayerDataMgr>.instance.CreatePlayerDataSteam(true);
			NativeHelperContainer.Init();
		}
        
	}
	#endregion

    /// <summary>
    /// The online argument is persisted, so it also becomes the mode reported by OnlineMode in
    /// later sessions.
    /// </summary>
    public void CreatePlayerDataSteam(bool online)
    {
		// Going through the property persists the choice and updates HttpNetwork. Assigning the
		// field directly would do neither.
		OnlineMode = online;
		// This reads back through the getter, which reloads the stored value. The setter has just
		// written it, so the branch follows the online argument.
		if (OnlineMode)
		{
			// The stream is replaced, not reused. Requests still waiting on the old stream will
			// call back into their original callbacks, not into this one.
			playerDataStream = new Server_PlayerDataStream();
		}
		else
		{
			playerDataStream = new Local_PlayerDataStream();
		}
    }
    
	#region PlayerData Function

	/// <summary>
	/// This shows a localized popup for an error code and then reports failure to resultFunc.
	/// </summary>
	public void NetworkErrorMsg(int errortype, AbstractPlayerDataStream.OnResult resultFunc)
	{
		// This is evaluated before any popup opens because it also clears ongoing game data as a
		// side effect. That data is cleared even when the popup is skipped below.
		bool directQuit = IsDirectQuit(errortype);

		var translatedmsg = LocalizationMgr.GetMessage(errortype);		
		// While the tutorial reports a server error, the popup is suppressed. The result callback
		// below still fires.
		bool IsOnlyLoading = MonoSingleton<TutorialMgr>.instance.CheckTutorialServerError();
		if(IsOnlyLoading == false)
		{
			// The popup closes asynchronously. The lambda captures directQuit, and the callback at
			// the bottom of this method has already run by the time the user taps the button.
			MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", translatedmsg), (str) =>{
				// For a quit-type error, a second popup follows the first. The application only
				// quits after the user dismisses both.
				if(directQuit)
				{
					// The second popup shows the message stored under -1, not the message for the
					// original error code.
					string errormessage = LocalizationMgr.GetMessage(-1);
					MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", errormessage), (str1)=>{
						if(directQuit)
						{
							// Application.Quit has no effect in the Unity editor, and on some
							// mobile platforms it may not end the process right away. Code after
							// the popup must not assume the app is gone.
							UnityEngine.Application.Quit();
						}
					}, false); 
				}
			}, false); 
		}

		// The caller is always told of the failure with null data and false, whether or not a
		// popup was shown. Callers must handle null data on false.
		if (resultFunc != null) {
			resultFunc (null, false);
		}
		
	}

	/// <summary>
	/// Only -305 is treated as fatal. Because this method clears ongoing game data, calling it just
	/// to test an error code is not free of side effects.
	/// </summary>
	private bool IsDirectQuit(int errortype)
	{
		if(errortype == -305)
		{
			// The ongoing game data is cleared before returning, so an interrupted run is not
			// resumed after the forced quit.
			MonoSingleton<OngoingGameDataMgr>.instance.ClearData ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Request a connect init.	
	/// </summary>
	public void ConnectInit(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.ConnectInit(resultFunc); 
	}
	
	/// <summary>
	///  Request a login confirmation.
	/// </summary>
	/// <param name="platformId">Platform identifier (KAKAO Plarform ID)</param>
	public void CheckLogin(string platformId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.CheckLogin(platformId, resultFunc);
	}	

	public void LoginWithKakao(string mainplatformId, string platformId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.LoginWithKakao(mainplatformId, platformId, resultFunc);
	}

	public void GameStart(int gamemode, int episodeID, int characterID, List<OngoingGameData.ItemInfo>useitems, AbstractPlayerDataStream.OnResult resultFunc)
	{		
		playerDataStream.GameStart(gamemode, episodeID, characterID, useitems, resultFunc);
	}

	public void SelectPlatformAccount(string clientid, string mainPlatformId, string newclientid, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SelectPlatformAccount(clientid, mainPlatformId, newclientid, resultFunc);
	}

	/// <summary>
	/// Requests the result data game play.
	/// </summary>
	public void GameResult(long playerCode, string dbDateName, long score, long coin, string chooseCharacter, string relayingCharacter, List<OngoingGameData.ItemInfo> useItems,List<OngoingGameData.ItemInfo> resultItems, int userandomitem, int playerExp, int characterExp, int episodeId, List<PlayerData.UserFriend> friendusers, int distance, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GameResult(playerCode, dbDateName, score, coin, chooseCharacter, relayingCharacter, useItems, resultItems, userandomitem, playerExp, characterExp, episodeId, friendusers, distance, resultFunc);
	}

	/// <summary>
	/// Requests a character list
	/// </summary>
	public void GetCharacterList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetCharacterList(resultFunc);
	}

	/// <summary>
	/// Request a buy character.
	/// </summary>
    /// <param name="characterID">Character identifier.</param>
    /// <param name="priceType">Price type.</param>
	public void BuyCharacter(int characterID, int priceType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.BuyCharacter(characterID, priceType, resultFunc);
	}

	/// <summary>
	/// Request a evolve character.
	/// </summary>
    /// <param name="character">Character info.</param>
	/// <param name="priceType">Price type.</param>
	public void EvolveCharacter(PlayerData.UserItem character, int priceType, AbstractPlayerDataStream.OnResult resultFunc)
	{		
		// Only the UID is sent, so the stream works from the item's identity and not from a
		// snapshot of its fields. character must not be null.
		playerDataStream.EvolveCharacter(character.UID, priceType, resultFunc);
	}

	/// <summary>
	/// Request a choice character.
    /// </summary>
    /// <param name="character">Character info.</param>
	/// <param name="relaycharacterId">Relay character identifier.</param> 
	public void ChoiceCharacter(PlayerData.UserItem character, string relaycharacterId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		// Both the UID and the item id are passed, so character must not be null.
		playerDataStream.ChoiceCharacter(character.UID, character.ItemId, relaycharacterId, resultFunc);
	}

	/// <summary>
	/// Request a character limit break.
	/// </summary>
    /// <param name="character">Character info.</param>
	public void CharacterBreakLimit(PlayerData.UserItem character, AbstractPlayerDataStream.OnResult resultFunc)
	{
		// Both the UID and the item id are passed, so character must not be null.
		playerDataStream.CharacterBreakLimit(character.UID, character.ItemId, resultFunc);
	}

	/// <summary>
	/// Request a enhance character skill.
	/// </summary>
    /// <param name="character">Character info.</param>
    /// <param name="skillAbilityid">Skill ability identifier.</param>
	/// <param name="priceType">Price type.</param>
	public void EnhanceCharacterSkill(PlayerData.UserItem character, int skillAbilityid, int priceType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.EnhanceCharacterSkill(character.UID, skillAbilityid, priceType, resultFunc);
	}

	/// <summary>
	/// Request a use character exp item.
	/// </summary>
    /// <param name="character">Character info.</param>
    /// <param name="expItemUID">Exp item UID.</param>
    /// <param name="useCount">Use count.</param>
	public void UseCharacterExpItem(PlayerData.UserItem character, int itemID , long expItemUID, int useCount, AbstractPlayerDataStream.OnResult resultFunc)
	{
		// The character UID, the exp item's id and its UID are all sent, and useCount is passed on
		// unchecked.
		playerDataStream.UseCharacterExpItem(character.UID, itemID, expItemUID, useCount, resultFunc);
	}

	/// <summary>
	/// Requests a treasure list.
	/// </summary>
	public void GetTreasureList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetTreasureList(resultFunc);
	}

	/// <summary>
	/// Requests a quest list.
	/// </summary>
	public void GetQuestList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetQuestList(resultFunc);
	}

	/// <summary>
	/// Requests a mail list.
	/// </summary>
	public void GetMailList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetMailList(resultFunc);
	}

	/// <summary>
	/// Requests a material list.
	/// </summary>
	public void GetMaterialList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetMaterialList(resultFunc);
	}

	/// <summary>
	/// Requests a friend list.
	/// </summary>
	public void GetFriendList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetFriendList(resultFunc);
	}

	/// <summary>
	/// Apply game friend.
	/// </summary>
	public void ApplyGameFriend(List<PlayerData.UserFriend> applyFriendlist, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.ApplyGameFriend(applyFriendlist, resultFunc);
	}

	/// <summary>
	/// Accept game firend.
	/// </summary>
	public void AcceptGameFriend(List<PlayerData.UserFriend> acceptFriendlist, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.AcceptGameFriend(acceptFriendlist, resultFunc);
	}

	public void DeleteGameFriend(long deleteFriendId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.DeleteGameFriend(deleteFriendId, resultFunc);
	}

	public void GetRecommnedFriendListRefresh(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetRecommendFriendListRefresh(resultFunc);
	}

	public void GetRecommnedFriendList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetRecommendFriend(resultFunc);
	}

	public void SendSocialPoint(List<PlayerData.UserFriend> sendfrienduserid, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SendSocialPoint(sendfrienduserid, resultFunc);
	}

	public void DenyGameFriend(List<PlayerData.UserFriend> denyfriendlist, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.DenyGameFriend(denyfriendlist, resultFunc);
	}

	public void InviteFriend(string frienduserplatformid, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.InviteFriend(frienduserplatformid, resultFunc);
	}

	public void SendplatformFriends(List<string> frienduserplatformlist, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SendplatformFriends(frienduserplatformlist, resultFunc);
	}

	public void SetPushID(string pushid, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SetPushID(pushid, resultFunc);
	}

	public void SetNickName(string nickname, int sendType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SetNickName(nickname, sendType, resultFunc);
	}

	/// <summary>
	/// Requests sell a treasure.
	/// </summary>
	public void SellTreasure(long uid, int itemid, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SellTreasure(uid, itemid, resultFunc);
	}

	/// <summary>
	/// Requests sell a material.
	/// </summary>
	public void SellMaterial(int itemid, int number, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SellMaterial(itemid, number, resultFunc);
	}

	public void UseCoupon(string couponcode, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.UseCoupon(couponcode, resultFunc);
	}

	/// <summary>
	/// Requests a consumable item list.
	/// </summary>
	public void GetConsumableItemList(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetConsumableItemList(resultFunc);
	}
	#endregion

	#region Treasure Function

	/// <summary>
	/// Requests wear to a treasure.
	/// </summary>
    /// <param name="treasureUID">Treasure UID.</param>
    /// <param name="slotNumber">Slot number.</param>
	public void PutOnTreasure(long treasureUID, int slotNumber, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.PutOnTreasure(treasureUID, slotNumber, resultFunc);
	}

	/// <summary>
	/// Requests take off to a treasure.
    /// </summary>
    /// <param name="treasureUID">Treasure UID.</param>
	public void TakeOffTreasure(long treasureUID, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.TakeOffTreasure(treasureUID, resultFunc);
	}

	/// <summary>
	/// Requests a extend treasure inven.
    /// </summary>        
    /// <param name="priceType">PriceType</param>
	public void ExtendTreasureInven(int priceType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.ExtendTreasureInven(priceType, resultFunc);
	}

	/// <summary>
	/// Extends the treasure slot.
	/// </summary>
	/// <param name="priceType">PriceType</param>
	public void ExtendTreasureSlot(int priceType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.ExtendTreasureSlot(priceType, resultFunc);
	}

	/// <summary>
	/// Requests a treasure enhance.
	/// </summary>
    /// <param name="treasureUID">Treasure UID.</param>
    /// <param name="priceType">Price type.</param>
	public void EnhanceTreasure(long treasureUID, int priceType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.EnhanceTreasure(treasureUID, priceType, resultFunc);
	}

	/// <summary>
	/// Requests a evolve treasure.
	/// </summary>
	/// <param name="treasureUID">Treasure UID.</param>
	public void EvoloveTreasure(long treasureUID, int priceType, int priceValue, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.EvolveTreasure(treasureUID, priceType, priceValue, resultFunc);
	}
	#endregion

	#region UserData Function
	
	/// <summary>
	/// Requests extracts the character's piece by the characters.
    /// </summary>
    /// <param name="items">Deliver the character you want extract list.</param>
	public void Extract(List<PlayerData.UserItem> items, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.Extract(items, resultFunc);
	}

	/// <summary>
	/// Requests a gacha.
	/// </summary>
	/// <param name="gachaId">Gacha identifier.</param>
	/// <param name="butType">Price type</param>  
	public void Gacha(int gachaId, int butType, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.Gacha(gachaId, butType, resultFunc);
	}

	/// <summary>
	/// Requests a clear for current and periodic quest.
	/// </summary>
	public void UpdateQuest(List<UserBehavior> updatequestList, AbstractPlayerDataStream.OnResult resultFunc, bool IsActiveLoading = true)
	{
		// IsActiveLoading lets background quest updates run without the loading indicator. It
		// defaults to showing it.
		playerDataStream.UpdateQuest(updatequestList, resultFunc, IsActiveLoading);
	}

	/// <summary>
	/// Requests a complete to current and periodic quest.
	/// </summary>
	public void CompleteQuest(string questType, int questId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.CompleteQuest(questType, questId, resultFunc);
	}
	
	/// <summary>
	/// Requests to receive a message.
	/// </summary>
	/// <param name="messageUID">Message UID.</param>
	public void ReceiveMail(long messageUID, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.ReceiveMail(messageUID, resultFunc);
	}

	/// <summary>
	/// Requests to receive a all message.
	/// </summary>
	public void ReceiveAllMail(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.ReceiveAllMail(resultFunc);
	}

	/// <summary>
	/// Requests a clear for event quest.
	/// </summary>
	public void UpdateEventQuest(List<UserBehavior> updatequestList, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.UpdateEventQuest(updatequestList, resultFunc);
	}

	/// <summary>
	/// Requests a complete to event quest.
	/// </summary>
	/// <param name="eventUID">Event UID.</param>
	public void CompleteEventQuest(string eventUID, AbstractPlayerDataStream.OnResult resultFunc)
	{		
		playerDataStream.CompleteEventQuest(eventUID, resultFunc);
	}

	/// <summary>
	/// Requests a enter lobby.
	/// </summary>
	public void EnterLobby(AbstractPlayerDataStream.OnResult resultFunc)
	{		
		playerDataStream.EnterLobby(resultFunc);
	}

	/// <summary>
	/// Requests a buy shop item.
	/// </summary>
	/// <param name="shopId">Shop identifier.</param>
	public void BuyShopItem(int shopId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.BuyShopItem(shopId, resultFunc);
	}

	/// <summary>
	/// Requests a ranking list.
	/// </summary>
	/// <param name="episodeId">Episode identifier.</param>
	public void GetRankingList(int episodeId, AbstractPlayerDataStream.OnResult resultFunc)
	{		
		playerDataStream.GetRankingList(episodeId, resultFunc);
	}

	/// <summary>
	/// Requests a get my ranking.
	/// </summary>
	/// <param name="episodeId">Episode identifier.</param>
    /// <param name="weekly">Weekly flag.</param>
	public void GetMyRanking(int episodeId, int weekly, string frienduserIds, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetMyRanking(episodeId, weekly, frienduserIds, resultFunc);
	}

	/// <summary>
	/// Requests a get firend's ranking.
    /// </summary>
    /// <param name="episodeId">Episode identifier.</param>
	public void GetFriendRanking(int episodeId, List<PlayerData.UserFriend> friendlist, AbstractPlayerDataStream.OnResult resultFunc, bool useLoadingdIndicator = true)
	{
		// Setting useLoadingdIndicator to false lets ranking refreshes run without blocking the UI
		// with a loading indicator.
		playerDataStream.GetFriendRanking(episodeId, friendlist, resultFunc, useLoadingdIndicator);
	}

	public void InGameRevival(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.InGameRevival(resultFunc);
	}

	/// <summary>
	/// Buy to a consumable item.
	/// </summary>
	public void BuyConsumableItem(int itemId, int randombuycount, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.BuyConsumableItem(itemId, randombuycount, resultFunc);
	}

	/// <summary>
	/// Requests a get ranking reward.
	/// </summary>
	/// <param name="rank">Rank.</param>
	/// <param name="episodeId">Episode identifier.</param>
	public void RankingReward(string rank, int episodeId, string rewardtype, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.RankingReward(rank, episodeId, rewardtype, resultFunc);
	}

	public void SetMailPlatformID(string mainPlatformId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SetMailPlatformID(mainPlatformId, resultFunc);
	}
	#endregion

	#region MaterialShop Function

	public void BuyMaterial(int buyItemId, int buyNumber, int priceId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.BuyMaterial(buyItemId, buyNumber, priceId, resultFunc);
	}
	#endregion


	#region MedalShop Function

	public void MedalStore(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.MedalStore(resultFunc);
	}

	public void MedalShopItemRefresh(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.MedalShopItemRefresh(resultFunc);
	}

	public void BuyMedalShop(int medalShopId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.BuyMedalShop(medalShopId, resultFunc);
	}
	#endregion

	#region IAP

   /// <summary>
	/// Requests a buy in-app purchase item.
	/// </summary>
	/// <param name="payload">Purchase payload.</param>
	public void BuyPurchaseItem(InAppPurchaseTableMgr.IAPPayLoad payload, string TransactionId, string signature, string receipt, int marketType, int passBuy, AbstractPlayerDataStream.OnResult resultFunc)
    {
        // The store's transaction id, signature and receipt are forwarded unchanged with the
        // payload. Verifying them is left to the stream.
        playerDataStream.BuyPurchaseItem(payload, TransactionId, signature, receipt, marketType, passBuy, resultFunc);
    }
	#endregion

	#region Kakao

	public void UserSecession(int isSecession, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.UserSecession(isSecession, resultFunc);
	}

	public void SetReceiveKaKaoMsg(int isAllowToReceive, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SetReceiveKaKaoMsg(isAllowToReceive, resultFunc);
	}

	public void SendKaKaoGameMessage(List<PlayerData.UserFriend> userFriends, int templateId, long value, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.SendKaKaoGameMessage(userFriends, templateId, value, resultFunc);
	}

	#endregion

	#region Others

	public void GetMyEpisodeBestScore(AbstractPlayerDataStream.OnResult resultFunc)
    {
        playerDataStream.GetMyEpisodeBestScore(resultFunc);
    }

	public void FacebookIdIsChanged(string id, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.FacebookIdIsChanged(id, resultFunc);
	}

	public void DeleteOldAccountForUnitTesting(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.DeleteOldAccountForUnitTesting(resultFunc);
	}

	public void UpdateUserData(long Coin, int Cash, int Stemina, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.UpdateUserData(Coin, Cash, Stemina, resultFunc);
	}

	public void UserSendMail(int itemid, int value, AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.UserSendMail(itemid, value, resultFunc);
	}

	public void GetAllPieceOfCharacter1000(AbstractPlayerDataStream.OnResult resultFunc)
	{
		// This forwards to the stream's GetAllPieceOfCharacter100 even though this method's name
		// ends in 1000.
		playerDataStream.GetAllPieceOfCharacter100(resultFunc);
	}

	public void GetAllTreasure(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.GetAllTreasure(resultFunc);
	}

	public void CheckUserCode(AbstractPlayerDataStream.OnResult resultFunc)
	{
		playerDataStream.CheckUserCode(resultFunc);
	}
    #endregion
}

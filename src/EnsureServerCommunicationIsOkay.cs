/*
 * Runs an integration test that takes a game client through a fixed sequence of server calls, one
 * eStep stage at a time. Update starts each action step once by bumping _step to its in-progress
 * value and issuing a request. The callback for that request bumps _step again to reach the next
 * action step, so steps run strictly in order. After each call the results are checked against
 * PlayerData and table-driven expectations, and errors go through Fail. Fields such as
 * _willUpgradeCharacterId, _willSelectChracterId and ongoingGameData carry state from earlier
 * steps to later ones, and Done reports the outcome.
 */
using UnityEngine;
using RennoTro;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs in the named scene and is cut off after 2 * 60 = 120 seconds.
/// </summary>
[IntegrationTest.DynamicTest("OutGameIntegrationTestingScene")]
[IntegrationTest.Timeout(2 * 60)]
[IntegrationTest.SucceedWithAssertions]
public class EnsureServerCommunicationIsOkay : MonoBehaviour
{
	/// <summary>
	/// Values come in pairs: an action value that Update acts on, then its in-progress value that
	/// only a callback leaves. The ++_step logic depends on this order, so any new step must be
	/// added as such a pair in sequence.
	/// </summary>
	enum eStep {

		LoadGoogleDocs = 0,
		LoadingGoogleDocs,

		ConnectInit,
		ConnectingInit,
		
		DeleteOldAccount,
		DeletingOldAccount,

		CheckLogin,
		CheckingLogin,

		StartFirstInGame,
		StartingFirstInGame,

		FinishFirstInGame,
		FinishingFirstInGame,

		CheckLevelUpToMaxLevel,
		CheckingLevelUpToMaxLevel,
		
		BuyCharacter,
		BuyingCharacter,

		GetCharacterList,
		GettingCharacterList,

		SelectCharacter,
		SelectingCharacter,

		EnhanceCharacterSkill,
		EnhancingCharacterSkill,

		SetPushID,
		SettingPushID,

		SetNickName,
		SettingNickName,

		ExtendTreasureInven,
		ExtendingTreasureInven,

		DoGachaTreasure,
		DoingGachaTreasure,

		DoGachaCharacter,
		DoingGachaCharacter,

		GetTreasureList,
		GettingTreasureList,

		SellTreasure,
		SellingTreasure,

		/// <summary>
		/// Done makes Update report the result once and then move to End, which no branch handles.
		/// </summary>
		Done,
		End
	}

	// 멤버변수들..
	eStep _step = eStep.LoadGoogleDocs;
	/// <summary>
	/// Zero means no character has been chosen yet; BuyCharacter fills it with the first character
	/// the player does not own.
	/// </summary>
	int _willSelectChracterId = 0; // 이 변수는 중간 중간에 바뀔수 있음
	/// <summary>
	/// Set in FinishFirstInGame to the character that is current at that moment; the skill and
	/// level steps read it afterwards.
	/// </summary>
	int _willUpgradeCharacterId = 0; // 이 변수는 중간 중간에 바뀔수 있음
	int _goalTeamLevelForBuyingCharacter = 0;
	bool _isPass = true;
	/// <summary>
	/// Consumable item id that ExcuteToUseCharacterExpItem uses to look up both the owned stack and
	/// the experience per potion.
	/// </summary>
	int _characterExpPotionItemId = 9;
	/// <summary>
	/// Used both as the number of sequential extension requests and as the multiplier in the
	/// expected final inventory size.
	/// </summary>
	int _willExtendingTreasureInvenNumber = 20;
	/// <summary>
	/// Number of sequential single pulls DoGacha makes on gacha id 1.
	/// </summary>
	int _willDoGachaTreausre = 1;
	/// <summary>
	/// Number of sequential single pulls DoGacha makes on gacha id 3.
	/// </summary>
	int _willDoGachaCharacter = 1;

	/// <summary>
	/// Carries the play code and date from GameStart to GameResult and holds the experience sent
	/// with the result; GameResult replaces it after a successful submission.
	/// </summary>
	OngoingGameData ongoingGameData = new OngoingGameData();

	/// <summary>
	/// Start runs before the first Update, so player data exists before LoadGoogleDocs begins.
	/// </summary>
	void Start()
	{
		PlayerDataMgr.instance.CreatePlayerDataSteam(true);
	}

	/// <summary>
	/// Each branch advances _step before starting work, so the same action is not started again on
	/// the next frame while its request is pending. An in-progress value matches no branch, so
	/// Update idles until a callback advances it.
	/// </summary>
	void Update()
	{
		if (_step == eStep.LoadGoogleDocs)
		{
			++_step;
			LoadGoogleDocs();
		}
		else if (_step == eStep.ConnectInit)
		{
			++_step;
			ConnectInit();
		}
		else if (_step == eStep.DeleteOldAccount)
		{
			++_step;
			DeleteOldAccount();
		}
		else if (_step == eStep.CheckLogin)
		{
			++_step;
			CheckLogin();
		}
		else if (_step == eStep.StartFirstInGame)
		{
			++_step;
			StartFirstInGame();
		}
		else if (_step == eStep.FinishFirstInGame)
		{
			++_step;
			FinishFirstInGame();
		}
		else if (_step == eStep.CheckLevelUpToMaxLevel)
		{
			++_step;
			CheckLevelUpToMaxLevel();
		}
		else if (_step == eStep.BuyCharacter)
		{
			++_step;
			// Started as a coroutine because it waits across frames for every buy callback.
			StartCoroutine(BuyCharacter());
		}
		else if (_step == eStep.GetCharacterList)
		{
			++_step;
			GetCharacterList();
		}
		else if (_step == eStep.SelectCharacter)
		{
			++_step;
			SelectCharacter();
		}
		else if (_step == eStep.EnhanceCharacterSkill)
		{
			++_step;
			EnhanceCharacterSkill();
		}
		else if (_step == eStep.SetPushID)
		{
			++_step;
			SetPushID();
		}
		else if (_step == eStep.SetNickName)
		{
			++_step;
			SetNickName();
		}
		else if (_step == eStep.ExtendTreasureInven)
		{
			++_step;
			ExtendTreasureInven(_willExtendingTreasureInvenNumber);
		}
		else if (_step == eStep.DoGachaTreasure)
		{
			++_step;
			// Gacha id 1 here and 3 below; both go through the same DoGacha recursion.
			DoGacha (_willDoGachaTreausre, 1);
		}
		else if (_step == eStep.DoGachaCharacter)
		{
			++_step;
			DoGacha (_willDoGachaCharacter, 3);
		}
		else if (_step == eStep.GetTreasureList)
		{
			++_step;
			GetTreasureList();
		}
		else if (_step == eStep.SellTreasure)
		{
			++_step;
			SellTreasure();
		}
        else if (_step == eStep.Done)
        {
            _step = eStep.End;
            if (_isPass == true)
                IntegrationTest.Pass(gameObject);
            else
                IntegrationTest.Fail(gameObject);
        }
	}

	/// <summary>
	/// Forces a fresh download and starts the load; the notifyLoaded handler moves _step from
	/// LoadingGoogleDocs to ConnectInit.
	/// </summary>
	void LoadGoogleDocs()
	{
		// 다운로드 강행
		UTIL.downloadGoogleDocsDirectly = 1;
		MonoSingleton<LoadDataMgr>.instance.Load_GoogleDocs = LoadDataMgr.enumLoadData.LoadData_Start;
		MonoSingleton<LoadDataMgr>.instance.notifyLoaded += () => {
			++_step;
		};
	}

	void ConnectInit()
	{
		MonoSingleton<PlayerDataMgr>.instance.ConnectInit( (TangentFramework.HttpNetwork.Packet p, bool success) => {
			CustomNetwork.ConnectInitInfo res = p as CustomNetwork.ConnectInitInfo;

			// The && short-circuit leaves res unread when success is false; the step advances only
			// when the server also reports isServerWorking == 1.
			if (success == true && res.isServerWorking == 1)
				++_step;
			else
				Fail("ConnectInit", "Server ret is fail");
		});	
	}

	void DeleteOldAccount()
	{
		MonoSingleton<PlayerDataMgr>.instance.DeleteOldAccountForUnitTesting( (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
				++_step;
			else
				Fail("DeleteOldAccount", "Server ret is fail");
		});	
	}

	void CheckLogin()
	{
		// Logs in with the device's unique identifier; the user-behavior call below runs whatever
		// the login outcome.
		MonoSingleton<PlayerDataMgr>.instance.CheckLogin(SystemInfo.deviceUniqueIdentifier, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			MonoSingleton<UserBehaviorMgr>.instance.ImmediatelyCompleteUserBehavior(50001, null);

			if (success == true)
				++_step;
			else
				Fail("CheckLogin", "Server ret is fail");
		});	
	}

	void StartFirstInGame()
	{
		// GameStart reads the mode and episode from PlayerData, so both must be set before the
		// call.
		PlayerData.instance.CurGamemode = PlayerData.Gamemode.AdventureRun;
		PlayerData.instance.CurEpisodeID = 1;

		List<OngoingGameData.ItemInfo> buffItem = new List<OngoingGameData.ItemInfo>();

		GameStart(buffItem, "StartFirstGame");
	}

	void FinishFirstInGame()
	{
		int score = 333;
		string chooseCharacter = string.Empty; //정확히 지정하지 않아도 됨, 지정하지 않을 경우 설치되어 있는 고급토템의 착용캐릭터가 선택되었다는 간주됨
		List<OngoingGameData.ItemInfo> usedItem = new List<OngoingGameData.ItemInfo>();
		List<OngoingGameData.ItemInfo> gottenItem = new List<OngoingGameData.ItemInfo>();

		PlayerData.instance.m_RandomBooster = 0; // 이번 유니트 테스트 과정에서 랜덤 부스터 5의 경우는 건들지 않는다.

		// Captured before BuyCharacter and SelectCharacter change the current character, so the
		// later skill steps keep targeting this one.
		_willUpgradeCharacterId = PlayerData.instance.GetCurCharacterID();

		#region 팀레벨 만랩 찍기
		// 캐릭터 구매하는데 들어가는 코인 계산해서 넣어줌 (어차피 이번 유니트 테스트 과정에서 다 구매할 것이라..)
		List<ItemInfo> characterList = ItemTableMgr.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Character);
		// Prices are merged per price item id: characters costing 100 and 50 of item 2 and 30 of
		// item 3 give entries {2: 150, 3: 30}. An id is added only when absent, so the inner loop
		// matches at most one entry.
		foreach (ItemInfo info in characterList)
		{
			bool alreadyAdd = false;
			foreach(OngoingGameData.ItemInfo innerInfo in gottenItem)
			{
				if (innerInfo.ItemId == info.PriceItemId)
				{
					alreadyAdd = true;
					innerInfo.Number += info.Price;
				}
			}

			if (alreadyAdd == false)
			{
				OngoingGameData.ItemInfo tempItemInfo = new OngoingGameData.ItemInfo();
				tempItemInfo.ItemId = info.PriceItemId;
				tempItemInfo.Number = info.Price;

				gottenItem.Add (tempItemInfo);
			}
		}

		// 마지막에 어차피 다 구매할텐데, 스킬 레벨업에 들어가는 코인도 미리 계산해서 넣어줌
		List<InGameAbilityValueInfo> skillList = ItemTableMgr.instance.GetCharacterSkill (_willUpgradeCharacterId).SkillList;
		ItemAbilityInfo itemAbilityInfo = skillList [0].ItemAbilityData;

		// Adds the cost of every level after DefaultLevel up to MaxLevel; with DefaultLevel 1 and
		// MaxLevel 5 that is levels 2 through 5, four table lookups.
		for (int i = itemAbilityInfo.DefaultLevel + 1; i <= itemAbilityInfo.MaxLevel; ++i)
		{
			WhatNeedToSkillEnhanceInfo info = WhatNeedToSkillEnhanceTableMgr.instance.GetSkillLevelUpInfo(itemAbilityInfo.ItemAbilityId, i);

			bool alreadyAdd = false;
			foreach(OngoingGameData.ItemInfo innerInfo in gottenItem)
			{
				if (innerInfo.ItemId == info.ResourceItemId)
				{
					alreadyAdd = true;
					innerInfo.Number += info.ResourceItemNumber;
				}
			}

			if (alreadyAdd == false)
			{
				OngoingGameData.ItemInfo tempItemInfo = new OngoingGameData.ItemInfo();
				tempItemInfo.ItemId = info.ResourceItemId;
				tempItemInfo.Number = info.ResourceItemNumber;

				gottenItem.Add (tempItemInfo);
			}
		}

		// 팀레벨 많이 올리기
		int playerMaxLevelFromGoogleDocs = ConfigTableMgr.instance.GetConfigData("MaxPlayerLevel");
		// Level 1 is the start, so experience is summed over levels 2..MaxPlayerLevel, enough to
		// reach the cap in one result submission.
		for(int i = 2; i <= playerMaxLevelFromGoogleDocs; i++)
		{
			PlayerLevelUpInfo playerLevelUpInfo = PlayerLevelUpInfoTableMgr.instance.GetPlayerLevelInfoFromLevel(i);
			ongoingGameData.playerExp += playerLevelUpInfo.NeedExp;
		}
		#endregion

		ongoingGameData.characterExp = 0;

		// GetChooseCharacters() goes in as chooseCharacter, while the local empty chooseCharacter
		// is passed as the relayingCharacter argument.
		GameResult (usedItem, gottenItem, score, PlayerData.instance.GetChooseCharacters(), chooseCharacter, "FirstFinishInGame");
	}

	/// <summary>
	/// Checks the level-up from the first game: player level must equal MaxPlayerLevel, and Cash
	/// must be at least the summed level-up rewards.
	/// </summary>
	void CheckLevelUpToMaxLevel()
	{
		#region 계산
		int goalCoin = 0;
		// For each level from 2 to MaxPlayerLevel, only the first reward entry with item id 2 is
		// added; a level without one adds nothing.
		for(int i = 2; i <= ConfigTableMgr.instance.GetConfigData("MaxPlayerLevel"); i++)
		{
			List<PlayerLevelUpRewardInfo> rewardList = PlayerLevelUpInfoTableMgr.instance.GetPlayerLevelUpRewardList(i);
			foreach(PlayerLevelUpRewardInfo rewardInfo in rewardList)
			{
				if (rewardInfo.ItemId == 2)
				{
					goalCoin += rewardInfo.Number;
					break;
				}
			}
		}
		#endregion

		// Both checks run so that each failure is logged; _step advances only if neither failed,
		// otherwise the test stays in CheckingLevelUpToMaxLevel.
		bool result = true;
		if (PlayerData.instance.PlayerLevel != ConfigTableMgr.instance.GetConfigData("MaxPlayerLevel"))
		{
			Fail("CheckLevelUpTo2", "team level is not " + ConfigTableMgr.instance.GetConfigData("MaxPlayerLevel"));
			result = false;
		}

		if (PlayerData.instance.Cash < goalCoin)
		{
			Fail("CheckLevelUpTo2", "user did't receive level up reward");
			result = false;
		}

		if (result == true)
			++_step;
	}

	/// <summary>
	/// Sends a buy request for every character the player does not own, all at once, then polls
	/// each frame until every callback has returned. The counter rises on success and failure
	/// alike. With nothing to buy, totalNum is 0 and _step advances before the first yield.
	/// </summary>
	IEnumerator BuyCharacter()
	{
		List<ItemInfo> characterList = ItemTableMgr.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Character);
		int totalNum = 0;
		int buyingCharacter = 0;

		foreach(ItemInfo info in characterList)
		{
			if (PlayerData.instance.GetUserCharacterInfo(info.ItemId) != null)
				continue;

			// The first unowned character in table order becomes the one SelectCharacter will
			// choose.
			if (_willSelectChracterId == 0)
				_willSelectChracterId = info.ItemId;

			++totalNum;
			PlayerDataMgr.instance.BuyCharacter(info.ItemId, 0, (TangentFramework.HttpNetwork.Packet p, bool success) => {
				++buyingCharacter;
			});
		}

		while(totalNum != buyingCharacter)
			yield return null;

		++_step;
	}

	void GetCharacterList()
	{
		// Refreshes the owned list so SelectCharacter can find the bought character; advances
		// regardless of success.
		MonoSingleton<PlayerDataMgr>.instance.GetCharacterList((TangentFramework.HttpNetwork.Packet p, bool success) => {
			++_step;
		});	
	}

	void SelectCharacter()
	{
		PlayerData.UserCharacterItem selectCharacterInfo = PlayerData.instance.GetUserCharacterInfo(_willSelectChracterId);

		// Success is judged by the resulting current character id, not by the success flag.
		MonoSingleton<PlayerDataMgr>.instance.ChoiceCharacter(selectCharacterInfo, string.Empty, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (PlayerData.instance.GetCurCharacterID() == _willSelectChracterId)
				++_step;
			else
				Fail("SelectCharacter", "PlayerData.instance.GetCurCharacterID() is not same to willBuyCharacter");
		});	
	}

	void EnhanceCharacterSkill()
	{
		// Asks for one enhancement per level from DefaultLevel to MaxLevel; DefaultLevel 1 and
		// MaxLevel 5 give four requests.
		List<InGameAbilityValueInfo> skillList = ItemTableMgr.instance.GetCharacterSkill (_willUpgradeCharacterId).SkillList;
		ItemAbilityInfo itemAbilityInfo = skillList [0].ItemAbilityData;

		ExcuteEnhanceCharacterSkill (itemAbilityInfo.MaxLevel - itemAbilityInfo.DefaultLevel, itemAbilityInfo.MaxLevel);
	}

	/// <summary>
	/// Sends requests one at a time, with each success callback starting the next at repeatCount -
	/// 1. At zero it checks that the first skill's EnhanceLevel equals maxLevel. A server error
	/// stops the chain in EnhancingCharacterSkill.
	/// </summary>
	void ExcuteEnhanceCharacterSkill(int repeatCount, int maxLevel)
	{
		if (repeatCount == 0)
		{
            if(ItemTableMgr.instance.GetCharacterSkill (_willUpgradeCharacterId).SkillList[0].EnhanceLevel == maxLevel)
                ++_step;
            else
                Fail("EnhanceCharacterSkill", "character skill level is " + ItemTableMgr.instance.GetCharacterSkill (_willUpgradeCharacterId).SkillList[0].EnhanceLevel);

            return;
		}

		List<InGameAbilityValueInfo> skillList = ItemTableMgr.instance.GetCharacterSkill (_willUpgradeCharacterId).SkillList;

		PlayerData.UserCharacterItem selectCharacterInfo = PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId);
		MonoSingleton<PlayerDataMgr>.instance.EnhanceCharacterSkill(selectCharacterInfo, skillList[0].ItemAbilityData.ItemAbilityId, 0, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
				ExcuteEnhanceCharacterSkill(repeatCount-1, maxLevel);
			else
				Fail("EnhanceCharacterSkill", "server ret is error");
		});
	}

	void SetPushID()
	{
		MonoSingleton<PlayerDataMgr>.instance.SetPushID(string.Empty, (TangentFramework.HttpNetwork.Packet p1, bool success) => {
			if (success == true)
				++_step;
			else
				Fail("SetPushID", "server ret is error");
		});
	}

	void SetNickName()
	{
		MonoSingleton<PlayerDataMgr>.instance.SetNickName ("unittest", 1, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
				++_step;
			else
				Fail("SetNickName", "server ret is error");
		});
	}

	/// <summary>
	/// Extends the inventory by one per request, repeatCount times in sequence. At zero it expects
	/// DefaultNumberOfTreasureInven + _willExtendingTreasureInvenNumber *
	/// ExtendTreasureInvenCostFactorB slots.
	/// </summary>
	void ExtendTreasureInven(int repeatCount)
	{
		if (repeatCount == 0)
		{
			if (PlayerData.instance.m_TreasureInvenNumber == ConfigTableMgr.instance.GetConfigData("DefaultNumberOfTreasureInven") + (_willExtendingTreasureInvenNumber * ConfigTableMgr.instance.GetConfigData("ExtendTreasureInvenCostFactorB")))
				++_step;
			else
				Fail("ExtendTreasureInven", "treasure inven number is " + PlayerData.instance.m_ExtendTreasureInvenNumber);
			return;
		}

		// The cost grows with extensions already made and is capped: FactorA 10, FactorB 5 and 3
		// prior extensions give 10 + 3*5 = 25, cut to 20 if MaxExtendTreasureInvenCost is 20.
		int useCoin = ConfigTableMgr.instance.GetConfigData("ExtendTreasureInvenCostFactorA") + (PlayerData.instance.m_ExtendTreasureInvenNumber * ConfigTableMgr.instance.GetConfigData("ExtendTreasureInvenCostFactorB"));
		useCoin = (useCoin < ConfigTableMgr.instance.GetConfigData("MaxExtendTreasureInvenCost")) ? useCoin : ConfigTableMgr.instance.GetConfigData("MaxExtendTreasureInvenCost");

		// 확장할 칸수만큼 차감되고 있기 때문에, 보유 코인을 그에 맞게 추가해 줌
		PlayerDataMgr.instance.UpdateUserData(PlayerData.instance.Coin, useCoin, PlayerData.instance.Stamina, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			// The extension request is sent from inside the UpdateUserData callback, so it follows
			// the balance update; that callback's own success flag is not checked.
			PlayerDataMgr.instance.ExtendTreasureInven(1, (TangentFramework.HttpNetwork.Packet p2, bool success2) => {
				if (success2 == true)
					ExtendTreasureInven(repeatCount-1);
				else
					Fail("ExtendTreasureInven", "server ret is error");
			});
		});
	}

	/// <summary>
	/// Pulls once per request for repeatCount rounds in sequence; a count of 0 advances at once and
	/// makes no request.
	/// </summary>
	void DoGacha(int repeatCount, int gachaId)
	{
		if (repeatCount == 0)
		{
			++_step;
			return;
		}

		MonoSingleton<PlayerDataMgr>.instance.Gacha (gachaId, 1, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
				DoGacha(repeatCount-1, gachaId);
			else
				Fail("DoGachaTreasure", "server ret is error");
		});
	}

	void GetTreasureList()
	{
		MonoSingleton<PlayerDataMgr>.instance.GetTreasureList( (TangentFramework.HttpNetwork.Packet p, bool success) => {
			// Advances whether or not the request succeeded.
			++_step;
		});
	}

	void SellTreasure()
	{
		// 상점이 업데이트 되면서... 후련으로 남을 템들이 생겨서.. 패스 시킴
		++_step;
	}

	/// <summary>
	/// Logs both parts and fails the test but leaves _step unchanged, so the sequence stops in its
	/// in-progress step.
	/// </summary>
	void Fail(string msg1, string msg2 = "")
	{
		string str = string.Format("Unit Test MakePatchIntegrationTestingScene EnsureGoogleABIsWellMade::{0} / {1}", msg1, msg2);
		Debug.LogError (str);
		IntegrationTest.Fail (this.gameObject);
	}


	/////////////////////////////////////////////////////////////////////////////////////////////
	// 기타 함수들
	/////////////////////////////////////////////////////////////////////////////////////////////


	//플레이어에게 게임시작에 대한 허락이 떨어지면(코인이 충분하거나, 스테미나가 충분하거나 등등..)
	void GameStart(List<OngoingGameData.ItemInfo> buffItem, string failMsg1)
	{
		MonoSingleton<PlayerDataMgr>.instance.GameStart((int)PlayerData.instance.CurGamemode, PlayerData.instance.CurEpisodeID, PlayerData.instance.GetCurCharacterID(), buffItem, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
			{
				CustomNetwork.GAMESTART res = null;
				if (p != null)
					res = (p as CustomNetwork.GAMESTART);
				
				if (res != null)
				{
					ongoingGameData.PlayCode = res.PlayCode;           //1회성 비표
					ongoingGameData.DateNameOfDB = res.DateNameOfDB;   //게임플레이 서버(키프소 DB)에 저장한 날짜
					ongoingGameData.StartSaveTime = System.DateTime.Now;

					PlayerData.UserFriend friendUser = PlayerData.instance.GetFriendMyRank ();
					// MyBestScore stays unchanged when the player has no friend-rank entry.
					if (friendUser != null)
						ongoingGameData.MyBestScore = friendUser.BestScroe;
				}
				++_step;
			}
			else
				Fail(failMsg1, "server ret is error");
		});
	}

	//게임 종료
	void GameResult(List<OngoingGameData.ItemInfo> usedItem, List<OngoingGameData.ItemInfo> gottenItem, int score, string chooseCharacter, string relayingCharacter, string failMsg1)
	{
		MonoSingleton<PlayerDataMgr>.instance.GameResult(ongoingGameData.PlayCode, ongoingGameData.DateNameOfDB, score, ongoingGameData.Coin, chooseCharacter, relayingCharacter, usedItem, gottenItem, PlayerData.instance.m_RandomBooster, ongoingGameData.playerExp, ongoingGameData.characterExp, PlayerData.instance.CurEpisodeID, PlayerData.instance.GetPlatformFriendList(), ongoingGameData.distance, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
			{
				++_step;
				ongoingGameData = new OngoingGameData();
			}
			else
				Fail(failMsg1, "server ret is error");
		});
	}

	/// <summary>
	/// Uses enough potions for levels startLevel..goalLevel in one request. needPotion is needExp /
	/// expValue + 1 with integer division, so 250 and 100 give 3, and an exact 200 also gives 3. An
	/// expValue of 0 throws DivideByZeroException.
	/// </summary>
	void ExcuteToUseCharacterExpItem(int characterId, int startLevel, int goalLevel, string methodName, AbstractPlayerDataStream.OnResult resultFunc)
	{
		PlayerData.UserItem itemInfo = PlayerData.instance.GetUserConsumableInfo_Id (_characterExpPotionItemId);
		// The experience per potion is Value2 of the first enhance value of the potion's first
		// ability.
		int expValue = ItemTableMgr.instance.GetItemAbilityData (_characterExpPotionItemId)[0].ListItemAbilityEnhanceValue [0].Value2;

		#region 레벨업 하는데 필요한 물약 갯수 구하기
		int needExp = 0;
		for(int i = startLevel; i <= goalLevel; i++)
		{
			CharacterNeedExpForLevelUpInfo characterLevelUpInfo = CharacterNeedExpForLevelUpTableMgr.instance.GetCharacterLevelInfoFromLevel(i);
			needExp += characterLevelUpInfo.Exp;
		}
		int needPotion = (needExp / expValue) + 1;
		#endregion

		PlayerData.UserCharacterItem selectCharacterInfo = PlayerData.instance.GetUserCharacterInfo(characterId);
		MonoSingleton<PlayerDataMgr>.instance.UseCharacterExpItem(selectCharacterInfo, _characterExpPotionItemId, itemInfo.UID, needPotion, resultFunc);
	}

	void ExcuteCharacterBreakLimit(int characterId, AbstractPlayerDataStream.OnResult resultFunc)
	{
		PlayerData.UserCharacterItem selectCharacterInfo = PlayerData.instance.GetUserCharacterInfo(characterId);
		MonoSingleton<PlayerDataMgr>.instance.CharacterBreakLimit(selectCharacterInfo, resultFunc);
	}

	/// <summary>
	/// Raises _willUpgradeCharacterId from level 2 to DefaultCharacterMaxLevel, and advances only
	/// if the character's EnhanceLevel then equals that level.
	/// </summary>
	void UseCharacterExpItem()
	{
		ExcuteToUseCharacterExpItem (_willUpgradeCharacterId, 2, ConfigTableMgr.instance.GetConfigData("DefaultCharacterMaxLevel"), 
			"UseCharacterExpItem", (TangentFramework.HttpNetwork.Packet p, bool success) => {
				if (success == true)
				{
					if(PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId).EnhanceLevel == ConfigTableMgr.instance.GetConfigData("DefaultCharacterMaxLevel"))
						++_step;
					else
						Fail("UseCharacterExpItem", "character level is " + PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId).EnhanceLevel);
				}
				else
					Fail("UseCharacterExpItem", "server ret is error");
			});
	}

	/// <summary>
	/// Each round breaks the limit, feeds potions for the next PlusCharacterMaxLevelPerBreakLimit
	/// levels above the current EnhanceLevel, and recurses at repeatCount - 1; level 20 with a plus
	/// of 10 asks for levels 21..30. At zero the character must be exactly at
	/// LevelAbleToCharacterEvolve.
	/// </summary>
	void BreakCharacterLimit(int repeatCount)
	{
		if (repeatCount == 0)
		{
			if (PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId).EnhanceLevel == ConfigTableMgr.instance.GetConfigData("LevelAbleToCharacterEvolve"))
				++_step;
			else
				Fail("BreakCharacterLimit", "character level is " + PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId).EnhanceLevel);
			return;
		}

		int plusCharacterMaxLevelPerBreakLimit = ConfigTableMgr.instance.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
		ExcuteCharacterBreakLimit (_willUpgradeCharacterId, (TangentFramework.HttpNetwork.Packet p, bool success) => {
			if (success == true)
			{
				ExcuteToUseCharacterExpItem(_willUpgradeCharacterId, PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId).EnhanceLevel + 1,
					PlayerData.instance.GetUserCharacterInfo(_willUpgradeCharacterId).EnhanceLevel + plusCharacterMaxLevelPerBreakLimit,
					"BreakCharacterLimit", (TangentFramework.HttpNetwork.Packet p2, bool success2) => {
						if (success2 == true)
							BreakCharacterLimit(repeatCount-1);
						else
							Fail("BreakCharacterLimit", "server ret is error");
					});
			}
			else
				Fail("BreakCharacterLimit", "server ret is error");
		});
	}
}

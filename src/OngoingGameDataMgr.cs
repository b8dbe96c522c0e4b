/*
 * Tracks one runner round from start to result and keeps it on disk so an unsent result survives a
 * restart. StartGame asks the server for a play code (the tutorial skips this), and
 * StartGame_PostProcessing then builds a fresh OngoingGameData, loads the in-game objects and
 * starts the run. During play, GainItem, AddScore, AddDistance and AddPlayTime add items, score,
 * experience and quest progress into that one shared object, and report quest targets reached to
 * the in-game UI. SendGameResultToServer reports the round; on success PlayGachaEffect records
 * quest behaviors, clears the saved round and shows popups before the stored callback runs. At
 * launch CheckGameResultLeft_AndHandleIfExist reloads a saved round and either resends it through
 * a result popup or discards it.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;
using TomRunner;
using DG.Tweening;
using LitJson;

public class OngoingGameDataMgr : MonoSingleton<OngoingGameDataMgr>, IListener
{
    /// <summary>
    /// Seconds Update lets pass before it clears the change flag.
    /// </summary>
    private const float termOfSaving = 3f;

    /// <summary>
    /// Caller continuation stored by CheckGameResultLeft_AndHandleIfExist and run after a resent
    /// result or after PlayGachaEffect; StartGame_PostProcessing clears it when a new round begins.
    /// </summary>
    private Action		callback				= null;
	/// <summary>
	/// The live round state; the methods below read and replace this one object, and saveData
	/// writes it.
	/// </summary>
	private OngoingGameData	ongoingGameData		= new OngoingGameData();
    /// <summary>
    /// Storage key used by both saveData and loadData, so the two must keep the same value.
    /// </summary>
    private string		strOngoingGameDataForSave = "OngoingGameData";
    /// <summary>
    /// Set by both GainItem overloads and cleared by Update.
    /// </summary>
    private bool		isChanged				= false;
    /// <summary>
    /// Config multiplier that calcExp applies to play time; read once in Init.
    /// </summary>
    private int			TeamEXPCalculationFactor;
    private bool		inGameInitUI			= false;
    private float		curTimeForSave			= 0f;
    /// <summary>
    /// Stays true after the first run so InGameRoot and PlatformPoolManager are instantiated only
    /// once per manager lifetime; later runs just reactivate the root.
    /// </summary>
    private bool		isInstantiatedInGamePrefab;


	/// <summary>
	/// Writes the round to storage on pause, mode change and day/night change, so the latest
	/// in-game state survives if the app dies there; every event returns true.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		if (eventName == "InGame_Pause" || eventName == "SetInGameMode" || eventName == "SetInGameDayAndNight")
		{
			saveData();
		}

		return true;
	}

	public bool InGameLoad {
		get { return inGameInitUI; }
		set { inGameInitUI = value; }
	}

    public override void Init()
    {
		// Must run before any round, because calcExp multiplies by this factor and it is zero
		// until set.
		TeamEXPCalculationFactor = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TeamEXPCalculationFactor");

		MonoSingleton<ListenerManager>.instance.AddListener(this, 0);
    }

    void Update()
    {
		// smoothDeltaTime is used, so the timer follows the smoothed frame time rather than the
		// raw one.
		curTimeForSave += Time.smoothDeltaTime;

		if (curTimeForSave > termOfSaving && isChanged)
		{
			curTimeForSave = 0f;
			isChanged = false;
		}
    }

    public override void Quit()
    {
        base.Quit();
    }

    /// <summary>
    /// Only the pause transition (true) saves; resuming does nothing here.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            SaveDataIfInGame();
    }

    void OnApplicationQuit()
    {
        SaveDataIfInGame();
    }

    /// <summary>
    /// Entry point for a new round. A null lobby item list becomes empty, so later code can index
    /// it without a check.
    /// </summary>
    public void StartGame(PlayerData.Gamemode mode, List<OngoingGameData.ItemInfo> ListUsedItemWhileLobby = null)
    {
		MonoSingleton<PlayerData>.instance.CurGamemode = mode;

		if (ListUsedItemWhileLobby == null)
			ListUsedItemWhileLobby = new List<OngoingGameData.ItemInfo>();

		this.InGameLoad = false;

		// The in-game UI builder is switched on before the server replies; if the start request
		// fails, it stays on.
		UIBuilderMgr.SetActive("UIBuilderInGame", true);
		UIBuilderMgr.SetActive("UIBuilderOutGame", false);

		SendPacketToServer_StartGame(ListUsedItemWhileLobby);
    }

    /// <summary>
    /// On launch, decides what to do with a round left in storage. With no valid round, the
    /// callback runs at once and nothing is stored.
    /// </summary>
    public void CheckGameResultLeft_AndHandleIfExist(Action _callback)
    {
        loadData();

        if (!ongoingGameData.IsValid)
        {
            _callback();

            return;
        }

        if (_callback != null)
            callback = _callback;

        // A saved round is resent only when its connection mode matches the current one and it is
        // under seven days old; any other saved round falls through and is discarded.
        if (IsThereGameResultLeftForChangeConnectMode())
        {
            if (!CheckTimeWhenPassedOneWeeks())
            {
                // Choosing the popup sends the result with isFeedbackOfPopup true, which later
                // resets the data and runs the stored callback, so the callback is not run here.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageResult", null, (str) =>
                {
                    SendGameResultToServer(isFeedbackOfPopup: true);
                }, true);

                return;
            }
        }

        // Discarding means saving an empty round over the old one, so the same result is not
        // offered again on the next launch.
        ongoingGameData = new OngoingGameData();

        saveData();

        if (_callback != null)
            _callback();
    }

    public void ClearData()
    {
        ongoingGameData = new OngoingGameData();

        saveData();
    }

    /// <summary>
    /// Adds one pickup by the runner and returns the count credited. The count is scaled by
    /// abilities and buffs, and the same count also goes to quest progress.
    /// </summary>
    public int GainItem(int _id, TomRunnerController runner)
    {
        ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(_id);

        if (item == null)
            return 0;

        //캐릭터 보이스 알림
        int gurantee = UnityEngine.Random.Range(0, 100);
        // Coins and score pickups never trigger the voice line. Other items roll 0 to 99 and play
        // it when the roll is at or below the configured percent.
        if (item.ItemType != ItemTableMgr.ItemInfo_ItemType.InGameCoin && item.ItemType != ItemTableMgr.ItemInfo_ItemType.InGameScore)
        {
            if (gurantee <= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ItemGainCharacterVoicePlayPercent"))
                MonoSingleton<ListenerManager>.instance.SendDirectEvent("CharacterVoice_" + CharacterVoiceMgr.CharacterVoiceType.GainItem.ToString());
        }

        // The first pickup of an id creates its entry, so later pickups only add to Number.
        if (!ongoingGameData.listGainingItem.ContainsKey(_id))
        {
            ongoingGameData.listGainingItem[_id] = new OngoingGameData.ItemInfo();
            ongoingGameData.listGainingItem[_id].ItemId = (_id);
        }

        var gainedNum = GetGainItemNumber(item, runner);

		ongoingGameData.listGainingItem[_id].Number += gainedNum;

		// Coin total is recomputed from all coin entries after each coin pickup. Score items are
		// not totalled here; Score changes on the next AddScore.
		if (item.ItemType == ItemTableMgr.ItemInfo_ItemType.InGameCoin)
		{
			calcCoin();
		}

		if (item.InGameItemType == TomInGameObject.TYPE.MysteryBox && StageInGame.SetCount_MysteryBox_Handler != null)
			StageInGame.SetCount_MysteryBox_Handler(_id);

		AddUserBehavior(_id, (long)gainedNum);

		isChanged = true;

        return gainedNum;
    }

	/// <summary>
	/// Adds a fixed count without ability, buff or double scaling and without the voice roll, for
	/// grants that bypass the runner.
	/// </summary>
	public void GainItem(int _id, int number)
    {
        ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(_id);

		if (item == null)
			return;

        if (!ongoingGameData.listGainingItem.ContainsKey(_id))
        {
			ongoingGameData.listGainingItem[_id] = new OngoingGameData.ItemInfo();
			ongoingGameData.listGainingItem[_id].ItemId = (_id);
        }

        ongoingGameData.listGainingItem[_id].Number += number;

        if (item.ItemType == ItemTableMgr.ItemInfo_ItemType.InGameCoin)
        {
            calcCoin();
        }

        if (item.InGameItemType == TomInGameObject.TYPE.MysteryBox && StageInGame.SetCount_MysteryBox_Handler != null)
            StageInGame.SetCount_MysteryBox_Handler(_id);

        AddUserBehavior(_id, (long)number);

		isChanged = true;
	}

	/// <summary>
	/// Sums gained counts of every item whose table type is MysteryBox; ids missing from the item
	/// table are skipped.
	/// </summary>
	public int GetMysteryBoxCount()
	{
		var enumerator = ongoingGameData.listGainingItem.GetEnumerator();
		int count = 0;

		while (enumerator.MoveNext())
		{
			ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(enumerator.Current.Value.ItemId);

			if (item == null)
				continue;

			if (item.InGameItemType == TomInGameObject.TYPE.MysteryBox)
				count += enumerator.Current.Value.Number;
		}

		return count;
	}

    /// <summary>
    /// Items other than coins and score count as 1. For coins or score, the base ability value is 0
    /// when the item has none. The first buff is added, then a second buff is computed from that
    /// new total, and the result is doubled last. Example: base 10, first buff 5, second buff 0
    /// gives 15, or 30 with double coin.
    /// </summary>
    int GetGainItemNumber(ItemInfo info, TomRunnerController runner)
    {
        int gainedNum = 1;

		if (info.ItemType == ItemTableMgr.ItemInfo_ItemType.InGameCoin)
		{
			ItemAbilityInfo abilityInfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(info.ItemId, ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame);

			if (abilityInfo == null)
				gainedNum = 0;
			else
				gainedNum = abilityInfo.GetAbilityValue();

            //추가 획득량 계산
            gainedNum += (int)runner.GetBuffValue(ItemTableMgr.Ability_Effect.AddCoinYieldDuringIngame, info.ItemId, gainedNum);

            gainedNum += (int)runner.GetBuffValue(ItemTableMgr.Ability_Effect.AddCoinItemYieldDuringIngame, info.ItemId, gainedNum);

            //더블 코인 계산
            gainedNum = gainedNum * (runner.IsDoubleCoin() ? 2 : 1);
        }
		else if (info.ItemType == ItemTableMgr.ItemInfo_ItemType.InGameScore)
		{
			ItemAbilityInfo abilityInfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityValueInGameItem(info.ItemId, ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame);

			if (abilityInfo == null)
				gainedNum = 0;
			else
				gainedNum = abilityInfo.GetAbilityValue();

            //추가 획득량 계산
            gainedNum += (int)runner.GetBuffValue(ItemTableMgr.Ability_Effect.AddScoreYieldDuringIngame, info.ItemId, gainedNum);

            gainedNum += (int)runner.GetBuffValue(ItemTableMgr.Ability_Effect.AddScoreItemYieldDuringIngame, info.ItemId, gainedNum);

            //더블 스코어 계산
            gainedNum = gainedNum * (runner.IsDoubleScore() ? 2 : 1);
        }

		return gainedNum;
    }
	/// <summary>
	/// Play time feeds calcExp, but experience is recalculated only inside AddScore.
	/// </summary>
	public void AddPlayTime(float t)
	{
		ongoingGameData.PlayTime += t;
	}
	public void AddDistance(int s)
	{
		ongoingGameData.distance += s;
	}

	/// <summary>
	/// Each score step also recomputes experience and the total Score, so both only move when this
	/// is called.
	/// </summary>
	public void AddScore(int s)
	{
		ongoingGameData.scoreDistance += s;

		calcExp ();

		calcScore();
	}

	/// <summary>
	/// Replaces rather than adds; the value enters Score at the next calcScore.
	/// </summary>
	public void ApplyActiveSkillScore(long s)
	{
		ongoingGameData.ApplyActiveSkillScore = s;
	}

	public long GetScore()
	{
		return ongoingGameData.Score;
	}

	public long GetLevelBonus()
	{
		return ongoingGameData.levelBonus;
	}

	public long GetMyBestScore()
	{
		return ongoingGameData.MyBestScore;
	}

	/// <summary>
	/// Sums counts over gained items whose table ItemType matches; used for the coin total and the
	/// score-item part of Score.
	/// </summary>
	public int GetItemNumberByItemType(ItemTableMgr.ItemInfo_ItemType type)
	{
		var enumerator = ongoingGameData.listGainingItem.GetEnumerator();

		int result = 0;

		while (enumerator.MoveNext())
		{
			ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(enumerator.Current.Value.ItemId);

			if (item.ItemType == type)
				result += enumerator.Current.Value.Number;
		}

		return result;
	}

	/// <summary>
	/// Same sum, keyed on the in-game object type instead of the table ItemType.
	/// </summary>
	public int GetItemNumberByInGameItemType(TomInGameObject.TYPE type)
	{
		var enumerator = ongoingGameData.listGainingItem.GetEnumerator();

		int result = 0;

		while (enumerator.MoveNext())
		{
			ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(enumerator.Current.Value.ItemId);

			if (item.InGameItemType == type)
				result += enumerator.Current.Value.Number;
		}

		return result;
	}

	public int GetItemNumber(int _id)
	{
        if (ongoingGameData.listGainingItem.ContainsKey(_id))
            return ongoingGameData.listGainingItem[_id].Number;

        return 0;
	}

    /// <summary>
    /// Returns the live object, so changes made through it go into the next save.
    /// </summary>
    public OngoingGameData GetOnGoingGameData()
	{
		return ongoingGameData;
	}

	/// <summary>
	/// Sends the finished round. The level-up check runs before the send, so it compares against
	/// the level the player had before this round's experience. Example: at level 5 with max 50, if
	/// stored experience plus this round's maps to level 6, the level-up popup is queued.
	/// </summary>
	public void SendGameResultToServer(bool isFeedbackOfPopup = false)
	{
		bool LevelupPopup = false;
		if (MonoSingleton<PlayerData>.instance.PlayerLevel < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxPlayerLevel") &&
		MonoSingleton<PlayerData>.instance.PlayerLevel < MonoSingleton<PlayerLevelUpInfoTableMgr>.instance.GetPlayerLevelInfoFromExp(MonoSingleton<PlayerData>.instance.PlayerExp + ongoingGameData.playerExp).Level)
		{
			LevelupPopup = true;
		}

		// Relay item id kept in PlayerPrefs; it is cleared below only on success.
		var PlayedItemId = PlayerPrefs.GetString("Relay_PlayedItemId");
		var Characters = MonoSingleton<PlayerData>.instance.GetChooseCharacters();
		// TotalScore and Coin are what the server receives. Item lists are sent as copies built by
		// GetUseItemList and GetResultItemList.
		MonoSingleton<PlayerDataMgr>.instance.GameResult(ongoingGameData.PlayCode, ongoingGameData.DateNameOfDB, ongoingGameData.TotalScore, ongoingGameData.Coin, Characters, PlayedItemId,
			GetUseItemList(ongoingGameData.listUsedItemWhileRunning), GetResultItemList(ongoingGameData.listGainingItem), MonoSingleton<PlayerData>.instance.m_RandomBooster, ongoingGameData.playerExp, ongoingGameData.characterExp, MonoSingleton<PlayerData>.instance.CurEpisodeID, MonoSingleton<PlayerData>.instance.GetPlatformFriendList(), ongoingGameData.MileStone, (p, success) =>
		{
			// On failure nothing is reset, so the round stays valid for a later resend.
			if (success)
			{
				GAHelper.GALogEvent(GAHelper.GAEventCategory.InGame, "AdvOver", string.Empty, ongoingGameData.TotalScore);

				UIBuilderMgr.SetActive("UIBuilderOutGame", true);
				UIBuilderMgr.SetActive("UIBuilderInGame", false);
				MonoSingleton<ListenerManager>.instance.SendDirectEvent("OpenUI_StageLobby_AfterInGameEnd");
				MonoSingleton<PlayerData>.instance.m_RelayCharacterId = 0;
				PlayerPrefs.SetString("Relay_PlayedItemId", string.Empty);

				// The best-score effect object is hidden here before the lobby shows.
				StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ScoreBestEffect"), Vector3.zero, Vector3.one).SetActive(false);

				PlayerData.EpisodeBestScore myEpisodeDistance = MonoSingleton<PlayerData>.instance.GetMyEpisodeDistance(MonoSingleton<PlayerData>.instance.CurEpisodeID);
				if (myEpisodeDistance != null)
				{
					// The two checks are independent and each writes both distances; the second
					// keeps the LastDistance written by the first when both are exceeded.
					if (myEpisodeDistance.LastDistance < ongoingGameData.MileStone)
						MonoSingleton<PlayerData>.instance.SetMyEpisodeDistance(MonoSingleton<PlayerData>.instance.CurEpisodeID, myEpisodeDistance.LongestDistance, ongoingGameData.MileStone);

					// Example: stored longest 5 and last 3 with MileStone 7: the first call writes
					// (5, 7) and the second writes (7, 7). With MileStone 4, only the first call
					// runs and writes (5, 4).
					if (myEpisodeDistance.LongestDistance < ongoingGameData.MileStone)
						MonoSingleton<PlayerData>.instance.SetMyEpisodeDistance(MonoSingleton<PlayerData>.instance.CurEpisodeID, ongoingGameData.MileStone, myEpisodeDistance.LastDistance < ongoingGameData.MileStone ? ongoingGameData.MileStone : myEpisodeDistance.LastDistance);
				}
				else
					MonoSingleton<PlayerData>.instance.SetMyEpisodeDistance(MonoSingleton<PlayerData>.instance.CurEpisodeID, ongoingGameData.MileStone, ongoingGameData.MileStone);

				// Rewards and the quest reporting in PlayGachaEffect only happen for a freshly
				// played round; a resend from the popup resets the saved round and runs the
				// stored callback.
				if (!isFeedbackOfPopup)
				{
					// The server reply is cast to GAMERESULT for its reward box list.
					CustomNetwork.GAMERESULT resultinfo = p as CustomNetwork.GAMERESULT;
					StartCoroutine(PlayGachaEffect(resultinfo, LevelupPopup));
				}
				else
				{
					ongoingGameData = new OngoingGameData();
					saveData();

					if (callback != null)
						callback();
				}
			}
		});
	}

	/// <summary>
	/// Reports quest progress first, while ongoingGameData still holds the round, then clears and
	/// saves it so the same result is not resent. After that it shows box, rank and level-up popups
	/// in order and runs the stored callback.
	/// </summary>
	IEnumerator PlayGachaEffect(CustomNetwork.GAMERESULT resultinfo, bool LevelupPopup)
	{
		//Add UserBehavior
		AddUserBehavior(QuestTableMgr.PostconditionType.ReachScore_PlayInGame, ongoingGameData.TotalScore);
		// Each finished round counts once toward play-count quests; play time is truncated to
		// whole units.
		AddUserBehavior(QuestTableMgr.PostconditionType.ReachCount_PlayInGame, 1);
		AddUserBehavior(QuestTableMgr.PostconditionType.ReachTime_PlayInGame, (long)ongoingGameData.PlayTime);
		if (resultinfo.getrewardrandomboxs != null && resultinfo.getrewardrandomboxs.Length > 0)
			AddUserBehavior(QuestTableMgr.PostconditionType.InGameGetGachaBox, resultinfo.getrewardrandomboxs.Length);
		MonoSingleton<UserBehaviorMgr>.instance.OnInGameUserBehavior(ongoingGameData.listUserBehaviorOfGainingItem);

		List<int> gainItemId = new List<int>();
		// Item ids are copied before the reset below, because the box popup needs them after the
		// data is replaced.
		gainItemId.AddRange(ongoingGameData.listGainingItem.Keys);

		//Clear 
		ongoingGameData = new OngoingGameData();
		saveData();

		if (resultinfo.getrewardrandomboxs != null && resultinfo.getrewardrandomboxs.Length > 0)
		{
			MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupResultBoxOpen", UTIL.Hash("CustomNetworkResultInfo", resultinfo, "GainItemIdList", gainItemId), (str) =>
			{
				if (str == "No")
				{

				}
			}, false);

			// Waits frame by frame until another part of the game sets IsEndGachaEffect; the flag
			// is reset right after so the next round waits again.
			while (!MonoSingleton<PlayerData>.instance.IsEndGachaEffect)
				yield return null;
		}
		MonoSingleton<PlayerData>.instance.IsEndGachaEffect = false;
		MonoSingleton<StageMgr>.instance.SetCurStage("StageLobby");

		if (MonoSingleton<PlayerDataMgr>.instance.OnlineMode && GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
		{
			PlayerData.UserFriend myrank = MonoSingleton<PlayerData>.instance.GetFriendMyRank();
			if (myrank != null)
			{
				// With no previous rank recorded, the player is treated as last, taking the friend
				// list size as the old rank.
				if (MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank == 0)
					MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank = MonoSingleton<PlayerData>.instance.GetFriendRankList().Count;

				// A smaller rank number counts as a climb; for example going from 8 to 5 opens the
				// boast popup.
				if (MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank > myrank.Rank)
				{
					var list = MonoSingleton<PlayerData>.instance.GetFriendRankList().FindAll(item => { return item.Rank != 0 && item.Rank <= MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank && item.Rank > myrank.Rank; });
					if (list != null)
					{
						MonoSingleton<StageMgr>.instance.OpenPopup("StageRankingBoast", null, (str) =>
						{
						}, false);
					}
				}
			}
		}

		if (LevelupPopup)
			MonoSingleton<StageMgr>.instance.OpenPopup("StagePlayerLevelUp", null, (str) => { }, false);

        // Runs after all popups were opened, whether or not the caller set a callback.
        if(callback != null)
            callback();
	}

	/// <summary>
	/// Returns the entry for an item used during this round, or null if the id was never used.
	/// </summary>
	public OngoingGameData.ItemInfo GetUseItemInfo(int id)
	{
		if (!ongoingGameData.listUsedItemWhileRunning.ContainsKey(id))
			return null;

		return ongoingGameData.listUsedItemWhileRunning[id];
	}

    public Dictionary<int, OngoingGameData.ItemInfo> GetUseItemList()
	{
		return ongoingGameData.listUsedItemWhileRunning;
	}

	/// <summary>
	/// Saving right after the run starts writes a valid round with its play code, so a crash
	/// mid-run leaves something for CheckGameResultLeft_AndHandleIfExist to find.
	/// </summary>
	public void ExcuteToStartGame()
	{
		TomInGameManager inGameManager = (TomInGameManager)TomRunner.InGameManager.Instance;

		inGameManager.StartGame();

		saveData();
	}

	private void saveData()
    {
		TangentFramework.Utils.SaveWithEncrypt(ongoingGameData, strOngoingGameDataForSave);
    }

    /// <summary>
    /// Loads into the existing object. If decryption or parsing throws on the Distribution server,
    /// the round is replaced with an empty one and saved. On other server types the exception is
    /// swallowed and the object keeps whatever it held.
    /// </summary>
    private void loadData()
    {
		try {
			TangentFramework.Utils.LoadWithDecrypt(strOngoingGameDataForSave, ongoingGameData);
		} catch {
			if (MonoSingleton<PlayerData>.instance.ServerType == PlayerData.eServerType.Distribution)
			{
				ongoingGameData = new OngoingGameData();
				saveData();
			}
		}
    }

    /// <summary>
    /// Copies each entry into a new ItemInfo so the sent list does not share objects with the
    /// dictionary; order follows dictionary enumeration.
    /// </summary>
    private List<OngoingGameData.ItemInfo> GetUseItemList(Dictionary<int, OngoingGameData.ItemInfo> dicitemlist)
	{
		List<OngoingGameData.ItemInfo> _itemList = new List<OngoingGameData.ItemInfo>();

		var enumerator = dicitemlist.GetEnumerator();

		while (enumerator.MoveNext())
		{
			OngoingGameData.ItemInfo _itemInfo = new OngoingGameData.ItemInfo();
            
			_itemInfo.ItemId = enumerator.Current.Value.ItemId;
			_itemInfo.Number = enumerator.Current.Value.Number;
			
			_itemList.Add(_itemInfo);
		}

		return _itemList;
	}

    /// <summary>
    /// Same copying as GetUseItemList, used for the gained items.
    /// </summary>
    private List<OngoingGameData.ItemInfo> GetResultItemList(Dictionary<int, OngoingGameData.ItemInfo> dicitemlist)
    {
        List<OngoingGameData.ItemInfo> _itemList = new List<OngoingGameData.ItemInfo>();

        var enumerator = dicitemlist.GetEnumerator();

        while (enumerator.MoveNext())
        {
            OngoingGameData.ItemInfo _itemInfo = new OngoingGameData.ItemInfo();

            _itemInfo.ItemId = enumerator.Current.Value.ItemId;
            _itemInfo.Number = enumerator.Current.Value.Number;

            _itemList.Add(_itemInfo);
        }

        return _itemList;
    }

    void SaveDataIfInGame()
    {
		// The StageMgr check first tests that the singleton still exists, which matters during
		// application quit; saving happens only while StageInGame is the current stage.
		if (MonoSingleton<StageMgr>.instance && MonoSingleton<StageMgr>.instance.CurStageName == "StageInGame")
		    saveData();
    }

    void SendPacketToServer_StartGame(List<OngoingGameData.ItemInfo> ListUsedItemWhileLobby)
	{
        // The tutorial skips the server and goes straight to post-processing with no packet and
        // success set to true.
        if (MonoSingleton<PlayerData>.instance.CurGamemode == PlayerData.Gamemode.AdventureRunTutorial)
        {
            StartCoroutine(StartGame_PostProcessing(ListUsedItemWhileLobby, null, true));
        }
        else
        {
            MonoSingleton<PlayerDataMgr>.instance.GameStart((int)MonoSingleton<PlayerData>.instance.CurGamemode, MonoSingleton<PlayerData>.instance.CurEpisodeID, MonoSingleton<PlayerData>.instance.GetCurCharacterID(), ListUsedItemWhileLobby, (p, success) =>
            {
                // Post-processing runs in both outcomes; it does nothing when success is false.
                StartCoroutine(StartGame_PostProcessing(ListUsedItemWhileLobby, p, success));

                GAHelper.GALogEvent(GAHelper.GAEventCategory.InGame, "AdvStart", string.Empty, MonoSingleton<PlayerData>.instance.CurEpisodeID);
            });
        }
	}

    /// <summary>
    /// Builds the new round once the server has answered. It waits for the loading screen, creates
    /// or reactivates the in-game objects, resets the round data and hands off to
    /// ExcuteToStartGame.
    /// </summary>
    IEnumerator StartGame_PostProcessing(List<OngoingGameData.ItemInfo> ListUsedItemWhileLobby, TangentFramework.HttpNetwork.Packet p, bool success)
    {
        if (success)
        {
            // Outside a tutorial, waits until the loading screen raises its tip flag, then lowers
            // it so the next load waits again.
            if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
            {
                while (!StageInGameLoading.Get_SetTipTextTime)
                    yield return null;
                StageInGameLoading.Get_SetTipTextTime = false;
            }
            yield return null;

            if (!isInstantiatedInGamePrefab && !GameDefine.WhetherUseResourceScene)
            {
                isInstantiatedInGamePrefab = true;

                Instantiate(MonoSingleton<ObjectMgr>.instance.GetObject("InGameRoot"));
                Instantiate(MonoSingleton<ObjectMgr>.instance.GetObject("PlatformPoolManager"));
                yield return null;
            }
            else
                InGameRootController.SetActiveRoot(true);

            CustomNetwork.GAMESTART gamestart = null;
            if (p != null)
                gamestart = p as CustomNetwork.GAMESTART;

            // A new round drops any callback left from the launch check, so finishing this round
            // does not run it.
            callback = null;
            ongoingGameData = new OngoingGameData();
            ongoingGameData.IsValid = true;
            // Tutorial rounds keep the default StartSaveTime, which the one-week check compares
            // against.
            if (MonoSingleton<PlayerData>.instance.CurGamemode != PlayerData.Gamemode.AdventureRunTutorial) ongoingGameData.StartSaveTime = DateTime.Now;
            if (gamestart != null)
            {
                ongoingGameData.PlayCode = gamestart.PlayCode;
                ongoingGameData.DateNameOfDB = gamestart.DateNameOfDB;
                ongoingGameData.StartSaveTime = DateTime.Now;
                ongoingGameData.MileStone = 0;

                PlayerData.UserFriend myrank = MonoSingleton<PlayerData>.instance.GetFriendMyRank();
                if (myrank != null)
                    ongoingGameData.MyBestScore = myrank.BestScroe;
            }


            //로비에서 사용한 부스터 넣기
            AddUsedItemWhileRunning(ListUsedItemWhileLobby);

            MonoSingleton<StageMgr>.instance.SetCurStage("StageInGame");

            MonoSingleton<OngoingGameDataMgr>.instance.ExcuteToStartGame();
        }
    }

    /// <summary>
    /// True when a round with no play code is saved and the game is offline, or a round with a play
    /// code is saved and the game is online. Example: PlayCode 0 while online gives false, and the
    /// round is discarded.
    /// </summary>
    bool IsThereGameResultLeftForChangeConnectMode()
    {
        if ((ongoingGameData.PlayCode == 0 && !MonoSingleton<PlayerDataMgr>.instance.OnlineMode) ||
            (ongoingGameData.PlayCode > 0 && MonoSingleton<PlayerDataMgr>.instance.OnlineMode))
            return true;

        return false;
    }

    /// <summary>
    /// True when 7 or more days have passed since StartSaveTime; at 6.9 days the result popup is
    /// still offered.
    /// </summary>
    bool CheckTimeWhenPassedOneWeeks()
    {
        if (ongoingGameData == null)
            return false;

        if ((DateTime.Now - ongoingGameData.StartSaveTime).TotalDays >= 7)
            return true;

        return false;
    }

	/// <summary>
	/// Records quest progress for one gained item under every quest postcondition type the item
	/// maps to. Entries are keyed by item id and type, so repeats add to one entry.
	/// </summary>
	public void AddUserBehavior(int itemid, long number)
	{
		List<QuestTableMgr.PostconditionType> postconditiontypelist = MonoSingleton<QuestTableMgr>.instance.GetPostConditionTypeList(itemid);
		if (postconditiontypelist == null)
			return;

		for (int i = 0; i < postconditiontypelist.Count; i++)
		{
			QuestTableMgr.PostconditionType type = postconditiontypelist[i];

			//CollectCount_SpringCoin
			ItemInfo iteminfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid);
			// A coin collected while the last jump was a pogo jump also counts toward the
			// spring-coin quest. It is counted only on the first postcondition type, so an item
			// with several types adds the spring-coin count once.
			if (i == 0 && iteminfo.ItemType == ItemTableMgr.ItemInfo_ItemType.InGameCoin)
			{
				TomInGameManager inGameManager = (TomInGameManager)TomRunner.InGameManager.Instance;
				if (inGameManager.GetMainCharacter() != null && inGameManager.GetMainCharacter().GetPrevJumpType() == TomRunnerController.JUMPTYPE.POGO)
					AddUserBehavior(QuestTableMgr.PostconditionType.CollectCount_SpringCoin, number, itemid);
			}

			// AllItemId counts one per pickup event whatever the amount. Example: gaining 5 coins
			// adds 5 to a count type but 1 to AllItemId.
			long finalnumber = (type == QuestTableMgr.PostconditionType.AllItemId) ? 1 : number;

			int behaviorIndex = ongoingGameData.listUserBehaviorOfGainingItem.FindIndex(item => { return item.m_ItemId == itemid && item.m_BehaviorType == type; });
			if (behaviorIndex == -1)
			{
				ongoingGameData.listUserBehaviorOfGainingItem.Add(new UserBehavior(type, itemid, finalnumber));
				behaviorIndex = ongoingGameData.listUserBehaviorOfGainingItem.Count - 1;
			}
			else
				ongoingGameData.listUserBehaviorOfGainingItem[behaviorIndex].m_Number += finalnumber;

			GetUpdateUserBehaviorUIinfo(ongoingGameData.listUserBehaviorOfGainingItem[behaviorIndex]);
		}
	}

	/// <summary>
	/// Variant for actions with no item; it uses item id 0 unless one is given, as the spring-coin
	/// call does.
	/// </summary>
	public void AddUserBehavior(QuestTableMgr.PostconditionType type, long number, int itemid = 0)
	{
		//System Action
		int behaviorIndex = ongoingGameData.listUserBehaviorOfGainingItem.FindIndex(item => { return item.m_ItemId == itemid && item.m_BehaviorType == type; });
		if (behaviorIndex == -1)
		{
			ongoingGameData.listUserBehaviorOfGainingItem.Add(new UserBehavior(type, itemid, number));
			behaviorIndex = ongoingGameData.listUserBehaviorOfGainingItem.Count - 1;
		}
		else
			ongoingGameData.listUserBehaviorOfGainingItem[behaviorIndex].m_Number += number;

		GetUpdateUserBehaviorUIinfo(ongoingGameData.listUserBehaviorOfGainingItem[behaviorIndex]);
	}

	/// <summary>
	/// Shows a quest notice in game when this round's progress first reaches a quest's target.
	/// Outside StageInGame it does nothing.
	/// </summary>
	public void GetUpdateUserBehaviorUIinfo(UserBehavior behavior)
	{
		if (MonoSingleton<StageMgr>.instance.CurStageName != "StageInGame")
			return;

		List<UserBehavior> userbehaviorlist = MonoSingleton<UserBehaviorMgr>.instance.GetListUserBehaviorByType(behavior.m_BehaviorType, behavior.m_ItemId);
		if (userbehaviorlist == null)
			return;

		for (int i = 0; i < userbehaviorlist.Count; i++)
		{
			UserBehavior findbehavior = userbehaviorlist[i];
			if (findbehavior.m_BehaviorType == behavior.m_BehaviorType)
			{
				QuestInfo questinfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(findbehavior.m_QuestId);

				bool update = MonoSingleton<PlayerData>.instance.CheckUpdateQuest(findbehavior, questinfo.Postcondition.Id, findbehavior.m_Number, true, string.Empty);
				// A quest counts only if it accepts any item (postcondition id 0) or names exactly
				// this item.
				if (update && questinfo.Postcondition.Id == 0)
				{
					update = true;
				}
				else if (update && questinfo.Postcondition.Id == behavior.m_ItemId)
				{
					update = true;
				}
				else
					update = false;

				if (update)
				{
					PlayerData.UserQuest userquest = MonoSingleton<PlayerData>.instance.GetQuestData(findbehavior.m_QuestId);

					long prevValue = 0;
					if (userquest != null)
						prevValue = userquest.Value;

					long willValue = behavior.m_Number;
					// Monster kills add up over all ids recorded this round, not just the current
					// one.
					if (findbehavior.m_BehaviorType == QuestTableMgr.PostconditionType.KillCount_Monsters)
					{
						List<UserBehavior> behaviorlist = ongoingGameData.listUserBehaviorOfGainingItem.FindAll(item => { return item.m_BehaviorType == findbehavior.m_BehaviorType; });
						willValue = 0;
						if (behaviorlist != null)
						{
							for (int j = 0; j < behaviorlist.Count; j++)
								willValue += behaviorlist[j].m_Number;
						}
					}
					//Open UI Group
                    if (questinfo.Postcondition.Value > prevValue && questinfo.Postcondition.Value <= willValue + prevValue)
                    {
                        if(StageInGame.m_SetActive_QuestUI_Handler != null)
                            StageInGame.m_SetActive_QuestUI_Handler(questinfo);
                    }
				}
			}
		}
	}

    void AddUsedItemWhileRunning(List<OngoingGameData.ItemInfo> itemlist)
	{
		for (int i = 0; i < itemlist.Count; i++)
			ongoingGameData.listUsedItemWhileRunning.Add(itemlist[i].ItemId, itemlist[i]);
	}

	/// <summary>
	/// Coin is the plain sum of coin entries, so it overwrites any ability bonus added earlier.
	/// </summary>
	private void calcCoin()
	{
		ongoingGameData.Coin = GetItemNumberByItemType(ItemTableMgr.ItemInfo_ItemType.InGameCoin);
	}

	public void calcExp()
	{
		// Play time is rounded to one decimal via "N1" before scaling. Example: 12.46 becomes
		// 12.5, and with factor 10 gives 125.
		ongoingGameData.playerExp = (int)(float.Parse(ongoingGameData.PlayTime.ToString("N1")) * TeamEXPCalculationFactor);
	}
	private void calcScore()
	{
		// Score is rebuilt from distance score, score-item counts and the active skill score, so
		// earlier additions to Score are lost.
		ongoingGameData.Score = ongoingGameData.scoreDistance + GetItemNumberByItemType(ItemTableMgr.ItemInfo_ItemType.InGameScore) + ongoingGameData.ApplyActiveSkillScore;
	}

	#region ApplyAbility
	/// <summary>
	/// Adds the current character's ability bonuses to coin, score and experience, each using the
	/// current value as its base. A later calcCoin, calcScore or calcExp overwrites these bonuses,
	/// so this belongs after the round's last gain.
	/// </summary>
	public void CalcRewardApplyAbilityByGameResult()
	{
		calcCoinApplyAbility();
		calcScoreApplyAbility();
		calcTeamExpApplyAbility();
	}

    /// <summary>
    /// MileStone is sent with the result and used for the episode's longest and last distances.
    /// </summary>
    public void IncreaseScoreMileStone()
    {
        ongoingGameData.MileStone++;
    }

	private void calcCoinApplyAbility()
	{
		ongoingGameData.Coin += (int)MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityValue(MonoSingleton<PlayerData>.instance.GetCurCharacterID(),
			0,
			ItemTableMgr.Ability_Effect.AddCoinYield,
			ongoingGameData.Coin,
			ItemTableMgr.Ability_TriggerCondition.None);
	}

	private void calcScoreApplyAbility()
	{
		ongoingGameData.Score += (int)MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityValue(MonoSingleton<PlayerData>.instance.GetCurCharacterID(),
			0,
			ItemTableMgr.Ability_Effect.AddScoreYield,
			ongoingGameData.Score,
			ItemTableMgr.Ability_TriggerCondition.None);
	}

	private void calcTeamExpApplyAbility()
	{
		ongoingGameData.playerExp += (int)MonoSingleton<ItemTableMgr>.instance.GetAdditiveAbilityValue(MonoSingleton<PlayerData>.instance.GetCurCharacterID(),
			0,
			ItemTableMgr.Ability_Effect.AddTeamExp,
			ongoingGameData.playerExp,
			ItemTableMgr.Ability_TriggerCondition.None);
	}
	#endregion	//ApplyAbility
}

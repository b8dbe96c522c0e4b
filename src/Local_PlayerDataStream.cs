/*
 * Serves every player-data request locally instead of over the network: each override changes the
 * PlayerData singleton, writes the result to PlayerPrefs and calls the OnResult callback before
 * returning. Scalar values go through SaveLocalData/LoadLocalData as encrypted strings keyed by
 * the LocalDataSteamType member name. Lists go through SaveLocalData_Ref/LoadLocalData_Ref as
 * LitJson text encrypted with RC4. Login runs LoadCommonData and then the chain of SyncTo*
 * loaders, each of which reads one list, pushes it into PlayerData and saves it back. Spending
 * requests first call CheckItemExistWhileDataStream, then
 * ItemDecreaseWhileDataStream/ItemIncreaseWhileDataStream, and most finish through SaveCommonData,
 * which stores currencies and fires the callback.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using TangentFramework;
using static CustomNetwork;
using System.Linq;
using RennoTro;

/// <summary>
/// Stands in for the server-backed stream through the AbstractPlayerDataStream overrides. All state
/// lives in PlayerData, PlayerPrefs and the few fields below, and every reply is delivered
/// synchronously through the passed OnResult.
/// </summary>
public class Local_PlayerDataStream : AbstractPlayerDataStream
{
	/// <summary>
	/// Signature of one login sync step: returning false aborts the rest of the login load.
	/// </summary>
	private delegate bool Func();
	/// <summary>
	/// Multicast chain of sync steps, built once by login. SyncToLogin walks GetInvocationList
	/// itself because invoking the multicast delegate directly would return only the last step's
	/// bool.
	/// </summary>
	private Func callback;
	
	/// <summary>
	/// List of InAppPurchase info ids already bought, as loaded from Offline_PurchaseBuy.
	/// BuyPurchaseItem parses it to decide the first-time bonus and writes it back after each
	/// purchase.
	/// </summary>
	string listbuypurchaseId = null;

	// 로컬 데이터를 위한 저장/로딩
	public enum LocalDataSteamType 
	{
		/// <summary>
		/// Each member's ToString() is the PlayerPrefs key for its value, so renaming a member
		/// makes the stored value unreachable under the new name. Reordering members has no effect
		/// on storage.
		/// </summary>
		EpisodeID,
		Gamemode,
		OnOfflineModePopup,  // 오프모드 팝업 체크박스

		Offline_EpisodeID,
		Offline_Gamemode,
		Offline_Coin,
		Offline_Cash,
		Offline_Stamina,
        Offline_Stamina2,
        Offline_PlayerExp,
		Offline_PlayerLevel,
		Offline_SocialPoint,

        Offline_CurCharacterUID,
        Offline_RelayCharacterUID,
        Offline_TreasureInvenNumber,
		Offline_TreasureSlotNumber,
		Offline_ExtendTreasureInvenNumber,
        Offline_PurchaseBuy,

        Offline_EquipTreasureList,
		Offline_CharacterList,
		Offline_CharacterList1,
		Offline_TreasureList,
		Offline_MaterialList,
		Offline_ConsumableList,
        Offline_NormalQuestList,
        Offline_WeeklyQuestList,
        Offline_DailyQuestList,
		Offline_TutorialQuestList,
        Offline_FreeGachaList,
        Offline_MailList,
        Offline_GachaMailList,
        Offline_AttendanceList,

		/// <summary>
		/// UID counters; LoadCommonData loads them with a 0L default, so they are parsed back as
		/// Int64.
		/// </summary>
		Offline_CharacterUID,
        Offline_TreasureUID,
        Offline_ConsumableUID,
        Offline_MailUID,
        Offline_GachaMailUID,

        Offline_RandomBoosterID,

        Offline_NickName,
        Offline_ChangeNickNameNumber,
        Offline_InitializeDailyQuest,
        
        /// <summary>
        /// Refill times are stored as DateTime.ToString() text and read back with
        /// Convert.ToDateTime, so both sides use the current culture's date format.
        /// </summary>
        Offline_StaminaRefillTime,
        Offline_Stamina2RefillTime,

        /// <summary>
        /// Its loaded value is copied into the static firstLogin field, which decides whether a
        /// missing key falls back to its default in LoadLocalData.
        /// </summary>
        Offline_FirstLogin,
        StaminaOldTime,
		MAX,
	};
	
	/// <summary>
	/// Date of the last daily-quest reset. LoadDailyQuestRefreshTime sets it from storage and
	/// compares it with now.
	/// </summary>
	DateTime m_curDailyQuestTime = DateTime.Now;
	/// <summary>
	/// One attendance track as persisted in Offline_AttendanceList. The public fields and the
	/// parameterless constructor are what LitJson's JsonMapper needs to rebuild the object from
	/// JSON.
	/// </summary>
	public class LocalAttendanceInfo
	{
		public DateTime AttendanceDate;
		public int AttendanceId;
		public int AttendanceRewardCount;
		
		public LocalAttendanceInfo()
		{
		}
		
		public LocalAttendanceInfo(DateTime time, int id, int count)
		{
			AttendanceDate = time;
			AttendanceId = id;
			AttendanceRewardCount = count;
		}
	}
	
	/// <summary>
	/// Attendance tracks keyed by AttendanceId, filled at the end of SyncToAttendance. That method
	/// reads key 1 directly, so a track with id 1 must exist.
	/// </summary>
	Dictionary<int, LocalAttendanceInfo> dicAttendancedata = new Dictionary<int, LocalAttendanceInfo>();
	
	public class LocalItemInfo
	{
		public int ItemId;
		public int Number;
		
		public LocalItemInfo()
		{
		}
	}
	
	public Local_PlayerDataStream()
	{
		
	}
	
	/// <summary>
	/// Shared with the static LoadLocalData. While it is 0, missing keys load as their default
	/// value; otherwise they load as the "-1" marker and make the login load fail.
	/// </summary>
	static int firstLogin = 0;

	//Client Data -> Local Data
	void SaveCommonData(OnResult resultCallback, TangentFramework.HttpNetwork.Packet p = null, bool success = true)
	{
		// Writes the seven scalar balances on every call, whatever the operation changed, so any
		// currency change made through ItemIncrease/ItemDecrease is persisted here rather than at
		// the point of change.
		SaveLocalData(LocalDataSteamType.Offline_Coin, PlayerData.instance.Coin);
		SaveLocalData(LocalDataSteamType.Offline_Cash, PlayerData.instance.Cash);
		SaveLocalData(LocalDataSteamType.Offline_Stamina, PlayerData.instance.Stamina);
        SaveLocalData(LocalDataSteamType.Offline_Stamina2, PlayerData.instance.Stamina2);
        SaveLocalData(LocalDataSteamType.Offline_PlayerExp, PlayerData.instance.PlayerExp);
		SaveLocalData(LocalDataSteamType.Offline_PlayerLevel, PlayerData.instance.PlayerLevel);
		SaveLocalData(LocalDataSteamType.Offline_SocialPoint, PlayerData.instance.m_SocialPoint);

		// No server clock exists offline, so the device time becomes the server time for any code
		// that reads m_ServerDateTime.
		PlayerData.instance.m_ServerDateTime = DateTime.Now;

		// The callback runs synchronously inside this call, so anything a caller does after
		// SaveCommonData happens after the reply has been handled.
		if( resultCallback != null )
            resultCallback(p, success);
	}
	
	int GetStaminaCalculate()
	{
		int MaxStamina = ConfigTableMgr.instance.GetConfigData("RechargeableMaxStamina");
		int Refilltime = ConfigTableMgr.instance.GetConfigData("StaminaChargingTime");
		
		return 0;
	}

	//Local Data -> Client Data
	bool LoadCommonData()
	{
        // Read before any other value because every later LoadLocalData call consults firstLogin
        // to choose between default substitution and the "-1" marker.
        firstLogin = (int)LoadLocalData(LocalDataSteamType.Offline_FirstLogin, 0);

		// Every value is gathered first and assigned to PlayerData only after validation, so a
		// single bad entry aborts the load without overwriting part of the player's state.
		Dictionary<LocalDataSteamType, object> dicLoadData = new Dictionary<LocalDataSteamType, object>();

		// The runtime type of the default picks the parse branch in LoadLocalData. The (long) cast
		// on the cash default makes it load as Int64, which the unboxing cast `(long)` further
		// down requires; a boxed Int32 would throw InvalidCastException there.
		dicLoadData[LocalDataSteamType.Offline_Coin] = LoadLocalData(LocalDataSteamType.Offline_Coin, ConfigTableMgr.instance.GetConfigData("DefaultCoin"));
		dicLoadData[LocalDataSteamType.Offline_Cash] = LoadLocalData(LocalDataSteamType.Offline_Cash, (long)ConfigTableMgr.instance.GetConfigData("DefaultCash"));
		dicLoadData[LocalDataSteamType.Offline_Stamina] = LoadLocalData(LocalDataSteamType.Offline_Stamina, ConfigTableMgr.instance.GetConfigData("DefaultStamina"));
        dicLoadData[LocalDataSteamType.Offline_Stamina2] = LoadLocalData(LocalDataSteamType.Offline_Stamina2, ConfigTableMgr.instance.GetConfigData("DefaultStamina2"));
        dicLoadData[LocalDataSteamType.Offline_PlayerExp] = LoadLocalData(LocalDataSteamType.Offline_PlayerExp, 0);
		dicLoadData[LocalDataSteamType.Offline_PlayerLevel] = LoadLocalData(LocalDataSteamType.Offline_PlayerLevel, ConfigTableMgr.instance.GetConfigData("DefaultPlayerLevel"));
		dicLoadData[LocalDataSteamType.Offline_SocialPoint] = LoadLocalData(LocalDataSteamType.Offline_SocialPoint, 0);
        dicLoadData[LocalDataSteamType.Offline_NickName] = LoadLocalData(LocalDataSteamType.Offline_NickName, string.Empty);

        // The 1L default makes the current character UID an Int64. The string.Empty default keeps
        // the relay ids on the string branch.
        dicLoadData[LocalDataSteamType.Offline_CurCharacterUID] = LoadLocalData(LocalDataSteamType.Offline_CurCharacterUID, 1L);
        dicLoadData[LocalDataSteamType.Offline_RelayCharacterUID] = LoadLocalData(LocalDataSteamType.Offline_RelayCharacterUID, string.Empty);
        dicLoadData[LocalDataSteamType.Offline_TreasureInvenNumber] = LoadLocalData(LocalDataSteamType.Offline_TreasureInvenNumber, ConfigTableMgr.instance.GetConfigData("DefaultNumberOfTreasureInven"));
		dicLoadData[LocalDataSteamType.Offline_TreasureSlotNumber] = LoadLocalData(LocalDataSteamType.Offline_TreasureSlotNumber, ConfigTableMgr.instance.GetConfigData("DefaultNumberOfTreasureSlot"));
		dicLoadData[LocalDataSteamType.Offline_ExtendTreasureInvenNumber] = LoadLocalData(LocalDataSteamType.Offline_ExtendTreasureInvenNumber, 0);
        dicLoadData[LocalDataSteamType.Offline_CharacterUID] = LoadLocalData(LocalDataSteamType.Offline_CharacterUID, 0L);
        dicLoadData[LocalDataSteamType.Offline_TreasureUID] = LoadLocalData(LocalDataSteamType.Offline_TreasureUID, 0L);
        dicLoadData[LocalDataSteamType.Offline_ConsumableUID] = LoadLocalData(LocalDataSteamType.Offline_ConsumableUID, 0L);
        dicLoadData[LocalDataSteamType.Offline_MailUID] = LoadLocalData(LocalDataSteamType.Offline_MailUID, 0L);
        dicLoadData[LocalDataSteamType.Offline_GachaMailUID] = LoadLocalData(LocalDataSteamType.Offline_GachaMailUID, 0L);
        dicLoadData[LocalDataSteamType.Offline_ChangeNickNameNumber] = LoadLocalData(LocalDataSteamType.Offline_ChangeNickNameNumber, 0);
        // Defaults to the current time's text, so a fresh install treats the refill timer as
        // starting now.
        dicLoadData[LocalDataSteamType.Offline_StaminaRefillTime] = LoadLocalData(LocalDataSteamType.Offline_StaminaRefillTime, DateTime.Now.ToString());
        dicLoadData[LocalDataSteamType.Offline_Stamina2RefillTime] = LoadLocalData(LocalDataSteamType.Offline_Stamina2RefillTime, DateTime.Now.ToString());
        dicLoadData[LocalDataSteamType.Offline_PurchaseBuy] = LoadLocalData(LocalDataSteamType.Offline_PurchaseBuy, string.Empty);
        dicLoadData[LocalDataSteamType.StaminaOldTime] = LoadLocalData(LocalDataSteamType.StaminaOldTime, 0L);
        
        // Rejects the whole load if any entry came back as "-1", the marker for a missing key
        // (when firstLogin is not 0) or a failed parse.
        bool checkfirstdata = CheckDataLoad(dicLoadData);

        if (checkfirstdata == true)
        {
            // The daily-quest date is checked only after the scalars pass, and its own "-1" also
            // fails the login.
            checkfirstdata = LoadDailyQuestRefreshTime();
        }

        if (checkfirstdata == false)
        {
            return false;
        }

        // Each unboxing cast must match the default type given above; for example, Coin was loaded
        // with an int default, so it unboxes as int.
        PlayerData.instance.Coin = (int)dicLoadData[LocalDataSteamType.Offline_Coin];
		PlayerData.instance.Cash = (long)dicLoadData[LocalDataSteamType.Offline_Cash];
		PlayerData.instance.Stamina = (int)dicLoadData[LocalDataSteamType.Offline_Stamina];
		PlayerData.instance.Stamina2 = (int)dicLoadData[LocalDataSteamType.Offline_Stamina2];
        PlayerData.instance.PlayerExp = (int)dicLoadData[LocalDataSteamType.Offline_PlayerExp];
		PlayerData.instance.PlayerLevel = (int)dicLoadData[LocalDataSteamType.Offline_PlayerLevel];
		PlayerData.instance.m_SocialPoint = (int)dicLoadData[LocalDataSteamType.Offline_SocialPoint];
        PlayerData.instance.m_NickName = dicLoadData[LocalDataSteamType.Offline_NickName].ToString();
		
        PlayerData.instance.m_CurCharacterUID = (long)dicLoadData[LocalDataSteamType.Offline_CurCharacterUID];
        PlayerData.instance.m_RelayCharacterIDs = (string)dicLoadData[LocalDataSteamType.Offline_RelayCharacterUID];
        PlayerData.instance.m_TreasureInvenNumber = (int)dicLoadData[LocalDataSteamType.Offline_TreasureInvenNumber];
		PlayerData.instance.m_TreasureSlotNumber = (int)dicLoadData[LocalDataSteamType.Offline_TreasureSlotNumber];
		PlayerData.instance.m_ExtendTreasureInvenNumber = (int)dicLoadData[LocalDataSteamType.Offline_ExtendTreasureInvenNumber];
		PlayerData.instance.m_NumChangeNickName = (int)dicLoadData[LocalDataSteamType.Offline_ChangeNickNameNumber];
        // Convert.ToDateTime parses the text written by DateTime.ToString in the same culture;
        // text from another culture format would throw here.
        PlayerData.instance.m_StaminaTime = Convert.ToDateTime(dicLoadData[LocalDataSteamType.Offline_StaminaRefillTime]);
        PlayerData.instance.StaminaOldTime = (long)dicLoadData[LocalDataSteamType.StaminaOldTime];
        PlayerData.instance.m_Stamina2Time = Convert.ToDateTime(dicLoadData[LocalDataSteamType.Offline_Stamina2RefillTime]);
        // A fresh random payload is made on every login and again after each purchase.
        PlayerData.instance.m_IAP_PayLoad = createPayLoad();
        // Stored as text, so ToString() keeps it a string even when the default was used.
        listbuypurchaseId = dicLoadData[LocalDataSteamType.Offline_PurchaseBuy].ToString();


        // Saves every loaded value back, so defaults used for missing keys become stored values
        // from this login on.
        foreach (LocalDataSteamType key in dicLoadData.Keys)
        {
            SaveLocalData(key, dicLoadData[key]);
        }

        return true;
	}

    /// <summary>
    /// Builds a 10-character random string. Random.Range(int, int) excludes its upper bound, so the
    /// codes fall in 33..124, the printable non-space ASCII characters up to '|'.
    /// </summary>
    private string createPayLoad()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < 10; i++)
        {
            int shift = UnityEngine.Random.Range(33, 125);
            sb.Append(Convert.ToChar(shift));
        }
        return sb.ToString();
    }

	/// <summary>
	/// Compares each value's string form with "-1". Because of this, no stored scalar can hold the
	/// number -1; it would be treated as a failed load.
	/// </summary>
	bool CheckDataLoad(Dictionary<LocalDataSteamType, object> dicloaddata)
	{
		foreach( object value in dicloaddata.Values)
		{
			string strvalue = value.ToString();
			
			if (strvalue == "-1")
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Decides whether the stored daily quests are stale. It runs inside LoadCommonData, before the
	/// SyncTo* chain, so a wiped list is already in storage when SyncToQuest reads it.
	/// </summary>
	bool LoadDailyQuestRefreshTime()
    {
        // With firstLogin at 0, a missing key yields string.Empty; otherwise it yields "-1" and
        // the login fails.
        string initialize = (string)LoadLocalData(LocalDataSteamType.Offline_InitializeDailyQuest, string.Empty);
        if (initialize == "-1")
        {
            return false;
        }
        else
        {
            // First run: the reset clock starts now and is persisted.
            if (initialize == string.Empty)
            {
                m_curDailyQuestTime = DateTime.Now;
                SaveLocalData(LocalDataSteamType.Offline_InitializeDailyQuest, DateTime.Now.ToString());
            }
            else
            {
                m_curDailyQuestTime = Convert.ToDateTime(initialize);
            }
        }

        // TimeSpan.Days counts only whole 24-hour periods, so the reset happens one full day after
        // the stored time, not at midnight. Saved at 10:00, the next day's 09:59 gives 0 days;
        // 10:00 gives 1.
        TimeSpan refresh_time = DateTime.Now - m_curDailyQuestTime;

        if (refresh_time.Days > 0)
        {
            // Saving an empty daily list makes SyncToQuest see Count 0 and reseed the daily quests
            // from the quest table.
            List<PlayerData.UserQuest> questList = new List<PlayerData.UserQuest>();
            SaveLocalData(LocalDataSteamType.Offline_InitializeDailyQuest, DateTime.Now.ToString());
            SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_DailyQuestList, questList);
        }

        return true;
    }

    /// <summary>
    /// Copies PlayerData's free-gacha dictionary (gacha id to last free draw time) into
    /// FreeGachaInfo entries and stores them. SyncToFreeGacha reads the same key back.
    /// </summary>
    private void SaveFreeGacha()
    {
        List<FreeGachaInfo> info = new List<FreeGachaInfo>();

        foreach(var key in PlayerData.instance.GetFreeGachaList().Keys)
        {
            info.Add(new FreeGachaInfo(key, PlayerData.instance.GetFreeGachaList()[key]));
        }

        SaveLocalData_Ref<List<FreeGachaInfo>>(LocalDataSteamType.Offline_FreeGachaList, info);
    }

//Local Data 저장
	public static void SaveLocalData(LocalDataSteamType key, object value)
	{
        // Every value is stored as its ToString() text, so the type it is loaded back as depends
        // only on the default passed to LoadLocalData.
        UTIL.PreSetStringWithEncrypt(key.ToString(), value.ToString());
    }

    public void SaveLocalData_Ref<T>(LocalDataSteamType key, object value)
	{
        // The type argument T is not used; JsonMapper serializes whatever runtime object is
        // passed.
        string json = JsonMapper.ToJson(value);

        // Encrypted with GameDefine.SerializeKey; LoadLocalData_Ref decrypts with the same key, so
        // both must change together.
        json = RC4Crypt.EncryptRC4(GameDefine.SerializeKey, json);

        PlayerPrefs.SetString(key.ToString(), json);
	}
	
//데이터 유무 확인 후 저장
	public static object LoadLocalData(LocalDataSteamType key, object defaultvalue)
    {
        // "-1" is the marker for a key that is not present.
        string value = UTIL.PreGetStringWithDecrypt(key.ToString(), "-1");

        // Only while firstLogin is 0 does a missing key take the default. Otherwise "-1" goes on
        // to the parse and comes back as -1 or as the string "-1".
        if (firstLogin == 0)
        {
            if (value == "-1")
            {
                value = defaultvalue.ToString();
            }
        }                

        try
        {
            // Dispatches on the default's type name: 0 gives Int32, 0L gives Int64, and a string
            // default (including date text) returns the raw string. For example, stored "250" with
            // default 0 returns the boxed int 250.
            switch (defaultvalue.GetType().Name)
            {
                case "Int32":
                    return Convert.ToInt32(value);
                case "Int64":
                    return Convert.ToInt64(value);
                case "Single":
                    return Convert.ToSingle(value);
                default:
                    return value;
            }
        }
        catch (Exception e)
        {
            // Failure returns the string "-1" even where a number was expected. Callers must pass
            // the result through CheckDataLoad before casting, because unboxing that string as int
            // would throw.
            CLog.LogError("LoadLocalData Parse Error : " + e);
            return "-1";
        }
    }

    public T LoadLocalData_Ref<T>(LocalDataSteamType key, T value) where T : class
    {
        // An absent key gives an empty string, so the passed value is returned unchanged. Callers
        // pass a new empty list, which makes Count 0 mean "never saved".
        string str = PlayerPrefs.GetString(key.ToString());

        if (!string.IsNullOrEmpty(str))
        {
            str = RC4Crypt.DecryptRC4(GameDefine.SerializeKey, str);

            try
            {
                // A JSON parse failure returns null, and every SyncTo* loader treats null as a
                // reason to abort the login.
                value = JsonMapper.ToObject<T>(str);
            }
            catch (Exception e)
            {
                CLog.LogError("Parse Error : " + e.ToString());
                return null;
            }
        }
        return value;
    }

    public override void ConnectInit(OnResult resultFunc)
	{
		// Always reports the server as running, so the connection flow proceeds straight to login.
		CustomNetwork.ConnectInitInfo connectinit = new CustomNetwork.ConnectInitInfo();
		connectinit.isServerWorking = 1;
		resultFunc(connectinit, true);
	}

	public override void CheckLogin(string platformId, OnResult resultFunc)
	{
		// The platform id is ignored; both login entry points run the same local load.
		login(resultFunc);
	}

	public override void LoginWithKakao(string mainplatformId, string platformId, OnResult resultFunc)
	{	
		login(resultFunc);
	}

	private void login(OnResult resultFunc)
	{
		// The chain is built only once per instance. The order matters: SyncToAttendance comes
		// after SyncToMail and SyncToGachaMail, so the attendance mail it adds is saved together
		// with the mail already loaded. Running it first would save mail lists that lack the
		// stored mail.
		if(callback == null)
		{
			callback += SyncToCharacter;
			callback += SyncToTreasure;
			callback += SyncToConsumable;
			callback += SyncToMaterial;
			callback += SyncToQuest;
            callback += SyncToFreeGacha;
            callback += SyncToMail;
            callback += SyncToGachaMail;
			callback += SyncToAttendance;
		}
		
		// The login result is passed to the callback as the success flag, together with a new
		// empty LoginInfo.
		bool success = SyncToLogin();

		SaveCommonData(resultFunc, new CustomNetwork.LoginInfo(), success);
	}

	public override void SelectPlatformAccount(string clientid, string mainPlatformId, string newclientid, OnResult resultFunc)
	{
		// Account selection has no local meaning, so it reports success with no payload.
		resultFunc(null, true);
	}

	public override void GameStart(int gameMode, int episodeID, int characterID, List<OngoingGameData.ItemInfo> useitems, OnResult resultFunc)
	{
		// Time attack costs nothing, story mode costs one stamina, and every other mode costs one
		// Stamina2. On a shortage the check has already answered resultFunc, so the method returns
		// without saving.
		if (gameMode == TomInGameMode.TIMEATTACK)
		{
		}
		else if (gameMode == TomInGameMode.STORY)
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_STAMINA, 1);

			if (checkexist == false)
				return;

			ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_STAMINA, 1);
		}
		else
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_STAMINA2, 1);

			if (checkexist == false)
				return;

            ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_STAMINA2, 1);
		}

		SaveCommonData(resultFunc, null);
	}

	public override void GameResult(long playerCode, string dbDateName, long score, long coin, string chooseCharacter, string relayingCharacter, List<OngoingGameData.ItemInfo> useItems, List<OngoingGameData.ItemInfo> resultItems
                                        , int userandomitem, int playerExp, int characterExp, int episodeId, List<PlayerData.UserFriend> friendusers, int distance,
		                                OnResult resultFunc)
	{
		// Every step below changes PlayerData directly; SaveCommonData at the end reports the
		// GAMERESULT.
		GAMERESULT result = new GAMERESULT();

		// Starts as an empty array so the caller sees no reward boxes rather than null when
		// nothing was won.
		result.getrewardrandomboxs = new CustomNetwork.ExtractGetItemInfo[0];

		if (useItems != null)
		{
			foreach (OngoingGameData.ItemInfo info in useItems)
			{
				ItemDecreaseWhileDataStream(info.UID, info.ItemId, info.Number);
			}
		}
        
        // When the relay string converts to more than one id, the amount configured as
        // NeedCashForInGameRevival is taken through item IID_COIN. There is no existence check
        // here, so the balance is reduced unconditionally.
        int[] array = Utils.ConvertToIntList(relayingCharacter);

        if (array.Length > 1)
        {
            ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, ConfigTableMgr.instance.GetConfigData("NeedCashForInGameRevival"));
        }

		List<OngoingGameData.ItemInfo> gachaitems = new List<OngoingGameData.ItemInfo>();

		// Mystery boxes are set aside to be rolled below; every other result item is credited
		// directly.
		if (resultItems != null)
		{
			foreach (OngoingGameData.ItemInfo info in resultItems)
			{
				ItemInfo itemInfo = ItemTableMgr.instance.GetItemData(info.ItemId);

				if (itemInfo.InGameItemType == TomInGameObject.TYPE.MysteryBox)
				{
					gachaitems.Add(info);
					continue;
				}

				ItemIncreaseWhileDataStream(info.UID, info.ItemId, info.Number);
			}
		}
		
		// Each box entry is expanded by its Number and rolled separately. Entries {A×2, B×1}
		// become [A, A, B], giving three draws whose results sit at the same indices in listinfo.
		if (gachaitems.Count > 0)
		{
			List<int> gachaidlist = new List<int>();
			
			foreach (OngoingGameData.ItemInfo info in gachaitems)
			{
				for (int i = 0; i < info.Number; i++)
				{
					gachaidlist.Add(info.ItemId);
				}
			}
			
			List<ExtractGetItemInfo> listinfo = new List<ExtractGetItemInfo>();
			
			for (int i = 0; i < gachaidlist.Count; i++)
			{
				GachaItemInfo ginfo = GachaComplete(gachaidlist[i]);
				listinfo.Add(new ExtractGetItemInfo());
				StringBuilder[] sbuilder = ConvertStringListToGachaItemInfo(ginfo);
				// The single-item overload fills each builder with one value: index 0 holds the
				// gacha id, 1 the item id and 2 the count.
				listinfo[i].GachaId = sbuilder[0].ToString();
				listinfo[i].ItemId = sbuilder[1].ToString();
				listinfo[i].Count = sbuilder[2].ToString();
			}
			
			result.getrewardrandomboxs = listinfo.ToArray();
		}

        // The player exp goes through ItemIncreaseWhileDataStream with item id 4, so it is handled
        // by that item's type.
        ItemIncreaseWhileDataStream(0, 4, playerExp);
        // Character exp is applied to the current character; SetChacterLevel ignores a null
        // character.
        SetChacterLevel(PlayerData.instance.GetUserCharacterInfo(PlayerData.instance.GetCurCharacterID()), characterExp);
              
        // The random booster lasts one run, so it is cleared and persisted after every result.
        PlayerData.instance.m_RandomBooster = 0;
        SaveLocalData(LocalDataSteamType.Offline_RandomBoosterID, PlayerData.instance.m_RandomBooster);

        SaveCommonData(resultFunc, result);
	}

	public override void GetCharacterList(OnResult resultFunc)
	{
		// Reloads the characters from PlayerPrefs into PlayerData before replying.
		SyncToCharacter();
		SaveCommonData(resultFunc);
	}

	public override void ChoiceCharacter(long characterUID, int characterID, string relayCharacterID, OnResult resultFunc)
	{
		// An empty relay selection is stored as "0" instead of an empty string.
		if (relayCharacterID == string.Empty)
		{
			SyncToCharacterId(characterUID, "0");
		}
		else
		{
			SyncToCharacterId(characterUID, relayCharacterID);
		}

		SaveCommonData(resultFunc);
	}

	public override void CharacterBreakLimit(long characterUID, int characterID, OnResult resultFunc)
	{
        // Looked up by item id, not UID, because each character item id is owned at most once
        // (BuyCharacter refuses duplicates).
        PlayerData.UserCharacterItem usercharacter = PlayerData.instance.GetUserCharacterInfo(characterID);
		
		if( usercharacter == null )
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(characterID);

        // Selects the cost rows for the next break-limit step. For example, with NumberBreakLimit
        // 1 it takes every row with Step 2. FindAll returns an empty list, never null, when no row
        // matches.
        List<WhatNeedToBreakLimitInfo> listbreaklim = iteminfo.ListWhatNeedToBreakLimit.FindAll(item => (item.Step == usercharacter.NumberBreakLimit + 1));

        if (listbreaklim == null)
			return;
		
		// Every cost is checked before anything is spent, so a shortage of the second material
		// leaves the first one unspent. The same check-all-then-deduct pattern appears in the
		// evolve methods.
		foreach (WhatNeedToBreakLimitInfo info in listbreaklim)
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, info.SourceItemId, info.ItemValue);

			if (checkexist == false)
				return;
		}

		foreach (WhatNeedToBreakLimitInfo info in listbreaklim)
		{
			ItemDecreaseWhileDataStream(0, info.SourceItemId, info.ItemValue);
		}


		CharacterNeedExpForLevelUpInfo leveuinfo = CharacterNeedExpForLevelUpTableMgr.instance.GetCharacterLevelInfoFromLevel(usercharacter.EnhanceLevel);
		
		// One break-limit step also raises EnhanceLevel by one; the whole character list is then
		// saved.
		usercharacter.NumberBreakLimit++;
		usercharacter.EnhanceLevel++;
        
        SaveLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, PlayerData.instance.GetUserCharacterList());

		SaveCommonData(resultFunc);
	}
	
	public override void BuyCharacter(int characterID, int priceType, OnResult resultFunc)
	{
		// A nonzero UID means the character is already owned.
		long uid = PlayerData.instance.GetCharacterUID(characterID);

		if (uid != 0)
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_BUYCHARACTER_ALREADY_EXIST, resultFunc);
			return;
		}
		
		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(characterID);

		// priceType 1 pays CashPrices in cash; any other value pays CoinPricesApplyEventFactor of
		// PriceItemId. The (int) casts drop any fraction.
		if( priceType == 1 )
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, (int)iteminfo.CashPrices);
			
			if (checkexist == false)
				return;
			
			ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, (int)iteminfo.CashPrices);
		}
		else
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, iteminfo.PriceItemId, (int)iteminfo.CoinPricesApplyEventFactor);
			
			if (checkexist == false)
				return;
			
			ItemDecreaseWhileDataStream(0, iteminfo.PriceItemId, (int)iteminfo.CoinPricesApplyEventFactor);
		}
		
		// Adds a fresh UserCharacterItem for the item and saves the character list.
		SyncToCharacter(new PlayerData.UserCharacterItem(iteminfo.ItemId));
		SaveCommonData(resultFunc);
	}

    public override void EvolveCharacter(long characterUID, int priceType, OnResult resultFunc)
	{
		// Converts the UID to the character item id, because PlayerData looks characters up by id.
		int characterid = PlayerData.instance.GetCharacterID(characterUID);
        PlayerData.UserCharacterItem utoonCharacter = PlayerData.instance.GetUserCharacterInfo(characterid);
        
		if( utoonCharacter == null )
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(characterid);

		// Keeps only the evolve-cost rows whose SubType equals priceType.
		List<WhatNeedToEvolveInfo> listevolvecash = iteminfo.ListWhatNeedToEvolve_Cash.FindAll(item => item.SubType == priceType);
		
		if( listevolvecash == null )
			return;

		foreach( WhatNeedToEvolveInfo info in listevolvecash )
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, info.SourceItemId, info.ItemValue);
			
			if (checkexist == false)
				return;
		}

		foreach( WhatNeedToEvolveInfo info in listevolvecash )
		{
			ItemDecreaseWhileDataStream(0, info.SourceItemId, info.ItemValue);
		}
        
        // Evolving is a one-time flag; there is no level count.
        utoonCharacter.IsEvolve = 1;

        SaveLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, PlayerData.instance.GetUserCharacterList());

        SaveCommonData(resultFunc);
	}
	
	public override void EnhanceCharacterSkill(long characterUID, int skillAbilityid, int priceType, OnResult resultFunc)
	{
		int characterid = PlayerData.instance.GetCharacterID(characterUID);
        // The skill is found by character item id and ability id; a missing skill answers with an
        // error.
        PlayerData.UserItemSkill skill = PlayerData.instance.GetUserCharacterSkill(characterid, skillAbilityid);
		
		if( skill == null )
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(characterid);

		// Reads the next level's enhance row from the character item, whose CashPrices the cash
		// branch charges.
		WhatNeedToEnhanceInfo skillenhenceinfo = iteminfo.ListWhatNeedToEnhance.Find(item => item.EnhanceLevel == skill.EnhanceLevel + 1);
		// The resource cost for the next skill level comes from the skill enhance table, with the
		// event factor applied through GetResourceItemNumber_EventFactor.
		WhatNeedToSkillEnhanceInfo need = MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetSkillLevelUpInfo(skillAbilityid, skill.EnhanceLevel + 1);

		// priceType 0 pays the resource item; any other value pays cash.
		if( priceType == 0 )
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, need.ResourceItemId, MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetResourceItemNumber_EventFactor(need));
			
			if (checkexist == false)
				return;

			ItemDecreaseWhileDataStream(0, need.ResourceItemId, MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetResourceItemNumber_EventFactor(need));
		}
		else
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, skillenhenceinfo.CashPrices);
			
			if (checkexist == false)
				return;

			ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, skillenhenceinfo.CashPrices);
		}

		skill.EnhanceLevel += 1;

		SaveLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, PlayerData.instance.GetUserCharacterList());

		SaveCommonData(resultFunc);
	}

	public override void UseCharacterExpItem(long characterUID, int itemID, long expItemUID, int useCount, OnResult resultFunc)
	{
		// Both the character and the exp item, found by its consumable UID, must exist before any
		// exp is granted.
		int characterid = PlayerData.instance.GetCharacterID(characterUID);
        PlayerData.UserCharacterItem utoonCharacter = PlayerData.instance.GetUserCharacterInfo(characterid);
        PlayerData.UserItem info = PlayerData.instance.GetUserConsumableInfo(expItemUID);
	
		if( utoonCharacter == null )
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		if (info == null)
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(info.ItemId);
		
		// Exp granted is the first ability's Value2 times useCount. For example, Value2 300 and
		// useCount 3 give 900 exp to SetChacterLevel. Then useCount of the potion is removed by
		// its UID.
		SetChacterLevel(utoonCharacter, iteminfo.ListItemAbility[0].GetAbilityValueInfo(0).Value2 * useCount);
        ItemDecreaseWhileDataStream(info.UID, info.ItemId, useCount);
        SaveLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, PlayerData.instance.GetUserCharacterList());

        SaveCommonData(resultFunc);
	}
	
	public override void GetTreasureList(OnResult resultFunc)
	{
		SyncToTreasure();
		SaveCommonData(resultFunc);
	}
	
	public override void GetQuestList(OnResult resultFunc)
	{
		SyncToQuest();
		SaveCommonData(resultFunc);
	}

    public override void GetMailList(OnResult resultFunc)
    {
        // Mail and gacha mail are stored under separate keys, so both lists are reloaded.
        SyncToMail();
        SyncToGachaMail();
        SaveCommonData(resultFunc);
    }
    
	public override void GetMaterialList(OnResult resultFunc)
	{
		SyncToMaterial();
		SaveCommonData(resultFunc);
	}
	
	public override void GetFriendList(OnResult resultFunc)
	{
		// Friend features have no offline counterpart; this and the following social overrides
		// answer success with a null payload at once.
		resultFunc(null, true);
	}

    public override void ApplyGameFriend(List<PlayerData.UserFriend> applyFriendlist, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void AcceptGameFriend(List<PlayerData.UserFriend> acceptFriendlist, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void DeleteGameFriend(long deleteFriendId, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

    public override void GetRecommendFriendListRefresh(OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void GetRecommendFriend(OnResult resultFunc)
	{
		resultFunc(null, true);
	}

    public override void SendSocialPoint(List<PlayerData.UserFriend> sendfrienduserid, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

    public override void DenyGameFriend(List<PlayerData.UserFriend> denyfriendlist, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void InviteFriend(string frienduserplatformid, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void SendplatformFriends(List<string> frienduserplatformlist, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void SetPushID(string pushid, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void SetNickName(string nickname, int sendType, OnResult resultFunc)
	{
		// Only changes after the first are charged. Trace: the first naming (empty name, counter
		// 0) is free and leaves the counter at 0; the first rename is free and sets it to 1; every
		// later rename costs NeedCashForChangeNickName in cash.
		if (PlayerData.instance.m_NumChangeNickName != 0)
		{
			int noncash = ConfigTableMgr.instance.GetConfigData("NeedCashForChangeNickName");
			
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, noncash);
			
			if (checkexist == false)
				return;
			
			ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, noncash);
		}
		
		// The counter counts renames, so setting the very first name does not increase it.
		if (PlayerData.instance.m_NickName != string.Empty)
		{
			PlayerData.instance.m_NumChangeNickName++;
		}

		PlayerData.instance.m_NickName = nickname;
		
		SaveLocalData(LocalDataSteamType.Offline_NickName, PlayerData.instance.m_NickName);
		SaveLocalData(LocalDataSteamType.Offline_ChangeNickNameNumber, PlayerData.instance.m_NumChangeNickName);

		SaveCommonData(resultFunc);
	}
	
	public override void SellTreasure(long uid, int itemid, OnResult resultFunc)
	{
		// A treasure that is not owned answers with an error before any check or change.
		PlayerData.UserTreasureItem userTreasure = PlayerData.instance.GetUserTreasureInfo(uid);
		
		if( userTreasure == null )
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		// Treasures are checked by UID and counted as a single item.
		bool checkexist = CheckItemExistWhileDataStream(resultFunc, uid, itemid, 1);
		
		if (checkexist == false)
			return;

		// Slot 0 is the same call TakeOffTreasure uses, so the treasure is unequipped before it is
		// removed.
		PlayerData.instance.SyncUserEquipTreasure(0, userTreasure);
		ItemDecreaseWhileDataStream(uid, itemid, 1);
		
		// The sale price is truncated to int and paid in coin. The treasure list itself is saved
		// inside RemoveTreasure.
		ItemIncreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, (int)ItemTableMgr.instance.GetItemData(itemid).SalePrices);
		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_EquipTreasureList, PlayerData.instance.GetEquipUserTreasureList());
		SaveCommonData(resultFunc);
	}

    public override void SellMaterial(int itemid, int number, OnResult resultFunc)
    {
        // Materials are stacked per item id, so the lookup takes the id rather than a UID.
        PlayerData.UserItem userMaterial = PlayerData.instance.GetUserMaterialInfo(itemid);
        
        if (userMaterial == null)
        {
            PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
            return;
        }

        bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, itemid, number);

        if (checkexist == false)
            return;

        ItemInfo ItemInfo = ItemTableMgr.instance.GetItemData(itemid);

        ItemDecreaseWhileDataStream(0, itemid, number);

        // The cast applies to SalePrices before the multiply: SalePrices 15 and number 4 give 60
        // coin.
        ItemIncreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, (int)ItemInfo.SalePrices * number);

        SaveCommonData(resultFunc);
    }

	public override void UseCoupon(string couponcode, OnResult resultFunc)
	{
		// Coupons grant nothing offline; the reply carries an empty reward list.
		resultFunc(new CustomNetwork.CouponReward { rewarditemlist = new CustomNetwork.MaterialInfo[0] }, true);
	}
	
	public override void GetConsumableItemList(OnResult resultFunc)
	{
		SyncToConsumable();
		SaveCommonData(resultFunc);
	}
	
	public override void PutOnTreasure(long treasureUID, int slotNumber, OnResult resultFunc)
	{
		PlayerData.UserTreasureItem userTreasure = PlayerData.instance.GetUserTreasureInfo(treasureUID);
		
		// An unknown UID is skipped silently, but both lists are still saved and the reply still
		// reports success.
		if (userTreasure != null)
		{
			PlayerData.instance.SyncUserEquipTreasure(slotNumber, userTreasure);
		}
		
		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());
		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_EquipTreasureList, PlayerData.instance.GetEquipUserTreasureList());		
		SaveCommonData(resultFunc);
	}
	
	public override void TakeOffTreasure(long treasureUID, OnResult resultFunc)
	{
		PlayerData.UserTreasureItem userTreasure = PlayerData.instance.GetUserTreasureInfo(treasureUID);
		
		if (userTreasure != null)
		{
			PlayerData.instance.SyncUserEquipTreasure(0, userTreasure);
		}
		
		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());
		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_EquipTreasureList, PlayerData.instance.GetEquipUserTreasureList());
		
		SaveCommonData(resultFunc);
	}
	
	public override void ExtendTreasureInven(int PiceType, OnResult resultFunc)
	{
		// Price = FactorA + extensions so far × FactorB, capped at the maximum. With A 50, B 10
		// and 3 earlier extensions the price is 80; with a maximum of 70 it is 70.
		int valuea = ConfigTableMgr.instance.GetConfigData("ExtendTreasureInvenCostFactorA");
		int valueb = ConfigTableMgr.instance.GetConfigData("ExtendTreasureInvenCostFactorB");
		int max = ConfigTableMgr.instance.GetConfigData("MaxExtendTreasureInvenCost");
		
		int newprice = valuea + (PlayerData.instance.m_ExtendTreasureInvenNumber * valueb);
        newprice = (newprice < max) ? newprice : max;
		
		bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, newprice);
		
		if (checkexist == false)
			return;
		
		ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, newprice);

		PlayerData.instance.m_ExtendTreasureInvenNumber++;
        // FactorB is also the number of inventory spaces each extension adds.
        PlayerData.instance.m_TreasureInvenNumber += valueb;
		
        SaveLocalData(LocalDataSteamType.Offline_ExtendTreasureInvenNumber, PlayerData.instance.m_ExtendTreasureInvenNumber);
        SaveLocalData(LocalDataSteamType.Offline_TreasureInvenNumber, PlayerData.instance.m_TreasureInvenNumber);

        SaveCommonData(resultFunc);
    }
	
	public override void ExtendTreasureSlot(int PriceType, OnResult resultFunc)
	{
		// Once the slot count reaches the cap, the method returns without calling resultFunc.
		int valuecap = ConfigTableMgr.instance.GetConfigData("MaxNumberEquipTreasureSlot");
        
        if (valuecap <= PlayerData.instance.m_TreasureSlotNumber)
        {
            return;
        }

        // PriceType 1 buys the ExtendInven row for the next step (current count + 1) with cash.
        // Any other type adds the slot without a charge.
        if (PriceType == 1)
        {
            List<ExtendInvenInfo> listExtendInfo = ExtendInvenTableMgr.instance.GetExtendInvenList(ExtendInvenTableMgr.Extend_Type.TreasureSlot);
            ExtendInvenInfo extendinfo = listExtendInfo.Find(item => item.Step == PlayerData.instance.m_TreasureSlotNumber + 1);

            if (extendinfo == null)
            {
                return;
            }

            bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, extendinfo.CashPrices);

            if (checkexist == false)
                return;

            ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, extendinfo.CashPrices);

            PlayerData.instance.m_TreasureSlotNumber += 1;
        }
        else
        {            
            PlayerData.instance.m_TreasureSlotNumber += 1;
        }

        SaveLocalData(LocalDataSteamType.Offline_TreasureSlotNumber, PlayerData.instance.m_TreasureSlotNumber);
        SaveCommonData(resultFunc);
    }
	
	public override void EnhanceTreasure(long treasureUID, int priceType, OnResult resultFunc)
	{
		// A missing treasure answers with an error; a missing next-level row returns without
		// calling resultFunc.
		PlayerData.UserTreasureItem userTreasure = PlayerData.instance.GetUserTreasureInfo(treasureUID);

		if (userTreasure == null)
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}

		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(userTreasure.ItemId);
		WhatNeedToEnhanceInfo nextinfo = iteminfo.ListWhatNeedToEnhance.Find(item => item.EnhanceLevel == userTreasure.EnhanceLevel + 1);

		if( nextinfo == null )
			return;
		
		// Great-success chance out of 10000, taken from the ChanceFromCoin or ChanceFromCash
		// column for the next level.
		int percentgreat = 0;

        if( priceType == 0 )
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_COIN, nextinfo.CoinPrices);
			
			if (checkexist == false)
				return;

			ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, nextinfo.CoinPrices);

			percentgreat = iteminfo.ListChanceOfGreatSuccess.Find(item => item.Level == (userTreasure.EnhanceLevel + 1)).ChanceFromCoin;
		}
		else
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, nextinfo.CashPrices);
			
			if (checkexist == false)
				return;
			
			ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, nextinfo.CashPrices);
			
			percentgreat = iteminfo.ListChanceOfGreatSuccess.Find(item => item.Level == (userTreasure.EnhanceLevel + 1)).ChanceFromCash;
		}
		
		// 확률 계산
		int RANDVALUE = 0;
		// Fills a 10000-entry table whose first percentgreat entries are 1. With percentgreat
		// 2500, indices 0..2499 are 1, so about a quarter of the random picks hit.
		int[] chance = new int[10000];

        for (int i = 0; i < 10000; ++i)
        {
            if (i < percentgreat)
            {
                chance[i] = 1;
            }
            else
            {
                chance[i] = 0;
            }
        }
        RANDVALUE = chance[UnityEngine.Random.Range(0, 9999)];

		// A great success adds two levels instead of one, and the 0/1 roll is returned as
		// isGreatSuccess.
		userTreasure.EnhanceLevel += 1 + RANDVALUE;
		
		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());
		CustomNetwork.UpgradeTreasure resultfo = new CustomNetwork.UpgradeTreasure();

		resultfo.isGreatSuccess = RANDVALUE;
		SaveCommonData(resultFunc, resultfo);
	}
	
	public override void EvolveTreasure(long treasureUID, int priceType, int priceValue, OnResult resultFunc)
	{
		PlayerData.UserTreasureItem userTreasure = PlayerData.instance.GetUserTreasureInfo(treasureUID);
		
		if (userTreasure == null)
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}

		// Unlike EnhanceTreasure, a failed evolve roll still consumes every cost row.
		ItemInfo iteminfo = ItemTableMgr.instance.GetItemData(userTreasure.ItemId);
		
		List<WhatNeedToEvolveInfo> listevolveinfo = new List<WhatNeedToEvolveInfo>();
		int percentgreat = 0;

		// The coin path takes its chance from the cost rows below; the cash path sets 10000, which
		// always succeeds.
		if (priceType == 0)
		{
			listevolveinfo = iteminfo.ListWhatNeedToEvolve_Coin;
		}
		else
		{
			listevolveinfo = iteminfo.ListWhatNeedToEvolve_Cash;
			percentgreat = 10000;
		}
		
		foreach( WhatNeedToEvolveInfo info in listevolveinfo )
		{
			bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, info.SourceItemId, info.ItemValue);
			
			if (checkexist == false)
				return;
		}
		
		foreach( WhatNeedToEvolveInfo info in listevolveinfo )
		{
			ItemDecreaseWhileDataStream(0, info.SourceItemId, info.ItemValue);
			// Each coin row overwrites percentgreat, so the last row's Chance is the one used.
			if (priceType == 0)
				percentgreat = info.Chance;
		}
		
		// 확률 계산
		int RANDVALUE = UnityEngine.Random.Range(0, 10000);

		// 성공할경우 IsEvolve 값이 증가.
		if (RANDVALUE <= percentgreat)
		{
			// 성공
			userTreasure.IsEvolve = 1;
		}


		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());

		SaveCommonData(resultFunc);
	}
	
	public override void Extract(List<PlayerData.UserItem> items, OnResult resultFunc)
	{
		List<PlayerData.UserItem> resultlist = new List<PlayerData.UserItem>();
		
		foreach (PlayerData.UserItem iteminfo in items)
		{
			ItemInfo info = ItemTableMgr.instance.GetItemData(iteminfo.ItemId);
			List<ExtractInfo> list = ExtractTableMgr.instance.GetExtractList(iteminfo.ItemId);
			
			// Treasures are unequipped before they are broken down.
			if (info.ItemType == ItemTableMgr.ItemInfo_ItemType.Treasure)
			{
				PlayerData.UserTreasureItem userTreasure = PlayerData.instance.GetUserTreasureInfo(iteminfo.UID);

				PlayerData.instance.SyncUserEquipTreasure(0, userTreasure);
			}
			
			// A treasure always rolls once; stackable items roll once per unit of Number.
			int count = (info.ItemType == ItemTableMgr.ItemInfo_ItemType.Treasure) ? 1 : iteminfo.Number;

			for (int i = 0; i < count; i++)
			{
				int totalproperty = 0;
				Dictionary<int, ExtractInfo> dicpropery = new Dictionary<int, ExtractInfo>();
				
				// First draw: pick an ExtractInfo by weight. Chances 60, 30 and 10 give cumulative
				// keys 60, 90 and 100. A roll of 75 in 0..99 takes the first key above it, 90,
				// which is the second row. A zero-chance row repeats the previous key, overwrites
				// that entry and is never picked.
				foreach (ExtractInfo extractinfo in list)
				{
					totalproperty += extractinfo.Chance;
					dicpropery[totalproperty] = extractinfo;
				}
				
				int rand = UnityEngine.Random.Range(0, totalproperty);
				ExtractInfo extractprop = null;

				foreach (int key in dicpropery.Keys)
				{
					if (rand < key)
					{
						extractprop = dicpropery[key];
						break;
					}
				}
				
				totalproperty = 0;
				Dictionary<int, ExtractNumberInfo> dicin = new Dictionary<int, ExtractNumberInfo>();

				// Second draw: within the chosen row, pick an ExtractNumberInfo by weight the same
				// way. Its ExtractId is looked up again to find the output item, which is credited
				// by that row's Number.
				foreach (ExtractNumberInfo extractinfo in extractprop.ListExtractNumber)
				{
					totalproperty += extractinfo.Chance;
					dicin[totalproperty] = extractinfo;
				}
				
				rand = UnityEngine.Random.Range(0, totalproperty);
				
				foreach (int key in dicin.Keys)
				{
					if (rand < key)
					{
						ExtractInfo extractinfo = ExtractTableMgr.instance.GetExtractInfo(dicin[key].ExtractId);

						ItemIncreaseWhileDataStream(0, extractinfo.OutputItemId, dicin[key].Number);
						
						break;
					}
				}
			}
			
			// The source item is removed with its full Number after all of its rolls.
			ItemDecreaseWhileDataStream(iteminfo.UID, iteminfo.ItemId, iteminfo.Number);
		}

		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_EquipTreasureList, PlayerData.instance.GetEquipUserTreasureList());
		SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_MaterialList, PlayerData.instance.GetUserMaterialList());
		SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_ConsumableList, PlayerData.instance.GetUserConsumableList());

        SaveCommonData(resultFunc);
	}
	
	public override void Gacha(int gachaId, int buyType, OnResult resultFunc)
	{
		// An unknown gacha id answers with an error before anything is charged.
		GachaInfo info = GachaTableMgr.instance.GetGachaInfo(gachaId);

		if (info == null)
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		// A paid draw with FreeCoolTime 0 costs cash; a gacha that also has a free cooldown
		// charges coin for its paid draws.
		if (buyType != TGACHA_1.RESULT_FREE)
		{
			if (info.FreeCoolTime == 0)
			{
				bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, info.Price);

				if (checkexist == false)
					return;

				ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, info.Price);
			}
			else
			{
				bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_COIN, info.Price);
				
				if (checkexist == false)
					return;
				
				ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, info.Price);
			}
		}
		else
		{
			// A free draw starts the cooldown at now, before the reminder is computed from it.
			PlayerData.instance.SetFreeGacha(gachaId, DateTime.Now);

			string GachaMessage = LocalizationMgr.GetMessage(11901);

			// Gacha id 3 uses a different reminder message.
			if (gachaId == 3)
			{
				GachaMessage = LocalizationMgr.GetMessage(11902);
			}

			DateTime currenttime = PlayerData.instance.GetFreeGachaCoolTime(gachaId);
			// remain = stored draw time + FreeCoolTime − now. With a 86400-second cooldown the
			// reminder is scheduled about 86400 seconds ahead; gacha 1 uses the treasure push id
			// and every other gacha the character one.
			TimeSpan remain = currenttime.AddSeconds(info.FreeCoolTime) - DateTime.Now;

			if (remain.TotalSeconds > 0)
			{
				NativeHelperContainer.pushHelper.CreateScheduledNotifications((int)remain.TotalSeconds, GameDefine.AppName, GachaMessage, (gachaId == 1) ? PushHelper.PushId.FreeDrawTreasure : PushHelper.PushId.FreeDrawCharacter, null, GameDefine.UTNotificationProfile);
			}
        }

        // A single draw goes through the list overload, so the result strings come from the
        // merged-result builder.
        List<int> gachaidlist = new List<int>();
        gachaidlist.Add(gachaId);
        List<GachaItemInfo> resultGatcha = GachaComplete(gachaidlist);
        StringBuilder[] convertitems = ConvertStringListToGachaItemInfo(resultGatcha);

        ExtractTreasureData result = new ExtractTreasureData();

        result.getitemlist = new ExtractGetItemInfo();
        // Index 1 holds the item ids and index 2 the counts; the gacha id at index 0 is not
        // returned.
        if( convertitems.Length >= 2 )
        {
            result.getitemlist.ItemId = convertitems[1].ToString();
            result.getitemlist.Count = convertitems[2].ToString();
        }

        // Free-draw times are saved after paid draws too, though only free draws change them.
        SaveFreeGacha();
        SaveCommonData(resultFunc, result);
    }

	/// <summary>
	/// Weighted pick from one gacha id. ChanceIfBuy weights 50, 30 and 20 give cumulative keys 50,
	/// 80 and 100; a roll of 79 in 0..99 picks the key 80, the second item. The pick is copied so
	/// later changes to its Number never touch the table row.
	/// </summary>
	private GachaItemInfo GachaComplete(int gachaidlist)
	{
        int totalChancePoint = 0;
        Dictionary<int, GachaItemInfo> choiceLotto = new Dictionary<int, GachaItemInfo>();
        GachaInfo gachaInfo = GachaTableMgr.instance.GetGachaInfo(gachaidlist);

		foreach (GachaItemInfo info in gachaInfo.ListGachaItem)
		{
			totalChancePoint += info.ChanceIfBuy;

		    choiceLotto[totalChancePoint] = info;
        }

        int lottoHandler = UnityEngine.Random.Range(0, totalChancePoint);
		// 값이 랜덤의 수치를 넘으면.
		GachaItemInfo choiceItem = null;

        foreach (int val in choiceLotto.Keys)
        {
            if (lottoHandler < val)
            {
                choiceItem = new GachaItemInfo(choiceLotto[val]);
                break;
            }
        }
		
        // buy is true, so a stamina prize is credited directly instead of being mailed.
        ItemIncreaseWhileDataStream(0, choiceItem.ItemId, choiceItem.Number, true);

		choiceLotto.Clear();

        return choiceItem;
	}

    /// <summary>
    /// Draws once per listed id and merges prizes with the same ItemId. Draws A×1, B×2, A×3 return
    /// [A×4, B×2]. The merge edits the copied entry, not the table row.
    /// </summary>
    private List<GachaItemInfo> GachaComplete(List<int> gachaidlist)
	{
        List<GachaItemInfo> resultitem = new List<GachaItemInfo>();
        int totalChancePoint = 0;
        Dictionary<int, GachaItemInfo> choiceLotto = new Dictionary<int, GachaItemInfo>();

        foreach ( int id in gachaidlist) 
        {
            GachaInfo gachainfo = GachaTableMgr.instance.GetGachaInfo(id);

            foreach (GachaItemInfo info in gachainfo.ListGachaItem)
            {
                totalChancePoint += info.ChanceIfBuy;
                choiceLotto[totalChancePoint] = info;
            }

            int lottoHandler = UnityEngine.Random.Range(0, totalChancePoint);
            GachaItemInfo choiceItem = null;
            
            foreach (int val in choiceLotto.Keys)
            {
                if (lottoHandler < val)
                {
                    choiceItem = new GachaItemInfo(choiceLotto[val]);
                    break;
                }
            }

            ItemIncreaseWhileDataStream(0, choiceItem.ItemId, choiceItem.Number, true);
            
            GachaItemInfo info1 = resultitem.Find(item => item.ItemId == choiceItem.ItemId);

            if (info1 == null)
            {
                resultitem.Add(choiceItem);
            }
            else
            {
                info1.Number += choiceItem.Number;
            }

            choiceLotto.Clear();
        }

        return resultitem;
    }

	public override void UpdateQuest(List<UserBehavior> updatequestList, OnResult resultFunc, bool IsActiveLoading = true)
	{
		// Quest ids not held by the player are skipped. Each progress increment is added to Value
		// and passed to UserBehaviorMgr.
		foreach (UserBehavior value in updatequestList)
		{
			PlayerData.UserQuest utoonQuest = PlayerData.instance.GetQuestData(value.m_QuestId);

			if (utoonQuest != null)
			{
				utoonQuest.Value += value.m_Number;
				
				UserBehaviorMgr.instance.SetUserBehaviorData(utoonQuest);
			}
		}

		// All four quest lists are saved after every update. Guide quests are stored together with
		// the normal list, so on the next login they come back through Offline_NormalQuestList.
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_DailyQuestList, PlayerData.instance.GetUserDailyQuestList());
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_WeeklyQuestList, PlayerData.instance.GetUserWeeklyQuestList());
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_NormalQuestList, PlayerData.instance.GetUserNormalQuestList().Concat(PlayerData.instance.GetUserQuestListByType(PlayerData.QuestType.Guide)).ToList());
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_TutorialQuestList, PlayerData.instance.GetUserTutorialQuestList());

		SaveCommonData(resultFunc);
	}
	
	public override void CompleteQuest(string questType, int questId, OnResult resultFunc)
	{
		// questType must be a name of QuestTableMgr.Quest_Type; otherwise nothing is marked or
		// rewarded, but the lists are still saved and success is reported.
		if (Utils.IsEnumParseName(typeof(QuestTableMgr.Quest_Type), questType))
		{
			PlayerData.UserQuest utoonQuest = PlayerData.instance.GetQuestData(questId);
			
			if (utoonQuest != null)
			{
				utoonQuest.IsTakeReward = 1;
				
				QuestInfo value =	QuestTableMgr.instance.GetQuestInfo(utoonQuest.QuestId);
				
				if (value != null)
				{
					foreach( QuestRewardInfo item in value.ListQuestReward )
					{
						// Gacha rewards become gacha mail, to be drawn later in ReceiveMail; every
						// other reward is credited at once.
						if (item.IsGacha == 1)
						{
							PlayerData.instance.AddGachaMail(new PlayerData.UserMail(new List<ProductItem> { new ProductItem(item.ItemId, item.Number, 0) }, string.Empty));
							continue;
						}
						ItemIncreaseWhileDataStream(0, item.ItemId, item.Number);

						ItemInfo info = ItemTableMgr.instance.GetItemData(item.ItemId);
					}
					
					UserBehaviorMgr.instance.SetUserBehaviorData(utoonQuest);
				}
			}
		}

		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_DailyQuestList, PlayerData.instance.GetUserDailyQuestList());
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_WeeklyQuestList, PlayerData.instance.GetUserWeeklyQuestList());
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_NormalQuestList, PlayerData.instance.GetUserNormalQuestList().Concat(PlayerData.instance.GetUserQuestListByType(PlayerData.QuestType.Guide)).ToList());
		SaveLocalData_Ref<List<PlayerData.UserQuest>>(LocalDataSteamType.Offline_TutorialQuestList, PlayerData.instance.GetUserTutorialQuestList());
		// The gacha mail list is saved here because rewards may have added to it.
		SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_GachaMailList, PlayerData.instance.GetGachaMailList());

		SaveCommonData(resultFunc);
	}

    public override void ReceiveMail(long messageUID, OnResult resultFunc)
    {
        // An unknown message UID answers with an error.
        PlayerData.UserMail mailinfo = PlayerData.instance.GetMailInfo(messageUID);

        if ( mailinfo == null )
        {
            PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
            return;
        }

        // A gacha mail is opened by drawing from the gacha whose id is the mail's ItemId; the
        // prize is reported through MailList.getitemlist.
        if (PlayerData.instance.GetGachaMailList().Contains(mailinfo))
        {
            StringBuilder[] drawn = ConvertStringListToGachaItemInfo(GachaComplete(new List<int> { mailinfo.ItemId }));
            PlayerData.instance.RemoveMail(mailinfo);
            SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_GachaMailList, PlayerData.instance.GetGachaMailList());
            SaveCommonData(resultFunc, new MailList { getitemlist = new ExtractGetItemInfo { ItemId = drawn[1].ToString(), Count = drawn[2].ToString() } });
            return;
        }

        for (int i=0; i < mailinfo.giftList.Count; ++i )
        {
            // Gifts are credited with buy set to true; otherwise a stamina gift would turn back
            // into a new mail instead of stamina.
            ItemIncreaseWhileDataStream(0, mailinfo.giftList[i].ItemId, mailinfo.giftList[i].Number, true);
        }

        PlayerData.instance.RemoveMail(mailinfo);

        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_MailList, PlayerData.instance.GetMailList());
        SaveCommonData(resultFunc);
    }

    public override void ReceiveAllMail(OnResult resultFunc)
    {
        // Each mail is credited from its ItemId and Amount rather than its gift list, with buy set
        // to true, then removed; the remaining list is saved.
        List<PlayerData.UserMail> list = PlayerData.instance.GetMailList();

        foreach (PlayerData.UserMail info in list)
        {
            ItemIncreaseWhileDataStream(0, info.ItemId, info.Amount, true);
            PlayerData.instance.RemoveMail(info);
        }

        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_MailList, PlayerData.instance.GetMailList());
        SaveCommonData(resultFunc);
    }

	public override void UpdateEventQuest(List<UserBehavior> updatequestList, OnResult resultFunc)
	{
		// Event quests, lobby entry, rankings and other server-only requests answer success with
		// no payload.
		resultFunc(null, true);
	}
	
	public override void CompleteEventQuest(string eventUID, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

    public override void EnterLobby(OnResult resultFunc)
    {
        resultFunc(null, true);
    }
	
	public override void BuyShopItem(int shopId, OnResult resultFunc)
	{
		ShopInfo info = ShopTableMgr.instance.GetShopInfo(shopId);

		if (info == null)
		{
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_CHARACTER_BREAKLIMIT_NO_CHARACTERITEM, resultFunc);
			return;
		}
		
		int priceType = 0;
		
		// The shop's price type is mapped to the matching currency item id for the check and the
		// deduction.
		switch (info.PriceType)
		{
		case ItemTableMgr.ItemInfo_ItemType.Coin: priceType = ITEMINFO_DB.IID_COIN; break;
		case ItemTableMgr.ItemInfo_ItemType.Cash: priceType = ITEMINFO_DB.IID_CASH; break;
		case ItemTableMgr.ItemInfo_ItemType.SocialPoint: priceType = ITEMINFO_DB.IID_SOCIALPOINT; break;
		}
		
		bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, priceType, info.Price);
		
		if (checkexist == false)
			return;
		
		ItemDecreaseWhileDataStream(0, priceType, info.Price);
		// Purchased goods are credited with buy set to true, so bought stamina is added directly
		// rather than mailed.
		ItemIncreaseWhileDataStream(0, info.ItemId, info.Number, true);
		
		SaveCommonData(resultFunc);
	}
	
	public override void GetRankingList(int episodeId,OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void GetMyRanking(int episodeId, int weekly, string frienduserIds, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void GetFriendRanking(int episodeId, List<PlayerData.UserFriend> friendusers, OnResult resultFunc, bool useLoadingdIndicator = true)
	{
		resultFunc(null, true);
	}
	
	public override void InGameRevival(OnResult resultFunc)
	{
		// The revival price comes from configuration and is charged in cash.
		int needcash = ConfigTableMgr.instance.GetConfigData("NeedCashForInGameRevival");
		
		bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, ITEMINFO_DB.IID_CASH, needcash);
		
		if (checkexist == false)
			return;
		
		ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, needcash);
		
		SaveCommonData(resultFunc);
	}
	
	public override void BuyConsumableItem(int itemId, int randombuycount, OnResult resultFunc)
	{
		ItemInfo info = ItemTableMgr.instance.GetItemData(itemId);
		
		BuyItemInfo result = null;

		// Only the random box rolls a booster; every other consumable leaves result null.
		if (itemId == ITEMINFO_DB.IID_RANDOMBOX)
		{
            result = new BuyItemInfo();
			
			List<InGameRandomItemInfo> listrandom = InGameRandomItemTableMgr.instance.GetInGameRandomItemList();
			int totalChancePoint = 0;
			Dictionary<int, int> choosedic = new Dictionary<int, int>();

			// Cumulative weights: chances 40 and 60 give keys 40 and 100. The scan takes the first
			// key at or above the roll, so a roll of 40 picks the first entry and 41..99 the
			// second.
			for (int i = 0; i < listrandom.Count; i++)
			{
				totalChancePoint += listrandom[i].Chance;
				choosedic[totalChancePoint] = listrandom[i].InGameRandomItemId;
			}
			
			int valuerange = UnityEngine.Random.Range(0, totalChancePoint);
			
			foreach (int choosekey in choosedic.Keys)
			{
				if (choosekey >= valuerange)
				{
					result.ranodItemId = choosedic[choosekey];
					break;
				}
			}
		}

		// An ordinary consumable is added once. A random box is added only if none is held, and
		// the rolled booster id is stored for the next run.
		if (result == null)
		{
			AddConsumable(itemId, 1);
		}
		else
		{
			PlayerData.UserItem userItem = PlayerData.instance.GetUserConsumableInfo_Id(itemId);

			if (userItem == null)
			{
				AddConsumable(itemId, 1);
			}

			PlayerData.instance.m_RandomBooster = result.ranodItemId;
			SaveLocalData(LocalDataSteamType.Offline_RandomBoosterID, PlayerData.instance.m_RandomBooster);
		}
		
		int ItemPrice = (int)info.CoinPricesApplyEventFactor;
		
		// A repeat purchase is charged a configured percentage of the price. Price 1000 with rate
		// 80 becomes 1000 × 0.80 = 800.
		if (randombuycount > 1)
		{
			int discountrate = ConfigTableMgr.instance.GetConfigData("RandomBoosterDiscountRateWhenBuyAgain");
			ItemPrice = (int)(ItemPrice * TangentFramework.Utils.RoundValue((float)discountrate * 0.01f, 2));
		}
		
		// The coin price is deducted without a prior existence check.
		ItemDecreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, ItemPrice);
		SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_ConsumableList, PlayerData.instance.GetUserConsumableList());
		SaveCommonData(resultFunc, result);
	}
	
	public override void RankingReward(string rank, int episodeId, string rewardtype, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void SetMailPlatformID(string mainPlatformId, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

    public override void BuyMaterial(int buyItemId, int buyNumber, int priceType, OnResult resultFunc)
    {
		ItemInfo info = ItemTableMgr.instance.GetItemData(buyItemId);

        int reqitem_Type = 0;
        int reqitem_TypePrice = 0;

		// priceType is itself the currency item id: cash uses CashPrices, IID_EXTRACT uses
		// ExtractsPrices, and anything else uses Price, each times buyNumber. For example,
		// CashPrices 5 × 3 costs 15 cash.
		reqitem_Type = priceType;
		
        if (ITEMINFO_DB.IID_CASH == priceType)
        {
            reqitem_TypePrice = (int)info.CashPrices * buyNumber;
        }
		else if( ITEMINFO_DB.IID_EXTRACT == priceType )
		{
			reqitem_TypePrice = (int)info.ExtractsPrices * buyNumber;
		}
        else
        {
            reqitem_TypePrice = info.Price * buyNumber;
        }

        bool checkexist = CheckItemExistWhileDataStream(resultFunc, 0, reqitem_Type, reqitem_TypePrice);

        if (checkexist == false)
            return;

        // After the check succeeds, the goods are credited before the price is deducted.
        ItemIncreaseWhileDataStream(0, buyItemId, buyNumber);
        
        ItemDecreaseWhileDataStream(0, reqitem_Type, reqitem_TypePrice);

        SaveCommonData(resultFunc);
    }

	public override void MedalStore(OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void MedalShopItemRefresh(OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void BuyMedalShop(int medalShopId, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void BuyPurchaseItem(InAppPurchaseTableMgr.IAPPayLoad payload, string TransactionId, string signature, string receipt, int marketType, int passBuy, OnResult resultFunc)
	{
        int iapType = 2;

        // 서버에서는 이런 부분이 없이 구글에서 가져오게 되어있지만, 로컬의 경우에는 해당 인앱상품을 가지고 올 수가 없어 입력해 주어야 함.
        InAppPurchaseInfo info = InAppPurchaseTableMgr.instance.GetInAppPurchaseInfobyProductId(payload.productId, iapType);
		
		// A purchase with no table row or no order id is refused before anything is granted.
		if (info == null || payload.orderId == null || payload.orderId == string.Empty)
		{
			// info 가 null 일 경우 결제 취소
			PlayerDataMgr.instance.NetworkErrorMsg(ErrorCode.LOCAL_WRONG_BUYPURCHASE, resultFunc);
			return;
		}

		// First-purchase detection: when info.Id is not in the bought list, the multiplier becomes
		// 2 and the id is added. With bought ids {3, 7} and info.Id 5 the goods are doubled and 5
		// joins the list.
		int[] buylist = Utils.ConvertToIntList(listbuypurchaseId);
		List<int> checkbuy = new List<int>(buylist);
		int isbuyind = checkbuy.FindIndex(item => item == info.Id);
		
		int GIVEITEM_BONUS_FIRSTTIME = 1;

		if (isbuyind == -1)
		{
			GIVEITEM_BONUS_FIRSTTIME = 2;
			checkbuy.Add(info.Id);
		}
		
		// Packages are delivered as a single mail without the multiplier; other products are
		// credited with Number × multiplier.
		if (info.Type == InAppPurchaseTableMgr.InAppPurchase_Type.Package)
		{
			SendMail(info.ProductItems);
		}
		else
		{
			
			foreach (ProductItem productinfo in info.ProductItems)
			{
				ItemIncreaseWhileDataStream(0, productinfo.ItemId, productinfo.Number * GIVEITEM_BONUS_FIRSTTIME);
			}
		}

		IAPInfo result = new IAPInfo();

		result.getitems = new CustomNetwork.ExtractGetItemInfo();
		
		PlayerData.instance.m_IAP_PayLoad = createPayLoad();
		
		// The reported counts include the multiplier in both branches. Index 0 holds the item ids
		// and index 1 the counts.
		StringBuilder[] sbuilder = ConvertStringListToProductItemInfo(info.ProductItems, GIVEITEM_BONUS_FIRSTTIME);

		result.getitems.ItemId = sbuilder[0].ToString();
		result.getitems.Count = sbuilder[1].ToString();

		listbuypurchaseId = Utils.ConvertIntListToString(checkbuy.ToArray());
		
		SaveLocalData(LocalDataSteamType.Offline_PurchaseBuy, listbuypurchaseId);
		SaveCommonData(resultFunc, result);
	}

	public override void UserSecession(int isSecession, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void SetReceiveKaKaoMsg(int isAllowToReceive, OnResult resultFunc)
	{
		resultFunc(null, true);
	}

	public override void SendKaKaoGameMessage(List<PlayerData.UserFriend> sendFriends, int templateId, long value, OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	public override void GetMyEpisodeBestScore(OnResult resultFunc)
	{
		resultFunc(null, true);
	}
	
	/// <summary>
	/// This override and the next two have empty bodies, so resultFunc is never called.
	/// </summary>
	public override void FacebookIdIsChanged(string id, OnResult resultFunc)
	{
	}
	
	public override void DeleteOldAccountForUnitTesting(OnResult resultFunc)
	{
	}

    public override void UpdateUserData(long Coin, int Cash, int Stemina, OnResult resultFunc)
    {
        // Stamina is added with buy set to false, so it arrives as a mail rather than as stamina.
        ItemIncreaseWhileDataStream(0, ITEMINFO_DB.IID_COIN, (int)Coin);
        ItemIncreaseWhileDataStream(0, ITEMINFO_DB.IID_CASH, Cash);
        ItemIncreaseWhileDataStream(0, ITEMINFO_DB.IID_STAMINA, Stemina);

        SaveCommonData(resultFunc);
    }

    public override void UserSendMail(int itemid, int value, OnResult resultFunc)
    {
        // Sends one mail of the given item and amount; resultFunc is not called.
        List<ProductItem> listitem = new List<ProductItem>();

        listitem.Add(new ProductItem(itemid, value, 0));

        SendMail(listitem);
    }

    public override void GetAllPieceOfCharacter100(OnResult resultFunc)
    {
        List<PlayerData.UserItem> listuseritem = new List<PlayerData.UserItem>();
        List<ItemInfo> list = ItemTableMgr.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Material);

        // Every material whose id is in 150001..150009 is set to a count of 100 through
        // SyncToMaterial_Local and saved; no callback is made.
        for( int i=0; i < list.Count; ++i )
        {
            if (list[i].ItemId >= 150001 && list[i].ItemId <= 150009)
            {
                PlayerData.UserItem useritem = new PlayerData.UserItem(ItemTableMgr.ItemInfo_ItemType.Material, list[i].ItemId, 100);
                listuseritem.Add(useritem);
            }
        }
        
        PlayerData.instance.SyncToMaterial_Local(listuseritem.ToArray());
        SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_MaterialList, PlayerData.instance.GetUserMaterialList());
    }

    public override void CheckUserCode(OnResult resultFunc)
    {
    }

	public override void GetAllTreasure(OnResult resultFunc)
	{
		List<ItemInfo> list = ItemTableMgr.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Treasure);

        // Adds one of every treasure in the item table, saving the treasure list after each one.
        for (int i = 0; i < list.Count; ++i)
        {
            AddTreasure(list[i].ItemId);
        }
    }

	private bool SyncToLogin()
	{
		// Offline play always uses user id 1 and the fixed offline user code.
		PlayerData.instance.m_UserId = 1;
        PlayerData.instance.UserCode = GameDefine.UserCode_IfOfflineMode;

		bool success = LoadCommonData();
		
		if(success == false)
		{
			return false;
		}

		// Steps run in the order they were added, and the first one to fail stops the load; later
		// steps do not run.
		Delegate[] delegates = callback.GetInvocationList();
		
		foreach(Func func in delegates)
		{
			if(func() == false)
			{
				return false;
			}
		}

		return true;
	}

    /// <summary>
    /// Loads the owned characters. null means corrupt storage; an empty list means nothing was
    /// saved, so the configured default character is granted. It reads m_RelayCharacterIDs set by
    /// LoadCommonData, so it must run after that method.
    /// </summary>
    bool SyncToCharacter()
	{
		List<PlayerData.UserCharacterItem> list = new List<PlayerData.UserCharacterItem>();
		list = LoadLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, list);

		if(list == null)
		{
			return false;
		}
		
		if (list.Count == 0)
		{
			int defaultid = ConfigTableMgr.instance.GetConfigData("DefaultCharacterId");
			PlayerData.UserCharacterItem data = new PlayerData.UserCharacterItem(defaultid);
			PlayerData.instance.AddCharacter(data);
		}
		else
		{
			PlayerData.instance.SyncToCharacter_Local(list.ToArray());
		}
		
		PlayerData.instance.m_CurCharacterItemIDs = Utils.ConvertToIntList(PlayerData.instance.m_RelayCharacterIDs);
		PlayerData.instance.SetRelayCharacterList();

		SaveLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, PlayerData.instance.GetUserCharacterList());
		return true;
	}

    /// <summary>
    /// Adds one character and saves the whole list.
    /// </summary>
    void SyncToCharacter(PlayerData.UserCharacterItem character)
    {
        PlayerData.instance.AddCharacter(character);
        SaveLocalData_Ref<List<PlayerData.UserCharacterItem>>(LocalDataSteamType.Offline_CharacterList, PlayerData.instance.GetUserCharacterList());
    }

    /// <summary>
    /// Both the owned and the equipped treasure lists must parse; the owned list is loaded first
    /// because the equip list refers to owned treasures.
    /// </summary>
    bool SyncToTreasure()
	{
		List<PlayerData.UserTreasureItem> list = new List<PlayerData.UserTreasureItem>();
		list = LoadLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, list);
		
		if(list == null)
		{
			return false;
		}

		PlayerData.instance.SyncToTreasure_Local(list.ToArray());
		
		List<PlayerData.UserTreasureItem> listequip = new List<PlayerData.UserTreasureItem>();
		listequip = LoadLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_EquipTreasureList, listequip);

		if (listequip == null)
		{
			return false;
		}

		PlayerData.instance.SyncToEquipTreasure_Local(listequip);

		SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_EquipTreasureList, PlayerData.instance.GetEquipUserTreasureList());
        SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());
		return true;
	}

    /// <summary>
    /// One new treasure per call, whatever count the caller asked for.
    /// </summary>
    void AddTreasure(int itemid)
    {
        PlayerData.instance.AddTreasure(new PlayerData.UserTreasureItem(itemid));
        SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());
    }

    void RemoveTreasure(PlayerData.UserTreasureItem treasure)
    {
        PlayerData.instance.RemoveItem(treasure);
        SaveLocalData_Ref<List<PlayerData.UserTreasureItem>>(LocalDataSteamType.Offline_TreasureList, PlayerData.instance.GetUserTreasureList());
    }

    /// <summary>
    /// Loads consumables into PlayerData and saves the merged list back.
    /// </summary>
    bool SyncToConsumable()
	{
		List<PlayerData.UserItem> list = new List<PlayerData.UserItem>();
		list = LoadLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_ConsumableList, list);
		
		if(list == null)
		{
			return false;
		}
		
		PlayerData.instance.SyncToConsumable_Local(list.ToArray());
		SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_ConsumableList, PlayerData.instance.GetUserConsumableList());
		return true;
	}

    /// <summary>
    /// Consumables stack per item id: an existing entry grows by number, otherwise a new entry is
    /// created.
    /// </summary>
    void AddConsumable(int itemid, int number)
    {
        PlayerData.UserItem consumable = PlayerData.instance.GetUserConsumableInfo_Id(itemid);
        if( consumable == null )
        {
            PlayerData.instance.AddConsumable(new PlayerData.UserItem(ItemTableMgr.ItemInfo_ItemType.ConsumableItem, itemid, number));
        }
        else
        {
            consumable.Number += number;
        }

        SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_ConsumableList, PlayerData.instance.GetUserConsumableList());
    }

    /// <summary>
    /// The entry is found by item id; the uid argument is not used. RemoveItem receives the owned
    /// entry's id and UID with the requested count.
    /// </summary>
    void RemoveConsumable(long uid, int itemid, int number)
    {
        PlayerData.UserItem consumable = PlayerData.instance.GetUserConsumableInfo_Id(itemid);
        if( consumable != null )
        {            
            PlayerData.instance.RemoveItem(new PlayerData.UserItem(consumable.ItemId, consumable.UID, number));
        }

        SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_ConsumableList, PlayerData.instance.GetUserConsumableList());
    }
    
    /// <summary>
    /// null from a corrupt entry aborts the login; an empty list loads as no materials.
    /// </summary>
    bool SyncToMaterial()
	{
		List<PlayerData.UserItem> list = new List<PlayerData.UserItem>();
        
		list = LoadLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_MaterialList, list);


        if (list == null)
        {
            return false;
        }

		PlayerData.instance.SyncToMaterial_Local(list.ToArray());
		SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_MaterialList, PlayerData.instance.GetUserMaterialList());
		return true;
	}
	
	/// <summary>
	/// Materials stack per item id like consumables.
	/// </summary>
	void AddMaterial(int itemid, int number)
	{
		PlayerData.UserItem material = PlayerData.instance.GetUserMaterialInfo(itemid);
		if( material == null )
		{
			PlayerData.instance.AddMaterial(new PlayerData.UserItem(ItemTableMgr.ItemInfo_ItemType.Material, itemid, number));
		}
		else
		{
			material.Number += number;
		}

		SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_MaterialList, PlayerData.instance.GetUserMaterialList());
	}
	
	void RemoveMaterial(int itemid, int number)
	{
        PlayerData.UserItem material = PlayerData.instance.GetUserMaterialInfo(itemid);
        if (material != null)
        {
            PlayerData.instance.RemoveItem(new PlayerData.UserItem(itemid, number));
        }

        SaveLocalData_Ref<List<PlayerData.UserItem>>(LocalDataSteamType.Offline_MaterialList, PlayerData.instance.GetUserMaterialList());
    }

    
    /// <summary>
    /// UID 0 is refused with a log message, leaving the selection and storage unchanged.
    /// </summary>
    void SyncToCharacterId(long characteruid, string relaycharacterid)
    {
		if( characteruid == 0 )
		{
			CLog.LogError("Wrong Selected MainCharacter");
			return;
		}
		
		PlayerData.instance.m_CurCharacterUID = characteruid;
		
		PlayerData.instance.m_CurCharacterItemIDs = Utils.ConvertToIntList(relaycharacterid);
		PlayerData.instance.SetRelayCharacterList();

		SaveLocalData(LocalDataSteamType.Offline_CurCharacterUID, characteruid);
		SaveLocalData(LocalDataSteamType.Offline_RelayCharacterUID, relaycharacterid);
    }

    /// <summary>
    /// Empty storage creates one entry per gacha with DateTime.MinValue, so every free draw starts
    /// out already cooled down.
    /// </summary>
    bool SyncToFreeGacha()
    {
        List<FreeGachaInfo> freegachainfo = new List<FreeGachaInfo>();
        freegachainfo = LoadLocalData_Ref<List<FreeGachaInfo>>(LocalDataSteamType.Offline_FreeGachaList, freegachainfo);
        
        if (freegachainfo == null)
            return false;

        if( freegachainfo.Count == 0 )
        {
            List<GachaInfo> listinfo = GachaTableMgr.instance.GetGachaList();

            foreach (GachaInfo gachainfo in listinfo)
            {
                freegachainfo.Add(new FreeGachaInfo(gachainfo.GachaId, DateTime.MinValue));
            }
        }

        foreach( FreeGachaInfo info in freegachainfo )
        {
            // The time makes a round trip through ToString and Convert.ToDateTime before reaching
            // PlayerData.
            PlayerData.instance.SetFreeGacha(info.GachaId, Convert.ToDateTime(info.FreeGachaTime.ToString()));
        }

        SaveLocalData_Ref<List<FreeGachaInfo>>(LocalDataSteamType.Offline_FreeGachaList, freegachainfo);

        return true;
    }

    /// <summary>
    /// Stored mail is appended to PlayerData and the combined list is saved back.
    /// </summary>
    bool SyncToMail()
    {
		List<PlayerData.UserMail> mail = new List<PlayerData.UserMail>();
		mail = LoadLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_MailList, mail);

		if (mail == null)
		{
			return false;
		}

		foreach (PlayerData.UserMail info in mail)
            PlayerData.instance.AddMail(info);

        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_MailList, PlayerData.instance.GetMailList());

        return true;
    }

    /// <summary>
    /// Same load-append-save pattern for gacha mail, under its own key.
    /// </summary>
    bool SyncToGachaMail()
    {
        List<PlayerData.UserMail> gachamail = new List<PlayerData.UserMail>();
        gachamail = LoadLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_GachaMailList, gachamail);

        if (gachamail == null)
        {
            return false;
        }

        foreach (PlayerData.UserMail info in gachamail)
            PlayerData.instance.AddGachaMail(info);

        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_GachaMailList, PlayerData.instance.GetGachaMailList());

        return true;
    }

	/// <summary>
	/// Loads daily, weekly, normal and tutorial quests in that order and stops at the first null
	/// list.
	/// </summary>
	bool SyncToQuest()
	{
		List<PlayerData.UserQuest> list =	SyncToQuest(LocalDataSteamType.Offline_DailyQuestList);

		if (list != null)
		{
			list = SyncToQuest(LocalDataSteamType.Offline_WeeklyQuestList);
		}

		if (list != null)
		{
			list = SyncToQuest(LocalDataSteamType.Offline_NormalQuestList);
		}

		if (list != null)
		{
			list = SyncToQuest(LocalDataSteamType.Offline_TutorialQuestList);
		}

		return (list != null) ? true : false;
	}
	
	/// <summary>
	/// Empty storage creates one track per reward type from Day25 up to, not including, None: the
	/// type's first row, count 1, and an immediate mail for step 1. Stored tracks advance one step
	/// when at least a whole day has passed, and that step's reward is mailed.
	/// </summary>
	public bool SyncToAttendance()
	{
		List<LocalAttendanceInfo> list = new List<LocalAttendanceInfo>();
		list = LoadLocalData_Ref<List<LocalAttendanceInfo>>(LocalDataSteamType.Offline_AttendanceList, list);
		
		if (list == null)
		{
			return false;
		}
		
		// 리스트가 0 이면 리스트를 초기화 한 후 저장.
		if (list.Count == 0)
		{
			for(AttendanceRewardTableMgr.AttendanceRewawrd_Type i=AttendanceRewardTableMgr.AttendanceRewawrd_Type.Day25; i<AttendanceRewardTableMgr.AttendanceRewawrd_Type.None; i++)
			{
				List<AttendanceRewardInfo> info = AttendanceRewardTableMgr.instance.GetAttendanceRewardList(i);
				
				if (info.Count > 0)
				{
					LocalAttendanceInfo newinfo = new LocalAttendanceInfo(DateTime.Now, info[0].AttendanceId, 1);
					list.Add(newinfo);
					SendAttendanceMail(newinfo);
				}
			}
		}
		// 리스트가 저장된 데이타가 있을 경우 유효시간확인.
		else
		{
			for (int i=0; i < list.Count; ++i)
			{
				AttendanceRewardInfo info = AttendanceRewardTableMgr.instance.GetAttendanceRewardInfo(1, list[i].AttendanceRewardCount, list[i].AttendanceId);
				
				// A track at its TotalStep wraps back to 1 before the day check. With TotalStep 7
				// and count 7 the count becomes 1, and if a day has passed it then becomes 2 and
				// step 2 is mailed.
				if (info.TotalStep <= list[i].AttendanceRewardCount)
				{
					list[i].AttendanceRewardCount = 1;
				}
				
				TimeSpan time_span = DateTime.Now - list[i].AttendanceDate;
				
				if (time_span.Days > 0)
				{
					list[i].AttendanceRewardCount += 1;
					list[i].AttendanceDate = DateTime.Now;
					SendAttendanceMail(list[i]);
				}
			}
		}
		
		for (int i=0; i < list.Count; ++i)
		{
			dicAttendancedata[list[i].AttendanceId] = list[i];
		}
		
		// The track with AttendanceId 1 is what PlayerData shows; if it is missing, the dictionary
		// lookup throws KeyNotFoundException.
		PlayerData.instance.m_AttendanceId = dicAttendancedata[1].AttendanceId;
        PlayerData.instance.m_AttendanceReceiveRewardCount = dicAttendancedata[1].AttendanceRewardCount;
		
		SaveLocalData_Ref<List<LocalAttendanceInfo>>(LocalDataSteamType.Offline_AttendanceList, list);
		return true;
	}

	
	/// <summary>
	/// Loads one quest list. Empty storage is seeded from the quest table type that matches the
	/// key, and AddQuest's return values form the list that gets saved. Stored quests are re-added
	/// to PlayerData. Returns the list so SyncToQuest() can tell success from failure.
	/// </summary>
	List<PlayerData.UserQuest> SyncToQuest(LocalDataSteamType type)
	{
		List<PlayerData.UserQuest> list = new List<PlayerData.UserQuest>();

		list = LoadLocalData_Ref<List<PlayerData.UserQuest>>(type, list);
            
		if (list.Count == 0)
		{
			List<QuestInfo> info = new List<QuestInfo>();

			switch (type)
			{
			case LocalDataSteamType.Offline_DailyQuestList:
				info = QuestTableMgr.instance.GetQuestListByType(QuestTableMgr.Quest_Type.FixedDaily);
				break;
			case LocalDataSteamType.Offline_WeeklyQuestList:
				info = QuestTableMgr.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Weekly);
				break;
			case LocalDataSteamType.Offline_NormalQuestList:
				info = QuestTableMgr.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Normal);
				break;
			case LocalDataSteamType.Offline_TutorialQuestList:
				info = QuestTableMgr.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Tutorial);
				break;
			default:
				break;
			}

			foreach( QuestInfo questinfo in info )
			{
				PlayerData.UserQuest userquest = PlayerData.instance.AddQuest(questinfo);
				if( list != null )
				{
					list.Add(userquest);
				}
			}
		}
		else
		{
			foreach( PlayerData.UserQuest userquest in list )
			{
				PlayerData.instance.AddQuest(userquest);
			}
		}

		SaveLocalData_Ref<List<PlayerData.UserQuest>>(type, list);

		return list;
	}

    /// <summary>
    /// Mails the reward for the track's current step; a step with no table row sends nothing. Both
    /// mail lists are saved because the reward may go to either one.
    /// </summary>
    void SendAttendanceMail(LocalAttendanceInfo attendance)
    {
        AttendanceRewardInfo reward = AttendanceRewardTableMgr.instance.GetAttendanceRewardInfo(1, attendance.AttendanceRewardCount, attendance.AttendanceId);
        if (reward == null)
            return;
        PlayerData.UserMail mail = new PlayerData.UserMail(new List<ProductItem> { new ProductItem(reward.ItemId, reward.Value, 0) }, string.Empty);
        if (reward.IsGacha)
            PlayerData.instance.AddGachaMail(mail);
        else
            PlayerData.instance.AddMail(mail);
        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_MailList, PlayerData.instance.GetMailList());
        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_GachaMailList, PlayerData.instance.GetGachaMailList());
    }

    /// <summary>
    /// Packs the items into one mail and saves the mail list.
    /// </summary>
    void SendMail(List<ProductItem> items)
    {
        PlayerData.instance.AddMail(new PlayerData.UserMail(items, string.Empty));
        SaveLocalData_Ref<List<PlayerData.UserMail>>(LocalDataSteamType.Offline_MailList, PlayerData.instance.GetMailList());
    }

	/// <summary>
	/// Checks a balance by item type: currencies against PlayerData totals, consumables and
	/// treasures by UID, materials by item id. Types not listed always pass. On a shortage the
	/// error is sent through resultFunc and false is returned, so callers must return without
	/// calling resultFunc again.
	/// </summary>
	bool CheckItemExistWhileDataStream(OnResult resultFunc, long uid, int itemid, int number)
	{
		ItemInfo itemInfo = ItemTableMgr.instance.GetItemData(itemid);
		int errorCode = 0;

		switch (itemInfo.ItemType)
		{
            case ItemTableMgr.ItemInfo_ItemType.Coin:
            case ItemTableMgr.ItemInfo_ItemType.InGameCoin:
                if (PlayerData.instance.Coin < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_COIN;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Stamina:
                if (PlayerData.instance.Stamina < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_STAMINA;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Stamina2:
                if (PlayerData.instance.Stamina2 < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_STAMINA;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Cash:
                if (PlayerData.instance.Cash < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_CASH;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.SocialPoint:
                if (PlayerData.instance.m_SocialPoint < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_SOCIALPOINT;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.ExpPotion:
            case ItemTableMgr.ItemInfo_ItemType.ConsumableItem:
                PlayerData.UserItem consumable = PlayerData.instance.GetUserConsumableInfo(uid);

                if (consumable == null || consumable.Number < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_CONSUMABLE;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Treasure:
                PlayerData.UserItem treasure = PlayerData.instance.GetUserTreasureInfo(uid);

                if (treasure == null || treasure.Number < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_TREASURE;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Material:
                PlayerData.UserItem material = PlayerData.instance.GetUserMaterialInfo(itemid);

                if (material == null || material.Number < number)
                {
                    errorCode = ErrorCode.LOCAL_ITEM_MERTERIAL;
                }
                break;
        }

        if (errorCode != 0)
        {
            PlayerDataMgr.instance.NetworkErrorMsg(errorCode, resultFunc);
            return false;
        }

		return true;
	}

	/// <summary>
	/// Deducts by item type with no lower bound, so currencies can go below zero if not checked
	/// first. A treasure is removed whole by UID whatever number says. Types not listed are only
	/// logged.
	/// </summary>
	void ItemDecreaseWhileDataStream(long uid, int itemid, int number)
	{
        ItemInfo itemInfo = ItemTableMgr.instance.GetItemData(itemid);

        switch (itemInfo.ItemType)
        {
            case ItemTableMgr.ItemInfo_ItemType.Coin:
            case ItemTableMgr.ItemInfo_ItemType.InGameCoin:
                PlayerData.instance.Coin -= number;
                break;
		case ItemTableMgr.ItemInfo_ItemType.Stamina:
                PlayerData.instance.Stamina -= number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.Stamina2:
                PlayerData.instance.Stamina2 -= number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.Cash:
                PlayerData.instance.Cash -= number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.SocialPoint:
                PlayerData.instance.m_SocialPoint -= number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.ExpPotion:
            case ItemTableMgr.ItemInfo_ItemType.ConsumableItem:
                RemoveConsumable(uid, itemid, number);
                break;
            case ItemTableMgr.ItemInfo_ItemType.Treasure:
                RemoveTreasure(PlayerData.instance.GetUserTreasureInfo(uid));
                break;
            case ItemTableMgr.ItemInfo_ItemType.Material:
                RemoveMaterial(itemid, number);
                break;
        }

        CLog.Log(string.Format("ItemDecrease : UID : {0}, ItemId : {1}, Number : {2} ", uid, itemid, number) + " / " + itemInfo.ItemType);
    }

	/// <summary>
	/// Credits by item type; an id missing from the item table is ignored. With buy false, stamina
	/// of either kind is mailed instead of credited, and a treasure adds one item whatever number
	/// says.
	/// </summary>
	void ItemIncreaseWhileDataStream(long uid, int itemid, int number, bool buy = false)
	{
        ItemInfo itemInfo = ItemTableMgr.instance.GetItemData(itemid);

        if (itemInfo == null)
            return;

        switch (itemInfo.ItemType)
        {
            case ItemTableMgr.ItemInfo_ItemType.Coin:
            case ItemTableMgr.ItemInfo_ItemType.InGameCoin:
                PlayerData.instance.Coin += number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.Cash:
                PlayerData.instance.Cash += number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.Stamina:
                if (buy == false)
                {
                    List<ProductItem> sendmailitem = new List<ProductItem>();
                    sendmailitem.Add(new ProductItem(itemid, number, (int)CouponType.BUY));

                    SendMail(sendmailitem);
                }
                else
                {
                    PlayerData.instance.Stamina += number;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Stamina2:
                if (buy == false)
                {
                    List<ProductItem> sendmailitem = new List<ProductItem>();
                    sendmailitem.Add(new ProductItem(itemid, number, (int)CouponType.BUY));

                    SendMail(sendmailitem);
                }
                else
                {
                    PlayerData.instance.Stamina2 += number;
                }
                break;
            case ItemTableMgr.ItemInfo_ItemType.Exp:
                AddPlayerExp(number);
                break;
            case ItemTableMgr.ItemInfo_ItemType.SocialPoint:
                PlayerData.instance.m_SocialPoint += number;
                break;
            case ItemTableMgr.ItemInfo_ItemType.ExpPotion:
            case ItemTableMgr.ItemInfo_ItemType.ConsumableItem:
                AddConsumable(itemid, number);
                break;
            case ItemTableMgr.ItemInfo_ItemType.Treasure:
                AddTreasure(itemid);
                break;
            case ItemTableMgr.ItemInfo_ItemType.Material:
                AddMaterial(itemid, number);
                break;
        }

        CLog.Log(string.Format("ItemIncrease : UID : {0}, ItemId : {1}, Number : {2} ", uid, itemid, number));
    }

	/// <summary>
	/// Carries exp across levels, at most 10 per call. Exp 50 + 130 = 180 against a next-level need
	/// of 100 leaves 80 and gains a level; if the next need is 150, PlayerExp ends at 80. An exact
	/// fit leaves 0, which the next pass stores.
	/// </summary>
	void AddPlayerExp(int exp)
    {
        int exppoint = PlayerData.instance.PlayerExp + exp;
        int level = PlayerData.instance.PlayerLevel;
        int addlevel = 0;

        for (int i = 0; i < 10; ++i)
        {
            if (exppoint == 0)
            {
                PlayerData.instance.PlayerExp = 0;
                break;
            }

            PlayerLevelUpInfo info = PlayerLevelUpInfoTableMgr.instance.GetPlayerLevelInfoFromLevel(level + 1);
            
            int remain = info.NeedExp - exppoint;

            if (remain <= 0)
            {
                exppoint = -remain;
                level += 1;
                addlevel += 1;
            }
            else
            {
                PlayerData.instance.PlayerExp = exppoint;
                break;
            }
        }

        AddLevelUpReward(addlevel);
    }

    /// <summary>
    /// Rewards levels PlayerLevel+1 through PlayerLevel+Upvalue, reading the table before
    /// PlayerLevel is raised; raising it first would skip those levels. Rewards go in with buy
    /// false, so stamina rewards arrive as mail.
    /// </summary>
    void AddLevelUpReward(int Upvalue)
    {
        int Leveltest = 0;

        for (int j = 0; j < Upvalue; ++j)
        {
            Leveltest += 1;
            PlayerLevelUpInfo info = PlayerLevelUpInfoTableMgr.instance.GetPlayerLevelInfoFromLevel(PlayerData.instance.PlayerLevel + Leveltest);

            for (int i = 0; i < info.LevelUpReward.Count; ++i)
            {
                ItemIncreaseWhileDataStream(0, info.LevelUpReward[i].ItemId, info.LevelUpReward[i].Number);
            }
        }

        PlayerData.instance.PlayerLevel += Upvalue;
    }
    
    /// <summary>
    /// Exp still needed for the next level, or 0 when no next level exists. Need 200 with exp 150
    /// gives 50.
    /// </summary>
    private static int CheckRemainExpToLevelUp(int exp, int level)
	{
		PlayerLevelUpInfo pinfo = PlayerLevelUpInfoTableMgr.instance.GetPlayerLevelInfoFromLevel(level + 1);

		if(pinfo == null)
		{
			return 0;
		}
		
		int remain = pinfo.NeedExp - exp;

		return remain;
	}

	/// <summary>
	/// Three builders, one value each, indexed by GachaItemResultInfo.ConvertType. Callers read
	/// indices 0, 1 and 2 as gacha id, item id and count, so that enum must keep this mapping.
	/// </summary>
	public StringBuilder[] ConvertStringListToGachaItemInfo(GachaItemInfo list)
	{
		StringBuilder[] convertstring = new StringBuilder[3];

		if( convertstring[(int)GachaItemResultInfo.ConvertType.GachaId] == null )
			convertstring[(int)GachaItemResultInfo.ConvertType.GachaId] = new StringBuilder();
		
		if( convertstring[(int)GachaItemResultInfo.ConvertType.ItemId] == null )
			convertstring[(int)GachaItemResultInfo.ConvertType.ItemId] = new StringBuilder();
		
		if( convertstring[(int)GachaItemResultInfo.ConvertType.Number] == null )
			convertstring[(int)GachaItemResultInfo.ConvertType.Number] = new StringBuilder();
		
		convertstring[(int)GachaItemResultInfo.ConvertType.GachaId].AppendFormat("{0}", list.GachaId);
		convertstring[(int)GachaItemResultInfo.ConvertType.ItemId].AppendFormat("{0}", list.ItemId);
		convertstring[(int)GachaItemResultInfo.ConvertType.Number].AppendFormat("{0}", list.Number);

		return convertstring;
	}

	/// <summary>
	/// Comma-joined columns for several prizes. Gacha 3 with items 101×2 and 205×1 gives "3,3",
	/// "101,205" and "2,1". An empty list leaves all three builders null.
	/// </summary>
	public StringBuilder[] ConvertStringListToGachaItemInfo(List<GachaItemInfo> list)
	{
		StringBuilder[] convertstring = new StringBuilder[3];
		
		for (int i = 0; i < list.Count; i++)
		{
			if( convertstring[(int)GachaItemResultInfo.ConvertType.GachaId] == null )
				convertstring[(int)GachaItemResultInfo.ConvertType.GachaId] = new StringBuilder();
			
			if( convertstring[(int)GachaItemResultInfo.ConvertType.ItemId] == null )
				convertstring[(int)GachaItemResultInfo.ConvertType.ItemId] = new StringBuilder();
			
			if( convertstring[(int)GachaItemResultInfo.ConvertType.Number] == null )
				convertstring[(int)GachaItemResultInfo.ConvertType.Number] = new StringBuilder();
			
			convertstring[(int)GachaItemResultInfo.ConvertType.GachaId].AppendFormat("{0}", list[i].GachaId);
			convertstring[(int)GachaItemResultInfo.ConvertType.ItemId].AppendFormat("{0}", list[i].ItemId);
			convertstring[(int)GachaItemResultInfo.ConvertType.Number].AppendFormat("{0}", list[i].Number);

			if (i != list.Count - 1)
			{
				convertstring[(int)GachaItemResultInfo.ConvertType.GachaId].Append(",");
				convertstring[(int)GachaItemResultInfo.ConvertType.ItemId].Append(",");
				convertstring[(int)GachaItemResultInfo.ConvertType.Number].Append(",");
			}
		}
		
		return convertstring;
	}
	
	/// <summary>
	/// Two comma-joined columns with counts multiplied by the bonus. Items (10, 500) and (20, 3)
	/// with bonus 2 give "10,20" and "1000,6"; an empty list leaves both null.
	/// </summary>
	public StringBuilder[] ConvertStringListToProductItemInfo(List<ProductItem> list, int firstPurchaseBonus)
	{
		StringBuilder[] convertstring = new StringBuilder[2];
		
		for (int i = 0; i < list.Count; i++)
		{
			if( convertstring[(int)ItemInfo.ConvertType.ItemId] == null )
				convertstring[(int)ItemInfo.ConvertType.ItemId] = new StringBuilder();
			
			if( convertstring[(int)ItemInfo.ConvertType.Number] == null )
				convertstring[(int)ItemInfo.ConvertType.Number] = new StringBuilder();
			
			convertstring[(int)ItemInfo.ConvertType.ItemId].AppendFormat("{0}", list[i].ItemId);
			convertstring[(int)ItemInfo.ConvertType.Number].AppendFormat("{0}", list[i].Number * firstPurchaseBonus);

			if (i != list.Count - 1)
			{
				convertstring[(int)ItemInfo.ConvertType.ItemId].Append(",");
				convertstring[(int)ItemInfo.ConvertType.Number].Append(",");
			}
		}
		
		return convertstring;
	}
	
	/// <summary>
	/// Applies exp to the player through GetPlayerLevelUp, capped at MaxPlayerLevel.
	/// </summary>
	private void SetPlayerLevel(int exp)
	{
		int maxplayerlevel = ConfigTableMgr.instance.GetConfigData("MaxPlayerLevel");
		
		PlayerLevelUpInfo temp = GetPlayerLevelUp(new PlayerLevelUpInfo(PlayerData.instance.PlayerLevel, PlayerData.instance.PlayerExp), exp, maxplayerlevel);
		
		PlayerData.instance.PlayerLevel = temp.Level;
        PlayerData.instance.PlayerExp = temp.Exp;
	}
	
	/// <summary>
	/// The cap grows with break limits: a default max of 30 plus 2 break limits × 10 gives 50. The
	/// default max is passed separately as the evolve cap.
	/// </summary>
	private void SetChacterLevel(PlayerData.UserCharacterItem character, int exp)
	{
		if (character == null)
		{
			return;
		}

		int maxcharacterlevel = ConfigTableMgr.instance.GetConfigData("DefaultCharacterMaxLevel");
		int addlevelpoint = ConfigTableMgr.instance.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
		int breaklimitlevel = ConfigTableMgr.instance.GetConfigData("LevelAbleToCharacterEvolve");

		int realmaxlevel = maxcharacterlevel + (character.NumberBreakLimit * addlevelpoint);
		
        CharacterNeedExpForLevelUpInfo temp = new CharacterNeedExpForLevelUpInfo(character.EnhanceLevel, character.Exp);
        CharacterNeedExpForLevelUpInfo testvalue = GetCharacterLevelUpWhileUseExpPotion(temp, exp, realmaxlevel, maxcharacterlevel);

        character.EnhanceLevel = testvalue.Level;
        character.Exp = testvalue.Exp;
	}
	
	/// <summary>
	/// Recursive exp application. Level 5 with exp 40, a need of 100 and a gain of 150 leaves 90
	/// over, so it becomes level 6 with exp 0 and recurses with 90. A shortfall only adds exp; an
	/// exact fit levels up without recursing. At either cap, nothing changes.
	/// </summary>
	private CharacterNeedExpForLevelUpInfo GetCharacterLevelUpWhileUseExpPotion(CharacterNeedExpForLevelUpInfo info, int exp, int ableBreaklimit, int ableEvolve)
	{
        CharacterNeedExpForLevelUpInfo result = new CharacterNeedExpForLevelUpInfo(info.Level, info.Exp);
		CharacterNeedExpForLevelUpInfo temp = CharacterNeedExpForLevelUpTableMgr.instance.GetCharacterLevelInfoFromLevel(info.Level + 1);
		
		if (temp != null && info.Exp != temp.Exp)
		{
			int remain = info.Exp + exp - temp.Exp;
			
			if (remain < 0)
			{
				result.Exp += exp;
			}
			else if (ableBreaklimit != info.Level && ableEvolve != info.Level)
			{
				result.Level += 1;
				result.Exp = 0;
				
				if (remain > 0)
				{
					result = GetCharacterLevelUpWhileUseExpPotion(result, remain, ableBreaklimit, ableEvolve);
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Same recursion for the player, stopping level gains once maxplayerlevel is reached; at the
	/// cap, overflowing exp is not added.
	/// </summary>
	private PlayerLevelUpInfo GetPlayerLevelUp(PlayerLevelUpInfo info, int exp, int maxplayerlevel)
	{
		PlayerLevelUpInfo result = new PlayerLevelUpInfo(info.Level, info.Exp);
		PlayerLevelUpInfo temp = PlayerLevelUpInfoTableMgr.instance.GetPlayerLevelInfoFromLevel(info.Level + 1);
		
		if (temp != null && info.Exp != temp.Exp)
		{
			int remain = info.Exp + exp - temp.Exp;
			
			if (remain < 0)
			{
				result.Exp += exp;
			}
			else if (maxplayerlevel > info.Level)
			{
				result.Level += 1;
				result.Exp = 0;
				
				if (remain > 0)
				{
					result = GetPlayerLevelUp(result, remain, maxplayerlevel);
				}
			}
		}
		
		return result;
	}
}

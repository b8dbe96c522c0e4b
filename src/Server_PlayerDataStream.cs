/*
 * Connects the game's player-data operations to the game server and mirrors each reply into the
 * shared PlayerData singleton. Each public override sends one request through
 * ServerManager.Network and usually shows the Server-layer loading indicator while the request is
 * in flight. On a reply with ERROR 0 it casts the packet to its concrete reply type, copies the
 * parts that reply carries into PlayerData through the private SyncTo helpers, and then calls
 * CommonPacketHandler. CommonPacketHandler applies the shared currency, stamina, shop-timer and
 * server-clock fields and then invokes the caller's OnResult, so the caller always sees state that
 * is already updated. Most failures are handed to PlayerDataMgr.NetworkErrorMsg together with the
 * caller's callback. The login calls fill nearly all of PlayerData through SyncToLogin, in some
 * cases only after the checkUserUnlink prompt has been answered, and a few calls chain further
 * requests before they complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using RennoTro;
using TangentFramework;

public class Server_PlayerDataStream : AbstractPlayerDataStream
{
    static TangentFramework.HttpNetwork.Callback m_fnConnectInit;
    static AbstractPlayerDataStream.OnResult m_fnConnectInitResult;

    #region common

    public Server_PlayerDataStream() : base()
    {
    }

    /// <summary>
    /// Applies the fields that many reply types share without knowing the concrete packet class.
    /// Each GetField call looks up a public instance field by exact, case-sensitive name on the
    /// packet's runtime type, so a reply class without, for example, a "coin" field simply skips
    /// that step. The updates run only when ERROR is 0. resultCallback is invoked whenever it is
    /// non-null, with success set to ERROR == 0, so a failed packet passed in here still reaches
    /// the caller with false and leaves PlayerData unchanged.
    /// </summary>
    public void CommonPacketHandler(TangentFramework.HttpNetwork.Packet p, OnResult resultCallback)
    {
        if (p.ERROR == 0)
        {
            // coin
            var field = p.GetType().GetField("coin");
            // The casts below unbox the field value, so each field must be declared with exactly
            // that type (long for coin and cash, int for the stamina and time fields, DateTime for
            // ServerDateTime). A field declared as int would make the (long) cast throw
            // InvalidCastException.
            if (field != null)
                MonoSingleton<PlayerData>.instance.Coin = (long)field.GetValue(p);

            // cash
            field = p.GetType().GetField("cash");
            if (field != null)
                MonoSingleton<PlayerData>.instance.Cash = (long)field.GetValue(p);

            // Stamina
            field = p.GetType().GetField("Stamina");
            // The field names differ in case, such as "Stamina" here and "socialpoint" below.
            // Because the reflection lookup is case-sensitive, a packet must spell each name
            // exactly as written here.
            if (field != null)
                MonoSingleton<PlayerData>.instance.Stamina = (int)field.GetValue(p);

            // SocialPoint
            field = p.GetType().GetField("socialpoint");
            if (field != null)
                MonoSingleton<PlayerData>.instance.m_SocialPoint = (int)field.GetValue(p);

            // Stamina
            field = p.GetType().GetField("StaminaTimeSeconds");
            if (field != null)
            {
                // The seconds are stored before they are used, because the timer and notification
                // steps below read the value back from PlayerData rather than from the packet.
                MonoSingleton<PlayerData>.instance.m_StaminaTimeSeconds = (int)field.GetValue(p);

                // A value of 0 skips the timer and the notification and leaves m_StaminaTime
                // unchanged. Any other value back-dates m_StaminaTime. The config value
                // StaminaChargingTime is multiplied by 60 to get seconds, so a setting of 5 gives
                // 300 s, and with 120 s received m_StaminaTime becomes now − 300 + 120, which is
                // now − 180 s.
                if (MonoSingleton<PlayerData>.instance.m_StaminaTimeSeconds != 0)
                {
                    //time 처리
                    int chargingTime = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("StaminaChargingTime") * 60;
                    // 해당 시점을 빼서 현재 충전되야할 값을 가져 온다.
                    MonoSingleton<PlayerData>.instance.m_StaminaTime = DateTime.Now.AddSeconds(-chargingTime + MonoSingleton<PlayerData>.instance.m_StaminaTimeSeconds);

                    // Both config lookups go through ConfigTableMgr, so the config tables must be
                    // loaded before the first reply that carries StaminaTimeSeconds reaches this
                    // handler.
                    int staminaMaxCount = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RechargeableMaxStamina");
                    // A notification is scheduled only when stamina is below
                    // RechargeableMaxStamina and the player's LocalPushStamina setting is on. At
                    // or above the maximum, no new notification is created here.
                    if (MonoSingleton<PlayerData>.instance.Stamina < staminaMaxCount && MonoSingleton<PlayerData>.instance.LocalPushStamina)
                    {
                        // Delay until stamina is full: the seconds left for the unit that is
                        // charging now, plus one full period for each further unit. With a maximum
                        // of 5, stamina of 2, 120 s left and a 300 s period, the delay is 120 +
                        // ((5 − 1) − 2) × 300 = 720 s.
                        int afterSeconds = MonoSingleton<PlayerData>.instance.m_StaminaTimeSeconds + ((staminaMaxCount - 1) - MonoSingleton<PlayerData>.instance.Stamina) * chargingTime;
                        // Scheduling is skipped when NativeHelperContainer.pushHelper tests false.
                        // The stamina values above have already been stored by then, so this only
                        // affects the notification.
                        if (NativeHelperContainer.pushHelper)
                            NativeHelperContainer.pushHelper.CreateScheduledNotifications(afterSeconds, GameDefine.AppName, LocalizationMgr.GetMessage(11900), PushHelper.PushId.UseStamina, null, GameDefine.UTNotificationProfile);
                    }
                }
            }

            // Stamina2
            field = p.GetType().GetField("Stamina2");
            // Stamina2 repeats the Stamina handling with its own config keys, Stamina2ChargingTime
            // and RechargeableMaxStamina2, and its own PlayerData fields.
            if (field != null)
                MonoSingleton<PlayerData>.instance.Stamina2 = (int)field.GetValue(p);

            // Stamina2
            field = p.GetType().GetField("Stamina2TimeSeconds");
            if (field != null)
            {
                MonoSingleton<PlayerData>.instance.m_Stamina2TimeSeconds = (int)field.GetValue(p);

                // As with the first stamina, 0 skips the timer and the notification. The
                // back-dating and delay arithmetic are the same, with the Stamina2 values and
                // config.
                if (MonoSingleton<PlayerData>.instance.m_Stamina2TimeSeconds != 0)
                {
                    //time 처리
                    int chargingTime = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("Stamina2ChargingTime") * 60;
                    // 해당 시점을 빼서 현재 충전되야할 값을 가져 온다.
                    MonoSingleton<PlayerData>.instance.m_Stamina2Time = DateTime.Now.AddSeconds(-chargingTime + MonoSingleton<PlayerData>.instance.m_Stamina2TimeSeconds);

                    int stamina2MaxCount = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RechargeableMaxStamina2");
                    // This notification is also gated on LocalPushStamina, the same flag as the
                    // first stamina, so one player setting controls both notifications.
                    if (MonoSingleton<PlayerData>.instance.Stamina2 < stamina2MaxCount && MonoSingleton<PlayerData>.instance.LocalPushStamina)
                    {
                        if (MonoSingleton<PlayerData>.instance.LocalPushStamina)
                        {
                            // Same full-recharge delay formula as the first stamina. With a
                            // maximum of 3, Stamina2 of 0, 60 s left and a 600 s period, the delay
                            // is 60 + (2 − 0) × 600 = 1260 s, which is also written to the log.
                            int afterSeconds = MonoSingleton<PlayerData>.instance.m_Stamina2TimeSeconds + ((stamina2MaxCount - 1) - MonoSingleton<PlayerData>.instance.Stamina2) * chargingTime;
                            CLog.Log(string.Format("Stamina2LocalPushTime(s) : {0}", afterSeconds));
                            // This notification passes a fixed body text and a null profile, where
                            // the first stamina notification uses localized message 11900 and
                            // GameDefine.UTNotificationProfile.
                            if (NativeHelperContainer.pushHelper)
                                NativeHelperContainer.pushHelper.CreateScheduledNotifications(afterSeconds, GameDefine.AppName, "stamina2 pull", PushHelper.PushId.UseStamina2, null, null);
                        }
                    }
                }
            }

            // MedalShopTime
            field = p.GetType().GetField("MedalShopTime");
            // MedalShopTime must be an int field. The medal shop calls further down rely on this
            // shared handler to refresh it.
            if (field != null)
                MonoSingleton<PlayerData>.instance.m_MedalShopTime = (int)field.GetValue(p);


            // ServerDateTime
            field = p.GetType().GetField("ServerDateTime");
            // The server clock is stored as the DateTime the packet carries, with no conversion.
            if (field != null)
                MonoSingleton<PlayerData>.instance.m_ServerDateTime = (System.DateTime)field.GetValue(p);
        }

        // The callback runs after all field updates, so a caller that reads PlayerData inside it
        // sees the new coin, cash and stamina values.
        if (resultCallback != null)
            resultCallback.Invoke(p, (p.ERROR == 0));
    }

    #endregion

    /// <summary>
    /// Fetches server-wide settings before any login. On success it stores them through
    /// SyncToConnectInit and calls resultFunc directly with true. Unlike most calls here, it
    /// neither toggles the loading indicator nor goes through CommonPacketHandler, so the shared
    /// currency fields are not read from this reply.
    /// </summary>
    public override void ConnectInit(OnResult resultFunc)
    {
        ServerManager.Network.ConnectInit((TangentFramework.HttpNetwork.Packet p) =>
        {
            if (p.ERROR == 0)
            {
                // SyncToConnectInit reads the fields of the reply directly, so a successful reply
                // must be a ConnectInitInfo.
                CustomNetwork.ConnectInitInfo info = p as CustomNetwork.ConnectInitInfo;
                this.SyncToConnectInit(info);

                resultFunc(p, true);
            }
            else
            {
                // On failure the caller's callback is not invoked. Instead a one-button popup
                // shows GameDefine.PopupErrorTextWhenCantConnectServer, and its handler quits the
                // application whatever string the button returns.
                StageMgr.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", GameDefine.PopupErrorTextWhenCantConnectServer), (string str) =>
                {
                    // Quit
                    Application.Quit();
                }, false);
            }
        });
    }

    /// <summary>
    /// Logs in with the platform id and the market type from getMarketType. The indicator is
    /// switched on before the request and cleared first thing in the reply handler, so it is
    /// cleared on both outcomes. When the server reports a pending deletion, the full state load
    /// waits until checkUserUnlink has been answered.
    /// </summary>
    public override void CheckLogin(string platformId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.CheckLogin(platformId, getMarketType(),(TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.LoginInfo login = p as CustomNetwork.LoginInfo;
                // A non-null userdelayqueue carries an executiondatetime. checkUserUnlink shows
                // the time remaining until then and, when the player chooses Yes, sends
                // UserSecession(0) before the login continues.
                if (login.userdelayqueue == null)
                {
                    // SyncToLogin must come before CommonPacketHandler, because the handler hands
                    // control to the caller, who expects the whole player state to be loaded.
                    this.SyncToLogin(login);
                    this.CommonPacketHandler(p, resultFunc);
                }
                else
                {       
                    // The login resumes with the original login packet once the secession request
                    // returns, whatever success value that request reports. If the player
                    // declines, the popup quits the application and this callback never runs.
                    this.checkUserUnlink(login.userid, login.userdelayqueue, (bool success) =>
                    {
                        this.SyncToLogin(login);
                        this.CommonPacketHandler(p, resultFunc);
                    });
                }
            }
            else
            {
                // Errors are passed to PlayerDataMgr.NetworkErrorMsg together with the caller's
                // callback. Nothing from the failed reply is written to PlayerData.
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// A login variant that sends both the main platform id and the platform id. After SyncToLogin
    /// it also reloads the whole platform friend list (KakaoFriendsType.Whole) before
    /// CommonPacketHandler, so the caller's callback runs only after the friend refresh has
    /// completed.
    /// </summary>
    public override void LoginWithKakao(string mainplatformId, string platformId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.LoginWithKakao(mainplatformId, platformId, getMarketType(),(TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.LoginInfo login = p as CustomNetwork.LoginInfo;
                if (login.userdelayqueue == null)
                {
                    this.SyncToLogin(login);

                    // The success flag of the friend refresh is not checked. CommonPacketHandler
                    // runs either way, so the login completes even when the friend list could not
                    // be loaded.
                    MonoSingleton<PlayerData>.instance.UpdatePlatformFriendList((bool success) =>
                    {
                        this.CommonPacketHandler(p, resultFunc);
                    }, PlatformHelper.KakaoFriendsType.Whole);
                }
                else
                {
                    this.checkUserUnlink(login.userid, login.userdelayqueue, (bool success) =>
                    {
                        this.SyncToLogin(login);
                        // The inner parameter is named success1 because a lambda parameter may not
                        // reuse the name of the enclosing lambda's success parameter under the C#
                        // scoping rules.
                        MonoSingleton<PlayerData>.instance.UpdatePlatformFriendList((bool success1) =>
                        {
                            this.CommonPacketHandler(p, resultFunc);
                        }, PlatformHelper.KakaoFriendsType.Whole);
                    });
                }
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends the existing client id, the main platform id and the new client id to the server. No
    /// SyncToLogin runs on success, so only the shared fields that CommonPacketHandler reads change
    /// locally.
    /// </summary>
    public override void SelectPlatformAccount(string clientid, string mainPlatformId, string newclientid, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.SelectPlatformAccount(clientid, mainPlatformId, newclientid, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.LoginInfo login = p as CustomNetwork.LoginInfo;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Clears the Server loading indicator when the reply arrives but never sets it, so a caller
    /// that wants the indicator shown during the request must enable it before calling. The reply
    /// is treated as a GAMESTART packet and needs no sync beyond the shared fields.
    /// </summary>
    public override void GameStart(int gameMode, int episodeID, int characterID, List<OngoingGameData.ItemInfo> useitems, OnResult resultFunc)
    {
        ServerManager.Network.GameStart(gameMode, episodeID, characterID, useitems, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.GAMESTART info = p as CustomNetwork.GAMESTART;
                this.CommonPacketHandler(info, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reports a finished run. The friend ids and equipped treasure ids are turned into strings
    /// from PlayerData before the request is sent, together with the current PlayerLevel. On
    /// success the reply updates level, experience, the random booster, consumables, treasures,
    /// materials and friend ranks before the callback chain runs.
    /// </summary>
    public override void GameResult(long playerCode, string dbDateName, long score, long coin, string chooseCharacter, string relayingCharacter, List<OngoingGameData.ItemInfo> useItems, List<OngoingGameData.ItemInfo> resultItems, int userandomitem, int playerExp, int characterExp, int episodeId, List<PlayerData.UserFriend> friendusers, int distance, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        string userIds = MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(friendusers);

        string equipTreasureIds = MonoSingleton<PlayerData>.instance.ConvertEquipTreasureIdToString(MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList());

        // PlayerLevel is read here, before the reply handler overwrites it, so the server receives
        // the level the player had when the run ended.
        ServerManager.Network.GameResult(playerCode, dbDateName, score, coin, chooseCharacter, relayingCharacter, useItems, resultItems, userandomitem, playerExp, characterExp, episodeId, userIds, distance, equipTreasureIds, MonoSingleton<PlayerData>.instance.PlayerLevel, (TangentFramework.HttpNetwork.Packet p) =>
        {

            if (p.ERROR == 0)
            {
                CustomNetwork.GAMERESULT info = p as CustomNetwork.GAMERESULT;

                // These typed fields are written before CommonPacketHandler, so the caller's
                // callback sees the new level and experience together with the shared currency
                // values.
                MonoSingleton<PlayerData>.instance.PlayerLevel = info.playerlevel;
                MonoSingleton<PlayerData>.instance.PlayerExp = info.playerexp;
                MonoSingleton<PlayerData>.instance.m_RandomBooster = info.randombooster;

                this.SyncToConsumable(info.consumableItemList);
                this.SyncToTreasure(info.treasurelist);
                this.SyncToMaterial(info.materiallist);

                // Friend ranks come from platformfriendranklist in this reply and are added
                // through PlayerData.AddFriendRanks, the same method that SyncToFriendRanks uses.
                MonoSingleton<PlayerData>.instance.AddFriendRanks(info.platformfriendranklist);


                // In the Korea_Kakao build the friend list is fetched again through
                // PlayerDataMgr.GetFriendList first. The indicator is cleared and
                // CommonPacketHandler is called only when that fetch reports success. Other builds
                // finish at once.
                if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                {
                    MonoSingleton<PlayerDataMgr>.instance.GetFriendList((TangentFramework.HttpNetwork.Packet p2, bool success) =>
                    {
                        if (success)
                        {
                            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                            this.CommonPacketHandler(p, resultFunc);
                        }
                    });
                }
                else
                {
                    StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                    this.CommonPacketHandler(p, resultFunc);
                }
            }
            else
            {
                // On error the indicator is cleared here, because this method does not clear it at
                // the top of the reply handler.
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reloads the owned characters. The ITEMLIST overload of SyncToItem skips a null packet, so a
    /// reply of another type updates only the shared fields.
    /// </summary>
    public override void GetCharacterList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.GetCharacterList((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToItem(info, ItemTableMgr.ItemInfo_ItemType.Character);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Selects the main character and the relay characters.
    /// </summary>
    public override void ChoiceCharacter(long characterUID, int characterID, string relayCharacterID, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.ChoiceCharacter(characterUID, characterID, relayCharacterID, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ChoiceCharacterInfo info = p as CustomNetwork.ChoiceCharacterInfo;
                // SyncToCharacterId receives 0 for its relay UID argument. It returns early when
                // the main UID from the reply is 0, and it keeps the previous relay list when
                // relaycharacterids is empty or "0".
                this.SyncToCharacterId(info.characteruid, 0, info.relaycharacterids);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Raises a character's limit and then reloads the whole character list from the ITEMLIST
    /// reply, in the same way as GetCharacterList.
    /// </summary>
    public override void CharacterBreakLimit(long characterUID, int characterID, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.CharacterBreakLimit(characterUID, characterID, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToItem(info, ItemTableMgr.ItemInfo_ItemType.Character);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Buys a character using the given price type. The reply's character array replaces the local
    /// character items.
    /// </summary>
    public override void BuyCharacter(int characterID, int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.BuyCharacter(characterID, priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.CharacterDataInfo info = p as CustomNetwork.CharacterDataInfo;
                this.SyncToItem(info.list, ItemTableMgr.ItemInfo_ItemType.Character);

                // materiallist is optional in this reply. SyncToMaterial hands its array straight
                // to PlayerData, so a null array is filtered out here.
                if (info.materiallist != null)
                    this.SyncToMaterial(info.materiallist);

                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Evolves a character using the given price type and reloads the character list from the
    /// ITEMLIST reply.
    /// </summary>
    public override void EvolveCharacter(long characterUID, int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.EvolveCharacter(characterUID, priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToItem(info, ItemTableMgr.ItemInfo_ItemType.Character);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Enhances one skill ability of a character. Like BuyCharacter, the reply holds the character
    /// list and an optional material list.
    /// </summary>
    public override void EnhanceCharacterSkill(long characterUID, int skillAbilityid, int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.EnhanceCharacterSkill(characterUID, skillAbilityid, priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.CharacterDataInfo info = p as CustomNetwork.CharacterDataInfo;
                this.SyncToItem(info.list, ItemTableMgr.ItemInfo_ItemType.Character);

                if(info.materiallist != null)
                    this.SyncToMaterial(info.materiallist);

                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Spends useCount of an experience item on a character. The reply carries the updated
    /// characters and consumables, so the character stats and the remaining item stack are both
    /// refreshed.
    /// </summary>
    public override void UseCharacterExpItem(long characterUID, int itemID, long expItemUID, int useCount, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.UseCharacterExpItem(characterUID, itemID, expItemUID, useCount, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.UseCharacterExpItemInfo info = p as CustomNetwork.UseCharacterExpItemInfo;
                this.SyncToItem(info.list, ItemTableMgr.ItemInfo_ItemType.Character);
                this.SyncToConsumable(info.consumableItemList);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reloads the treasures. SyncToTreasure refreshes both the item list and the equipped-slot
    /// state from the same array.
    /// </summary>
    public override void GetTreasureList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.GetTreasureList((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToTreasure(info.list);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the quests. On the first reply after a login that has complaterefresh &gt; 0, the
    /// local daily quests, and for complaterefresh &gt;= 2 also the weekly quests, are reset before
    /// the server lists are merged. For example, 1 resets the daily quests only and 2 resets both.
    /// The PlayerPrefs key QuestRenewal limits this to once per login, because SyncToLogin resets
    /// it to 0 and this method sets it to 1.
    /// </summary>
    public override void GetQuestList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetQuestList((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.QUESTINFO info = p as CustomNetwork.QUESTINFO;

                // GetInt returns 0 for a key that has never been written, so a fresh install also
                // takes the refresh path.
                if (PlayerPrefs.GetInt("QuestRenewal") == 0)
                {
                    if (info != null)
                    {
                        if (info.complaterefresh > 0)
                        {
                            PlayerPrefs.SetInt("QuestRenewal", 1);
                            // The random daily ids are parsed once and passed to both refresh
                            // calls. RefreshDailyWeeklyQuest uses them only for quests of type
                            // RandomDaily.
                            int[] randomDailyQuestId = TangentFramework.Utils.ConvertToIntList(info.dailyquestids);

                            // 주간 초기화
                            if (info.complaterefresh >= 2)
                            {
                                // The weekly quests are refreshed before the daily quests, and
                                // both refreshes happen before SyncToQuest merges the server's
                                // lists into PlayerData.
                                RefreshDailyWeeklyQuest(MonoSingleton<PlayerData>.instance.GetUserWeeklyQuestList(), info.weeklyllist, randomDailyQuestId);
                            }

                            RefreshDailyWeeklyQuest(MonoSingleton<PlayerData>.instance.GetUserDailyQuestList(), info.dailyllist, randomDailyQuestId);
                        }
                    }
                }

                this.SyncToQuest(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Resets each local quest that the server no longer lists, matched by quest id. A null server
    /// list counts as listing nothing, so every quest is reset. Each reset quest gets its reward
    /// flag and progress set to 0, and a quest of type RandomDaily also takes one of the new random
    /// ids that is not already in the local list. Each reset quest is then reported to
    /// UserBehaviorMgr.
    /// </summary>
    private void RefreshDailyWeeklyQuest(List<PlayerData.UserQuest> RefreshQuestList, CustomNetwork.Questinfo[] ServerQuestList, int[] RandomDailyQuestId)
    {
        for (int i = 0; i < RefreshQuestList.Count; ++i)
        {
            // A quest that the server still lists keeps its local progress and reward state. Only
            // the unmatched quests are changed.
            if (ServerQuestList == null || ServerQuestList.FindIndex(item => item.questid == RefreshQuestList[i].QuestId) == -1)
            {
                RefreshQuestList[i].IsTakeReward = 0;
                RefreshQuestList[i].Value = 0;

                // With an empty random id array, a reset RandomDaily quest keeps its old id and
                // only has its progress cleared.
                if (RandomDailyQuestId.Length > 0)
                {
                    QuestInfo questinfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(RefreshQuestList[i].QuestId);
                    if (questinfo.Type == QuestTableMgr.Quest_Type.RandomDaily)
                    {
                        // The loop does not stop at the first free id, so the last free id wins.
                        // Local [10] with random [20, 30]: z = 0 assigns 20, then z = 1 finds 30
                        // absent and assigns 30, leaving 30.
                        for (int z = 0; z < RandomDailyQuestId.Length; ++z)
                        {
                            if (RefreshQuestList.Find(item => item.QuestId == RandomDailyQuestId[z]) == null)
                            {
                                RefreshQuestList[i].QuestId = RandomDailyQuestId[z];
                            }
                        }
                    }
                }

                // Every reset quest is passed on here, whether or not it was renamed, so
                // UserBehaviorMgr sees the zeroed progress.
                MonoSingleton<UserBehaviorMgr>.instance.SetUserBehaviorData(RefreshQuestList[i]);
            }
        }
    }

    /// <summary>
    /// Reloads the regular and gacha mail lists through the MailList overload of SyncToMail, which
    /// skips a null packet.
    /// </summary>
    public override void GetMailList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetMailList((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MailList info = p as CustomNetwork.MailList;
                this.SyncToMail(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reloads the material stacks from the MaterialList reply.
    /// </summary>
    public override void GetMaterialList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetMaterialList((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MaterialList info = p as CustomNetwork.MaterialList;
                this.SyncToMaterial(info.materiallist);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reloads the game friends and then merges friends from the configured platform. The indicator
    /// stays on until a platform refresh succeeds or no platform applies. With Facebook enabled,
    /// Facebook friends are merged and duplicates removed. In the Korea_Kakao build, the registered
    /// platform friends are refreshed instead.
    /// </summary>
    public override void GetFriendList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetFriendList((TangentFramework.HttpNetwork.Packet p) =>
        {
            if (p.ERROR == 0)
            {
                CustomNetwork.FriendList info = p as CustomNetwork.FriendList;
                this.SyncToFriend(info);
                if (GameDefine.bUseFaceBook)
                {
                    MonoSingleton<PlayerData>.instance.UpdateFaceBooKFriendList((bool success) =>
                    {
                        if (success)
                        {
                            // Duplicates are removed after the Facebook merge and before the
                            // callback, so the caller never sees an entry twice.
                            MonoSingleton<PlayerData>.instance.RemoveRepeatedFriends();
                            this.CommonPacketHandler(p, resultFunc);
                            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                        }
                    });
                }
                if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                {
                    // KakaoFriendsType.Registered is used here, while the login path uses Whole.
                    MonoSingleton<PlayerData>.instance.UpdatePlatformFriendList((bool success) =>
                    {
                        if (success)
                        {
                            this.CommonPacketHandler(p, resultFunc);
                            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                        }
                    }, PlatformHelper.KakaoFriendsType.Registered);
                }
                // When neither Facebook nor the Korea_Kakao build applies, this branch only clears
                // the indicator.
                if (!GameDefine.bUseFaceBook && GameDefine.BuildType != GameDefine.eBuildType.Korea_Kakao)
                {
                    StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                }
            }
            else
            {
                // On error the indicator is cleared explicitly, because this method leaves it on
                // during the success path.
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends friend requests for the given friends as one id string from ConvertFriendIdToString.
    /// The reply replaces the recommended-friend list.
    /// </summary>
    public override void ApplyGameFriend(List<PlayerData.UserFriend> applyFriendlist, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        string userIds = MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(applyFriendlist);

        ServerManager.Network.ApplyGameFriend(userIds, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RecommendFriendRefresh info = p as CustomNetwork.RecommendFriendRefresh;
                this.SyncToRecommendFriendRefresh(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Accepts pending requests. The RecommendFriendList reply updates both the recommended friends
    /// and the waiting friends.
    /// </summary>
    public override void AcceptGameFriend(List<PlayerData.UserFriend> acceptFriendlist, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        string userIds = MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(acceptFriendlist);

        ServerManager.Network.AcceptGameFriend(userIds, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RecommendFriendList info = p as CustomNetwork.RecommendFriendList;
                this.SyncToRecommendFriend(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Removes one game friend by id. The FriendList reply replaces the game friends and also sets
    /// the social point total.
    /// </summary>
    public override void DeleteGameFriend(long deleteFriendId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.DeleteGameFriend(deleteFriendId, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.FriendList info = p as CustomNetwork.FriendList;
                this.SyncToFriend(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Asks for a new set of recommended friends and stores it through
    /// SyncToRecommendFriendRefresh, which does not touch the waiting list.
    /// </summary>
    public override void GetRecommendFriendListRefresh(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetRecommendFriendRefresh((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RecommendFriendRefresh info = p as CustomNetwork.RecommendFriendRefresh;
                this.SyncToRecommendFriendRefresh(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the recommended and waiting friends together from one RecommendFriendList reply.
    /// </summary>
    public override void GetRecommendFriend(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetRecommendFriend((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RecommendFriendList info = p as CustomNetwork.RecommendFriendList;
                this.SyncToRecommendFriend(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends social points to the listed friends. The FriendList reply refreshes the friends, the
    /// per-friend sent state and the player's own social point total.
    /// </summary>
    public override void SendSocialPoint(List<PlayerData.UserFriend> sendfrienduserid, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        string userIds = MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(sendfrienduserid);

        ServerManager.Network.SendSocialPoint(userIds, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.FriendList info = p as CustomNetwork.FriendList;
                this.SyncToFriend(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Declines pending requests. Like AcceptGameFriend, the reply refreshes both the recommended
    /// and the waiting lists.
    /// </summary>
    public override void DenyGameFriend(List<PlayerData.UserFriend> denyfriendlist, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        string userIds = MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(denyfriendlist);

        ServerManager.Network.DenyGameFriend(userIds, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RecommendFriendList info = p as CustomNetwork.RecommendFriendList;
                this.SyncToRecommendFriend(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Invites a platform friend in two steps. First the invite message is sent through the
    /// platform helper, and only if that succeeds is the invitation recorded on the server. After
    /// the server replies, the platform user info is reloaded before CommonPacketHandler, and the
    /// result of that reload is not checked. If the platform message fails, the indicator is
    /// cleared, an error is logged and no server request is made.
    /// </summary>
    public override void InviteFriend(string frienduserplatformid, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        NativeHelperContainer.platformHelper.SendKakaoMessage(frienduserplatformid, PlatformHelper.kakao_gamemsg_inviteTemplateId.ToString(), (bool success) =>
        {
            if (success)
            {
                ServerManager.Network.InviteFriend(frienduserplatformid, (TangentFramework.HttpNetwork.Packet p) =>
                {
                    StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                    if (p.ERROR == 0)
                    {
                        CustomNetwork.FriendList info = p as CustomNetwork.FriendList;
                        this.SyncToFriend(info);
                        NativeHelperContainer.platformHelper.GetKakaoUserInfo((bool result) =>
                        {
                            this.CommonPacketHandler(p, resultFunc);
                        });
                    }
                    else
                    {
                        MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
                    }
                });
            }
            else
            {
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                CLog.LogError("게임 종료 지점");
            }
        }, UTIL.Hash("${sender_name}", MonoSingleton<PlayerData>.instance.m_NickName));
    }

    /// <summary>
    /// Sends the player's platform friend ids as one string. The loop adds a comma only between
    /// entries, so ["a", "b", "c"] becomes "a,b,c", one id gives no comma, and an empty list sends
    /// "".
    /// </summary>
    public override void SendplatformFriends(List<string> frienduserplatformlist, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < frienduserplatformlist.Count; ++i)
        {
            strBuilder.Append(frienduserplatformlist[i]);
            if (i != frienduserplatformlist.Count - 1)
                strBuilder.Append(",");
        }

        // The final argument is 3 when Facebook is enabled and 1 otherwise. The reply replaces the
        // platform friend list through SyncToPlatformFriend.
        ServerManager.Network.SendplatformFriends(strBuilder.ToString(), (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.PlatformFriendList info = p as CustomNetwork.PlatformFriendList;
                this.SyncToPlatformFriend(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        }, GameDefine.bUseFaceBook? 3 : 1);
    }

    /// <summary>
    /// Registers a push id. PlayerData keeps the pushid returned by the server, not the argument
    /// that was passed in.
    /// </summary>
    public override void SetPushID(string pushid, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.SetPushID(pushid, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.PushIdInfo info = p as CustomNetwork.PushIdInfo;
                MonoSingleton<PlayerData>.instance.m_PushId = info.pushid;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Changes the nickname. RestrictEmoji filters the input before it is sent, and on success
    /// PlayerData takes the nickname and the change count returned by the server, so the local name
    /// matches what the server stored.
    /// </summary>
    public override void SetNickName(string nickname, int sendType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        nickname = TangentFramework.Utils.RestrictEmoji(nickname);

        ServerManager.Network.SetNickName(nickname, sendType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ChangeNickNameData info = p as CustomNetwork.ChangeNickNameData;
                MonoSingleton<PlayerData>.instance.m_NickName = info.nickname;
                MonoSingleton<PlayerData>.instance.m_NumChangeNickName = info.numchangenickname;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sells one treasure, identified by its UID and item id, and reloads the treasures and
    /// equipped slots from the reply.
    /// </summary>
    public override void SellTreasure(long uid, int itemid, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.SellTreasure(uid, itemid, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToTreasure(info.list);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sells the given number of one material and reloads all material stacks from the reply.
    /// </summary>
    public override void SellMaterial(int itemid, int number, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.SellMaterial(itemid, number, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MaterialList info = p as CustomNetwork.MaterialList;
                this.SyncToMaterial(info.materiallist);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Redeems a coupon code. No typed reply is synced, so the reward reaches local state only
    /// through the shared fields that CommonPacketHandler reads, such as coin or cash.
    /// </summary>
    public override void UseCoupon(string couponcode, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.UseCoupon(couponcode, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reloads the consumable item stacks.
    /// </summary>
    public override void GetConsumableItemList(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetConsumableItemList((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ConsumableItemList info = p as CustomNetwork.ConsumableItemList;
                this.SyncToConsumable(info.consumableItemList);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Equips a treasure in a slot. Because SyncToTreasure also calls SyncUserEquipTreasure, the
    /// equipped-slot state follows the reply's list.
    /// </summary>
    public override void PutOnTreasure(long treasureUID, int slotNumber, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.PutOnTreasure(treasureUID, slotNumber, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToTreasure(info.list);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Unequips a treasure. The treasure list in the reply carries the new equipped state.
    /// </summary>
    public override void TakeOffTreasure(long treasureUID, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.TakeOffTreasure(treasureUID, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToTreasure(info.list);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Buys more treasure inventory space. SyncToTreasureInven keeps the old inventory and slot
    /// counts when the reply sends 0 for them, but always overwrites the extension count.
    /// </summary>
    public override void ExtendTreasureInven(int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.ExtendTreasureInven(priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ExtendInven info = p as CustomNetwork.ExtendInven;
                this.SyncToTreasureInven(info.InvenNumber, info.TreasureSlotNumber, info.ExtendInvenNumber);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Buys another treasure slot. It uses the same ExtendInven reply and sync as the inventory
    /// extension.
    /// </summary>
    public override void ExtendTreasureSlot(int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.ExtendTreasureSlot(priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ExtendInven info = p as CustomNetwork.ExtendInven;
                this.SyncToTreasureInven(info.InvenNumber, info.TreasureSlotNumber, info.ExtendInvenNumber);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Enhances a treasure. The UpgradeTreasure reply carries the new treasure list.
    /// </summary>
    public override void EnhanceTreasure(long treasureUID, int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.EnhanceTreasure(treasureUID, priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.UpgradeTreasure info = p as CustomNetwork.UpgradeTreasure;
                this.SyncToTreasure(info.list);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Evolves a treasure. The price value is sent along with the price type.
    /// </summary>
    public override void EvolveTreasure(long treasureUID, int priceType, int priceValue, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.EvolveTreasure(treasureUID, priceType, priceValue, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ITEMLIST info = p as CustomNetwork.ITEMLIST;
                this.SyncToTreasure(info.list);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Turns the items into two strings with ConvertItemIdToStringList and sends them as separate
    /// arguments, so that method must return at least two entries. The reply updates both treasures
    /// and materials.
    /// </summary>
    public override void Extract(List<PlayerData.UserItem> items, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        string[] strValues = MonoSingleton<PlayerData>.instance.ConvertItemIdToStringList(items);

        ServerManager.Network.Extract(strValues[0], strValues[1], (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ExtractTreasureData info = p as CustomNetwork.ExtractTreasureData;
                this.SyncToTreasure(info.treasurelist);
                this.SyncToMaterial(info.materiallist);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Draws from gacha gachaId with the given buy type. It reuses the ExtractTreasureData reply
    /// and also records the reply's GachaCreateTime for this gacha id through SetFreeGacha.
    /// </summary>
    public override void Gacha(int gachaId, int butType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.Gacha(gachaId, butType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ExtractTreasureData info = p as CustomNetwork.ExtractTreasureData;
                this.SyncToTreasure(info.treasurelist);
                this.SyncToMaterial(info.materiallist);
                MonoSingleton<PlayerData>.instance.SetFreeGacha(gachaId, info.GachaCreateTime);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends progress for a batch of quests. When IsActiveLoading is false, the indicator is left
    /// alone before and after the request, so a background update does not block the UI. The
    /// reply's quest lists are merged back in before the callback.
    /// </summary>
    public override void UpdateQuest(List<UserBehavior> updatequestList, OnResult resultFunc, bool IsActiveLoading = true)
    {
        if (IsActiveLoading)
            StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        List<CustomNetwork.UpdateQuestinfo> quests = new List<CustomNetwork.UpdateQuestinfo>();

        foreach (UserBehavior userBehavior in updatequestList)
        {
            QuestInfo questinfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(userBehavior.m_QuestId);
            CustomNetwork.UpdateQuestinfo param = new CustomNetwork.UpdateQuestinfo();
            // The quest type is sent as the enum name, for example Quest_Type.RandomDaily becomes
            // "RandomDaily". Every id must exist in QuestTableMgr, because GetQuestInfo's result is used
            // without a null check.
            param.questtype = questinfo.Type.ToString();
            param.questid = userBehavior.m_QuestId;
            // The progress value is the behavior's m_Number, sent as is with no clamping.
            param.value = userBehavior.m_Number;
            quests.Add(param);
        }

        ServerManager.Network.UpdateQuest(quests, (TangentFramework.HttpNetwork.Packet p) =>
        {
            if (IsActiveLoading)
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);

            if (p.ERROR == 0)
            {
                CustomNetwork.QUESTINFO quest = p as CustomNetwork.QUESTINFO;
                this.SyncToQuest(quest);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }

        });
    }

    /// <summary>
    /// Claims a quest reward. After the quest lists, experience and level are updated and the
    /// callback has run, CheckEpisodeQuest may report an episode-clear behavior, so that follow-up
    /// happens after the caller's callback.
    /// </summary>
    public override void CompleteQuest(string questType, int questId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.CompleteQuest(questType, questId, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.QUESTINFO info = p as CustomNetwork.QUESTINFO;
                this.SyncToQuest(info);

                MonoSingleton<PlayerData>.instance.PlayerExp = info.playerexp;
                MonoSingleton<PlayerData>.instance.PlayerLevel = info.playerlevel;
                this.CommonPacketHandler(p, resultFunc);

                CheckEpisodeQuest();
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }


    /// <summary>
    /// Finds the first Guide quest whose open limit has passed and whose reward is not yet taken,
    /// then stops looking. If that quest's postcondition is EpisodeClear and the episode's clear
    /// count has reached AchievementMaxCount, an EpisodeClear behavior with count 1 is reported.
    /// With a maximum of 3, a clear count of 3 reports it and a clear count of 2 does not.
    /// </summary>
    void CheckEpisodeQuest()
    {
        //에피소드 몇 클리어로 완료되는 경우 추가 으로 서버 처리 하는 부분 삽입.
        List<PlayerData.UserQuest> UserQuestList = MonoSingleton<PlayerData>.instance.GetUserQuestListByType(PlayerData.QuestType.Guide);
        for (int i = 0; i < UserQuestList.Count; ++i)
        {
            bool IsPassed = MonoSingleton<PlayerData>.instance.CheckOpenLimit(UserQuestList[i].QuestId);
            if (IsPassed && UserQuestList[i].IsTakeReward != (int)PlayerData.TakeRewardStatus.TakeReward)
            {
                var QuestDataList = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Guide);
                // The quest is looked up by id in the Guide table, and the result is used
                // directly, so every Guide quest id held by the player must exist in that table.
                QuestInfo QuestInfo = QuestDataList.Find(item => item.Id == UserQuestList[i].QuestId);
                if (QuestInfo.Postcondition.Type == QuestTableMgr.PostconditionType.EpisodeClear)
                {
                    int EpisodeMaxCount = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeInfo(QuestInfo.Postcondition.Id).AchievementMaxCount;
                    int QuestclearCount = MonoSingleton<QuestTableMgr>.instance.GetQuestClearCountByEpisode(QuestInfo.Postcondition.Id);

                    if (EpisodeMaxCount <= QuestclearCount)
                        MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.EpisodeClear, 1, QuestInfo.Postcondition.Id, string.Empty, true);
                }
                // The loop ends after the first qualifying quest even when its postcondition is
                // not EpisodeClear, so at most one quest is checked per call.
                break;
            }
        }
    }

    /// <summary>
    /// Collects one mail by its UID. Mail can grant experience, so the reply also updates level and
    /// experience before the callback.
    /// </summary>
    public override void ReceiveMail(long messageUID, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.ReceiveMail(messageUID, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MailList info = p as CustomNetwork.MailList;
                this.SyncToMail(info);
                MonoSingleton<PlayerData>.instance.PlayerExp = info.playerexp;
                MonoSingleton<PlayerData>.instance.PlayerLevel = info.playerlevel;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Collects all mail at once, with the same reply handling as ReceiveMail.
    /// </summary>
    public override void ReceiveAllMail(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.ReceiveAllMail((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MailList info = p as CustomNetwork.MailList;
                this.SyncToMail(info);
                MonoSingleton<PlayerData>.instance.PlayerExp = info.playerexp;
                MonoSingleton<PlayerData>.instance.PlayerLevel = info.playerlevel;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends event quest progress as pairs of m_eventUID and m_Number. The reply is applied only
    /// through the shared fields in CommonPacketHandler.
    /// </summary>
    public override void UpdateEventQuest(List<UserBehavior> updatequestList, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        List<CustomNetwork.UpdateQuestEventInfo> quests = new List<CustomNetwork.UpdateQuestEventInfo>();

        foreach (UserBehavior userBehavior in updatequestList)
        {
            CustomNetwork.UpdateQuestEventInfo param = new CustomNetwork.UpdateQuestEventInfo();
            param.EventUID = userBehavior.m_eventUID;
            param.Value = userBehavior.m_Number;
            quests.Add(param);

        }

        ServerManager.Network.UpdateEventQuest(quests, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Completes an event quest by its UID. Only the shared fields are synced.
    /// </summary>
    public override void CompleteEventQuest(string eventUID, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.CompleteEventQuest(eventUID, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);

            if (p.ERROR == 0)
            {
                CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the lobby state. It clears the indicator but never sets it, so a caller wanting it
    /// shown must enable it first. The reply refreshes image notices, free gachas, experience,
    /// level, the friend and mail flags, and the event data through SyncToGameEvent.
    /// </summary>
    public override void EnterLobby(OnResult resultFunc)
    {
        ServerManager.Network.EnterLobby((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.LobbyInfo lobby = p as CustomNetwork.LobbyInfo;

                this.SyncToImage(lobby.imagenotice);
                this.SyncToFreeGacha(lobby.freegachalist);
                MonoSingleton<PlayerData>.instance.PlayerExp = lobby.playerexp;
                MonoSingleton<PlayerData>.instance.PlayerLevel = lobby.playerlevel;

                MonoSingleton<PlayerData>.instance.IsWaitFriendCheck = lobby.friendRequest;
                MonoSingleton<PlayerData>.instance.IsMailRequest = lobby.mailRequest;
                // rankingReward is written only when the reply has a positive value, so a 0 from
                // the lobby keeps the value from login or earlier calls.
                if (lobby.rankingreward > 0)
                    MonoSingleton<PlayerData>.instance.rankingReward = lobby.rankingreward;

                this.SyncToGameEvent(p);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }
    /// <summary>
    /// Buys a shop item. Social points are taken from the typed reply, and the consumable stacks
    /// are replaced.
    /// </summary>
    public override void BuyShopItem(int shopId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.BuyShopItem(shopId, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.BuyShopInfo info = p as CustomNetwork.BuyShopInfo;
                MonoSingleton<PlayerData>.instance.m_SocialPoint = info.socialpoint;
                this.SyncToConsumable(info.consumableItemList);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the total ranking for an episode. Besides the rank list it stores the player's own
    /// rank and score, the weekly reward flag and the refresh time, and it reads my_rank directly,
    /// so a successful reply must include it.
    /// </summary>
    public override void GetRankingList(int episodeId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetRankingList(episodeId, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RankData info = p as CustomNetwork.RankData;
                this.SyncToTotalRanks(info);
                MonoSingleton<PlayerData>.instance.m_MyTotalRank = info.my_rank.rank;
                MonoSingleton<PlayerData>.instance.m_MyTotalRankScore = info.my_rank.score;
                MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward = info.rankreward;
                MonoSingleton<PlayerData>.instance.m_RankingRefreshTime = info.refreshtime;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Looks up the player's ranking. Only weekly == 0 updates the stored total rank and score. For
    /// any other value the reply only passes through CommonPacketHandler to the caller.
    /// </summary>
    public override void GetMyRanking(int episodeId, int weekly, string frienduserIds, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetMyRanking(episodeId, weekly, frienduserIds, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MyRankData info = p as CustomNetwork.MyRankData;
                if (weekly == 0)
                {
                    MonoSingleton<PlayerData>.instance.m_MyTotalRank = info.rank;
                    MonoSingleton<PlayerData>.instance.m_MyTotalRankScore = info.score;
                }
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the ranking of the listed friends. With useLoadingdIndicator false, the indicator is
    /// not touched, so a background refresh stays invisible.
    /// </summary>
    public override void GetFriendRanking(int episodeId, List<PlayerData.UserFriend> friendusers, OnResult resultFunc, bool useLoadingdIndicator)
    {
        if (useLoadingdIndicator)
            StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        string userIds = MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(friendusers);

        ServerManager.Network.GetFriendRanking(episodeId, userIds, (TangentFramework.HttpNetwork.Packet p) =>
        {
            if (useLoadingdIndicator)
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RankData info = p as CustomNetwork.RankData;
                this.SyncToFriendRanks(info);
                MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward = info.rankreward;
                MonoSingleton<PlayerData>.instance.m_RankingRefreshTime = info.refreshtime;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Requests a revive during a run. Only the shared fields, such as a cash or coin change, are
    /// synced.
    /// </summary>
    public override void InGameRevival(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.InGameRevival((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Buys a consumable item. The typed reply's field is spelled consumableitemlist here, in lower
    /// case, unlike consumableItemList in other reply types.
    /// </summary>
    public override void BuyConsumableItem(int itemId, int randombuycount, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.BuyConsumableItem(itemId, randombuycount, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.BuyItemInfo info = p as CustomNetwork.BuyItemInfo;
                this.SyncToConsumable(info.consumableitemlist);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Claims a ranking reward and stores the server's new rankingReward value.
    /// </summary>
    public override void RankingReward(string rank, int episodeId, string rewardtype, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.RankingReward(rank, episodeId, rewardtype, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.RankRweard info = p as CustomNetwork.RankRweard;
                MonoSingleton<PlayerData>.instance.rankingReward = info.rankingreward;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Registers the main platform id for mail. It calls ServerManager.Network.setMailPlatformID,
    /// whose name starts with a lower-case letter.
    /// </summary>
    public override void SetMailPlatformID(string mainPlatformId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.setMailPlatformID(mainPlatformId, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }
    /// <summary>
    /// Buys a number of materials. Materials and consumables are both refreshed from the reply.
    /// </summary>
    public override void BuyMaterial(int buyItemId, int buyNumber, int priceType, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.BuyMaterial(buyItemId, buyNumber, priceType, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);

            if (p.ERROR == 0)
            {
                CustomNetwork.BuyMaterialInfo info = p as CustomNetwork.BuyMaterialInfo;
                this.SyncToMaterial(info.materiallist);

                this.SyncToConsumable(info.consumableitemlist);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the medal shop items. The medal shop timer arrives through the shared MedalShopTime
    /// field in CommonPacketHandler.
    /// </summary>
    public override void MedalStore(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.MedalStore((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MedalShopItemData info = p as CustomNetwork.MedalShopItemData;
                this.SyncToMedalShop(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Refreshes the medal shop lineup, with the same reply handling as MedalStore.
    /// </summary>
    public override void MedalShopItemRefresh(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.MedalShopItemRefresh((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MedalShopItemData info = p as CustomNetwork.MedalShopItemData;
                this.SyncToMedalShop(info);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Buys a medal shop item. The reply sets rankingReward and refreshes the material stacks.
    /// </summary>
    public override void BuyMedalShop(int medalShopId, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.BuyMedalShop(medalShopId, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.MedalShopBuyInfo info = p as CustomNetwork.MedalShopBuyInfo;
                MonoSingleton<PlayerData>.instance.rankingReward = info.rankingreward;
                this.SyncToMaterial(info.materiallist);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends a store purchase for server verification, together with the payload's order id,
    /// product id and purchase token, the receipt data, the market type and
    /// HttpNetwork.offlineMode. On success the stored IAP payload is replaced only when the reply
    /// has one, and each returned market order updates its first-purchase bonus.
    /// </summary>
    public override void BuyPurchaseItem(InAppPurchaseTableMgr.IAPPayLoad payload, string TransactionId, string signature, string receipt, int marketType, int passBuy, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.BuyPurchaseItem(payload.orderId, payload.productId, payload.purchaseToken, TransactionId, signature, receipt, marketType, passBuy, TangentFramework.HttpNetwork.offlineMode, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.IAPInfo info = p as CustomNetwork.IAPInfo;

                if (info.iappayload != null)
                    MonoSingleton<PlayerData>.instance.m_IAP_PayLoad = info.iappayload;

                // marketorder is indexed without a null check, so a successful purchase reply must
                // contain the array, even if it is empty.
                for (int i = 0; i < info.marketorder.Length; ++i)
                {
                    MonoSingleton<InAppPurchaseTableMgr>.instance.UpdateInAppPurchaseListItem(info.marketorder[i].Id, info.marketorder[i].FirstPurchaseBonus);
                }
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                // On failure the UI-layer indicator is cleared as well as the Server layer.
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends the secession flag. checkUserUnlink calls this through PlayerDataMgr with 0 after the
    /// player confirms the prompt.
    /// </summary>
    public override void UserSecession(int isSecession, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.UserSecession(isSecession, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.PlayerDelayQueue info = p as CustomNetwork.PlayerDelayQueue;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Stores the server's answer for the platform message setting. 0 becomes false and any other
    /// value becomes true.
    /// </summary>
    public override void SetReceiveKaKaoMsg(int isAllowToReceive, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.SetReceiveKaKaoMsg(isAllowToReceive, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.ToReceiveKaKaoMagInfo info = p as CustomNetwork.ToReceiveKaKaoMagInfo;
                MonoSingleton<PlayerData>.instance.m_IsAllowtoreceivekakaomsg = info.allowtoreceivekakaomsg == 0 ? false : true;
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Records platform game messages to friends on the server, then sends them through the
    /// platform. The remaining count is 50 minus the reply's totalsendcount, so 12 sent leaves 38.
    /// The caller's callback runs before the platform messages are sent.
    /// </summary>
    public override void SendKaKaoGameMessage(List<PlayerData.UserFriend> sendFriends, int templateId, long value, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        string sendFriendsPlatformIdString = MonoSingleton<PlayerData>.instance.ConvertStringToPlatformId(sendFriends);

        ServerManager.Network.SendKaKaoGameMessage(sendFriendsPlatformIdString, (TangentFramework.HttpNetwork.Packet p) =>
        {
            if (p.ERROR == 0)
            {
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                CustomNetwork.KakaoMessageData info = p as CustomNetwork.KakaoMessageData;
                PlatformHelper.kakao_remaining_gamemsg_count = 50 - info.totalsendcount;
                MonoSingleton<PlayerData>.instance.rankingReward = info.rankingreward;

                this.CommonPacketHandler(p, resultFunc);

                // Only the boast and new-record templates produce arguments. Any other template id
                // leaves messageArgs null, and no platform message is sent.
                Hashtable messageArgs = null;
                if (templateId == PlatformHelper.kakao_gamemsg_boastTemplateId)
                {
                    // For the boast template, value is cast to int and treated as an item id. If
                    // that item is not in ItemTableMgr, no message is sent.
                    ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData((int)value);
                    if (itemInfo != null)
                        messageArgs = UTIL.Hash("${sender_name}", MonoSingleton<PlayerData>.instance.m_NickName, "${tag1}", itemInfo.Name);
                }
                else if (templateId == PlatformHelper.kakao_gamemsg_newrecordIdTemplateId)
                {
                    messageArgs = UTIL.Hash("${sender_name}", MonoSingleton<PlayerData>.instance.m_NickName, "${tag1}", value);
                }

                if (messageArgs != null)
                {
                    foreach (PlayerData.UserFriend friend in sendFriends)
                    {
                        // Friends with an empty platform id are skipped. For each remaining friend
                        // the platform friend info is looked up and its uuid is used as the
                        // message target.
                        if (friend.PlatformId == string.Empty)
                            continue;
                        KakaoFriendInfo kakaoInfo = MonoSingleton<PlayerData>.instance.GetPlatformFriendInfo(friend.PlatformId);
                        {
                            // Each message completes independently. Every success calls
                            // StagePopupBoast.m_ClearUIHandler if one is set, so sending to three
                            // friends can call it three times.
                            NativeHelperContainer.platformHelper.SendKakaoMessage(kakaoInfo.uuid, templateId.ToString(), (bool success) =>
                            {
                                if (success)
                                {
                                    if (StagePopupBoast.m_ClearUIHandler != null)
                                    {
                                        StagePopupBoast.m_ClearUIHandler();
                                    }
                                }
                            }, messageArgs);
                        }
                    }
                }
            }
            else
            {
                StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Loads the player's best score per episode and passes it to
    /// PlayerData.SyncToEpisodeBestScore.
    /// </summary>
    public override void GetMyEpisodeBestScore(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.GetMyEpisodeBestScore((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.EpisodeBestScore info = p as CustomNetwork.EpisodeBestScore;
                MonoSingleton<PlayerData>.instance.SyncToEpisodeBestScore(info.myepisodebestscore);
                this.CommonPacketHandler(p, resultFunc);
            }
            else
            {
                MonoSingleton<PlayerDataMgr>.instance.NetworkErrorMsg(p.ERROR, resultFunc);
            }
        });
    }

    /// <summary>
    /// Reports a changed Facebook id. On success only the shared fields are synced, and the
    /// indicator is cleared before the result is checked.
    /// </summary>
    public override void FacebookIdIsChanged(string id, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.FacebookIdIsChanged(id, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                this.CommonPacketHandler(p, resultFunc);
            }
        });
    }
    /// <summary>
    /// Deletes an old account through the server. On success it calls resultFunc directly with
    /// true, skipping CommonPacketHandler, so no shared fields are read.
    /// </summary>
    public override void DeleteOldAccountForUnitTesting(OnResult resultFunc)
    {
        ServerManager.Network.DeleteOldAccountForUnitTesting((TangentFramework.HttpNetwork.Packet p) =>
        {
            if (p.ERROR == 0)
            {
                resultFunc(p, true);
            }
        });
    }

    /// <summary>
    /// Sends coin, cash and stamina values. Stamina is copied from the CommonPacket reply before
    /// the shared handler runs.
    /// </summary>
    public override void UpdateUserData(long Coin, int Cash, int Stemina, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);

        ServerManager.Network.UpdateUserData(Coin, Cash, Stemina, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CustomNetwork.CommonPacket info = p as CustomNetwork.CommonPacket;
                MonoSingleton<PlayerData>.instance.Stamina = info.Stamina;

                this.CommonPacketHandler(p, resultFunc);
            }
        });
    }

    /// <summary>
    /// Sends mail with the given item id and value. On success the callback is invoked directly
    /// without CommonPacketHandler.
    /// </summary>
    public override void UserSendMail(int itemid, int value, OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.UserSendMail(itemid, value, (TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                resultFunc(p, true);
            }
        });
    }

    /// <summary>
    /// Requests all character pieces. Any changes reach PlayerData only through the shared fields.
    /// </summary>
    public override void GetAllPieceOfCharacter100(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.GetAllPieceOfCharacter100((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CommonPacketHandler(p, resultFunc);
            }
        });
    }

    /// <summary>
    /// Requests all treasures and then reloads the treasure list through
    /// PlayerDataMgr.GetTreasureList. The indicator stays on until that reload reports success.
    /// </summary>
    public override void GetAllTreasure(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.GetAllTreasure((TangentFramework.HttpNetwork.Packet p) =>
        {
            if (p.ERROR == 0)
            {
                MonoSingleton<PlayerDataMgr>.instance.GetTreasureList((TangentFramework.HttpNetwork.Packet p2, bool success2) =>
                {
                    if (success2)
                    {
                        StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Checks the user code. Only the shared fields are synced on success.
    /// </summary>
    public override void CheckUserCode(OnResult resultFunc)
    {
        StageMgr.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.Server);
        ServerManager.Network.CheckUserCode((TangentFramework.HttpNetwork.Packet p) =>
        {
            StageMgr.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.Server);
            if (p.ERROR == 0)
            {
                CommonPacketHandler(p, resultFunc);
            }
        });
    }


    #region sync

    /// <summary>
    /// Copies the ConnectInit settings into PlayerData. Convert.ToBoolean turns the server's
    /// isServerWorking and availableSendErrorLog values into flags. serverType is cast to
    /// GamePath.EnumServerType without a range check, so an unknown number is kept as an undefined
    /// enum value.
    /// </summary>
    private void SyncToConnectInit(CustomNetwork.ConnectInitInfo info)
    {
        MonoSingleton<PlayerData>.instance.IsServerWorking = Convert.ToBoolean(info.isServerWorking);
        MonoSingleton<PlayerData>.instance.availableSendErrorLog = Convert.ToBoolean(info.availableSendErrorLog);
        MonoSingleton<PlayerData>.instance.m_WebViewURL = info.webViewURL;
        MonoSingleton<PlayerData>.instance.ServerType = (GamePath.EnumServerType)info.serverType;
        MonoSingleton<PlayerData>.instance.passed_iOSVersion = info.passed_iOSVersion;
    }

    /// <summary>
    /// Loads the whole player state from a login reply: identity, level, currencies, inventory,
    /// characters, quests, events, friends-related counters and best scores. It also resets the
    /// quest renewal guard so that the next GetQuestList may refresh once. Both the login paths
    /// call it before CommonPacketHandler.
    /// </summary>
    private void SyncToLogin(CustomNetwork.LoginInfo login)
    {
        MonoSingleton<PlayerData>.instance.m_UserId = login.userid;
        MonoSingleton<PlayerData>.instance.UserCode = login.usercode;
        MonoSingleton<PlayerData>.instance.m_NickName = login.nickname;
        // A missing nickname is stored as an empty string, so later code can compare or display it
        // without a null check.
        if (MonoSingleton<PlayerData>.instance.m_NickName == null)
        {
            MonoSingleton<PlayerData>.instance.m_NickName = string.Empty;
        }
        MonoSingleton<PlayerData>.instance.m_NumChangeNickName = login.numchangenickname;

        MonoSingleton<PlayerData>.instance.PlayerExp = login.playerexp;
        MonoSingleton<PlayerData>.instance.PlayerLevel = login.playerlevel;
        MonoSingleton<PlayerData>.instance.m_SocialPoint = login.socialpoint;
        MonoSingleton<PlayerData>.instance.m_RandomBooster = login.randombooster;
        MonoSingleton<PlayerData>.instance.rankingReward = login.rankingreward;

        MonoSingleton<PlayerData>.instance.m_PushId = login.pushid;
        MonoSingleton<PlayerData>.instance.m_IAP_PayLoad = login.iap_payload;

        // Only the first attendance entry is used, and an empty array leaves the previous
        // attendance values as they were.
        if (login.attendancerewards.Length > 0)
        {
            MonoSingleton<PlayerData>.instance.m_AttendanceId = login.attendancerewards[0].AttendanceId;
            MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount = login.attendancerewards[0].ReceiveRewardCount;
        }

        MonoSingleton<PlayerData>.instance.m_IsAllowtoreceivekakaomsg = login.allowtoreceivekakaomsg == 0 ? false : true;

        // The inventory and slot counts are synced before the items. As elsewhere, a 0 count keeps
        // the previous value.
        this.SyncToTreasureInven(login.treasureinvennumber, login.treasureslotnumber, login.ExtendNumberOfTreasureInven);

        this.SyncToItem(login.characterlist, ItemTableMgr.ItemInfo_ItemType.Character);
        this.SyncToTreasure(login.treasurelist);
        this.SyncToConsumable(login.consumableItemList);
        this.SyncToMaterial(login.materiallist);

        // The main and relay character UIDs are looked up from their ids after the character list
        // above has been synced. The relay id string is passed along so that the relay list can be
        // rebuilt.
        this.SyncToCharacterId(MonoSingleton<PlayerData>.instance.GetCharacterUID(login.characterid), MonoSingleton<PlayerData>.instance.GetCharacterUID(login.relaycharacterId), login.RelayCharacterId);

        this.SyncToDailyQuestID(login.dailyquestids);

        this.SyncToImage(login.imagenotice);
        this.SyncToFreeGacha(login.freegachalist);

        MonoSingleton<PlayerData>.instance.AddQuest(login.normallist);
        MonoSingleton<PlayerData>.instance.AddQuest(login.dailyllist);
        MonoSingleton<PlayerData>.instance.AddQuest(login.weeklyllist);
        MonoSingleton<PlayerData>.instance.AddQuestEvents(login.eventquestlist);

        MonoSingleton<PlayerData>.instance.FriendGiftRefreshTime = login.friendgiftrefreshtime;
        MonoSingleton<PlayerData>.instance.SyncToSendedInviteFriends();

        // Same remaining-count arithmetic as SendKaKaoGameMessage: 50 minus totalsendcount.
        PlatformHelper.kakao_remaining_gamemsg_count = 50 - login.totalsendcount;

        MonoSingleton<PlayerData>.instance.SyncToFirstPurchase(login.marketorder);

        // The relay item ids are set again here from the raw string, even when it is empty or "0",
        // so they override what SyncToCharacterId kept. SetRelayCharacterList then rebuilds the
        // relay list from them.
        MonoSingleton<PlayerData>.instance.m_CurCharacterItemIDs = TangentFramework.Utils.ConvertToIntList(login.RelayCharacterId);

        MonoSingleton<PlayerData>.instance.SetRelayCharacterList();

        this.SyncToGameEvent(login);

        // Resetting the flag lets the first GetQuestList after this login apply the daily or
        // weekly refresh once.
        PlayerPrefs.SetInt("QuestRenewal", 0);

        MonoSingleton<PlayerData>.instance.SyncToEpisodeDistance(login.myepisodebestscore);
        MonoSingleton<PlayerData>.instance.SyncToEpisodeBestScore(login.myepisodebestscore);

        // The analytics user id is the numeric user id as a string. The Connect "In" event carries
        // the player level that was just synced.
        GAHelper.GASetUserID(MonoSingleton<PlayerData>.instance.m_UserId.ToString());
        GAHelper.GALogEvent(GAHelper.GAEventCategory.Connect, "In", string.Empty, MonoSingleton<PlayerData>.instance.PlayerLevel);
    }

    /// <summary>
    /// Passes the array straight to PlayerData.SyncUserItem with the given item type, with no null
    /// check here.
    /// </summary>
    private void SyncToItem(CustomNetwork.ServerItemInfo[] items, ItemTableMgr.ItemInfo_ItemType type)
    {
        MonoSingleton<PlayerData>.instance.SyncUserItem(items, type);
    }
    /// <summary>
    /// Overload for a whole ITEMLIST packet. A null packet, for example from a failed cast, is
    /// skipped, and otherwise its list is synced.
    /// </summary>
    private void SyncToItem(CustomNetwork.ITEMLIST item, ItemTableMgr.ItemInfo_ItemType type)
    {
        if (item != null)
        {
            MonoSingleton<PlayerData>.instance.SyncUserItem(item.list, type);
        }
    }
    /// <summary>
    /// Materials are synced under ItemInfo_ItemType.Material, so SyncUserItem knows which local
    /// item group to replace.
    /// </summary>
    private void SyncToMaterial(CustomNetwork.MaterialInfo[] items)
    {
        MonoSingleton<PlayerData>.instance.SyncUserItem(items, ItemTableMgr.ItemInfo_ItemType.Material);
    }

    private void SyncToConsumable(CustomNetwork.ConsumableItemInfo[] items)
    {
        MonoSingleton<PlayerData>.instance.SyncUserItem(items, ItemTableMgr.ItemInfo_ItemType.ConsumableItem);
    }

    /// <summary>
    /// The items are synced first and then the equipped-slot state from the same array, so the
    /// equip state refers to the treasures that were just stored.
    /// </summary>
    private void SyncToTreasure(CustomNetwork.ServerItemInfo[] items)
    {
        SyncToItem(items, ItemTableMgr.ItemInfo_ItemType.Treasure);

        MonoSingleton<PlayerData>.instance.SyncUserEquipTreasure(items);
    }

    /// <summary>
    /// Sets the main character UID and, when a relay string is given, the relay item ids. A main
    /// UID of 0 is logged as an error and nothing changes, not even the relays. An empty relay
    /// string or "0" keeps the previous relay list.
    /// </summary>
    private void SyncToCharacterId(long characteruId, long relaycharcteruId, string relayCharacterIds = "")
    {
        if (characteruId == 0)
        {
            CLog.LogError("Wrong Selected MainCharacter");
            return;
        }

        MonoSingleton<PlayerData>.instance.m_CurCharacterUID = characteruId;
        if (string.IsNullOrEmpty(relayCharacterIds) || relayCharacterIds.Equals("0"))
            return;

        MonoSingleton<PlayerData>.instance.m_CurCharacterItemIDs = TangentFramework.Utils.ConvertToIntList(relayCharacterIds);
        MonoSingleton<PlayerData>.instance.SetRelayCharacterList();
    }

    /// <summary>
    /// Parses the comma-style id string with ConvertToIntList and hands the ids to
    /// SetTodayDailyQuest as a new List.
    /// </summary>
    private void SyncToDailyQuestID(string questids)
    {
        int[] randomQuests = TangentFramework.Utils.ConvertToIntList(questids);
        MonoSingleton<PlayerData>.instance.SetTodayDailyQuest(new List<int>(randomQuests));
    }

    /// <summary>
    /// Merges the normal, daily and weekly quest lists and the event quests. A null packet, such as
    /// one from a failed cast, changes nothing.
    /// </summary>
    private void SyncToQuest(CustomNetwork.QUESTINFO quest)
    {
        if (quest != null)
        {
            MonoSingleton<PlayerData>.instance.AddQuest(quest.normallist);
            MonoSingleton<PlayerData>.instance.AddQuest(quest.dailyllist);
            MonoSingleton<PlayerData>.instance.AddQuest(quest.weeklyllist);
            MonoSingleton<PlayerData>.instance.AddQuestEvents(quest.eventquestlist);
        }
    }

    /// <summary>
    /// Besides the friend list, this stores which friends already received social points and the
    /// player's social point total from the same reply.
    /// </summary>
    private void SyncToFriend(CustomNetwork.FriendList friend)
    {
        if (friend != null)
        {
            MonoSingleton<PlayerData>.instance.AddGameFriends(friend.friendlist);

            MonoSingleton<PlayerData>.instance.UpdatePlatformFriendSocialPoint(friend.sendsocialpointfriendlist);

            MonoSingleton<PlayerData>.instance.m_SocialPoint = friend.socialpoint;
        }
    }

    private void SyncToPlatformFriend(CustomNetwork.PlatformFriendList friend)
    {
        if (friend != null)
        {
            MonoSingleton<PlayerData>.instance.AddPlatformFriends(friend.platformfriendlist);
        }
    }

    /// <summary>
    /// Only the recommended list is replaced here. The waiting friends are left unchanged, unlike
    /// SyncToRecommendFriend.
    /// </summary>
    private void SyncToRecommendFriendRefresh(CustomNetwork.RecommendFriendRefresh recommendfriend)
    {
        if (recommendfriend != null)
        {
            MonoSingleton<PlayerData>.instance.AddRecommendFriendList(recommendfriend.recommendfriends);
        }
    }

    private void SyncToRecommendFriend(CustomNetwork.RecommendFriendList recommendfriend)
    {
        if (recommendfriend != null)
        {
            MonoSingleton<PlayerData>.instance.AddRecommendFriendList(recommendfriend.recommendfriends);
            MonoSingleton<PlayerData>.instance.AddWaitingFriends(recommendfriend.waitingfriends);
        }
    }

    /// <summary>
    /// Regular mail and gacha mail are stored separately from the same MailList reply.
    /// </summary>
    private void SyncToMail(CustomNetwork.MailList mail)
    {
        if (mail != null)
        {
            MonoSingleton<PlayerData>.instance.AddMail(mail.maillist);
            MonoSingleton<PlayerData>.instance.AddGachaMail(mail.gachamaillist);
        }
    }

    private void SyncToMail(CustomNetwork.MailInfo[] mails)
    {
        MonoSingleton<PlayerData>.instance.AddMail(mails);
    }

    private void SyncToGachaMail(CustomNetwork.MailInfo[] gachaMails)
    {
        MonoSingleton<PlayerData>.instance.AddGachaMail(gachaMails);
    }

    /// <summary>
    /// A count of 0 for inventory or slots keeps the previous value, while the extension count is
    /// always written. For example, (0, 4, 2) sets the slots to 4, leaves the inventory count
    /// unchanged and sets the extension count to 2.
    /// </summary>
    public void SyncToTreasureInven(int treasureInven, int treasureSlot, int extendinvennumber)
    {
        if (treasureInven != 0)
            MonoSingleton<PlayerData>.instance.m_TreasureInvenNumber = treasureInven;
        if (treasureSlot != 0)
            MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber = treasureSlot;

        MonoSingleton<PlayerData>.instance.m_ExtendTreasureInvenNumber = extendinvennumber;
    }

    /// <summary>
    /// Passes the free gacha entries straight to PlayerData.SyncToFreeGacha.
    /// </summary>
    public void SyncToFreeGacha(CustomNetwork.GachaData[] freegacha)
    {
        MonoSingleton<PlayerData>.instance.SyncToFreeGacha(freegacha);
    }

    public void SyncToImage(CustomNetwork.ImageNotice[] images)
    {
        MonoSingleton<PlayerData>.instance.SyncToImageNotice(images);
    }
    /// <summary>
    /// Adds the ranking list to the total ranks. A null packet changes nothing.
    /// </summary>
    public void SyncToTotalRanks(CustomNetwork.RankData rank)
    {
        if (rank != null)
        {
            MonoSingleton<PlayerData>.instance.AddTotalRanks(rank.ranklist);
        }
    }
    public void SyncToFriendRanks(CustomNetwork.RankData rank)
    {
        if (rank != null)
        {
            MonoSingleton<PlayerData>.instance.AddFriendRanks(rank.ranklist);
        }
    }
    public void SyncToMedalShop(CustomNetwork.MedalShopItemData medal)
    {
        if (medal != null)
        {
            MonoSingleton<PlayerData>.instance.AddMedalShops(medal);
        }
    }

    /// <summary>
    /// Uses reflection because the login and lobby replies both carry event data under the same
    /// field names. Each game event is delivered only to the loader registered in LoadDataMgr under
    /// its DocsId, and events with no matching loader are ignored. questEventInfo, when the field
    /// exists, is passed to AddQuestEventInfos even if its value is null.
    /// </summary>
    public void SyncToGameEvent(TangentFramework.HttpNetwork.Packet p)
    {
        // gameEventInfo
        var field = p.GetType().GetField("gameEventInfo");
        if (field != null)
        {
            // eventList컨텐츠에 이벤트 정보 싱크..
            var eventList = (CustomNetwork.GameEventInfo[])field.GetValue(p);
            if (eventList != null)
            {
                foreach (CustomNetwork.GameEventInfo eventInfo in eventList)
                {
                    // DocsId is cast to DataGID.GameDataGID to use it as the dictionary key, so
                    // the server's numbering must match that enum.
                    if (MonoSingleton<LoadDataMgr>.instance.ILoadDataList.ContainsKey((DataGID.GameDataGID)eventInfo.DocsId))
                    {
                        MonoSingleton<LoadDataMgr>.instance.ILoadDataList[(DataGID.GameDataGID)eventInfo.DocsId].SetGameEvent(eventInfo);
                    }
                }
            }
        }

        // questEventInfo
        field = p.GetType().GetField("questEventInfo");
        if (field != null)
        {
            var questList = (CustomNetwork.QuestEventInfo[])field.GetValue(p);
            MonoSingleton<PlayerData>.instance.AddQuestEventInfos(questList);
        }
    }

    #endregion
    /// <summary>
    /// Handles a login whose account has a queued deletion. The user id is stored first, then a
    /// two-button popup shows the time left until executiondatetime. Yes sends UserSecession(0) and
    /// resumes the login through callback, and any other answer quits the application.
    /// </summary>
    private void checkUserUnlink(int userid, CustomNetwork.PlayerDelayQueueInfo userdelayqueue, System.Action<bool> callback)
    {
        //팝업을 띄운뒤에..
        MonoSingleton<PlayerData>.instance.m_UserId = userid;
        TimeSpan timeSpan = (userdelayqueue.executiondatetime - DateTime.Now);
        string sTimeForRemaind = string.Empty;
        // The unit of the remaining time depends on its size. Under one minute uses message 10610
        // with seconds, under one day uses 10609 with hours and minutes, and otherwise 10608 with
        // days and hours. For example, 45 s gives 10610 with 45, and 1 day 3 h 20 min gives 10608
        // with 1 and 3. An execution time already in the past also lands in the first branch.
        if (timeSpan.TotalMinutes < 1)
        {
            sTimeForRemaind = LocalizationMgr.GetMessage(10610, timeSpan.Seconds);
        }
        else if (timeSpan.TotalDays < 1)
        {
            sTimeForRemaind = LocalizationMgr.GetMessage(10609, timeSpan.Hours, timeSpan.Minutes);
        }
        else
        {
            sTimeForRemaind = LocalizationMgr.GetMessage(10608, timeSpan.Days, timeSpan.Hours);
        }
        // The remaining-time text is inserted into the format string of message 50056.
        string popupMessage = string.Format(LocalizationMgr.GetMessage(50056), sTimeForRemaind);

        StageMgr.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", popupMessage), (string str) =>
        {
            // Only the exact string "Yes" continues. The callback receives the secession request's
            // success flag.
            if (str == "Yes")
            {
                MonoSingleton<PlayerDataMgr>.instance.UserSecession(0, (TangentFramework.HttpNetwork.Packet p2, bool success2) =>
                {
                    callback(success2);
                });
            }
            else
                Application.Quit();
        }, false);
    }

    /// <summary>
    /// Maps the build type to the market type number that the login calls send. Korea_CultureLand
    /// gives Culture, Korea_Kakao gives koreaPaymentPc, and every other build gives Google.
    /// </summary>
    int getMarketType()
    {
        int _MarketType = (int)PlayerData.MarketType.Google;
        //MarketType only usage at android build..
        switch (GameDefine.BuildType)
        {
            case GameDefine.eBuildType.Korea_CultureLand:
                _MarketType = (int)PlayerData.MarketType.Culture;
                break;
            case GameDefine.eBuildType.Korea_Kakao:
                _MarketType = (int)PlayerData.MarketType.koreaPaymentPc;
                break;
            default:
                _MarketType = (int)PlayerData.MarketType.Google;
                break;
        }
        return _MarketType;
    }
}

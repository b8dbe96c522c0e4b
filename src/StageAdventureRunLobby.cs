/*
 * Runs the lobby popup shown before an Adventure Run. It shows the episode title, the weekly total
 * and friend rankings, a countdown to the ranking refresh, and four booster slots the player can
 * toggle or buy before starting. Button presses arrive in OnBtnClickEvent, keyed by GameObject
 * name, and lead to tab switching, shop or reward popups, and booster selection. Chosen boosters
 * collect in ListUsedItemWhileLobby, which PlayBtnClick passes to the game start. Ranking data is
 * fetched asynchronously and drawn either into a pooled list or a recycling loop scroll, and the
 * shared nowHolder field decides which ranking the scroll callbacks fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;
using DG.Tweening;
using RennoTro;
using System.Linq;

public class StageAdventureRunLobby : RennoTro.Stage, RennoTro.IListener
{
    private GameObject selectObj;

    /// <summary>
    /// Pooled rows for the non-dynamic rankings. A row is added only when the data outgrows the
    /// pool, and rows past the data count are hidden rather than destroyed.
    /// </summary>
    ListItemManager<ListItemRanking> TotalRankingList = new ListItemManager<ListItemRanking>();
    ListItemManager<ListItemRanking> FriendsRankingList = new ListItemManager<ListItemRanking>();

    /// <summary>
    /// Recycling scroll components taken from the scroll view objects in init. They are used only
    /// when GameDefine.DynamicScrollOn is set.
    /// </summary>
    private LoopVerticalScrollRect DynamicToTalRankingScroll;
    private LoopVerticalScrollRect DynamicFriendsRankingScroll;

    /// <summary>
    /// End of the current ranking period in server time. A successful total-ranking fetch sets it
    /// to server time plus m_RankingRefreshTime. Until then it holds default(DateTime), the
    /// earliest possible value, so loop keeps the countdown hidden while server time is later.
    /// </summary>
    DateTime remainTime;
    /// <summary>
    /// Written by BoostItemSelect just before it calls boosticoninfoupdate, which reads it to apply
    /// the random-slot rules. It tracks the slot being redrawn, not a player choice.
    /// </summary>
    ItemType m_NowITemType;    

    /// <summary>
    /// Public static so code outside this class can reach them. init points them at PlayBtnClick
    /// and refresh.
    /// </summary>
    public static StartGame m_StartGame_Handler = null;
    public static BoosterItemRefresh m_BoosterItem_Handler = null;

    /// <summary>
    /// Compared with CurEpisodeID after each dynamic scroll fetch. When the two differ, that
    /// scroll's cells are cleared before the new data is applied.
    /// </summary>
    private int OldEpisodeId = 0;

    private GameObject m_DraggingIcon;
    private RectTransform m_DraggingPlane;
    /// <summary>
    /// Shared state naming which ranking holder is being filled. InstantiateItemForDynamicScroll
    /// parents new rows under it, and setItemData and ScrollRemove use it to choose total or friend
    /// data. Each fetch callback sets it before touching its scroll.
    /// </summary>
    private GameObject nowHolder;

    private List<GameObject> HeartImgList = new List<GameObject>();

    /// <summary>
    /// The non-zero values double as item ids: the code casts them to int to look up ItemTableMgr
    /// data and to match UserItem.ItemId. None falls to the default branch of OnOffCheckMark, which
    /// switches all three slots, and it selects nothing in refresh.
    /// </summary>
    public enum ItemType
    {
        None = 0,
        HpUpBooster = 300001,
        ExpBooster = 300002,
        StartBooster = 300003,
        RandomItem = 300004,
    }
    public delegate void StartGame();    

    public delegate void BoosterItemRefresh(ItemType type);    

    /// <summary>
    /// Returns true for every event without acting on it, so registering in init has no visible
    /// effect here.
    /// </summary>
    bool RennoTro.IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }

    #region Spries    
    public Text sp_txt_Title { get; set; }

    public GameObject sp_obj_FRewardBtn { get; set; }
    public GameObject sp_obj_RewardBtn { get; set; }
    public GameObject sp_obj_TotalRankingOn { get; set; }
    public GameObject sp_obj_TotalRankingOff { get; set; }
    public GameObject sp_obj_TotalTab { get; set; }
    public Text sp_txt_WeeklyTitle { get; set; }
    public Text sp_txt_WeeklyRemainTime { get; set; }
    public Text sp_txt_WeeklyRewardTitle { get; set; }
    public GameObject sp_obj_ExclamMark { get; set; }
    public GameObject sp_obj_TotalRankingHolder { get; set; }
    public GameObject sp_obj_ToTalScrollView { get; set; }
    public Text sp_txt_TotalRankingOffTitle { get; set; }
    public Text sp_txt_TotalRankingOnTitle { get; set; }

    public GameObject sp_obj_FriendRankingOn { get; set; }
    public GameObject sp_obj_FriendRankingOff { get; set; }
    public GameObject sp_obj_FriendRankingTab { get; set; }
    public Text sp_txt_FWeeklyRemainTime { get; set; }
    public Text sp_txt_FWeeklyRewardTitle { get; set; }
    public Text sp_txt_FWeeklyTitle { get; set; }
    public GameObject sp_obj_FExclamMark { get; set; }
    public GameObject sp_obj_FriendRankingHolder { get; set; }
    public GameObject sp_obj_FriendsScrollView { get; set; }
    public Text sp_txt_FriendRankingOffTitle { get; set; }
    public Text sp_txt_FriendRankingOnTitle { get; set; }

    public GameObject sp_obj_Selected1 { get; set; }
    public GameObject sp_obj_CheckMark1 { get; set; }
    public Text sp_txt_BoostCount1 { get; set; }
    public Text sp_txt_BoostCost1 { get; set; }

    public GameObject sp_obj_Selected2 { get; set; }
    public GameObject sp_obj_CheckMark2 { get; set; }
    public Text sp_txt_BoostCount2 { get; set; }
    public Text sp_txt_BoostCost2 { get; set; }

    public GameObject sp_obj_Selected3 { get; set; }
    public GameObject sp_obj_CheckMark3 { get; set; }
    public Text sp_txt_BoostCount3 { get; set; }
    public Text sp_txt_BoostCost3 { get; set; }

    public Text sp_txt_RandomBoostCount { get; set; }
    public Text sp_txt_RandomBoostCost { get; set; }

    public GameObject sp_obj_RandomBoostMark { get; set; }
    public Text sp_txt_RamdomBoostMarkTitle { get; set; }

    public Text sp_txt_OfflineText1 { get; set; }
    public Text sp_txt_OfflineText2 { get; set; }

    public Button sp_btn_CashPlusBtn { get; set; }
    #endregion    

    /// <summary>
    /// Wires the static handlers, fixed texts and cached scroll components, then changes the layout
    /// by online state. LocalInit runs last and may overwrite the weekly titles depending on the
    /// ranking cycle.
    /// </summary>
    public override void init()
    {   
        m_StartGame_Handler = PlayBtnClick;
        // The diamond shop shortcut is clickable only when payment is enabled and the build type
        // is not Korea_CultureLand.
        sp_btn_CashPlusBtn.interactable = GameDefine.isAbleToPay && GameDefine.BuildType != GameDefine.eBuildType.Korea_CultureLand;

        StageLobby.instance.SetTitleFont(sp_txt_Title);

        RennoTro.MonoSingleton<RennoTro.ListenerManager>.instance.AddListener(this);

        m_BoosterItem_Handler = refresh;

        // Each ranking tab has an on and an off header, and both get the same message, so the
        // label stays the same whichever state is showing.
        sp_txt_TotalRankingOffTitle.text = LocalizationMgr.GetMessage(10927);
        sp_txt_TotalRankingOnTitle.text = LocalizationMgr.GetMessage(10927);
        sp_txt_FriendRankingOffTitle.text = LocalizationMgr.GetMessage(10928);
        sp_txt_FriendRankingOnTitle.text = LocalizationMgr.GetMessage(10928);

        DynamicToTalRankingScroll = sp_obj_ToTalScrollView.GetComponent<LoopVerticalScrollRect>();
        DynamicFriendsRankingScroll = sp_obj_FriendsScrollView.GetComponent<LoopVerticalScrollRect>();

        // The weekly reward buttons exist only in online mode.
        sp_obj_FRewardBtn.SetActive(MonoSingleton<PlayerDataMgr>.instance.OnlineMode);
        sp_obj_RewardBtn.SetActive(MonoSingleton<PlayerDataMgr>.instance.OnlineMode);

        // Online mode blanks the offline notices. Offline mode shows message 10918 in both panes
        // and hides both ranking scroll views entirely.
        if (MonoSingleton<PlayerDataMgr>.instance.OnlineMode) //온라인일 때
        {
          sp_txt_OfflineText1.text = string.Empty;
          sp_txt_OfflineText2.text = string.Empty;
        }
        else  //오프라인일 때
        {            
          sp_txt_OfflineText1.text = LocalizationMgr.GetMessage(10918);
          sp_txt_OfflineText2.text = LocalizationMgr.GetMessage(10918);

          sp_obj_ToTalScrollView.SetActive(false);
          sp_obj_FriendsScrollView.SetActive(false);
        }

        LocalInit();
    }


    /// <summary>
    /// Does nothing until the episode best score has been fetched. If that fails, nothing is
    /// refreshed and the canvas sort order is left alone. The tab to show is chosen by whichever
    /// ranking panel is active, so reopening keeps the last tab.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        MonoSingleton<PlayerDataMgr>.instance.GetMyEpisodeBestScore((p, success) =>
        {
          if (success)
          {
            if (sp_obj_FriendRankingOn.activeSelf)
            {
              TabController("FriendRankingTab");
              // The exclamation mark appears only when the reward flag is "N" and, for friends,
              // when the friend rank list is not empty.
              sp_obj_FExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward == "N" &&
                                          MonoSingleton<PlayerData>.instance.GetFriendRankList().Count > 0);
            }
            else
            {
              TabController("TotalTab");
              sp_obj_ExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward == "N");
            }

            // Clearing the queue before refresh(None) drops boosters picked on an earlier visit.
            // BoostItemSelect then finds nothing queued and turns every check mark off.
            ListUsedItemWhileLobby.Clear();
            refresh(ItemType.None);
            BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
          }
        });
    }

    protected override void setVariable()
    {
    }

    /// <summary>
    /// Dispatches on the pressed GameObject's name after the base handling. Names not listed here
    /// are ignored.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            #region Button
            case "Button_AdventureRun":
                // Checks current stamina against a cost of 1. A false result returns before
                // multi-touch is enabled or the stage changes.
                if (!StageLobby.instance.NoticeLackWhenGameStartByOpenPopup(MonoSingleton<PlayerData>.instance.Stamina, 1)) return;

                Input.multiTouchEnabled = true;
                MonoSingleton<RennoTro.StageMgr>.instance.SetCurStage("StageInGameLoading");
                break;

            case "Button_Close":
              // Any open toast is closed first. Then the lobby stage is set, and the popup
              // callback, if one was given, receives an empty string.
              if (StageToast.m_ToastMessageClose_Handler != null)
              {
                StageToast.m_ToastMessageClose_Handler();
              }

              MonoSingleton<RennoTro.StageMgr>.instance.SetCurStage("StageLobby");

                if(PopupCallback != null)
                    PopupCallback(string.Empty);

                break;

            case "Button_EpisodeMap":
                // Opens the episode map with returnAdventureRunLobby set to "1" and an empty
                // result callback.
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageEpisodeMapAdv",
                                                                            RennoTro.UTIL.Hash("returnAdventureRunLobby", "1"),
                                                                            delegate (string str)
                                                                            {

                                                                            }, false);
                break;

            case "TotalTab":
            case "FriendRankingTab":
                TabController(go.name);
                break;

            case "sp_obj_RewardBtn":
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StagePopupWeeklyReward",
                                                            Hash("Type", StagePopupWeeklyRankingInfo.RankingInfoType.Total),
                                                            delegate (string str)
                                                            {

                                                            }, false);
                break;

            case "sp_obj_FRewardBtn":
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StagePopupFriendsWeeklyReward",
                                                            Hash("Type", StagePopupWeeklyRankingInfo.RankingInfoType.Friends),
                                                            delegate (string str)
                                                            {

                                                            }, false);
                break;

            // The marks are switched on before BoosterItemUse runs. If the player owns none of the
            // item, that call turns them off again and shows a toast. Otherwise the item is queued
            // once, and pressing again while it is queued keeps it queued because the selected
            // object is now active.
            case "Booster01":
            case "Booster1Check":
                OnOffCheckMark(ItemType.HpUpBooster, true);
                BoosterItemUse(ItemType.HpUpBooster, sp_obj_Selected1, sp_obj_CheckMark1);
                break;

            case "Booster02":
            case "Booster2Check":
                OnOffCheckMark(ItemType.ExpBooster, true);
                BoosterItemUse(ItemType.ExpBooster, sp_obj_Selected2, sp_obj_CheckMark2);
                break;

            case "Booster03":
            case "Booster3Check":
                OnOffCheckMark(ItemType.StartBooster, true);
                BoosterItemUse(ItemType.StartBooster, sp_obj_Selected3, sp_obj_CheckMark3);
                break;

            case "BoosterRandom":
                // The random slot has no marks. With null objects, BoosterItemUse toggles it: it
                // queues the item when absent and removes it when present, provided the player
                // owns at least one.
                BoosterItemUse(ItemType.RandomItem, null, null);
                break;

            case "sp_obj_CheckMark1":
            case "sp_obj_Selected1":
                // The marks are shown only while the item is queued (see BoostItemSelect), so this
                // press clears them and the null-object call removes the queued entry.
                OnOffCheckMark(ItemType.HpUpBooster, false);
                BoosterItemUse(ItemType.HpUpBooster, null, null);
                break;

            case "sp_obj_CheckMark2":
            case "sp_obj_Selected2":
                OnOffCheckMark(ItemType.ExpBooster, false);
                BoosterItemUse(ItemType.ExpBooster, null, null);
                break;
            case "sp_obj_Selected3":
            case "sp_obj_CheckMark3":
                OnOffCheckMark(ItemType.StartBooster, false);
                BoosterItemUse(ItemType.StartBooster, null, null);
                break;

            // The cost buttons open the purchase popup for that booster's table entry rather than
            // selecting it.
            case "CostBgRandom":
                BuyBoosterItem(ItemType.RandomItem);
                break;

            case "CostBg01":
                BuyBoosterItem(ItemType.HpUpBooster);
                break;

            case "CostBg02":
                BuyBoosterItem(ItemType.ExpBooster);
                break;

            case "CostBg03":
                BuyBoosterItem(ItemType.StartBooster);
                break;

              case "sp_btn_CashPlusBtn":
                // Each shop shortcut closes all popups first, then opens StageShop on the tab
                // named by Type.
                MonoSingleton<RennoTro.StageMgr>.instance.CloseAllPopup(true);
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageShop",
                                                                            RennoTro.UTIL.Hash("Type", "Diamond"),
                                                                            delegate (string str)
                                                                            {
                                                                            }, false);
                break;

              case "Button_CoinPlus":
                MonoSingleton<RennoTro.StageMgr>.instance.CloseAllPopup(true);
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageShop",
                                                                            RennoTro.UTIL.Hash("Type", "Gold"),
                                                                            delegate (string str)
                                                                            {
                                                                            }, false);
                break;

              case "Button_HeartPlus":
                MonoSingleton<RennoTro.StageMgr>.instance.CloseAllPopup(true);
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageShop",
                                                                           RennoTro.UTIL.Hash("Type", "Heart"),
                                                                           delegate (string str)
                                                                           {
                                                                           }, false);
                break;
                #endregion
        }
    }

    /// <summary>
    /// Opens the booster purchase popup with the item table entry for the given id. A toast that is
    /// the current popup is closed first, so the purchase popup does not open on top of it.
    /// </summary>
    void BuyBoosterItem (ItemType type)
    {
      if (MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == "StageToast")
      {
        MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, true);
      }

        MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StagePopupBooster",
                                                                    Hash("Type", MonoSingleton<ItemTableMgr>.instance.GetItemData((int)type)),
                                                                    delegate (string str)
                                                                    {

                                                                    }, false);

    }

    /// <summary>
    /// Refreshes the ranking countdown shown in both tabs. While remainTime is after server time,
    /// both countdown texts are shown and formatted from the remaining span. Otherwise both are
    /// hidden.
    /// </summary>
    public override void loop()
    {
        if (remainTime > MonoSingleton<PlayerData>.instance.m_ServerDateTime)
        {
            if (!sp_txt_WeeklyRemainTime.gameObject.activeSelf)
            {
                sp_txt_WeeklyRemainTime.gameObject.SetActive(true);
                sp_txt_FWeeklyRemainTime.gameObject.SetActive(true);
            }

            // Remaining span between the period end and the server clock. It is applied to the
            // local clock and measured back, which gives the same duration for the text.
            var dist = (remainTime - MonoSingleton<PlayerData>.instance.m_ServerDateTime);
            if (DateTime.Now > DateTime.Now.AddSeconds(dist.TotalSeconds))
            {
                if (!sp_txt_WeeklyRemainTime.gameObject.activeSelf)
                {
                    sp_txt_WeeklyRemainTime.gameObject.SetActive(false);
                    sp_txt_FWeeklyRemainTime.gameObject.SetActive(false);
                }
            }
            else
            {
                var Dist = (DateTime.Now.AddSeconds(dist.TotalSeconds) - DateTime.Now);
                int hours = Dist.Hours;
                int minutes = Dist.Minutes;
                int days = Dist.Days;
                int seconds = Dist.Seconds;

                // Chooses a format by size. Under a minute: 30 s remaining uses 10610 with seconds
                // 30. Under a day: 2 h 45 min uses 10609 with 2 and 45. Otherwise: 3 days 5 h uses
                // 10608 with 3 and 5, and minutes are dropped.
                if (Dist.TotalMinutes < 1)
                {
                    sp_txt_WeeklyRemainTime.text = LocalizationMgr.GetMessage(10610, seconds);
                    sp_txt_FWeeklyRemainTime.text = LocalizationMgr.GetMessage(10610, seconds);
                }
                else if (Dist.TotalDays < 1)
                {
                    sp_txt_WeeklyRemainTime.text = LocalizationMgr.GetMessage(10609, hours, minutes);
                    sp_txt_FWeeklyRemainTime.text = LocalizationMgr.GetMessage(10609, hours, minutes);
                }
                else
                {
                    sp_txt_WeeklyRemainTime.text = LocalizationMgr.GetMessage(10608, days, hours);
                    sp_txt_FWeeklyRemainTime.text = LocalizationMgr.GetMessage(10608, days, hours);
                }
            }
        }
        else
        {
            if (sp_txt_WeeklyRemainTime.gameObject.activeSelf)
            {
                sp_txt_WeeklyRemainTime.gameObject.SetActive(false);
                sp_txt_FWeeklyRemainTime.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The target of m_StartGame_Handler. It clears all three check marks, starts the Adventure Run
    /// with the boosters queued so far, and redraws the title.
    /// </summary>
    void PlayBtnClick()
    {        
        OnOffCheckMark(ItemType.None, false);
        MonoSingleton<OngoingGameDataMgr>.instance.StartGame(PlayerData.Gamemode.AdventureRun, ListUsedItemWhileLobby);
        SetInfo();
    }

    /// <summary>
    /// Shows or hides the check mark and selected highlight of one slot. RandomItem has no marks
    /// and is skipped. None, or any value not listed, switches all three slots together.
    /// </summary>
    void OnOffCheckMark(ItemType type, bool isON)
    {
        switch (type)
        {
            case ItemType.HpUpBooster:
                sp_obj_CheckMark1.SetActive(isON);
                sp_obj_Selected1.SetActive(isON);
                break;
            case ItemType.ExpBooster:
                sp_obj_CheckMark2.SetActive(isON);
                sp_obj_Selected2.SetActive(isON);
                break;
            case ItemType.StartBooster:
                sp_obj_CheckMark3.SetActive(isON);
                sp_obj_Selected3.SetActive(isON);
                break;
            case ItemType.RandomItem:
                break;
            default:
                sp_obj_CheckMark1.SetActive(isON);
                sp_obj_Selected1.SetActive(isON);
                sp_obj_CheckMark2.SetActive(isON);
                sp_obj_Selected2.SetActive(isON);
                sp_obj_CheckMark3.SetActive(isON);
                sp_obj_Selected3.SetActive(isON);
                break;
        }
    }

    /// <summary>
    /// Turns on the random booster badge with message 10903 filled with the name of the first
    /// ability of the rolled item. If the id is unknown in the random item table, the badge is left
    /// as it is.
    /// </summary>
    void RandomBoosterEffect (int itemid)
    {
        var itemdata = MonoSingleton<InGameRandomItemTableMgr>.instance.GetInGameRandomItem(itemid);
        if(itemdata!=null)
        {
            sp_txt_RamdomBoostMarkTitle.text = LocalizationMgr.GetMessage(10903, MonoSingleton<ItemTableMgr>.instance.GetAbilityData(itemdata.ApplyAbility[0].AbilityId).Name);
            sp_obj_RandomBoostMark.SetActive(true);
        }
    }

    /// <summary>
    /// The target of m_BoosterItem_Handler, also called on popup open. It redraws the title and all
    /// four slots, then, for one of the three regular types, marks and queues that slot as if it
    /// had been pressed.
    /// </summary>
    void refresh(ItemType type)
    {
        SetInfo();
        BoostItemSelect(ItemType.StartBooster);
        BoostItemSelect(ItemType.HpUpBooster);
        BoostItemSelect(ItemType.ExpBooster);
        BoostItemSelect(ItemType.RandomItem);

        // Runs after BoostItemSelect(RandomItem), which hides the badge when no random booster is
        // held. This shows it again when one is held, so the order matters.
        if (MonoSingleton<PlayerData>.instance.m_RandomBooster != 0)
        {
            RandomBoosterEffect(MonoSingleton<PlayerData>.instance.m_RandomBooster);
        }
        switch (type)
        {
            case ItemType.HpUpBooster:
                OnOffCheckMark(ItemType.HpUpBooster, true);
                BoosterItemUse(ItemType.HpUpBooster, sp_obj_Selected1, sp_obj_CheckMark1);
                break;
            case ItemType.ExpBooster:
                OnOffCheckMark(ItemType.ExpBooster, true);
                BoosterItemUse(ItemType.ExpBooster, sp_obj_Selected2, sp_obj_CheckMark2);
                break;
            case ItemType.StartBooster:
                OnOffCheckMark(ItemType.StartBooster, true);
                BoosterItemUse(ItemType.StartBooster, sp_obj_Selected3, sp_obj_CheckMark3);
                break;
        }
    }

    /// <summary>
    /// Boosters queued for the next run: at most one entry per item id, each with Number 1, built
    /// from the player's owned stack.
    /// </summary>
    List<OngoingGameData.ItemInfo> ListUsedItemWhileLobby = new List<OngoingGameData.ItemInfo>();

    /// <summary>
    /// Toggles a booster in the run queue. obj and obj2 are the slot's selected and check mark
    /// objects, or null for the random slot and for unselect presses. Whether an already queued
    /// item is kept or removed depends on whether obj exists and is active.
    /// </summary>
    void BoosterItemUse(ItemType type , GameObject obj , GameObject obj2)
    {
        PlayerData.UserItem boosteritem = MonoSingleton<PlayerData>.instance.GetUserConsumableList().Find(item => item.ItemId == (int)type);

        // A missing stack or a count of zero or below counts as not owned. The marks are reverted,
        // and the not-owned toast (10906) is shown at a fixed local position.
        if (boosteritem == null || boosteritem.Number <= 0)
        {
            if(obj!=null)
            {
                obj.SetActive(false);
                obj2.SetActive(false);
            }
            // Skipped when a toast is already the current popup, so repeated presses do not stack
            // toasts.
            if (MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName != "StageToast")
            {
                MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageToast",
                                                                            RennoTro.UTIL.Hash("TextInfo", LocalizationMgr.GetMessage(10906),"LocalPosition" , new Vector3(2f,-356f,0f)),
                                                                            delegate (string str)
                                                                            {
                                                                                if (str == "No")
                                                                                {

                                                                                }
                                                                            }, false);
            }
        }
        else
        {
            // Not yet queued: add one unit with the stack's UID.
            if (ListUsedItemWhileLobby.Find(item => item.ItemId == boosteritem.ItemId) == null)
            {
                OngoingGameData.ItemInfo info = new OngoingGameData.ItemInfo();
                info.UID = boosteritem.UID;
                info.ItemId = boosteritem.ItemId;
                info.Number = 1;
                ListUsedItemWhileLobby.Add(info);
            }
            else if (obj == null || obj.activeSelf == false)
            {
                // Already queued and the slot is unselected, or there is no slot object: remove
                // it. Already queued with an active slot: keep it.
                ListUsedItemWhileLobby.Remove(ListUsedItemWhileLobby.Find(item => item.ItemId == boosteritem.ItemId));                
            }
        }        
    }

    /// <summary>
    /// Writes a slot's owned count and coin price. The select argument is not read. The random slot
    /// rules depend on m_NowITemType, so BoostItemSelect must set it before calling.
    /// </summary>
    void boosticoninfoupdate (PlayerData.UserItem expitem , GameObject select , Text boostcount , ItemInfo info , Text boostcost)
    {
        if (expitem!=null)
        {            
            boostcount.text = expitem.Number.ToString();            
        }
        else
        {
            boostcount.text = "0";            
        }

        // The random slot ignores the stack count. It shows "1" when a random booster is already
        // held and "0" otherwise, and in the latter case also hides the badge.
        if(MonoSingleton<PlayerData>.instance.m_RandomBooster != 0 && m_NowITemType == ItemType.RandomItem)
        {
            boostcount.text = "1";
        }
        else if(m_NowITemType == ItemType.RandomItem)
        {
            boostcount.text = "0";
            sp_obj_RandomBoostMark.SetActive(false);
        }

        // Price with thousands separators and no decimals: 12345 becomes "12,345", and 0 becomes
        // "0".
        boostcost.text = string.Format("{0:#,##0}", info.CoinPricesApplyEventFactor);
    }

    /// <summary>
    /// Redraws one booster slot from the item table and the player's stack. The marks show whether
    /// the item is queued, then the count and price texts are updated.
    /// </summary>
    void BoostItemSelect(ItemType type)
    {
        ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData((int)type);
        string itemimg = MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("BoosterIconNomal");
        PlayerData.UserItem boosteritem = MonoSingleton<PlayerData>.instance.GetUserConsumableList().Find(item => item.ItemId == (int)type);
        m_NowITemType = type;

        // The marks are on only if the player owns the item and it is in the queue. A queued item
        // with no stack shows as unselected.
        if (boosteritem != null && ListUsedItemWhileLobby.Find(item => item.ItemId == boosteritem.ItemId) != null)
        {
            OnOffCheckMark(type, true);
        }
        else
        {
            OnOffCheckMark(type, false);
        }

        switch (type)
        {
            case ItemType.HpUpBooster:
                boosticoninfoupdate(boosteritem, sp_obj_Selected1, sp_txt_BoostCount1, info, sp_txt_BoostCost1);                
                break;
            case ItemType.ExpBooster:
                boosticoninfoupdate(boosteritem, sp_obj_Selected2, sp_txt_BoostCount2, info, sp_txt_BoostCost2);                
                break;
            case ItemType.StartBooster:
                boosticoninfoupdate(boosteritem, sp_obj_Selected3, sp_txt_BoostCount3, info, sp_txt_BoostCost3);
                break;
            case ItemType.RandomItem:
                itemimg = MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("BoosterIconRandom");
                boosticoninfoupdate(boosteritem, null, sp_txt_RandomBoostCount, info, sp_txt_RandomBoostCost);
                break;
        }

    }

    /// <summary>
    /// Reports the tab change as a stage name of the form "&lt;object&gt;_&lt;tab&gt;", then
    /// switches panels and loads that tab's ranking.
    /// </summary>
    void TabController (string TabName)
    {
        GAHelper.StageIsChanged(this.gameObject.name + "_" + TabName.ToString());
        switch (TabName)
        {
            case "TotalTab":
                sp_obj_TotalRankingOn.SetActive(true);
                sp_obj_TotalTab.SetActive(true);
                sp_obj_FriendRankingOn.SetActive(false);
                sp_obj_FriendRankingTab.SetActive(false);
                if (GameDefine.DynamicScrollOn)
                {
                    ToTalRankingScroll();
                }
                else
                {
                    TotalRankingNomalScrollInit();
                }
                break;
            case "FriendRankingTab":
                // With an empty friend list, the list is fetched first. If that fetch fails, the
                // tab is not switched at all.
                if (MonoSingleton<PlayerData>.instance.GetAllFriendList().Count == 0)
                {
                    MonoSingleton<PlayerDataMgr>.instance.GetFriendList((p, success) =>
                    {
                        if (success)
                        {
                            SetFriendTab();
                        }
                    });
                }
                else
                {
                    SetFriendTab();
                }
                break;
        }
    }

    /// <summary>
    /// Shows the friend panels, hides the total ones, and loads the friend ranking in the active
    /// scroll style.
    /// </summary>
    void SetFriendTab ()
    {
        sp_obj_FriendRankingOn.SetActive(true);
        sp_obj_FriendRankingTab.SetActive(true);
        sp_obj_TotalRankingOn.SetActive(false);
        sp_obj_TotalTab.SetActive(false);
        if(GameDefine.DynamicScrollOn)
        {
            FriendsRankingScroll();
        }
        else
        {
            FriendsRankingNomalScrollInit();
        }

    }

    /// <summary>
    /// Non-dynamic total ranking. It shows the loading indicator, fetches the list for the current
    /// episode, then fills the pooled rows, turning the indicator off once the rows are filled.
    /// </summary>
    void TotalRankingNomalScrollInit ()
    {
        MonoSingleton<RennoTro.StageMgr>.instance.SetLoadingIndicator(true, RennoTro.StageMgr.LoadingIndicatorLayer.UI);
        MonoSingleton<PlayerDataMgr>.instance.GetRankingList(MonoSingleton<PlayerData>.instance.CurEpisodeID, (p, success) =>
        {
            if (success)
            {
                // Restarts the countdown used by loop from this response's server time and refresh
                // interval.
                remainTime = MonoSingleton<PlayerData>.instance.m_ServerDateTime.AddSeconds(MonoSingleton<PlayerData>.instance.m_RankingRefreshTime);
                sp_obj_ExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward == "N");
                int DataCount = MonoSingleton<PlayerData>.instance.GetTotalRankList().Count;
                nowHolder = sp_obj_TotalRankingHolder;
                for (int i=0;i<DataCount;i++)
                {
                    // Rows are reused by index. With 10 pooled rows and 7 entries, rows 0 to 6 are
                    // filled and shown, and rows 7 to 9 are hidden.
                    if (TotalRankingList.GetList().Count <= i)
                    {
                        TotalRankingList.Add(nowHolder, "ListItemRanking");
                    }
                    TotalRankingList.GetList()[i].gameObject.SetActive(true);
                    TotalRankingList.GetList()[i].SetInfo(ListItemRanking.RankingType.Total, i, MonoSingleton<PlayerData>.instance.GetTotalRankList()[i]);
                }
                for (int j=DataCount;j<TotalRankingList.GetList().Count;j++)
                {
                    TotalRankingList.GetList()[j].gameObject.SetActive(false);
                }
                MonoSingleton<RennoTro.StageMgr>.instance.SetLoadingIndicator(false, RennoTro.StageMgr.LoadingIndicatorLayer.UI);
            }
        });
    }

    /// <summary>
    /// Non-dynamic friend ranking. It fetches ranks for all friends, builds the merged list with
    /// FriendsRanking, fills the pooled rows the same way as the total tab, then scrolls to the
    /// player's own row.
    /// </summary>
    void FriendsRankingNomalScrollInit()
    {
        MonoSingleton<PlayerDataMgr>.instance.GetFriendRanking(MonoSingleton<PlayerData>.instance.CurEpisodeID, MonoSingleton<PlayerData>.instance.GetAllFriendList(), (p, success) =>
        {
            if (success)
            {
                sp_obj_FExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward == "N" && MonoSingleton<PlayerData>.instance.GetFriendRankList().Count > 0);
                FriendsRanking();
                // Counts the merged list, which can be longer than the server's rank list because
                // unranked friends and the player may be appended.
                int DataCount = FriendsRankingSortDataList.Count;
                nowHolder = sp_obj_FriendRankingHolder;

                for (int i=0;i< DataCount;i++)
                {
                    if (FriendsRankingList.GetList().Count <= i)
                    {
                        FriendsRankingList.Add(nowHolder, "ListItemRanking");
                    }

                    FriendsRankingList.GetList()[i].gameObject.SetActive(true);
                    FriendsRankingList.GetList()[i].SetInfo(ListItemRanking.RankingType.Friends, i, FriendsRankingSortDataList[i]);
                }

                for (int j=DataCount;j< FriendsRankingList.GetList().Count; j++)
                {
                    FriendsRankingList.GetList()[j].gameObject.SetActive(false);
                }
                // Must run after the rows are filled, since the coroutine waits on the rows under
                // the friend holder.
                StartCoroutine(movingScroll());               
            }
        }, true);
    }

    /// <summary>
    /// Sets the shared weekly titles for both tabs. When the RankingCycle config value is below 7,
    /// messages 10937 and 10938 replace 10900 and 10901.
    /// </summary>
    void LocalInit()
    {
        sp_txt_WeeklyTitle.text = sp_txt_FWeeklyTitle.text = LocalizationMgr.GetMessage(10900);
        sp_txt_WeeklyRewardTitle.text = sp_txt_FWeeklyRewardTitle.text = LocalizationMgr.GetMessage(10901);
        sp_txt_RamdomBoostMarkTitle.text = LocalizationMgr.GetMessage(10903);

        if (RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RankingCycle") < 7)
        {
            sp_txt_FWeeklyRewardTitle.text = sp_txt_WeeklyRewardTitle.text = LocalizationMgr.GetMessage(10938);
            sp_txt_FWeeklyTitle.text = sp_txt_WeeklyTitle.text = LocalizationMgr.GetMessage(10937);
        }
    }

    /// <summary>
    /// Title text from message 10700 with the current episode id.
    /// </summary>
    void SetInfo()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10700, MonoSingleton<PlayerData>.instance.CurEpisodeID);
    }

    /// <summary>
    /// Dynamic total ranking. After a successful fetch it updates the countdown and exclamation
    /// mark, sets the scroll's item count, and either builds the first cells or refreshes existing
    /// ones.
    /// </summary>
    void ToTalRankingScroll()
    {
        MonoSingleton<PlayerDataMgr>.instance.GetRankingList(MonoSingleton<PlayerData>.instance.CurEpisodeID, (p, success) =>
        {
            if (success)
            {
                if (OldEpisodeId != MonoSingleton<PlayerData>.instance.CurEpisodeID)
                {
                    DynamicToTalRankingScroll.ClearCells();
                }

                remainTime = MonoSingleton<PlayerData>.instance.m_ServerDateTime.AddSeconds(MonoSingleton<PlayerData>.instance.m_RankingRefreshTime);
                sp_obj_ExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward == "N");

                int DataCount = MonoSingleton<PlayerData>.instance.GetTotalRankList().Count;
                // Must be set before Init or RefreshScroll, because the scroll's create and fill
                // callbacks read nowHolder to pick the holder and data.
                nowHolder = sp_obj_TotalRankingHolder;

                DynamicToTalRankingScroll.ChangeTotalCount(DataCount);

                // A holder with no children has never been filled, so the scroll is set up with
                // the create and fill callbacks. Otherwise it only redraws with the new count.
                if ( nowHolder.transform.childCount <= 0 )
                {                    
                    DynamicToTalRankingScroll.Init(DataCount, InstantiateItemForDynamicScroll, setItemData);
                }
                else
                {
                    DynamicToTalRankingScroll.RefreshScroll();                    
                }
            }
        });
    }    

    /// <summary>
    /// 친구 랭킹 Scroll
    /// </summary>
    void FriendsRankingScroll ()
    {
        // Works like ToTalRankingScroll for the friend list built by FriendsRanking, then starts
        // movingScroll to bring the player's row into view.
        MonoSingleton<PlayerDataMgr>.instance.GetFriendRanking(MonoSingleton<PlayerData>.instance.CurEpisodeID, MonoSingleton<PlayerData>.instance.GetAllFriendList(), (p, success) =>
        {
            if (success)
            {
                if (OldEpisodeId != MonoSingleton<PlayerData>.instance.CurEpisodeID)
                {
                    DynamicFriendsRankingScroll.ClearCells();
                }

                sp_obj_FExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward == "N" && MonoSingleton<PlayerData>.instance.GetFriendRankList().Count>0);
                FriendsRanking();
                int DataCount = FriendsRankingSortDataList.Count;
                nowHolder = sp_obj_FriendRankingHolder;
                DynamicFriendsRankingScroll.ChangeTotalCount(DataCount);
                if (nowHolder.transform.childCount <= 0)
                {
                    DynamicFriendsRankingScroll.Init(DataCount, InstantiateItemForDynamicScroll, setItemData);
                }
                else
                {
                    DynamicFriendsRankingScroll.RefreshScroll();
                }

                StartCoroutine(movingScroll());
            }
        },true);
    }

    /// <summary>
    /// Deletes a row from whichever dynamic scroll nowHolder currently points at.
    /// </summary>
    void ScrollRemove (GameObject obj)
    {
        LoopVerticalScrollRect scroll;
        List<PlayerData.UserFriend> list;
        if(nowHolder== sp_obj_FriendRankingHolder)
        {
            scroll = DynamicFriendsRankingScroll;
            list = FriendsRankingSortDataList;
        }
        else
        {
            scroll = DynamicToTalRankingScroll;
            list = MonoSingleton<PlayerData>.instance.GetTotalRankList();
        }

        scroll.DeleteListitem(obj);
    }

    /// <summary>
    /// Waits frame by frame until every ListItemRanking under the friend holder has its background
    /// image set, then scrolls to the player's row in the active scroll style. With no rows, the
    /// loop ends after one frame.
    /// </summary>
    IEnumerator movingScroll()
    {
        var start = false;

        while (!start )
        {
            // Reset to true each pass; any row still lacking its background sets it back to false,
            // so one unready row delays everything.
            start = true;
            foreach (ListItemRanking rank in TransformExtensions.GetAllComponentsInChildren<ListItemRanking>(sp_obj_FriendRankingHolder.transform))
            {
                if (rank.sp_img_BG == null)
                {
                    start = false;
                }
            }
            yield return null;
        }

        if(GameDefine.DynamicScrollOn)
        {
            SetScrollSetting();
        }
        else
        {
            SetBasicScollMove();
        }
    }
    /// <summary>
    /// Dynamic-scroll version. It moves the friend scroll to the player's index in the merged list,
    /// passing 3000 to MoveScrollToSpecialIndex.
    /// </summary>
    void SetScrollSetting ()
    {
        // Leaves without moving if nothing is drawn yet, the player has no friend rank, or that
        // rank's user is not in the merged list.
        if (sp_obj_FriendRankingHolder.transform.childCount <= 0 || MonoSingleton<PlayerData>.instance.GetFriendMyRank() == null || 
                    FriendsRankingSortDataList.Find(item => item.UserId == MonoSingleton<PlayerData>.instance.GetFriendMyRank().UserId) == null) 
        {
            return;
        }
        
        float cellHeight = sp_obj_FriendRankingHolder.GetComponent<GridLayoutGroup>().cellSize.y;
        int myIndex = FriendsRankingSortDataList.FindIndex(item => item.UserId == MonoSingleton<PlayerData>.instance.GetFriendMyRank().UserId);
        
        float realCellHeight = sp_obj_FriendRankingHolder.transform.GetChild(0).GetComponent<RectTransform>().rect.height;
        float spacingHeight = sp_obj_FriendRankingHolder.GetComponent<GridLayoutGroup>().spacing.y;        
        float realCellAndSpacing = realCellHeight + spacingHeight;
        int cellCount = (int)(sp_obj_FriendRankingHolder.GetComponent<RectTransform>().localPosition.y) / (int)(realCellAndSpacing);        
        DynamicFriendsRankingScroll.MoveScrollToSpecialIndex(myIndex , 3000);    
    }

    /// <summary>
    /// Non-dynamic version: it offsets the holder vertically so the player's row reaches the top.
    /// It returns early when the player has no friend rank.
    /// </summary>
    void SetBasicScollMove ()
    {
        if (MonoSingleton<PlayerData>.instance.GetFriendMyRank() == null)
        {
            return;
        }
        float cellHeight = nowHolder.GetComponent<GridLayoutGroup>().cellSize.y;
        int myIndex = FriendsRankingSortDataList.FindIndex(item => item.UserId == MonoSingleton<PlayerData>.instance.GetFriendMyRank().UserId);
        float gap = cellHeight + nowHolder.GetComponent<GridLayoutGroup>().spacing.y;
        Vector2 vector = new Vector2(nowHolder.transform.localPosition.x, 0);
        // Offset is index times row pitch. With cells 100 high, spacing 10 and the player at index
        // 4, y is 4 * 110 = 440.
        vector.y = myIndex * gap;
        nowHolder.transform.localPosition = vector;
    }


    /// <summary>
    /// Merged friend ranking used by both scroll styles and by the scroll positioning.
    /// FriendsRanking rebuilds it.
    /// </summary>
    List<PlayerData.UserFriend> FriendsRankingSortDataList = new List<PlayerData.UserFriend>();
    /// <summary>
    /// Builds the list in this order: friends with server ranks, then friends without one, then, if
    /// the player has no friend rank, a placeholder for the player with rank 0 and best score 0.
    /// </summary>
    void FriendsRanking ()
    {
        FriendsRankingSortDataList = MonoSingleton<PlayerData>.instance.GetFriendRankList();

        int MyIndex = FriendsRankingSortDataList.Count;
        for (int i = 0; i < MonoSingleton<PlayerData>.instance.GetAllFriendList().Count; i++)
        {
            PlayerData.UserFriend friends = MonoSingleton<PlayerData>.instance.GetAllFriendList()[i];

            // A friend is matched against the rank list by Friend_UserId when that is positive,
            // otherwise by UserId. Only friends with no match are appended.
            if (MonoSingleton<PlayerData>.instance.GetFriendRankList().Find(item => item.UserId == (friends.Friend_UserId > 0 ? friends.Friend_UserId : friends.UserId)) == null)
            {
                FriendsRankingSortDataList.Add(friends);
            }
        }

        // The placeholder uses the player's id, nickname, current character and level. Its
        // platformId is the user id as a string.
        if (MonoSingleton<PlayerData>.instance.GetFriendMyRank() == null)
        {
            CustomNetwork.FriendInfo SetFriendinfo = new CustomNetwork.FriendInfo();
            SetFriendinfo.UserId = MonoSingleton<PlayerData>.instance.m_UserId;
            SetFriendinfo.nickname = MonoSingleton<PlayerData>.instance.m_NickName;
            SetFriendinfo.rank = 0;
            SetFriendinfo.platformId = MonoSingleton<PlayerData>.instance.m_UserId.ToString();
            SetFriendinfo.itemid = MonoSingleton<PlayerData>.instance.GetCurCharacterID();
            SetFriendinfo.bestscore = 0;
            SetFriendinfo.playerlevel = MonoSingleton<PlayerData>.instance.PlayerLevel;
            PlayerData.UserFriend SetMyfriend = new PlayerData.UserFriend(SetFriendinfo);
            FriendsRankingSortDataList.Add(SetMyfriend);
        }
    }

    #region dynamicscroll
    /// <summary>
    /// Seeds a DynamicVerticalScroll with one ranking row filled for index 0. It returns
    /// immediately if the scroll is already initialised.
    /// </summary>
    private void firstAddToDynamicScroll (GameObject holder, DynamicVerticalScroll scroll)
    {
        if (scroll.IsInit == true) return;

        GameObject go = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemRanking", "ListItemRanking", false);
        var obj = GameObject.Instantiate(go, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        
        Radical.SetParent(obj.transform, holder);
        obj.transform.localScale = new Vector3(1, 1, 1);
        scroll.Init(InstantiateItemForDynamicScroll , setItemData);
        setItemData(obj, 0);
    }
    
    /// <summary>
    /// Create callback for the dynamic scrolls: it instantiates a ranking row under nowHolder at
    /// unit scale and returns its RectTransform.
    /// </summary>
    RectTransform InstantiateItemForDynamicScroll ()
    {
        //이거는 인스턴트 해주는 곳        
        RectTransform rect = null;
        GameObject go = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemRanking", "ListItemRanking", false);
        var obj = GameObject.Instantiate(go, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        Radical.SetParent(obj.transform, nowHolder);
        obj.transform.localScale = new Vector3(1, 1, 1);
        rect = obj.transform as RectTransform;
        return rect;
    }

    /// <summary>
    /// Fill callback for the dynamic scrolls. It picks total or friend data by nowHolder, and
    /// indexes at or past the data count leave the row unchanged.
    /// </summary>
    private void setItemData(GameObject _obj , int _index)
    {
        ListItemRanking item = _obj.transform.GetComponent<ListItemRanking>();
        if(nowHolder == sp_obj_TotalRankingHolder)
        {
            if (MonoSingleton<PlayerData>.instance.GetTotalRankList().Count > _index)
            {
                // Total rows receive only their index, with null data.
                item.SetInfo(ListItemRanking.RankingType.Total, _index, null);
            }
        }
        else
        {
            if (FriendsRankingSortDataList.Count > _index)
            {
                item.SetInfo(ListItemRanking.RankingType.Friends, _index, FriendsRankingSortDataList[_index]);
            }
        }
    }
    #endregion
}

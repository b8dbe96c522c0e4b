/*
 * Drives the main lobby screen: it fills the top bar (cash, coin, level, experience gauge, stamina
 * hearts), routes lobby button clicks to popups, and runs the relay ("tag") runner selection that
 * sends the main and relay character choice to the server. `init` builds the lookup tables and
 * animators through `LobbyInit` before anything reads them, and `OnStageActivated` refreshes
 * everything once `EnterLobby` succeeds. `CheckOpenPopup` marks which startup popups are due, and
 * `loop_manageToOpenPopup` then opens them one at a time from the stage loop. The class also holds
 * shared helpers that other stages call through the static `instance`: item descriptions, grade
 * frames, text colouring, line wrapping and runner numbering.
 */
using RennoTro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TangentFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static CustomNetwork;
using static TangentFramework.HttpNetwork;
using UnityEngine.EventSystems;
using DG.Tweening;

public class StageLobby : Stage, IListener
{
    /// <summary>
    /// Each value is a pixel width limit. `GetSortStringInfo` breaks a line once the Text's
    /// `preferredWidth` exceeds it, and `SetTextEmpty` uses the same value to choose the indent for
    /// the next line.
    /// </summary>
    public enum SortStringTextSize
    {
        TresureSlot    = 139,
        TreasureDetail = 350,
        TreasureDetailBook = 349,
        TreasureEnhance = 380,
        TreasureEvolve = 330,
        TreasureEnhanceResult = 448,
        TreasureSelect = 325,
        TreasureMulti = 378,
    }

    public enum EventIconType
    {
        Guide,
        Review,
        Max
    }

    /// <summary>
    /// State of one startup popup as managed by `loop_manageToOpenPopup`. `NeedToOpen` is set by
    /// `CheckOpenPopup`. `Opening` holds while the popup is up. The popup's close callback moves it
    /// to `Closed`.
    /// </summary>
    public enum enumOpenPopupStep
    {
        NeedToOpen,
        Opening,

        // It won't try to open popup when "Closed".
        Closed,
    }

    /// <summary>
    /// Holds the link of the current uncleared review event. `SetLobbyEventIcon(Review)` fills it,
    /// and it is read back through `GetReVeiwURL`.
    /// </summary>
    private List<string> ReViewEventWebViewURL = new List<string>();

    public Text sp_txt_cash { get; set; }
    public Text sp_txt_coin { get; set; }
    public Text sp_txt_stamina { get; set; }
    public Text sp_txt_playerlevel { get; set; }
    public GameObject sp_obj_ButtonList { get; set; }
    public GameObject sp_obj_RightAlarm { get; set; }
    public GameObject sp_obj_MailAlarm { get; set; }
    public GameObject sp_obj_FriendsAlarm { get; set; }
    public GameObject sp_obj_QuestAlarm { get; set; }
    public GameObject sp_obj_CharacterAlarm { get; set; }
    public GameObject sp_obj_TreasureAlarm { get; set; }
    public GameObject sp_obj_ItemAlarm { get; set; }
    public GameObject sp_obj_ShopAlarm { get; set; }
    public GameObject sp_obj_GuideAlarm { get; set; }
    public GameObject sp_obj_GuideOn { get; set; }
    public Text sp_txt_EpisordId { get; set; }
    public Text sp_txt_ExpPersent { get; set; }
    public Image sp_img_Gage { get; set; }
    public GameObject sp_obj_InviteBtn { get; set; }

    public GameObject sp_obj_Heart01 { get; set; }
    public GameObject sp_obj_Heart02 { get; set; }
    public GameObject sp_obj_Heart03 { get; set; }
    public GameObject sp_obj_Heart04 { get; set; }
    public GameObject sp_obj_Heart05 { get; set; }
    public Text sp_txt_FriendsInviteTitle { get; set; }

    public GameObject sp_obj_ScrollUpBtnObj{ get; set; }
    public GameObject sp_obj_ScrollDownBtnObj{ get; set; }
    public GameObject sp_obj_SelectCharacterUI{ get; set; }
    public GameObject sp_obj_CharHolder { get; set; }

    public Image sp_img_EmptyRun3 { get; set; }
    public Image sp_img_EmptyRun2 { get; set; }

    public GameObject sp_obj_TagCharDelete2 { get; set; }
    public GameObject sp_obj_TagCharDelete3 { get; set; }
    public Image sp_img_TagPlusBtnObj2 { get; set; }
    public Image sp_img_TagPlusBtnObj3 { get; set; }

    public GameObject sp_obj_Arrow01 { get; set; }
    public GameObject sp_obj_Arrow02 { get; set; }
    public GameObject sp_obj_Arrow03 { get; set; }

    public Button sp_btn_CashPlusBtn { get; set; }

    public Image sp_img_GuideIcon { get; set; }
    public Image sp_img_EventIcon { get; set; }

    public GameObject sp_obj_LockRealy2 { get; set; }
    public GameObject sp_obj_LockRealy3 { get; set; }

    public Text sp_txt_LockRealyText2 { get; set; }
    public Text sp_txt_LockRealyText3 { get; set; }

    public GameObject sp_obj_ChooseBox02 { get; set; }
    public GameObject sp_obj_ChooseBox03 { get; set; }
    public Image sp_img_Image_LobbyBg { get; set; }
    public Text sp_txt_ChooseText01 { get; set; }
    public Text sp_txt_ChooseText02 { get; set; }

    public Text sp_txt_Reachtext02 { get; set; }
    public Text sp_txt_Reachtext03 { get; set; }

    /// <summary>
    /// Set in `init` so other stages can reach the lobby's shared helpers without a reference.
    /// </summary>
    public static StageLobby instance { get; set; }

    /// <summary>
    /// Cache of effect objects keyed by effect name, filled lazily by
    /// `GetEffect_NeedToCommonEffect_Handler`.
    /// </summary>
    Dictionary<string, GameObject> m_CommonEffect = new Dictionary<string, GameObject>();

    /// <summary>
    /// Maps a `UINotificationMgr.NoticeType` name to the alarm badge object. It is filled once in
    /// `LobbyInit` and handed to the notification handler, which switches the badges.
    /// </summary>
    public Dictionary<string, GameObject> m_NoticeDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// The five heart objects in display order. `StaminaCountAdd` shows heart i only while i is
    /// less than the current stamina.
    /// </summary>
    private List<GameObject> HeartImgList = new List<GameObject>();
    /// <summary>
    /// Pooled list rows for the relay selection UI. `CreateListItem` only grows it, so rows created
    /// earlier are reused.
    /// </summary>
    private ListItemManager<ListItemSetMyCharacter> m_CharacterList = new ListItemManager<ListItemSetMyCharacter>();

    /// <summary>
    /// Returning true in every case. A status-change event name only needs to contain
    /// "changeStatus" to refresh the top bar. "TutorialEnd" runs the startup popup check that
    /// `init` skipped while a tutorial was active.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        if (eventName.Contains("changeStatus"))
        {
            SetUserTopInfo();
        }
        else if (eventName == "TutorialEnd")
        {
            CheckOpenPopup();
        }
        return true;
    }

    public override void init()
    {
        // `instance` has to be assigned before the listener is registered, so that events arriving
        // later can already reach helpers through the static.
        Application.runInBackground = true;
        instance = this;
        CharacterVoice.Init();
        MonoSingleton<ListenerManager>.instance.AddListener(this);

        // The cash "+" button is usable only when payment is enabled and the build is not the
        // `Korea_CultureLand` type.
        sp_btn_CashPlusBtn.interactable = GameDefine.isAbleToPay
                && GameDefine.BuildType != GameDefine.eBuildType.Korea_CultureLand;

        // `LobbyInit` must run first, because it creates the animators and dictionaries that
        // `PlayAnim_RightBtnsScrollDown`, `SetLobbyEventIcon` and the heart display use below.
        LobbyInit();
        SetUserTopInfo();
        // While a tutorial is in progress the popup queue is not armed here. `HandleEvent` arms it
        // when "TutorialEnd" arrives.
        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
        {
            CheckOpenPopup();
        }
        PlayAnim_RightBtnsScrollDown();
        ActiveRightScrollArrowBtn(true);
        SetActiveDeletBtn();

        // Clearing only depth lets whatever was already drawn stay visible behind the lobby
        // camera.
        Camera.main.clearFlags = CameraClearFlags.Depth;
    }

    /// <summary>
    /// Runs every time the lobby becomes the current stage. It resets the tag selection UI and the
    /// character display before asking the server for fresh lobby data.
    /// </summary>
    public override void OnStageActivated()
    {
        SoundMgr.PlayBGM("Lobby");
        // An empty name closes the selection UI without committing a character choice, because
        // `ActiveTagUIMode` only calls `ChoiceCharacter` for a non-empty name.
        ActiveTagUIMode(false, string.Empty);
        ActiveCharacter = false;
        setPosition_displayedCharacterParent_Handler(Vector3.zero);
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
        SetHeartInfo(false);
        sp_txt_EpisordId.text = MonoSingleton<PlayerData>.instance.CurEpisodeID.ToString();
        Input.multiTouchEnabled = false;

        // Everything below depends on player data updated by the server, so it runs only in the
        // success callback.
        MonoSingleton<PlayerDataMgr>.instance.EnterLobby((p, success)=>
            {
                if (success)
                {
                    SetUserTopInfo();

                    // 나온 이후 Notice 재설정
                    if (UINotificationMgr.m_SetNoticeOn_Handler != null)
                    {
                        UINotificationMgr.m_SetNoticeOn_Handler(m_NoticeDic);
                    }

                    // `AnimCheck` becomes true once the candle loop has rescheduled itself.
                    // Checking it prevents a second pair of `Invoke` chains from starting on each
                    // re-entry to the lobby. The snail loop is started alongside the candle loop
                    // and guarded by the same flag.
                    if (AnimCheck == false)
                    {
                        CandleRandomAnimPlay();
                        SnailRandomAnimPlay();
                    }
                    SetHeartInfo(false);
                    // Walks every icon type up to the `Max` sentinel, so a new type added before
                    // `Max` gets refreshed here automatically.
                    for (EventIconType i = EventIconType.Guide; i < EventIconType.Max; ++i)
                    {
                        SetLobbyEventIcon(i);
                    }
                    SetLockRelay(sp_obj_LockRealy2, sp_obj_LockRealy3);
                }
            });

        InGameRootController.SetActiveRoot(false);
    }

    /// <summary>
    /// A lock overlay is shown while the player's level is below that slot's configured limit. For
    /// example, with a limit of 10 and level 8 the lock is on. The "choose" hint appears only when
    /// the slot is unlocked and still empty. Relay index 0 is the second runner and index 1 is the
    /// third.
    /// </summary>
    public void SetLockRelay(GameObject Second, GameObject Third)
    {
        Second.SetActive(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SecondRelayCharacterLevelLimit") > MonoSingleton<PlayerData>.instance.PlayerLevel);
        Third.SetActive(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ThirdRelayCharacterLevelLimit") > MonoSingleton<PlayerData>.instance.PlayerLevel);
        sp_txt_ChooseText01.text = LocalizationMgr.GetMessage(10105);
        sp_txt_ChooseText02.text = LocalizationMgr.GetMessage(10105);
        sp_obj_ChooseBox02.SetActive(Second.activeSelf ? false : CheckRelayCharacterChoice(0) ? false : true);
        sp_obj_ChooseBox03.SetActive(Third.activeSelf ? false : CheckRelayCharacterChoice(1) ? false : true);
    }

    protected override void setVariable()
    {
    }

    public override void loop()
    {
        base.loop();
        // The popup queue is advanced once per stage loop, after the base loop.
        loop_manageToOpenPopup();
    }

    /// <summary>
    /// Ticks the stamina countdown every frame while a refill timer is running. The null check
    /// skips it before the bound Text exists.
    /// </summary>
    void Update()
    {
        if (sp_txt_stamina != null)
        {
            if (SteminaOnCoolTime == true)
            {
                SetHeartInfo(true);
            }
        }
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        // A click blocked by the tutorial is dropped before the base handler and the routing
        // below.
        if (EnsureButtonIsBlockedByTutorial(go)) { return; }

       base.OnBtnClickEvent(go);
        switch(go.name)
        {
            // Most entries first call `OpenUserBevaior`, which closes a guide quest popup, hides
            // the forward UI and reports the stage-open behaviour, and then open the target popup
            // with an empty callback.
            case "Button_Run":
                OpenUserBevaior("StageAdventureRunLobby");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageAdventureRunLobby", null, (str) =>
                {
                });
                break;
            case "Button_Option":
                OpenUserBevaior("StageOption");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageOption", null, (str) =>
                {
                });
                break;
            case "Button_Quest":
                OpenUserBevaior("StageQuest");
                // Quest switches the whole stage instead of opening a popup.
                MonoSingleton<StageMgr>.instance.SetCurStage("StageQuest");
                break;
            case "Button_Character":
                OpenUserBevaior("StageSetCharacter");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageSetCharacter", null, (str) =>
                {
                });
                break;
            case "Button_Item":
                OpenUserBevaior("StageItemInven");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageItemInven", null, (str) =>
                {
                });
                break;
            case "Button_Treasure":
                OpenUserBevaior("StageSetTreasure");
                // The guard avoids reopening the treasure popup when it is already the current
                // popup.
                if (MonoSingleton<StageMgr>.instance.CurPopupName != "StageSetTreasure")
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageSetTreasure", null, (str) =>
                    {
                    });
                }
                break;
            case "Button_Mail":
                OpenUserBevaior("StageMail");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageMail", null, (str) =>
                {
                });
                break;
            case "Button_AddFriend":
                OpenUserBevaior("StageFriend");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageFriend", UTIL.Hash("Type", StageFriend.FriendsItemType.Nomal), (str) =>
                {
                }, false);
                break;
            case "Button_Shop":
                OpenUserBevaior("StageShop");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Draw"), (str) =>
                {
                }, false);
                break;
            // The three currency "+" buttons share one pattern. If the shop is already open, they
            // switch its tab through the static handler. Otherwise they open the shop with the
            // matching "Type" key.
            case "sp_btn_CashPlusBtn":
                OpenUserBevaior("StageShop");
                if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageShop")
                {
                    if (StageShop.m_SetShopUIOn != null)
                    {
                        StageShop.m_SetShopUIOn(StageShop.TabState.Diamond);
                    }
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Diamond"), (str) =>
                    {
                    }, false);
                }
                break;
            case "Button_CoinPlus":
                OpenUserBevaior("StageShop");
                if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageShop")
                {
                    if (StageShop.m_SetShopUIOn != null)
                    {
                        StageShop.m_SetShopUIOn(StageShop.TabState.Gold);
                    }
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Gold"), (str) =>
                    {
                    }, false);
                }
                break;
            case "Button_HeartPlus":
                OpenUserBevaior("StageShop");
                if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageShop")
                {
                    if (StageShop.m_SetShopUIOn != null)
                    {
                        StageShop.m_SetShopUIOn(StageShop.TabState.Heart);
                    }
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Heart"), (str) =>
                    {
                    }, false);
                }
                break;
            case "sp_obj_InviteBtn":
                OpenUserBevaior("StageFriend");
                // The invite type depends on the build: a Facebook invite when `bUseFaceBook` is
                // set, otherwise a KakaoTalk invite.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageFriend", UTIL.Hash("Type", GameDefine.bUseFaceBook ? StageFriend.FriendsItemType.FaceBookInvte : StageFriend.FriendsItemType.KaKaoInvite), (str) =>
                {
                });
                break;
            case "Button_Episode":
                OpenUserBevaior("StageEpisodeMapAdv");
                MonoSingleton<StageMgr>.instance.OpenPopup("StageEpisodeMapAdv", null, (str) =>
                {
                });
                break;
            case "sp_img_GuideIcon":
                if (MonoSingleton<StageMgr>.instance.CurPopupName != "StageGuideQuest")
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageGuideQuest", null, (str) =>
                    {
                    });
                }
                break;
            case "sp_obj_ScrollUpBtnObj":
                {
                    PlayAnim_RightBtnsScrollUP();
                    ActiveRightScrollArrowBtn(false);
                }
                break;
            case "sp_obj_ScrollDownBtnObj":
            case "Image_ScrollUp":
                {
                    PlayAnim_RightBtnsScrollDown();
                    ActiveRightScrollArrowBtn(true);
                }
                break;
            // Opens relay selection for a slot. A plus button for a slot still locked by level
            // returns here without any feedback. `Button_1ndPlus` has no level check.
            case "Button_1ndPlus":
            case "sp_img_TagPlusBtnObj2":
            case "sp_img_TagPlusBtnObj3":
                {
                    int count = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Count;
                    if (MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SecondRelayCharacterLevelLimit") > MonoSingleton<PlayerData>.instance.PlayerLevel && go.name == "sp_img_TagPlusBtnObj2"
                        || MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ThirdRelayCharacterLevelLimit") > MonoSingleton<PlayerData>.instance.PlayerLevel && go.name == "sp_img_TagPlusBtnObj3")
                    {
                        return;
                    }
                    // Selection needs at least two owned characters. With only one, a Yes/No
                    // prompt is shown, and "Yes" opens the character screen.
                    if (count > 1)
                    {
                        ActiveTagUIMode(true, go.name);
                    }
                    else
                    {
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                        UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50078)),
                        (str) =>
                        {
                            if (str == "Yes")
                            {
                                MonoSingleton<StageMgr>.instance.OpenPopup("StageSetCharacter", null, (str2) =>
                                {
                                });
                            }
                        });
                    }
                }
                break;
            case "Button_SelectCharacterClose":
                ActiveTagUIMode(false, go.name);
                break;

            // Delete buttons map to relay list indices: slot 2 is index 0, slot 3 is index 1.
            case "sp_obj_TagCharDelete2":
                DeletTagCharacter(0);
                break;
            case "sp_obj_TagCharDelete3":
                DeletTagCharacter(1);
                break;
            case "selectuiclose":
                if (sp_obj_SelectCharacterUI.activeSelf)
                {
                    ActiveTagUIMode(false, go.name);
                }
                break;
            case "sp_img_EventIcon":
                // The review event web view opens only from player level 3. Below that, a
                // one-button message is shown instead.
                if (MonoSingleton<PlayerData>.instance.PlayerLevel >= 3)
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageWebView", Hash("OpenType", "ReViewEvent"), (_str) =>
                    {
                    });
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                        UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50087)),
                        (str) =>
                        {
                        });
                }
                break;
            // Tapping a locked slot shows the level requirement in the choose box for 2 seconds.
            // The `activeSelf` guard stops repeated taps from queuing extra hide calls while the
            // box is visible.
            case "sp_obj_LockRealy2":
                if (!sp_obj_ChooseBox02.activeSelf)
                {
                    sp_obj_ChooseBox02.SetActive(true);
                    sp_txt_ChooseText01.text = LocalizationMgr.GetMessage(10267, MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SecondRelayCharacterLevelLimit"));
                    // `Invoke` looks the method up by name, so renaming
                    // `AfterClickEventDisableChooseBox02` would silently stop the box from hiding.
                    Invoke("AfterClickEventDisableChooseBox02", 2);
                }
                break;
            case "sp_obj_LockRealy3":
                if (!sp_obj_ChooseBox03.activeSelf)
                {
                    sp_obj_ChooseBox03.SetActive(true);
                    sp_txt_ChooseText02.text = LocalizationMgr.GetMessage(10267, MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ThirdRelayCharacterLevelLimit"));
                    Invoke("AfterClickEventDisableChooseBox03", 2);
                }
                break;
        }
    }

    /// <summary>
    /// Hides the slot 2 choose box two seconds after a lock tap.
    /// </summary>
    private void AfterClickEventDisableChooseBox02()
    {
        if (sp_obj_ChooseBox02.activeSelf)
        {
            sp_obj_ChooseBox02.SetActive(false);
        } 
    }
    private void AfterClickEventDisableChooseBox03()
    {
        if (sp_obj_ChooseBox03.activeSelf)
        {
            sp_obj_ChooseBox03.SetActive(false);
        }
    }
    /// <summary>
    /// If the toast stage is already active, its text is restarted in place instead of opening a
    /// second toast popup.
    /// </summary>
    private void OpenToastMessage(string ToastText, Vector3 ToastPos)
    {
        if (MonoSingleton<StageMgr>.instance.GetStageObj("StageToast").activeSelf)
        {
            StageToast ToastScript = MonoSingleton<StageMgr>.instance.GetStageObj("StageToast").GetComponent<StageToast>();
            ToastScript.RestartToast(ToastText);
        }
        else
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageToast", UTIL.Hash("TextInfo", ToastText, "LocalPosition", ToastPos), (str2) =>
            {
            });
        }
    }

    public List<string> GetReVeiwURL()
    {
        return ReViewEventWebViewURL;
    }

    /// <summary>
    /// Called before any lobby navigation. It closes an open guide quest popup, hides the forward
    /// UI unless the character screen is being opened, and reports a `StageOpen` behaviour (count
    /// 1) with the stage name for quest tracking.
    /// </summary>
    private void OpenUserBevaior(string name)
    {
        if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageGuideQuest")
        {
            MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
        }
        if (name != "StageSetCharacter" && m_FowardUI != null)
        {
            m_FowardUI.SetActive(false);
        }
        MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.StageOpen, 1, 0, name, true);
    }

    /// <summary>
    /// Empties the relay slot and commits at once. `DeleteCharacter` is passed as true because an
    /// emptied (null) slot never counts as a change inside `ChoiceCharacter`, so without it the
    /// removal would never be sent.
    /// </summary>
    private void DeletTagCharacter(int index)
    {
        MonoSingleton<PlayerData>.instance.m_RelayCharacterList[index] = null;
        ChangeTagCharacter = true;
        ChoiceCharacter(MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(Active_CharacterController.GetCharacterIndex()), -1, true);
    }

    public bool popupopenBtnClick = false;
    /// <summary>
    /// Opens or closes the relay selection UI. On open, it first hides all three slot arrows and
    /// then shows only the one for the clicked slot. On close with a non-empty name, it commits the
    /// current choice through `ChoiceCharacter`.
    /// </summary>
    private void ActiveTagUIMode(bool IsOn, string name)
    {
        sp_obj_Arrow01.SetActive(false);
        sp_obj_Arrow02.SetActive(false);
        sp_obj_Arrow03.SetActive(false);
        if (IsOn)
        {
            // The snapshot is taken only on the first opening. Switching between slots while the
            // UI is open keeps the original state to compare against.
            if (IsOnTagUiMode == false)
            {
                for (int i = 0; i < MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Count; ++i)
                {
                    var item = MonoSingleton<PlayerData>.instance.m_RelayCharacterList[i];
                    if (OldChoiceCharacterIDs.Count <= i)
                    {
                        OldChoiceCharacterIDs.Add(0);
                    }
                    if (item != null)
                    {
                        OldChoiceCharacterIDs[i] = item.ItemId;
                    }
                    else
                    {
                        OldChoiceCharacterIDs[i] = 0;
                    }
                }
                // With two relay slots the snapshot becomes [relay0 id, relay1 id, main character
                // id], and empty slots are stored as 0. Index 2 is what `ChoiceCharacter` compares
                // with the chosen main character.
                if (OldChoiceCharacterIDs.Count < 3)
                {
                    OldChoiceCharacterIDs.Add(Active_CharacterController.GetCharacterIndex());
                }
                else
                {
                    OldChoiceCharacterIDs[2] = Active_CharacterController.GetCharacterIndex();
                }
            }
            switch (name)
            {
                case "Button_1ndPlus":
                    {
                        m_NowSelectTagCharacter = SelectTagCharacter.Runner1;
                        sp_obj_Arrow01.SetActive(IsOn);
                    }
                    break;
                case "sp_img_TagPlusBtnObj2":
                    {
                        m_NowSelectTagCharacter = SelectTagCharacter.Runner2;
                        sp_obj_Arrow02.SetActive(IsOn);
                    }
                    break;
                case "sp_img_TagPlusBtnObj3":
                    {
                        m_NowSelectTagCharacter = SelectTagCharacter.Runner3;
                        sp_obj_Arrow03.SetActive(IsOn);
                    }
                    break;
            }
            CreateListItem();
            PlayAnim_TagUiModeOn();
            sp_obj_SelectCharacterUI.SetActive(IsOn);
        }
        else
        {
            sp_obj_SelectCharacterUI.SetActive(IsOn);
            PlayAnim_TagUiModeOff();
            if (name != string.Empty)
            {
                ChoiceCharacter(MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(Active_CharacterController.GetCharacterIndex()), -1, false);
            }
        }
        // Closing after a commit is handled again by `ChoiceCharacter`, which clears
        // `IsOnTagUiMode` itself.
        IsOnTagUiMode = IsOn;
        if (UINotificationMgr.m_SetNoticeOn_Handler != null)
        {
            UINotificationMgr.m_SetNoticeOn_Handler(m_NoticeDic);
        }
        if (IsOn) SetActiveDeletBtn();
    }

    /// <summary>
    /// Sends the main character (`item`) together with the relay slots to the server, unless
    /// nothing differs from the snapshot taken when tag mode opened. `index` selects which toast is
    /// shown after success. For -1 or any value other than 0–2 the toast text stays empty.
    /// </summary>
    public void ChoiceCharacter(PlayerData.UserCharacterItem item, int index = -1, bool DeleteCharacter = false)
    {
        string send_str = string.Empty;
        var lists = MonoSingleton<PlayerData>.instance.m_RelayCharacterList;
        // `count` starts at 1 for the main runner and adds one per filled relay slot. For example,
        // relays [101, empty] give a `send_str` of "101,0" and a `count` of 2, which is reported
        // as the behaviour value.
        int count = 1;
        // With no snapshot there is nothing to compare against, so the choice is always sent.
        bool IsCheckValue = OldChoiceCharacterIDs.Count <= 0 ? true : false;
        for (int i = 0; i < lists.Count; ++i)
        {
            if (lists[i] != null)
            {
                send_str += lists[i].ItemId.ToString();
                ++count;
            }
            else
            {
                send_str += "0";
            }
            if (i < lists.Count - 1)
            {
                send_str += ",";
            }
            // Only a filled slot whose id differs from the snapshot counts as a change. Emptying a
            // slot does not, which is why `DeleteCharacter` exists.
            if (lists[i] != null && OldChoiceCharacterIDs.Count > i && OldChoiceCharacterIDs[i] != lists[i].ItemId)
            {
                IsCheckValue = true;
            }
        }
        if (OldChoiceCharacterIDs.Count > 2 && OldChoiceCharacterIDs[2] != item.ItemId && IsCheckValue == false)
        {
            IsCheckValue = true;
        }
        // Unchanged selection: the UI state is reset locally and no request is made.
        if (IsCheckValue == false && DeleteCharacter == false)
        {
            IsOnTagUiMode = false;
            SetActiveDeletBtn();
            OldChoiceCharacterIDs.Clear();
            return;
        }

        // An empty relay list would give an empty string, so "0" is sent instead.
        if (send_str == string.Empty)
        {
            send_str = "0";
        }

        MonoSingleton<PlayerDataMgr>.instance.ChoiceCharacter(item, send_str, (p, success) =>
        {
            if (success)
            {
                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.SelectCharacter, count, 0, string.Empty, true);
                GAHelper.GALogEvent(GAHelper.GAEventCategory.Character, "Select", string.Empty, item.ItemId);
                SetActiveDeletBtn();
                OldChoiceCharacterIDs.Clear();
                // The character screen is refreshed with a toast only while it (or a toast over
                // it) is the current popup. Otherwise only its stored character index is synced.
                if (StageSetCharacter.Instance != null)
                {
                    if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageSetCharacter" || MonoSingleton<StageMgr>.instance.CurPopupName == "StageToast")
                    {
                        StageSetCharacter.Instance.RefreshScrollItem_Char();
                        StageSetCharacter.Instance.ActiveRunnerUI();
                        string message = string.Empty;
                        switch (index)
                        {
                            case 0:
                                {
                                    message = LocalizationMgr.GetMessage(50084);
                                } break;
                            case 1:
                                {
                                    message = LocalizationMgr.GetMessage(50085);
                                } break;
                            case 2:
                                {
                                    message = LocalizationMgr.GetMessage(50086);
                                } break;
                        }
                        OpenToastMessage(message, new Vector3(-2.9f, 65.5f, 0f));
                    }
                    else
                    {
                        StageSetCharacter.Instance.characterIndex = MonoSingleton<PlayerData>.instance.GetCurCharacterID();
                    }
                }
                IsOnTagUiMode = false;
            }
        });
    }

    /// <summary>
    /// Exactly one of the two scroll arrows is visible: up when `IsOn`, down otherwise.
    /// </summary>
    private void ActiveRightScrollArrowBtn(bool IsOn)
    {
        sp_obj_ScrollUpBtnObj.SetActive(IsOn);
        sp_obj_ScrollDownBtnObj.SetActive(!IsOn);
    }

    public override void OnSelect(GameObject go, BaseEventData data)
    {
        CLog.LogError("OnSelect / " + data);
    }

    public override void OnPointerClick(GameObject go, BaseEventData data)
    {
        PointerEventData ped = data as PointerEventData;
        CLog.LogError("OnPointerClick / " + ped);
    }

    public void SetNewMailCount(int mailcount, int GachaCount)
    {
    }

    /// <summary>
    /// Returns one shared instance per effect name. The object is created inactive under
    /// `commoneffectParent` on first request, and `pos` and `scale` apply only to that first
    /// creation. Later calls ignore them.
    /// </summary>
    public GameObject GetEffect_NeedToCommonEffect_Handler(string effectname, Vector3 pos, Vector3 scale)
    {
        if (m_CommonEffect.ContainsKey(effectname))
        {
            return m_CommonEffect[effectname];
        }
        else
        {
            GameObject effectObj = Instantiate(MonoSingleton<ObjectMgr>.instance.GetObject(effectname), pos, Quaternion.identity) as GameObject;
            effectObj.transform.localScale = scale;
            effectObj.SetParent(commoneffectParent);
            effectObj.SetActive(false);
            m_CommonEffect.Add(effectname, effectObj);

            return m_CommonEffect[effectname];
        }
    }

    /// <summary>
    /// A zero scale means "use the item's collider size". The size is scaled by 0.01 on all axes,
    /// so a `ColliderSize` of 150 gives a scale of 1.5.
    /// </summary>
    public void setScale_DisplayedCharacter_Handler(int Itemid, Vector3 scale)
    {
        if (scale == Vector3.zero)
        {
            float col = 0.01f * MonoSingleton<ItemTableMgr>.instance.GetItemData(Itemid).ColliderSize;
            MonoSingleton<PlayerData>.instance.GetdicDisplayedCharacter()[Itemid].transform.localScale = new Vector3(col, col, col);
        }
        else
        {
            MonoSingleton<PlayerData>.instance.GetdicDisplayedCharacter()[Itemid].transform.localScale = scale;
        }
    }

    /// <summary>
    /// The parent is found by name once and cached. If it does not exist yet, the call does nothing
    /// and the lookup is retried on the next call.
    /// </summary>
    public void setPosition_displayedCharacterParent_Handler(Vector3 pos)
    {
        if (displayedCharacterParent == null)
        {
            displayedCharacterParent = GameObject.Find("CharacterParent");
        }
        if (displayedCharacterParent != null)
        {
            displayedCharacterParent.transform.localPosition = pos;
        }
    }

    public void FowardUIOn(bool IsOn)
    {
        m_FowardUI.SetActive(IsOn);
    }

    /// <summary>
    /// Sets the frame sprite, and optionally the name colour and outline, from string config keys:
    /// grade 0 common, 1 rare, 2 unique, 3 epic. Any other grade leaves the frame and text
    /// unchanged.
    /// </summary>
    public void SetIcon_ItemIconColorSet_Handler(int Grade, Image frame, Text iconname = null)
    {
        switch (Grade)
        {
            case 0:
                {
                    frame.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureFrameCommon"));
                    if (iconname != null)
                    {
                        TextColor(MonoSingleton <StringConfigTableMgr>.instance.GetStringConfigData("TreasureTextColorCommon"), iconname, iconname.gameObject.GetComponents<Outline>(), MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureOutLineColorCommon"));
                    }
                }
                break;
            case 3:
                {
                    frame.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureFrameEpic"));
                    if (iconname != null)
                    {
                        TextColor(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureTextColorEpic"), iconname, iconname.gameObject.GetComponents<Outline>(), MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureOutLineColorEpic"));
                    }
                }
                break;
            case 1:
                {
                    frame.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureFrameRare"));
                    if (iconname != null)
                    {
                        TextColor(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureTextColorRare"), iconname, iconname.gameObject.GetComponents<Outline>(), MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureOutLineColorRare"));
                    }
                }
                break;
            case 2:
                {
                    frame.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureFrameUnique"));
                    if (iconname != null)
                    {
                        TextColor(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureTextColorUnique"), iconname, iconname.gameObject.GetComponents<Outline>(), MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureOutLineColorUnique"));
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Builds an item ability description by formatting `AbilitySkillDescription` with exactly nine
    /// arguments. If the description is null, a fixed message string is returned instead.
    /// </summary>
    public string SetDescription_Item_Handler(ItemAbilityInfo abilityinfo, int TriggerConditionValue1, int TriggerConditionValue2, int value1, int value2, float mincooltime, float maxcooltime, int UseAblePercent, int AvailableNumber, float EffectiveTime)
    {
        string allInfo = string.Empty;
        if (abilityinfo.AbilitySkillDescription == null)
        {
            return "독스에 정보 없습니다.";
        }
        float name = 1f;
        // A `UseAblePercent` of 1 acts as a flag: `value2` is scaled by 0.01 and the percent slot
        // itself becomes 0.
        if (UseAblePercent == 1)
        {
            name = 0.01f;
            UseAblePercent = 0;
        }
        var total = new float[] { TriggerConditionValue1, TriggerConditionValue2, value1, value2 * name, mincooltime * 0.01f, maxcooltime * 0.01f, UseAblePercent, AvailableNumber, EffectiveTime };
        var iteminfodata = MonoSingleton<ItemTableMgr>.instance.GetItemData(abilityinfo.ItemId);
        // Treasures use a different argument order: the percent and count come before the two
        // cooldowns. The cooldowns are scaled by 0.01 in both layouts.
        if (iteminfodata.ItemType == ItemTableMgr.ItemInfo_ItemType.Treasure)
        {
            total = new float[] { TriggerConditionValue1, TriggerConditionValue2, value1, value2 * name, UseAblePercent, AvailableNumber, mincooltime * 0.01f, maxcooltime * 0.01f, EffectiveTime };
        }
        var inputvalueArray = new ArrayList();
        for (int i = 0; i < total.Length; ++i)
        {
            // Zero values are skipped except at position 4, and position 2 is shown as an item
            // name when it is a valid item id. A zero at position 5 removes the last value added.
            // Example (non-treasure): total [5,0,0,0.3,5,0,0,0,0] gives [5,0.3] after the loop.
            // Padding then appends total[2..8], so the final arguments are
            // [5,0.3,0,0.3,5,0,0,0,0].
            if (total[i] != 0 || i == 4)
            {
                if (i == 2)
                {
                    var dat = MonoSingleton<ItemTableMgr>.instance.GetItemData((int)total[i]);
                    if (dat == null)
                    {
                        inputvalueArray.Add(total[i]);
                    }
                    else
                    {
                        inputvalueArray.Add(dat.Name);
                    }
                }
                else
                {
                    inputvalueArray.Add(total[i]);
                }
            }
            else if (total[i] == 0 && i == 5)
            {
                inputvalueArray.RemoveAt(inputvalueArray.Count - 1);
            }
        }
        // Pads to nine entries so that all nine format arguments below exist. Padding starts at
        // `total[Count]`, not at the skipped positions.
        for (int i = inputvalueArray.Count; i < total.Length; ++i)
        {
            inputvalueArray.Add(total[i]);
        }

        allInfo = string.Format(abilityinfo.AbilitySkillDescription, inputvalueArray[0], inputvalueArray[1], inputvalueArray[2], inputvalueArray[3], inputvalueArray[4], inputvalueArray[5], inputvalueArray[6], inputvalueArray[7], inputvalueArray[8]);
        return allInfo;
    }

    /// <summary>
    /// Each collect method becomes one line prefixed with `plusstr`. An empty method list returns
    /// an empty string.
    /// </summary>
    public string GetCollectMethod_Item_Handler(ItemInfo info, string plusstr)
    {
        string TmpMethod = string.Empty;
        for (int i = 0; i < info.CollectMethod.Count; ++i)
        {
            TmpMethod += plusstr + info.CollectMethod[i] + "\n";
        }
        return TmpMethod;
    }

    /// <summary>
    /// One-time setup called from `init`. It registers alarm badges and event icons, creates the
    /// character controller and the effect parent, caches the animators, and fills the fixed
    /// labels. Calling it twice would throw on the duplicate dictionary keys.
    /// </summary>
    private void LobbyInit()
    {
        m_NoticeDic.Add(UINotificationMgr.NoticeType.CharacterNotice.ToString(), sp_obj_CharacterAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.FriendsNotice.ToString(), sp_obj_FriendsAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.ItemNotice.ToString(), sp_obj_ItemAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.MailNotice.ToString(), sp_obj_MailAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.QuastNotice.ToString(), sp_obj_QuestAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.ShopNotice.ToString(), sp_obj_ShopAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.TreasureNotice.ToString(), sp_obj_TreasureAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.ButtonBoxNotice.ToString(), sp_obj_RightAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.GuideNotice.ToString(), sp_obj_GuideAlarm);
        m_NoticeDic.Add(UINotificationMgr.NoticeType.GuideOnNotice.ToString(), sp_obj_GuideOn);
        m_EventIcon.Add(EventIconType.Guide, sp_img_GuideIcon);
        m_EventIcon.Add(EventIconType.Review, sp_img_EventIcon);

        HeartImgList.Add(sp_obj_Heart01);
        HeartImgList.Add(sp_obj_Heart02);
        HeartImgList.Add(sp_obj_Heart03);
        HeartImgList.Add(sp_obj_Heart04);
        HeartImgList.Add(sp_obj_Heart05);

        // The controller object is created only when none exists in the scene, so re-entering the
        // lobby does not create duplicates.
        if (GameObject.Find("Active_CharacterController") == null)
        {
            GameObject go = new GameObject("Active_CharacterController");
            go.AddComponent<Active_CharacterController>();
        }
        commoneffectParent = new GameObject("CommonEffect");

        // The forward UI is taken from a separate canvas by hierarchy name and then moved to a
        // fixed local position.
        m_FowardUI = GameObject.Find("d10_SubUIPopupCanvas").transform.FindChild("SubUICharacterBuyingLimit").gameObject;
        m_FowardUI.transform.localPosition = new Vector3(288, 616, 0);

        sp_obj_InviteBtn.SetActive(GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao || GameDefine.bUseFaceBook);
        sp_txt_FriendsInviteTitle.text = LocalizationMgr.GetMessage(10103);

        BottomButtonGroup = sp_obj_ButtonList.GetComponent<GridLayoutGroup>();
        SnailAnim = sp_obj_Snail.GetComponent<Animator>();
        CandleAnim = sp_obj_Candle.GetComponent<Animator>();
        RightBtnAnim = sp_obj_RightObj.GetComponent<Animator>();
        TagUIModeAnim = sp_obj_TagUIMode.GetComponent<Animator>();
        sp_txt_LockRealyText2.text = LocalizationMgr.GetMessage(10268);
        sp_txt_LockRealyText3.text = LocalizationMgr.GetMessage(10268);
        sp_txt_ChooseText01.text = LocalizationMgr.GetMessage(10105);
        sp_txt_ChooseText02.text = LocalizationMgr.GetMessage(10105);
        sp_txt_Reachtext02.text = LocalizationMgr.GetMessage(10264,
            MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SecondRelayCharacterLevelLimit"));
        sp_txt_Reachtext03.text = LocalizationMgr.GetMessage(10264,
            MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ThirdRelayCharacterLevelLimit"));
    }

    /// <summary>
    /// Refreshes the top bar from `PlayerData`. Currency uses thousands grouping, so 1234567 shows
    /// as "1,234,567" with a comma-separated culture.
    /// </summary>
    public void SetUserTopInfo()
    {
        sp_txt_cash.text = string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.Cash);
        sp_txt_coin.text = string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.Coin);
        sp_txt_playerlevel.text = LocalizationMgr.GetMessage(10100, MonoSingleton<PlayerData>.instance.PlayerLevel);
        sp_txt_EpisordId.text = MonoSingleton<PlayerData>.instance.CurEpisodeID.ToString();
        // The gauge compares current experience with the requirement of the next level. At max
        // level there is no next-level row, and the gauge and percent keep their previous values.
        PlayerLevelUpInfo levelInfo = MonoSingleton<PlayerLevelUpInfoTableMgr>.instance.GetPlayerLevelInfoFromLevel(MonoSingleton<PlayerData>.instance.PlayerLevel + 1);
        if (levelInfo != null)
        {
            sp_img_Gage.fillAmount = (float)(MonoSingleton<PlayerData>.instance.PlayerExp) / (float)levelInfo.NeedExp;
            // The percent is truncated to one decimal. A fill of 0.12345 gives Floor(123.45) =
            // 123, divided by 10 = "12.3 %".
            sp_txt_ExpPersent.text = (Mathf.Floor((sp_img_Gage.fillAmount * 1000.0f)) / 10.0f).ToString() + " %";
        }
    }

    /// <summary>
    /// With `UpdateRefresh` false it redraws the hearts and restarts the timer. With true, called
    /// from `Update`, it ticks the countdown and adds one stamina when the timer expires.
    /// </summary>
    public void SetHeartInfo(bool UpdateRefresh)
    {
        if (UpdateRefresh)
        {
            if (SteminaOnCoolTime == true)
            {
                TimeSpan dt = SteminaTotalTime - DateTime.Now;
                // Shows minutes and zero-padded seconds, for example "4 : 07" for 4 minutes 7
                // seconds left.
                sp_txt_stamina.text = string.Format("{0} : {1}", dt.Minutes, string.Format("{0:00}", dt.Seconds));

                // `OldTime` records the remaining seconds at the first tick after a reset.
                // `StaminaCountAdd` sets it back to 0.
                if (OldTime == 0)
                {
                    OldTime += dt.TotalSeconds;
                }

                if (MonoSingleton<PlayerData>.instance.Stamina >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RechargeableMaxStamina"))
                {
                    StaminaCountAdd(sp_txt_stamina, HeartImgList);
                }
                else if (dt.TotalSeconds <= 0)
                {
                    SteminaOnCoolTime = false;
                    MonoSingleton<PlayerData>.instance.m_StaminaTime = DateTime.Now;
                    MonoSingleton<PlayerData>.instance.Stamina += 1;
                    StaminaCountAdd(sp_txt_stamina, HeartImgList);
                }
            }
        }
        else
        {
            StaminaCountAdd(sp_txt_stamina, HeartImgList);
        }
    }

    /// <summary>
    /// Shows one heart per stamina point. At or above the rechargeable maximum, the timer stops and
    /// the label shows the full text, or " + n" for stamina above the maximum (for example " + 2"
    /// with 7 stamina against a maximum of 5). Below the maximum it arms a countdown ending
    /// `StaminaChargingTime` minutes after `m_StaminaTime`.
    /// </summary>
    private void StaminaCountAdd(Text txt, List<GameObject> HeartList)
    {
        for (int i = 0; i < HeartList.Count; ++i)
        {
            HeartList[i].SetActive(i < MonoSingleton<PlayerData>.instance.Stamina ? true : false);
        }
        if (MonoSingleton<PlayerData>.instance.Stamina >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RechargeableMaxStamina"))
        {
            SteminaOnCoolTime = false;
            int virtualStamina = MonoSingleton<PlayerData>.instance.Stamina - MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RechargeableMaxStamina");
            txt.text = LocalizationMgr.GetMessage(10101);
            if (virtualStamina > 0)
            {
                txt.text = " + " + virtualStamina.ToString();
            }
            OldTime = 0;
        }
        else
        {
            // In offline mode the refill time is recalculated locally before the countdown end is
            // derived.
            if (MonoSingleton<PlayerDataMgr>.instance.OnlineMode == false)
            {
                OldTime = 0;
                MonoSingleton<PlayerData>.instance.checkStaminaRefillTime();
            }

            double timeofStamina = MonoSingleton<PlayerData>.instance.m_StaminaTimeSeconds - OldTime;
            SteminaTotalTime = MonoSingleton<PlayerData>.instance.m_StaminaTime.AddSeconds(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("StaminaChargingTime") * 60);
            SteminaOnCoolTime = true;
        }
    }

    /// <summary>
    /// Returns true when `PlayerValue` covers `Value`. Otherwise it asks the player and returns
    /// false at once. "Yes" closes all popups and opens the shop on the Heart tab, so callers
    /// should abort the start when this returns false.
    /// </summary>
    public bool NoticeLackWhenGameStartByOpenPopup(int PlayerValue, int Value)
    {
        if (PlayerValue < Value)
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, LocalizationMgr.GetMessage(50019))),
                (str) =>
                {
                    if (str == "Yes")
                    {
                        MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Heart"), (str3) =>
                    {
                    });
                    }
                });
            return false;
        }
        return true;
    }

    /// <summary>
    /// Parses the colour strings into bytes and applies them as RGBA. A result shorter than four
    /// bytes only logs an error. The outlines are recoloured only when a non-empty `outlinecolor`
    /// is given.
    /// </summary>
    public void TextColor(string color, Text iconname, Outline[] outline = null, string outlinecolor = "")
    {
        byte[] colorResult = color.ConvertToByteList();
        byte[] outlinecolorResult = null;
        if (outlinecolor != string.Empty)
        {
            outlinecolorResult = outlinecolor.ConvertToByteList();
        }

        if (colorResult.Length > 3)
        {
            Color32 teststr2 = new Color32(colorResult[0], colorResult[1], colorResult[2], colorResult[3]);
            iconname.color = teststr2;
            if (outlinecolorResult != null)
            {
                Color32 outlinestr = new Color32(outlinecolorResult[0], outlinecolorResult[1], outlinecolorResult[2], outlinecolorResult[3]);
                for (int i = 0; i < outline.Length; ++i)
                {
                    outline[i].effectColor = outlinestr;
                }
            }
        }
        else
        {
            CLog.LogError("TreasureDatail.cs 105 TextColor");
        }
    }

    /// <summary>
    /// Opens the notice popups one after another. The next one opens only when the current one
    /// closes with "No". After the last one, or at once for an empty list, the matching queue step
    /// is set to `Closed`. Example: with two notices, "No", "No" reaches count 2 and closes the
    /// step. Popup names other than the two handled leave every step unchanged.
    /// </summary>
    public void OpenImgUrl<T>(int count, List<T> notice, string PopupName)
    {
        if (count < notice.Count)
        {
            MonoSingleton<StageMgr>.instance.OpenPopup(PopupName, UTIL.Hash("Data", notice[count]), (_str) =>
            {
                if (_str == "No")
                {
                    ++count;
                    OpenImgUrl(count, notice, PopupName);
                }
            }, false);
        }
        else
        {
            switch (PopupName)
            {
                case "StageImgNotice":
                    {
                        popupStep_StageImageNotice = enumOpenPopupStep.Closed;
                    }
                    break;
                case "StageBM":
                    {
                        popupStep_StageEventBM = enumOpenPopupStep.Closed;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Word-wraps `str` into `text` by measured width. It appends to whatever `text` already holds,
    /// breaks after the line exceeds the `size` limit, and indents each new line with
    /// `SetTextEmpty`. Characters from '&lt;' through '&gt;' are not appended, so markup tags are
    /// dropped. It returns every line plus a trailing newline and leaves the last line in `text`.
    /// </summary>
    public string GetSortStringInfo(Text text, string str, SortStringTextSize size)
    {
        string resultstr = string.Empty;
        string TmpString = string.Empty;
        bool IsCheck = false;
        string SkipString = string.Empty;
        float SkipValue = text.fontSize + 14;
        for (int i = 0; i < str.Length; ++i)
        {
            // The width check runs before the next character is appended, so a line can end one
            // character past the limit.
            if (text.preferredWidth > (int)size)
            {
                text.text += "\n";
                resultstr += text.text;
                text.text = SetTextEmpty(size);
            }
            if (str[i].ToString() == "<")
            {
                IsCheck = true;
            }
            if (IsCheck)
            {
                SkipString += str[i];
            }
            else
            {
                text.text += str[i];

            }
            if (str[i].ToString() == ">")
            {
                IsCheck = false;
                SkipString = string.Empty;
            }
        }
        resultstr += text.text;
        return resultstr + "\n";
    }

    /// <summary>
    /// Returns 1 for the main runner, 2 plus the slot index for a relay runner, and 0 if the
    /// character is not owned or not selected. Example: relays [empty, X] give 3 for X. In tag mode
    /// the main runner is the one shown by the controller rather than the saved current character.
    /// </summary>
    public int GetRunnernumber(int itemid)
    {
        int value = 0;
        var list = MonoSingleton<PlayerData>.instance.m_RelayCharacterList;
        var useritem = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(item => item.ItemId == itemid);
        int curid = IsOnTagUiMode ? Active_CharacterController.GetCharacterIndex() : MonoSingleton<PlayerData>.instance.GetCharacterID(MonoSingleton<PlayerData>.instance.m_CurCharacterUID);
        if (useritem == null)
        {
            return 0;
        }
        if (useritem.ItemId == curid)
        {
            value = 1;
        }
        else if (list.Find(item => item != null && item.ItemId == useritem.ItemId) != null)
        {
            value = 2;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] != null && useritem.ItemId == list[i].ItemId)
                {
                    break;
                }
                ++value;
            }
        }
        return value;
    }

    /// <summary>
    /// Maps runner numbers 1–3 to their labels. Any other number, including 0, gives an empty
    /// string.
    /// </summary>
    public string RunnerText(int itemid)
    {
        int value = 0;
        value = GetRunnernumber(itemid);
        string Text = string.Empty;
        if (value != 0)
        {
            switch (value)
            {
                case 1:
                    {
                        Text = LocalizationMgr.GetMessage(10258);
                    }
                    break;
                case 2:
                    {
                        Text = LocalizationMgr.GetMessage(10259);
                    }
                    break;
                case 3:
                    {
                        Text = LocalizationMgr.GetMessage(10260);
                    }
                    break;
            }
        }
        return Text;
    }

    /// <summary>
    /// Returns the indent for a wrapped line, chosen per width limit: 4 spaces for slot and evolve,
    /// 3 for enhance, 6 for select, and 5 for the rest.
    /// </summary>
    public string SetTextEmpty(SortStringTextSize size)
    {
        string resultstr = string.Empty;
        switch (size)
        {
            case SortStringTextSize.TresureSlot:
            case SortStringTextSize.TreasureEvolve:
                {
                    resultstr = "    ";
                }
                break;
            case SortStringTextSize.TreasureEnhance:
                {
                    resultstr = "   ";
                }
                break;
            case SortStringTextSize.TreasureSelect:
                {
                    resultstr = "      ";
                }
                break;
            default:
                {
                    resultstr = "     ";
                }
                break;
        }
        return resultstr;
    }
    /// <summary>
    /// Shows or hides one lobby event icon. Types without a registered image are ignored.
    /// </summary>
    public void SetLobbyEventIcon(EventIconType type)
    {
        if (m_EventIcon.ContainsKey(type))
        {
            bool bIsActive = false;
            string sprite_path = string.Empty;
            switch (type)
            {
                case EventIconType.Guide:
                    {
                        // The guide icon is hidden during a tutorial. Otherwise it is shown when
                        // any open guide quest has no user record or has its reward not yet taken.
                        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null)
                        {
                            var List = MonoSingleton<PlayerData>.instance.GetUserQuestListByType(PlayerData.QuestType.Guide);
                            var m_QuestList = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Guide);
                            for (int i = 0; i < m_QuestList.Count; ++i)
                            {
                                bool IsOpen = MonoSingleton<PlayerData>.instance.CheckOpenLimit(m_QuestList[i].Id);
                                var item = List.Find(quest => quest.QuestId == m_QuestList[i].Id);
                                if (m_QuestList[i].LobbyIcon != null)
                                {
                                    // The sprite comes from the last quest with a lobby icon
                                    // scanned before the loop stops, not necessarily from the
                                    // quest that activated the icon.
                                    sprite_path = m_QuestList[i].LobbyIcon;
                                }
                                if (IsOpen)
                                {                        
                                    if (item == null || item.IsTakeReward != 1)
                                    {
                                        bIsActive = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case EventIconType.Review:
                    {
                        var eventquest = MonoSingleton<PlayerData>.instance.GetEventQuestList();

                        QuestInfo EventInfo = MonoSingleton<PlayerData>.instance.GetEventQuestInfo(QuestTableMgr.Quest_Type.Event);
                        // The review icon is shown while the current event quest is uncleared and
                        // has a matching entry. That entry's link becomes the single item of
                        // `ReViewEventWebViewURL`. The list is cleared on every pass, so with no
                        // match it ends empty.
                        if (EventInfo != null)
                        {
                            bool Clear = MonoSingleton<PlayerData>.instance.IsClearQuest(EventInfo.Id);
                            if (!Clear)
                            {
                                foreach (var item in eventquest)
                                {
                                    ReViewEventWebViewURL.Clear();
                                    if (EventInfo.Id == item.Value.QuestId)
                                    {
                                        bIsActive = true;
                                        ReViewEventWebViewURL.Add(item.Value.LinkURL);
                                        break;
                                    }
                                }
                            }
                            NowEventQuestId = EventInfo.Id;
                        }
                    }
                    break;
            }


            if (!string.IsNullOrEmpty(sprite_path))
            {
                m_EventIcon[type].sprite = MonoSingleton<DataMgr>.instance.GetSprite(sprite_path);
            }
            m_EventIcon[type].gameObject.SetActive(bIsActive);
        }
    }

    /// <summary>
    /// Sorts the owned characters ascending by grade, then enhance level, then item id, and binds
    /// them to pooled rows. Rows are added only when the pool is smaller than the list.
    /// </summary>
    public void CreateListItem()
    {
        var lists = MonoSingleton<PlayerData>.instance.GetUserCharacterList();
        lists.Sort(
            (PlayerData.UserCharacterItem x, PlayerData.UserCharacterItem y) =>
            {
                var info1 = MonoSingleton<ItemTableMgr>.instance.GetItemData(x.ItemId);
                var info2 = MonoSingleton<ItemTableMgr>.instance.GetItemData(y.ItemId);
                int[] temp1 = new int[3] { info1.Grade, x.EnhanceLevel, x.ItemId };
                int[] temp2 = new int[3] { info2.Grade, y.EnhanceLevel, y.ItemId };
                for (int i = 0; i < temp1.Length; ++i)
                {
                    if (temp1[i] < temp2[i]) { return -1; }
                    else if (temp1[i] > temp2[i]) { return 1; }
                }
                return 0;
            });
        for (int i = 0; i < lists.Count; ++i)
        {
            if (m_CharacterList.GetList().Count <= i)
            {
                m_CharacterList.Add(sp_obj_CharHolder, "ListItemSetMyCharacter");
            }
            m_CharacterList.GetList()[i].SetCharIndex(lists[i].ItemId);
            m_CharacterList.GetList()[i].SetHasCharacter(true);
            if (m_CharacterList.GetList()[i].sp_img_CharIcon != null)
            {
                m_CharacterList.GetList()[i].SelectCharacter();
            }
        }
        SetActiveDeletBtn();
    }

    /// <summary>
    /// Delete buttons appear only for filled slots and only while the selection UI is closed. The
    /// empty-slot images and plus buttons turn fully transparent when their slot is filled. The
    /// choose hint shows only for an unlocked, empty slot.
    /// </summary>
    private void SetActiveDeletBtn()
    {
        sp_obj_TagCharDelete2.SetActive(!sp_obj_SelectCharacterUI.activeSelf ? CheckRelayCharacterChoice(0) : false);
        sp_obj_TagCharDelete3.SetActive(!sp_obj_SelectCharacterUI.activeSelf ? CheckRelayCharacterChoice(1) : false);
        sp_img_EmptyRun2.color = new Color(sp_img_EmptyRun2.color.r
            , sp_img_EmptyRun2.color.g
            , sp_img_EmptyRun2.color.b
            , CheckRelayCharacterChoice(0) ? 0 : 1);
        sp_img_EmptyRun3.color = new Color(sp_img_EmptyRun2.color.r
            , sp_img_EmptyRun2.color.g
            , sp_img_EmptyRun2.color.b
            , CheckRelayCharacterChoice(1) ? 0 : 1);
        sp_img_TagPlusBtnObj2.color = new Color(sp_img_TagPlusBtnObj2.color.r
            , sp_img_TagPlusBtnObj2.color.g
            , sp_img_TagPlusBtnObj2.color.b
            , CheckRelayCharacterChoice(0) ? 0 : 1);
        sp_img_TagPlusBtnObj3.color = new Color(sp_img_TagPlusBtnObj3.color.r
            , sp_img_TagPlusBtnObj3.color.g
            , sp_img_TagPlusBtnObj3.color.b
            , CheckRelayCharacterChoice(1) ? 0 : 1);

        sp_obj_ChooseBox02.SetActive(!sp_obj_LockRealy2.activeSelf ? CheckRelayCharacterChoice(0) ? false : true : false);
        sp_obj_ChooseBox03.SetActive(!sp_obj_LockRealy3.activeSelf ? CheckRelayCharacterChoice(1) ? false : true : false);
    }

    /// <summary>
    /// Bounds-checked test for a filled relay slot. An index past the end counts as empty.
    /// </summary>
    private bool CheckRelayCharacterChoice(int index)
    {
        if (MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Count > index
        && MonoSingleton<PlayerData>.instance.m_RelayCharacterList[index] != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The fonts are captured on first use: `txt`'s own font as the English title font and the
    /// episode label's font as the Korean one. Later calls pick between them by the selected
    /// language.
    /// </summary>
    public void SetTitleFont(Text txt)
    {
        if (EngTiTleFont == null)
        {
            EngTiTleFont = txt.font;
        }
        if (KoreanTitleFont == null)
        {
            KoreanTitleFont = sp_txt_EpisordId.font;
        }

        switch (GameDefine.SelectedLanguage)
        {
            case LocalizationMgr.ELanguage.Korean:
                txt.font = KoreanTitleFont;
                break;
            default:
                txt.font = EngTiTleFont;
                break;
        }
    }

    public GameObject sp_obj_Snail { get; set; }
    public GameObject sp_obj_Candle { get; set; }
    public GameObject sp_obj_RightObj { get; set; }
    public GameObject sp_obj_TagUIMode { get; set; }

    public void CandleRandomAnimPlay()
    {
        // `Random.Range` with int arguments excludes the upper bound, so the value is 1–9 and the
        // alternate candle clip plays 1 time in 9.
        int random = UnityEngine.Random.Range(1, 10);
        if (random <= 1)
        {
            CandleAnim.Play("UI_Lobby_Candle2");
        }
        else
        {
            CandleAnim.Play("UI_Lobby_Candle");
        }

        // The method reschedules itself after the playing clip's length, so it loops forever.
        // `AnimCheck` records whether the loop is running.
        var clips = CandleAnim.GetCurrentAnimatorClipInfo(0);
        if (clips.Length > 0)
        {
            AnimCheck = true;
            Invoke("CandleRandomAnimPlay", clips[0].clip.length);
        }
        else
        {
            AnimCheck = false;
        }
    }

    private void SnailRandomAnimPlay()
    {
        // The value is 1–9: 1–2 plays the alternate clip (2 in 9), 3–5 the idle clip (3 in 9), and
        // 6–9 the default clip (4 in 9).
        int random = UnityEngine.Random.Range(1, 10);
        if (random <= 2)
        {
            SnailAnim.Play("UI_Lobby_Snail_lich2");
        }
        else if (random <= 5)
        {
            SnailAnim.Play("UI_Lobby_Snail_Idle");
        }
        else
        {
            SnailAnim.Play("UI_Lobby_Snail");
        }
        var clips = SnailAnim.GetCurrentAnimatorClipInfo(0);
        if (clips.Length > 0)
        {
            Invoke("SnailRandomAnimPlay", clips[0].clip.length);
        }
    }

    private void PlayAnim_RightBtnsScrollUP()
    {
        RightBtnAnim.Play("UI_Lobby_ScrollUpAni");
    }
    private void PlayAnim_RightBtnsScrollDown()
    {
        RightBtnAnim.Play("UI_Lobby_ScrollDownAni");
    }
    private void PlayAnim_TagUiModeOn()
    {
        TagUIModeAnim.Play("UI_Lobby_AniGroupOn");
    }
    private void PlayAnim_TagUiModeOff()
    {
        TagUIModeAnim.Play("UI_Lobby_AniGroupOff");
    }

    /// <summary>
    /// Arms the startup popup queue. A popup is marked due when its PlayerPrefs stamp does not
    /// equal today's "yyyyMMdd" string (for attendance, when the stored count differs from the
    /// received-reward count). The game-result check is always armed. `didFinishToCheckOpenPopup`
    /// lets `loop_manageToOpenPopup` start.
    /// </summary>
    void CheckOpenPopup()
    {
        // Check bAttendance
        if (PlayerPrefs.GetInt("GetAttendance") == 0 ||
            PlayerPrefs.GetInt("GetAttendance") != MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount)
        {
            popupStep_StageAttendance = enumOpenPopupStep.NeedToOpen;
        }

        // WebView
        if (!PlayerPrefs.GetString("GetWebView").Equals(System.DateTime.Now.ToString("yyyyMMdd")) &&
            string.IsNullOrEmpty(MonoSingleton<PlayerData>.instance.m_WebViewURL) == false)
        {
            popupStep_StageWebView = enumOpenPopupStep.NeedToOpen;
        }

        // ImageNotice
        var m_NoticeList = MonoSingleton<PlayerData>.instance.GetImageNoticeList();
        // One unseen image notice today is enough to arm the step. `loop_manageToOpenPopup`
        // rebuilds the full unseen list when it opens them.
        for (int i = 0; i < m_NoticeList.Count; ++i)
        {
            if (!PlayerPrefs.GetString("GetImgView_" + m_NoticeList[i].UID.ToString()).Equals(System.DateTime.Now.ToString("yyyyMMdd")))
            {
                popupStep_StageImageNotice = enumOpenPopupStep.NeedToOpen;
                break;
            }
        }

        // Event Check
        var eventquest = MonoSingleton<PlayerData>.instance.GetEventQuestList();
        foreach (var item in eventquest)
        {
            var info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(item.Value.QuestId);
            // IsClear Data
            bool IsClear = MonoSingleton<PlayerData>.instance.IsClearQuest(item.Value.QuestId);
            if (info != null && info.Type == QuestTableMgr.Quest_Type.EventBM)
            {
                if (!PlayerPrefs.GetString("GetEventBM_" + item.Value.UID.ToString()).Equals(System.DateTime.Now.ToString("yyyyMMdd")) && !IsClear)
                {
                    popupStep_StageEventBM = enumOpenPopupStep.NeedToOpen;
                    break;
                }
            }
        }

        popupStep_CheckGameResultLeft_AndHandleIfExist = enumOpenPopupStep.NeedToOpen;

        didFinishToCheckOpenPopup = true;
    }

    public bool didFinishToCheckOpenPopup = false;
    public enumOpenPopupStep popupStep_CheckGameResultLeft_AndHandleIfExist = enumOpenPopupStep.Closed;
    public enumOpenPopupStep popupStep_StageAttendance = enumOpenPopupStep.Closed;
    public enumOpenPopupStep popupStep_StageWebView = enumOpenPopupStep.Closed;
    public enumOpenPopupStep popupStep_StageImageNotice = enumOpenPopupStep.Closed;
    public enumOpenPopupStep popupStep_StageEventBM = enumOpenPopupStep.Closed;

    /// <summary>
    /// Opens at most one startup popup per tick, and only while no popup is current, in priority
    /// order: web view, image notices, event BM, attendance, then the game-result check. A step in
    /// `Opening` blocks every lower step until its callback sets it to `Closed`.
    /// </summary>
    void loop_manageToOpenPopup()
    {
        if (!string.IsNullOrEmpty(MonoSingleton<StageMgr>.instance.CurPopupName))
        {
            return;
        }

        if (!didFinishToCheckOpenPopup)
        {
            return;
        }

        if (popupStep_StageWebView != enumOpenPopupStep.Closed)
        {
            if (popupStep_StageWebView == enumOpenPopupStep.NeedToOpen)
            {
                popupStep_StageWebView = enumOpenPopupStep.Opening;

                // The step closes only on a "Close" result. Any other result leaves it in
                // `Opening`.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageWebView", Hash("OpenType", "login"), (_str) =>
                {
                    if (_str == "Close")
                    {
                        popupStep_StageWebView = enumOpenPopupStep.Closed;
                    }
                });
            }
        }
        else if (popupStep_StageImageNotice != enumOpenPopupStep.Closed)
        {
            if (popupStep_StageImageNotice == enumOpenPopupStep.NeedToOpen)
            {
                popupStep_StageImageNotice = enumOpenPopupStep.Opening;

                var m_NoticeList = MonoSingleton<PlayerData>.instance.GetImageNoticeList();
                List<PlayerData.UserImageNotice> NewNoticeList = new List<PlayerData.UserImageNotice>();
                for (int i = 0; i < m_NoticeList.Count; ++i)
                {
                    if (!PlayerPrefs.GetString("GetImgView_" + m_NoticeList[i].UID.ToString()).Equals(System.DateTime.Now.ToString("yyyyMMdd")))
                    {
                        NewNoticeList.Add(m_NoticeList[i]);
                    }
                }
                OpenImgUrl(0, NewNoticeList, "StageImgNotice");
            }
        }
        else if (popupStep_StageEventBM != enumOpenPopupStep.Closed)
        {
            if (popupStep_StageEventBM == enumOpenPopupStep.NeedToOpen)
            {
                popupStep_StageEventBM = enumOpenPopupStep.Opening;

                //EventBM.
                var eventquest = MonoSingleton<PlayerData>.instance.GetEventQuestList();
                List<CustomNetwork.QuestEventInfo> BMEventList = new List<CustomNetwork.QuestEventInfo>();
                foreach (var item in eventquest)
                {
                    var info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(item.Value.QuestId);
                    // IsClear Data
                    bool IsClear = MonoSingleton<PlayerData>.instance.IsClearQuest(item.Value.QuestId);
                    if (info != null && info.Type == QuestTableMgr.Quest_Type.EventBM && !IsClear)
                    {
                        if (!PlayerPrefs.GetString("GetEventBM_" + item.Value.UID.ToString()).Equals(System.DateTime.Now.ToString("yyyyMMdd")))
                        {
                            BMEventList.Add(item.Value);
                        }
                    }
                }
                OpenImgUrl(0, BMEventList, "StageBM");
            }
        }
        else if (popupStep_StageAttendance != enumOpenPopupStep.Closed)
        {
            if (popupStep_StageAttendance == enumOpenPopupStep.NeedToOpen)
            {
                popupStep_StageAttendance = enumOpenPopupStep.Opening;
                // Attendance progress is reported to the quest system before the popup opens.
                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.ReachCount_Attendance, MonoSingleton<PlayerData>.instance.m_AttendanceReceiveRewardCount, 0, string.Empty, true);

                MonoSingleton<StageMgr>.instance.OpenPopup("StageAttendance", null, (str) =>
                {
                    if (str == "No")
                    {
                        popupStep_StageAttendance = enumOpenPopupStep.Closed;
                    }
                });
            }
        }
        else if (popupStep_CheckGameResultLeft_AndHandleIfExist != enumOpenPopupStep.Closed)
        {
            if (popupStep_CheckGameResultLeft_AndHandleIfExist == enumOpenPopupStep.NeedToOpen)
            {
                popupStep_CheckGameResultLeft_AndHandleIfExist = enumOpenPopupStep.Opening;

                MonoSingleton<OngoingGameDataMgr>.instance.CheckGameResultLeft_AndHandleIfExist (
                    () =>
                    {
                        popupStep_CheckGameResultLeft_AndHandleIfExist = enumOpenPopupStep.Closed;
                    }
                );
            }
        }

        // Every Popup is Closed. I'll "Close" `manageToOpenPopup`
        if (popupStep_StageWebView == enumOpenPopupStep.Closed
            && popupStep_StageAttendance == enumOpenPopupStep.Closed
            && popupStep_CheckGameResultLeft_AndHandleIfExist== enumOpenPopupStep.Closed
            && popupStep_StageAttendance == enumOpenPopupStep.Closed
            )
        {
            // Clearing the flag stops the queue until `CheckOpenPopup` arms it again.
            didFinishToCheckOpenPopup = false;
        }
    }

    public enum SelectTagCharacter
    {
        Runner1, Runner2, Runner3,
    }
    /// <summary>
    /// Which slot the selection UI is editing. It is set in `ActiveTagUIMode` from the clicked
    /// button.
    /// </summary>
    public SelectTagCharacter m_NowSelectTagCharacter;
    public GameObject camera_displayedCharacter;
    GameObject displayedCharacterParent;
    GridLayoutGroup BottomButtonGroup;
    int NowEventQuestId;
    public GameObject m_FowardUI;
    /// <summary>
    /// True while a stamina refill countdown is running. `Update` ticks only while it is set.
    /// </summary>
    public bool SteminaOnCoolTime = false;
    GameObject commoneffectParent;


    /// <summary>
    /// Moment the next stamina point is due: `m_StaminaTime` plus the charging time.
    /// </summary>
    DateTime SteminaTotalTime;
    double OldTime;
    private Font EngTiTleFont = null;
    private Font KoreanTitleFont = null;
    Animator SnailAnim;
    Animator CandleAnim;
    Animator RightBtnAnim;
    Animator TagUIModeAnim;
    private float SnailAnimCount = 0;
    private float CandleAnimCount = 0;

    /// <summary>
    /// Set by the candle loop once it has rescheduled itself. It keeps `OnStageActivated` from
    /// starting the animation loops twice.
    /// </summary>
    private bool AnimCheck = false;
    private bool ActiveCharacter = false;

    /// <summary>
    /// True while relay selection is open. It changes which character `GetRunnernumber` treats as
    /// the main runner.
    /// </summary>
    public bool IsOnTagUiMode = false;
    public bool ChangeTagCharacter = false;
    Dictionary<EventIconType, Image> m_EventIcon = new Dictionary<EventIconType, Image>();

    CharacterVoiceMgr CharacterVoice = new CharacterVoiceMgr();
    /// <summary>
    /// Snapshot of relay ids, with 0 for empty slots, followed by the main character id, taken when
    /// tag mode opens. `ChoiceCharacter` compares against it and clears it after a send or a
    /// no-change close.
    /// </summary>
    List<int> OldChoiceCharacterIDs = new List<int>();
}

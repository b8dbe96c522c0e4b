/*
 * Shows the player's current guide quest in a popup and handles its reward and go-to actions. On
 * open it loads the guide quests from the quest table, and CheckNowQuest takes the first open user
 * quest whose reward has not been taken. If that quest's special condition is already met,
 * CheckNowQuest sends an UpdateQuest before filling the panel through SetQuestInfo. The reward
 * button completes the quest, opens the reward popup and re-runs CheckNowQuest for the next quest.
 * The move button stores a hash and sets PopupOpen, and Update then closes this popup and opens
 * the linked screen; when no quest qualifies, the popup closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

public class StageGuideQuest : Stage, IListener
{
    private enum GuideOnPopupName : int
    {
        StageGuideQuest,
        StageBasicPopup,
        StageLoadingIndicator,

        MAX
    }

    private enum TextType
    {
        OnlyText,
        UpImageOn,
        DownImageOn,
        AllImageOn
    };

    public GameObject sp_obj_tutorial_Image_Balloon  {set; get;}
    public GameObject sp_obj_ScrollView { set; get; }
    public Text sp_txt_QuestName { set; get; }
    public Text sp_txt_QuestAchievement { set; get; }
    public Text sp_txt_Title { set; get; }
    public GameObject sp_obj_RewardBtn { set; get; }
    public GameObject sp_obj_MovedBtn { set; get; }
    public Text sp_txt_RewardBtnTitle { set; get; }
    public Text sp_txt_MoveBtnTitle  {set; get;}
    public Text sp_txt_Contents { set; get; }
    public Image sp_img_Reward1 { set; get; }
    public Text sp_txt_RewardText1 { set; get; }
    public Image sp_img_Reward2 { set; get; }
    public Text sp_txt_RewardText2 { set; get; }
    public GameObject sp_obj_GuideBg { set; get; }
    public GameObject sp_obj_RewardBg { set; get; }
    public GameObject sp_obj_Complete { set; get; }
    public Text sp_txt_CompleteTitle { set; get; }

    //임시 변수
    private TextType    m_NowTextType;
    /// <summary>
    /// Guide quests from the quest table, reloaded on each open; CheckNowQuest looks up user quests
    /// in it by id.
    /// </summary>
    private List<QuestInfo>  m_QuestList;
    /// <summary>
    /// Quest currently on the panel. Only SetQuestInfo sets it, and the reward button, the move
    /// button and Update read it.
    /// </summary>
    private QuestInfo NowQuestInfo;
    /// <summary>
    /// Set by the move button; the next Update acts on it once and then clears it.
    /// </summary>
    bool PopupOpen;
    /// <summary>
    /// Hash passed to the linked popup; it stays null for targets with no matching case or
    /// postcondition.
    /// </summary>
    Hashtable PopupHash;
    Button RrwardBtn;
    /// <summary>
    /// Copy of the shown quest's rewards. SetQuestInfo clears and refills it, and the reward
    /// callback uses it to build the reward message.
    /// </summary>
    List<QuestRewardInfo> listRewardInfo = new List<QuestRewardInfo>();

    /// <summary>
    /// Accepts every event without acting on it; init registers this object with the
    /// ListenerManager.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }

    public override void init()
    {
        LocalInit();
        MonoSingleton<ListenerManager>.instance.AddListener(this);
        RrwardBtn = sp_obj_RewardBtn.GetComponent<Button>();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        PopupCallback = callback;
        m_QuestList = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.Guide);   
        CheckNowQuest();
        // The GuideQuestOpen event is sent only while a tutorial is active.
        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
        {
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("GuideQuestOpen");
        }
        BuildUI.Instance.SetCanvasSortOder(gameObject.name);
    }

    protected override void setVariable() { }
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_Close":
                StageMgr.instance.CloseCurPopup(true);
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
            break;
            case "sp_obj_RewardBtn":
                // CompleteQuest reports back through the callback, and a failed result leaves the
                // panel unchanged.
                PlayerDataMgr.instance.CompleteQuest(NowQuestInfo.Type.ToString(), NowQuestInfo.Id, (p, success) =>
                {
                    if(success)
                    {
                        GAHelper.GALogEvent(GAHelper.GAEventCategory.Quest, "GetReward", NowQuestInfo.Type.ToString(), NowQuestInfo.Id);
                        string content = string.Empty;
                        string name1 = string.Empty;
                        string name2 = string.Empty;
                        // name1 takes the first reward's name and any later reward writes name2. A
                        // reward missing from its table gives an empty name, so if the second
                        // reward's name is empty the one-reward message 50082 is chosen; otherwise
                        // 50088 carries both names and counts.
                        for(int i = 0; i < listRewardInfo.Count; ++i)
                        {
                            string name = string.Empty;
                            if(listRewardInfo[i].IsGacha == 1)
                            {
                                GachaInfo info = MonoSingleton<GachaTableMgr>.instance.GetGachaInfo(listRewardInfo[i].ItemId);
                                name = info != null ? info.Name : string.Empty;
                            }
                            else
                            {
                                ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(listRewardInfo[i].ItemId);
                                name = info != null ? info.Name : string.Empty;
                            }
                            if (i == 0)
                                name1 = name;
                            else
                                name2 = name;
                        }
                        if (name2 == string.Empty)
                        {
                            content = LocalizationMgr.GetMessage(50082, name1, listRewardInfo[0].Number);
                        }
                        else
                        {
                            content = LocalizationMgr.GetMessage(50088, name1, listRewardInfo[0].Number, name2, listRewardInfo[1].Number);    
                        }
                        // A Yes from the reward popup re-runs CheckNowQuest, which shows the next
                        // unrewarded quest or closes this popup when none is left.
                        StageMgr.instance.OpenPopup("StageQuestGetReward", UTIL.Hash("QuestInfo", NowQuestInfo), (str) =>
                        {
                            if (str == "Yes")
                            {
                                CheckNowQuest();
                            }
                        }, false);
                    }
                });
                break;
            case "sp_obj_MovedBtn":
                // With no linked popup the move button just closes this popup; otherwise Update
                // opens the target on a later frame.
                if (string.IsNullOrEmpty(NowQuestInfo.LinkedPopup_LobbyIcon))
                {
                    StageMgr.instance.CloseCurPopup(true);
                }
                else
                {
                    PopupHash = null;
                    // Only these targets get a hash, and three of them only for a matching
                    // postcondition type. For example, StageSetCharacter with a BuyCharacter
                    // postcondition passes BuyGuide and the postcondition Id.
                    switch (NowQuestInfo.LinkedPopup_LobbyIcon)
                    {
                        case "StageShop":
                            PopupHash = UTIL.Hash("Type", "Draw");
                            break;
                        case "StageFriend":
                            PopupHash = UTIL.Hash("Type", StageFriend.FriendsItemType.Nomal);
                            break;
                        case "StageEpisodeMapAdv":
                            if (NowQuestInfo.Postcondition.Type == QuestTableMgr.PostconditionType.ShowObtainableItems)
                            {
                                PopupHash = UTIL.Hash("Type", "RewardPopup");
                            }
                            break;
                        case "StageSetCharacter":
                            if (NowQuestInfo.Postcondition.Type == QuestTableMgr.PostconditionType.BuyCharacter)
                            {
                                PopupHash = UTIL.Hash("Type", "BuyGuide", "Id", NowQuestInfo.Postcondition.Id);
                            }
                            break;
                        case "StageOption":
                            if (NowQuestInfo.Postcondition.Type == QuestTableMgr.PostconditionType.ChangeNickName)
                            {
                                PopupHash = UTIL.Hash("Type", "ChangeNickName");
                            }
                            break;
                    }
                    PopupOpen = true;
                }
                break;
        }
    }

    void Update()
    {
        // Checked every frame: this popup closes whenever the lobby is in tag UI mode while it is
        // the current popup.
        if (StageLobby.instance.IsOnTagUiMode && StageMgr.instance.CurPopupName == "StageGuideQuest")
        {
            StageMgr.instance.CloseCurPopup(true);
        }
        if (PopupOpen)
        {
            // This popup is closed first, so the CurPopupName checked below reflects whatever is
            // now on top.
            StageMgr.instance.CloseCurPopup(true);
            
            // A StageLobby link only closes this popup.
            if (NowQuestInfo.LinkedPopup_LobbyIcon != "StageLobby")
            {
                // Treasure book, enhance and evolve links open StageSetTreasure first unless it is
                // already current, and the two character links open StageSetCharacter first. In
                // every branch the linked target itself is opened further below.
                if(NowQuestInfo.LinkedPopup_LobbyIcon == "StageSetTreasureBook" ||
                   NowQuestInfo.LinkedPopup_LobbyIcon == "StageEnhanceTreasure" ||
                   NowQuestInfo.LinkedPopup_LobbyIcon == "StageEvolveTreasure")
                {
                    if(StageMgr.instance.CurPopupName != "StageSetTreasure")
                    {
                        StageMgr.instance.OpenPopup("StageSetTreasure", null, (str) =>
                        {

                        }, false);
                    }
                }
                else if (NowQuestInfo.LinkedPopup_LobbyIcon == "StageCharacterLevelUp" || NowQuestInfo.LinkedPopup_LobbyIcon == "StageCharacterEvolution")
                {
                    StageMgr.instance.OpenPopup("StageSetCharacter", null, (str) => { }, false);
                }
                else
                {
                    // Other targets record a StageOpen behavior for the linked name with value 1.
                    MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(
                            QuestTableMgr.PostconditionType.StageOpen,
                            1,
                            0,
                            NowQuestInfo.LinkedPopup_LobbyIcon, true);
                }

                // StageQuest is switched to as a stage instead of being opened as a popup, and it
                // gets no hash.
                if (NowQuestInfo.LinkedPopup_LobbyIcon == "StageQuest")
                {
                    StageMgr.instance.SetCurStage(NowQuestInfo.LinkedPopup_LobbyIcon);
                }
                else
                {
                    StageMgr.instance.OpenPopup(NowQuestInfo.LinkedPopup_LobbyIcon, PopupHash, (str) =>
                    {
                    });
                }
                
            }
            PopupOpen = false;
        }
    }

    void CheckNowQuest()
    {
        List<PlayerData.UserQuest> UserQuestList = MonoSingleton<PlayerData>.instance.GetUserQuestListByType(PlayerData.QuestType.Guide);
        bool checkComplete = false;
        // Walks the user's guide quests in list order and stops at the first one that is open and
        // has IsTakeReward other than 1; later quests are not looked at.
        for (int i = 0; i < UserQuestList.Count; ++i)
        {
            var IsOpenQuest = MonoSingleton<PlayerData>.instance.CheckOpenLimit(UserQuestList[i].QuestId);
            if (IsOpenQuest && UserQuestList[i].IsTakeReward != 1)
            {
                // If that quest is missing from m_QuestList, the loop still breaks with
                // checkComplete false and the popup closes.
                QuestInfo Info = m_QuestList.Find((item) => item.Id == UserQuestList[i].QuestId);
                if (Info != null)
                {
                    // When ExceptionCheckGuide returns true, an UpdateQuest is sent with the
                    // postcondition's type, id and value, and the panel is filled only after it
                    // succeeds. The callback reads UserQuestList[i]; i is not advanced after the
                    // break, so it still names this quest.
                    var isComplete = ExceptionCheckGuide(Info, UserQuestList[i]);
                    if(isComplete)
                    {
                        List<UserBehavior> list = new List<UserBehavior>();
                        list.Add(new UserBehavior(
                            Info.Postcondition.Type,
                            Info.Id,
                            Info.Postcondition.Id,
                            Info.Postcondition.Value
                            ));
                        MonoSingleton<PlayerDataMgr>.instance.UpdateQuest(list, (p, success) =>
                        {
                            if(success)
                            {
                                SetQuestInfo(Info, UserQuestList[i]);
                            }
                        });
                    }
                    else
                    {
                        SetQuestInfo(Info, UserQuestList[i]);
                    }
                    // Set whether or not the update succeeds, so a failed update leaves the popup
                    // open with its old panel contents.
                    checkComplete = true;
                }
                break;
            }
        }

        if(!checkComplete)
        {
            StageMgr.instance.CloseCurPopup(true);
        }
    }

    void SetQuestInfo(QuestInfo Info, PlayerData.UserQuest UserInfo)
    {
        NowQuestInfo = Info;
        sp_txt_QuestName.text = Info.Name;  
        sp_txt_Title.text = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.QuestDescription, Info.Id, 0); 
        sp_txt_Contents.text = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.QuestDescription, Info.Id, 1);;
        // Progress ratio; the buttons switch at 1. Example: Value 3 of 5 gives 0.6 and shows the
        // move button, while 5 of 5 gives 1 and shows the reward button. A Postcondition.Value of
        // 0 gives infinity for a positive Value and NaN for 0, and NaN >= 1 is false.
        float percent = (float)UserInfo.Value / (float)Info.Postcondition.Value;
        listRewardInfo.Clear();

        // At most two reward icons are shown. A gacha reward takes its icon from the gacha
        // table, any other from the item table; a reward found in neither shows no icon.
        sp_img_Reward1.gameObject.SetActive(Info.ListQuestReward.Count > 0);
        if(sp_img_Reward1.gameObject.activeSelf)
        {
            sp_img_Reward1.sprite = GetRewardSprite(Info.ListQuestReward[0]);
            sp_txt_RewardText1.text = Info.ListQuestReward[0].Number.ToString();
        }

        sp_img_Reward2.gameObject.SetActive(Info.ListQuestReward.Count > 1);
        if(sp_img_Reward2.gameObject.activeSelf)
        {
            sp_img_Reward2.sprite = GetRewardSprite(Info.ListQuestReward[1]);
            sp_txt_RewardText2.text = Info.ListQuestReward[1].Number.ToString();
        }
        if (Info.ListQuestReward != null)
        {
            listRewardInfo.AddRange(Info.ListQuestReward);
        }
        ActiveBtn(percent >= 1f);
    }


    Sprite GetRewardSprite(QuestRewardInfo reward)
    {
        if (reward.IsGacha == 1)
        {
            GachaInfo gacha = MonoSingleton<GachaTableMgr>.instance.GetGachaInfo(reward.ItemId);
            return gacha != null ? DataMgr.instance.GetSprite(gacha.Icon) : null;
        }
        ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(reward.ItemId);
        return item != null ? DataMgr.instance.GetSprite(item.Icon) : null;
    }

    /// <summary>
    /// Sizes the balloon by line count, splitting the text on both newline and ';' and counting 35
    /// units per line. The bottom offset becomes 170 minus that total and keeps its x, so 3 lines
    /// give 105 and an offset of 65. Scrolling is enabled only above 11 lines.
    /// </summary>
    void SetTextSize()
    {
        //SetTextSize
        string[] gprs = sp_txt_Contents.text.Replace("\n", ";").Split(';');
        int Hight = 35 * gprs.Length;

        sp_obj_tutorial_Image_Balloon.GetComponent<RectTransform>().offsetMin = Vector2.right * sp_obj_tutorial_Image_Balloon.GetComponent<RectTransform>().offsetMin.x + Vector2.up * (170 - Hight);
        sp_obj_ScrollView.GetComponent<ScrollRect>().enabled = (gprs.Length > 11);
    }

    /// <summary>
    /// The reward button, its background and the complete mark show together when the quest is
    /// done; otherwise only the move button shows.
    /// </summary>
    void ActiveBtn(bool IsOn)
    {
        sp_obj_RewardBtn.SetActive(IsOn);
        sp_obj_RewardBg.SetActive(IsOn);
        sp_obj_Complete.SetActive(IsOn);
        sp_obj_MovedBtn.SetActive(!IsOn);
    }

    void LocalInit()
    {
        sp_txt_QuestAchievement.text = LocalizationMgr.GetMessage(12105);
        sp_txt_RewardBtnTitle.text = LocalizationMgr.GetMessage(12104);
        sp_txt_MoveBtnTitle.text = LocalizationMgr.GetMessage(12103);
        sp_txt_CompleteTitle.text = LocalizationMgr.GetMessage(12106);
    }

    /// <summary>
    /// Returns true only when IsCompleteAbleQuest says no but the guide quest's own condition is
    /// already met. The conditions are a nickname change count above 0, owning the BuyCharacter
    /// target, a matching relay list, or quest 20115 being cleared or completable. When
    /// IsCompleteAbleQuest already says yes, this returns false and no update is sent.
    /// </summary>
    bool ExceptionCheckGuide(QuestInfo Info, PlayerData.UserQuest UserInfo)
    {
        var isComplete = MonoSingleton<PlayerData>.instance.IsCompleteAbleQuest(Info.Id);
        if(!isComplete)
        {
            if(Info.Postcondition.Type == QuestTableMgr.PostconditionType.ChangeNickName &&
                Info.Type == QuestTableMgr.Quest_Type.Guide)
            {
                if(MonoSingleton<PlayerData>.instance.m_NumChangeNickName > 0)
                {
                    return true;
                }
            }
            else if(Info.Postcondition.Type == QuestTableMgr.PostconditionType.BuyCharacter &&
                Info.Type == QuestTableMgr.Quest_Type.Guide)
            {
                PlayerData.UserCharacterItem userData = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(Info.Postcondition.Id);
                if (userData != null)
                {
                    return true;
                }
            }
            else if(Info.Postcondition.Type == QuestTableMgr.PostconditionType.SelectCharacter &&
                Info.Type == QuestTableMgr.Quest_Type.Guide)
            {
                if(Info.Postcondition.Id == 0)  //  아무 캐릭터나 선택하면 되^^
                {
                    // The count of non-null relay slots must equal Postcondition.Value exactly;
                    // Value 2 is met by two filled slots but not by three.
                    if (MonoSingleton<PlayerData>.instance.m_RelayCharacterList.FindAll((item) => item != null).Count == Info.Postcondition.Value)
                    {
                        return true;
                    }
                }
                else
                {
                    PlayerData.UserCharacterItem userData = MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Find((item) => item != null && item.ItemId == Info.Postcondition.Id);
                    if (userData != null)
                    {
                        return true;
                    }
                }
            }
            else if(Info.Postcondition.Type == QuestTableMgr.PostconditionType.EpisodeClear &&
                Info.Type == QuestTableMgr.Quest_Type.Guide)
            {
                if(MonoSingleton<PlayerData>.instance.IsClearQuest(20115)
                    || MonoSingleton<PlayerData>.instance.IsCompleteAbleQuest(20115))
                {
                    return true;
                }
            }
        }
        return false;
    }
}

/*
 * Runs the options popup: localized labels, account panels chosen by build type and the Facebook
 * flag, toggles for local notifications, message push and sound, and buttons for nickname, coupon,
 * language, notices, customer center, logout and withdrawal. init fills the static text once;
 * OnPopupOpened loads the current settings into m_OptionState through SetToggle, and each toggle
 * button flips one entry through the same method. Stamina, free-draw and sound toggles take effect
 * on PlayerData or SoundMgr at once, while the push toggle is only sent to the server when Close
 * is pressed, and the popup closes only after that call succeeds. Ten SFX taps in one opening can
 * enable AdminHelper for users whose UserCode is at least 3.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using RennoTro;


using static TangentFramework.HttpNetwork;

public class StageOption : Stage, IListener
{
    public Text sp_txt_Title { get; set; }
    public Text sp_txt_NickName { get; set; }
    public Text sp_txt_Change { get; set; }
    public Text sp_txt_Notification { get; set; }
    public Text sp_txt_Stamina { get; set; }
    public Text sp_txt_FreeDraw { get; set; }
    public Text sp_txt_KakaoPush { get; set; }
    public Text sp_txt_Sound { get; set; }
    public Text sp_txt_BGM { get; set; }
    public Text sp_txt_SFX { get; set; }
    public Text sp_txt_Coupon { get; set; }
    public Text sp_txt_Language { get; set; }
    public Text sp_txt_Notices { get; set; }
    public Text sp_txt_Withdrawal { get; set; }
    public Text sp_txt_NickNameTitle { get; set; }
    public GameObject sp_obj_NotificationStaminatglOn { get; set; }
    public GameObject sp_obj_NotificationStaminatglOff { get; set; }
    public GameObject sp_obj_NotificationFreeDrawtglOn { get; set; }
    public GameObject sp_obj_NotificationFreeDrawtglOff { get; set; }
    public GameObject sp_obj_KakaoPushOn { get; set; }
    public GameObject sp_obj_KakaoPushOff { get; set; }
    public GameObject sp_obj_SoundBGMtglOn { get; set; }
    public GameObject sp_obj_SoundBGMtglOff { get; set; }
    public GameObject sp_obj_SoundSFXtglOn { get; set; }
    public GameObject sp_obj_SoundSFXtglOff { get; set; }
    public GameObject sp_obj_KakaoTalk { get; set; }
    public GameObject sp_obj_Gsp { get; set; }
    public Text sp_txt_KakaoID { get; set; }
    public Text sp_txt_KakaoIDDigit { get; set; }
    public Text sp_txt_versionInfo { get; set; }
    public Text sp_txt_CustomerCenter { get; set; }
    public Button sp_btn_KakaoBtn { get; set; }
    public GameObject sp_obj_KaKaoInfo { get; set; }
    public GameObject sp_obj_FacebookInfo { get; set; }
    public Text sp_txt_FaceBookLogin { get; set; }
    public Text sp_txt_Devlogin { get; set; }
    public GameObject sp_obj_FaceBookFirst { get; set; }
    public GameObject sp_obj_FaceBook { get; set; }
    public Text sp_txt_FaceBookDiaRewardNumber { get; set; }
    public GameObject sp_obj_Button_Coupon { get; set; }
    public GameObject sp_obj_LanguageBtn { get; set; }
    /// <summary>
    /// Counts SFX taps toward enabling AdminHelper; reset to zero on each opening.
    /// </summary>
    int countForAdminHelper = 0;
    /// <summary>
    /// Holds "ChangeNickName" when the popup was opened for renaming, and is forwarded to the
    /// nickname popup as its GuideQuest value.
    /// </summary>
    string openPopupType = string.Empty;

    /// <summary>
    /// One on/off flag per OptionType, indexed by its int value; MAX only sizes the array, giving
    /// five entries.
    /// </summary>
    private bool[] m_OptionState = new bool[(int)OptionType.MAX];

    /// <summary>
    /// Each value is used as an index into m_OptionState, so new options must be added before MAX.
    /// </summary>
    public enum OptionType
    {
        Notification_Stamina,
        Notification_FreeDraw,
        Notification_KakaoPush,
        Sound_BGM,
        Sound_SFX,
        MAX
    }

    public delegate void SelectItemFunc();

    #region LIFE_CYCLE
    public override void init()
    {
        StageLobby.instance.SetTitleFont(sp_txt_Title);

        // Registering lets ListenerManager deliver events to HandleEvent, which accepts all of
        // them.
        MonoSingleton<ListenerManager>.instance.AddListener(this);
        sp_txt_versionInfo.text = GameDefine.Version;
        sp_txt_Title.text = LocalizationMgr.GetMessage(11700);
        sp_txt_Change.text = LocalizationMgr.GetMessage(11701);
        sp_txt_Notification.text = LocalizationMgr.GetMessage(11702);
        sp_txt_Stamina.text = LocalizationMgr.GetMessage(11703);
        sp_txt_FreeDraw.text = LocalizationMgr.GetMessage(11704);

        // Korea_Kakao builds label the push toggle with message 11716, and all other builds use
        // 11705.
        if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
            sp_txt_KakaoPush.text = LocalizationMgr.GetMessage(11716);
        else
            sp_txt_KakaoPush.text = LocalizationMgr.GetMessage(11705);

        sp_txt_Sound.text = LocalizationMgr.GetMessage(11706);
        sp_txt_BGM.text = LocalizationMgr.GetMessage(11707);
        sp_txt_SFX.text = LocalizationMgr.GetMessage(11708);
        sp_txt_Coupon.text = LocalizationMgr.GetMessage(11709);
        sp_txt_Language.text = LocalizationMgr.GetMessage(11710);
        sp_txt_CustomerCenter.text = LocalizationMgr.GetMessage(11711);
        sp_txt_KakaoID.text = LocalizationMgr.GetMessage(11713);
        sp_txt_Notices.text = LocalizationMgr.GetMessage(11712);
        sp_txt_Withdrawal.text = LocalizationMgr.GetMessage(11715);
        sp_txt_NickNameTitle.text = LocalizationMgr.GetMessage(50030);


        // The dev login label shows only when UTIL.IsEditorDEVLOGIN reports true.
        if (UTIL.IsEditorDEVLOGIN())
        {
            sp_txt_Devlogin.gameObject.SetActive(true);
        }
        else
        {
            sp_txt_Devlogin.gameObject.SetActive(false);
        }

        // The KakaoTalk object shows and Gsp hides by default; the switch below may swap them.
        sp_obj_KakaoTalk.SetActive(true);
        sp_obj_Gsp.SetActive(false);

        // The Facebook and Kakao info panels are exclusive and chosen by bUseFaceBook, but
        // Korea_Kakao below always forces the Kakao panel.
        sp_obj_FacebookInfo.SetActive(GameDefine.bUseFaceBook);
        sp_obj_KaKaoInfo.SetActive(!GameDefine.bUseFaceBook);

        switch (GameDefine.BuildType)
        {
            case GameDefine.eBuildType.Korea_Kakao:
            {
                sp_obj_FacebookInfo.SetActive(false);
                sp_obj_KaKaoInfo.SetActive(true);
            }
            break;
            default:
            {
                if (GameDefine.bUseFaceBook == false)
                {
                    sp_obj_KakaoTalk.SetActive(false);
                    sp_obj_Gsp.SetActive(true);
                }
                else
                {
                    // The reward shown on the login button comes from the first reward of the
                    // first FaceBookLogin quest; with no rewards the text is left unchanged.
                    List<QuestInfo> lstQuest = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.FaceBookLogin);
                    QuestInfo data = lstQuest[0];
                    if (data.ListQuestReward != null && data.ListQuestReward.Count > 0)
                    {
                        sp_txt_FaceBookDiaRewardNumber.text = data.ListQuestReward[0].Number.ToString();
                    }
                }
            }
            break;
        }

        // The language button is hidden when the language is fixed for the build.
        sp_obj_LanguageBtn.SetActive(GameDefine.IsLanguageFixed == false);
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // The login label shows the logged-in text only when Facebook is in use and its helper
        // reports a session.
        SetFaceBookText(GameDefine.bUseFaceBook && NativeHelperContainer.facebookHelper.CheckFaceBookLogin());
        // These calls write the stored values back into PlayerData, so opening the popup changes
        // only the on/off visuals and m_OptionState.
        SetToggle(OptionType.Notification_Stamina, MonoSingleton<PlayerData>.instance.LocalPushStamina);
        SetToggle(OptionType.Notification_FreeDraw, MonoSingleton<PlayerData>.instance.LocalPushFreeDraw);

        // On Korea_Kakao the push toggle starts on only when messages are not blocked and the
        // player allows them; if messages are blocked while m_IsAllowtoreceivekakaomsg is true, it
        // starts off and Close sends 0. Elsewhere it starts on whenever a push ID is stored.
        if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
            SetToggle(OptionType.Notification_KakaoPush, !PlatformHelper.kakao_msg_blocked && MonoSingleton<PlayerData>.instance.m_IsAllowtoreceivekakaomsg);
        else
            SetToggle(OptionType.Notification_KakaoPush, MonoSingleton<PlayerData>.instance.m_PushId != string.Empty);
            
        SetToggle(OptionType.Sound_BGM, !SoundMgr.IsBGM_Muted());
        SetToggle(OptionType.Sound_SFX, !SoundMgr.IsSoundMuted());
        SetNickName();
        sp_txt_KakaoIDDigit.text = PlatformHelper.kakaoUserId.ToString();
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
        countForAdminHelper = 0;
        openPopupType = string.Empty;

        // Opening with Type "ChangeNickName" goes straight into the nickname popup after the
        // toggles are set.
        if (hash != null&& hash.ContainsKey("Type") && hash["Type"].Equals("ChangeNickName"))
        {
            openPopupType = hash["Type"].ToString();

            OpenChangeNickName();
        }
    }

    private void OpenChangeNickName()
    {
        // The text field popup gets SetNickName as its callback, and the label is refreshed again
        // when the popup closes with "Yes".
        StagePopupTextField.CallBack callBack = new StagePopupTextField.CallBack(SetNickName);
        MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupTextField", UTIL.Hash("Type", "Nickname", "Callback", callBack, "GuideQuest", openPopupType), (str) =>
        {
            if (str == "Yes")
            {
                SetNickName();
            }
        });
    }
    #endregion

    #region VIEW
    #endregion

    #region CONTROLLER
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_Change":
            {
                OpenChangeNickName();
            }
            break;
            case "Button_NotificationStamina":
            {
                // Each toggle button flips the stored flag for its option; SetToggle redraws it
                // and applies any side effect.
                SetToggle(OptionType.Notification_Stamina, !m_OptionState[(int)OptionType.Notification_Stamina]);
            }
            break;
            case "Button_NotificationFreeDraw":
            {
                SetToggle(OptionType.Notification_FreeDraw, !m_OptionState[(int)OptionType.Notification_FreeDraw]);
            }
            break;
            case "sp_btn_KakaoBtn":
            {
                // While platform messages are blocked the toggle cannot be switched, and a
                // one-button notice is shown instead.
                if (PlatformHelper.kakao_msg_blocked)
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50073)), (str) =>
                    {

                    });
                }
                else
                {
                    SetToggle(OptionType.Notification_KakaoPush, !m_OptionState[(int)OptionType.Notification_KakaoPush]);
                }
            }
            break;
            case "Button_SoundBGM":
            {
                SetToggle(OptionType.Sound_BGM, !m_OptionState[(int)OptionType.Sound_BGM]);
            }
            break;
            case "Button_SoundSFX":
            {
                    SetToggle(OptionType.Sound_SFX, !m_OptionState[(int)OptionType.Sound_SFX]);
                    // Each SFX tap also counts toward AdminHelper; ten taps flip SFX an even
                    // number of times, so it ends in its starting state.
                    clickBtnForAdminHelper();
            }
            break;
            case "sp_obj_Button_Coupon":
            {
                    // The coupon popup is opened with a null callback, and its result is not used
                    // here.
                    StagePopupTextField.CallBack callBack = null;
                    MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupTextField", UTIL.Hash("Type", "Coupon", "Callback", callBack), (str) =>
                    {
                        if (str == "Yes")
                        {

                        }
                    });
            }
            break;
            case "sp_obj_LanguageBtn":
            {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupSelectLanguage", null, (str) =>
                    {
                        if (str == "Yes")
                        {

                        }
                    });
            }
            break;
            case "Button_Close":
			{
                // Scheduled notifications for disabled toggles are cancelled before the push
                // preference is synced.
                SetNotification();

                if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
                {
                    // Only a changed preference is sent, as 1 or 0; the popup closes and reports
                    // an empty string only when that call succeeds, so on failure it stays open.
                    if (MonoSingleton<PlayerData>.instance.m_IsAllowtoreceivekakaomsg != m_OptionState[(int)OptionType.Notification_KakaoPush])
                    {
                        MonoSingleton<PlayerDataMgr>.instance.SetReceiveKaKaoMsg(m_OptionState[(int)OptionType.Notification_KakaoPush] ? 1 : 0, (p,success)=> {
                            if (success)
                            {
                                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                                if (PopupCallback != null)
                                    PopupCallback(string.Empty);
                            }
                        });
                    }
                    else
                    {
                        MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                        if (PopupCallback != null)
                            PopupCallback(string.Empty);
                    }
                }
                else
                {
                    // The stored preference counts as on when m_PushId is non-empty; turning it on
                    // sends the device push ID, turning it off sends an empty string.
                    if ((MonoSingleton<PlayerData>.instance.m_PushId != string.Empty) != m_OptionState[(int)OptionType.Notification_KakaoPush])
                    {
                        // When the push helper returns no ID, the literal "editorPush" is sent
                        // instead.
                        string pushID = NativeHelperContainer.pushHelper.GetPushId() == null ? "editorPush" : NativeHelperContainer.pushHelper.GetPushId();

                        MonoSingleton<PlayerDataMgr>.instance.SetPushID(m_OptionState[(int)OptionType.Notification_KakaoPush] ? pushID : string.Empty, (p, success) =>
                        {
                            if (success)
                            {
                                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                                if (PopupCallback != null)
                                    PopupCallback(string.Empty);
                            }
                        });
                    }
                    else
                    {
                        MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                        if (PopupCallback != null)
                            PopupCallback(string.Empty);
                    }
                }

			}
			break;

            case "Button_CustomerCenter":
            {
                // The customer center page is opened with the player's m_UserId as a userid query
                // parameter.
                string para = string.Format("userid={0}", MonoSingleton<PlayerData>.instance.m_UserId);
                Application.OpenURL(GamePath.KakaoCustomerCenterURL + "?" + para);
            }
            break;
            case "Button_Notices":
            {
                // Notices open only when the server supplied a web view URL; Hash here comes from
                // the static import of HttpNetwork and passes OpenType "option".
                if (!string.IsNullOrEmpty( MonoSingleton<PlayerData>.instance.m_WebViewURL))
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageWebView", Hash("OpenType", "option"), (_str) =>
                    {
                    });
                }
            }
            break;
            case "sp_obj_FaceBookFirst":
            case "sp_obj_FaceBook":
            {
                // The button acts on the current login state: logged-in players get a logout
                // confirmation, and others start the login flow.
                bool isLogin = NativeHelperContainer.facebookHelper.CheckFaceBookLogin();
                if (isLogin)
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50089)), (str) =>
                    {
                        if (str == "Yes")
                        {
                            // On logout the platform friend list is emptied and AddPlatformFriends
                            // is called with null before the session ends, and then the button
                            // returns to its logged-out look.
                            MonoSingleton<PlayerData>.instance.GetPlatformFriendList().Clear();
                            MonoSingleton<PlayerData>.instance.AddPlatformFriends(null);
                            NativeHelperContainer.facebookHelper.Logout();
                            SetFaceBookText();
                        }
                    });
                }
                else
                {
                    // The login helper receives the label, message 11719 and both button objects,
                    // so it can update them itself after login.
                    NativeHelperContainer.facebookHelper.FacebookLogin(null, sp_txt_FaceBookLogin, 11719, sp_obj_FaceBookFirst, sp_obj_FaceBook);
                }
            }
            break;
            case "Button_KakaoLogOut":
            {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50055)), (str) =>
                    {
                        if (str == "Yes")
                        {
                            // The application quits right after asking the platform helper to log
                            // out.
                            NativeHelperContainer.platformHelper.LogoutKakao(null);
                            Application.Quit();
                        }
                    });
            }
            break;
            case "Button_Withdrawal":
            {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50053)), (str) =>
                    {
                        if (str == "Yes")
                        {
                            // The withdrawal request is sent with 1; after success, closing the
                            // notice popup with any result quits the app, and on failure nothing
                            // further happens.
                            MonoSingleton<PlayerDataMgr>.instance.UserSecession(1, (p1,success1) =>
                            {
                                if (success1)
                                {
                                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50054)), (str1) =>
                                    {
                                        Application.Quit();
                                    });
                                }
                            });
                        }
                    });
            }
            break;
            default:
                break;
        }
    }

    /// <summary>
    /// Does nothing for players whose UserCode is below 3 or once AdminHelper is already on;
    /// otherwise the tenth call in one opening turns it on. Example: UserCode 3 and a fresh
    /// opening, then ten SFX taps raise the count from 1 to 10, and the tenth sets isValid.
    /// </summary>
    void clickBtnForAdminHelper()
    {
            if (MonoSingleton<PlayerData>.instance.UserCode < 3)
            return;

        if (AdminHelper.isValid)
            return;

        countForAdminHelper++;

        if (countForAdminHelper == 10)
        {
            AdminHelper.isValid = true;
        }
    }

    /// <summary>
    /// Accepts every event without using its name or data.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }
    #endregion

    #region INTERNAL_METHOD
    /// <summary>
    /// Picks label 11719 when logged in and 11718 otherwise; the first-login button appears only
    /// while the first login reward is not cleared and the player is logged out, and the regular
    /// button takes its place in every other case, so the label is always visible.
    /// </summary>
    void SetFaceBookText(bool Login = false)
    {
        sp_txt_FaceBookLogin.text = Login ? LocalizationMgr.GetMessage(11719) : LocalizationMgr.GetMessage(11718);

        bool isClear = MonoSingleton<PlayerData>.instance.IsClearFirstFaceBookLogin();

        sp_obj_FaceBookFirst.SetActive(!isClear && !Login);
        sp_obj_FaceBook.SetActive(!sp_obj_FaceBookFirst.activeSelf);
        sp_txt_FaceBookLogin.gameObject.SetActive(sp_obj_FaceBookFirst.activeSelf || sp_obj_FaceBook.activeSelf);
    }
    /// <summary>
    /// Stores the new state and swaps the on and off objects, then applies the setting: stamina and
    /// free-draw write PlayerData, the sound options mute with the inverted state, and the push
    /// option only changes visuals until Close.
    /// </summary>
    void SetToggle(OptionType type, bool state)
    {
        m_OptionState[(int)type] = state;

        switch(type)
        {
            case OptionType.Notification_Stamina:
            {
                sp_obj_NotificationStaminatglOn.SetActive(state);
                sp_obj_NotificationStaminatglOff.SetActive(!state);

                MonoSingleton<PlayerData>.instance.LocalPushStamina = state;
            }
            break;
            case OptionType.Notification_KakaoPush:
            {
                sp_obj_KakaoPushOn.SetActive(state);
                sp_obj_KakaoPushOff.SetActive(!state);
            }
            break;
            case OptionType.Notification_FreeDraw:
            {
                sp_obj_NotificationFreeDrawtglOn.SetActive(state);
                sp_obj_NotificationFreeDrawtglOff.SetActive(!state);

                MonoSingleton<PlayerData>.instance.LocalPushFreeDraw = state;
            }
            break;
            case OptionType.Sound_BGM:
            {
                sp_obj_SoundBGMtglOn.SetActive(state);
                sp_obj_SoundBGMtglOff.SetActive(!state);

                SoundMgr.SetBGM_Mute(!state);
            }
            break;
            case OptionType.Sound_SFX:
            {
                sp_obj_SoundSFXtglOn.SetActive(state);
                sp_obj_SoundSFXtglOff.SetActive(!state);

                SoundMgr.SetSoundMute(!state);
            }
            break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only cancels; turning a notification on does not schedule anything here. Disabling free-draw
    /// cancels both the treasure and the character notifications.
    /// </summary>
    void SetNotification()
    {
            if (!MonoSingleton<PlayerData>.instance.LocalPushFreeDraw)
            {
                NativeHelperContainer.pushHelper.CancleScheduleNotification(PushHelper.PushId.FreeDrawTreasure);
                NativeHelperContainer.pushHelper.CancleScheduleNotification(PushHelper.PushId.FreeDrawCharacter);

            }
            if (!MonoSingleton<PlayerData>.instance.LocalPushStamina)
            {
                NativeHelperContainer.pushHelper.CancleScheduleNotification(PushHelper.PushId.UseStamina);


            }
    }

    /// <summary>
    /// Copies the stored nickname into the label; used on opening and after the nickname popup.
    /// </summary>
    void SetNickName()
    {
        sp_txt_NickName.text = MonoSingleton<PlayerData>.instance.m_NickName;
    }
    #endregion
}

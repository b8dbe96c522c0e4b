/*
 * Shows one row of the friend screen and turns its buttons into server calls. Set or
 * SetFriendsInfo stores the row type, the game friend data and the optional platform data, and
 * SetUI then shows only the buttons that type uses; OnListItemActivated redraws a recycled row.
 * Each button wraps the row's friend in a one-element list for PlayerDataMgr. On success, the
 * callback updates this row or tells StageFriend through its static _RefreshFriends and
 * _RefreshInviteTab delegates. Accepting and requesting first check the friend cap from the config
 * table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// One row of the friend screen. By its type it shows a friend with a send-heart button, a friend
/// request with accept and reject, a recommended player with a request button, or a platform friend
/// with an invite button (or the plus row after them).
/// </summary>
public class ListItemFriend : RennoTro.ListItem
{
    public static bool PlustBtnActive;

    public Text sp_txt_NickName { get; set; }
    public Text sp_txt_Score { get; set; }
    public Image sp_img_CharIcon { get; set; }
    public Button sp_btn_Send { get; set; }
    public Button sp_btn_Accept { get; set; }
    public Button sp_btn_Reject { get; set; }
    public Button sp_btn_Request { get; set; }
    public Button sp_btn_Invite { get; set; }
    public GameObject sp_obj_Plus { get; set; }

    /// <summary>
    /// Public; it is null for invite and plus rows, and SetUI reads that as not a game friend,
    /// hiding the score and icon.
    /// </summary>
    public PlayerData.UserFriend m_FriendsInfo;

    /// <summary>
    /// None marks a row that was cleared or never set; SetUI draws nothing for it.
    /// </summary>
    StageFriend.FriendsItemType m_Type = StageFriend.FriendsItemType.None;
    KakaoFriendInfo m_KakaoInfo;

    public Button SendBtnActive
    {
        get { return sp_btn_Send; }
    }

    public override void OnListItemActivated()
    {
        SetUI();
    }

    public void Set(StageFriend.FriendsItemType type, PlayerData.UserFriend info, int index, KakaoFriendInfo kakaoInfo = null)
    {
        // All three pieces of row state are replaced together, so a recycled row never keeps the
        // previous row's platform data.
        m_Type = type;
        m_FriendsInfo = info;
        m_KakaoInfo = kakaoInfo;
        SetUI();
    }

    public void SetFriendsInfo(PlayerData.UserFriend info)
    {
        m_FriendsInfo = info;
        SetUI();
    }

    public void Clear()
    {
        // Resets the type and friend data and hides the row; the platform data stays until the
        // next Set overwrites it.
        m_Type = StageFriend.FriendsItemType.None;
        m_FriendsInfo = null;
        gameObject.SetActive(false);
    }

    public DateTime SendGiftTime()
    {
        // DateTime.MinValue stands for no heart ever sent, so a row without data reports the
        // earliest possible time.
        return m_FriendsInfo != null ? m_FriendsInfo.SendGiftTime : DateTime.MinValue;
    }

    /// <summary>
    /// The friend screen calls this for a used send button: with no argument the cool time is over.
    /// </summary>
    public void RefreshSendBtn(bool isWaiting = false)
    {
        sp_btn_Send.interactable = !isWaiting;
    }

    public void SendBtnActiveUpdate(bool active)
    {
        if (sp_btn_Send != null)
        {
            sp_btn_Send.interactable = active;
        }
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        // Built before the switch, so every server call gets the same one-element list; for
        // platform rows it holds null, and the invite branch does not use it.
        List<PlayerData.UserFriend> one = new List<PlayerData.UserFriend> { m_FriendsInfo };
        switch (go.name)
        {
            case "sp_btn_Send":
                MonoSingleton<PlayerDataMgr>.instance.SendSocialPoint(one, (p, success) =>
                {
                    if (success)
                    {
                        // Disables the button at once; SetUI enables it again only after the cool
                        // time has passed.
                        SendBtnActiveUpdate(false);
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50036, 1, MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SocialPointFromSending"))), s => { }, false);
                        // Counts one gift toward quests with the ReachCount_Gift postcondition.
                        MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.ReachCount_Gift, 1);
                    }
                });
                break;
            case "sp_btn_Accept":
                // Checked before the call, so a full list shows its notice and sends nothing.
                if (IsFriendListFull())
                {
                    return;
                }
                MonoSingleton<PlayerDataMgr>.instance.AcceptGameFriend(one, (p, success) =>
                {
                    if (success)
                    {
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50039, 0, 1)), s => { }, false);
                        // The accepted request leaves this list, and StageFriend removes the row
                        // by its GameObject.
                        RemoveFromList();
                    }
                });
                break;
            case "sp_btn_Reject":
                MonoSingleton<PlayerDataMgr>.instance.DenyGameFriend(one, (p, success) =>
                {
                    if (success)
                    {
                        RemoveFromList();
                    }
                });
                break;
            case "sp_btn_Request":
                if (IsFriendListFull())
                {
                    return;
                }
                MonoSingleton<PlayerDataMgr>.instance.ApplyGameFriend(one, (p, success) =>
                {
                    if (success)
                    {
                        MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.RecommendFreidns, 1);
                        // A sent request hides the recommended row instead of rebuilding the list.
                        Clear();
                    }
                });
                break;
            case "sp_btn_Invite":
                if (m_KakaoInfo == null)
                {
                    return;
                }
                MonoSingleton<PlayerDataMgr>.instance.InviteFriend(m_KakaoInfo.uuid, (p, success) =>
                {
                    if (success)
                    {
                        // Only the invite button is disabled here; the count event and the tab
                        // refresh redraw the rest.
                        sp_btn_Invite.interactable = false;
                        MonoSingleton<ListenerManager>.instance.SendDirectEvent("UpdateFriendCount");
                        if (StageFriend._RefreshInviteTab != null)
                        {
                            StageFriend._RefreshInviteTab();
                        }
                    }
                });
                break;
        }
    }

    bool IsFriendListFull()
    {
        // The list is full when count >= MaxGameFriendNumber; for example, 50 friends with a cap
        // of 50 blocks another one.
        if (MonoSingleton<PlayerData>.instance.GetGameFriendList().Count >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber"))
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50040)), s => { }, false);
            return true;
        }
        return false;
    }

    void RemoveFromList()
    {
        // With no delegate set, the row simply stays where it is.
        if (StageFriend._RefreshFriends != null)
        {
            StageFriend._RefreshFriends(gameObject);
        }
    }

    void SetUI()
    {
        if (sp_txt_NickName == null || m_Type == StageFriend.FriendsItemType.None)
        {
            return;
        }
        // Score and icon show only for game friends; the nickname falls back to the platform
        // profile nickname, then to an empty string.
        bool isFriend = m_FriendsInfo != null;
        // Each type turns on its own action elements and hides the rest, so a recycled row shows
        // no leftover buttons.
        sp_btn_Send.gameObject.SetActive(m_Type == StageFriend.FriendsItemType.Nomal);
        sp_btn_Accept.gameObject.SetActive(m_Type == StageFriend.FriendsItemType.Waiting);
        sp_btn_Reject.gameObject.SetActive(m_Type == StageFriend.FriendsItemType.Waiting);
        sp_btn_Request.gameObject.SetActive(m_Type == StageFriend.FriendsItemType.AddFrends);
        sp_btn_Invite.gameObject.SetActive(m_Type == StageFriend.FriendsItemType.KaKaoInvite);
        sp_obj_Plus.SetActive(m_Type == StageFriend.FriendsItemType.PlusBtn);
        sp_txt_Score.gameObject.SetActive(isFriend);
        sp_img_CharIcon.gameObject.SetActive(isFriend);

        sp_txt_NickName.text = isFriend ? m_FriendsInfo.NickName : m_KakaoInfo != null ? m_KakaoInfo.profile_nickname : string.Empty;
        if (isFriend)
        {
            // Adds thousands separators: 1234567 shows as 1,234,567.
            sp_txt_Score.text = string.Format("{0:#,##0}", m_FriendsInfo.BestScroe);
            ItemInfo character = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_FriendsInfo.ItemId);
            if (character != null)
            {
                sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(character.Icon);
            }
        }
        if (m_Type == StageFriend.FriendsItemType.Nomal)
        {
            // As "send to all" decides: a heart can go once the last one is older than the cool time.
            DateTime basic = MonoSingleton<PlayerData>.instance.FriendGiftRefreshTime.AddSeconds(-MonoSingleton<ConfigTableMgr>.instance.GetConfigData("CoolTime_SendSocialPointToFriend"));
            // Example: a refresh time of 12:00:00 with a cool time of 3600 gives 11:00:00. A heart
            // sent at 10:59 leaves the button live, while one sent at 11:30 disables it.
            sp_btn_Send.interactable = basic >= m_FriendsInfo.SendGiftTime;
        }
        // Reset on every redraw, which undoes an earlier invite's disable on a recycled row.
        sp_btn_Invite.interactable = true;
    }
}

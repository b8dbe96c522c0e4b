/*
 * A row in the rare-character brag picker. It shows a friend's nickname and toggles between a
 * select button and a selected button. Each change is reported to
 * StageBoastRareCharacter.m_AddAndRemoveFriends, with true to add the friend and false to remove
 * them. SelectNotFull is set from outside and blocks new picks, but it never blocks deselection.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One platform friend in the rare-character brag picker. Tapping selects the friend (while the
/// picker is not full) and shows sp_btn_Selected; tapping that deselects. StageBoastRareCharacter
/// keeps the selection through its m_AddAndRemoveFriends delegate.
/// </summary>
public class ListItemCharacterBoast : RennoTro.ListItem
{
    public Text sp_txt_NickName { get; set; }
    public Button sp_btn_Select { get; set; }
    public Button sp_btn_Selected { get; set; }

    /// <summary>
    /// Public and true by default; while it is false, tapping select does nothing, and deselecting
    /// still works.
    /// </summary>
    public bool SelectNotFull = true;

    PlayerData.UserFriend m_FriendInfo;

    public override void init()
    {
        // Every row starts unselected, so the selected button stays hidden until select is tapped.
        sp_btn_Selected.gameObject.SetActive(false);
    }

    public override void OnListItemActivated()
    {
        SettingUI(m_FriendInfo);
    }

    public void SettingUI(PlayerData.UserFriend info)
    {
        m_FriendInfo = info;
        if (sp_txt_NickName == null || info == null)
        {
            return;
        }
        sp_txt_NickName.text = info.NickName;
    }

    public PlayerData.UserFriend GetFriendInfo()
    {
        return m_FriendInfo;
    }

    public void SetButtonAble(bool able)
    {
        sp_btn_Select.interactable = able;
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        // Without friend data or a listener, a tap changes nothing, so the shown state never
        // drifts from the picker's selection.
        if (m_FriendInfo == null || StageBoastRareCharacter.m_AddAndRemoveFriends == null)
        {
            return;
        }
        switch (go.name)
        {
            case "sp_btn_Select":
                // The activeSelf check stops a second tap from reporting the same friend twice.
                if (SelectNotFull && !sp_btn_Selected.gameObject.activeSelf)
                {
                    sp_btn_Selected.gameObject.SetActive(true);
                    StageBoastRareCharacter.m_AddAndRemoveFriends(true, m_FriendInfo);
                }
                break;
            case "sp_btn_Selected":
                sp_btn_Selected.gameObject.SetActive(false);
                StageBoastRareCharacter.m_AddAndRemoveFriends(false, m_FriendInfo);
                break;
        }
    }
}

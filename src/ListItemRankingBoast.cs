/*
 * Shows one friend row on the boast ranking screen, with icon, name, medal, score and a select
 * toggle. SettingUI stores the friend and fills the row; OnListItemActivated clears the selected
 * marker and redraws from that stored friend. Update keeps the select button's interactable state
 * in step with CheckSendMessage each frame. CheckSendMessage applies a one-minute wait per
 * platform id, read from PlayerPrefs, and SeletUserSet reports each select or deselect through
 * StageRankingBoast.m_AddAndRemoveFriends.
 */
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// Required GameObjects 
/// 1. sp_img_CharIcon
/// 2. sp_txt_Name 
/// 3. sp_btn_Select 
/// 4. sp_btn_Selected
/// 5. sp_txt_SeletBtnTitle
/// 6. sp_txt_SeletedBtnTitle
/// </summary>

public class ListItemRankingBoast : ListItem 
{
#region UIObjects
	public Image sp_img_CharIcon { get; set; }
	public Text sp_txt_Name { get; set; }
	public Button sp_btn_Select { get; set; }
	public Button sp_btn_Selected { get; set; }	

	public Text sp_txt_SeletBtnTitle { get; set; }
	public Text sp_txt_SeletedBtnTitle { get; set; }
	
	public Image sp_img_MedalIcon { get; set; }
	public Text sp_txt_Grade { get; set; }
	public Text sp_txt_Score { get; set; }	
#endregion

#region Members
	/// <summary>
	/// Starts false and is set true in init; while false, Update turns the select button off.
	/// </summary>
	public bool SelectNotFull = false; 	
	private PlayerData.UserFriend m_UserFriends;
	private bool sendcheck = false;
#endregion 

#region Overridings
	public override void init()
	{
		sp_txt_SeletBtnTitle.text = LocalizationMgr.GetMessage(10248);
		sp_txt_SeletedBtnTitle.text = LocalizationMgr.GetMessage(10249);

		SelectNotFull = true;
	}
	
	/// <summary>
	/// Hiding the selected marker before redrawing makes a reused row start unselected.
	/// </summary>
	public override void OnListItemActivated()
	{
		sp_btn_Selected.gameObject.SetActive(false);	
        SettingUI(m_UserFriends);
	}
	
	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);

		switch (go.name)
        {
            case "sp_btn_Select":
                SeletUserSet(true);
				break;
            case "sp_btn_Selected":
                SeletUserSet(false);
                break;			
        }
	}
#endregion

#region Methods

    /// <summary>
    /// First returns false if either side disallows the message. If no BoastKakaoCount is stored
    /// (count 0), it returns true. Otherwise it looks for a stored time for this id: with a time T,
    /// at T+30s it returns false, and from T+1min it deletes both keys and returns true.
    /// </summary>
    public bool CheckSendMessage(string platid)
    {
        int localCount = PlayerPrefs.GetInt("BoastKakaoCount");

        KakaoFriendInfo platFriend = PlayerData.instance.GetPlatformFriendInfo(m_UserFriends.PlatformId);
        if (PlayerData.instance.IsAllowToSendKakaoMsg(platFriend) == false || m_UserFriends.AllowToReceiveKakaoMsg == false)
        {
            return false;
        }

        for (int i = 0; i < localCount; ++i)
        {
            if (PlayerPrefs.GetString("BoastKakao_Time_" + platid) != string.Empty)
            {
                System.DateTime time;
                System.DateTime.TryParse(PlayerPrefs.GetString("BoastKakao_Time_" + platid), out time);
                string messageid = PlayerPrefs.GetString("BoastKakao_PlatID_" + platid);
                // Reaching the one-minute mark also clears the stored keys, so later calls return
                // true without checking the time.
                if (time.AddMinutes(1) <= System.DateTime.Now && platid == messageid)
                {
                    PlayerPrefs.DeleteKey("BoastKakao_PlatID_" + platid);
                    PlayerPrefs.DeleteKey("BoastKakao_Time_" + platid);

                    return true;
                }
                else if (time.AddMinutes(1) > System.DateTime.Now && platid == messageid)
                {
                    return false;
                }
            }
        }
        return true;

    }

    /// <summary>
    /// Runs every frame, so it overrides any interactable value set by SettingUI or SetButtonAble
    /// while SelectNotFull is true.
    /// </summary>
    void Update()
    {
        if (sp_btn_Select != null && m_UserFriends != null && SelectNotFull)
        {
            sp_btn_Select.interactable = CheckSendMessage(m_UserFriends.PlatformId );
            
        }
        else if (SelectNotFull == false && sp_btn_Select.interactable)
        {
            sp_btn_Select.interactable = false;
        }
    }

	/// <summary>
	/// Only a permitted friend is passed to the StageRankingBoast callback, and the selected marker
	/// follows IsSelect. Otherwise a one-button popup is shown and nothing is recorded.
	/// </summary>
	private void SeletUserSet(bool IsSelect)
	{
		if (m_UserFriends == null)
		{
			return ;
		}


		KakaoFriendInfo platFriend = PlayerData.instance.GetPlatformFriendInfo(m_UserFriends.PlatformId);
        if (PlayerData.instance.IsAllowToSendKakaoMsg(platFriend) && m_UserFriends.AllowToReceiveKakaoMsg)
        {
		
			if (StageRankingBoast.m_AddAndRemoveFriends != null)
			{
				StageRankingBoast.m_AddAndRemoveFriends(IsSelect, m_UserFriends);
			}
            
            sp_btn_Selected.gameObject.SetActive(IsSelect);
		}
        else
        {
            int message = 50060;
            // The iOS text replaces the default only when the friend's talk_os is "ios" and the
            // config value is 0.
            if (platFriend.talk_os == "ios" && ConfigTableMgr.instance.GetConfigData("AllowToSendKakaoInviteMsgToiOSUser") == 0)
            {
                message = 50074;
            }
            
            StageMgr.instance.OpenPopup("StageBasicPopup", 
                                UTIL.Hash(
                                "Type", "OneBtn", 
                                "Text", LocalizationMgr.GetMessage(message) ),
                                 (str2) => { return; }, false);
        }
	}


	/// <summary>
	/// The friend is stored before the icon check, so OnListItemActivated can redraw later with the
	/// same data.
	/// </summary>
	public void SettingUI(PlayerData.UserFriend friendsinfo)
	{
		m_UserFriends = friendsinfo;
		if (sp_img_CharIcon == null)
		{
			return ;
		}

		// The sprite name is the item's Icon with "nr" appended.
		sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(ItemTableMgr.instance.GetItemData(m_UserFriends.ItemId).Icon + "nr");
		
		sp_txt_Name.text = m_UserFriends.NickName;
		
		if (StageRankingBoast.m_MedalIconSet != null)
		{
			StageRankingBoast.m_MedalIconSet(friendsinfo.Rank, sp_img_MedalIcon, sp_txt_Grade);
		}
		sp_txt_Score.text = friendsinfo.BestScroe.ToString();
		sp_btn_Select.interactable = CheckSendMessage(m_UserFriends.PlatformId);


		KakaoFriendInfo platFriend = PlayerData.instance.GetPlatformFriendInfo(m_UserFriends.PlatformId);
		// Permission is applied after the cooldown result, so a disallowed friend ends up with the
		// button off. While SelectNotFull is true, the next Update replaces this with the
		// CheckSendMessage result.
		SetButtonAble(PlayerData.instance.IsAllowToSendKakaoMsg(platFriend) && m_UserFriends.AllowToReceiveKakaoMsg);

	}
	
	public void SetButtonAble(bool isOn)
	{
		sp_btn_Select.interactable = isOn;
	}
	
	public PlayerData.UserFriend GetFriendInfo()
	{
		return m_UserFriends;
	}
#endregion
}

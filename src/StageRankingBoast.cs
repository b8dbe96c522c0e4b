/*
 * Shows a popup where the player picks friends from the friend ranking and sends them a boast
 * message. Each open rebuilds FriendsList from the friend rank list: nonzero ranks after the
 * current own rank and up to the previous total rank, without the player's own entry. The message
 * permission is copied in from the platform friend list. Rows are then bound either through the
 * looping scroll or through the pooled list, as GameDefine.DynamicScrollOn decides. Row toggles
 * come back through the static m_AddAndRemoveFriends delegate to AddAndRemoveFriends, which keeps
 * SelectUserFriends and the send button in step. Sending opens StagePopupBoast with a copy of the
 * selection and then resets every row.
 */
using RennoTro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StageRankingBoast : Stage {

    /// <summary>
    /// 컨텐츠 스코프를 줄여주기위한 델리게이트
    /// </summary>
    /// <param name="IsAdd">true면 add, false면 remove</param>
    /// <param name="friends">대상 친구</param>
    public delegate void FriendsSelect(bool IsAdd, PlayerData.UserFriend friends);
    /// <summary>
    /// Static, so rows can report a toggle without holding this popup; init attaches
    /// AddAndRemoveFriends to it.
    /// </summary>
    public static FriendsSelect m_AddAndRemoveFriends;

    /// <summary>
    /// Row pool for the non-dynamic mode; NomalScrollInit grows it and only hides extra rows.
    /// </summary>
    private ListItemManager<ListItemRankingBoast> m_BoastList = new ListItemManager<ListItemRankingBoast>();

    public Text sp_txt_Title { get; set; }
    public Text sp_txt_Info { get; set; }
    public Text sp_txt_Info2 { get; set; }
    public Text sp_txt_Info3 { get; set; }
    public Text sp_txt_CancelBtnTitle { get; set; } //취소
    public Text sp_txt_SendBtnTitle { get; set; } // 보내기

    public Button sp_btn_SendBtn { get; set; }

    /// <summary>
    /// Taken from sp_obj_ScrollView in init and used only when DynamicScrollOn is set.
    /// </summary>
    private LoopVerticalScrollRect scrollView;

    public GameObject sp_obj_Holder { get; set; }
    public GameObject sp_obj_ScrollView { get; set; }

    public Image sp_img_Medal { get; set; }
    public Text sp_txt_Grade { get; set; }      //n위
    public Image sp_img_CharIcon { get; set; }
    public Text sp_txt_NicName { get; set; }

    public Text sp_txt_Score { get; set; }

    /// <summary>
    /// MyRankSetting writes FriendsList.Count here.
    /// </summary>
    public Text sp_txt_upScore { get; set; }

    /// <summary>
    /// Friends picked for sending; emptied on every open, after sending and in ClearUI.
    /// </summary>
    List<PlayerData.UserFriend> SelectUserFriends = new List<PlayerData.UserFriend>();
    /// <summary>
    /// Source of every row; rebuilt at each open, and row index i always shows FriendsList[i].
    /// </summary>
    List<PlayerData.UserFriend> FriendsList = new List<PlayerData.UserFriend>();

    public override void init ()
    {
        scrollView = sp_obj_ScrollView.GetComponent<LoopVerticalScrollRect>();

        // Both delegates are static, so each init adds this instance's handlers with +=.
        m_AddAndRemoveFriends += AddAndRemoveFriends;
        m_MedalIconSet += MedalUISet;

        LocalInit();
        // In the non-dynamic mode the pool is still empty here, so ClearUI only disables the send
        // button and clears the selection.
        ClearUI();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        PopupCallback = callback;

        // The platform list is used below only to copy the message permission.
        List<PlayerData.UserFriend> friendslist = MonoSingleton<PlayerData>.instance.GetPlatformFriendList();
        SelectUserFriends.Clear();      //친구선택창이 열릴때마다 초기화
        sp_btn_SendBtn.interactable = false;

        // Example: previous total rank 10 and current rank 4 keep friends ranked 5 to 10, and rank
        // 0 is always dropped.
        FriendsList = MonoSingleton<PlayerData>.instance.GetFriendRankList().FindAll(item =>
        {
            return (item.Rank != 0 &&
                    item.Rank <= MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank &&     
                    item.Rank > MonoSingleton<PlayerData>.instance.GetFriendMyRank().Rank);    
        });
        // Also drops any entry carrying the player's own UserId.
        FriendsList = FriendsList.FindAll(item => item.UserId != MonoSingleton<PlayerData>.instance.GetFriendMyRank().UserId);   //본인 리스트 제외

        for(int i = 0; i < FriendsList.Count; i++)
        {
            // A platform friend matches only when both PlatformId and UserId agree.
            PlayerData.UserFriend findfriend = friendslist.Find(item => (item.PlatformId == FriendsList[i].PlatformId && item.UserId == FriendsList[i].UserId));
            if (findfriend != null)
            {
                KakaoFriendInfo fridndInfo = MonoSingleton<PlayerData>.instance.GetPlatformFriendInfo(findfriend.PlatformId);
                // Only AllowToReceiveKakaoMsg is copied; friends without a match keep their own
                // value.
                FriendsList[i].AllowToReceiveKakaoMsg = findfriend.AllowToReceiveKakaoMsg;
            } 
        }

        // The same flag picks the branch in every row loop of this class, so both modes have to
        // stay in step.
        if (GameDefine.DynamicScrollOn)
        {
            RefreshScroll();
        }
        else
        {
            NomalScrollInit();
        }

        // Runs after FriendsList is built, because it shows its count.
        MyRankSetting();
        BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
    }
    
    protected override void setVariable()
    {
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch(go.name)
        {
            case "Button_Cancel":
                ClearUI();
                StageMgr.instance.CloseCurPopup(true, false);
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
                break;
            case "sp_btn_SendBtn":
                // new List copies SelectUserFriends, so the Clear below does not empty the list
                // handed to the boast popup; "Value" is the player's own BestScroe, and the result
                // callback is ignored.
                MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupBoast", Hash("FriendsInfo", new List<PlayerData.UserFriend>(SelectUserFriends), "TemplateId", PlatformHelper.kakao_gamemsg_newrecordIdTemplateId, "Value", MonoSingleton<PlayerData>.instance.GetFriendMyRank().BestScroe), (str) => {
                });
                SelectUserFriends.Clear();
                // Send stays disabled until AddAndRemoveFriends adds a new pick.
                sp_btn_SendBtn.interactable = false;

                // Clears the check marks and reopens selection on every visible item after
                // sending; SelectUserFriends is cleared as well.
                if (GameDefine.DynamicScrollOn)
                {
                    ListItemRankingBoast[] objList = sp_obj_Holder.transform.GetComponentsInChildren<ListItemRankingBoast>();
                    foreach (var item in objList)
                    {
                        item.sp_btn_Selected.gameObject.SetActive(false);       //보내기 후 선택 다 풀기
                        item.SelectNotFull = true;
                    }
                }
                else
                {
                    for (int i = 0; i < m_BoastList.GetList().Count; i++)
                    {
                        m_BoastList.GetList()[i].sp_btn_Selected.gameObject.SetActive(false);       //보내기 후 선택 다 풀기
                        m_BoastList.GetList()[i].SelectNotFull = true;
                    }
                }
                break;

        }
    }
    
    void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(11202);
        sp_txt_Info.text = LocalizationMgr.GetMessage(11213);
        sp_txt_Info2.text = LocalizationMgr.GetMessage(11204);
        sp_txt_Info3.text = LocalizationMgr.GetMessage(11205);
        sp_txt_CancelBtnTitle.text = LocalizationMgr.GetMessage(11206);
        sp_txt_SendBtnTitle.text = LocalizationMgr.GetMessage(11207);
    }
     
    /// <summary>
    /// init attaches MedalUISet, so rows can style their medal with the same rank rules as the
    /// header.
    /// </summary>
    public delegate void MedalIconSet(int rank, Image medalicon, Text grade);
    public static MedalIconSet m_MedalIconSet;

    void RefreshScroll()
    {
        // Updates the item count at every open so the scroll follows the newly filtered list.
        scrollView.ChangeTotalCount(FriendsList.Count);    //추가삭제 될때마다

        // An empty holder means the first open: Init gets the row factory and the binder. Later
        // opens reuse the existing rows and only refresh them.
        if (sp_obj_Holder.transform.childCount <= 0)
        {    
            scrollView.Init(FriendsList.Count, InstantiateItemForDynamicScroll, setItemData);
        }
        else
        {
            scrollView.RefreshScroll();
        }
    }

    void NomalScrollInit()
    {
        // Binds rows to the filtered FriendsList; rows are
        // created only when the pool is too short and leftovers are hidden rather than destroyed.
        List<PlayerData.UserFriend> friendslist = FriendsList;
      
        for(int i = 0; i < friendslist.Count; i++)
        {
            if(m_BoastList.GetList().Count <= i)
            {
                m_BoastList.Add(sp_obj_Holder, "ListItemRankingBoast");
            }
            m_BoastList.GetList()[i].SettingUI(friendslist[i]);
            m_BoastList.GetList()[i].gameObject.SetActive(true);
        }

        for(int i = friendslist.Count; i < m_BoastList.GetList().Count; i++)
        {
            m_BoastList.GetList()[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The sent-message cap comes first: once the selection reaches kakao_remaining_gamemsg_count,
    /// message 50063 is shown and the method returns without touching the rows or the send button.
    /// Example of the next check: with MaxBoostCharacterNumber 3, a pick at three selected is still
    /// added (3 &gt; 3 is false), and only at four selected does selectNotFull turn false.
    /// </summary>
    void AddAndRemoveFriends(bool IsAdd, PlayerData.UserFriend friends)
    {
        bool selectNotFull = true;
        if (IsAdd)
        {
            if(SelectUserFriends.Count >= PlatformHelper.kakao_remaining_gamemsg_count)
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn",
                                                                        "Text", LocalizationMgr.GetMessage(50063)), (str2) => {
                    return;
                });
                return;
            }

            if (SelectUserFriends.Count > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxBoostCharacterNumber"))
            {
                selectNotFull = false;
            }
            else
            {
                //list에 이미 추가한 친구는 안들어오게
                if (SelectUserFriends.Find(item => item.PlatformId == friends.PlatformId) == null)
                {
                    SelectUserFriends.Add(friends);
                }
                else
                {
                    if (GameDefine.DynamicScrollOn)
                    {
                        ListItemRankingBoast[] objList = sp_obj_Holder.transform.GetComponentsInChildren<ListItemRankingBoast>();
                        foreach (var item in objList)
                        {
                            if (item.GetFriendInfo().PlatformId == friends.PlatformId &&
                                item.GetFriendInfo().UserId == friends.UserId)
                            {
                                item.sp_btn_Selected.gameObject.SetActive(false);
                                break;
                            }
                        }
                    }
                    else
                    {
                        for(int i = 0; i < m_BoastList.GetList().Count; i++)
                        {
                            if (m_BoastList.GetList()[i].GetFriendInfo().PlatformId == friends.PlatformId &&
                                m_BoastList.GetList()[i].GetFriendInfo().UserId == friends.UserId)
                            {
                                m_BoastList.GetList()[i].sp_btn_Selected.gameObject.SetActive(false);
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Any removal marks the selection as not full again.
            SelectUserFriends.Remove(friends);  // remove
            selectNotFull = true;
        }

        // Every row gets the new SelectNotFull, but SetButtonAble is only called to disable; when
        // space frees up, the buttons are not re-enabled here.
        if (GameDefine.DynamicScrollOn)
        { 
            ListItemRankingBoast[] objList = sp_obj_Holder.transform.GetComponentsInChildren<ListItemRankingBoast>();
            foreach (var item in objList)
            {
                item.SelectNotFull = selectNotFull;     //더 이상 선택할 수 없음
                if(!selectNotFull)
                {
                    item.SetButtonAble(selectNotFull);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_BoastList.GetList().Count; i++)
            {
                m_BoastList.GetList()[i].SelectNotFull = selectNotFull;     //더 이상 선택할 수 없음
                if (!selectNotFull)
                {
                    m_BoastList.GetList()[i].SetButtonAble(selectNotFull);
                }
            }
        }

        // Send is enabled only while at least one friend is selected.
        if (SelectUserFriends.Count <= 0)   
        {
            sp_btn_SendBtn.interactable = false;
        }
        else
        {
            sp_btn_SendBtn.interactable = true;
        }
    }

    /// <summary>
    /// Unchecks every row, re-enables the row buttons and empties the selection; runs in init and
    /// on cancel.
    /// </summary>
    void ClearUI()
    {
        sp_btn_SendBtn.interactable = false;

        if (GameDefine.DynamicScrollOn)
        {
            ListItemRankingBoast[] objList = sp_obj_Holder.transform.GetComponentsInChildren<ListItemRankingBoast>();
            foreach (var item in objList)
            {
                item.sp_btn_Selected.gameObject.SetActive(false);
                item.SetButtonAble(true);
            }
        }
        else
        {
            for (int i = 0; i < m_BoastList.GetList().Count; i++)
            {
                m_BoastList.GetList()[i].sp_btn_Selected.gameObject.SetActive(false);
                m_BoastList.GetList()[i].SetButtonAble(true);
            }
        }
        SelectUserFriends.Clear();
    }

    void MyRankSetting()
    {
        PlayerData.UserFriend myrankingdata = MonoSingleton<PlayerData>.instance.GetFriendMyRank();

        MedalUISet(myrankingdata.Rank, sp_img_Medal, sp_txt_Grade);

        // The icon is the item of the current character's id, with "nr" appended to its sprite
        // name.
        sp_img_CharIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(MonoSingleton<PlayerData>.instance.GetCharacterID(MonoSingleton<PlayerData>.instance.m_CurCharacterUID)).Icon + "nr");
        sp_txt_NicName.text = myrankingdata.NickName;
        sp_txt_Score.text = myrankingdata.BestScroe.ToString();
        sp_txt_upScore.text = FriendsList.Count.ToString();
    }

    /// <summary>
    /// Rank 0 hides both the medal and the number; ranks 1 to 3 show the gold, silver or bronze
    /// sprite named in the string config; any other rank, for example 7, hides the medal and shows
    /// "7".
    /// </summary>
    void MedalUISet(int rank, Image medalicon, Text grade)
    {
        medalicon.gameObject.SetActive(true);

        switch (rank)
        {
            case 0:
                medalicon.gameObject.SetActive(false);
                grade.gameObject.SetActive(false);
                break;
            case 1:
                grade.gameObject.SetActive(false);
                medalicon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("RankingMedalGold"));
                break;
            case 2:
                grade.gameObject.SetActive(false);
                medalicon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("RankingMedalSilver"));
                break;
            case 3:
                grade.gameObject.SetActive(false);
                medalicon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("RankingMedalBronze"));
                break;
            default:
                medalicon.gameObject.SetActive(false);
                grade.gameObject.SetActive(true);
                grade.text = rank.ToString();
                break;
        }
    }

    /// <summary>
    /// Returns at once if the scroll is already initialised; otherwise it creates one row under
    /// holder, initialises the scroll and binds that row to index 0.
    /// </summary>
    void firstAddToDynamicScroll(GameObject holder, DynamicVerticalScroll scroll)
    {
        if (scroll.IsInit) return;

        GameObject rankItemObj = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemRankingBoast", "ListItemRankingBoast");
        GameObject fisrtDynamicScroll = Instantiate(rankItemObj, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Radical.SetParent(fisrtDynamicScroll.transform, holder);
        fisrtDynamicScroll.transform.localScale = new Vector3(1f, 1f, 1f);

        scroll.Init(InstantiateItemForDynamicScroll, setItemData);
        setItemData(fisrtDynamicScroll, 0);
    }

    /// <summary>
    /// Row factory for the looping scroll: it instantiates the prefab under sp_obj_Holder at unit
    /// scale; the as cast gives null if the root is not a RectTransform.
    /// </summary>
    RectTransform InstantiateItemForDynamicScroll()
    {
        RectTransform rect = null;
        GameObject rankItemObj = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemRankingBoast", "ListItemRankingBoast");
        GameObject obj = Instantiate(rankItemObj, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        Radical.SetParent(obj.transform, sp_obj_Holder);
        obj.transform.localScale = new Vector3(1f, 1f, 1f);

        rect = obj.transform as RectTransform;

        return rect;
    }

    /// <summary>
    /// An index at or past FriendsList.Count leaves the row as it was.
    /// </summary>
    void setItemData(GameObject _obj, int _index)
    {
        if (FriendsList.Count > _index)
        {
            ListItemRankingBoast ringItem = _obj.transform.GetComponent<ListItemRankingBoast>();
            ringItem.SettingUI(FriendsList[_index]);
        }    
    }
}

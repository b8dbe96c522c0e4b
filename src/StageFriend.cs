/*
 * Runs a friends popup with three tabs: the friend list, pending requests plus recommendations,
 * and platform invites. TabController shows the chosen tab, asks PlayerDataMgr for fresh data
 * where needed and fills the tab in its callback. Rows are built in one of two ways, picked by
 * GameDefine.DynamicScrollOn: a LoopVerticalScrollRect that creates and fills cells through
 * InstantiateItemForDynamicScroll and setItemData, or reusable ListItemManager pools that are
 * grown and hidden by hand. nowHolder is shared state: it records which holder was filled last,
 * and the refresh and cell callbacks read it to choose their list. init must run first, because it
 * builds the reward slot lists and assigns the static delegates that other code calls.
 */
using static CustomNetwork;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RennoTro;
using TangentFramework;
using static TangentFramework.HttpNetwork;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stage popup that also registers itself with ListenerManager so HandleEvent can update the invite
/// count when friend totals change.
/// </summary>
public class StageFriend : Stage, IListener
{
    /// <summary>
    /// Row kinds passed to ListItemFriend.Set; TabController and NomalScrollInit branch on these
    /// values, and None marks a popup table that has already been consumed.
    /// </summary>
    public enum FriendsItemType
    {
        Nomal = 1,
        Waiting = 2,
        AddFrends = 3,
        KaKaoInvite = 4,
        FaceBookInvte = 5,
        PlusBtn = 6,
        None = 7
    }

    /// <summary>
    /// Signature of the per-row refresh that init binds to Refresh or NomalScrollRefresh.
    /// </summary>
    public delegate void RefreshFriends(GameObject obj);
    public delegate void RefreshInvireTab();
    /// <summary>
    /// Signature matches TabController, which init assigns to ScrollRefresh so callbacks can switch
    /// or rebuild a tab by name.
    /// </summary>
    public delegate void TabCtrlFunc(GameObject OnBtn, string name);

    /// <summary>
    /// Serialized for the inspector; no method in this class reads it.
    /// </summary>
    [SerializeField]
    private FriendsItemType m_FriendsType = FriendsItemType.Nomal;

    /// <summary>
    /// Pool of recommendation rows under sp_obj_AddFriendsHolder, filled by AddFriendsUpdate and
    /// cleared by the request-all button.
    /// </summary>
    private ListItemManager<ListItemFriend> m_AddFriendsList = new ListItemManager<ListItemFriend>();
    /// <summary>
    /// The five lists from here down are parallel: init adds slots 1 to 4 in order, so index i in
    /// each list refers to the same reward slot.
    /// </summary>
    List<Image> m_ItemIcon = new List<Image>();
    List<GameObject> m_ItemCountObj = new List<GameObject>();
    List<Text> m_ItemCount = new List<Text>();
    List<Text> m_ItemText = new List<Text>();
    List<Text> m_InviteCount = new List<Text>();
    List<GameObject> m_InviteReceiveReward = new List<GameObject>();

    /// <summary>
    /// Taken from sp_obj_DynamicFriendsScrollView in init; only used when DynamicScrollOn is set.
    /// </summary>
    LoopVerticalScrollRect FriendsDynamicScroll;

    LoopVerticalScrollRect RecommendedDynamicScroll;

    /// <summary>
    /// Non-dynamic pool for the friends tab and, through NomalScrollRefresh and NomalScrollInit,
    /// also for the pending list, so row i stays matched to entry i of whichever list was drawn
    /// last.
    /// </summary>
    private ListItemManager<ListItemFriend> m_FriendsList = new ListItemManager<ListItemFriend>();
    /// <summary>
    /// Pool for Kakao invite rows plus the optional plus button; the Facebook path in
    /// NomalScrollInit does not use it.
    /// </summary>
    private ListItemManager<ListItemFriend> m_InviteList = new ListItemManager<ListItemFriend>();

    int[] m_InviteFriendsCount;//친구 추가현황을 적는 필드

    public static TabCtrlFunc ScrollRefresh;//tab버튼을 눌럿을 때 실행할 함수에 대한 필드

    public static RefreshFriends _RefreshFriends;//FriendTab의 전달한 index의 button에 대한 리프레시 함수

    public static RefreshInvireTab _RefreshInviteTab;

    GameObject nowHolder = null;//현재 선택된 탭

    //팔로우 관련 필드
    public Text sp_txt_Title { get; set; }
    /// <summary>
    /// Assigned from outside like the other sp_ properties; SetAlarm only toggles the recommend
    /// alarm.
    /// </summary>
    public GameObject sp_obj_FriendAlarm { get; set; }
    public GameObject sp_obj_RecommendAlarm { get; set; }

    public GameObject sp_obj_FriendsOn { get; set; }
    public Text sp_txt_FirendsOnTitle { get; set; }
    public Text sp_txt_FirendsOffTitle { get; set; }

    public GameObject sp_obj_FriendsTab { get; set; }
    public Text sp_txt_FriendsTitleInfo { get; set; }
    public Text sp_txt_KakaoTitle { get; set; }
    public Text sp_txt_KakaoCount { get; set; }
    public Text sp_txt_FriendsLabel { get; set; }
    public Text sp_txt_FriendsCount { get; set; }
    public Text sp_txt_FriendsMaxCount { get; set; }
    public Text sp_txt_AllSendBtnTitle { get; set; }
    public GameObject sp_obj_FriendsHolder { get; set; }
    public GameObject sp_obj_DynamicFriendsScrollView { get; set; }
    
    public GameObject sp_obj_RecommendedOn { get; set; }
    public Text sp_txt_RecommendedOnTitle { get; set; }
    public Text sp_txt_RecommendedOffTitle { get; set; }
    
    public GameObject sp_obj_RecommendedTab { get; set; }
    public Text sp_txt_RecommendedTitleInfo { get; set; }
    public Text sp_txt_Pending { get; set; }
    public Text sp_txt_PendingCount { get; set; }
    public Text sp_txt_PendingCountMax { get; set; }
    public Text sp_txt_RejectAllTitle { get; set; }
    public Text sp_txt_AcceptAllTitle { get; set; }
    public GameObject sp_obj_RecommendedHolder { get; set; }
    public GameObject sp_obj_DynamicRecommendedScrollView { get; set; }
    public Text sp_txt_RefreshTitle { get; set; }
    public Text sp_txt_RequestAllTitle { get; set; }
    public GameObject sp_obj_AddFriendsHolder { get; set; }

    public GameObject sp_obj_InviteOn { get; set; }
    public Text sp_txt_InviteOnTitle { get; set; }
    public Text sp_txt_InviteOffTitle { get; set; }

    public GameObject sp_obj_InviteTab { get; set; }
    public Text sp_txt_InviteTitleInfo { get; set; }
    public Text sp_txt_InviteFriendsLabel { get; set; }
    public Text sp_txt_NumBerOfInvite { get; set; }
    public Text sp_txt_NumBerOfInviteSuv { get; set; }
    public Text sp_txt_TitleInviteCount { get; set; }
    public Image sp_img_ItemIcon1 { get; set; }
    public GameObject sp_obj_ItemCountObj1 { get; set; }
    public Text sp_txt_ItemCount1 { get; set; }
    public Text sp_txt_InviteCount1 { get; set; }
    public Text sp_txt_ItemName1 { get; set; }
    public Image sp_img_ItemIcon2 { get; set; }
    public GameObject sp_obj_ItemCountObj2 { get; set; }
    public Text sp_txt_ItemCount2 { get; set; }
    public Text sp_txt_InviteCount2 { get; set; }
    public Text sp_txt_ItemName2 { get; set; }
    public Image sp_img_ItemIcon3 { get; set; }
    public GameObject sp_obj_ItemCountObj3 { get; set; }
    public Text sp_txt_ItemCount3 { get; set; }
    public Text sp_txt_InviteCount3 { get; set; }
    public Text sp_txt_ItemName3 { get; set; }
    public Image sp_img_ItemIcon4 { get; set; }
    public GameObject sp_obj_ItemCountObj4 { get; set; }
    public Text sp_txt_ItemCount4 { get; set; }
    public Text sp_txt_InviteCount4 { get; set; }
    public Text sp_txt_ItemName4 { get; set; }
    public GameObject sp_obj_ItemReceive1 { get; set; }
    public GameObject sp_obj_ItemReceive2 { get; set; }
    public GameObject sp_obj_ItemReceive3 { get; set; }
    public GameObject sp_obj_ItemReceive4 { get; set; }
    
    public Text sp_txt_InviteNotice { get; set; }

    public GameObject sp_obj_InviteHolder { get; set; }
    public GameObject sp_obj_DynamicInviteScrollView { get; set; }
    public GameObject sp_obj_InviteTabActive { get; set; }

    /// <summary>
    /// One-time setup: fills the reward slot lists, picks the row refresh delegate for the active
    /// scroll mode, localizes the static texts and zeroes the counters.
    /// </summary>
    public override void init()
    {
        StageLobby.instance.SetTitleFont(sp_txt_Title);
        MonoSingleton<ListenerManager>.instance.AddListener(this);//추가 이벤트를 실행하기 위한 리스너 시작
        
        // Keys of the invite reward table; InviteTabInfoInfo and GetRewardUISet read indexes 1 to
        // 4, so this array needs at least five entries.
        m_InviteFriendsCount = InvitePlatformRewardTableMgr.instance.GetInviteRewardKeyList();

        // Adding in slot order 1 to 4 ties list index i to receive marker i + 1.
        m_InviteReceiveReward.Add(sp_obj_ItemReceive1);
        m_InviteReceiveReward.Add(sp_obj_ItemReceive2);
        m_InviteReceiveReward.Add(sp_obj_ItemReceive3);
        m_InviteReceiveReward.Add(sp_obj_ItemReceive4);

        m_ItemIcon.Add(sp_img_ItemIcon1);
        m_ItemCountObj.Add(sp_obj_ItemCountObj1);
        m_ItemCount.Add(sp_txt_ItemCount1);
        m_ItemText.Add(sp_txt_ItemName1);
        m_InviteCount.Add(sp_txt_InviteCount1);

        m_ItemIcon.Add(sp_img_ItemIcon2);
        m_ItemCountObj.Add(sp_obj_ItemCountObj2);
        m_ItemCount.Add(sp_txt_ItemCount2);
        m_ItemText.Add(sp_txt_ItemName2);
        m_InviteCount.Add(sp_txt_InviteCount2);

        m_ItemIcon.Add(sp_img_ItemIcon3);
        m_ItemCountObj.Add(sp_obj_ItemCountObj3);
        m_ItemCount.Add(sp_txt_ItemCount3);
        m_ItemText.Add(sp_txt_ItemName3);
        m_InviteCount.Add(sp_txt_InviteCount3);

        m_ItemIcon.Add(sp_img_ItemIcon4);
        m_ItemCountObj.Add(sp_obj_ItemCountObj4);
        m_ItemCount.Add(sp_txt_ItemCount4);
        m_ItemText.Add(sp_txt_ItemName4);
        m_InviteCount.Add(sp_txt_InviteCount4);
        #region 동적 스크롤 리스트를 사용하기 위한 함수
        // Both scroll components are fetched even when dynamic scrolling is off, so both scroll
        // view objects must carry LoopVerticalScrollRect.
        FriendsDynamicScroll = sp_obj_DynamicFriendsScrollView.GetComponent<LoopVerticalScrollRect>();
        RecommendedDynamicScroll = sp_obj_DynamicRecommendedScrollView.GetComponent<LoopVerticalScrollRect>();
        
        // The delegate decides how a single row is refreshed: dynamic mode deletes the cell from
        // the scroll, normal mode rebuilds the pooled list for the current holder.
        if (GameDefine.DynamicScrollOn)
        {
            _RefreshFriends = Refresh;//스크롤 리스트에 동적으로 이벤트 받기 새롭게 설정
        }

        else
        {
            _RefreshFriends = NomalScrollRefresh;//스크롤 리스트 이벤트 새롭게 설정
        }
        _RefreshInviteTab = InviteTabRefresh;//탭을 초기화할때 실행할 새로운 함수 초기화
        #endregion



        // Localized texts are set once here; later refreshes only update counts.
        LocalInit();
        // Assigned last so that callbacks reaching TabController through ScrollRefresh find the
        // delegates and texts already set up.
        ScrollRefresh = TabController;//함수 대리자 설정
        
        // Counts start at zero and are filled when their tab is first shown.
        sp_txt_KakaoCount.text = "0";
        sp_txt_FriendsCount.text = "0";
        sp_txt_TitleInviteCount.text = "0";
        sp_txt_PendingCount.text = "0";
    }

    /// <summary>
    /// Opens the popup on the tab named by the table's Type entry, shows the UI loading indicator
    /// while it does so, and leaves Type set to None afterwards.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // Turned on before the Type check; both branches turn it off again.
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);

        // The loading indicator is turned on before this check and turned off at the end of the
        // branch. When the hash has no valid Type, it is turned off in the else branch.
        if (hash.ContainsKey("Type") && Utils.IsEnumParseName(typeof(FriendsItemType), hash["Type"].ToString()))
        {
            
            // Updates the pending-request alarm before any tab is chosen.
            SetAlarm();

            FriendsItemType type = (FriendsItemType)Enum.Parse(typeof(FriendsItemType), hash["Type"].ToString());
            // Both invite kinds go to the invite tab. Otherwise, any type other than None opens
            // the pending tab when PlayerData.IsWaitFriendCheck is set; Nomal opens the friends
            // tab. Example: Type "AddFrends" with IsWaitFriendCheck false matches no branch, so
            // the tab state is left as it was.
            if (type == FriendsItemType.KaKaoInvite || type == FriendsItemType.FaceBookInvte)
            {
                TabController(sp_obj_InviteOn);
            }
            else if (MonoSingleton<PlayerData>.instance.IsWaitFriendCheck && type != FriendsItemType.None)
            {
                TabController(sp_obj_RecommendedOn);
            }
            else if (type == FriendsItemType.Nomal)
            {
                TabController(sp_obj_FriendsOn);
            }

            // Writing None back into the caller's table means a later call with the same table
            // still passes the parse check but selects no tab.
            hash["Type"] = FriendsItemType.None.ToString();

            // Canvas sort order is adjusted after the tab has been picked.
            BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
            MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
        }
        else
        {
            MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
        }
    }

    /// <summary>
    /// Routes clicks by the GameObject name; the base handler runs first.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            // Closes the popup and reports "No" to whoever opened it, if a callback was given.
            case "Button_Close":
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null) PopupCallback("No");
                break;

            case "Btn_FriendsTab":
                TabController(sp_obj_FriendsOn);
                break;

            case "Btn_RecommendedTab":
                TabController(sp_obj_RecommendedOn);
                break;

            case "Btn_InviteTab":
                TabController(sp_obj_InviteOn);
                break;

            // Sends social points to every friend, but only after checking that at least one
            // friend is ready for a gift.
            case "Button_SendToAll":
                List<PlayerData.UserFriend> Gamefrendsdata = new List<PlayerData.UserFriend>();
                Gamefrendsdata = MonoSingleton<PlayerData>.instance.GetAllFriendList();

                // Dynamic mode tests the data: a friend is ready when FriendGiftRefreshTime minus
                // the cooldown is at or after their SendGiftTime. Example: refresh time 12:00 and
                // a cooldown of 3600 seconds give 11:00, so a friend last gifted at 10:30
                // qualifies. Normal mode reads the send button state of pooled row i, which relies
                // on row i showing friend i.
                bool canSend = false;
                if (GameDefine.DynamicScrollOn)
                {
                    foreach(var item in Gamefrendsdata)
                    {
                        if (MonoSingleton<PlayerData>.instance.FriendGiftRefreshTime.AddSeconds(-MonoSingleton<ConfigTableMgr>.instance.GetConfigData("CoolTime_SendSocialPointToFriend")) >= item.SendGiftTime)
                        {
                            canSend = true;
                            break;
                        }
                    }
                }
                else
                {
                    for(int i =0; i < Gamefrendsdata.Count; i++)
                    {
                        if (m_FriendsList.GetList()[i].SendBtnActive.interactable)
                        {
                            canSend = true;
                            break;
                        }
                    }
                }

                if (canSend)
                {
                    // The whole friend list is sent; the reply reports how many gifts actually
                    // went out in sendfriendcount.
                    MonoSingleton<PlayerDataMgr>.instance.SendSocialPoint(Gamefrendsdata, (p, success) =>
                    {
                        if (success)
                        {
                            var data = (FriendList)p;
                            var send = data.sendfriendcount;

                            // Rebuilds the friends tab through TabController before the rows are
                            // patched below.
                            if (ScrollRefresh != null)
                            {
                                ScrollRefresh(null, "sp_obj_FriendsOn");
                            }


                            var num = 0;

                            // The list is read again so rows pick up the send times updated by the
                            // request.
                            Gamefrendsdata = MonoSingleton<PlayerData>.instance.GetAllFriendList();

                            if (GameDefine.DynamicScrollOn)
                            {

                                // Each row is matched to the fresh data by Friend_UserId, and its
                                // send button is switched off whether or not a match was found.
                                foreach(var friend in sp_obj_FriendsHolder.transform.GetAllComponentsInChildren<ListItemFriend>())
                                {

                                    var review = Gamefrendsdata.Find(item => item.Friend_UserId == friend.m_FriendsInfo.Friend_UserId);
                                    if (review != null)
                                    {
                                       friend.SetFriendsInfo(review); 
                                       
                                    }
                                    num++;
                                    friend.SendBtnActiveUpdate(false);
                                }

                            }
                            else
                            {

                                // Same row patch as the dynamic branch, applied to the pooled
                                // rows.
                                for(int i =0; i < m_FriendsList.GetList().Count; i++)
                                {
                                    var review = Gamefrendsdata.Find(item => item.Friend_UserId == m_FriendsList.GetList()[i].m_FriendsInfo.Friend_UserId);

                                    if(review != null)
                                    {
                                        m_FriendsList.GetList()[i].SetFriendsInfo(review);
                                    }
                                    num++;
                                    m_FriendsList.GetList()[i].SendBtnActiveUpdate(false);
                                }
                            }


                            // Message 50036 gets the send count and the points earned. Example: 3
                            // gifts at a SocialPointFromSending of 10 gives 30. The same count is
                            // then reported as gift quest progress.
                            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50036,send,  send * MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SocialPointFromSending"))), s => {}, false);
                            MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.ReachCount_Gift, send);

                        }
                    });
                }
                else
                {
                    // Message 50035 is shown when no friend is ready for a gift.
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50035)), s => {}, false);
                }
                break;
            // Rejects every pending request; nothing happens when the pending list is empty.
            case "Button_RejectAll":
                if(MonoSingleton<PlayerData>.instance.GetWaitingFriendList().Count != 0)
                {
                    // Dynamic cells are cleared before the request, so the list is empty while the
                    // reply is awaited.
                    if (GameDefine.DynamicScrollOn)
                    {
                        RecommendedDynamicScroll.ClearCells();
                    }
                    // The pending list is passed to DenyGameFriend as it is, not copied.
                    MonoSingleton<PlayerDataMgr>.instance.DenyGameFriend(MonoSingleton<PlayerData>.instance.GetWaitingFriendList(), (p, success) =>
                    {
                        if (success)
                        {
                            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50041)), s => { }, false);

                            if(ScrollRefresh != null)
                            {
                                // "Recommended" reaches TabController's rebuild case, which
                                // redraws the pending list without another fetch.
                                ScrollRefresh(null, "Recommended");
                            }
                        }
                    });
                }

                break;
            // Accepts pending requests up to the MaxGameFriendNumber limit. The return statements
            // below leave the whole handler, not just the switch.
            case "Button_AcceptAll":

                var waitmember = MonoSingleton<PlayerData>.instance.GetWaitingFriendList();
                if (waitmember.Count == 0)
                    return;
                
                var gameFriendMember = MonoSingleton<PlayerData>.instance.GetGameFriendList();

                // Over the limit: accept only as many as still fit. Example: limit 50, 48 friends
                // and 5 pending gives 53 > 50, so the loop takes the first 2 pending entries.
                if (gameFriendMember.Count + waitmember.Count > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber"))
                {
                    // Already at or above the limit, so message 50040 is shown and nothing is
                    // sent.
                    if (gameFriendMember.Count < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber"))
                    {

                        List<PlayerData.UserFriend> friendlist = new List<PlayerData.UserFriend>();
                        for (int j = 0; j < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber") - gameFriendMember.Count; j++)
                        {

                            friendlist.Add(waitmember[j]);
                        }

                        List<GameObject> selectlist = new List<GameObject>();

                        // Finds the holder child whose ListItemFriend.m_FriendsInfo.UserId matches
                        // each chosen Friend_UserId; the index from the component list is used as
                        // a child index, which assumes they line up.
                        for (int i = 0; i < friendlist.Count; i++)
                        {
                            var num = Radical.FindIndex(sp_obj_RecommendedHolder.transform.GetAllComponentsInChildren<ListItemFriend>(), item => item.m_FriendsInfo.UserId == friendlist[i].Friend_UserId);
                            if (num != -1)
                                selectlist.Add(sp_obj_RecommendedHolder.transform.GetChild(num).gameObject);
                        }
                        // Each matched row goes through Refresh, which deletes it from the scroll
                        // whose holder nowHolder names and updates the friend counts.
                        for (int i = 0; i < selectlist.Count; i++)
                        {
                            Refresh(selectlist[i]);
                        }
                        
                        AcceptFriendList(friendlist);
                    }
                    else
                    {
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50040)), s => {}, false);
                        return;

                    }
                }
                else
                {
                    // Everything fits, so the dynamic cells are cleared and the full pending list
                    // is accepted.
                    if (GameDefine.DynamicScrollOn)
                    {
                        RecommendedDynamicScroll.ClearCells();
                    }
                    AcceptFriendList(waitmember);
                }

                break;

            // Fetches a new recommendation set through TabController's AddFriends case.
            case "Button_AddFriendsRefresh":
                TabController(null, "AddFriends");
                break;

            // Sends friend requests to recommended players within the MaxGameFriendNumber limit;
            // nothing happens when there are no recommendations.
            case  "Button_AddFriendsRequestAll":
                if (MonoSingleton<PlayerData>.instance.GetRecommendFriendList().Count != 0)
                {
                    // At or above the limit, message 50040 is shown and no request is made.
                    if (MonoSingleton<PlayerData>.instance.GetGameFriendList().Count >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber"))
                    {
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50040)), s => { }, false);
                    }
                    else
                    {

                        var friendlist = new List<PlayerData.UserFriend>();

                        // Same capping as accept-all: with limit 50, 47 friends and 6
                        // recommendations, only the first 3 are requested, and only rows 0 to 2 of
                        // the add-friends pool are cleared.
                        if (MonoSingleton<PlayerData>.instance.GetGameFriendList().Count + MonoSingleton<PlayerData>.instance.GetRecommendFriendList().Count > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber"))
                        {
                            for (int j = 0; j < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber") - MonoSingleton<PlayerData>.instance.GetGameFriendList().Count; j++)
                            {

                                friendlist.Add(MonoSingleton<PlayerData>.instance.GetRecommendFriendList()[j]);
                            }

                            var allReccomendFriends = MonoSingleton<PlayerData>.instance.GetRecommendFriendList();
                            for (int i = 0; i < friendlist.Count; i++)
                            {
                                m_AddFriendsList.GetList()[i].Clear();
                            }


                        }
                        else
                        {

                            // Within the limit, the whole recommendation list is requested and
                            // every add-friends row is cleared.
                            friendlist = MonoSingleton<PlayerData>.instance.GetRecommendFriendList();
                            var allReccomendFriends = MonoSingleton<PlayerData>.instance.GetRecommendFriendList();
                            for (int i = 0; i < m_AddFriendsList.GetList().Count; i++)
                            {
                                m_AddFriendsList.GetList()[i].Clear();

                            }
                        }
                        // Rows are cleared before the reply; on success quest progress is reported
                        // with the number requested and the pool is rebuilt from the current
                        // recommendation list.
                        MonoSingleton<PlayerDataMgr>.instance.ApplyGameFriend(friendlist, (p, success) =>
                        {
                            if (success)
                            {
                                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.RecommendFreidns, friendlist.Count);

                                AddFriendsUpdate();
                            }
                        });
                    }


                }

                break;
        }//switch
    }
    /// <summary>
    /// Sends the accept request, then shows a result message and rebuilds the pending tab; used by
    /// both accept paths above.
    /// </summary>
    private void AcceptFriendList(List<PlayerData.UserFriend> friendlist)
    {
        MonoSingleton<PlayerDataMgr>.instance.AcceptGameFriend(friendlist, (p, success) =>
       {
           if (success)
           {
               var data = (RecommendFriendList)p;
               var message = 0;

               // Message 50039 is shown when nothing failed, otherwise 50090; both get failCnt and
               // sucCnt as arguments.
               if (data.failCnt == 0)
               {
                   message = 50039;
               }
               else
               {
                   message = 50090;
               }

               MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(message, data.failCnt, data.sucCnt)), s => { }, false);

               // Rebuilds the pending list through TabController's Recommended case after the
               // popup is opened.
               if (ScrollRefresh != null)
               {
                   ScrollRefresh(null, "Recommended");
               }
           }
       });
    }

    #region FriendTab안에 있는 ScrollView에 대한 처리할 함수들

    //FriendTab 안에서 Scrollview를 초기화할 때 사용하는 함수
    private void NomalScrollInit(List<PlayerData.UserFriend> friendslist, FriendsItemType type, GameObject holder = null, List<KakaoFriendInfo> kakaoinfo = null)
    {
        // Fills a pooled (non-dynamic) list for the given holder. Rows are reused, added only when
        // the pool is too short, and rows beyond the needed count are hidden.
        var count = 0;
        // Sets the shared holder that the row refresh delegate and the dynamic cell callbacks
        // read.
        nowHolder = holder;
        var list = new ListItemManager<ListItemFriend>();
       
        // Kakao uses the invite pool with one row per entry in kakaoinfo, so kakaoinfo must not be
        // null there. Facebook uses a fresh local pool and wants one row only while the holder has
        // no children. Every other type uses the friend pool, one row per entry in friendslist.
        if (type == FriendsItemType.KaKaoInvite || type == FriendsItemType.FaceBookInvte)
        {
            if (type != FriendsItemType.FaceBookInvte)
            {
                list = m_InviteList;
                count = kakaoinfo.Count;
            }
            else if (type == FriendsItemType.FaceBookInvte)
            {
                // Example: the first Facebook visit finds an empty holder and makes one row; later
                // visits find that child and make none.
                count = (nowHolder.transform.childCount > 0) ? 0 : 1;
            }
        }
        else 
        {
            list = m_FriendsList;
            count = friendslist.Count;
        }

        // Pools grow one row at a time, so index i is always valid after the Add.
        for (int i = 0; i < count; i++)
        {
            if (list.GetList().Count <= i)
            {
                list.Add(nowHolder, "ListItemFriend");
            }

            if (list.GetList()[i].gameObject.transform.parent != nowHolder)
            {
                Radical.SetParent(list.GetList()[i].gameObject, nowHolder);
            }
            // Kakao rows get their platform friend info, the Facebook row gets none, and other
            // rows get the game friend at the same index.
            if (type == FriendsItemType.KaKaoInvite || type == FriendsItemType.FaceBookInvte)
            {
                if (type != FriendsItemType.FaceBookInvte)
                {
                    list.GetList()[i].Set(type, null, i, kakaoinfo[i]);
                }
                else if (type == FriendsItemType.FaceBookInvte)
                {
                    list.GetList()[i].Set(type, null, i, null);
                }
            }
            else
            {
                list.GetList()[i].Set(type, friendslist[i], i);
            }

            list.GetList()[i].gameObject.SetActive(true);
        }

        // Adds a plus button after the last Kakao row when ListItemFriend.PlustBtnActive is set.
        // Example: 3 Kakao friends in a pool of 5 means rows 0 to 2 are friends, row 3 becomes the
        // plus button, count becomes 4 and row 4 is hidden below. A pool of exactly 3 gets one
        // more row first.
        if (list.GetList().Count > 0 && type == FriendsItemType.KaKaoInvite && ListItemFriend.PlustBtnActive)
        {
            if (list.GetList().Count <= kakaoinfo.Count)
            {
                list.Add(nowHolder, "ListItemFriend");
            }
            list.GetList()[kakaoinfo.Count].Set(FriendsItemType.PlusBtn, null, kakaoinfo.Count);
            list.GetList()[kakaoinfo.Count].gameObject.SetActive(true);
            count++;
        }


        // Hides leftover rows from a longer earlier fill, so pooled rows are never destroyed.
        for (int i = count; i < list.GetList().Count; i++)
        {
            list.GetList()[i].gameObject.SetActive(false);
        }

    }

    #endregion


    #region UI 초기세팅 관련 함수들

    //해당 스테이지 UI 첫 사용 시 텍스트 초기화 하는 함수
    private void LocalInit()
    {
        //탭 버튼 제목 초기화
        sp_txt_FirendsOnTitle.text = LocalizationMgr.GetMessage(10405);
        // On and off tab labels share one message so the tab keeps its title in both states.
        sp_txt_FirendsOffTitle.text = LocalizationMgr.GetMessage(10405);
        
        //스테이지 제목
        sp_txt_Title.text = LocalizationMgr.GetMessage(10400);
        //friendTab 제목 및 하단 텍스트 초기화 
        if(GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
        {
            // The platform friend title depends on the build: Kakao builds, then Facebook builds,
            // then all others.
            sp_txt_KakaoTitle.text = LocalizationMgr.GetMessage(10406);
        }
        else if(GameDefine.bUseFaceBook)
        {
            sp_txt_KakaoTitle.text = LocalizationMgr.GetMessage(10435);
        }
        else
        {
            sp_txt_KakaoTitle.text = LocalizationMgr.GetMessage(10434);
        }
        sp_txt_FriendsLabel.text = LocalizationMgr.GetMessage(10407);

        sp_txt_AllSendBtnTitle.text = LocalizationMgr.GetMessage(10408);
        sp_txt_FriendsTitleInfo.text = LocalizationMgr.GetMessage(10409);

        //recommendedTab 제목 및 하단 텍스트 초기화
        sp_txt_RecommendedOnTitle.text = LocalizationMgr.GetMessage(10411);
        sp_txt_RecommendedOffTitle.text = LocalizationMgr.GetMessage(10411);
        sp_txt_RecommendedTitleInfo.text = LocalizationMgr.GetMessage(10412);
        sp_txt_Pending.text = LocalizationMgr.GetMessage(10413);
        sp_txt_RejectAllTitle.text = LocalizationMgr.GetMessage(10414);
        sp_txt_AcceptAllTitle.text = LocalizationMgr.GetMessage(10415);;
        sp_txt_RefreshTitle.text = LocalizationMgr.GetMessage(10417);
        sp_txt_RequestAllTitle.text = LocalizationMgr.GetMessage(10418);

        //InviteTab 제목 및 하단 텍스트 초기화
        sp_txt_InviteOnTitle.text = LocalizationMgr.GetMessage(10419);
        sp_txt_InviteOffTitle.text = LocalizationMgr.GetMessage(10419);
        sp_txt_InviteTitleInfo.text = LocalizationMgr.GetMessage(10420);
        sp_txt_InviteFriendsLabel.text = LocalizationMgr.GetMessage(10421);
        sp_txt_NumBerOfInvite.text = LocalizationMgr.GetMessage(10422);
        sp_txt_NumBerOfInviteSuv.text = LocalizationMgr.GetMessage(10400);
        // The invite notice is hidden in Facebook builds.
        sp_txt_InviteNotice.gameObject.SetActive(!GameDefine.bUseFaceBook);
        sp_txt_InviteNotice.text = LocalizationMgr.GetMessage(10423);

        // The invite tab is only reachable in Kakao or Facebook builds.
        sp_obj_InviteTabActive.SetActive((GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao) || GameDefine.bUseFaceBook);
    }

    //friendTab을 세팅할 때 텍스트를 세팅하는 함수
    private void FriendTabInfoInif()
    {
        // Both counts leave out the player's own user id, in case the list includes the player.
        sp_txt_KakaoCount.text = MonoSingleton<PlayerData>.instance.GetPlatformFriendList().FindAll(item => item.UserId != MonoSingleton<PlayerData>.instance.m_UserId ).Count.ToString();
        sp_txt_FriendsCount.text = MonoSingleton<PlayerData>.instance.GetGameFriendList().FindAll(item => item.Friend_UserId != MonoSingleton<PlayerData>.instance.m_UserId).Count.ToString();
        // The limit is shown through message 10410, which RecommendedTabInfoInit also uses for the
        // pending limit.
        sp_txt_FriendsMaxCount.text =LocalizationMgr.GetMessage(10410,MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxGameFriendNumber")) ;//FriendMaxNumber
    }

    //recommendedTab을 세팅할 때 텍스트를 세팅하는 함수
    private void RecommendedTabInfoInit()
    {
        // The pending count has no own-id filter, unlike the friend counts.
        sp_txt_PendingCount.text = MonoSingleton<PlayerData>.instance.GetWaitingFriendList().Count.ToString();
        // Pending limit comes from MaxWaitingFriendNumber, not the friend limit.
        sp_txt_PendingCountMax.text = LocalizationMgr.GetMessage(10410, MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxWaitingFriendNumber"));
    }

    //inviteTab을 세팅할 때 텍스트를 세팅하는 함수
    private void InviteTabInfoInfo()
    {

        // Fills the four reward slots. Slot i reads reward key i + 1, so key index 0 is never
        // shown, and only the first reward row of each key is used.
        for (int i = 0; i < m_ItemIcon.Count; i++)//item count만큼 ui 세팅
        {
            // Example: if keys 1 to 4 are 1, 3, 5 and 10, slot 0 shows the reward for key 1 and
            // slot 3 shows the reward for key 10.
            List<InvitePlatformRewardInfo> Rewardinfo = InvitePlatformRewardTableMgr.instance.GetInvitePlatformRewardInfo(m_InviteFriendsCount[i + 1]);
            ItemInfo iteminfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(Rewardinfo[0].RewardItemId);

            //아이템 이미지
            m_ItemIcon[i].sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(Rewardinfo[0].RewardItemId).Icon);

            //아이템 보상숫자 표시필요할 경우만 표시
            if (Rewardinfo[0].RewardItemNumber == 0)
            {
                // A reward number of zero hides the count badge; any other number is shown as it
                // is.
                m_ItemCountObj[i].SetActive(false);
            }
            else
            {
                m_ItemCountObj[i].SetActive(true);
                m_ItemCount[i].text = Rewardinfo[0].RewardItemNumber.ToString();
            }

            //텍스트 초기화
            if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
            {
                // Kakao builds show the Number column as the invite target, other builds show
                // NeedInviteFriendNumber.
                m_InviteCount[i].text = Rewardinfo[0].Number.ToString();
            }
            else
            {
                m_InviteCount[i].text = Rewardinfo[0].NeedInviteFriendNumber.ToString();
            }
            m_ItemText[i].text = iteminfo.Name;
        }


    }
    #endregion

    #region 동적 스크롤 관련 함수

    //리스트를 갱신해 주는 함수
    private void UpdateListItem(FriendsItemType Type, GameObject Holder)
    {
        // Rebuilds a dynamic scroll list for Nomal or Waiting; nowHolder is set first because the
        // cell callbacks used by Init read it.
        nowHolder = Holder;
        var count = 0;
        var friendInfoDatas = new List<PlayerData.UserFriend>();
        var kakaoFriendInfo = new List<KakaoFriendInfo>();
        LoopVerticalScrollRect scroll = null;

        // Only these two types pick a scroll; the friends tab uses the full friend list, the
        // pending tab the waiting list.
        switch (Type)
        {
            case FriendsItemType.Nomal:
                scroll = FriendsDynamicScroll;
                count = MonoSingleton<PlayerData>.instance.GetAllFriendList().Count;
                friendInfoDatas = MonoSingleton<PlayerData>.instance.GetAllFriendList();
            break;
            case FriendsItemType.Waiting:
                scroll = RecommendedDynamicScroll;
                friendInfoDatas = MonoSingleton<PlayerData>.instance.GetWaitingFriendList();
                count = friendInfoDatas.Count;
            break;


        }//switch
        // Cells are cleared before the new total is set, so old rows do not remain.
        scroll.ClearCells();
        SetAlarm();
        SetUILoadingIndicator();
        #region 갱신
        // The scroll learns the new total before it either builds or refreshes its cells.
        scroll.ChangeTotalCount(count);

        // The first fill, seen as an empty holder, passes the cell creation and fill callbacks to
        // Init; later calls only refresh the existing cells. An empty list takes the refresh path.
        if (count != 0 && Holder.transform.childCount <= 0)
        {
            scroll.Init(count, InstantiateItemForDynamicScroll, setItemData);
        }
        else
        {
            scroll.RefreshScroll();
        }
        #endregion

        // The indicator is turned off at the end of this call.
        SetUILoadingIndicator(false);

    }

    //추가 친구 추천 리스트를 갱신해 주는 함수
    private void AddFriendsUpdate()
    {
        // Rebuilds the add-friends pool from the current recommendation list. Example: 6 rows and
        // 4 recommendations clears rows 4 and 5 and sets rows 0 to 3.
        SetUILoadingIndicator();
        var num = MonoSingleton<PlayerData>.instance.GetRecommendFriendList().Count;
        // Surplus rows are cleared, not hidden, unlike the other pools.
        if (m_AddFriendsList.GetList().Count > num)
        {
            for (int i = num; i < m_AddFriendsList.GetList().Count; i++)
            {
                m_AddFriendsList.GetList()[i].Clear();
            }
        }

        // Missing rows are added under sp_obj_AddFriendsHolder, one per recommendation.
        for (int i = 0; i < num; i++)
        {
            if (m_AddFriendsList.GetList().Count <= i)
            {
                m_AddFriendsList.Add(sp_obj_AddFriendsHolder, "ListItemFriend");
            }

            // Always true inside this loop because i < num.
            if (num > i)
            {
                m_AddFriendsList.GetList()[i].Set(FriendsItemType.AddFrends, MonoSingleton<PlayerData>.instance.GetRecommendFriendList()[i], i);
                m_AddFriendsList.GetList()[i].gameObject.SetActive(true);
            }
        }

        SetUILoadingIndicator(false);
    }
    
    //로딩을 UI용 로딩으로 바꾸는 함수
    private void SetUILoadingIndicator(bool _activate = true)
    {
        // Every indicator call in this class goes to the UI layer.
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(_activate, StageMgr.LoadingIndicatorLayer.UI);
    }
    #endregion

    #region Tab 별로 다르게 동작하고 초기화해줄 함수
    //버튼 클릭 시 탭을 바꾸는 함수
    public void TabController(GameObject OnBtn , string name = " ")
    {
        // Shows one tab and fills it. The tab is named by the button object or, when OnBtn is
        // null, by the name argument. Any name other than the friends or invite names shows the
        // pending and recommend panel.
        string GALogName = string.Empty;

        string tabname;
        // With the default name " " and no button, the visibility lines below show the pending
        // panel and no case in the switch runs.
        if (OnBtn == null)
            tabname = name;
        else
            tabname = OnBtn.name;

        // Exactly one on-button and one tab panel are left active. Names such as "AddFriends" and
        // "Recommended" fall into the pending panel branch.
        sp_obj_RecommendedOn.SetActive(tabname != "sp_obj_FriendsOn" && tabname != "sp_obj_InviteOn"); 
        sp_obj_FriendsOn.SetActive(tabname == "sp_obj_FriendsOn");
        sp_obj_InviteOn.SetActive(tabname == "sp_obj_InviteOn");

        sp_obj_FriendsTab.SetActive(tabname == "sp_obj_FriendsOn");
        sp_obj_InviteTab.SetActive(tabname == "sp_obj_InviteOn");
        sp_obj_RecommendedTab.SetActive(tabname != "sp_obj_FriendsOn" && tabname != "sp_obj_InviteOn");

        switch (tabname)
        {
            // Re-showing the friends holder without Facebook skips the server fetch; the first
            // visit, or any Facebook build, fetches the list before FriendTabOn runs.
            case "sp_obj_FriendsOn":
                GALogName = "Friend";
                if (nowHolder == (sp_obj_FriendsHolder) && !GameDefine.bUseFaceBook)
                {
                    FriendTabOn();
                }
                else
                {
                    MonoSingleton<PlayerDataMgr>.instance.GetFriendList((p, success) =>
                    {
                        if (success)
                        {
                            FriendTabOn();
                        }
                    });
                }
                break;
            // The invite tab is built from local data: reward markers, the invite rows for the
            // build's platform, then the reward slot texts.
            case "sp_obj_InviteOn":
                GALogName = "Invite";
                    
                sp_obj_InviteOn.SetActive(true);
                sp_obj_InviteTab.SetActive(true);
                InviteTabRefresh();
                // Facebook builds draw the single Facebook row; other builds draw Kakao rows from
                // the non-game platform friend list.
                NomalScrollInit(null, GameDefine.bUseFaceBook ? FriendsItemType.FaceBookInvte : FriendsItemType.KaKaoInvite, sp_obj_InviteHolder, MonoSingleton<PlayerData>.instance.GetNoGamePlatformFriendList());
                InviteTabInfoInfo();
                
                break;
            // Fetches pending and recommended players, then draws both lists and the pending
            // counters in the callback; the add-friends pool is built only when it is still empty.
            case "sp_obj_RecommendedOn":
                GALogName = "Recommende";
                MonoSingleton<PlayerDataMgr>.instance.GetRecommnedFriendList((p, success) =>
                {
                    if (success)
                    {
                        SetAlarm();

                        if (m_AddFriendsList.GetList().Count == 0)
                        {
                            AddFriendsUpdate();
                        }


                        if (GameDefine.DynamicScrollOn)
                        {
                            UpdateListItem(FriendsItemType.Waiting, sp_obj_RecommendedHolder);
                        }
                        else
                        {
                            NomalScrollInit(MonoSingleton<PlayerData>.instance.GetWaitingFriendList(), FriendsItemType.Waiting, sp_obj_RecommendedHolder);
                        }
                        
                        RecommendedTabInfoInit();
                        sp_obj_RecommendedOn.SetActive(true);
                        sp_obj_RecommendedTab.SetActive(true);
                    }
                });

                break;
            // Fetches a new recommendation set and rebuilds only the add-friends pool.
            case "AddFriends":
                MonoSingleton<PlayerDataMgr>.instance.GetRecommnedFriendListRefresh((p, success) =>
                {
                    if (success)
                    {
                        sp_obj_RecommendedOn.SetActive(true);
                        sp_obj_RecommendedTab.SetActive(true);
                        AddFriendsUpdate();
                    }
                });

                break;
            // Redraws the pending list from data already held, with no server request; callbacks
            // use this after accept or reject.
            case "Recommended":
                sp_obj_RecommendedOn.SetActive(true);
                sp_obj_RecommendedTab.SetActive(true);
                if (GameDefine.DynamicScrollOn)
                {
                    UpdateListItem(FriendsItemType.Waiting, sp_obj_RecommendedHolder);
                }
                else
                {
                    NomalScrollInit(MonoSingleton<PlayerData>.instance.GetWaitingFriendList(), FriendsItemType.Waiting, sp_obj_RecommendedHolder);//narmal 초기화 함수
                }
                RecommendedTabInfoInit();

                break;
        }

        //ga 관련 기록
        if (GALogName != string.Empty)
        {
            // Only the three tab cases set a log name, so the AddFriends and Recommended rebuilds
            // are not logged as tab changes.
            GAHelper.StageIsChanged(gameObject.name + "_" + GALogName);
        }

    }
    //friendtab에서 탭을 초기화해 주는 함수
    private void FriendTabOn()
    {
        // Shows the friends panel, draws the full friend list in the active scroll mode, then
        // updates the friend counters.
        sp_obj_FriendsOn.SetActive(true);
        sp_obj_FriendsTab.SetActive(true);

        if (GameDefine.DynamicScrollOn)
        {
           
            UpdateListItem (FriendsItemType.Nomal, sp_obj_FriendsHolder);
            
        }
        else
        {
            NomalScrollInit(MonoSingleton<PlayerData>.instance.GetAllFriendList(), FriendsItemType.Nomal, sp_obj_FriendsHolder);
        }
        FriendTabInfoInif();

        // Reapplies the popup's canvas sort order after the list is drawn.
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }
    #endregion

    #region 친구 인벤토리에 들어가 있는 친구 하루 한번 갱신 체크 함수
    /// <summary>
    /// Re-checks every friend row whose send button is off and calls RefreshSendBtn on it. The
    /// threshold is FriendGiftRefreshTime minus the gift cooldown: a row whose SendGiftTime is
    /// earlier gets RefreshSendBtn(), any other row gets RefreshSendBtn(true).
    /// </summary>
    public override void loop()
    {
        if (GameDefine.DynamicScrollOn)
        {
            // Dynamic mode scans the holder's children directly, because the scroll owns those
            // objects.
            foreach (var items in sp_obj_FriendsHolder.transform.GetAllComponentsInChildren<ListItemFriend>())
            {
                if (items != null && items.gameObject.activeSelf && items.SendBtnActive != null && items.SendBtnActive.interactable == false)
                {
                    // Example: refresh time 09:00 with a 3600 second cooldown gives 08:00; a row
                    // gifted at 07:30 is earlier than that, a row gifted at 08:30 is not.
                    var basic = MonoSingleton<PlayerData>.instance.FriendGiftRefreshTime.AddSeconds(-MonoSingleton<ConfigTableMgr>.instance.GetConfigData("CoolTime_SendSocialPointToFriend"));
                    var myfriend = items.SendGiftTime();


                    if (basic > myfriend)
                    {
                        items.RefreshSendBtn();
                    }
                    else
                    {
                        items.RefreshSendBtn(true);
                    }

                }

            }
        }
        else
        {
            // Normal mode runs the same check over the pooled friend rows.
            NomalScrollTimeCheck();

        }

    }

    //friendtab요소의 리스트의 갯수만큼 돌면서 시간을 체크하는 함수
    private void NomalScrollTimeCheck()
    {
       
        // The same rules as loop's dynamic branch, applied by index to m_FriendsList.
        for (int i = 0; i < m_FriendsList.GetList().Count; i++)
        {
            // Null, hidden and already interactable rows are skipped.
            if (m_FriendsList.GetList()[i] != null && m_FriendsList.GetList()[i].gameObject.activeSelf && m_FriendsList.GetList()[i].SendBtnActive != null && m_FriendsList.GetList()[i].SendBtnActive.interactable == false)
            {
                var basic = MonoSingleton<PlayerData>.instance.FriendGiftRefreshTime.AddSeconds(-MonoSingleton<ConfigTableMgr>.instance.GetConfigData("CoolTime_SendSocialPointToFriend"));
                var myfriend = m_FriendsList.GetList()[i].SendGiftTime();


                if (basic > myfriend)
                {
                    m_FriendsList.GetList()[i].RefreshSendBtn();
                }
                else
                {
                    m_FriendsList.GetList()[i].RefreshSendBtn(true);
                }

            }
        }
    }
    #endregion

    #region InviteTab

    /// <summary>
    /// Writes the platform invite count to the invite title and returns it. Builds that are neither
    /// Kakao nor Facebook show 0.
    /// </summary>
    private int SetInvieFriendCount()
    {
        int num = 0;
        if(GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao)
        {
            // Example: a maximum of 20 with 15 remaining gives 5.
            num = PlatformHelper.kakao_max_todayinvite_count - PlatformHelper.kakao_remaining_invite_count;
        }
        else if(GameDefine.bUseFaceBook)
        {
            
            // Facebook builds count platform friends other than the player.
            num = MonoSingleton<PlayerData>.instance.GetPlatformFriendList().FindAll(item => item.UserId != MonoSingleton<PlayerData>.instance.m_UserId).Count;
        }
        sp_txt_TitleInviteCount.text = num.ToString();

        return num;
    }
    //InviteTab을 초기화해 주는 함수
    private void InviteTabRefresh()
    {
        // The reward markers use this count unless a Facebook quest below replaces it.
        var FriendCount = SetInvieFriendCount();

        if (GameDefine.bUseFaceBook)
        {
            // For Facebook, the count becomes the Postcondition value of the last cleared
            // FaceBookReward quest in list order; with no cleared quest the friend count from
            // above is kept.
            var AchiveList = MonoSingleton<QuestTableMgr>.instance.GetQuestListByType(QuestTableMgr.Quest_Type.FaceBookReward);


            for (int i = 0; i < AchiveList.Count; i++)
            {
                var Achivement = MonoSingleton<PlayerData>.instance.IsClearQuest(AchiveList[i].Id);
                if (Achivement == true)
                {
                    FriendCount = (int)AchiveList[i].Postcondition.Value;
                }
            }
        }


        // Marks every reward slot whose threshold the count has reached.
        GetRewardUISet(FriendCount);
    }

    /// <summary>
    /// Turns on receive marker i when reward key i + 1 is at or below num. Markers are only ever
    /// switched on here, never off.
    /// </summary>
    private void GetRewardUISet(int num)//getrewardui 초기화 함수
    {
        for (int i = 0; i < m_InviteReceiveReward.Count; i++)
        {
            // Example: keys 1 to 4 of 1, 3, 5 and 10 with num 4 turns on markers 0 and 1.
            if (m_InviteFriendsCount[i + 1] <= num)
                m_InviteReceiveReward[i].SetActive(true);

        }
    }

    #endregion

    #region 동적 스크롤 인스턴스
    //하나씩 지우면서 UI를 갱신시켜 주고 firendtab의 button에 대한 정보를 갱신해준는 함수
    private void Refresh(GameObject obj)
    {
        // Dynamic-mode row refresh bound to _RefreshFriends: deletes the given row object from the
        // scroll whose holder nowHolder names, then updates the friend counters.
        LoopVerticalScrollRect scroll = null;
        // Only the pending and friends holders are handled; with another holder, scroll stays
        // null.
        switch (nowHolder.name)
        {
            case "sp_obj_RecommendedHolder":
                scroll = RecommendedDynamicScroll;
                break;
            case "sp_obj_FriendsHolder":
                scroll = FriendsDynamicScroll;
                break;
        }

        // Deletes the row, including cells the scroll created itself.
        scroll.DeleteListitem(obj);//동적으로 생성한 리스트 아이템 포함 지우기

        FriendTabInfoInif();
    }



    //기본스크롤이 동작할 때 사용할 리프레시 함수
    private void NomalScrollRefresh(GameObject obj)
    {
        // Normal-mode row refresh bound to _RefreshFriends. It ignores its argument and redraws
        // the whole pooled list for the holder nowHolder names.
        var type = FriendsItemType.Nomal;
        var friends = new List<PlayerData.UserFriend>();
        var num = 0;
        // The pending holder draws the waiting list as Waiting rows; the friends holder draws
        // every friend and also updates the friend counters. Any other holder draws an empty list,
        // which hides every pooled row.
        switch (nowHolder.name)
        {
            case "sp_obj_RecommendedHolder":
                num = MonoSingleton<PlayerData>.instance.GetWaitingFriendList().Count;
                type = FriendsItemType.Waiting;
                friends = MonoSingleton<PlayerData>.instance.GetWaitingFriendList();

                break;
            case "sp_obj_FriendsHolder":
                num = MonoSingleton<PlayerData>.instance.GetAllFriendList().Count;
                type = FriendsItemType.Nomal;
                friends = MonoSingleton<PlayerData>.instance.GetAllFriendList();
                FriendTabInfoInif();
                break;
        }

        // The friend pool serves both holders, so rows added here are placed under whichever
        // holder is current.
        for (int i = 0; i < friends.Count; i++)
        {
            if (m_FriendsList.GetList().Count <= i)
            {
                m_FriendsList.Add(nowHolder, "ListItemFriend");
            }

            m_FriendsList.GetList()[i].Set(type, friends[i], i);
            m_FriendsList.GetList()[i].gameObject.SetActive(true);
        }

        // Rows past the new count are hidden rather than destroyed.
        for (int i = friends.Count; i < m_FriendsList.GetList().Count; i++)
        {
            m_FriendsList.GetList()[i].gameObject.SetActive(false);
        }
    }


    // 동적 스크롤의 오브젝트를 최초 초기화 해줄 때 사용하는 함수
    private void firstAddToDynamicScroll(GameObject holder, DynamicVerticalScroll scroll)
    {
        // Builds one row under holder and starts the scroll with the shared callbacks; a scroll
        // already marked IsInit is left untouched.
        if (scroll.IsInit)
            return;

        // Loads the same ListItemFriend prefab that InstantiateItemForDynamicScroll uses.
        var item = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemFriend", "ListItemFriend");

        var obj = UnityEngine.Object.Instantiate(item, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        // The new row is placed under holder and its scale reset to 1 after parenting.
        Radical.SetParent(obj.transform, holder);
        obj.transform.localScale = new Vector3(1, 1, 1);

        // The scroll is given the creation and fill callbacks before the first row is filled as
        // index 0.
        scroll.Init(InstantiateItemForDynamicScroll, setItemData);
        setItemData(obj, 0);
    }

    //동적 스크롤로 한 UI를 초기화해 주는 함수
    private RectTransform InstantiateItemForDynamicScroll()
    {
        // Cell creation callback for the dynamic scrolls. Each call creates a new row under
        // nowHolder, so nowHolder must point at the right holder before the scroll asks for cells.
        RectTransform resultRectTransform = null;
        var item = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemFriend", "ListItemFriend");
        var obj = UnityEngine.Object.Instantiate(item, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;


        // Scale is reset after parenting so the row keeps unit scale inside the scroll content.
        Radical.SetParent(obj.transform, nowHolder);
        obj.transform.localScale = new Vector3(1, 1, 1);
    
        // Returns null if the root transform is not a RectTransform.
        resultRectTransform = obj.transform as RectTransform;

        return resultRectTransform;
    }

    //동적 스크롤 요소의 값을 세팅해 주는 함수
    private void setItemData(GameObject _obj, int _index)
    {
        // Cell fill callback: index _index of the waiting list or the full friend list, picked by
        // nowHolder's name.
        var itemFriend = _obj.transform.GetComponent<ListItemFriend>();
        switch (nowHolder.name)
        {
            case "sp_obj_RecommendedHolder":
                // An index past the end of the list leaves the row unchanged instead of throwing,
                // since the scroll's count can differ from the list after a change.
                if (MonoSingleton<PlayerData>.instance.GetWaitingFriendList().Count > _index)
                {
                    itemFriend.Set(FriendsItemType.Waiting, MonoSingleton<PlayerData>.instance.GetWaitingFriendList()[_index], _index);
                }

                break;
            case "sp_obj_FriendsHolder":
                if (MonoSingleton<PlayerData>.instance.GetAllFriendList().Count > _index)
                {
                    itemFriend.Set(FriendsItemType.Nomal, MonoSingleton<PlayerData>.instance.GetAllFriendList()[_index], _index);
                }
                break;
        }
    }
    #endregion

    //tap버튼의 팔로우 상태를 확인해 주는 함수
    private void SetAlarm()
    {
        // Only the recommend alarm depends on data here: it shows while any friend request is
        // pending.
        sp_obj_RecommendAlarm.SetActive(MonoSingleton<PlayerData>.instance.GetWaitingFriendList().Count > 0);
    }

    /// <summary>
    /// Any event name containing "UpdateFriendCount" refreshes the invite count text; every event
    /// returns true, whether or not it was handled.
    /// </summary>
    bool IListener.HandleEvent(string eventName, System.Object data)
    {
        if (eventName.Contains("UpdateFriendCount"))
        {
            SetInvieFriendCount();
        }
        return true;

    }
}

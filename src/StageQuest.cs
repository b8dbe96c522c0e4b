/*
 * Runs the quest popup stage, which shows daily, weekly and episode quests in three tabs and has
 * five episode buttons inside the episode tab. init localizes the labels, caches the On/Off/Lock
 * children of each episode button and opens the Daily tab. Each activation requests the quest list
 * from PlayerDataMgr. On success it either builds pooled ListItemQuest rows (static mode) or feeds
 * row counts to LoopVerticalScrollRect views (when GameDefine.DynamicScrollOn is set), then
 * refreshes the alarm badges and episode locks. Every list is sorted by ComplateQuest and then
 * filtered by FilteringShowQuest before rows are made. NowHolder, which SetTab sets, tells the
 * dynamic-scroll callbacks which holder and list to use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// Registers with ListenerManager in init. Its HandleEvent accepts every event without acting on
/// it.
/// </summary>
public class StageQuest : Stage, IListener
{
	#region Definition
	public delegate void CallBack(PlayerData.QuestType type);

	/// <summary>
	/// Signature of the static m_RefreshQuestTab hook.
	/// </summary>
	public delegate void RefreshQuestTab();

	#endregion


	#region Variables 
	/// <summary>
	/// Set to QuestPopupOpen in init so outside code can re-fetch and redraw the popup. Because it
	/// is static, it points at whichever instance ran init last.
	/// </summary>
	public static RefreshQuestTab m_RefreshQuestTab;

	[HideInInspector]
	public Text sp_txt_Title { get; set; }
	[HideInInspector]
	public Text sp_txt_DailyBonus { get; set; }
	[HideInInspector]
	public Text sp_txt_DailyQuestInfo { get; set; }
	[HideInInspector]
	public Text sp_txt_WeeklyQuestInfo { get; set; }

    [HideInInspector]
    public GameObject sp_obj_DailyTab { get; set; }
    [HideInInspector]
    public GameObject sp_obj_WeeklyTab { get; set; }
    [HideInInspector]
    public GameObject sp_obj_EpisodeTab { get; set; }
    [HideInInspector]
    public GameObject sp_obj_DailyOn { get; set;}
    [HideInInspector]
    public GameObject sp_obj_DailyOff { get; set; }
    [HideInInspector]
    public GameObject sp_obj_WeeklyOn { get; set; }
    [HideInInspector]
    public GameObject sp_obj_WeeklyOff { get; set; }
    [HideInInspector]
    public GameObject sp_obj_EpisodeOn { get; set; }
    [HideInInspector]
    public GameObject sp_obj_EpisodeOff { get; set; }
    [HideInInspector]
    public GameObject sp_obj_DailyQuestHolder { get; set; }
    [HideInInspector]
    public GameObject sp_obj_WeeklyQuestHolder { get; set; }
    [HideInInspector]
    public GameObject sp_obj_EpisodeQuestHolder { get; set; }
    [HideInInspector]
    public GameObject sp_obj_EpisodeView { get; set;}
    [HideInInspector]
    public GameObject sp_obj_DailyView { get; set; }
    [HideInInspector]
    public GameObject sp_obj_WeeklyView { get; set; }

    [HideInInspector]
    public GameObject sp_obj_DailyAlarm { get; set; }
    [HideInInspector]
    public GameObject sp_obj_WeeklyAlarm { get; set; }
    [HideInInspector]
    public GameObject sp_obj_EpisodeAlarm { get; set; }

    [HideInInspector]
    public Text sp_txt_DailyTitleInfo { get; set; }
    [HideInInspector]
    public Text sp_txt_WeeklyTitleInfo { get; set; }
    [HideInInspector]
    public Text sp_txt_EpisodeTitleInfo { get; set; }

    [HideInInspector]
    public Button sp_btn_EP1 { get; set; }
    [HideInInspector]
    public Button sp_btn_EP2 { get; set; }
    [HideInInspector]
    public Button sp_btn_EP3 { get; set; }
    [HideInInspector]
    public Button sp_btn_EP4 { get; set; }
    [HideInInspector]
    public Button sp_btn_EP5 { get; set; }

    [HideInInspector]
    public Text sp_txt_DailyOnTitle { get; set; }
    [HideInInspector]
    public Text sp_txt_DailyOffTitle { get; set; }
    [HideInInspector]
    public Text sp_txt_WeeklyOnTitle { get; set; }
    [HideInInspector]
    public Text sp_txt_WeeklyOffTitle { get; set; }
    [HideInInspector]
    public Text sp_txt_EpisodeOnTitle { get; set; }
    [HideInInspector]
    public Text sp_txt_EpisodeOffTitle { get; set; }

    /// <summary>
    /// Each value equals the number in an episode button name, so EP3 goes with sp_btn_EP3.
    /// GetEpisodeIdByEpisodeType casts the value to int to get the episode id. MAX is 6 and has no
    /// button.
    /// </summary>
    public enum EpisodeType
    {
        EP1 = 1,
        EP2 = 2,
        EP3 = 3,
        EP4 = 4,
        EP5 = 5,
        MAX,
    }


    /// <summary>
    /// Static-mode rows keyed by QuestId. AddScrollItem uses them to skip duplicates, and they are
    /// cleared before each rebuild. QuestPopupOpen treats an empty daily dictionary as meaning the
    /// first build has not happened yet.
    /// </summary>
    private Dictionary<int, ListItemQuest> m_dailyQuestList = new Dictionary<int, ListItemQuest>();
    private Dictionary<int, ListItemQuest> m_weeklyQuestList = new Dictionary<int, ListItemQuest>();
    private Dictionary<int, ListItemQuest> m_normalQuestList = new Dictionary<int, ListItemQuest>();

    private List<PlayerData.UserQuest> EpisodeQuestList = new List<PlayerData.UserQuest>();

    /// <summary>
    /// Keys are a button name plus "On", "Off" or "Lock", such as "sp_btn_EP3Lock", and
    /// AddEpisodeObj fills them. OnBtnClickEvent and CheckLock index by these strings, so a key
    /// that was never added throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, GameObject> m_EpisodeOnOffList = new Dictionary<string, GameObject>();
    private EpisodeType curEpisodeType = EpisodeType.EP1;

    private bool IsChangeTab;

    /// <summary>
    /// These three are only assigned in init when DynamicScrollOn is set. In static mode they stay
    /// null and are never touched.
    /// </summary>
    private LoopVerticalScrollRect EpisordScroll = null;
    private LoopVerticalScrollRect DailyScroll = null;
    private LoopVerticalScrollRect WeeklyScroll = null;

    /// <summary>
    /// Holder of the visible tab. InstantiateItemForDynamicScroll parents new cells to it, and
    /// setItemData chooses its list by this object's name. The holders must therefore be named
    /// exactly as setItemData's case labels.
    /// </summary>
    private GameObject NowHolder;
    /// <summary>
    /// Set true only in dynamic mode. It lets SetAlarm jump the episode tab once, to the episode of
    /// the first finished episode quest, and is then cleared.
    /// </summary>
    private bool IsChangeEpTab;
    #endregion


    #region Keywords
    #endregion

    #region Stage
    //Put the registration and resource loading here
    public override void init()
    {
        // Stored before the first fetch so an early call through the hook reaches this instance.
        m_RefreshQuestTab = QuestPopupOpen;

        StageLobby.instance.SetTitleFont(sp_txt_Title);

        // The indicator turned on here is turned off by the SetTab call at the end of init.
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);

        // Done before any UI work so this stage gets events while the popup is open.
        MonoSingleton<ListenerManager>.instance.AddListener(this);
       
        //Define lanuguage
        sp_txt_Title.text = LocalizationMgr.GetMessage(10500);
        sp_txt_DailyTitleInfo.text = LocalizationMgr.GetMessage(10503);
        sp_txt_WeeklyTitleInfo.text = LocalizationMgr.GetMessage(10504);
        sp_txt_EpisodeTitleInfo.text = LocalizationMgr.GetMessage(10513);

        sp_txt_DailyBonus.text = LocalizationMgr.GetMessage(10507);
        sp_txt_DailyQuestInfo.text = LocalizationMgr.GetMessage(10508);
	    sp_txt_WeeklyQuestInfo.text = LocalizationMgr.GetMessage(10512);

        sp_txt_DailyOnTitle.text = LocalizationMgr.GetMessage(10501);
        // The On and Off label of each tab share one message, so the text does not change when the
        // highlight switches.
        sp_txt_DailyOffTitle.text = LocalizationMgr.GetMessage(10501);

        sp_txt_WeeklyOnTitle.text = LocalizationMgr.GetMessage(10502);
        sp_txt_WeeklyOffTitle.text = LocalizationMgr.GetMessage(10502);

        sp_txt_EpisodeOnTitle.text = LocalizationMgr.GetMessage(10511);
        sp_txt_EpisodeOffTitle.text = LocalizationMgr.GetMessage(10511);

        // This must run before SetTab and CheckLock, because both index m_EpisodeOnOffList. Each
        // button needs children named like "sp_btn_EP1On", "sp_btn_EP1Off" and "sp_btn_EP1Lock".
        AddEpisodeObj(sp_btn_EP1);
        AddEpisodeObj(sp_btn_EP2);
        AddEpisodeObj(sp_btn_EP3);
        AddEpisodeObj(sp_btn_EP4);
        AddEpisodeObj(sp_btn_EP5);

        if (GameDefine.DynamicScrollOn == true)
        {
            EpisordScroll = sp_obj_EpisodeView.GetComponent<LoopVerticalScrollRect>();
            DailyScroll = sp_obj_DailyView.GetComponent<LoopVerticalScrollRect>();
            WeeklyScroll = sp_obj_WeeklyView.GetComponent<LoopVerticalScrollRect>();

            // Arms the one-time automatic episode jump in SetAlarm.
            IsChangeEpTab = true;
        }

        // Opening on Daily sets NowHolder before any scroll callback can run. In static mode no
        // rows are built here; QuestPopupOpen builds them.
        SetTab(PlayerData.QuestType.Daily);
    }

    bool IListener.HandleEvent(string eventName, object data)
    {
        // Returns true for every event name and ignores the data.
        return true;
    }

    public override void OnStageActivated()
    {
        // Runs every time the stage becomes active, so the lists and badges reflect the latest
        // server data.
        QuestPopupOpen();
    }

    private void QuestPopupOpen()
    {
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);
        IsChangeTab = true;

        // The request is asynchronous, and everything below runs inside its callback. When success
        // is false the callback does nothing.
        MonoSingleton<PlayerDataMgr>.instance.GetQuestList(delegate(TangentFramework.HttpNetwork.Packet packet, bool success)
        {
            if (success)
            {
                if (!GameDefine.DynamicScrollOn)
                {
                    // The first open creates rows. Later opens hide and rebuild them through
                    // RefreshScrollItem, which reuses the inactive children.
                    if (m_dailyQuestList.Count == 0)
                    {
                        AddScrollItem();
                    }
                    else
                    {
                        RefreshScrollItem();
                    }
                }
                // All three lists are pushed, not only the visible one, so each scroll view's
                // count stays current. The Normal call also clears the episode cells.
                if (GameDefine.DynamicScrollOn) ApplyDynamicScrollItem(PlayerData.QuestType.Daily);
                if (GameDefine.DynamicScrollOn) ApplyDynamicScrollItem(PlayerData.QuestType.Weekly);
                if (GameDefine.DynamicScrollOn) ApplyDynamicScrollItem(PlayerData.QuestType.Normal);
                SetAlarm();
                // CheckLock runs after the lists are applied, so the lock icons match the freshly
                // fetched progress.
                CheckLock();
                BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
                MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
            }
        });
    }


    //The loop in between the init and dest (basically the update function)
    public override void loop()
    {
        base.loop();
    }

    /// <summary>
    /// Dispatches on the clicked GameObject's name, so the scene objects must keep these exact
    /// names.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_DailyBonus":
                {
                    // Opens the attendance popup with a callback that does nothing.
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageAttendance", null, delegate(string str)
                    { }, false);
                    break;
                }
			case "Btn_DailyTab":
			case "Btn_WeeklyTab":
			case "Btn_EpisodeTab":
				{
					SetTab(go.name);
					break;
				}
            case "sp_btn_EP1":
            case "sp_btn_EP2":
            case "sp_btn_EP3":
            case "sp_btn_EP4":
            case "sp_btn_EP5":
                {
                    // A click is ignored while the button's Lock child is active, which CheckLock
                    // sets for episodes that are not yet open.
                    if (m_EpisodeOnOffList[go.name + "Lock"].activeSelf == false)
                    {
                        SetEpisodeTab(go.name);
                    }
                    break;
                }
			case "Button_Close":
				{
					// Switches back to the lobby first, then notifies whoever opened this popup
					// with an empty string.
					MonoSingleton<StageMgr>.instance.SetCurStage("StageLobby");

					if (PopupCallback != null) PopupCallback(string.Empty);
					break;
				}
                
        }
    }

    /// <summary>
    /// Finds the On, Off and Lock children by name and caches them under the same names. If a child
    /// is missing, FindChild returns null and reading .gameObject throws.
    /// </summary>
    private void AddEpisodeObj(Button episodeBtn)
    {
        string onName = string.Format("{0}On", episodeBtn.name);
        string offName = string.Format("{0}Off", episodeBtn.name);
        string lockName = string.Format("{0}Lock", episodeBtn.name);

        m_EpisodeOnOffList[onName] = episodeBtn.transform.FindChild(onName).gameObject;
        m_EpisodeOnOffList[offName] = episodeBtn.transform.FindChild(offName).gameObject;
        m_EpisodeOnOffList[lockName] = episodeBtn.transform.FindChild(lockName).gameObject;
    }


	/// <summary>
	/// Static-mode first build for all three lists, wrapped in the loading indicator. SetAlarm runs
	/// first so the badges match before any rows exist.
	/// </summary>
	public void AddScrollItem()
	{
        SetAlarm();
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);
        AddScrollItem(PlayerData.QuestType.Normal);
		AddScrollItem(PlayerData.QuestType.Daily);
		AddScrollItem(PlayerData.QuestType.Weekly);
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
	}

    /// <summary>
    /// Dynamic-mode counterpart of AddScrollItem: it picks the list, scroll view and holder for the
    /// type, then sorts, filters and sets the scroll count. setItemData also passes this method as
    /// a row's refresh callback, so a row can trigger a redraw of its own list. Only Daily, Weekly
    /// and Normal are handled; any other type leaves the list null.
    /// </summary>
    public void ApplyDynamicScrollItem(PlayerData.QuestType type)
    {
        // SetAlarm may jump to another episode (see IsChangeEpTab). Because that happens before
        // the episode list below is fetched, a Normal call then loads the new episode's quests.
        SetAlarm();

        List<PlayerData.UserQuest> _questList =null;
        LoopVerticalScrollRect _scrollview = null;
        GameObject _Holder = null;

        switch (type)
        {
            case PlayerData.QuestType.Daily: // Daily
                _Holder = sp_obj_DailyQuestHolder;
                _questList = MonoSingleton<PlayerData>.instance.GetUserDailyQuestList();
                _scrollview = DailyScroll;
                break;
            case PlayerData.QuestType.Weekly: // Weekly
                _Holder = sp_obj_WeeklyQuestHolder;
                _questList = MonoSingleton<PlayerData>.instance.GetUserWeeklyQuestList();
                _scrollview = WeeklyScroll;
                break;
            case PlayerData.QuestType.Normal: // Episode
                _Holder = sp_obj_EpisodeQuestHolder;
                _questList = MonoSingleton<PlayerData>.instance.GetUserEpisodeQuestList(GetEpisodeIdByEpisodeType());
                _scrollview = EpisordScroll;
                // Only the episode view is cleared, because its contents depend on curEpisodeType
                // and change completely when the episode changes.
                _scrollview.ClearCells();
                break;
        }

        // Sorting comes before filtering because FilteringShowQuest appends in source order, so
        // the filtered list keeps the sorted order.
        _questList.Sort(ComplateQuest);

        _questList = FilteringShowQuest(_questList);

        // Kept because setItemData reads episode rows from this filtered list, while daily and
        // weekly rows are fetched again from PlayerData, sorted here, and filtered again.
        if (type == PlayerData.QuestType.Normal)
            EpisodeQuestList = _questList;

        // The total count is set before Init or RefreshScroll, so the view knows how many cells to
        // request.
        _scrollview.ChangeTotalCount(_questList.Count);

        // Cells are created only when the holder has no children and there is something to show.
        // An empty list on the first open skips Init, and a later non-empty list will still run
        // Init.
        if (_Holder.transform.childCount == 0 && _questList.Count > 0)
        {
            _scrollview.Init(_questList.Count, InstantiateItemForDynamicScroll, setItemData);
        }
        else
        {
            _scrollview.RefreshScroll();
        }
    }

    /// <summary>
    /// Only quests that have a table entry and at least one open-limit entry are returned, each
    /// once: a QuestId limit adds the quest when a listed prerequisite quest is cleared, and any
    /// other limit type adds it. A quest with an empty ListOpenLimit is never added.
    /// </summary>
    List<PlayerData.UserQuest> FilteringShowQuest(List<PlayerData.UserQuest> src)
    {
        List<PlayerData.UserQuest> _returnList = new List<PlayerData.UserQuest>();

        for (int i = 0; i < src.Count; ++i)
        {
            // A quest with no table entry adds nothing and is dropped.
            QuestInfo _QuestInfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(src[i].QuestId);
            

            if(_QuestInfo != null)
            {
                for (int j = 0; j < _QuestInfo.ListOpenLimit.Count; ++j)
                {
                    // Worked example: a QuestId limit with values {101, 102}, where only 102 is
                    // cleared, adds the quest once on the k that reaches 102; the Contains check
                    // blocks any further add.
                    if (_QuestInfo.ListOpenLimit[j].Type == QuestTableMgr.OpenLimitType.QuestId )
                    {
                        for (int k = 0; k < _QuestInfo.ListOpenLimit[j].Value.Length; ++k )
                        { 
                            if( MonoSingleton<PlayerData>.instance.IsClearQuest(_QuestInfo.ListOpenLimit[j].Value[k]) == true && !_returnList.Contains(src[i]) )
                            {
                                _returnList.Add(src[i]);
                            }
                        }
                    }
                    else if (!_returnList.Contains(src[i]))
                    {
                        _returnList.Add(src[i]);
                    }
                }
            }
        }

        return _returnList;
    }

    /// <summary>
    /// Static-mode builder for one list. Its rows come from CreateItem, which reuses inactive
    /// children of the holder before creating new ones.
    /// </summary>
    public void AddScrollItem(PlayerData.QuestType type)
	{
		GameObject parent = null;
		List<PlayerData.UserQuest> list = null;
		Dictionary<int, ListItemQuest> dic = null;

		switch (type)
		{
			case PlayerData.QuestType.Daily:
				{
					parent = sp_obj_DailyQuestHolder;
					list = MonoSingleton<PlayerData>.instance.GetUserDailyQuestList();
					dic = m_dailyQuestList;
					break;
				}
			case PlayerData.QuestType.Weekly:
				{
					parent = sp_obj_WeeklyQuestHolder;
					list = MonoSingleton<PlayerData>.instance.GetUserWeeklyQuestList();
					dic = m_weeklyQuestList;
					break;
				}
			case PlayerData.QuestType.Normal:
				{
					parent = sp_obj_EpisodeQuestHolder;
					list = MonoSingleton<PlayerData>.instance.GetUserEpisodeQuestList(GetEpisodeIdByEpisodeType());
					dic = m_normalQuestList;

					// Episode rows are hidden and forgotten here because switching episodes
					// replaces the whole list. For daily and weekly lists, RefreshScrollItem_Quest
					// clears first; otherwise, existing keys are skipped below.
					foreach (ListItemQuest item in dic.Values)
					{
						item.gameObject.SetActive(false);
					}

					dic.Clear();
                    break;
				}

		}

        list.Sort(ComplateQuest);

        list = FilteringShowQuest(list);

		for (int i = 0; i < list.Count; ++i)
		{
			PlayerData.UserQuest item = list[i];

            // CheckOpenLimit is a second gate on top of FilteringShowQuest, so a row must pass
            // both checks to be created.
            bool _isShow = MonoSingleton<PlayerData>.instance.CheckOpenLimit(item.QuestId);

            if (_isShow)
			{
				// A repeated QuestId is logged and skipped, and the first row for that id stays.
				if (dic.ContainsKey(item.QuestId))
				{
					CLog.Log("AddScrollItem, Overlap QuestID : " + item.QuestId);
					continue;
				}
                dic[item.QuestId] = CreateItem(parent, "ListItemQuest", "ListItemQuest", item, type);

			}
		}
	}

    /// <summary>
    /// Comparer for List.Sort. Lower IsTakeReward sorts first. Among unclaimed quests, a quest
    /// whose Postcondition.Value is at or below its progress (flag 0) comes before one still short
    /// of it (flag 1). Equal flags and claimed pairs fall back to quest Id. For example, goal 10
    /// with progress 10 gives flag 0 and sorts ahead of goal 10 with progress 3, which gives flag 1.
    /// </summary>
    public int ComplateQuest(PlayerData.UserQuest item1, PlayerData.UserQuest item2)
    {
        if (item1.IsTakeReward < item2.IsTakeReward)
        {
            return -1;
        }
        else if (item1.IsTakeReward > item2.IsTakeReward)
        {
            return 1;
        }
        else if (item1.IsTakeReward == 0)
        {
            // Sorting runs before FilteringShowQuest, so these lookups also see quests that the
            // filter later drops for having no table entry.
            QuestInfo item1Info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(item1.QuestId);
            QuestInfo item2Info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(item2.QuestId);

            int item1Flag = item1Info.Postcondition.Value > item1.Value ? 1 : 0;
            int item2Flag = item2Info.Postcondition.Value > item2.Value ? 1 : 0;

            if(item1Flag < item2Flag)
            {
                return -1;
            }
            else if ( item1Flag > item2Flag )
            {
                return 1;
            }

        }

        // Claimed pairs and equal flags fall back to quest Id.
        return item1.QuestId.CompareTo(item2.QuestId);
    }

    /// <summary>
    /// Static-mode refresh of all three lists. Each list is fully rebuilt rather than patched.
    /// </summary>
    public void RefreshScrollItem()
	{
		MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);

		RefreshScrollItem_Quest(PlayerData.QuestType.Daily);
		RefreshScrollItem_Quest(PlayerData.QuestType.Weekly);
		RefreshScrollItem_Quest(PlayerData.QuestType.Normal);

		MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
	}

	/// <summary>
	/// Hides every child of the type's holder and clears its dictionary, then AddScrollItem
	/// reactivates the children through CreateItem. CreateItem passes this method to each row as
	/// its refresh callback, so a row can rebuild its own list.
	/// </summary>
	private void RefreshScrollItem_Quest(PlayerData.QuestType type)
	{
		Transform parent = null;
		Dictionary<int, ListItemQuest> dic = null;

		switch (type)
		{
			case PlayerData.QuestType.Daily:
				{
					parent = sp_obj_DailyQuestHolder.transform;
					dic = m_dailyQuestList;
					break;
				}
			case PlayerData.QuestType.Weekly:
				{
					parent = sp_obj_WeeklyQuestHolder.transform;
					dic = m_weeklyQuestList;
					break;
				}
			case PlayerData.QuestType.Normal:
				{
					parent = sp_obj_EpisodeQuestHolder.transform;
					dic = m_normalQuestList;
					break;
				}

		}

		// Children are deactivated, not destroyed, so CreateItem can pick them up again as pooled
		// rows.
		for (int i = 0; i < parent.childCount; ++i)
		{
			parent.GetChild(i).gameObject.SetActive(false);
		}

		dic.Clear();


        SetAlarm();
		AddScrollItem(type);
	}


    ///<summary>
    /// Create GUI
    ///</summary>
    private ListItemQuest CreateItem(GameObject parent, string prefabName, string scriptName, PlayerData.UserQuest useritem, PlayerData.QuestType type)
    {
        // Takes the first inactive child of the holder, with isNeedsInit true. Only when none is
        // free does it create a new instance from the prefab, and that new instance gets
        // isNeedsInit false.
        GameObject item = null;
        Transform parentTransform = parent.transform;
        bool isNeedsInit = false;
        for (int i = 0; i < parentTransform.childCount; ++i)
        {
            if (parentTransform.GetChild(i).gameObject.activeSelf == false)
            {
                item = parentTransform.GetChild(i).gameObject;
                isNeedsInit = true;
                break;
            }
        }

        if (item == null)
        {
            GameObject prefab = BuildUI.Instance.LoadPrefabFromListOrAB(prefabName, scriptName, false);
            item = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

            Radical.SetParent(item.transform, parent);
            // The scale is reset to one after parenting so the row keeps its prefab size under the
            // holder.
            item.transform.localScale = Vector3.one;
        }

        ListItemQuest listItem = item.GetComponent<ListItemQuest>();
        listItem.SyncItemData(useritem, RefreshScrollItem_Quest, type, isNeedsInit);
        return listItem;
    }

	/// <summary>
	/// Maps tab button names to quest types. The Episode tab then selects the player's current
	/// episode: CurEpisodeID 3 gives "sp_btn_EP3". An id outside 1–5 matches no case, but the
	/// episode list is still refreshed for the unchanged curEpisodeType.
	/// </summary>
	public void SetTab(string name)
	{
		switch (name)
		{
			case "Btn_DailyTab":
				{
					SetTab(PlayerData.QuestType.Daily);
					break;
				}
			case "Btn_WeeklyTab":
				{
					SetTab(PlayerData.QuestType.Weekly);
					break;
				}
			case "Btn_EpisodeTab":
				{
					SetTab(PlayerData.QuestType.Normal);

                    SetEpisodeTab( string.Format("sp_btn_EP{0}",MonoSingleton<PlayerData>.instance.CurEpisodeID));
					break;
				}
		}
	}

    /// <summary>
    /// After the case sets curEpisodeType, the episode list is rebuilt in whichever mode is active.
    /// An unknown name leaves the episode as it was.
    /// </summary>
    public void SetEpisodeTab(string name)
    {
        switch (name)
        {
            case "sp_btn_EP1":
                {
                    SetEpisodeTab(EpisodeType.EP1);
                    break;
                }
            case "sp_btn_EP2":
                {
                    SetEpisodeTab(EpisodeType.EP2);
                    break;
                }
            case "sp_btn_EP3":
                {
                    SetEpisodeTab(EpisodeType.EP3);
                    break;
                }
            case "sp_btn_EP4":
                {
                    SetEpisodeTab(EpisodeType.EP4);
                    break;
                }
            case "sp_btn_EP5":
                {
                    SetEpisodeTab(EpisodeType.EP5);
                    break;
                }
        }

        if (GameDefine.DynamicScrollOn == true)
        {
            ApplyDynamicScrollItem(PlayerData.QuestType.Normal);
        }
        else
        {
            AddScrollItem(PlayerData.QuestType.Normal);
        }
    }

    //Show the quest that is suitable for the tab
	public void SetTab(PlayerData.QuestType type)
	{
		MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);

        GAHelper.StageIsChanged(this.gameObject.name + "_" + type.ToString());

		switch (type)
		{
			case PlayerData.QuestType.Daily:
				{
					sp_obj_DailyTab.SetActive(true);
					sp_obj_WeeklyTab.SetActive(false);
					sp_obj_EpisodeTab.SetActive(false);

					sp_obj_DailyOn.SetActive(true);
					sp_obj_DailyOff.SetActive(false);

					sp_obj_WeeklyOn.SetActive(false);
					sp_obj_WeeklyOff.SetActive(true);

					sp_obj_EpisodeOn.SetActive(false);
					sp_obj_EpisodeOff.SetActive(true);

                    NowHolder = sp_obj_DailyQuestHolder;

                    if (GameDefine.DynamicScrollOn)
                        ApplyDynamicScrollItem(PlayerData.QuestType.Daily);

					break;
				}
			case PlayerData.QuestType.Weekly:
				{
					sp_obj_DailyTab.SetActive(false);
					sp_obj_WeeklyTab.SetActive(true);
					sp_obj_EpisodeTab.SetActive(false);

					sp_obj_DailyOn.SetActive(false);
					sp_obj_DailyOff.SetActive(true);

					sp_obj_WeeklyOn.SetActive(true);
					sp_obj_WeeklyOff.SetActive(false);

					sp_obj_EpisodeOn.SetActive(false);
					sp_obj_EpisodeOff.SetActive(true);

                    NowHolder = sp_obj_WeeklyQuestHolder;

                    if (GameDefine.DynamicScrollOn)
                        ApplyDynamicScrollItem(PlayerData.QuestType.Weekly);

                    break;
				}
			case PlayerData.QuestType.Normal:
				{
					sp_obj_DailyTab.SetActive(false);
					sp_obj_WeeklyTab.SetActive(false);
					sp_obj_EpisodeTab.SetActive(true);

					sp_obj_DailyOn.SetActive(false);
					sp_obj_DailyOff.SetActive(true);

					sp_obj_WeeklyOn.SetActive(false);
					sp_obj_WeeklyOff.SetActive(true);

					sp_obj_EpisodeOn.SetActive(true);
					sp_obj_EpisodeOff.SetActive(false);

                    NowHolder = sp_obj_EpisodeQuestHolder;

                    if (GameDefine.DynamicScrollOn)
                        ApplyDynamicScrollItem(PlayerData.QuestType.Normal);
                    break;
				}

		}
		MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);
	}



    /// <summary>
    /// Episodes are visited in GetEpisodeList().Values order, and each lock decision uses counters
    /// left by the episode visited before it. Episode 1 is never locked. A later episode is locked
    /// when the previous episode has fewer cleared quests than its AchievementMaxCount and its
    /// OpenCondition quests are not all at their goal. Example: the previous episode has max 10 and
    /// 7 cleared, with condition quest goal 5; progress 5 unlocks the next episode, while progress
    /// 3 locks it. Episodes without a Lock entry are skipped and do not update the counters.
    /// </summary>
    void CheckLock()
    {
        int successQuestCount = 0;
        int episodeClearCount = 0;
        bool needsConditonCheck = false;

        foreach(EpisodeInfo item in MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeList().Values)
        {
            if (m_EpisodeOnOffList.ContainsKey("sp_btn_EP" + item.Id.ToString() +"Lock"))
            {
                if (item.Id == 1)
                {
                    m_EpisodeOnOffList["sp_btn_EP" + item.Id.ToString() +"Lock"].gameObject.SetActive(false);
                }
                else if (successQuestCount > episodeClearCount && !needsConditonCheck)
                {
                    // A locked episode hides both On and Off, so only the Lock child shows.
                    m_EpisodeOnOffList["sp_btn_EP" + item.Id.ToString() + "Lock"].gameObject.SetActive(true);
                    m_EpisodeOnOffList["sp_btn_EP" + item.Id.ToString() + "Off"].gameObject.SetActive(false);
                    m_EpisodeOnOffList["sp_btn_EP" + item.Id.ToString() + "On"].gameObject.SetActive(false);

                }
                else
                {
                    m_EpisodeOnOffList["sp_btn_EP" + item.Id.ToString() + "Lock"].gameObject.SetActive(false);
                    m_EpisodeOnOffList["sp_btn_EP" + item.Id.ToString() + "Off"].gameObject.SetActive(true);
                    needsConditonCheck = false;
                }

                episodeClearCount = MonoSingleton<QuestTableMgr>.instance.GetQuestClearCountByEpisode(item.Id);

                successQuestCount = item.AchievementMaxCount;
                for (int i = 0; i < item.OpenCondition.Length; ++i)
                {
                    QuestInfo _QuestInfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(item.OpenCondition[i]);
                    
                    //Check completed quest
                    PlayerData.UserQuest _UserQuest = MonoSingleton<PlayerData>.instance.GetQuestData(_QuestInfo.Id);

                    // True when progress has reached the goal. The loop stops at the first unmet
                    // condition, so the flag ends true only when every condition quest has reached
                    // its goal.
                    needsConditonCheck = _QuestInfo.Postcondition.Value > _UserQuest.Value ? false : true;
          
                    if (needsConditonCheck == false)
                        break;
                }
            }
            
        }
    }

    //Episode change
    public void SetEpisodeTab(EpisodeType type)
    {
        GAHelper.StageIsChanged(this.gameObject.name + "_" + type.ToString());
        curEpisodeType = type;

        CheckLock();
        foreach (GameObject item in m_EpisodeOnOffList.Values)
        {
            if (item.name.Contains(type.ToString()) && type == curEpisodeType)
            {
                if (item.name.Contains("On"))
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
            else
            {
                if (item.name.Contains("On"))
                {
                    item.SetActive(false);
                }
                else if (item.name.Contains("Off"))
                {
                    item.SetActive(true);
                }
            }//Turn off objects that are not in use
        }
    }

    public void SetAlarm()
    {
        // Clears all three badges, then lights each type that has at least one finished, open
        // quest.
        SetAlarm(PlayerData.QuestType.MAX, false);

        bool _isSearched = false;
        // Walks the quest types by value, from FaceBookLogin down to 0. SetAlarm(type, true) only
        // changes the Daily, Weekly and Normal badges, so the other types have no visible effect.
        for (PlayerData.QuestType _Type = PlayerData.QuestType.FaceBookLogin; _Type >= 0; --_Type)
        {
            List<PlayerData.UserQuest> _QuestList = MonoSingleton<PlayerData>.instance.GetUserQuestListByType(_Type);

            foreach (PlayerData.UserQuest item in _QuestList)
            {
                UserBehavior _Behavior = MonoSingleton<UserBehaviorMgr>.instance.GetUserBehaviorData(item.QuestId);

                // The inner loop stops at the first quest whose behavior record is marked
                // successful and whose open limit passes.
                if (_Behavior != null && _Behavior.m_bSuccess == true)
                {
                    if (MonoSingleton<PlayerData>.instance.CheckOpenLimit(_Behavior.m_QuestId) == false)
                        continue;

                    QuestInfo _QuestInfo = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(_Behavior.m_QuestId);

                    SetAlarm(_Type, true);
                    IsChangeTab = false;

                    _isSearched = true;
                    // Example: a finished quest whose Postcondition.EpisodeId is 3 builds "EP3"
                    // and switches to EP3. An id with no matching EpisodeType name causes no
                    // switch, but the jump is still disarmed.
                    if (_Type == PlayerData.QuestType.Normal && IsChangeEpTab == true)
                    {
                        string _EpisodeString = string.Format("EP{0}", _QuestInfo.Postcondition.EpisodeId);
                        if (TangentFramework.Utils.IsEnumParseName(typeof(EpisodeType), _EpisodeString))
                        {
                            EpisodeType _EpisodeType = (EpisodeType)(int)Enum.Parse(typeof(EpisodeType), _EpisodeString);
                            SetEpisodeTab(_EpisodeType);
                        
                        }

                        IsChangeEpTab = false;
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// MAX sets all three badges at once. Types other than Daily, Weekly, Normal and MAX change
    /// nothing.
    /// </summary>
    public void SetAlarm(PlayerData.QuestType type, bool active)
    {
        switch (type)
        {
            case PlayerData.QuestType.Daily:
                {
                    sp_obj_DailyAlarm.SetActive(active);
                    break;
                }
            case PlayerData.QuestType.Weekly:
                {
                    sp_obj_WeeklyAlarm.SetActive(active);
                    break;
                }
            case PlayerData.QuestType.Normal:
                {
                    sp_obj_EpisodeAlarm.SetActive(active);
                    break;
                }
            case PlayerData.QuestType.MAX:
                {
                    sp_obj_DailyAlarm.SetActive(active);
                    sp_obj_WeeklyAlarm.SetActive(active);
                    sp_obj_EpisodeAlarm.SetActive(active);
                    break;
                }
        }
    }

    /// <summary>
    /// EP3 gives 3, the episode id passed to GetUserEpisodeQuestList.
    /// </summary>
    public int GetEpisodeIdByEpisodeType()
    {
        return (int)curEpisodeType;
    }



    /// <summary>
    /// Cell factory that LoopVerticalScrollRect.Init receives. It parents each new cell to
    /// NowHolder at unit scale, so it depends on SetTab having chosen the holder.
    /// </summary>
    private RectTransform InstantiateItemForDynamicScroll()
    {
        RectTransform _RectTranform = null;


        GameObject prefab = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemQuest", "ListItemQuest", false);
        GameObject obj = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

        Radical.SetParent(obj.transform, NowHolder);

        obj.transform.localScale = new Vector3(1, 1, 1);


        _RectTranform = obj.transform as RectTransform;

        return _RectTranform;
    }
    /// <summary>
    /// Cell filler that LoopVerticalScrollRect calls with a cell and its index. It picks the quest
    /// list by NowHolder's name, and an index at or past the list's end leaves the cell unchanged.
    /// It always passes true for the init flag and uses ApplyDynamicScrollItem as the row's refresh
    /// callback.
    /// </summary>
    private void setItemData(GameObject _obj, int _index)
    {
        ListItemQuest _ListItem = _obj.transform.GetComponent<ListItemQuest>();
        List<PlayerData.UserQuest> _questList = null;
        PlayerData.QuestType _TypeTemp = PlayerData.QuestType.Normal;

        switch (NowHolder.name)
        {
            case "sp_obj_DailyQuestHolder": // Daily
                {
                    _TypeTemp = PlayerData.QuestType.Daily;
                    _questList = FilteringShowQuest(MonoSingleton<PlayerData>.instance.GetUserDailyQuestList());
                    break;
                }
            case "sp_obj_WeeklyQuestHolder": // Weekly
                {
                    _TypeTemp = PlayerData.QuestType.Weekly;
                    _questList = FilteringShowQuest(MonoSingleton<PlayerData>.instance.GetUserWeeklyQuestList());
                    break;
                }
            case "sp_obj_EpisodeQuestHolder": // Episode
                {
                    _TypeTemp = PlayerData.QuestType.Normal;
                    _questList = EpisodeQuestList;
                    break;
                }
        
        }

        if (_questList.Count > _index)
            _ListItem.SyncItemData(_questList[_index], ApplyDynamicScrollItem, _TypeTemp, true);

        
    }
    #endregion
}

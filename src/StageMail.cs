/*
 * Shows the player's mailbox as a popup with two tabs: regular mail and draw (gacha) mail, each
 * read from PlayerData's mail lists. On opening, it fetches the mail list from the server and
 * picks a tab. The tab choice sets NowHolder, which every later refresh, cell factory and data
 * binder reads to decide which list and holder to use. GameDefine.DynamicScrollOn picks one of two
 * display paths: recycled LoopVerticalScrollRect cells or a pooled ListItemMail list. Collecting
 * all mail merges the gifts by item id and shows them in reward popups. It then reloads the
 * inventory lists those gifts touch and redraws the tabs.
 */
using RennoTro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StageMail : RennoTro.Stage, IListener
{
    #region Revator

    /// <summary>
    /// Returns true for every event name and data, without acting on either.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }

    #endregion

    #region UI Object Variables

    public Text sp_txt_Title                   { get; set; }
    public Text sp_txt_ItemOnTitle             { get; set; }
    public Text sp_txt_ItemOffTitle           { get; set; }
    public Text sp_txt_DrawOffTitle           { get; set; }
    public Text sp_txt_DrawOnTitle            { get; set; }
    public GameObject sp_obj_ItemMailHolder   { get; set; }
    public GameObject sp_obj_DrawListHolder   { get; set; }
    public GameObject sp_obj_ItemTabOn          { get; set; }
    public GameObject sp_obj_DrawTabOn         { get; set; }
    public GameObject sp_obj_ItemTab          { get; set; }
    public GameObject sp_obj_DrawTab          { get; set; }
    public GameObject sp_obj_DrawAlarm        { get; set; }
    public GameObject sp_obj_ItemAlarm       { get; set; }
    public Text sp_txt_ItemInfo               { get; set; }
    public Text sp_txt_DrawInfo               { get; set; }
    public GameObject sp_obj_DrawEmptyMail    { get; set; }
    public Text sp_txt_DrawEmptyInfo          { get; set; }
    public GameObject sp_obj_ItemEmptyMail   { get; set; }
    public Text sp_txt_ItemEmptyInfo          { get; set; }
    public Text sp_txt_BtnAllTitle            { get; set; }
    public Text sp_txt_BtnAllTitle2            { get; set; }
    public Button sp_btn_CollectBtn            { get; set; }
    public GameObject sp_obj_ItemMail { get; set; }
    public GameObject sp_obj_DrawMail { get; set; }
    public GameObject sp_obj_GachaBlack { get; set; }

    /// <summary>
    /// Fetched only in dynamic scroll mode, in init; in the other mode they stay null and only the
    /// pooled list path runs.
    /// </summary>
    LoopVerticalScrollRect itemVerticalScroll;
    LoopVerticalScrollRect DrawVerticalScroll;

    #endregion

    #region OverrideMethod

    /// <summary>
    /// Sets up the static hooks before anything can call them: _RefreshMail gets the refresh that
    /// matches the scroll mode, and m_GetBackGround returns the gacha backdrop. LocalInit then
    /// fills the static texts.
    /// </summary>
    public override void init()
    {
        StageLobby.instance.SetTitleFont(sp_txt_Title);
        MonoSingleton<ListenerManager>.instance.AddListener(this);

        if (GameDefine.DynamicScrollOn)
        {
            _RefreshMail = Refresh;
            itemVerticalScroll = sp_obj_ItemMail.GetComponent<LoopVerticalScrollRect>();
            DrawVerticalScroll = sp_obj_DrawMail.GetComponent<LoopVerticalScrollRect>();
        }
        else
        {
            _RefreshMail = NomalScrollRefresh;
        }

        m_GetBackGround = ONBackGround;

        LocalInit();
    }
    /// <summary>
    /// Asks the server for the mail list. On success, it records the player's level for the later
    /// level-up check. It opens the Draw tab when at least one gacha mail exists, otherwise the
    /// regular tab. On failure, no tab is chosen.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        SetUILoadingIndicator( true );

        MonoSingleton<PlayerDataMgr>.instance.GetMailList(delegate (TangentFramework.HttpNetwork.Packet p2, bool success2)
        {
            if (success2)
            {
                StageMail.OldPlayerLevel = MonoSingleton<PlayerData>.instance.PlayerLevel;

                if(MonoSingleton<PlayerData>.instance.GetGachaMailList().Count > 0)
                {
                    TabController(MailType.Draw);
                }
                else
                {
                    TabController(MailType.Nomal);
                }
            }
        });

        SetUILoadingIndicator(false);

        // Passes false to BuildUI's sort-order setter for this popup's canvas, named after this
        // GameObject.
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }
    #endregion


    protected override void setVariable()
    {

    }

    private static Dictionary<string, int> mailEventParams;
    private static Predicate<PlayerData.UserMail> mailFilter;

    /// <summary>
    /// Matches the PlayerDataMgr list loaders that ItemRefresh chains into _mainReceive.
    /// </summary>
    public delegate void Receive(AbstractPlayerDataStream.OnResult resultFunc);
    /// <summary>
    /// Static hook holding Refresh (dynamic scroll) or NomalScrollRefresh (pooled list), chosen in
    /// init. Both take an index, a UID and the cell object.
    /// </summary>
    public delegate void RefreshMail(int _index, long Uid = -1 , GameObject obj = null);
    public static RefreshMail _RefreshMail;
    public delegate GameObject GetBackGround();
    public static GetBackGround m_GetBackGround;

    /// <summary>
    /// UIDs in this list are left out when the collect-all button builds its merged gift list.
    /// </summary>
    private List<Int64> m_deletemailite = new List<Int64>();
    /// <summary>
    /// Pool of ListItemMail rows shared by both tabs in the non-dynamic mode; rows are reused,
    /// added on demand and hidden when surplus.
    /// </summary>
    private ListItemManager<ListItemMail> m_MailList = new ListItemManager<ListItemMail>();
    /// <summary>
    /// Multicast chain of inventory reloads built while collecting mail; reset to null before each
    /// build.
    /// </summary>
    private Receive _mainReceive;

    /// <summary>
    /// Player level captured when the mail list loads. It is compared after collecting to decide
    /// whether to show the level-up popup.
    /// </summary>
    public static int OldPlayerLevel;

    public enum MailType
    {
        Nomal = 0,
        Draw = 1,
    }

    /// <summary>
    /// Holder of the active tab, set by TabController. Refresh, NomalScrollRefresh,
    /// InstantiateItemForDynamicScroll and setItemData all compare against or parent to it.
    /// </summary>
    private GameObject NowHolder;
    private bool DynamicDrawScrollInit;
    private bool DynamicNomalScrollInit;
    #region  MainBtnEvent

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            // The popup is closed first, then any caller callback gets an empty string.
            case "Button_Close":
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null)
                {
                    PopupCallback(string.Empty);
                }
                break;

                #region ItemTab : Btn Event

                // Works only from the regular mail list: an empty list returns at once, and gacha
                // mail is never collected here. Only the first gift of each mail is read.
                case "sp_btn_CollectBtn":
                List<PlayerData.UserMail> maillist = new List<PlayerData.UserMail>();
                if(MonoSingleton<PlayerData>.instance.GetMailList().Count == 0)
                {
                    return;
                }
                foreach(PlayerData.UserMail mail in MonoSingleton<PlayerData>.instance.GetMailList())
                {
                    bool MailCheck = true;
                    for(int i = 0; i < m_deletemailite.Count; i++)
                    {
                        if(m_deletemailite[i] == mail.UID)
                        {
                            MailCheck = false;
                        }
                    }

                    if(MailCheck)
                    {
                        // A copy of the first mail's gift seen with an item id becomes the carrier,
                        // and later mails add their count to it. Example: mails giving item 5 ×3
                        // and item 5 ×4 leave one entry with item 5 ×7. The mails in the player's
                        // list keep their own counts.
                        if (maillist.Find(item => item.giftList[0].ItemId == mail.giftList[0].ItemId) != null)
                        {
                            maillist.Find(item => item.giftList[0].ItemId == mail.giftList[0].ItemId).giftList[0].Number += mail.giftList[0].Number;
                        }
                        else
                        {
                            PlayerData.UserMail carrier = new PlayerData.UserMail();
                            carrier.giftList.Add(new PlayerData.UserItem(mail.giftList[0].ItemId, mail.giftList[0].Number));
                            maillist.Add(carrier);
                        }
                    }
                }

                // Sums the merged counts of entries whose item id is 10, to test against the
                // MaxSocialPoint config value.
                int socialpointcount = 0;
                if (maillist.Find(item => item.giftList[0].ItemId == 10) != null)
                {
                    for(int i = 0; i < maillist.Count; ++i)
                    {
                        if(maillist[i].giftList[0].ItemId == 10 )
                        {
                            socialpointcount += maillist[i].giftList[0].Number;
                        }
                    }
                }

                // Example: 95 held plus 10 collected against a cap of 100 opens a two-button
                // prompt. Only a "Yes" answer collects and closes that prompt; any other answer
                // collects nothing.
                if (MonoSingleton<PlayerData>.instance.m_SocialPoint + socialpointcount > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxSocialPoint"))
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TweBtn", "Text", LocalizationMgr.GetMessage(50071)),
                    delegate (string str)
                    {
                        if (str == "Yes")
                        {
                            GetAllMail(maillist);
                            MonoSingleton<StageMgr>.instance.CloseCurPopup();
                        }
                    }, false);
                }
                else
                {
                    GetAllMail(maillist);
                }

                break;
            #endregion

            #region Tap Btn

            case "Btn_DrawTab":
                TabController(MailType.Draw);
                break;
            case "Btn_ItemTab":
                TabController(MailType.Nomal);
                break;
            #endregion
        }
    }

    /// <summary>
    /// After the server confirms the collect-all, shows the merged gifts three per reward popup. It
    /// then reloads each touched inventory and redraws the tabs for the active scroll mode.
    /// </summary>
    private void GetAllMail(List<PlayerData.UserMail> maillist)
    {
        MonoSingleton<PlayerDataMgr>.instance.ReceiveAllMail(delegate (TangentFramework.HttpNetwork.Packet p, bool success)
        {
            if (success)
            {
                // Example: 7 merged entries give Ceiling(7/3) = 3 popups holding entries 0–2, 3–5
                // and 6; the inner bound check stops the last group at the list end.
                for (int i = 0; i < Math.Ceiling(maillist.Count / 3.0) ; i++)
                {
                    List<PlayerData.UserMail> MailListBB = new List<PlayerData.UserMail>();
                    for (int j = i * 3; j < (i + 1) * 3; j++)
                    {
                        if (maillist.Count > j)
                        {
                            MailListBB.Add(maillist[j]);
                        }
                    }

                    //우편 보상 얻은곳 스타트
                    MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupRewardList", UTIL.Hash("Type", MailListBB),
                    delegate (string str)
                    {
                        if (str == "No")
                        {
                            // The level-up popup opens from a closing reward popup only when no
                            // reward list popup is current and the level rose since the mail list
                            // loaded.
                            if (MonoSingleton<StageMgr>.instance.CurPopupName != "StagePopupRewardList" && StageMail.OldPlayerLevel < MonoSingleton<PlayerData>.instance.PlayerLevel)
                            {
                                MonoSingleton<StageMgr>.instance.OpenPopup("StagePlayerLevelUp", null,
                                delegate (string str2)
                                {

                                }, false);
                            }

                        }
                    }, false);
                    //우편 보상 얻은곳 엔드
                }

                _mainReceive = null;


                // Entries whose item id has no table data are skipped. Each other entry adds its
                // type's loader to _mainReceive, so two Material entries chain GetMaterialList
                // twice.
                for (int i = 0; i < maillist.Count; i++)
                {
                    var item = MonoSingleton<ItemTableMgr>.instance.GetItemData(maillist[i].giftList[0].ItemId);

                    if (item == null)
                    {
                        continue;
                    }
                    ItemRefresh(item, maillist[i].giftList[0].Number);
                }

                if (_mainReceive != null)
                {
                    // Runs every chained loader with a callback that ignores the result.
                    _mainReceive.Invoke(delegate (TangentFramework.HttpNetwork.Packet p2, bool success2) { });
                }

                if (GameDefine.DynamicScrollOn)
                {
                    // In dynamic mode the regular tab's cells are cleared, and only the badges and
                    // empty notices are updated. In the other mode NomalScrollRefresh rebuilds the
                    // active tab from PlayerData.
                    itemVerticalScroll.ClearCells();
                    AlarmOn(MonoSingleton<PlayerData>.instance.GetMailList().Count, sp_obj_ItemEmptyMail, sp_obj_ItemAlarm);
                    AlarmOn(MonoSingleton<PlayerData>.instance.GetGachaMailList().Count, sp_obj_DrawEmptyMail, sp_obj_DrawAlarm);
                }
                else
                {
                    NomalScrollRefresh(0);
                }

            }
        });
    }

    /// <summary>
    /// Maps an item's type to the inventory list that must be reloaded after collecting. Treasure
    /// also reports a treasure collect count to UserBehaviorMgr. Types not listed add nothing.
    /// </summary>
    private void ItemRefresh(ItemInfo info , int count)
    {
        switch (info.ItemType)
        {
            case ItemTableMgr.ItemInfo_ItemType.Treasure:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetTreasureList;
                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.CollectCount_Treasures, count, info.ItemId);
                break;
            case ItemTableMgr.ItemInfo_ItemType.Material:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetMaterialList;
                break;
            case ItemTableMgr.ItemInfo_ItemType.Character:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetCharacterList;
                break;
            case ItemTableMgr.ItemInfo_ItemType.ConsumableItem:
            // ConsumableItem and ExpPotion share the consumable list reload.
            case ItemTableMgr.ItemInfo_ItemType.ExpPotion:
                _mainReceive += MonoSingleton<PlayerDataMgr>.instance.GetConsumableItemList;
                break;
                
        }
    }


    #endregion
    GameObject ONBackGround()
    {
        return sp_obj_GachaBlack;
    }
    #region LocalInit
    /// <summary>
    /// The on and off labels of each tab read the same message id, so the text does not change with
    /// the tab state.
    /// </summary>
    private void LocalInit()
    {
        sp_txt_ItemInfo.text = LocalizationMgr.GetMessage(11005);
        sp_txt_DrawInfo.text = LocalizationMgr.GetMessage(11005);

        sp_txt_DrawEmptyInfo.text = LocalizationMgr.GetMessage(11007);
        sp_txt_ItemEmptyInfo.text = LocalizationMgr.GetMessage(11007);

        sp_txt_BtnAllTitle.text = LocalizationMgr.GetMessage(11002);
        sp_txt_BtnAllTitle2.text = LocalizationMgr.GetMessage(11002);
        
        sp_txt_Title.text = LocalizationMgr.GetMessage(11006);
        sp_txt_ItemOnTitle.text = LocalizationMgr.GetMessage(11003);
        
        sp_txt_ItemOffTitle.text = LocalizationMgr.GetMessage(11003);
        
        sp_txt_DrawOffTitle.text = LocalizationMgr.GetMessage(11004);
        sp_txt_DrawOnTitle.text = LocalizationMgr.GetMessage(11004);
    }

    #endregion

    #region TabController

    
    /// <summary>
    /// Reports the stage change to GAHelper with the tab name appended. It shows one tab and hides
    /// the other, then sets NowHolder before filling. The fill reads it, and new dynamic cells are
    /// parented to it.
    /// </summary>
    void TabController(MailType type)
    {
        GAHelper.StageIsChanged(gameObject.name + "_" + type.ToString());

        switch (type)
        {
            case MailType.Nomal:
                DrawTabOn(false);
                ItemTabOn(true);
                NowHolder = sp_obj_ItemMailHolder;
                break;
            case MailType.Draw:
                DrawTabOn(true);
                ItemTabOn(false);
                NowHolder = sp_obj_DrawListHolder;
                break;
        }

        if (GameDefine.DynamicScrollOn)
        {
            AddScrollItem(type);
        }
        else
        {
            NomalScrollInit(type);
        }
    }
    #endregion


    /// <summary>
    /// The highlighted and plain objects of a tab are switched together, both on or both off.
    /// </summary>
    void DrawTabOn(bool On)
    {
        sp_obj_DrawTabOn.SetActive(On);
        sp_obj_DrawTab.SetActive(On);
    }
    void ItemTabOn(bool On)
    {
        sp_obj_ItemTabOn.SetActive(On);
        sp_obj_ItemTab.SetActive(On);
    }

    /// <summary>
    /// A count above zero shows the tab's badge and hides its empty notice; zero or less does the
    /// reverse.
    /// </summary>
    void AlarmOn(int count , GameObject EmptyMail , GameObject Alarm)
    {
        if(count > 0)
        {
            EmptyMail.SetActive(false);
            Alarm.SetActive(true);
        }
        else
        {
            Alarm.SetActive(false);
            EmptyMail.SetActive(true);
        }
    }

    

    /// <summary>
    /// Fills the chosen tab's recycled scroll. Both tabs' badges are updated each time because a
    /// fill is the point where counts may have changed.
    /// </summary>
    void AddScrollItem( MailType type )
    {
        int count = 0;
        LoopVerticalScrollRect scrollCompo = null;
        List<PlayerData.UserMail> maillist = null;

        switch (type)
        {
            case MailType.Draw:
                maillist = MonoSingleton<PlayerData>.instance.GetGachaMailList();
                count = MonoSingleton<PlayerData>.instance.GetGachaMailList().Count;
                scrollCompo = DrawVerticalScroll;
                break;
            case MailType.Nomal:
                maillist = MonoSingleton<PlayerData>.instance.GetMailList();
                count = MonoSingleton<PlayerData>.instance.GetMailList().Count;
                scrollCompo = itemVerticalScroll;
                break;
        }

        scrollCompo.ClearCells();


        AlarmOn(MonoSingleton<PlayerData>.instance.GetMailList().Count , sp_obj_ItemEmptyMail, sp_obj_ItemAlarm);
        AlarmOn(MonoSingleton<PlayerData>.instance.GetGachaMailList().Count, sp_obj_DrawEmptyMail, sp_obj_DrawAlarm);

        int max = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxMailListNumber");
        // The cell count is capped by the MaxMailListNumber config value. Example: 120 mails with
        // a cap of 100 give 100 cells.
        scrollCompo.ChangeTotalCount( count <= max ? count : max );

        // Init, which registers the cell factory and binder, runs only when the tab's holder has
        // no children yet. For the regular tab it also needs at least one mail; the Draw tab has
        // no such check. Otherwise the existing cells are refreshed.
        if ( (type == MailType.Draw && sp_obj_DrawListHolder.transform.childCount == 0) || (type == MailType.Nomal && sp_obj_ItemMailHolder.transform.childCount == 0 && count != 0))
        {
            scrollCompo.Init( count <= max ? count : max, InstantiateItemForDynamicScroll, setItemData );
        }
        else
        {
            scrollCompo.RefreshScroll();
        }
    }

    /// <summary>
    /// Fills the active holder from the shared row pool. Rows are reparented because the other tab
    /// may have used them. Example: a pool of 5 and 3 mails shows rows 0–2 and hides rows 3–4.
    /// </summary>
    void NomalScrollInit(MailType type)
    {
        int count = 0;
        List<PlayerData.UserMail> maillist = null;

        switch (type)
        {
            case MailType.Draw:
                maillist = MonoSingleton<PlayerData>.instance.GetGachaMailList();
                count = MonoSingleton<PlayerData>.instance.GetGachaMailList().Count;
                break;
            case MailType.Nomal:
                maillist = MonoSingleton<PlayerData>.instance.GetMailList();
                count = MonoSingleton<PlayerData>.instance.GetMailList().Count;
                break;
        }

        AlarmOn(MonoSingleton<PlayerData>.instance.GetMailList().Count, sp_obj_ItemEmptyMail, sp_obj_ItemAlarm);
        AlarmOn(MonoSingleton<PlayerData>.instance.GetGachaMailList().Count, sp_obj_DrawEmptyMail, sp_obj_DrawAlarm);
        
        for (int i = 0; i < count; ++i)
        {
            if (m_MailList.GetList().Count <= i)
            {
                m_MailList.Add(NowHolder, "ListItemMail");
            }

            if (m_MailList.GetList()[i].gameObject.transform.parent != NowHolder)
            {
                Radical.SetParent(m_MailList.GetList()[i].gameObject, NowHolder);
            }

            m_MailList.GetList()[i].SyncItemData(i,maillist[i],type);
            m_MailList.GetList()[i].SetItemMailData();

            m_MailList.GetList()[i].gameObject.SetActive(true);
        }
        for (int i = maillist.Count; i < m_MailList.GetList().Count; ++i)
        {
            m_MailList.GetList()[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Dynamic-mode refresh: removes the given cell object from the active tab's scroll and updates
    /// both tabs' badges. The mail list it reads is not passed on.
    /// </summary>
    void Refresh(int _index, long UID = -1 ,GameObject obj = null)
    {
        LoopVerticalScrollRect scrollCompo;
        List<PlayerData.UserMail> maillist = new List<PlayerData.UserMail>();

        if(NowHolder == sp_obj_DrawListHolder)
        {
            scrollCompo = DrawVerticalScroll;
            maillist = MonoSingleton<PlayerData>.instance.GetGachaMailList();
        }
        else
        {
            scrollCompo = itemVerticalScroll;
            maillist = MonoSingleton<PlayerData>.instance.GetMailList();
        }

        scrollCompo.DeleteListitem(obj);

        AlarmOn(MonoSingleton<PlayerData>.instance.GetMailList().Count, sp_obj_ItemEmptyMail, sp_obj_ItemAlarm);
        AlarmOn(MonoSingleton<PlayerData>.instance.GetGachaMailList().Count, sp_obj_DrawEmptyMail, sp_obj_DrawAlarm);
    }

    /// <summary>
    /// Non-dynamic refresh: infers the tab from NowHolder and rebinds pool rows to the current
    /// list. New rows are added as needed and extras are hidden. Unlike NomalScrollInit, rows are
    /// not reparented.
    /// </summary>
    void NomalScrollRefresh(int _index, long UID = -1, GameObject obj = null)
    {
        MailType mailtype;
        List<PlayerData.UserMail> maillist = new List<PlayerData.UserMail>();

        if (NowHolder == sp_obj_DrawListHolder)
        {
            mailtype = MailType.Draw;
            maillist = MonoSingleton<PlayerData>.instance.GetGachaMailList();
        }
        else
        {
            mailtype = MailType.Nomal;
            maillist = MonoSingleton<PlayerData>.instance.GetMailList();
        }

      
        for (int i = 0; i < maillist.Count; ++i)
        {
            if (m_MailList.GetList().Count <= i)
            {
                m_MailList.Add(NowHolder, "ListItemMail");
            }
            m_MailList.GetList()[i].SyncItemData(i, maillist[i], mailtype);
            m_MailList.GetList()[i].SetItemMailData();

            m_MailList.GetList()[i].gameObject.SetActive(true);
        }
        for (int i = maillist.Count; i < m_MailList.GetList().Count; ++i)
        {
            m_MailList.GetList()[i].gameObject.SetActive(false);
        }

        AlarmOn(MonoSingleton<PlayerData>.instance.GetMailList().Count, sp_obj_ItemEmptyMail, sp_obj_ItemAlarm);
        AlarmOn(MonoSingleton<PlayerData>.instance.GetGachaMailList().Count, sp_obj_DrawEmptyMail, sp_obj_DrawAlarm);
        
    }
    void SetUILoadingIndicator(bool _activate)
    {
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(_activate, StageMgr.LoadingIndicatorLayer.UI);
    }
    #region HomeDynamicScroll
    /// <summary>
    /// Cell factory for LoopVerticalScrollRect: loads the ListItemMail prefab and instantiates it
    /// at the origin. It parents the copy to the active holder and resets its local scale to 1
    /// before returning its RectTransform.
    /// </summary>
    RectTransform InstantiateItemForDynamicScroll()
    {
        RectTransform item = null;
        GameObject obj = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemMail", "ListItemMail", false);
        GameObject instObj = GameObject.Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

        Radical.SetParent(instObj.transform, NowHolder);

        instObj.transform.localScale = new Vector3(1, 1, 1);
        
        item = instObj.transform as RectTransform;
        return item;
    }
    #endregion

    /// <summary>
    /// Binds a recycled cell to the mail at _index in the active tab's list. An index past the list
    /// end leaves the cell's previous data in place.
    /// </summary>
    void setItemData(GameObject _obj, int _index)
    {
        ListItemMail item = _obj.transform.GetComponent<ListItemMail>();
        if (NowHolder == sp_obj_DrawListHolder)
        {
                if (MonoSingleton<PlayerData>.instance.GetGachaMailList().Count > _index)
                {
                    item.SyncItemData(_index, MonoSingleton<PlayerData>.instance.GetGachaMailList()[_index], MailType.Draw);
                }
        }
        else
        {
            
                if (MonoSingleton<PlayerData>.instance.GetMailList().Count > _index)
                {
                    item.SyncItemData(_index, MonoSingleton<PlayerData>.instance.GetMailList()[_index], MailType.Nomal);
                }
        }
    }
}

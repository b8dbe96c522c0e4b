/*
 * Runs the shop popup with tabs for gacha draws, diamond purchases, gold and EXP potions (one
 * shared tab), hearts, and the medal shop. init publishes three static delegates so other code can
 * refresh the top info, fetch the gacha background object and switch tabs; all three point at
 * whichever instance ran init last. TabController is the central path: it hides every tab, fills
 * the chosen one from a table or a server request, shows it, then refreshes alarms and the top
 * info. loop advances gacha cooldowns and the medal shop countdown; when that countdown expires it
 * requests the medal list again, and the servertime flag pauses the countdown while a request is
 * pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RennoTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StageShop : Stage, IListener
{

	public enum TabState
	{

		Draw,
		Diamond,
		Gold,
		Heart,
		EXPPotion,
		Medal,
		None

	}

	/// <summary>
	/// Called with true after a successful in-app purchase, which also sends the shop to the
	/// Diamond tab.
	/// </summary>
	public delegate void UserInfoRefresh (bool IapSuccess = false);

	public static UserInfoRefresh m_UserInfoRefresh;

	/// <summary>
	/// Lets other code reach sp_obj_GachaBlack without holding a reference to the shop.
	/// </summary>
	public delegate GameObject GetBackGround ();

	public static GetBackGround m_GetBackGround;

	public delegate void SetShopUIOn (TabState state);

	public static SetShopUIOn m_SetShopUIOn;

	public Text sp_txt_Title{ get; set; }

	public Text sp_txt_SocialpointDigit{ get; set; }

	public Image sp_img_GiftIcon{ get; set; }

	public GameObject sp_obj_DrawTap{ get; set; }

	public GameObject sp_obj_DiamondTap{ get; set; }

	public GameObject sp_obj_GoldTap{ get; set; }

	public GameObject sp_obj_HeartTap{ get; set; }

	public GameObject sp_obj_MedalTap { get; set; }

	public GameObject sp_obj_DrawOn{ get; set; }

	public Text sp_txt_DrawOnTitle{ get; set; }

	public Text sp_txt_DrawOffTitle{ get; set; }

	public GameObject sp_obj_DiamondOn{ get; set; }

	public Text sp_txt_DiamondOnTitle{ get; set; }

	public Text sp_txt_DiamondOffTitle{ get; set; }

	public GameObject sp_obj_GoldOn{ get; set; }

	public Text sp_txt_GoldOnTitle{ get; set; }

	public Text sp_txt_GoldOffTitle{ get; set; }

	public GameObject sp_obj_HeartOn{ get; set; }

	public Text sp_txt_HeartOnTitle{ get; set; }

	public Text sp_txt_HeartOffTitle{ get; set; }

    public GameObject sp_obj_MedalOn { get; set; }

    public Text sp_txt_MedalOnTitle{get; set;}

    public Text sp_txt_MedalOffTitle { get; set; } 

    public GameObject sp_obj_DrawHolder{ get; set; }

	public GameObject sp_obj_DiamondHolder{ get; set; }

	public GameObject sp_obj_GoldHolder{ get; set; }

	public GameObject sp_obj_HeartHolder{ get; set; }

	public GameObject sp_obj_medalHolder { get; set; }

	public GameObject sp_obj_MedalShop{ get; set; }

	public GameObject sp_obj_GachaBlack { get; set; }

	public GameObject sp_obj_MedalShopRemainItem { get; set; }

	public Text sp_txt_RemainmTimeDigit { get; set; }

	public Text sp_txt_DiaCost { get; set; }

	public Text sp_txt_RefreshBtnTitle { get; set; }

	public Text sp_txt_ChooseTitle { get; set; }

	public GameObject sp_obj_ChooseObj { get; set; }

        public Button sp_btn_CashBtn { get; set; }

        public Button sp_btn_CashPlusBtn { get; set; }

    public GameObject sp_obj_DrawAlarm { get; set; }

    public GameObject sp_obj_Lock { get; set; }

    /// <summary>
    /// Item slot managers per tab; the Gold and EXPPotion states share m_GoldList, so switching
    /// between them reuses and clears the same slots.
    /// </summary>
    List<GameObject> HeartImgList = new List<GameObject>();
 
    ListItemManager<ListItemShop> m_DrawList = new ListItemManager<ListItemShop>();

	ListItemManager<ListItemShop> m_DiamondList = new ListItemManager<ListItemShop>();

	ListItemManager<ListItemShop> m_GoldList = new ListItemManager<ListItemShop>();

	ListItemManager<ListItemShop> m_HearList = new ListItemManager<ListItemShop>();

	ListItemManager<ListItemShop> m_EXPList = new ListItemManager<ListItemShop>();

	ListItemManager<ListItemMedalShop> m_MedalList = new ListItemManager<ListItemMedalShop>();

	/// <summary>
	/// data must be a boxed int holding a TabState value, because it is unboxed to int before the
	/// enum cast; the method always returns false.
	/// </summary>
	bool IListener.HandleEvent (string eventName, object data)
	{

		if (eventName == "ShopAlarm") {
			checkAlarm ((TabState)(int)data);
		}

		return false;
	}

    /// <summary>
    /// Local clock reading taken at the first check that finds a gacha still cooling down; it is
    /// set only once per instance and used to measure elapsed time in checkAlarm.
    /// </summary>
    DateTime _DrawNowTime = DateTime.MinValue;

	/// <summary>
	/// Local deadline for the medal shop list, derived from the seconds the server reports.
	/// </summary>
	DateTime _MedalremainTime;

	/// <summary>
	/// True while a medal shop request is in flight; MedalRemainTime does nothing while it is set.
	/// </summary>
	bool servertime = false;

	public override void init ()
	{

        // Both cash buttons are usable only when payment is enabled and the build type is not
        // Korea_CultureLand; the lock overlay appears when they are not usable.
        sp_btn_CashPlusBtn.interactable = sp_btn_CashBtn.interactable = (GameDefine.isAbleToPay && GameDefine.BuildType != GameDefine.eBuildType.Korea_CultureLand);
        sp_obj_Lock.SetActive(!sp_btn_CashPlusBtn.interactable);

        StageLobby.instance.SetTitleFont (sp_txt_Title);

		LocalInit ();

		m_UserInfoRefresh = SetUserTopInfo;

		m_GetBackGround = ONBackGround;

		m_SetShopUIOn = TabController;

		MonoSingleton<ListenerManager>.instance.AddListener (this);

		// The medal shop is only shown in online mode, which loop also checks before running the
		// timer.
		sp_obj_MedalShop.SetActive (MonoSingleton<PlayerDataMgr>.instance.OnlineMode);

	}

	public override void OnPopupOpened (Hashtable hash, Action<string> callback)
	{

		// Nothing happens unless "Type" names a TabState member, so opening without that key
		// leaves the previous tab, top info and sort order unchanged.
		if (hash.ContainsKey ("Type") && TangentFramework.Utils.IsEnumParseName(typeof(TabState), hash["Type"].ToString()))
        {
            TabState type = (TabState)(int)Enum.Parse(typeof (TabState), hash [ "Type" ].ToString());
            // None skips the tab switch but still refreshes the top info and the alarms.
            if (type != TabState.None)
            {
                TabController(type);
            }

			SetUserTopInfo ();
            

            CheckAlarm();
            // Writes None back into the caller's hash, so reopening with the same hash does not
            // switch tabs again.
            hash ["Type"] = TabState.None.ToString();

            BuildUI.Instance.SetCanvasSortOder(gameObject.name);
        }
    }

    public override void OnBtnClickEvent (GameObject go)
    {
        base.OnBtnClickEvent (go);

        // Clicks blocked by the tutorial end here, before any tab or popup action runs.
        if (EnsureButtonIsBlockedByTutorial(go))
        {
            return;
        }

		switch (go.name) {

		case "Button_Close":
			StageMgr.instance.CloseCurPopup (true, false);

		if (PopupCallback != null)
			PopupCallback ("No");

			break;

		case "Btn_DrawTab":
			TabController (TabState.Draw);
			break;
		case "sp_btn_CashBtn":
			TabController (TabState.Diamond);

			break;
		case "Btn_GoldTab":
			TabController (TabState.Gold);
			break;
		case "Btn_HeartTab":
			TabController (TabState.Heart);
			break;
		case "Btn_MedalTab":
			TabController (TabState.Medal);
			break;
		case "sp_btn_CashPlusBtn":
			TabController (TabState.Diamond);

			break;
		case "Button_CoinPlus":
			TabController (TabState.Gold);
			break;
		case "Button_HeartPlus":
			TabController (TabState.Heart);
			break;
		case "Button_Refresh":


			// Asks for confirmation first; only "Yes" goes on, and the cash check uses the same
			// config value that LocalInit shows as the refresh price.
			StageMgr.instance.OpenPopup ("StageBasicPopup", UTIL.Hash ("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage (50018)), (string str) => {

				if(str == "Yes"){
					if (MonoSingleton<PlayerData>.instance.Cash >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData ("NeedCashForRefreshingMedalShop")) {
						// On success the currency display and the medal slots are redrawn from the
						// new server data; on failure nothing is redrawn.
						MonoSingleton<PlayerDataMgr>.instance.MedalShopItemRefresh ((packet, success) => {
							if(success){
								SetUserTopInfo();
								SettingMedalShop();
							}
							});
					} else {
						// Not enough cash: a second popup names item 2, and "Yes" sends the player
						// to the Diamond tab through the static delegate.
						StageMgr.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, new object[]{MonoSingleton<ItemTableMgr>.instance.GetItemData(2).Name})), (string str2) =>
						{
							if(str2 == "Yes")
								m_SetShopUIOn(TabState.Diamond);
						});
					}


				}
			});
			break;

		}
	}

	public override void loop ()
	{
		base.loop ();

		// Find returns null when every draw item is free, so cooldown updates run only while at
		// least one item is still cooling down.
		if (m_DrawList.GetList ().Find (item => item.GetFreeByNow () == false) != null) {
			for (int i = 0; i < m_DrawList.GetList ().Count; i++) {
				m_DrawList.GetList () [i].CoolTime ();
			}
		}

		if (sp_obj_MedalTap.activeSelf && MonoSingleton<PlayerDataMgr>.instance.OnlineMode) {
			MedalRemainTime ();
		}
	}

	GameObject ONBackGround()
	{

		return sp_obj_GachaBlack;

	}

        /// <summary>
        /// The top label is visible only on the Medal or Heart tab. It shows social points against
        /// the configured maximum, or the ranking reward while the Medal tab is active. The gift
        /// icon switches between items 10 and 11 in the same way.
        /// </summary>
        void SetUserTopInfo (bool IapSuccess = false)
        {
            sp_txt_SocialpointDigit.transform.parent.gameObject.SetActive(sp_obj_MedalTap.activeSelf || sp_obj_HeartTap.activeSelf);

	    if (sp_obj_MedalTap.activeSelf == false) {
		    sp_txt_SocialpointDigit.text = LocalizationMgr.GetMessage (10607, MonoSingleton<PlayerData>.instance.m_SocialPoint, MonoSingleton<ConfigTableMgr>.instance.GetConfigData ("MaxSocialPoint"));
	    } else {
		    sp_txt_SocialpointDigit.text = MonoSingleton<PlayerData>.instance.rankingReward.ToString();
	    }

	    sp_obj_MedalShopRemainItem.SetActive (sp_obj_MedalTap.activeSelf);
	    sp_obj_ChooseObj.SetActive (!sp_obj_MedalTap.activeSelf);

	    sp_img_GiftIcon.sprite = sp_obj_MedalTap.activeSelf == false ? MonoSingleton<DataMgr>.instance.GetSprite (MonoSingleton<ItemTableMgr>.instance.GetItemData (10).Icon) : MonoSingleton<DataMgr>.instance.GetSprite (MonoSingleton<ItemTableMgr>.instance.GetItemData (11).Icon);

            StageLobby.instance.SetHeartInfo(false);

            if (IapSuccess)
            {
                // The nested TabController call runs SetUserTopInfo again without the flag, so
                // this does not repeat.
                TabController(TabState.Diamond);
            }

	}



	/// <summary>
	/// Content is filled before the tab is shown, and the alarm and top info are refreshed last,
	/// because SetUserTopInfo reads which tab is active.
	/// </summary>
	void TabController (TabState state)
	{
		sp_obj_DrawTap.SetActive (false);
		sp_obj_DiamondTap.SetActive (false);
		sp_obj_GoldTap.SetActive (false);
		sp_obj_HeartTap.SetActive (false);
        sp_obj_MedalTap.SetActive (false);

        GAHelper.StageIsChanged (gameObject.name + "_" + state);

        // The medal list comes from the server and is filled later in a callback; every other tab
        // is filled synchronously from tables.
        if(state != TabState.Medal){
            ScrollRefresh (state);
        } else {
            RefreshMedalShop ();
        }

		// Daily notices are keyed by the day of the month, not the full date.
		int day = System.DateTime.Now.Day;

		switch (state) {
            case TabState.Diamond:
				TabButtonOn (sp_obj_DiamondOn);
			    sp_obj_DiamondTap.SetActive (true);
                if (UINotificationMgr.instance.IsNotiveOn(UINotificationMgr.PopUpNoticeType.Shop_CashEvent, day))
                {
                    UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Shop_CashEvent, day);
                }    
			break;
                case TabState.Draw:					
				TabButtonOn (sp_obj_DrawOn);
                sp_obj_DrawTap.SetActive (true);
                break;
                   // EXPPotion shares the Gold tab and its button, and only ScrollRefresh tells
                   // the two apart.
                   case TabState.EXPPotion:
                   case TabState.Gold:
					TabButtonOn (sp_obj_GoldOn);
				    sp_obj_GoldTap.SetActive (true);
                    if (UINotificationMgr.instance.IsNotiveOn(UINotificationMgr.PopUpNoticeType.Shop_GoldEvent, day))
                    {
                        UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Shop_GoldEvent, day);
                    }
			break;
                    case TabState.Heart:
					TabButtonOn (sp_obj_HeartOn);
				    sp_obj_HeartTap.SetActive (true);
                    if (UINotificationMgr.instance.IsNotiveOn(UINotificationMgr.PopUpNoticeType.Shop_HeartEvent, day))
                    {
                        UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Shop_HeartEvent, day);
                    }
			break;
            case TabState.Medal:
                    TabButtonOn (sp_obj_MedalOn);
                    sp_obj_MedalTap.SetActive (true);
                    if (UINotificationMgr.instance.IsNotiveOn(UINotificationMgr.PopUpNoticeType.Shop_MedalEvent, day))
                    {
                        UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Shop_MedalEvent, day);
                    }
                break;
        }

		checkAlarm (state);

		SetUserTopInfo ();
	}

	/// <summary>
	/// Requests the medal shop again at once, with no limit, while the server reports a remaining
	/// time of 0. If a request fails, servertime stays true and the countdown stays paused until a
	/// later refresh succeeds.
	/// </summary>
	void RefreshMedalShop()
	{
		servertime = true;
		MonoSingleton<PlayerDataMgr>.instance.MedalStore ((packet2, success2) => {
			if(success2){
				if(MonoSingleton<PlayerData>.instance.m_MedalShopTime ==0){
				RefreshMedalShop();
			}else{
				_MedalremainTime = System.DateTime.Now.AddSeconds(MonoSingleton<PlayerData>.instance.m_MedalShopTime);
				SettingMedalShop();
				servertime = false;
				checkAlarm(TabState.Medal);
			}
		}
		});
	}

	/// <summary>
	/// Creates slots on demand and passes each entry its list index; slots beyond the current list
	/// length are left as they were.
	/// </summary>
	void SettingMedalShop()
	{
		List<PlayerData.UserMedalShop> UserMedalShopList = MonoSingleton<PlayerData>.instance.GetUserMedalShopList();
		for (int i = 0; i < UserMedalShopList.Count; i++) {
			if(m_MedalList.GetList().Count <= i){
				m_MedalList.Add(sp_obj_medalHolder, "ListItemMedalShop");
			}
			m_MedalList.GetList()[i].SettingUI(UserMedalShopList[i], i);
		}
	}

	/// <summary>
	/// Chooses the format from the time left: one day or more shows days and hours (for example 26h
	/// gives Day 1, Hours 2); under a day but at least an hour shows hours and minutes; under an
	/// hour shows minutes and seconds, or seconds alone under a minute. For example, 1h 5m 30s
	/// gives key 10609 with 1 and 5.
	/// </summary>
	void MedalRemainTime(){

		if (_MedalremainTime > System.DateTime.Now && servertime == false) {
			TimeSpan difference = _MedalremainTime - System.DateTime.Now;

			if (difference.TotalSeconds <= 0) {
				_MedalremainTime = DateTime.MinValue;
				RefreshMedalShop ();
				return;
			}

			int Hours = difference.Hours;
			int Min = difference.Minutes;
			int Day = difference.Days;
			int second = difference.Seconds;
			if (difference.TotalDays < 1) {

				if (difference.Hours < 1) {//분단위
					if (difference.TotalMinutes < 1) {//초단위
						sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage (10610, second);
					} else {
						sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage (10611, Min, second);
					}
				} else {
					sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage (10609, Hours, Min);
				}
			} else {
				sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage (10608, Day, Hours);
			}

		}else if(_MedalremainTime <= System.DateTime.Now && servertime == false){
			RefreshMedalShop ();
		}
	}

	/// <summary>
	/// Fills the Draw, Diamond, Gold or Heart list; EXPPotion fills the Gold tab's list with the
	/// potions. Any other state leaves item null, and the call that follows would throw.
	/// </summary>
	void ScrollRefresh (TabState state)
	{

		int count = 0;

		List<ShopInfo> ShopInfoList = new List<ShopInfo> ();

		List<GachaInfo> GachaInfoList = new List<GachaInfo> ();

		List<InAppPurchaseInfo> IAPInfoList = new List<InAppPurchaseInfo> ();

		ListItemManager<ListItemShop> item = null;
		GameObject Holder = null;
		GameObject alarm = null;
		
		switch (state) {
		    case TabState.Diamond:
			IAPInfoList = MonoSingleton<InAppPurchaseTableMgr>.instance.GetShopInAppPurchaseList ();
			count = IAPInfoList.Count;
			item = m_DiamondList;
			Holder = sp_obj_DiamondHolder;
			break;
		    case TabState.Draw:
			GachaInfoList = MonoSingleton<GachaTableMgr>.instance.GetGachaList ();
			count = GachaInfoList.Count;
			item = m_DrawList;
			Holder = sp_obj_DrawHolder;
            alarm = sp_obj_DrawAlarm;
			break;
		    case TabState.EXPPotion:
		    case TabState.Gold:
			ShopInfoList = MonoSingleton<ShopTableMgr>.instance.GetShopListByType (state == TabState.Gold ? ShopTableMgr.ShopType.Coin : ShopTableMgr.ShopType.ExpPotion);
			item = m_GoldList;
			count = ShopInfoList.Count;
			Holder = sp_obj_GoldHolder;
			break;
		    case TabState.Heart:
			ShopInfoList = MonoSingleton<ShopTableMgr>.instance.GetShopListByType (ShopTableMgr.ShopType.Stamina);
			item = m_HearList;
			count = ShopInfoList.Count;
			Holder = sp_obj_HeartHolder;
			break;
		}

		// The loading indicator is shown only while the slots are filled.
		SetUILoadingIndicator(true);

		// When the new list is shorter, the extra slots are cleared; for example, 8 gold items
		// followed by 5 potions clears slots 5 to 7 of the shared list.
		if (item.GetList ().Count > count) {
			for (int i = count; i < item.GetList ().Count; i++) {
				item.GetList () [i].Clear ();
			}
		}

		for (int i = 0; i < count; i++) {
			if (item.GetList ().Count <= i) {
				item.Add (Holder, "ListItemShop");
			}

			if (state == TabState.Diamond) {
                
				if (IAPInfoList.Count > i) {
                    // Slots receive a 1-based position (i + 1), and only the data argument that
                    // matches the tab is non-null.
                    item.GetList()[i].Set(state, null, i + 1, null, IAPInfoList[i].Type, IAPInfoList[i]);
				}				
			
            } else if (state == TabState.Draw) {
                       
				if (GachaInfoList.Count > i) {
					item.GetList () [i].Set (state, null, i + 1, GachaInfoList[i], InAppPurchaseTableMgr.InAppPurchase_Type.Cash, null);
				}
	    } else {
                     
				if (ShopInfoList.Count > i) {
					item.GetList () [i].Set (state, ShopInfoList[i], i + 1, null, InAppPurchaseTableMgr.InAppPurchase_Type.Cash, null);
				}
			}

		}

		SetUILoadingIndicator(false);

	}

	void SetUILoadingIndicator(bool _activate)
	{
		StageMgr.instance.SetLoadingIndicator (_activate, StageMgr.LoadingIndicatorLayer.UI);
	}

	/// <summary>
	/// Makes the highlighted tab button exclusive: all five are turned off before the chosen one is
	/// turned on.
	/// </summary>
	void TabButtonOn (GameObject btn)
	{
		sp_obj_DrawOn.SetActive (false);
		sp_obj_DiamondOn.SetActive (false);
		sp_obj_GoldOn.SetActive (false);
		sp_obj_HeartOn.SetActive (false);
        sp_obj_MedalOn.SetActive (false);

		btn.SetActive (true);
	}

	/// <summary>
	/// Each tab's on and off titles share one message; the Medal titles are not set here.
	/// </summary>
	void LocalInit ()
	{
		sp_txt_Title.text = LocalizationMgr.GetMessage (10600);
		sp_txt_DrawOnTitle.text = LocalizationMgr.GetMessage (10601);
		sp_txt_DrawOffTitle.text = LocalizationMgr.GetMessage (10601);
		sp_txt_DiamondOnTitle.text = LocalizationMgr.GetMessage (10602);
		sp_txt_DiamondOffTitle.text = LocalizationMgr.GetMessage (10602);
		sp_txt_GoldOnTitle.text = LocalizationMgr.GetMessage (10603);
		sp_txt_GoldOffTitle.text = LocalizationMgr.GetMessage (10603);
		sp_txt_HeartOnTitle.text = LocalizationMgr.GetMessage (10604);
		sp_txt_HeartOffTitle.text = LocalizationMgr.GetMessage (10604);

		sp_txt_DiaCost.text = MonoSingleton<ConfigTableMgr>.instance.GetConfigData ("NeedCashForRefreshingMedalShop").ToString ();
		sp_txt_RefreshBtnTitle.text = LocalizationMgr.GetMessage (10612);
		sp_txt_ChooseTitle.text = LocalizationMgr.GetMessage (10615);
	}

	void CheckAlarm ()
	{
		// Relies on enum order: it visits Draw, Diamond, Gold, Heart and EXPPotion, stopping
		// before Medal, and only Draw does any work in checkAlarm.
		for(TabState type = TabState.Draw; TabState.Medal != type; ++type){
			checkAlarm (type);
		}
	}

	void checkAlarm (TabState type)
	{

		switch (type) {
		    case TabState.Draw:
			// The alarm ends on only when some gacha breaks out of the loop; otherwise every
			// iteration turns it off at its end.
			List<GachaInfo> GachaInfoList = MonoSingleton<GachaTableMgr>.instance.GetGachaList ();
			for (int i = 0; i < GachaInfoList.Count; ++i) {

				if (GachaInfoList [i].FreeCoolTime > 0) {

					DateTime lastFreeGachaTime = RennoTro.MonoSingleton<PlayerData>.instance.GetFreeGachaCoolTime (GachaInfoList [i].GachaId);

				    DateTime PlayerDataTime = lastFreeGachaTime;
					PlayerDataTime = PlayerDataTime.AddSeconds (GachaInfoList [i].FreeCoolTime);

					// A gacha never used for free (MinValue), or one whose cooldown has passed by
					// server time, shows the alarm at once.
					if (lastFreeGachaTime == DateTime.MinValue || MonoSingleton<PlayerData>.instance.m_ServerDateTime >= PlayerDataTime) {
						sp_obj_DrawAlarm.SetActive (true);
						break;
					}
                    else
                    {
                        // For example, with a 600s cooldown last used at 12:00 server time and a
                        // server time of 12:05, remain is 5 minutes, and the alarm appears once 5
                        // minutes of local time have passed since _DrawNowTime.
                        TimeSpan remain = PlayerDataTime - MonoSingleton<PlayerData>.instance.m_ServerDateTime;

                        if (_DrawNowTime == DateTime.MinValue)
                        {
                            _DrawNowTime = DateTime.Now;
                        }
                        TimeSpan flow = DateTime.Now - _DrawNowTime;

                        sp_obj_DrawAlarm.SetActive(flow >= remain ? true : false);

                        if (sp_obj_DrawAlarm.activeSelf == true)
                        {
                            break;
                        }
					}
				}
				sp_obj_DrawAlarm.SetActive (false);
			}
           
			break;
		    case TabState.Diamond:
			break;
		case TabState.Medal:
			break;
		case TabState.Gold:
			break;
		    case TabState.Heart:
			break;
		}	
	}

	/// <summary>
	/// Reports whether today's notice for a tab is on, using the same day-of-month key as
	/// TabController; Draw and EXPPotion always give false.
	/// </summary>
	bool IsAlarm (TabState state)
	{
		
		switch (state) {
		case TabState.Diamond:
			return UINotificationMgr.instance.IsNotiveOn (UINotificationMgr.PopUpNoticeType.Shop_CashEvent, System.DateTime.Now.Day);
		case TabState.Medal:
			return UINotificationMgr.instance.IsNotiveOn (UINotificationMgr.PopUpNoticeType.Shop_MedalEvent, System.DateTime.Now.Day);
		case TabState.Gold:
			return UINotificationMgr.instance.IsNotiveOn (UINotificationMgr.PopUpNoticeType.Shop_GoldEvent, System.DateTime.Now.Day);
		case TabState.Heart:
			return UINotificationMgr.instance.IsNotiveOn (UINotificationMgr.PopUpNoticeType.Shop_HeartEvent, System.DateTime.Now.Day);
		default:
			return false;
		}
	}

    }

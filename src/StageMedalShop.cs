/*
 * Shows a shop popup whose item list and refresh countdown come from the server. Opening the popup
 * calls RefreshMedalShop, which requests the store, turns the returned seconds-until-reset into an
 * absolute _remainTime, and then redraws the point total and the list items. loop repaints the
 * countdown each frame and requests the store again once that time passes, while the servertime
 * flag keeps it from doing so while a request is pending. The refresh button spends the configured
 * cash amount after a cash check and a confirmation popup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTro;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;

public class StageMedalShop : Stage
{
    public Text sp_txt_Title { get; set; }
    public Text sp_txt_SocialpointDigit { get; set; }
    public Text sp_txt_RemainmTimeDigit { get; set; }
    public Text sp_txt_DiaCost { get; set; }
    public Text sp_txt_RefreshBtnTitle { get; set; }
    public GameObject sp_obj_Holder { get; set; }
    public Button sp_btn_CashPlusBtn { get; set; }
    /// <summary>
    /// List item views are created under sp_obj_Holder on demand and reused across redraws.
    /// </summary>
    ListItemManager<ListItemMedalShop> m_ListItemMedal = new ListItemManager<ListItemMedalShop>();
    /// <summary>
    /// Starts at DateTime.MinValue, so loop asks for the store at once unless a request is already
    /// pending.
    /// </summary>
    DateTime _remainTime;
    List<GameObject> HeartImgList = new List<GameObject>();
    /// <summary>
    /// Set while a store request is in flight; loop does nothing while it is true, and it is
    /// cleared only when a reply succeeds.
    /// </summary>
    bool servertime = false;
    
    #region LIFE_CYCLE
    public override void init()
    {
        // The cash top-up button only works when payment is enabled and the build is not
        // Korea_CultureLand.
        sp_btn_CashPlusBtn.interactable = GameDefine.isAbleToPay && GameDefine.BuildType != GameDefine.eBuildType.Korea_CultureLand;
        sp_txt_DiaCost.text = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("NeedCashForRefreshingMedalShop").ToString();
        sp_txt_RefreshBtnTitle.text = LocalizationMgr.GetMessage(10612);
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        RefreshMedalShop();
    }

    protected override void setVariable()
    {
        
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
            case "Button_Close":
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null)
                    PopupCallback("No");
                break;
            case "sp_btn_CashPlusBtn":
                MonoSingleton<StageMgr>.instance.CloseAllPopup();
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Diamond"), (s) => { });
                break;
            case "Button_CoinPlus":
                MonoSingleton<StageMgr>.instance.CloseAllPopup();
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Gold"), (s) => { });
                break;
            case "Button_HeartPlus":
                MonoSingleton<StageMgr>.instance.CloseAllPopup();
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Heart"), (s) => { });
                break;
            case "Button_Refresh":
                // CheckingDeficientMedal returns false and shows its own popup when cash is short,
                // so the confirmation popup only appears when the player can afford the refresh.
                if (CheckingDeficientMedal(MonoSingleton<ConfigTableMgr>.instance.GetConfigData("NeedCashForRefreshingMedalShop")))
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50018)), (str) =>
                    {
                        if (str == "Yes")
                        {
                            MonoSingleton<PlayerDataMgr>.instance.MedalShopItemRefresh((p, success) =>
                            {
                                if (success)
                                {
                                    // The countdown is left as it is; only the point total and the
                                    // list are redrawn from the refreshed player data.
                                    RefreshUserInfo();
                                    SettingMedalShop();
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

    public override void loop()
    {
        base.loop();
        // Example: with 45 minutes 10 seconds left, TotalDays and Hours are below one but
        // TotalMinutes is not, so message 10611 gets 45 and 10; with 1 day 3 hours left, message
        // 10608 gets 1 and 3.
        if (_remainTime > DateTime.Now&& !servertime)
        {
            TimeSpan timeDifference = _remainTime - DateTime.Now;

            if (timeDifference.TotalSeconds <= 0)
            {
                _remainTime = DateTime.MinValue;
                RefreshMedalShop();
            }
            else
            {
                int hour = timeDifference.Hours;
                int minute = timeDifference.Minutes;
                int day = timeDifference.Days;
                int second = timeDifference.Seconds;

                if (timeDifference.TotalDays < 1)
                {
                    if (timeDifference.Hours < 1)
                    {
                        if (timeDifference.TotalMinutes < 1)
                            sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage(10610, second);
                        else
                            sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage(10611, minute, second);
                    }
                    else
                        sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage(10609, hour, minute);
                }
                else
                {
                    sp_txt_RemainmTimeDigit.text = LocalizationMgr.GetMessage(10608, day, hour);
                }
            }
        }
        else if (_remainTime <= DateTime.Now && !servertime)
        {
            // Reached once the deadline passes with no pending request; RefreshMedalShop sets
            // servertime, so this fires once per expiry instead of on every frame.
            RefreshMedalShop();
        }
    }

    /// <summary>
    /// Compares the player's Cash with price; when it is short, offers a jump to the diamond tab of
    /// the shop and returns false, otherwise returns true with no popup.
    /// </summary>
    bool CheckingDeficientMedal( int price )
    {
        long playerCoin = MonoSingleton<PlayerData>.instance.Cash;

        if ( playerCoin < price )
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData(2).Name)), (str_1) =>
            {
                if (str_1 == "Yes")
                {
                    MonoSingleton<StageMgr>.instance.CloseAllPopup();
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Diamond"), (str_2) => { });
                }
            });

            return false;
        }

        return true;
    }
    #endregion

    #region INTERNAL_METHOD
    void RefreshMedalShop()
    {
        servertime = true;

        MonoSingleton<PlayerDataMgr>.instance.MedalStore((p2, success2) => {
            if (success2)
            {
                // A reset time of zero would put the deadline at now, so the store is requested
                // again right away instead of drawing the list.
                if(MonoSingleton<PlayerData>.instance.m_MedalShopTime == 0)
                {
                    RefreshMedalShop();
                    return;
                }

                // m_MedalShopTime is read as seconds from now; for example 3600 sets the deadline
                // one hour after the reply arrives.
                _remainTime = DateTime.Now.AddSeconds(MonoSingleton<PlayerData>.instance.m_MedalShopTime);

                RefreshUserInfo();
                SettingMedalShop();
                BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
                servertime = false;
            }
        });
    }

    void RefreshUserInfo()
    {
        sp_txt_SocialpointDigit.text = MonoSingleton<PlayerData>.instance.rankingReward.ToString();
    }

    void SettingMedalShop()
    {
        // One list item per server entry, matched by index; items are added when the server list
        // is longer than the existing views and are never removed here.
        List<PlayerData.UserMedalShop> lstUser = MonoSingleton<PlayerData>.instance.GetUserMedalShopList();

        for (int i = 0; i < lstUser.Count; i++)
        {
            if (m_ListItemMedal.GetList().Count <= i)
                m_ListItemMedal.Add(sp_obj_Holder, "ListItemMedalShop");

            m_ListItemMedal.GetList()[i].SettingUI(lstUser[i], i);
        }
    }
    #endregion
}

/*
 * Shows one shop row for a draw, an in-app product or a shop product, checked in that order, and
 * runs its purchase. Set stores the data, works out when a free draw opens and calls SetUI; the
 * shop then calls CoolTime while a draw waits. Draws and shop products go through Buy, which
 * compares the balance with the price, offers the matching tab when money is short, and runs the
 * purchase only after a Yes. In-app products go straight to the store instead. Successful draws
 * and purchases refresh the shop's user info through StageShop's static delegates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using TangentFramework;

/// <summary>
/// One row of the shop: a draw (GachaInfo, free once per cool time), a diamond product
/// (InAppPurchaseInfo, bought in the store) or a gold/heart product (ShopInfo). The buy button asks
/// for confirmation, sends the shop to the matching tab when the money is short, and buys.
/// </summary>
public class ListItemShop : RennoTro.ListItem
{
    public Text sp_txt_Name { get; set; }
    public Text sp_txt_Description { get; set; }
    public Image sp_img_Icon { get; set; }
    public Text sp_txt_Price { get; set; }
    public Image sp_img_PriceIcon { get; set; }
    public GameObject sp_obj_Free { get; set; }
    public Text sp_txt_FreeTime { get; set; }

    /// <summary>
    /// None marks a cleared row; SetUI draws nothing for it.
    /// </summary>
    StageShop.TabState m_State = StageShop.TabState.None;
    ShopInfo m_Shop;
    GachaInfo m_Gacha;
    InAppPurchaseInfo m_IAP;
    /// <summary>
    /// Local time at which the free draw opens; MinValue means it is open now.
    /// </summary>
    DateTime m_FreeAt = DateTime.MinValue;

    public override void OnListItemActivated()
    {
        SetUI();
    }

    public void Set(StageShop.TabState state, ShopInfo shop, int index, GachaInfo gacha, InAppPurchaseTableMgr.InAppPurchase_Type iapType, InAppPurchaseInfo iap)
    {
        // When several of shop, gacha and iap are non-null, the row acts as a draw first, then as
        // an in-app product.
        m_State = state;
        m_Shop = shop;
        m_Gacha = gacha;
        m_IAP = iap;
        // Computed before SetUI, which calls CoolTime, and CoolTime reads m_FreeAt.
        SetFreeTime();
        gameObject.SetActive(true);
        SetUI();
    }

    public void Clear()
    {
        m_State = StageShop.TabState.None;
        m_Shop = null;
        m_Gacha = null;
        m_IAP = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// False only while a draw's free cool time is running.
    /// </summary>
    public bool GetFreeByNow()
    {
        // A draw without a cool time passes this test, so callers also check FreeCoolTime.
        return m_Gacha == null || m_Gacha.FreeCoolTime <= 0 || DateTime.Now >= m_FreeAt;
    }

    /// <summary>
    /// Called every frame by the shop while some draw waits: shows the time left, or the free mark.
    /// </summary>
    public void CoolTime()
    {
        // Rows that are not timed draws return here, so calling this on any other row changes
        // nothing.
        if (sp_txt_FreeTime == null || m_Gacha == null || m_Gacha.FreeCoolTime <= 0)
        {
            return;
        }
        bool free = GetFreeByNow();
        sp_obj_Free.SetActive(free);
        sp_txt_Price.gameObject.SetActive(!free);
        sp_txt_FreeTime.gameObject.SetActive(!free);
        if (!free)
        {
            TimeSpan remain = m_FreeAt - DateTime.Now;
            // Over an hour, the text shows whole hours and minutes; otherwise it shows minutes and
            // seconds. For example, 1h 25m 10s left gives 1 and 25, and 4m 30s gives 4 and 30.
            sp_txt_FreeTime.text = remain.TotalHours >= 1 ? LocalizationMgr.GetMessage(10609, (int)remain.TotalHours, remain.Minutes) : LocalizationMgr.GetMessage(10611, remain.Minutes, remain.Seconds);
        }
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "sp_btn_Buy":
                if (m_Gacha != null)
                {
                    if (m_Gacha.FreeCoolTime > 0 && GetFreeByNow())
                    {
                        // A free draw skips both the price check and the confirmation.
                        Gacha(TGACHA_1.RESULT_FREE);
                    }
                    else
                    {
                        // Otherwise this is a paid single draw, started only after the
                        // confirmation popup's Yes.
                        Buy(m_Gacha.PriceType, m_Gacha.PriceApplyEventFactor, m_Gacha.Name, () => Gacha(1));
                    }
                }
                else if (m_IAP != null)
                {
                    // As the event package popup does: the store's answer comes back through
                    // IAP_Helper, which refreshes the shop.
                    if (!UTIL.IsEditor())
                    {
                        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);
                        // In the editor the tap does nothing. Elsewhere, a loading indicator is
                        // shown and the product id goes to the store.
                        NativeHelperContainer.iapHelper.PurchaseProduct(m_IAP.Id.ToString());
                    }
                }
                else if (m_Shop != null)
                {
                    Buy(m_Shop.PriceType, m_Shop.PriceApplyEventFactor, m_Shop.Name, BuyShopItem);
                }
                break;
        }
    }

    void SetFreeTime()
    {
        m_FreeAt = DateTime.MinValue;
        if (m_Gacha != null && m_Gacha.FreeCoolTime > 0)
        {
            // The last free draw is on the server clock; the wait left is counted on the local one.
            DateTime last = MonoSingleton<PlayerData>.instance.GetFreeGachaCoolTime(m_Gacha.GachaId);
            if (last != DateTime.MinValue)
            {
                // Example: a last free draw at 10:00 server time, a cool time of 3600 s and a
                // server time now of 10:20 leave a 40 minute wait. That wait is added to local
                // now, so any offset between the two clocks cancels out.
                m_FreeAt = DateTime.Now + (last.AddSeconds(m_Gacha.FreeCoolTime) - MonoSingleton<PlayerData>.instance.m_ServerDateTime);
            }
        }
    }

    void SetUI()
    {
        if (sp_txt_Name == null || m_State == StageShop.TabState.None)
        {
            return;
        }

        string icon = string.Empty;
        sp_obj_Free.SetActive(false);
        sp_txt_FreeTime.gameObject.SetActive(false);
        sp_txt_Price.gameObject.SetActive(true);
        // In-app prices are text only, so the currency icon is hidden for them.
        sp_img_PriceIcon.gameObject.SetActive(m_IAP == null);

        if (m_Gacha != null)
        {
            sp_txt_Name.text = m_Gacha.Name;
            sp_txt_Description.text = m_Gacha.Description;
            // The price shown is the event-adjusted one, the same price that Buy charges.
            sp_txt_Price.text = string.Format("{0:#,##0}", m_Gacha.PriceApplyEventFactor);
            sp_img_PriceIcon.sprite = DataMgr.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(CurrencyItemId(m_Gacha.PriceType)).Icon);
            icon = m_Gacha.Icon;
            // Runs after the price defaults are set, so a waiting draw swaps the price for the
            // countdown or the free mark.
            CoolTime();
        }
        else if (m_IAP != null)
        {
            sp_txt_Name.text = m_IAP.Name;
            sp_txt_Description.text = m_IAP.Description;
            sp_txt_Price.text = LocalizationMgr.GetMessage(10613, string.Format("{0:#,##0}", m_IAP.PriceKr));
            icon = m_IAP.Icon;
        }
        else if (m_Shop != null)
        {
            sp_txt_Name.text = m_Shop.Name;
            sp_txt_Description.text = m_Shop.Description;
            sp_txt_Price.text = string.Format("{0:#,##0}", m_Shop.PriceApplyEventFactor);
            sp_img_PriceIcon.sprite = DataMgr.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(CurrencyItemId(m_Shop.PriceType)).Icon);
            icon = m_Shop.Icon;
        }
        sp_img_Icon.sprite = DataMgr.instance.GetSprite(icon);
    }

    /// <summary>
    /// Item 2 is cash, 10 social points (hearts are sold for them), anything else coins (item 1).
    /// </summary>
    int CurrencyItemId(ItemTableMgr.ItemInfo_ItemType priceType)
    {
        switch (priceType)
        {
            case ItemTableMgr.ItemInfo_ItemType.Cash: return 2;
            case ItemTableMgr.ItemInfo_ItemType.SocialPoint: return 10;
            default: return 1;
        }
    }

    void Buy(ItemTableMgr.ItemInfo_ItemType priceType, int price, string productName, Action buy)
    {
        PlayerData pd = MonoSingleton<PlayerData>.instance;
        // Reads the balance for the price type, using the same mapping as CurrencyItemId: cash,
        // social points, otherwise coins.
        long have = priceType == ItemTableMgr.ItemInfo_ItemType.Cash ? pd.Cash : priceType == ItemTableMgr.ItemInfo_ItemType.SocialPoint ? pd.m_SocialPoint : pd.Coin;
        string currency = MonoSingleton<ItemTableMgr>.instance.GetItemData(CurrencyItemId(priceType)).Name;

        // Example: a price of 300 with 250 coins opens the short-of-money popup, while 300 coins
        // is enough.
        if (have < price)
        {
            // When short of social points, only a one-button notice is shown and no tab is
            // offered.
            if (priceType == ItemTableMgr.ItemInfo_ItemType.SocialPoint)
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50044, currency)), (str) => { }, false);
            }
            else
            {
                // Short of cash or coins: offer the tab that sells them.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, currency)), (str) =>
                {
                    if (str == "Yes" && StageShop.m_SetShopUIOn != null)
                    {
                        // Cash leads to the Diamond tab, and coins lead to the Gold tab.
                        StageShop.m_SetShopUIOn(priceType == ItemTableMgr.ItemInfo_ItemType.Cash ? StageShop.TabState.Diamond : StageShop.TabState.Gold);
                    }
                }, false);
            }
            return;
        }

        // The purchase runs only on Yes; any other answer closes the popup without buying.
        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50026, price, currency, productName)), (str) =>
        {
            if (str == "Yes")
            {
                buy();
            }
        }, false);
    }

    void BuyShopItem()
    {
        MonoSingleton<PlayerDataMgr>.instance.BuyShopItem(m_Shop.ShopId, (p, success) =>
        {
            if (success)
            {
                // After a successful purchase, the shop's user info is refreshed and a toast
                // confirms it.
                if (StageShop.m_UserInfoRefresh != null)
                {
                    StageShop.m_UserInfoRefresh(false);
                }
                MonoSingleton<StageMgr>.instance.OpenPopup("StageToast", UTIL.Hash("TextInfo", LocalizationMgr.GetMessage(10902), "LocalPosition", Vector3.zero), (str) => { });
            }
        });
    }

    void Gacha(int buyType)
    {
        int gachaId = m_Gacha.GachaId;
        MonoSingleton<PlayerDataMgr>.instance.Gacha(gachaId, buyType, (p, success) =>
        {
            if (!success)
            {
                return;
            }
            if (StageShop.m_UserInfoRefresh != null)
            {
                StageShop.m_UserInfoRefresh(false);
            }
            // Recomputed from PlayerData's free-draw time, so the row starts its new countdown.
            SetFreeTime();
            SetUI();
            // Tells ShopAlarm listeners which tab changed, passing the Draw tab's integer value.
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("ShopAlarm", (int)StageShop.TabState.Draw);

            // The drawn item comes back as id and count lists; the first one is shown.
            CustomNetwork.ExtractTreasureData data = p as CustomNetwork.ExtractTreasureData;
            if (data != null && data.getitemlist != null)
            {
                int[] ids = Utils.ConvertToIntList(data.getitemlist.ItemId);
                int[] counts = Utils.ConvertToIntList(data.getitemlist.Count);
                // Only the first drawn item is shown. With no ids, or with an id missing from the
                // table, no popup opens; a missing count shows as 1.
                ItemInfo info = ids.Length > 0 ? MonoSingleton<ItemTableMgr>.instance.GetItemData(ids[0]) : null;
                if (info != null)
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageGachaAndUnLockResult", UTIL.Hash("Type", info, "Count", counts.Length > 0 ? counts[0] : 1, "ResultType", "Gacha"), (str) => { }, false);
                }
            }
        });
    }
}

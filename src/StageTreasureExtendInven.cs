/*
 * Shows the treasure inventory extension popup. It displays the current slot count, the count
 * after one extension and the cash price, and buys one extension when the player has enough cash.
 * InvenRefrash computes the price into the money field, so Buy relies on the popup having been
 * opened first. InvenRefrash runs again after each successful purchase, so the popup stays open
 * with updated numbers. Without enough cash, the popup offers to jump to the shop.
 */
using System;
using System.Collections;
using RennoTro;
using static RennoTro.UTIL;
using static TangentFramework.HttpNetwork;
using UnityEngine;
using UnityEngine.UI;

public class StageTreasureExtendInven : Stage
{

    public Text sp_txt_Title { get; set; }
    public Text sp_txt_CurrentInvenTitle { get; set; }
    public Text sp_txt_AfterInvenTitle { get; set; }
    public Text sp_txt_CurrentInvenCount { get; set; }
    public Text sp_txt_AfterInvenCount { get; set; }
    public Text sp_txt_ExpandingInvenCount { get; set; }
    public Text sp_txt_ExpandingNotice { get; set; }
    public Text sp_txt_BuyTitle { get; set; }
    public Text sp_txt_CashDigit { get; set; }
    public Text sp_txt_CancelBtn { get; set; }

    /// <summary>
    /// Price of the next extension. InvenRefrash sets it and Buy compares it against the player's
    /// cash.
    /// </summary>
    int money;

    // Use this for initialization
    public override void init()
    {
        LocalInit();

    }


    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {

        InvenRefrash();
     
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    protected override void setVariable()
    {

    }

    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10300);//보물
        sp_txt_CurrentInvenTitle.text = LocalizationMgr.GetMessage(10323);//기존
        sp_txt_AfterInvenTitle.text = LocalizationMgr.GetMessage(10324);//추가 후
        sp_txt_ExpandingNotice.text = LocalizationMgr.GetMessage(10325);//느낌표 설명
        sp_txt_BuyTitle.text = LocalizationMgr.GetMessage(10326);//확장
        sp_txt_CancelBtn.text = LocalizationMgr.GetMessage(10804); 
        
    }
    void InvenRefrash()
    {
        sp_txt_CurrentInvenCount.text = MonoSingleton<PlayerData>.instance.m_TreasureInvenNumber.ToString();
        // The after-count adds ExtendTreasureInvenCostFactorB to the current slots, the same
        // config value used as the per-extension price step.
        sp_txt_AfterInvenCount.text = (MonoSingleton<PlayerData>.instance.m_TreasureInvenNumber + MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ExtendTreasureInvenCostFactorB")).ToString();
        sp_txt_ExpandingInvenCount.gameObject.SetActive(false);

        // The price rises linearly with past extensions and is capped at
        // MaxExtendTreasureInvenCost. For example, factor A 100, factor B 50 and 3 past extensions
        // give 250, which is capped to 200 if the maximum is 200.
        money =   MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ExtendTreasureInvenCostFactorA") + (MonoSingleton<PlayerData>.instance.m_ExtendTreasureInvenNumber * MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ExtendTreasureInvenCostFactorB"));
        money = money < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExtendTreasureInvenCost") ? money : MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExtendTreasureInvenCost");
        sp_txt_CashDigit.text = money.ToString();
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            // Cancel and close share one path, and both report "No".
            case "Button_Cancel":
            case "Button_Close":
                {
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                    if (PopupCallback != null)
                    {
                        PopupCallback("No");
                    }
                }
                break;
            case "Button_Buy":
                {
                    if(money <= MonoSingleton<PlayerData>.instance.Cash)
                    {
                        // Cash is checked locally first. On success, both the treasure inventory
                        // screen and this popup refresh; on failure nothing changes here.
                        MonoSingleton<PlayerDataMgr>.instance.ExtendTreasureInven(1, (packet, success) =>
                        {
                            if (success == true)
                            {
                                StageSetTreasure.instance.InvenInit();
                                InvenRefrash();
                            }
                        });
                    }
                    else
                    {
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                         Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData(2).Name)),
                         delegate (string str)
                         {
                             // "Yes" closes every popup, including this one, before opening the
                             // shop.
                             if (str == "Yes")
                             {
                                 MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
                                 MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", Hash("Type", "Diamond"), delegate (string str3)
                                 {

                                 });
                             }
                         },
                         false);
                    }
                }break;
        }
    }
}

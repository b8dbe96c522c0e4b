/*
 * Shows the booster item passed under the "Type" hash entry and buys it with coins. UISet fills
 * the popup from that ItemInfo. The buy button disables itself, and BuyingBooster then works out
 * the price. It asks for confirmation on a repeat purchase of item 300004, or offers the coin shop
 * when coins fall short. A successful purchase goes to buyRefresh, which stores the random result
 * for item 300004, notifies StageAdventureRunLobby through its static handler and shows a toast.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;
using static CustomNetwork;
using RennoTro;

public class StagePopupBooster : RennoTro.Stage
{
    #region Target UI
    [RennoTro.SP("sp_img_BoostInfoBG")]
    public Image sp_img_BoostInfoBG { get; set; }
    [RennoTro.SP("sp_img_BoostInfoIcon")]
    public Image sp_img_BoostInfoIcon { get; set; }
    [RennoTro.SP("sp_txt_BoostName")]
    public Text sp_txt_BoostName { get; set; }
    [RennoTro.SP("sp_txt_BoostInfo")]
    public Text sp_txt_BoostInfo { get; set; }
    [RennoTro.SP("sp_txt_BtnCostNotice")]
    public Text sp_txt_BtnCostNotice { get; set; }
    [RennoTro.SP("sp_txt_BuyTitle")]
    public Text sp_txt_BuyTitle { get; set; }
    [RennoTro.SP("sp_btn_BuyBtn")]
    public Button sp_btn_BuyBtn { get; set; }
    #endregion

    /// <summary>
    /// Set only from the "Type" entry of the open hash. An open without that key keeps the previous
    /// item and does not redraw.
    /// </summary>
    ItemInfo BoosterInfo;
    bool IsRefresh = false;

    // Use this for initialization
    public override void init()
    {
        LocalInit();
        sp_btn_BuyBtn.interactable = true;
    }

    public override void OnPopupOpened(System.Collections.Hashtable hash, System.Action<string> callback)
    {
        if (hash.ContainsKey("Type"))
        {
            BoosterInfo = (ItemInfo)hash["Type"];
            UISet();
            //소팅 순서 바꾸기.
            BuildUI.Instance.SetCanvasSortOder(this.gameObject.name);
            IsRefresh = false;
        }
    }

    protected override void setVariable()
    {

    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            // Booster 닫기
            case "Button_Close":
                // A toast that is current is closed first; then the current popup closes and "No"
                // goes to the caller.
                if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageToast")
                {
                    //네트워크 실패 토스트팝업 중지.
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                }
                //팝업 중지.
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                if (PopupCallback != null)
                    PopupCallback("No");
                break;

            // 구매 버튼
            case "sp_btn_BuyBtn":
                // Disabled first so a second tap cannot start another purchase while this one is
                // pending. The paths below re-enable it where shown.
                sp_btn_BuyBtn.interactable = false;
                BuyingBooster();
                break;
        }
    }

    private void UISet()
    {
        // Item 300004 gets the frame named by config key "BoosterIconRandom", and every other item
        // gets the "BoosterIconNomal" one.
        if (BoosterInfo.ItemId == 300004) //랜덤 부스터일시에는 랜덤 부스터용 프레임
        {
            sp_img_BoostInfoBG.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("BoosterIconRandom"));
        }
        else
        {
            sp_img_BoostInfoBG.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("BoosterIconNomal"));
        }        

        sp_img_BoostInfoIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(BoosterInfo.Icon);
        sp_txt_BoostName.text = BoosterInfo.Name;
        sp_txt_BoostInfo.text = BoosterInfo.Description;
        // "{0:#,##0}" adds group separators and rounds away decimals; with an en-US culture,
        // 12345.6 shows as "12,346".
        sp_txt_BtnCostNotice.text = string.Format("{0:#,##0}", BoosterInfo.CoinPricesApplyEventFactor);
        sp_btn_BuyBtn.interactable = true;
    }

    private void LocalInit()
    {
        sp_txt_BuyTitle.text = LocalizationMgr.GetMessage(10326);
    }

    /// <summary>
    /// For item 300004, when PlayerData.m_RandomBooster is non-zero, the table price is reduced by
    /// the configured percentage; otherwise the table price applies. For example, a price of 1000
    /// and a discount of 50 give 1000 × (1 − 50/100) = 500. A configured discount of 0 logs an
    /// error and falls back to the full price.
    /// </summary>
    private void BuyingBooster()
    {
        //Price table에서 값을 가져오도록 했기땜에 기본은 1로 셋팅함
        float BuyPrice = 1f;

        float DiscountRandomBooster = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("RandomBoosterDiscountRateWhenBuyAgain");
        if (BoosterInfo.ItemId == 300004 && MonoSingleton<PlayerData>.instance.m_RandomBooster != 0)//랜덤부스터가 0이 아닐떄 체크
        {
            if (DiscountRandomBooster != 0)
            {
                BuyPrice = MonoSingleton<ItemTableMgr>.instance.GetItemData(BoosterInfo.ItemId).CoinPricesApplyEventFactor * (1.0f - DiscountRandomBooster / 100.0f);
            }
            else
            {
                CLog.LogError("Booster Random 두번 구매시 50% 할인. 독스 수정바람.");
                BuyPrice = MonoSingleton<ItemTableMgr>.instance.GetItemData(BoosterInfo.ItemId).CoinPricesApplyEventFactor;
            }
        }
        else
        {
            BuyPrice = MonoSingleton<ItemTableMgr>.instance.GetItemData(BoosterInfo.ItemId).CoinPricesApplyEventFactor;
        }

        //보유 재화량 충족 체크
        if (BuyPrice <= MonoSingleton<PlayerData>.instance.Coin)
        {
            // A repeat purchase of item 300004 asks for confirmation, showing the computed price
            // and discount, and passes 2 rather than 1 as the second argument; a "No" re-enables
            // the button. Every other purchase goes straight to the server with 1.
            if (BoosterInfo.ItemId == 300004 && MonoSingleton<PlayerData>.instance.m_RandomBooster != 0)
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(10905, string.Format("{0:#,##0}", BuyPrice), DiscountRandomBooster)), (str) =>
                {
                    if (str == "Yes")
                    {
                        //리랜덤 화폐 구매 정보 서버에 보내기
                        MonoSingleton<PlayerDataMgr>.instance.BuyConsumableItem(BoosterInfo.ItemId, 2, delegate(Packet p, bool success)
                        {
                            //구매 성공창 뛰우기
                            //리랜덤 화폐 구매 정보가 올바르게 서버에 갔는지 확인
                            if (success) buyRefresh(p);

                        });
                    }
                    else
                    {
                        sp_btn_BuyBtn.interactable = true;
                    }
                });
            }
            else
            {
                //리랜덤 화폐 구매 정보 서버에 보내기
                MonoSingleton<PlayerDataMgr>.instance.BuyConsumableItem(BoosterInfo.ItemId, 1, delegate(Packet p, bool success)
                {
                    //구매 성공창 뛰우기
                    //리랜덤 화폐 구매 정보가 올바르게 서버에 갔는지 확인
                    if (success) buyRefresh(p);
                });
            }
        }
        else // 재화 부족시 상점으로 이동
        {
            // The popup names item 1 from the item table. A "Yes" closes every popup and opens the
            // shop on its "Gold" type. The buy button is re-enabled at once, whatever the answer.
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData(1).Name)), (str) =>
            {
                if (str == "Yes")
                {
                    MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Gold"), delegate (string str2)
                    {
                    });
                }
            });

            sp_btn_BuyBtn.interactable = true;
        }
    }

    /// <summary>
    /// Runs only after a successful purchase. For item 300004 the packet is cast to BuyItemInfo and
    /// its ranodItemId is stored in PlayerData.m_RandomBooster. That stored value also sends the
    /// next purchase of this item down the discounted, confirmed path.
    /// </summary>
    void buyRefresh(Packet p)
    {
        //구입시 UI에 랜덤부스터 랜덤을 띄우기 위함
        if (BoosterInfo.ItemId == 300004)
        {
            BuyItemInfo _buyItemInfo = p as BuyItemInfo;
            //구입후 재접속전까지 유지 하기위해 PlayerData에 저장
            MonoSingleton<PlayerData>.instance.m_RandomBooster = _buyItemInfo.ranodItemId;
        }

        if (StageAdventureRunLobby.m_BoosterItem_Handler != null)
        {
            // The item id is cast straight to StageAdventureRunLobby.ItemType, so the handler
            // receives the enum value whose number equals the id.
            StageAdventureRunLobby.m_BoosterItem_Handler((StageAdventureRunLobby.ItemType)(BoosterInfo.ItemId));
        }

        //구입시 토스트 메시지 한번만 발동
        if (MonoSingleton<StageMgr>.instance.CurPopupName != "StageToast")
        {
            MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);

            //구매 성공창 뛰우기
            MonoSingleton<StageMgr>.instance.OpenPopup("StageToast", UTIL.Hash("TextInfo", LocalizationMgr.GetMessage(10902), "LocalPosition", new Vector3(-2f, 0, 0)), delegate (string str)
            {
                if (str == "No")
                {
                    sp_btn_BuyBtn.interactable = true;
                }
            });
        }
        else
        {
            sp_btn_BuyBtn.interactable = true;
        }
    }
}

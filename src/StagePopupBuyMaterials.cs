/*
 * Shows a purchase popup for a material the player lacks in order to evolve an item, and buys the
 * missing amount with either diamonds or the mystic material. OnPopupOpened receives the
 * requirement under the "Type" key. SettingUI then computes the shortfall into NeedtoNumber and
 * loads MaterialData, and both feed the displayed totals. The buy buttons call BuyingNow, which
 * reuses those two fields, so SettingUI has to run first. BuyingNow checks the player's balance,
 * then either opens a shortage notice or sends the purchase request, and closes the popup when the
 * server reports success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using System;

public class StagePopupBuyMaterials : Stage {

    #region UI
    public Image sp_img_Frame { get; set; }
    public Image sp_img_Icon { get; set; }
    public Text sp_txt_Name { get; set; }
    public Text sp_txt_CollectrionTitle { get; set; }
    public Text sp_txt_Info { get; set; }
    public Text sp_txt_BuyInfo { get; set; }
    public GameObject sp_obj_Complate { get; set; }
    public Text sp_txt_CreationComplate { get; set; }
    public Text sp_txt_CashCost { get; set; }
    public Text sp_txt_MysticMatCost { get; set; }
    #endregion

    /// <summary>
    /// Requirement handed in by the opener: SourceItemId names the material and ItemValue is the
    /// total count needed.
    /// </summary>
    WhatNeedToEvolveInfo WhatneedToMetarial;
    ItemInfo MaterialData;
    /// <summary>
    /// Missing count, computed as ItemValue minus the owned count; for example, 10 needed with 7
    /// owned gives 3. It drives both the displayed prices and the amount bought.
    /// </summary>
    int NeedtoNumber;

    public override void init()
    {
        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        if (hash.ContainsKey("Type"))
        {
            WhatneedToMetarial = (WhatNeedToEvolveInfo)hash["Type"];
            SettingUI();
            BuildUI.Instance.SetCanvasSortOder(name);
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
            case "Button_Close":
                // Closing reports "No" through the callback, while a successful purchase closes
                // the popup from BuyingNow without calling it.
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
                break;

            case "Button_Dia":
                // true selects diamonds and false selects the mystic material; see BuyingNow.
                BuyingNow(true);
                break;

            case "Button_MysticMat":
                BuyingNow(false);
                break;
        }
    }

    void LocalInit()
    {        
        sp_txt_CollectrionTitle.text = LocalizationMgr.GetMessage(10377);//수집 방법
        sp_txt_CreationComplate.text = LocalizationMgr.GetMessage(10379);//조합가능
    }    

    void SettingUI()
    {
        // The owned stack of the required material is looked up by SourceItemId, and no entry
        // means none is owned, so the full ItemValue is needed.
        List<PlayerData.UserItem> materiallist = MonoSingleton<PlayerData>.instance.GetUserMaterialList();
        
        //재료가 있는지 체크
        if (materiallist.Find(item => item.ItemId == WhatneedToMetarial.SourceItemId) != null)
        {            
            //있다면 몇개가 부족한지?                                
            NeedtoNumber = WhatneedToMetarial.ItemValue - materiallist.Find(item => item.ItemId == WhatneedToMetarial.SourceItemId).Number;
        }
        else
        {
            NeedtoNumber = WhatneedToMetarial.ItemValue;            
        }

        MaterialData = MonoSingleton<ItemTableMgr>.instance.GetItemData(WhatneedToMetarial.SourceItemId);

        // Grade picks the frame and name colours, and grade 0 then overrides the name colour with
        // a fixed value and reapplies the frame without touching the name text.
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(MaterialData.Grade, sp_img_Frame, sp_txt_Name);
        if (MaterialData.Grade == 0)
        {
            sp_txt_Name.color = new Color32(104, 104, 104, 255);
            StageLobby.instance.SetIcon_ItemIconColorSet_Handler(MaterialData.Grade, sp_img_Frame, null);
        }

        sp_txt_Name.text = MaterialData.Name;//재료 이름
        sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MaterialData.Icon);//재료 아이콘
        sp_txt_Info.text = LocalizationMgr.GetMessage(10368, MaterialData.Description); //재료에 대한 설명    
        sp_txt_BuyInfo.text = LocalizationMgr.GetMessage(10367, MaterialData.Name); //재료 구매 안내

        // Each total is the unit price times the shortfall; for example, a unit price of 50 with 3
        // missing shows 150. BuyingNow recomputes the same products as long values.
        sp_txt_CashCost.text = (MaterialData.CashPrices * NeedtoNumber).ToString();
        sp_txt_MysticMatCost.text = (MaterialData.ExtractsPrices * NeedtoNumber).ToString();

        //재료 습득방법(요구사항 내역 string 반환)
        sp_txt_Info.text = string.Empty;
        // The description set above is cleared and replaced with the collection-method text from
        // StageLobby, and when StageLobby has no instance the field stays empty.
        if (StageLobby.instance != null) { sp_txt_Info.text = StageLobby.instance.GetCollectMethod_Item_Handler(MaterialData, "<color=#401F0AFF><size=28>▶</size></color>"); }
    }


    void BuyingNow(bool IsCash)
    {
        // Currency item id, sent to the server together with the material id and the count.
        int priceId = 0;
        // Both values are long, and the unit price is widened before multiplying, so the product
        // is computed in 64 bits.
        long cost, myCashOrMat; // 재료 구매에 소모되는 갯수 , 구매자가 가지고 있는 갯수

        List<PlayerData.UserItem> materiallist = MonoSingleton<PlayerData>.instance.GetUserMaterialList();

        //결제수단이 캐쉬라면 캐쉬 / 미스틱미스라면 미스틱 미스 
        if (IsCash) {
            priceId = 2; //다이아몬드 = 2
            // The affordability check uses the unit price times NeedtoNumber, the amount sent to
            // BuyMaterial, matching the displayed total.
            cost = (long)MaterialData.CashPrices * NeedtoNumber;            
            // Diamonds come from the Cash balance, while the mystic material is counted as an
            // owned material stack whose id is priceId, falling back to 0 when there is none.
            myCashOrMat = MonoSingleton<PlayerData>.instance.Cash;
        }
        else {
            priceId = 12; //미스틱 미스 = 12
            cost = (long)MaterialData.ExtractsPrices * NeedtoNumber;            
            
            if (materiallist.Find(item => item.ItemId == priceId) != null)
                myCashOrMat = materiallist.Find(item => item.ItemId == priceId).Number;
            else   
                myCashOrMat = 0;
        }
        
        // A cost of zero or below also takes this branch, which happens with a zero price or a
        // shortfall of zero or less (the player already holds ItemValue or more), and it then
        // shows the same shortage notice.
        if (cost > myCashOrMat || cost <= 0)
        {
            if (IsCash)
            {
                // This two-button notice links to the shop: on "Yes" every popup is closed and the
                // diamond shop opens, and any other answer only dismisses the notice.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData(2).Name)), delegate (string str) {
                    if (str == "Yes")
                    {
                        MonoSingleton<StageMgr>.instance.CloseAllPopup();
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", Hash("Type", "Diamond"), delegate (string str3) {                            
                        });
                    }
                });
            }
            else
            {
                // The mystic-material shortage gets a one-button notice with no shop link.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50044, MonoSingleton<ItemTableMgr>.instance.GetItemData(12).Name)), delegate (string str) {                    
                });
            }
        }
        else
        {
            // On success this popup closes without calling PopupCallback, and on failure it stays
            // open.
            MonoSingleton<PlayerDataMgr>.instance.BuyMaterial(MaterialData.ItemId, NeedtoNumber, priceId, delegate (TangentFramework.HttpNetwork.Packet p2, bool success2) {
                if (success2)
                {
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                }
            });
        }
        
    }
}

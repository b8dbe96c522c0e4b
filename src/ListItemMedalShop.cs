/*
 * A medal-shop row that shows an item's name, icon, description, medal price and sold-out state,
 * and buys the item with medals after a confirmation. When the current popup is StageShop, init
 * points the display properties at an alternate layout, so SettingUI and the click handler write
 * to whichever widget set is active. SettingUI stores the entry and index and fills the row from
 * the medal-shop and item tables. A buy click checks the player's medal count, asks for
 * confirmation and calls BuyMedalShop; on success the row is marked sold out and the shop's user
 * info refreshes.
 */
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
using System;
using TangentFramework;
using static TangentFramework.HttpNetwork;

public class ListItemMedalShop : RennoTro.ListItem
{
    #region RefernceObject

    public Text sp_txt_ItemName { get; set; }

    public Image sp_img_ItemIcon { get; set; }   
    
    public Text sp_txt_MedalDigit { get; set; }  
    
    public GameObject sp_obj_SoldOut { get; set; }  
      
    public Button sp_btn_ItemBuy { get; set; }

    public Image sp_img_Shelf { get; set; }

    public Image sp_img_CharIcon { get; set; }

    public Text sp_txt_Description { get; set; }

    public GameObject sp_obj_DrawItem { get; set; }

    public Image sp_img_ShopShelfImg { get; set; }

    public Image sp_img_ShopIcon { get; set; }

    public Text sp_txt_ShopItemName { get; set; }

    public Text sp_txt_ShopItemDesc { get; set; }

    public Image sp_img_ShopItemPriceIcon { get; set; }

    public Text sp_txt_ShopItemCostDigit { get; set; }

    public GameObject sp_obj_ShopSaleImag { get; set; }

    public Image sp_img_ShopCharIcon { get; set; }

    public GameObject sp_obj_SoldOut_Shop { get; set; }
    #endregion

    /// <summary>
    /// Entry shown by this row, kept so that OnListItemActivated can redraw it later.
    /// </summary>
    PlayerData.UserMedalShop MedalShopInfo;
    /// <summary>
    /// Row position; its parity picks the left or right shelf image.
    /// </summary>
    int itemindex = 0;

    /// <summary>
    /// In StageShop it shows the draw-item layout, hides the default shelf and redirects the
    /// generic properties to the shop widgets, so it must run before SettingUI. The price icon
    /// comes from the item with id 11, the same id whose name the medal popups use.
    /// </summary>
    public override void init()
    {
        if(MonoSingleton<StageMgr>.instance.CurPopupName == "StageShop")
        {
            sp_obj_DrawItem.SetActive(true);
            sp_img_Shelf.gameObject.SetActive(false);

            sp_img_Shelf = sp_img_ShopShelfImg;
            sp_img_ItemIcon = sp_img_ShopIcon;
            sp_txt_ItemName = sp_txt_ShopItemName;
            sp_txt_Description = sp_txt_ShopItemDesc;
            sp_img_ShopItemPriceIcon.sprite = DataMgr.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(11).Icon);
            sp_txt_MedalDigit = sp_txt_ShopItemCostDigit;
            sp_img_CharIcon = sp_img_ShopCharIcon;
            sp_obj_SoldOut = sp_obj_SoldOut_Shop;
        }
    }

    public override void OnListItemActivated()
    {
        SettingUI(MedalShopInfo, itemindex);
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "sp_btn_ItemBuy":
            case "sp_obj_DrawItem":
                // Clicks are ignored while the shop-layout sold-out mark is visible, whichever
                // layout is active.
                if (sp_obj_SoldOut_Shop.activeSelf)
                {
                    return;
                }
                MedalShopInfo mShopinfo = MonoSingleton<MedalShopTableMgr>.instance.GetMedalShopInfo(MedalShopInfo.MedalshopId);
                // CheckingDeficientMedal returns true when the player has enough medals; on a
                // shortage it has already shown its own popup, so nothing more happens here.
                if (CheckingDeficientMedal(mShopinfo.PriceApplyEventFactor))
                {

                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                                        UTIL.Hash("Type", "TwoBtn",
                                                "Text", LocalizationMgr.GetMessage(50026, mShopinfo.PriceApplyEventFactor, MonoSingleton<ItemTableMgr>.instance.GetItemData(11).Name, MonoSingleton<ItemTableMgr>.instance.GetItemData(mShopinfo.ItemId).Name)),
                                                 new Action<string>((str) =>
                                                {
                                                    if (str == "Yes")//구매처리
                                                    {
                                                        MonoSingleton<PlayerDataMgr>.instance.BuyMedalShop(MedalShopInfo.MedalshopId, new AbstractPlayerDataStream.OnResult((Packet p, bool success) =>
                                                        {
                                                            if (success)
                                                            {
                                                                // sp_obj_SoldOut here is whichever object init
                                                                // chose, so both the mark and the disabled button
                                                                // follow the active layout.
                                                                this.sp_obj_SoldOut.SetActive(true);
                                                                this.sp_btn_ItemBuy.interactable = false;


                                                                //변동된 메달수량 Refresh
                                                                if(MonoSingleton<StageMgr>.instance.CurPopupName == "StageShop")
                                                                {
                                                                    if (StageShop.m_UserInfoRefresh != null)
                                                                    {
                                                                        StageShop.m_UserInfoRefresh(false);
                                                                    }
                                                                }                
                                                            }
                                                        }));

                                                    }
                                                }), false);
                }

                break;
        }
    }
    /// <summary>
    /// The entry and index are stored before the early returns, so a call made before the widgets
    /// are bound still lets a later activation draw the row. A shop id missing from the table
    /// leaves the row untouched.
    /// </summary>
    public void SettingUI(PlayerData.UserMedalShop medalinfo, int index)
    {
        this.MedalShopInfo = medalinfo;
        itemindex = index;
        if (this.sp_txt_ItemName == null)
        {
            return;
        }
        MedalShopInfo info = MonoSingleton<MedalShopTableMgr>.instance.GetMedalShopInfo(medalinfo.MedalshopId);
        if (info == null)
        {
            return;
        }
        // Odd indices use the ShelfRImage sprite and even indices use ShelfLImage, so index 3 gets
        // the right-hand shelf.
        if (itemindex % 2 != 0)
        {
            this.sp_img_Shelf.sprite = DataMgr.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ShelfRImage"));
        }
        else
        {
            this.sp_img_Shelf.sprite = DataMgr.instance.GetSprite(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ShelfLImage"));
        }
        // An ItemAvailable of 0 marks the row sold out and disables buying; any other value
        // enables it.
        if (medalinfo.ItemAvailable == 0)
        {
            this.sp_obj_SoldOut.SetActive(true);
            this.sp_btn_ItemBuy.interactable = false;
        }
        else
        {
            this.sp_obj_SoldOut.SetActive(false);
            this.sp_btn_ItemBuy.interactable = true;
        }
        this.sp_txt_ItemName.text = MonoSingleton<ItemTableMgr>.instance.GetItemData(info.ItemId).Name;

        ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(info.ItemId);
        // The same character id range as the mail rows, 150001 to 200000, selects the character
        // icon frame.
        if (info.ItemId >= 150001 && info.ItemId < 200001)
        {
            sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(itemInfo.Icon);
            sp_img_ItemIcon.gameObject.SetActive(false);
            sp_img_CharIcon.gameObject.SetActive(true);
        }
        else
        {
            this.sp_img_ItemIcon.sprite = DataMgr.instance.GetSprite(itemInfo.Icon);
            sp_img_ItemIcon.gameObject.SetActive(true);
            sp_img_CharIcon.gameObject.SetActive(false);
        }

        this.sp_txt_Description.text = info.Description;
        // The displayed price is PriceApplyEventFactor, the same value the purchase check compares
        // against.
        this.sp_txt_MedalDigit.text = info.PriceApplyEventFactor.ToString();
    }

    /// <summary>
    /// Compares the price with PlayerData.rankingReward. With 40 medals and a price of 50, message
    /// 50044 opens and the result is false; with exactly 50 medals it returns true.
    /// </summary>
    bool CheckingDeficientMedal(int price)
    {
        int medal = MonoSingleton<PlayerData>.instance.rankingReward;

        if (medal < price)//메달 부족시
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",
                                        UTIL.Hash("Type", "OneBtn",
                                                "Text", LocalizationMgr.GetMessage(50044, MonoSingleton<ItemTableMgr>.instance.GetItemData(11).Name)),
                                                 new Action<string>((str) =>
                                                {
                                                }), false);
            return false;
        }
        return true;
    }
}

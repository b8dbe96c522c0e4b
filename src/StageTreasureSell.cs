/*
 * Popup stage that shows one treasure item and asks the player to confirm selling it.
 * OnPopupOpened takes the item from the "ItemInfo" hash entry and fills in icon, frame colour,
 * name, description and sale price from the item table. Button_Sell calls
 * PlayerDataMgr.SellTreasure with the UID and item id. On success it reports one item for quest
 * progress and opens a one-button notice; when that notice is answered, two popups close in turn.
 * Button_Close closes this popup and answers "No".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class StageTreasureSell : RennoTro.Stage
{
    public Text sp_txt_Title { get; set; }
    public Text sp_txt_ReallySellTitle { get; set; }
    public Text sp_txt_WarningInfo { get; set; }
    public Text sp_txt_Cost { get; set; }
    public Text sp_txt_BtnTitle { get; set; }

    public Image sp_img_Frame { get; set; }
    public Image sp_img_Icon { get; set; }
    public Text sp_txt_Name { get; set; }
    public Text sp_txt_Effect { get; set; }
    public Text sp_txt_Description { get; set; }
    public GameObject sp_obj_EvolveMark { get; set; }

    /// <summary>
    /// Set only in OnPopupOpened. SetInfo and the sell callback read it, so an opening without
    /// "ItemInfo" keeps any earlier value.
    /// </summary>
    private PlayerData.UserTreasureItem m_Iteminfo;

    public override void init()
    {
        LocalInit();
    }

    public override void OnPopupOpened(System.Collections.Hashtable hash, System.Action<string> callback = null)
    {
        if (hash.ContainsKey("ItemInfo"))
        {
            m_Iteminfo = (PlayerData.UserTreasureItem)hash["ItemInfo"];
            SetInfo();
        }

        if (hash.ContainsKey("ItemDescription"))
        {
            sp_txt_Description.text = (string)hash["ItemDescription"];
            // Only an "ItemDescription" entry triggers the sort-order call.
            RennoTro.BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
        }
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "Button_Close":
                RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, true);
                if (PopupCallback != null)
                    PopupCallback("No");
                break;
            // The sale is keyed by UID as well as item id, so one owned copy is sold, not every
            // item sharing the id.
            case "Button_Sell":
                RennoTro.MonoSingleton<PlayerDataMgr>.instance.SellTreasure(m_Iteminfo.UID, m_Iteminfo.ItemId, delegate (TangentFramework.HttpNetwork.Packet p, bool success)
                {
                    if (success)
                    {
                        // The count is fixed at 1 because exactly one treasure is sold per press.
                        RennoTro.MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BringCount_SpecificItem, 1, m_Iteminfo.ItemId);

                        // This popup stays open behind the notice. Answering the notice closes the
                        // notice first, then this sell popup.
                        RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageBasicPopup", RennoTro.UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50021)), delegate (string str)
                        {
                            RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, true);
                            RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, false);
                        });
                    }
                });
                break;
        }
    }

    private void SetInfo()
    {
        ItemInfo item = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(m_Iteminfo.ItemId);
        // The price is formatted with thousands separators: SalePrices 12345 gives "12,345", and 0
        // gives "0" because of the final 0 placeholder.
        sp_txt_Cost.text = string.Format("{0:#,##0}", item.SalePrices);
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler((int)item.Grade, sp_img_Frame, sp_txt_Name);
        // Any non-zero IsEvolve selects the evolve icon and name and shows the evolve mark.
        if (m_Iteminfo.IsEvolve != 0)
        {
            sp_img_Icon.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(item.EvloveIcon);
            sp_txt_Name.text = item.EvolveName;
            sp_obj_EvolveMark.SetActive(true);
        }
        else
        {
            sp_img_Icon.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(item.Icon);
            sp_txt_Name.text = item.Name;
            sp_obj_EvolveMark.SetActive(false);
        }
        sp_txt_Description.text = item.Description;
    }

    /// <summary>
    /// Ids 10300 and 10336 are shared with the extract popup; the other labels use sell-specific
    /// messages.
    /// </summary>
    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10300);
        sp_txt_ReallySellTitle.text = LocalizationMgr.GetMessage(10339);
        sp_txt_WarningInfo.text = LocalizationMgr.GetMessage(10337);
        sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(10306);
        sp_txt_Effect.text = LocalizationMgr.GetMessage(10336);
    }
}

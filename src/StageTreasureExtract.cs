/*
 * Popup stage that shows one treasure item and asks the player to confirm extracting it.
 * OnPopupOpened takes the item from the "ItemInfo" hash entry and fills in icon, frame colour,
 * name, description and a cost read from StageSetTreasure. An "ItemDescription" entry replaces the
 * description. Button_Extract sends a one-item list to PlayerDataMgr.Extract; on success it
 * reports quest progress and closes two popups. Button_Close closes this popup and answers "No" to
 * the caller.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class StageTreasureExtract : RennoTro.Stage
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
    /// Set only in OnPopupOpened. SetInfo and Button_Extract read it, so an opening without
    /// "ItemInfo" leaves the value from any earlier opening.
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
            // The sort order is set only in this branch, so an opening with "ItemInfo" alone
            // leaves the canvas order as it was.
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
            case "Button_Extract":
                List<PlayerData.UserItem> extractlist = new List<PlayerData.UserItem>();
                // The two-argument constructor takes only the item id and UID. The Number later
                // reported for quests is whatever that constructor sets.
                extractlist.Add(new PlayerData.UserItem(m_Iteminfo.ItemId,m_Iteminfo.UID));
                RennoTro.MonoSingleton<PlayerDataMgr>.instance.Extract(extractlist, delegate (TangentFramework.HttpNetwork.Packet p, bool success)
                {
                    // A failure does nothing: the popup stays open and no quest progress is
                    // recorded.
                    if (success)
                    {
                        // Every entry is reported, so this still holds if the list carries more
                        // than the one item added above.
                        for (int i = 0; i < extractlist.Count; i++)
                        {
                            RennoTro.MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BringCount_SpecificItem, extractlist[i].Number, extractlist[i].ItemId);
                        }
					
                        // The first call closes this popup and the second the popup beneath it.
                        // They differ only in the second argument, true then false.
                        RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, true);
                        RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, false);

                    }
                });
                break;
        }
    }

    private void SetInfo()
    {
        ItemInfo item = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(m_Iteminfo.ItemId);
        // The cost comes from StageSetTreasure, not the item table, so StageSetTreasure.instance
        // must exist when this popup opens.
        sp_txt_Cost.text = StageSetTreasure.instance.GetExtractItemNumber( m_Iteminfo.ItemId ).ToString();
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler((int)item.Grade, sp_img_Frame, sp_txt_Name);
        // Any non-zero IsEvolve counts as evolved; it switches icon and name to the evolve
        // variants and shows the mark.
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
        // This runs after the branch, and OnPopupOpened checks "ItemDescription" after calling
        // SetInfo, so that entry can still override the text.
        sp_txt_Description.text = item.Description;
    }

    /// <summary>
    /// Fixed labels are set once from init; the per-item fields are filled by SetInfo on each
    /// opening.
    /// </summary>
    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10300);
        sp_txt_ReallySellTitle.text = LocalizationMgr.GetMessage(10338);
        sp_txt_WarningInfo.text = LocalizationMgr.GetMessage(10339);
        sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(10340);
        sp_txt_Effect.text = LocalizationMgr.GetMessage(10336);
    }
}

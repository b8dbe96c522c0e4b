/*
 * Runs the extraction popup, where the player chooses how many of one item to extract.
 * OnPopupOpened stores the callback and takes the item from the "Item" hash key. SetInfo then
 * fills the icon, name and texts, and the amount starts at 1. The plus, minus, one and max buttons
 * change m_amountCount, and each change recomputes the yield through ResultExtractItemCount.
 * Extract sends the request to PlayerDataMgr; after a success notice it refreshes from the
 * remaining stock, or clears the inventory selection if none is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using RennoTro;
using static CustomNetwork;

public class StageItemExtract : Stage
{
    public Text sp_txt_NoticeTitle { get; set; }
    public Text sp_txt_AmountTitle { get; set; }
    public Text sp_txt_OneBtnTitle { get; set; }
    public Text sp_txt_MaxBtnTitle { get; set; }
    public Text sp_txt_ExtractTitle { get; set; }
    public Image sp_img_ItemIcon { get; set; }
    public Text sp_txt_ItemName { get; set; }
    public Text sp_txt_AmountDigit { get; set; }
    public Text sp_txt_ExtractDigit { get; set; }
    public Text sp_txt_Notice { get; set; }
    public Text sp_txt_Warning { get; set; }
    public Image sp_img_Frame { get; set; }
    public Image sp_img_CharIcon { get; set; }


    /// <summary>
    /// Item being extracted; it keeps the value from the last opening when the hash has no "Item"
    /// key.
    /// </summary>
    PlayerData.UserItem selectItem = null;
    /// <summary>
    /// Chosen number of source items, kept between 1 and selectItem.Number by the buttons.
    /// </summary>
    int m_amountCount = 0;
    /// <summary>
    /// Displayed yield; it keeps its last value when the item has no extract info.
    /// </summary>
    int m_extractAmountCount = 0;

    public override void init()
    {       
        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, System.Action<string> callback)
    {
        PopupCallback = callback;
        if (hash.ContainsKey("Item"))
        {
            selectItem = hash["Item"] as PlayerData.UserItem;
        }
        SetInfo();
        SelectExtractItemCount_OneOrAll(false);

        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    void LocalInit()
    {
        sp_txt_NoticeTitle.text = LocalizationMgr.GetMessage(10925);
        sp_txt_AmountTitle.text = LocalizationMgr.GetMessage(11303);
        sp_txt_OneBtnTitle.text = LocalizationMgr.GetMessage(11304);
        sp_txt_MaxBtnTitle.text = LocalizationMgr.GetMessage(10241);
        sp_txt_ExtractTitle.text = LocalizationMgr.GetMessage(10340);
    }

    void SetInfo()
    {
        if (selectItem == null)
            return;       

        ItemInfo selectIteminfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(selectItem.ItemId);

        // Ids from 150001 up to, but not including, 200001 use the CharIcon image and all others
        // use ItemIcon; only one of the two is visible.
        if (selectIteminfo.ItemId >= 150001 && selectIteminfo.ItemId < 200001)
        {
            sp_img_CharIcon.gameObject.SetActive(true);
            sp_img_ItemIcon.gameObject.SetActive(false);
            sp_img_CharIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(selectIteminfo.Icon);
        }
        else
        {
            sp_img_CharIcon.gameObject.SetActive(false);
            sp_img_ItemIcon.gameObject.SetActive(true);
            sp_img_ItemIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(selectIteminfo.Icon);
        }

        sp_txt_ItemName.text = selectIteminfo.Name;
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(selectIteminfo.Grade, sp_img_Frame, sp_txt_ItemName);
        sp_txt_Notice.text = LocalizationMgr.GetMessage(50011);
        sp_txt_Warning.text = LocalizationMgr.GetMessage(50012);
        
        ResultExtractItemCount(selectItem);
    }

    void SelectExtractItemCount(int number)
    {      

        // Rejects steps that leave the 1..Number range: at 1, minus would give 0 and is ignored,
        // and at Number, plus is ignored.
        if (m_amountCount + number < 1)
            return;
        if (m_amountCount + number > selectItem.Number)
            return;

        m_amountCount += number;
        sp_txt_AmountDigit.text = m_amountCount.ToString();

        ResultExtractItemCount(selectItem);
    }

    void SelectExtractItemCount_OneOrAll(bool bAll)
    {
        if (bAll)
        {
            m_amountCount = selectItem.Number;           
        }
        else
        {
            m_amountCount = 1;
        }
        
        sp_txt_AmountDigit.text = m_amountCount.ToString();

        ResultExtractItemCount(selectItem);
    }

    void ResultExtractItemCount(PlayerData.UserItem item)
    {
        ExtractInfo extractinfo = MonoSingleton<ExtractTableMgr>.instance.GetExtractInfo_SourceId(item.ItemId);
        if (extractinfo != null)
        {
            // The yield uses only the first entry of ListExtractNumber: 3 chosen items at 5 each
            // gives 15.
            m_extractAmountCount = m_amountCount * extractinfo.ListExtractNumber[0].Number;
            sp_txt_ExtractDigit.text = m_extractAmountCount.ToString();
        }
        else
        {
            sp_txt_ExtractDigit.text = m_extractAmountCount.ToString();
        }
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
         
            // Closing answers "No" to the opener, the same answer sent after a finished
            // extraction.
            case "Button_Close":
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                if (PopupCallback != null)
                    PopupCallback("No");
                break;
            case "Button_Minus":
                SelectExtractItemCount(-1);
                break;
            case "Button_Plus":
                SelectExtractItemCount(1);
                break;
            case "Button_One":
                SelectExtractItemCount_OneOrAll(false);
                break;
            case "Button_Max":
                SelectExtractItemCount_OneOrAll(true);
                break;
            case "Button_Extract":
                // The request carries a single entry with the chosen amount.
                List<PlayerData.UserItem> extractlist = new List<PlayerData.UserItem>();
                extractlist.Add(new PlayerData.UserItem(selectItem.ItemId, m_amountCount));
                MonoSingleton<PlayerDataMgr>.instance.Extract(extractlist, (p, success) =>
                    {
                        // On failure the callback does nothing and the popup stays as it was.
                        if (success)
                        {
                            for (int i = 0; i < extractlist.Count; i++)
                            {
                                // Reports one BringCount_SpecificItem event per extracted entry,
                                // with a count of 1 whatever the amount.
                                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(
                                    QuestTableMgr.PostconditionType.BringCount_SpecificItem,
                                    1, extractlist[i].ItemId, string.Empty, true);
                            }
                            // The notice shows m_extractAmountCount as it was computed before the
                            // request.
                            string extractNoticeText = LocalizationMgr.GetMessage(50062, m_extractAmountCount);
                            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash(new object[]{
                           "Type", "OneBtn",
                           "Text", extractNoticeText
                    }), (str) =>
                    {
                        // Re-reads the stock once the notice is closed; a null result means none
                        // of the item is left.
                        selectItem = MonoSingleton<PlayerData>.instance.GetUserMaterialInfo(selectItem.ItemId);

                        // Counts are zeroed so the yield in SetInfo is computed from 0 before the
                        // amount is set back to 1.
                        m_amountCount = 0;
                        m_extractAmountCount = 0;

                        if (selectItem == null)
                        {
                            StageItemInven.listSelectItem.Clear();
                        }
                        else
                        {
                            SetInfo();
                            SelectExtractItemCount_OneOrAll(false);
                        }

                        // Closes the current popup and answers "No" whether or not any items
                        // remain.
                        MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);

                        if (PopupCallback != null)
                            PopupCallback("No");
                    }, false);
                        }
                    });

                break;
        }
    }
}

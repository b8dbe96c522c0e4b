/*
 * Shows a treasure's detail popup. Opening it with an owned treasure fills the frame, icon, name,
 * equipped-effect text and acquisition text, decides whether the treasure can be equipped, and
 * fills the evolve list from the item table. DetailSet does the filling and ends with
 * SetTreasureScroll, which reuses pooled list rows. Each button passes the same treasure on: equip
 * goes through StageSetTreasure, while sell and extract open their own popups with the treasure
 * and the effect text shown here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RennoTro;
using static RennoTro.UTIL;
using static TangentFramework.HttpNetwork;
using UnityEngine;
using UnityEngine.UI;

public class StageTreasureDetail : Stage
{

    public Text sp_txt_Title { get; set; }
    public Text sp_txt_CollectionTitle { get; set; }
    public Text sp_txt_CollectionInfo { get; set; }
    public Text sp_txt_EvolvedFromeTitle { get; set; }
    public GameObject sp_obj_itemholder { get; set; }
    public Text sp_txt_EquipTitle { get; set; }
    public Text sp_txt_SellTitle { get; set; }
    public Text sp_txt_ExtractTitle { get; set; }
    public Image sp_img_Frame { get; set; }
    public Image sp_img_Icon { get; set; }
    public Text sp_txt_Name { get; set; }
    public Text sp_txt_EquippedEffectTitle { get; set; }
    public Text sp_txt_EquippedEffectInfo { get; set; }
    public GameObject sp_obj_EvolveFrom { get; set; }
    public Button sp_btn_Eqip { get; set; }
    public GameObject sp_obj_EvolveMark { get; set; }
    public Image sp_img_EvolveFrame { get; set; }
    public Image sp_img_EvolveIcon { get; set; }
    public GameObject sp_obj_EvolveMarkMini { get; set; }
    public GameObject sp_obj_ScrollContent { get; set; }

    /// <summary>
    /// Pool of list rows under sp_obj_itemholder. Rows are added as needed and hidden when not in
    /// use, never removed.
    /// </summary>
    private ListItemManager<ListItemTreasure> m_itemList = new ListItemManager<ListItemTreasure>();

    private PlayerData.UserTreasureItem m_Iteminfo;
    // Use this for initialization
    public override void init()
    {
        LocalInit();
    }


    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // Without an ItemInfo entry nothing is filled and the sort order is not set.
        if (hash.ContainsKey("ItemInfo"))
        {
            m_Iteminfo = (PlayerData.UserTreasureItem)hash["ItemInfo"];
            DetailSet();
            BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
        }
    }
    void SelectTreasure(GameObject select)
    {
        MonoSingleton<ListenerManager>.instance.SendDirectEvent("TreasureEquip");
    }
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "Button_Close":
                {
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                    if (PopupCallback != null)
                    {
                        PopupCallback("No");
                    }
                }
                break;
            case "sp_btn_Eqip":
                {
                    // Hides the three slot-change buttons before equipping. This path closes the
                    // popup without calling PopupCallback.
                    StageSetTreasure.instance.sp_obj_SlotChageBtn1.SetActive(false);
                    StageSetTreasure.instance.sp_obj_SlotChageBtn2.SetActive(false);
                    StageSetTreasure.instance.sp_obj_SlotChageBtn3.SetActive(false);
                    StageSetTreasure.instance.EquipTreasure(true);
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                }
                break;
            case "Button_Sell":
                {
                    // Passes the effect text as DetailSet formatted it, so the sell popup shows
                    // the same description. The result is ignored.
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageTreasureSell", Hash("ItemInfo", m_Iteminfo,"ItemDescription",sp_txt_EquippedEffectInfo.text), (result) =>
                    {

                    });
                }
                break;

            case "Button_Extract":
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageTreasureExtract", Hash("ItemInfo", m_Iteminfo, "ItemDescription", sp_txt_EquippedEffectInfo.text), (result) =>
                    {

                    });
                }
                break;
        }
    }

    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10300);//보물
        sp_txt_CollectionTitle.text = LocalizationMgr.GetMessage(10377);//획득
        sp_txt_EvolvedFromeTitle.text = LocalizationMgr.GetMessage(10378);//진화 재료
        sp_txt_EquipTitle.text = LocalizationMgr.GetMessage(10304);//장착
        sp_txt_EquippedEffectTitle.text = LocalizationMgr.GetMessage(10336);
        sp_txt_ExtractTitle.text = LocalizationMgr.GetMessage(10340);//발굴
        sp_txt_SellTitle.text = LocalizationMgr.GetMessage(10306);//판매
      
    }

    void DetailSet()
    {
        ItemInfo itemdata = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_Iteminfo.ItemId);
        List<ItemAbilityInfo> abilityInfos = itemdata.ListItemAbility;

        // Scrolls the content back to the top on every opening.
        sp_obj_ScrollContent.transform.localPosition = new Vector2(sp_obj_ScrollContent.transform.localPosition.x, 0);

        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemdata.Grade, sp_img_Frame,sp_txt_Name);

        sp_txt_EquippedEffectInfo.text = itemdata.Description;
        // Equip is disabled when the player already has this UID equipped, or when the item's
        // first ability takes effect just by being owned. With no abilities, only the equipped
        // check applies.
        if( MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList().Find(item => item.UID == m_Iteminfo.UID) != null
            || (abilityInfos.Count > 0
            && abilityInfos[0].Ability != null &&  abilityInfos[0].Ability.TriggerType == ItemTableMgr.Ability_TriggerType.EffectiveWhileHave))
        {
            sp_btn_Eqip.interactable = false;
        }
        else
        {
            sp_btn_Eqip.interactable = true;
        }

        // IsEvolve 0 shows the base form and puts its evolved icon in the small evolve frame. Any
        // other value shows the evolved name and icon and hides the evolve list and the
        // evolve-from block.
        if (m_Iteminfo.IsEvolve == 0)
        {
            sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemdata.Icon);
            sp_txt_Name.text = itemdata.Name;
            sp_obj_EvolveMark.SetActive(false);
            sp_obj_itemholder.gameObject.SetActive(true);

            sp_obj_EvolveFrom.SetActive(true);


            StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemdata.Grade, sp_img_EvolveFrame);
            sp_img_EvolveIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemdata.EvloveIcon);
        }
        else
        {
            sp_obj_EvolveMark.SetActive(true);
            sp_obj_itemholder.gameObject.SetActive(false);
            sp_obj_EvolveFrom.SetActive(false);
            sp_txt_Name.text = itemdata.EvolveName;
            sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemdata.EvloveIcon);
        }

        // The small evolve frame and mini mark appear exactly when the main evolve mark is hidden,
        // which means only for the base form.
        sp_img_EvolveFrame.gameObject.SetActive(!sp_obj_EvolveMark.activeSelf);
        sp_obj_EvolveMarkMini.SetActive(!sp_obj_EvolveMark.activeSelf);

        // Overwrites the description set above with the formatted equipped-effect text for this
        // treasure.
        StageSetTreasure.instance.SetEquippedEffect(StageLobby.SortStringTextSize.TreasureDetail, sp_txt_EquippedEffectInfo, m_Iteminfo.IsEvolve == 1, m_Iteminfo,null,35,false,false, "<color=#401F0AFF>");

        // Cleared first so no stale text remains when StageLobby is absent.
        sp_txt_CollectionInfo.text = string.Empty;
        if (StageLobby.instance != null)
        {
            sp_txt_CollectionInfo.text = StageLobby.instance.GetCollectMethod_Item_Handler(itemdata,"<color=#401F0AFF><size=24>▶</size></color>");
        }
        SetTreasureScroll();

    }

    void SetTreasureScroll()
    {
        List<ItemInfo> evolveList = MonoSingleton<ItemTableMgr>.instance.GetTreasureEvolvedListFromThis(m_Iteminfo.ItemId);

        // With 5 pooled rows and 2 entries, rows 0 and 1 are filled and shown and rows 2 to 4 are
        // hidden. With 7 entries, two new rows are added.
        for (int i = 0; i < evolveList.Count; ++i)
        {
            if (m_itemList.GetList().Count <= i)
            {
                m_itemList.Add(sp_obj_itemholder, "ListItemTreasure");
            }

            m_itemList.GetList()[i].gameObject.SetActive(true);
            m_itemList.GetList()[i].SetInven(ListItemTreasure.InvenTreaureType.None, null, evolveList[i], false);
        }

        for (int i = evolveList.Count; i < m_itemList.GetList().Count; ++i)
        {
            m_itemList.GetList()[i].gameObject.SetActive(false);
        }
    }
}

/*
 * Shows the result of a successful treasure evolution. The opener passes a
 * PlayerData.UserTreasureItem under "Type", and UISetting fills two matching name, frame and icon
 * slots from the item table. The equipped-effect text is then filled through StageSetTreasure.
 * Closing reports "No" to the opener.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using System;

public class StagePopupEvolveSuccess : Stage {

    /// <summary>
    /// Evolved treasure taken from the hash; both UISetting and the equipped-effect call read it.
    /// </summary>
    PlayerData.UserTreasureItem TreasureItemData;

    #region UI
    public Text sp_txt_TheTreasure { get; set; }
    public Text sp_txt_Name { get; set; }
    public Image sp_img_Frame { get; set; }
    public Image sp_img_Icon { get; set; }
    public Image sp_img_Frame2 { get; set; }
    public Image sp_img_Icon2 { get; set; }
    public Text sp_txt_Name2 { get; set; }
    public Text sp_txt_EquipEffect { get; set; }
    public Text sp_txt_TreasureInfo { get; set; }
    public Text sp_txt_BtnTitle { get; set; }
    public GameObject sp_obj_EvolveMark1 { get; set; }
    public GameObject sp_obj_EvolveMark2 { get; set; }
    #endregion

    public override void init()
    {
        sp_txt_TheTreasure.text = LocalizationMgr.GetMessage(10366);//종류 별로 획득 가능한 보물
        sp_txt_EquipEffect.text = LocalizationMgr.GetMessage(10336);//장착 효과
        sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(50033);
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "TreasrueEvolveSuccess");

        if (hash.ContainsKey("Type"))
        {
            TreasureItemData = (PlayerData.UserTreasureItem)hash["Type"];
            UISetting();
        }

        // Fills sp_txt_TreasureInfo with the equip effects of TreasureItemData through the
        // formatter shared by StageSetTreasure.
        StageSetTreasure.instance.SetEquippedEffect(StageLobby.SortStringTextSize.TreasureEvolve, sp_txt_TreasureInfo, true, TreasureItemData, null, 20, true, false, "<color=#401F0AFF>");
        
        BuildUI.Instance.SetCanvasSortOder(name);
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
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
                break;
        }
    }

    void UISetting()
    {
        ItemInfo ItemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureItemData.ItemId);
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(ItemData.Grade, sp_img_Frame, sp_txt_Name);

        // The localized name depends on IsEvolve as well as ItemId, so the evolved form can carry
        // its own name.
        string ItemName = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemName, TreasureItemData.ItemId, TreasureItemData.IsEvolve);

        // IsEvolve 0 hides both marks and uses the regular Icon, and any other value shows both
        // marks and uses EvloveIcon. Both slots always get the same sprite and name.
        if (TreasureItemData.IsEvolve == 0)
        {
            sp_obj_EvolveMark1.SetActive(false);
            sp_obj_EvolveMark2.SetActive(false);
            sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ItemData.Icon);
            sp_img_Icon2.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ItemData.Icon);
        }
        else
        {
            sp_obj_EvolveMark1.SetActive(true);
            sp_obj_EvolveMark2.SetActive(true);
            sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ItemData.EvloveIcon);
            sp_img_Icon2.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ItemData.EvloveIcon);
        }

        sp_txt_Name.text = ItemName;
        sp_txt_Name2.text = ItemName;
        // The second frame gets the same grade colouring as the first, applied after the name has
        // been set.
        StageLobby.instance.SetIcon_ItemIconColorSet_Handler(ItemData.Grade, sp_img_Frame2, sp_txt_Name2);
    }
}

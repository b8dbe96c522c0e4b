/*
 * Shows the evolution popup for the character selected in StageSetCharacter and sends the evolve
 * request. Each open runs RefreshInfo, which fills in the grade, name, material gauge, both costs
 * and the skill unlocked by evolving, and stores the coin and cash costs in fields. Both buttons
 * go to GetAbleEvolve, which checks materials, then the stored cost, then asks for confirmation
 * before calling EvolveCharacter. RefreshInfo must run before a button is handled, because the
 * cost checks read the fields it sets.
 */
using UnityEngine;
using RennoTro;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using static TangentFramework.HttpNetwork;


public class StageCharacterEvolution : Stage    {

    /// <summary>
    /// Position passed to the lobby's displayed-character parent after a successful evolution, once
    /// the character screen has refreshed.
    /// </summary>
    Vector3 CharacterPos = new Vector3(0f, 0.7f, 0.5f);

    public Text sp_txt_Title { get; set; }

    #region "MyCharacterInfo"

    public Image sp_img_GradeIcon { get; set; }
    public Text sp_txt_CharName { get; set; }
    public Image sp_img_BreakeLimitBar { get; set; }

    public Text sp_txt_SuccessTitle { get; set; }
    public Image sp_img_CharIcon { get; set; }
    public Image sp_img_itemCountGauge { get; set; }
    public Text sp_txt_itemCountDigit { get; set; }

    public Text sp_txt_Info { get; set; }
    public Image sp_img_Frame { get; set; }
    public Image sp_img_Icon { get; set; }
    public Text sp_txt_Name { get; set; }

    public Text sp_txt_charlevel { get; set; }
    public Text sp_txt_charexptxt { get; set; }
    #endregion
    public Button sp_btn_Common { get; set; }
    public Button sp_btn_Special { get; set; }

    public Text sp_txt_CommonBtnTitle { get; set; }
    public Text sp_txt_CoinCost { get; set; }

    public Text sp_txt_CommonInfo { get; set; }

    public Text sp_txt_SpecialBtnTitle { get; set; }
    public Text sp_txt_CashCost { get; set; }

    public Text sp_txt_SpecialInfo { get; set; }

    /// <summary>
    /// Costs cached by RefreshInfo for GetAbleEvolve: the coin cost comes from the entry with
    /// source id 1 in the coin requirement list, and the cash cost from the entry with source id 2
    /// in the cash list. Both are 0 until RefreshInfo runs.
    /// </summary>
    private int needCoinprice;
    private int needCashprice;

    /// <summary>
    /// The fixed localized labels are set once here; values for the character are filled in on each
    /// open.
    /// </summary>
    public override void init()
    {
        LocalInit();
    }

    /// <summary>
    /// The popup refreshes on every open, so costs and counts match the character selected at that
    /// moment; the hash and callback are not read.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        RefreshInfo();
        RennoTro.BuildUI.Instance.SetCanvasSortOder(transform.gameObject.name, false);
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
                RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup();
                // Closing reports "No" to the opener, but only if it supplied a callback.
                if (PopupCallback != null)
                    PopupCallback("No");
                break;

            case "sp_btn_Common":
                // The flag picks which cached cost is checked and is passed on to the material
                // check and to the evolve request: false for the common route, true for the
                // special route.
                GetAbleEvolve(false);

                break;
            case "sp_btn_Special":
                GetAbleEvolve(true);
                break;

        }
    }
    void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10239);

        sp_txt_SuccessTitle.text = LocalizationMgr.GetMessage(10228);
        sp_txt_Info.text = LocalizationMgr.GetMessage(10240);
        sp_txt_charexptxt.text = LocalizationMgr.GetMessage(10241);

        sp_txt_CommonBtnTitle.text = LocalizationMgr.GetMessage(10242);
        sp_txt_CommonInfo.text = LocalizationMgr.GetMessage(10244);
        sp_txt_SpecialBtnTitle.text = LocalizationMgr.GetMessage(10243);
        sp_txt_SpecialInfo.text = LocalizationMgr.GetMessage(10245);
    }
    void RefreshInfo()
    {
        int charIndex = StageSetCharacter.Instance.characterIndex;

        var itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(charIndex);
        var itemEvolveInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(charIndex).ListWhatNeedToEvolve_Coin;

        var charInfo = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(charIndex);

        sp_img_GradeIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(StageSetCharacter.Instance.IconGradeSpriteName[itemInfo.Grade]);
        sp_txt_CharName.text = itemInfo.Name;

        // The limit-break bar is always shown full.
        sp_img_BreakeLimitBar.fillAmount = 1;
        foreach (WhatNeedToEvolveInfo whatNeedToEvolveInfo in itemEvolveInfo)
        {
            // In the coin requirement list, source id 1 marks the coin cost and every other entry
            // is a material. If there are several materials, the icon, gauge and count show the
            // last one in the list.
            if (whatNeedToEvolveInfo.SourceItemId != 1)
            {
                sp_img_CharIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(whatNeedToEvolveInfo.SourceItemId).Icon);
                if (MonoSingleton<PlayerData>.instance.GetUserItem(whatNeedToEvolveInfo.SourceItemId) != null)
                {
                    // The gauge is owned over required, for example 3 owned of 10 gives 0.3 and "3
                    // / 10". Without the float cast, integer division would give 0. Unity clamps
                    // fillAmount to 0–1, so a surplus shows a full bar while the text still shows
                    // the real count.
                    sp_img_itemCountGauge.fillAmount = MonoSingleton<PlayerData>.instance.GetUserItem(whatNeedToEvolveInfo.SourceItemId).Number / (float)whatNeedToEvolveInfo.ItemValue;
                    sp_txt_itemCountDigit.text = MonoSingleton<PlayerData>.instance.GetUserItem(whatNeedToEvolveInfo.SourceItemId).Number + " / " + whatNeedToEvolveInfo.ItemValue;
                }
                else
                {
                    // When GetUserItem finds nothing for the material, the gauge and the text are
                    // set to zero here.
                    sp_img_itemCountGauge.fillAmount = 0;
                    sp_txt_itemCountDigit.text = " 0 / " + whatNeedToEvolveInfo.ItemValue;
                }
            }
            else
            {
                sp_txt_CoinCost.text = whatNeedToEvolveInfo.ItemValue.ToString();
                needCoinprice = whatNeedToEvolveInfo.ItemValue;
            }
        }

        // The cash cost is the ItemValue of the first cash entry with source id 2; the same lookup
        // is done once for the label and once for the field.
        sp_txt_CashCost.text = MonoSingleton<ItemTableMgr>.instance.GetItemData(charIndex).ListWhatNeedToEvolve_Cash.Find(items => items.SourceItemId == 2).ItemValue.ToString();
        needCashprice = MonoSingleton<ItemTableMgr>.instance.GetItemData(charIndex).ListWhatNeedToEvolve_Cash.Find(items => items.SourceItemId == 2).ItemValue;

        sp_txt_charlevel.text = charInfo.EnhanceLevel.ToString();


        // Finds the first ability that opens on evolution and raises a skill level. If none
        // matches, or its data is missing, the skill name and icon keep what they showed before.
        if (itemInfo.ListItemAbility != null)
            if (itemInfo.ListItemAbility.Find(items => items.OpenIfEvolved == 1
            && items.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.SkillLevel) != null)
            {
                AbilityInfo abilityInfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityData(itemInfo.ListItemAbility.Find(items => items.OpenIfEvolved == 1
                && items.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.SkillLevel).AbilityId);
                if (abilityInfo != null)
                {
                    sp_txt_Name.text = abilityInfo.Name;
                    sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(abilityInfo.Icon);
                }
            }
    }


    /// <summary>
    /// Checks run in a fixed order: materials, then currency, then confirmation. Each failing step
    /// opens a popup and stops, so only a player who has both the materials and the currency
    /// reaches the evolve request.
    /// </summary>
    void GetAbleEvolve(bool IsCashBtn)
    {
        var Info = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex);
        // The second argument is true for the coin route and false for the cash route.
        List<PlayerData.UserItem> NotEnoughEvolveItemList = MonoSingleton<PlayerData>.instance.GetNotEnoughEvolveItemList(Info, !IsCashBtn);

        if (NotEnoughEvolveItemList.Count > 0)
        {

            // Only the first short item is named, even when several are missing.
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup"
           , UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50044, MonoSingleton<ItemTableMgr>.instance.GetItemData(NotEnoughEvolveItemList[0].ItemId).Name)), str => { });
        }
        else
        {
            bool Enough = false;
            string shoptype = string.Empty;
            ItemTableMgr.ItemInfo_ItemType type;
            if (IsCashBtn)
            {
                // Compares against the cached cost; a balance equal to the cost counts as enough.
                if (needCashprice <= MonoSingleton<PlayerData>.instance.Cash)
                {
                    Enough = true;
                }
                type = ItemTableMgr.ItemInfo_ItemType.Cash;
                shoptype = "Diamond";
            }
            else
            {
                if (needCoinprice <= MonoSingleton<PlayerData>.instance.Coin)
                {
                    Enough = true;
                }
                type = ItemTableMgr.ItemInfo_ItemType.Coin;
                shoptype = "Gold";
            }
            if (!Enough)
            {
                // The item named in the message is looked up by the currency enum value plus one.
                // Choosing "Yes" closes every popup and opens the shop on the tab for the currency
                // that was checked.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup"
                    , UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData((int)(type) + 1).Name)), str =>
                    {
                        if (str == "Yes")
                        {
                            MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
                            MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", shoptype), str2 => { });
                        }
                    });
            }
            else
            {



                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup"
                    , UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50010)), str =>
                    {
                        if (str == "Yes")
                        {
                            // The request gets the player's item entry for the character, plus 1
                            // for the cash route or 0 for the coin route.
                            MonoSingleton<PlayerDataMgr>.instance.EvolveCharacter(MonoSingleton<PlayerData>.instance.GetUserItem(
                                     StageSetCharacter.Instance.characterIndex), IsCashBtn ? 1 : 0, (Packet p, bool success) =>
                                     {
                                         // The screen updates only when the request succeeds and
                                         // the item then reports IsEvolve == 1; on failure nothing
                                         // more is shown.
                                         if (success && MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex).IsEvolve == 1)
                                         {
                                             // Records one evolution for quest progress. It then
                                             // refreshes the character screen's buttons, info and
                                             // skill list, moves the lobby model and opens the
                                             // result popup, which reads the same selected
                                             // character.
                                             MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.EvolveCount_Characters, 1, StageSetCharacter.Instance.characterIndex);

                                             StageSetCharacter.Instance.SetButtonState(null, true);
                                             StageSetCharacter.Instance.SetCharacterInfo();
                                             StageSetCharacter.Instance.RefreshScrollItem_CharSkill();
                                             StageLobby.instance.setPosition_displayedCharacterParent_Handler(CharacterPos);
                                             MonoSingleton<StageMgr>.instance.OpenPopup("StageCharacterEvolutionResult", null, str2 => { });
                                         }
                                     });
                        }

                    });


            }
        }
    }
}

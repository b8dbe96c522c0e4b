/*
 * Shows the result of an evolution: the skill it unlocked and a message naming the evolved
 * character, both read from the character currently selected in StageSetCharacter. The fixed
 * labels are set once in init, and the skill and message on each open.
 */
using UnityEngine;
using RennoTro;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class StageCharacterEvolutionResult : Stage
{
    public Text sp_txt_SuccessInInfo { get; set; }

    public Text sp_txt_NewskillInfo { get; set; }
    public Text sp_txt_SkillName { get; set; }
    public Image sp_img_SkillIcon { get; set; }
    public Text sp_txt_Confirm { get; set; }
    public override void init()
    {
        LocalInit();
    }
    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        SettingUI();
        RennoTro.BuildUI.Instance.SetCanvasSortOder(transform.gameObject.name, false);
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "Button_Confirm":
                // CloseCurPopup is called twice in a row, the first time with both flags set; each
                // call closes whichever popup is current at that moment. "No" is then sent to the
                // opener's callback, if it gave one.
                RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, true);
                RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null)
                    PopupCallback("No");
                break;

        }
    }
    /// <summary>
    /// Uses the same skill lookup as the evolution popup.
    /// </summary>
    void SettingUI()
    {
        // The character is read from the current selection, not from the open hash, so this relies
        // on the selection still being the evolved character.
        int charIndex = StageSetCharacter.Instance.characterIndex;
        ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(charIndex);

        ItemAbilityInfo evolveSkill = itemInfo.ListItemAbility.Find(items => items.OpenIfEvolved == 1
           && items.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.SkillLevel);
        AbilityInfo abilityInfo = evolveSkill == null ? null : MonoSingleton<ItemTableMgr>.instance.GetAbilityData(evolveSkill.AbilityId);
        // When no ability matches or its data is missing, the skill name and icon keep whatever
        // they showed before.
        if (abilityInfo != null)
        {
            sp_txt_SkillName.text = abilityInfo.Name;
            sp_img_SkillIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(abilityInfo.Icon);
        }
        // Message 10247 is formatted with the character's name from the item table.
        sp_txt_NewskillInfo.text = LocalizationMgr.GetMessage(10247, itemInfo.Name); ;
    }


    void LocalInit()
    {
        sp_txt_SuccessInInfo.text = LocalizationMgr.GetMessage(10246);
        sp_txt_Confirm.text = LocalizationMgr.GetMessage(11210);
    }
}

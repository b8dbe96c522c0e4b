/*
 * Shows the popup that appears after a character's skill unlocks. OnPopupOpened stores the
 * callback and the "Level" string, then SettingUI looks up the current character through
 * StageSetCharacter. Among that character's SkillLevel abilities, it picks the one whose open
 * level equals the character's break-limit count. The popup shows that ability's icon and name,
 * plus an info line built from the character name and the level. Confirm closes the popup and
 * sends "No" to the stored callback.
 */
using UnityEngine;
using System.Collections;
using System; 
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;
using TangentFramework;
using RennoTro;
using System.Collections.Generic;

public class StagePopupUnlockSkill : Stage
{

    private PlayerData.UserCharacterItem Itemdata;

    /// <summary>
    /// Read from the "Level" entry as a string. It becomes the second argument of message 50050 and
    /// keeps an earlier value if the entry is missing.
    /// </summary>
    private string level;

    /* **********************************************************************************
     * SP : SetProperty
     * **********************************************************************************/
    #region SetProperty

    public Text sp_txt_Info { get; set; }

    public Text sp_txt_SuccessTitle { get; set; }

    public Text sp_txt_UnLock { get;  set; }

    public Image sp_img_SkillIcon { get; set; }

    public Text sp_txt_BtnTitle { get; set; }

    #endregion

    public override void init()
    {
        sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(11210);
        sp_txt_SuccessTitle.text = LocalizationMgr.GetMessage(10256);
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // Stored before the UI is filled, so Button_Confirm can report back through it.
        PopupCallback = callback;

        if (hash.Contains("Level") == true)
        {
            level = (string)hash["Level"];
        }

        SettingUI();

        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

	protected override void setVariable()
	{
	
	}
    public override void OnBtnClickEvent(GameObject go)
    {

        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_Confirm":
                {
                    MonoSingleton<StageMgr>
                        .instance
                        .CloseCurPopup(true, true);

                    if (PopupCallback != null)
                        PopupCallback("No");
                }
                break;
        }
    }

    #region Private Method

    private void SettingUI()
    {
        // All three lookups use the same characterIndex, so StageSetCharacter.Instance must
        // already point at the character whose skill unlocked.
        Itemdata = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex);

        ItemInfo data = MonoSingleton<ItemTableMgr>.instance.GetItemData(StageSetCharacter.Instance.characterIndex);

        List<PlayerData.UserItemSkill> iteminfo =
            Itemdata.CharacterSkillList;

        // Keeps only abilities whose enhance type is SkillLevel, so the match below looks at skill
        // unlocks alone.
        List<ItemAbilityInfo> abilitYInfoList = MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(StageSetCharacter.Instance.characterIndex)
            .FindAll(item => item.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.SkillLevel);
            

        string skillli = string.Empty;

        string skillk = string.Empty;

        ItemAbilityInfo value = abilitYInfoList.Find(item => item.OpenLevel == Itemdata.NumberBreakLimit);

        // List.Find returns the first SkillLevel ability whose OpenLevel equals NumberBreakLimit,
        // or null. For example, a break limit of 2 picks the entry with OpenLevel 2.
        ItemAbilityInfo hi = abilitYInfoList.Find(item => item.OpenLevel == Itemdata.NumberBreakLimit);

        if (hi != null)
        {
            AbilityInfo abilityData = MonoSingleton<ItemTableMgr>.instance.GetAbilityData(hi.AbilityId);

            Sprite icon = MonoSingleton<DataMgr>.instance.GetSprite(abilityData.Icon);

            // If the sprite lookup yields no sprite, the icon object is hidden instead of showing
            // an empty image.
            if (icon != null)
            {
                sp_img_SkillIcon.gameObject.SetActive(true);

                sp_img_SkillIcon.sprite = icon;
            }
            else
            {
                sp_img_SkillIcon.gameObject.SetActive(false);
            }

     
            skillk = abilityData.Name;

            // Set only when a matching ability was found. Otherwise this text is not touched here.
            sp_txt_UnLock.text =
                LocalizationMgr.GetMessage(50027, new object[] { skillk });
        }
        else
        {
            sp_img_SkillIcon.gameObject.SetActive(false);
        }

       
        // Always set, whether or not an ability matched: it uses the item table name for the
        // character and the level string from the hashtable.
        sp_txt_Info.text = 
            LocalizationMgr.GetMessage(50050, new object[] {data.Name , level}); 
    
     
       
    }
    #endregion

}

/*
 * Shows a lobby popup describing one character skill. OnPopupOpened reads the character id,
 * ability id and skill index from the caller's Hashtable, then resolves the item ability id from
 * the first two. SetInfoInit uses those ids to look the skill up in the item tables and fill in
 * the icon, name and description. The level shown is the player's enhance level for that skill, or
 * the table default when the player has no record. Closing refreshes the character view and skill
 * list in StageSetCharacter and answers the caller with "No".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using RennoTro;

/// <summary>
/// 로비 캐릭터 스킬창
/// </summary>
public class StageCharacterSkill : RennoTro.Stage
{
	public Text sp_txt_skillName { get; set; }
	public Image sp_img_skillIcon { get; set; }

	public Text sp_txt_SkillInfo { get; set; }

	private CharacterAbilityIDInfo AbilityIDinfo;
	private int SkillIndex;
	private bool Haveskill;

	private UnityEngine.GameObject SkillUpEffect;

	private UnityEngine.UI.Image[] padein_image;
	
	public override void init()
	{
		// Builds the skill-up effect once, when the stage is initialised, through the lobby's
		// shared effect handler, at a fixed offset with unit scale.
		SkillUpEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("CharSkillUPEffect"), 
			new Vector3(-0.5f, 17.0f, 0f), Vector3.one);
	}

	/// <summary>
	/// Identifies the skill being shown; ItemAbilityId is derived from the other two fields in
	/// OnPopupOpened rather than passed in.
	/// </summary>
	private struct CharacterAbilityIDInfo
	{
		public int CharId;
		public int AbilityId;
		public int ItemAbilityId;
	}

	void SetInfoInit()
	{
		PlayerData.UserItemSkill userskill = RennoTro.MonoSingleton<PlayerData>.instance.GetUserCharacterSkill(AbilityIDinfo.CharId, AbilityIDinfo.ItemAbilityId);
		AbilityInfo infoskill = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetAbilityData(AbilityIDinfo.AbilityId);
		List<WhatNeedToEnhanceInfo> needInfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(AbilityIDinfo.CharId).ListWhatNeedToEnhance;
		List<ItemAbilityValueInfo> levelinfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetCharacterSkill(AbilityIDinfo.CharId).SkillList[0].ItemAbilityData.ListItemAbilityEnhanceValue;
		ItemAbilityInfo itemabiltiyInfoList = 
			RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(AbilityIDinfo.CharId).Find(items => items.ItemAbilityId == AbilityIDinfo.ItemAbilityId);

		sp_img_skillIcon.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(infoskill.Icon);
		sp_txt_skillName.text = infoskill.Name;
		// A null user record means the player has no enhance data for this skill, so the table's
		// DefaultLevel is used instead.
		int SKillLevel = userskill == null ? itemabiltiyInfoList.DefaultLevel : userskill.EnhanceLevel;
		ItemAbilityInfo AbilityInfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetCharacterSkill(AbilityIDinfo.CharId).SkillList.Find(tempskill => tempskill.ItemAbilityData.ItemAbilityId == AbilityIDinfo.ItemAbilityId).ItemAbilityData;
		ItemAbilityValueInfo valueinfo = AbilityInfo.GetAbilityValueInfo(SKillLevel);
		ItemAbilityValueInfo nameinfo = AbilityInfo.GetAbilityValueInfo(SKillLevel + 1);
		int Color1 = 0;
		int Color2 = 0;
		// At the last level there is no entry for SKillLevel + 1, so the previous level's entry is
		// read in its place; e.g. with levels 1 to 5 and SKillLevel 5, level 4 is used.
		if (nameinfo == null)
		{
			nameinfo = AbilityInfo.GetAbilityValueInfo(SKillLevel - 1);
		}
		Color1 = valueinfo.Value1 == nameinfo.Value1 ? Color1 : valueinfo.Value1;
		Color2 = valueinfo.Value1 == nameinfo.Value1 ? Color2 : nameinfo.Value1;
		Color1 = valueinfo.Value2 == nameinfo.Value2 ? Color1 : valueinfo.Value2;
		Color2 = valueinfo.Value2 == nameinfo.Value2 ? Color2 : nameinfo.Value2;

		// The description is only rewritten while the lobby instance exists; otherwise the text
		// keeps what it showed before.
		if (StageLobby.instance != null)
		{
			sp_txt_SkillInfo.text = StageLobby.instance.SetDescription_Item_Handler(AbilityInfo, valueinfo.TriggerConditionValue1,
			valueinfo.TriggerConditionValue2, valueinfo.Value1, valueinfo.Value2, valueinfo.MinCoolTime, valueinfo.MaxCoolTime, valueinfo.UseAblePercent,
			valueinfo.AvailableNumber, valueinfo.EffectiveTime);
		}
	}

	public override void OnPopupOpened(Hashtable hash, System.Action<string> callback)
	{
		PopupCallback = callback;
		StageSetCharacter.Instance.BuyingLimitOnOff(false);
		// int.TryParse sets the field to 0 when parsing fails, so a bad value logs an error and
		// the lookups below run with id 0.
		if (int.TryParse(hash["CharId"].ToString(), out AbilityIDinfo.CharId))
		{

		}
		else
		{
			CLog.LogError(" StageCharacterSkill OnPopup Character Id Not Set");
		}

		if (int.TryParse(hash["AbilityId"].ToString(), out AbilityIDinfo.AbilityId))
		{

		}
		else
		{
			CLog.LogError(" StageCharacterSkill OnPopup Ability Id Not Set");
		}

		if (int.TryParse(hash["SkillIndex"].ToString(), out SkillIndex))
		{

		}
		else
		{
			CLog.LogError(" StageCharacterSkill OnPopup Character Id Not Set");
		}

		// The flag is optional; when the key is absent, Haveskill keeps its value from the
		// previous opening.
		if (hash.ContainsKey("LevelUpBtnActive"))
		{
			Haveskill = (bool)hash["LevelUpBtnActive"];
		}

		// Must run before SetInfoInit, which finds both the skill and the user record by this id.
		AbilityIDinfo.ItemAbilityId = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemAbilityId(AbilityIDinfo.CharId, AbilityIDinfo.AbilityId);
		SetInfoInit();
		RennoTro.BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);

		switch (go.name)
		{
			case "Button_Close":
				// The character view and skill scroll list are refreshed before the popup closes
				// and the caller is told "No".
				StageSetCharacter.Instance.OffCharacter(true, AbilityIDinfo.CharId);
				StageSetCharacter.Instance.RefreshScrollItem_CharSkill();
				RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(false, false);
				if (PopupCallback != null)
					PopupCallback("No");
				break;
		}
	}
}

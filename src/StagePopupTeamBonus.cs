/*
 * Lists up to four team bonuses that include the character StageSetCharacter currently points at,
 * and marks which ones the player has met. init gathers the numbered slot fields into parallel
 * lists, so index i in every list belongs to the same slot. Each opening rebuilds the slots
 * through SettingTeamBonus; closing only closes the popup and sends "No" to any callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class StagePopupTeamBonus : Stage
{
	/// <summary>
	/// These six lists are filled in slot order by init, so every list must hold the four slots in
	/// the same order.
	/// </summary>
	private List<GameObject> TeamActive = new List<GameObject>();

	private List<GameObject> TeamObj = new List<GameObject>();

	private List<Text> TeamName = new List<Text>();

	private List<Text> TeamSuvName = new List<Text>();

	private List<Text> TeamInfo = new List<Text>();

	private List<Text> TeamSuvInfo = new List<Text>();

	public Text sp_txt_Title { get; set; }

	public GameObject sp_obj_Team1 { get; set; }

	public GameObject sp_obj_Team2 { get; set; }

	public GameObject sp_obj_Team3 { get; set; }

	public GameObject sp_obj_Team4 { get; set; }

	public GameObject sp_obj_TeamActive1 { get; set; }

	public GameObject sp_obj_TeamActive2 { get; set; }

	public GameObject sp_obj_TeamActive3 { get; set; }

	public GameObject sp_obj_TeamActive4 { get; set; }

	public Text sp_txt_Name1 { get; set; }

	public Text sp_txt_Info1 { get; set; }

	public Text sp_txt_NameSuv1 { get; set; }

	public Text sp_txt_InfoSuv1 { get; set; }

	public Text sp_txt_Name2 { get; set; }

	public Text sp_txt_Info2 { get; set; }

	public Text sp_txt_NameSuv2 { get; set; }

	public Text sp_txt_InfoSuv2 { get; set; }

	public Text sp_txt_Name3 { get; set; }

	public Text sp_txt_Info3 { get; set; }

	public Text sp_txt_NameSuv3 { get; set; }

	public Text sp_txt_InfoSuv3 { get; set; }

	public Text sp_txt_Name4 { get; set; }

	public Text sp_txt_Info4 { get; set; }

	public Text sp_txt_NameSuv4 { get; set; }

	public Text sp_txt_InfoSuv4 { get; set; }

	public override void init()
	{
		TeamActive.Add(sp_obj_TeamActive1);
		TeamActive.Add(sp_obj_TeamActive2);
		TeamActive.Add(sp_obj_TeamActive3);
		TeamActive.Add(sp_obj_TeamActive4);
		TeamName.Add(sp_txt_Name1);
		TeamName.Add(sp_txt_Name2);
		TeamName.Add(sp_txt_Name3);
		TeamName.Add(sp_txt_Name4);
		TeamSuvName.Add(sp_txt_NameSuv1);
		TeamSuvName.Add(sp_txt_NameSuv2);
		TeamSuvName.Add(sp_txt_NameSuv3);
		TeamSuvName.Add(sp_txt_NameSuv4);
		TeamInfo.Add(sp_txt_Info1);
		TeamInfo.Add(sp_txt_Info2);
		TeamInfo.Add(sp_txt_Info3);
		TeamInfo.Add(sp_txt_Info4);
		TeamSuvInfo.Add(sp_txt_InfoSuv1);
		TeamSuvInfo.Add(sp_txt_InfoSuv2);
		TeamSuvInfo.Add(sp_txt_InfoSuv3);
		TeamSuvInfo.Add(sp_txt_InfoSuv4);
		TeamObj.Add(sp_obj_Team1);
		TeamObj.Add(sp_obj_Team2);
		TeamObj.Add(sp_obj_Team3);
		TeamObj.Add(sp_obj_Team4);
		sp_txt_Title.text = LocalizationMgr.GetMessage(10238);
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		SettingTeamBonus();
		// Raises this popup's canvas sort order after the slots are filled.
		BuildUI.Instance.SetCanvasSortOder(base.gameObject.name, false);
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
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
			if (PopupCallback != null)
			{
				PopupCallback("No");
			}
			break;
		}
	}

	private void SettingTeamBonus()
	{
		// Team effects that include the current character; each one is drawn into slot i, so more
		// than four would run past the slot lists.
		List<TeamEffectInfo> includedItemIdListByTargetItemId = MonoSingleton<TeamEffectTableMgr>.instance.GetIncludedItemIdListByTargetItemId(StageSetCharacter.Instance.characterIndex);
		int i = 0;
		while (i < includedItemIdListByTargetItemId.Count)
		{
			TeamName[i].text = includedItemIdListByTargetItemId[i].Name;
			TeamSuvName[i].text = includedItemIdListByTargetItemId[i].Name;
			string text = string.Empty;
			string text2 = string.Empty;
			// Starts true and becomes false once any member is either not owned or below the
			// configured enhance level, so the active mark needs every member to qualify.
			bool flag = true;
			for (int j = 0; j < includedItemIdListByTargetItemId[i].ItemIds.Length; j++)
			{
				string name = MonoSingleton<ItemTableMgr>.instance.GetItemData(includedItemIdListByTargetItemId[i].ItemIds[j]).Name;
				// The lambda captures i and j, but Find runs immediately, so it compares against
				// the current member id.
				PlayerData.UserCharacterItem userCharacterItem = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find((PlayerData.UserCharacterItem item) => item.ItemId == includedItemIdListByTargetItemId[i].ItemIds[j]);
				if (userCharacterItem == null)
				{
					flag = false;
				}
				else if (userCharacterItem.EnhanceLevel < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TeamEffectValidCharacterLevel"))
				{
					flag = false;
				}
				// The last member name is formatted without the 10235 wrapper; e.g. members A, B,
				// C give wrapped A, wrapped B, then plain C, and the description is appended after
				// all three.
				if (j + 1 == includedItemIdListByTargetItemId[i].ItemIds.Length)
				{
					// text and text2 are built side by side with messages 10236 and 10237, one for
					// each of the two text sets per slot.
					text += LocalizationMgr.GetMessage(10236, name);
					text2 += LocalizationMgr.GetMessage(10237, name);
				}
				else
				{
					text += LocalizationMgr.GetMessage(10235, LocalizationMgr.GetMessage(10236, name));
					text2 += LocalizationMgr.GetMessage(10235, LocalizationMgr.GetMessage(10237, name));
				}
			}
			TeamActive[i].SetActive(flag);
			TeamInfo[i].text = text + includedItemIdListByTargetItemId[i].Description;
			TeamSuvInfo[i].text = text2 + includedItemIdListByTargetItemId[i].Description;
			TeamObj[i].SetActive(true);
			i++;
		}
		// Hides slots left over from a shorter list, e.g. two effects leave slots 2 and 3 hidden.
		for (int k = includedItemIdListByTargetItemId.Count; k < TeamObj.Count; k++)
		{
			TeamObj[k].SetActive(false);
		}
	}
}

/*
 * Runs the treasure enhancement popup: the player picks a treasure, sees its current effect and
 * the effects one and two levels ahead with coin and cash prices, and pays to enhance it. Each
 * opening points the static selecttreasure delegate at IsSelectTreasure, and the chosen treasure
 * is held in TreasureItemData, which IsEnhanceCheck, SetTreasureInfo and CaptionInfoSet all read.
 * A paid request goes to PlayerDataMgr; on success EnhanceExecution plays the effect, reloads the
 * treasure and opens a result popup. That popup's reply either clears the slot at maximum level or
 * recomputes prices and captions for the next step. ClearUI returns the popup to its empty-slot
 * state, including whenever the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using System.Collections.Generic;
using RennoTro;
using TangentFramework;

/// <summary>
/// 유물 강화 팝업
/// </summary>
public class StageEnhanceTreasure : RennoTro.Stage {

	#region UI Field
	//메인 타이틀
	public Text sp_txt_Title { get; set; }

	//성공 캡션
	public Text sp_txt_IfSuccess { get; set; }
	public Text sp_txt_IfGRSuccess { get; set; }
	public Text sp_txt_CommonEffectTitle { get; set; }
	public Text sp_txt_SpecialEffectTitle { get; set; }
	public Text sp_txt_CommonLevel { get; set; }
	public Text sp_txt_SpecialLevel { get; set; }

	//강화 비용
	public Text sp_txt_CommonUpGrageTitle { get; set; }
	public Text sp_txt_CommonUpGrageCoinDigit { get; set; }
	public Text sp_txt_CommonUpGrageInfo { get; set; }
	public Text sp_txt_SpecialUpGrageTitle { get; set; }
	public Text sp_txt_SpecialUpGrageCoinDigit { get; set; }
	public Text sp_txt_SpecialUpGrageInfo { get; set; }

	//팝업 유물 정보
	public Image sp_img_FameIcon { get; set; }
	public Image sp_img_TreasureIcon { get; set; }
	public Text sp_txt_TreasureName { get; set; }
	public Text sp_txt_TreasureEffect { get; set; }

	//강화 버튼
	public Button sp_btn_CoinBtn { get; set; }
	public Button sp_btn_CashBtn { get; set; }

	/// <summary>
	/// Shown only for evolved treasures (IsEvolve not 0), together with the evolved icon and name.
	/// </summary>
	public GameObject sp_obj_EvolveMark { get; set; }

	public Text sp_txt_Level { get; set; }
	#endregion

	//유물 정보
	private PlayerData.UserTreasureItem TreasureItemData;
	//강화 정보
	private WhatNeedToEnhanceInfo m_EnhanceInfo;

	//유물 선택 delegate
	public delegate void SelectTreasure(ListItemTreasure treasure);
	/// <summary>
	/// Static, so it holds a single handler shared by all instances; OnPopupOpened repoints it at
	/// IsSelectTreasure on every opening.
	/// </summary>
	public static SelectTreasure selecttreasure;

	/// <summary>
	/// Switched to orthographic while the enhance effect plays and back to perspective afterwards
	/// or when the popup closes.
	/// </summary>
	private Camera m_CharacterCamera;
	//강화 이펙트
	private GameObject EnhanceEffect;
	/// <summary>
	/// Toggled off and then on in EnhanceExecution so its animation restarts on every enhancement.
	/// </summary>
	private GameObject WhiteOutEffect;

	public override void init()
	{
		m_CharacterCamera = GameObject.Find("CharacterCamera/Camera").GetComponent<Camera>();
		//강화 이펙트
		WhiteOutEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("WhilteOutEffect"),
			Vector3.zero, Vector3.one);

		// The delegate is static and += is used, so every init call adds another CaptionInfoSet
		// handler to it.
		m_GetEnhanceTreasureInfo +=	new GetEnhanceTreasureInfo(this.CaptionInfoSet);
		EnhanceEffect = Instantiate(RennoTro.MonoSingleton<RennoTro.ObjectMgr>.instance.GetObject
			(RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("TreasureEnhanceEffect"))
			, Vector3.zero, Quaternion.identity) as GameObject;
		// The effect is placed under a new empty parent whose local position is then zeroed, and
		// it stays hidden until an enhancement plays.
		Radical.SetParent(this.EnhanceEffect, new GameObject("TreasureEnhanceEffect"));
		EnhanceEffect.transform.parent.localPosition = new Vector3(0f, 0f, 0f);
		EnhanceEffect.SetActive(false);

		// ClearUI runs first so the empty-slot state is set, and the localised titles from
		// LocalInit are applied on top of it.
		ClearUI();
		LocalInit();
	}

	public override void OnPopupOpened(Hashtable hash, System.Action<string> callback)
	{
		selecttreasure = IsSelectTreasure;
		// OnDisable calls ClearUI, which nulls TreasureItemData, so a treasure is still selected
		// here only if the popup was not disabled since; when one is, prices and captions are
		// recomputed.
		if (TreasureItemData != null)
		{
			IsEnhanceCheck();
			SetTreasureInfo();
		}

		RennoTro.MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.StageOpen,
			1L, 0, "StageEnhanceTreasure", true);

		RennoTro.BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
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
				// Closing is ignored while PlayerData reports an animation running, which
				// EnhanceExecution keeps on for its full two waits.
				if (RennoTro.MonoSingleton<PlayerData>.instance.IsAnimationing() == false)
				{
					m_CharacterCamera.orthographic = false;
					RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseCurPopup(true, false);
					if (PopupCallback != null)
						PopupCallback("No");
				}
				break;
			case "sp_btn_CoinBtn":
				StartEnhanceTreasure(false);
				break;
			case "sp_btn_CashBtn":
				StartEnhanceTreasure(true);
				break;
			// Both the empty slot and the treasure frame open the treasure picker in enhance mode.
			case "Button_EmptySlot":
			case "sp_img_FameIcon":
				RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StagePopupSelectTreasure",
					Hash("Type", StagePopupSelectTreasure.TreasureType.Enhance), delegate (string str) { }, false);
				break;
		}
	}
	/// <summary>
	/// 유물 강화 실행
	/// </summary>
	/// <param name="IsCash"></param>
	private void StartEnhanceTreasure(bool IsCash)
	{
		//보유 코인
		long HvCoin = RennoTro.MonoSingleton<PlayerData>.instance.Coin;
		string MoneyType = string.Empty;
		//강화 가격
		long EnhancePrice = 0;
		ItemTableMgr.ItemInfo_ItemType moneytype = ItemTableMgr.ItemInfo_ItemType.Cash;
		// Cash compares CashPrices with the Cash balance and names the Diamond shop; coin compares
		// CoinPrices with Coin and names the Gold shop; the starting values above are overwritten
		// in both branches.
		if (IsCash)
		{
			HvCoin = RennoTro.MonoSingleton<PlayerData>.instance.Cash;
			moneytype = ItemTableMgr.ItemInfo_ItemType.Cash;
			MoneyType = "Diamond";
			EnhancePrice = m_EnhanceInfo.CashPrices;
		}
		else
		{
			HvCoin = RennoTro.MonoSingleton<PlayerData>.instance.Coin;
			moneytype = ItemTableMgr.ItemInfo_ItemType.Coin;
			MoneyType = "Gold";
			EnhancePrice = m_EnhanceInfo.CoinPrices;
		}
		//보유 코인이 강화 비용보다 작을때 상점으로 가는 팝업
		if (EnhancePrice > HvCoin)
		{
			// Too little currency: a two-button popup names the currency through the item whose id
			// is the currency enum value plus one, and no request is sent; "Yes" closes every
			// popup and opens the shop with that currency's type.
			RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageBasicPopup", RennoTro.UTIL.Hash("Type", "TwoBtn", "Text",
				LocalizationMgr.GetMessage(50025, RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData((int)(moneytype + 1)).Name)), delegate (string str)
			{
				if (str == "Yes")
				{
					RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CloseAllPopup(true);
					RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageShop", RennoTro.UTIL.Hash("Type", MoneyType), delegate (string str3) { }, false);
				}
			}, false);
			return;
		}

		//유물 강화 요청
		RennoTro.MonoSingleton<PlayerDataMgr>.instance.EnhanceTreasure(TreasureItemData.UID, (int)moneytype,
			(TangentFramework.HttpNetwork.Packet p, bool success) =>
			{
				// Only a successful reply is acted on: it is logged to analytics with the currency
				// and item id, and the packet, cast to UpgradeTreasure, drives the effect
				// coroutine; a failed reply changes nothing here.
				if (success)
				{
					string CategoryStr = string.Empty;
					if (moneytype == ItemTableMgr.ItemInfo_ItemType.Coin) CategoryStr = "Coin";
					else if (moneytype == ItemTableMgr.ItemInfo_ItemType.Cash) CategoryStr = "Cash";

					GAHelper.GALogEvent(GAHelper.GAEventCategory.Treasure, "Enhance", CategoryStr, TreasureItemData.ItemId);
					CustomNetwork.UpgradeTreasure enhnacetreasureData = p as CustomNetwork.UpgradeTreasure;
					StartCoroutine(EnhanceExecution(enhnacetreasureData));
				}
			});
	}

	/// <summary>
	/// locale init
	/// </summary>
	private void LocalInit()
	{
		sp_txt_Title.text = LocalizationMgr.GetMessage(10312);
		sp_txt_CommonUpGrageTitle.text = LocalizationMgr.GetMessage(10344);
		sp_txt_CommonUpGrageInfo.text = LocalizationMgr.GetMessage(10345);
		sp_txt_SpecialUpGrageTitle.text = LocalizationMgr.GetMessage(10346);
		sp_txt_SpecialUpGrageInfo.text = LocalizationMgr.GetMessage(10347);
		sp_txt_CommonEffectTitle.text = LocalizationMgr.GetMessage(10386);
		sp_txt_SpecialEffectTitle.text = LocalizationMgr.GetMessage(10387);
	}
	/// <summary>
	/// Returns early when the digit text is not bound, leaving TreasureItemData as it was;
	/// otherwise it restores the empty-slot texts, disables both buttons and drops the selected
	/// treasure.
	/// </summary>
	private void ClearUI()
	{
		if (sp_txt_CommonUpGrageCoinDigit == null)
			return;
		sp_txt_CommonUpGrageCoinDigit.text = "0";
		sp_txt_SpecialUpGrageCoinDigit.text = "0";

		sp_txt_IfSuccess.gameObject.SetActive(false);
		sp_txt_IfGRSuccess.gameObject.SetActive(false);
		sp_txt_CommonLevel.gameObject.SetActive(false);
		sp_txt_SpecialLevel.gameObject.SetActive(false);
		//기본 설정
		sp_txt_TreasureName.color = new Color32(253, 253, 253, 255);
		sp_txt_TreasureName.text = LocalizationMgr.GetMessage(10351);

		sp_txt_TreasureEffect.gameObject.SetActive(false);
		sp_img_FameIcon.gameObject.SetActive(false);

		sp_btn_CoinBtn.interactable = false;
		sp_btn_CashBtn.interactable = false;

		TreasureItemData = null;
	}
	/// <summary>
	/// 유물리스트 아이템 선택
	/// </summary>
	/// <param name="treasure"></param>
	public void IsSelectTreasure(ListItemTreasure treasure)
	{
		//유물 정보
		TreasureItemData = treasure.GetTreasureInfo();
		// The item's grade colours the frame and name before SetTreasureInfo and IsEnhanceCheck
		// fill in the rest; the name is then replaced by the normal or evolved one.
		ItemInfo iteminfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureItemData.ItemId);

		StageLobby.instance.SetIcon_ItemIconColorSet_Handler(iteminfo.Grade, sp_img_FameIcon, sp_txt_TreasureName);
		//정보 셋팅		
		SetTreasureInfo();
		//강화 조건 체크
		IsEnhanceCheck();
		//강화 유물 셋팅
		if (TreasureItemData.IsEvolve == 0)
		{
			sp_obj_EvolveMark.SetActive(false);
			sp_img_TreasureIcon.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(iteminfo.Icon);
			sp_txt_TreasureName.text = iteminfo.Name;
		}
		else
		{
			sp_obj_EvolveMark.SetActive(true);
			sp_img_TreasureIcon.sprite = RennoTro.MonoSingleton<RennoTro.DataMgr>.instance.GetSprite(iteminfo.EvloveIcon);
			sp_txt_TreasureName.text = iteminfo.EvolveName;
		}
		sp_img_FameIcon.gameObject.SetActive(true);

		sp_btn_CoinBtn.interactable = true;
		sp_btn_CashBtn.interactable = true;
	}

	/// <summary>
	/// 강화 조건 체크
	/// </summary>
	private void IsEnhanceCheck()
	{
		//유물 정보
		List<WhatNeedToEnhanceInfo> needInfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureItemData.ItemId).ListWhatNeedToEnhance;
		// The level is read from PlayerData's stored record by UID rather than from
		// TreasureItemData.
		PlayerData.UserTreasureItem userInfo = RennoTro.MonoSingleton<PlayerData>.instance.GetUserTreasureInfo(TreasureItemData.UID);

		// Takes the first Treasure-type row, in list order, whose EnhanceLevel is above the
		// current level; e.g. at level 3 with rows for levels 1 to 10 in order, the level-4 row
		// sets m_EnhanceInfo and both prices. With no such row, m_EnhanceInfo and the price texts
		// keep their earlier values.
		foreach (WhatNeedToEnhanceInfo needins in needInfo)
		{
			if (needins.EnhanceLevel > userInfo.EnhanceLevel && needins.ItemType == ItemTableMgr.ItemInfo_ItemType.Treasure)
			{
				m_EnhanceInfo = needins;
				sp_txt_CommonUpGrageCoinDigit.text = string.Format("{0:#,##0}", needins.CoinPrices);
				sp_txt_SpecialUpGrageCoinDigit.text = string.Format("{0:#,##0}", needins.CashPrices);
				break;
			}
		}

		// Shows the captions and level labels that ClearUI hid and re-enables both buttons.
		sp_txt_IfSuccess.gameObject.SetActive(true);
		sp_txt_IfGRSuccess.gameObject.SetActive(true);
		sp_txt_TreasureEffect.gameObject.SetActive(true);
		sp_txt_CommonLevel.gameObject.SetActive(true);
		sp_txt_SpecialLevel.gameObject.SetActive(true);

		sp_btn_CoinBtn.interactable = true;
		sp_btn_CashBtn.interactable = true;
	}
	/// <summary>
	/// 유물 정보 셋팅
	/// </summary>
	private void SetTreasureInfo()
	{
		sp_txt_TreasureEffect.text = string.Empty;
		sp_txt_IfSuccess.text = string.Empty;
		sp_txt_IfGRSuccess.text = string.Empty;

		// Level 0 shows no label; any other level shows as "+N".
		sp_txt_Level.text = TreasureItemData.EnhanceLevel == 0 ? string.Empty : "+" + TreasureItemData.EnhanceLevel.ToString();

		ItemInfo iteminfo = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureItemData.ItemId);

		List<ItemAbilityInfo> abilityinfo = iteminfo.ListItemAbility;

		// Both preview labels are clamped to the configured maximum; e.g. with a maximum of 10 and
		// level 9, both show +10.
		int maxlevel = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxTreasureEnhanceStep");
		{
			sp_txt_CommonLevel.text = "<color=#00f0ff>+" + (TreasureItemData.EnhanceLevel + 1 <= maxlevel ?
				TreasureItemData.EnhanceLevel + 1 : maxlevel).ToString() + "</color>";
			sp_txt_SpecialLevel.text = "<color=#00f0ff>+" + (TreasureItemData.EnhanceLevel + 2 <= maxlevel ?
				TreasureItemData.EnhanceLevel + 2 : maxlevel).ToString() + "</color>";
		}
		// Pluslevel 0, 1 and 2 render the effect at the current level and one and two levels
		// ahead, into the effect, success and great-success texts.
		CaptionInfoSet(0, abilityinfo, sp_txt_TreasureEffect, "<color=#ff9000>");
		CaptionInfoSet(1, abilityinfo, sp_txt_IfSuccess, "<color=#ff9000>");
		CaptionInfoSet(2, abilityinfo, sp_txt_IfGRSuccess, "<color=#ff9000>");

		// When the current effect caption comes back empty, a placeholder goes into the effect and
		// success texts, while the great-success text stays empty.
		if (sp_txt_TreasureEffect.text == string.Empty)
		{
			sp_txt_TreasureEffect.text = "정보없음";
			sp_txt_IfSuccess.text = "정보없음";
		}
	}
	/// <summary>
	/// Has the same signature as CaptionInfoSet, which init adds to the static
	/// m_GetEnhanceTreasureInfo.
	/// </summary>
	public delegate void GetEnhanceTreasureInfo(int Pluslevel, List<ItemAbilityInfo> infos, Text txt, string arrowColor = "<color=#003248>");
	public static GetEnhanceTreasureInfo m_GetEnhanceTreasureInfo;
	private void CaptionInfoSet(int Pluslevel, List<ItemAbilityInfo> infos, Text txt, string arrowColor = "<color=#003248>")
	{
		int tempLevel = TreasureItemData.EnhanceLevel;
		int MaxLevel = RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxTreasureEnhanceStep");
		// Temporarily raises the treasure's level by Pluslevel, clamped to the maximum: with a
		// maximum of 10, level 8 plus 2 becomes 10, and level 9 plus 2 adds only 1. The formatter
		// below reads the level from TreasureItemData, and the saved level is written back at the
		// end.
		TreasureItemData.EnhanceLevel += TreasureItemData.EnhanceLevel + Pluslevel <= MaxLevel ? Pluslevel : MaxLevel - TreasureItemData.EnhanceLevel;
		string[] caption = new string[1];
		int foundiformat = 0;
		// Uses the first ability whose caption format has a non-empty first '^' segment; if none
		// has one, index 0 is used together with the last format read.
		for (int i = 0; i < infos.Count; i++)
		{
			caption = RennoTro.MonoSingleton<ItemLocalizationTableMgr>.instance.GetStringFormat(ItemLocalizationTableMgr.TableName.AbilitySkillCaptionDescription,
				infos[i].ItemAbilityId, 0).Split('^');
			if (caption[0] != string.Empty)
			{
				foundiformat = i;
				break;
			}
		}
		caption = RennoTro.MonoSingleton<ItemLocalizationTableMgr>.instance.GetFormatsString(caption,
			TreasureItemData, null, infos[foundiformat].ItemAbilityId, 1);
		StageSetTreasure.instance.SetEquippedEffect(StageLobby.SortStringTextSize.TreasureEnhance, txt, TreasureItemData.IsEvolve == 1,
			   TreasureItemData, null, 20, false, false, arrowColor, caption);
		TreasureItemData.EnhanceLevel = tempLevel;
	}

	/// <summary>
	/// 유물 강화 이펙트
	/// </summary>
	/// <param name="upgrade">강화아이템</param>
	/// <returns></returns>
	IEnumerator EnhanceExecution(CustomNetwork.UpgradeTreasure upgrade)
	{
		//유물 연출 중 터치 막기
		RennoTro.MonoSingleton<PlayerData>.instance.ActiveAnimation(true);
		// Input stays blocked through both waits, about 2.3 seconds in all, which also keeps the
		// close button from acting.
		m_CharacterCamera.orthographic = true;
		//강화 사운드 출력-효과음
		RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.UI, "TreasureEnhance");
		sp_btn_CoinBtn.interactable = false;
		sp_btn_CashBtn.interactable = false;
		if (EnhanceEffect != null)
		{
			EnhanceEffect.SetActive(true);
			// Turning the white-out off before turning it on restarts it even when it is already
			// active.
			WhiteOutEffect.SetActive(false);
			WhiteOutEffect.SetActive(true);
		}
		yield return new WaitForSeconds(1.3f);

		if (EnhanceEffect != null)
		{
			EnhanceEffect.SetActive(false);
			m_CharacterCamera.orthographic = false;
		}
		//강화 결과
		string issuccess = string.Empty;
		// An isGreatSuccess of 1 selects the great-success result; any other value is shown as a
		// plain success.
		if (upgrade.isGreatSuccess == 1)
		{
			issuccess = "BigSucess";
		}
		else
		{
			issuccess = "Success";
		}

		// Reloaded from PlayerData by UID so the result popup, the max-level check and the next
		// price lookup see the new level.
		TreasureItemData = RennoTro.MonoSingleton<PlayerData>.instance.GetUserTreasureInfo(TreasureItemData.UID);
		RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.OpenPopup("StageEnhanceTreasureResult", Hash("Type", issuccess, "ItemInfo", TreasureItemData), delegate (string str)
		{
			if (str == "No")
			{
				// At or above the configured maximum the slot is cleared; below it, the next
				// step's prices and captions are computed.
				if (TreasureItemData.EnhanceLevel >= RennoTro.MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxTreasureEnhanceStep"))
				{ //maxcheck 강화 종료
					ClearUI();
				}
				else
				{ //maxcheck 강화 재시작
					IsEnhanceCheck();
					SetTreasureInfo();
				}
			}
		}, false);

		RennoTro.MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.EnhanceCount_Treasures, 1, TreasureItemData.ItemId, string.Empty, false);
		// The second quest counter advances only on a great success, on top of the general enhance
		// count.
		if (upgrade.isGreatSuccess == 1)
		{
			RennoTro.MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.CashEnhanceCount_Treasures, 1L, TreasureItemData.ItemId, string.Empty, false);
		}
		yield return new WaitForSeconds(1.0f);
		RennoTro.MonoSingleton<PlayerData>.instance.ActiveAnimation(false);
	}

	/// <summary>
	/// Disabling the popup resets it, so the next opening starts with no treasure selected.
	/// </summary>
	private void OnDisable()
	{
		ClearUI();
	}
}

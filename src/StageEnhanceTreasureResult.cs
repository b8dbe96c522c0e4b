/*
 * Shows the outcome of a treasure enhancement as a popup. OnPopupOpened reads the result kind and
 * the treasure from the hash. SetInfoInit then fills the icon, the name, the before and after
 * level labels and the ability texts, and SetSuccessInfo turns on the matching banner. The result
 * kind must be stored first, because SetInfoInit reads it to work out how many levels were gained.
 * Button_Close clears the panels, closes the popup and reports "No" to the caller's callback.
 */
using RennoTro;
using System;
using System.Collections;
using System.Collections.Generic;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class StageEnhanceTreasureResult : Stage
{
	/// <summary>
	/// SetInfoInit turns each member into the number of levels gained: Fail 0, Success 1, BigSucess
	/// 2.
	/// </summary>
	private enum EnhanceSuccessType
	{
		Fail,
		Success,
		BigSucess
	}

	private EnhanceSuccessType m_SuccessType;

	private PlayerData.UserTreasureItem TreasureItemData;

	public Image sp_img_Frame
	{
		get;
		set;
	}

	public Image sp_img_Icon
	{
		get;
		set;
	}

	public Text sp_txt_name
	{
		get;
		set;
	}

	public Text sp_txt_Title
	{
		get;
		set;
	}

	public GameObject sp_obj_Grate
	{
		get;
		set;
	}

	public GameObject sp_obj_Success
	{
		get;
		set;
	}

	public Text sp_txt_Default
	{
		get;
		set;
	}

	public Text sp_txt_DefaultInfo
	{
		get;
		set;
	}

	public Text sp_txt_Enhance
	{
		get;
		set;
	}

	public Text sp_txt_EnhanceInfo
	{
		get;
		set;
	}

	public GameObject sp_obj_EvolveMark
	{
		get;
		set;
	}

	public override void init()
	{
		LocalInit();
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		PopupCallback = callback;
		// The value is parsed only when it names a member, so a missing or unknown "Type" leaves
		// m_SuccessType as it was, which is Fail on a fresh instance.
		if (hash.ContainsKey("Type") && Utils.IsEnumParseName(typeof(EnhanceSuccessType), hash["Type"].ToString()))
		{
			m_SuccessType = (EnhanceSuccessType)Enum.Parse(typeof(EnhanceSuccessType), hash["Type"].ToString());
		}
		// Both display steps run only when the hash holds a treasure, and only after the type is
		// known, since SetInfoInit reads m_SuccessType.
		if (hash.ContainsKey("ItemInfo"))
		{
			TreasureItemData = (PlayerData.UserTreasureItem)hash["ItemInfo"];
			SetInfoInit();
			SetSuccessInfo(m_SuccessType);
		}
		BuildUI.Instance.SetCanvasSortOder(base.gameObject.name);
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
			Clear();
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
			if (PopupCallback != null)
			{
				PopupCallback("No");
			}
			break;
		}
	}

	private void LocalInit()
	{
		sp_txt_Title.text = LocalizationMgr.GetMessage(10354);
		sp_txt_DefaultInfo.text = string.Empty;
		sp_txt_EnhanceInfo.text = string.Empty;
	}

	private void SetInfoInit()
	{
		if (TreasureItemData != null)
		{
			ItemInfo itemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureItemData.ItemId);
			StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemData.Grade, sp_img_Frame, sp_txt_name);
			sp_txt_name.text = itemData.Name;
			// A zero IsEvolve keeps the plain icon and name, and any other value switches to the
			// evolved icon, the evolved name and the evolve mark.
			if (TreasureItemData.IsEvolve == 0)
			{
				sp_obj_EvolveMark.SetActive(false);
				sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.Icon);
				sp_txt_name.text = itemData.Name;
			}
			else
			{
				sp_obj_EvolveMark.SetActive(true);
				sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.EvloveIcon);
				sp_txt_name.text = itemData.EvolveName;
			}
			List<ItemAbilityInfo> itemAbilityData = MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(TreasureItemData.ItemId);
			// This is the number of levels gained, and the before column shows EnhanceLevel minus
			// it: EnhanceLevel 5 after Success shows 4 then 5, and after BigSucess shows 3 then 5.
			int num = 0;
			switch (m_SuccessType)
			{
			case EnhanceSuccessType.Fail:
				num = 0;
				break;
			case EnhanceSuccessType.Success:
				num = 1;
				SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "TreasureEnhanceSuccess");
				break;
			case EnhanceSuccessType.BigSucess:
				num = 2;
				SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "TreasrueEvolveSuccess");
				break;
			}
			sp_txt_Default.text = "<color=#00f0ff>" + LocalizationMgr.GetMessage(10318, TreasureItemData.EnhanceLevel - num) + "</color>";
			sp_txt_Enhance.text = "<color=#00f0ff>" + LocalizationMgr.GetMessage(10318, TreasureItemData.EnhanceLevel) + "</color>";
			// The before ability text is built with the same -num shift as its level label, and
			// the after text with a shift of 0.
			StageEnhanceTreasure.m_GetEnhanceTreasureInfo(-num, itemAbilityData, sp_txt_DefaultInfo, "<color=#003248>");
			StageEnhanceTreasure.m_GetEnhanceTreasureInfo(0, itemAbilityData, sp_txt_EnhanceInfo, "<color=#003248>");
		}
	}

	private void SetSuccessInfo(EnhanceSuccessType type)
	{
		// Both banners are hidden first so that only the one for the current type shows, and Fail
		// leaves both off.
		sp_obj_Grate.SetActive(false);
		sp_obj_Success.SetActive(false);
		switch (type)
		{
		case EnhanceSuccessType.BigSucess:
			sp_obj_Grate.SetActive(true);
			break;
		case EnhanceSuccessType.Success:
			sp_obj_Success.SetActive(true);
			break;
		case EnhanceSuccessType.Fail:
			break;
		}
	}

	private void Clear()
	{
		sp_obj_Grate.SetActive(false);
		sp_obj_Success.SetActive(false);
		sp_txt_DefaultInfo.text = string.Empty;
		sp_txt_EnhanceInfo.text = string.Empty;
	}
}

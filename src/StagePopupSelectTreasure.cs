/*
 * Shows the player's treasures in a selectable list so one can be picked for enhancing or
 * evolving, and hands the pick back to another screen. Opening reads the mode from the "Type" key,
 * filters the treasure list for that mode and fills pooled list items under sp_obj_Holder. Tapping
 * an item reaches IsSelectTreasure through the static selecttreasure delegate, which highlights
 * it, stores it in NowSelect and fills the detail panel. The select button passes NowSelect to the
 * Enhance or Evolve screen's delegate, and only then does Clear reset the panel and selection
 * before the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RennoTro;
using TangentFramework;
using UnityEngine;
using UnityEngine.UI;

public class StagePopupSelectTreasure : Stage
{
	public enum TreasureType
	{
		Enhance,
		Evolve
	}

	public delegate void SelectTreasure(ListItemTreasure treasure, bool tabEvolve);

	/// <summary>
	/// Static hook that list items call when tapped; init subscribes IsSelectTreasure to it with
	/// +=.
	/// </summary>
	public static SelectTreasure selecttreasure;

	/// <summary>
	/// Pool of list items that grows to the longest list shown and never shrinks; SetTreasure hides
	/// the surplus items instead of removing them.
	/// </summary>
	private ListItemManager<ListItemTreasure> m_InvenList = new ListItemManager<ListItemTreasure>();

	private TreasureType type;

	public Text sp_txt_SelectInfo { get; set; }

	public GameObject sp_obj_Holder { get; set; }

	public Image sp_img_Frame { get; set; }

	public Image sp_img_Icon { get; set; }

	public Text sp_txt_Name { get; set; }

	public Text sp_txt_EquippedEffectTitle { get; set; }

	public Text sp_txt_EquippedEffectInfo { get; set; }

	public Button sp_btn_SelectBtn { get; set; }

	public Text sp_txt_selectbtnTitle { get; set; }

	public GameObject sp_obj_EvolveMark { get; set; }

	/// <summary>
	/// Currently highlighted item; null means nothing is picked, and the select button stays
	/// non-interactable.
	/// </summary>
	private ListItemTreasure NowSelect { get; set; }

	public override void init()
	{
		selecttreasure += IsSelectTreasure;
		LocalInit();
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		// Only a "Type" value matching a TreasureType name switches the mode and refreshes the
		// list; otherwise type keeps its earlier value and the existing items stay as they were,
		// though the info text is still set.
		if (hash.ContainsKey("Type") && Utils.IsEnumParseName(typeof(TreasureType), hash["Type"].ToString()))
		{
			type = (TreasureType)(int)Enum.Parse(typeof(TreasureType), hash["Type"].ToString());
			SetTreasure();
			BuildUI.Instance.SetCanvasSortOder(base.gameObject.name, false);
		}
		SetTextWhenPopupOpened();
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
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
			if (PopupCallback != null)
			{
				PopupCallback("No");
			}
			break;
		case "sp_btn_SelectBtn":
			// Enhance sends only the item, while Evolve also passes true as its second argument.
			if (type == TreasureType.Enhance)
			{
				if (StageEnhanceTreasure.selecttreasure != null)
				{
					StageEnhanceTreasure.selecttreasure(NowSelect);
				}
			}
			else if (StageEvolveTreasure.selecttreasure != null)
			{
				StageEvolveTreasure.selecttreasure(NowSelect, true);
			}
			// Clear runs after the delegate call so the receiver still gets the selected item
			// rather than null.
			Clear();
			MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
			break;
		}
	}

	private void LocalInit()
	{
		sp_txt_selectbtnTitle.text = LocalizationMgr.GetMessage(10248);
		sp_txt_EquippedEffectTitle.text = LocalizationMgr.GetMessage(10336);
		Clear();
	}

	private void SetTextWhenPopupOpened()
	{
		if (type == TreasureType.Enhance)
		{
			sp_txt_SelectInfo.text = LocalizationMgr.GetMessage(10352);
		}
		else
		{
			sp_txt_SelectInfo.text = LocalizationMgr.GetMessage(10381);
		}
	}

	private void Clear()
	{
		// The whole reset depends on sp_img_Frame being present; without it NowSelect is also left
		// untouched.
		if (!(sp_img_Frame == null))
		{
			sp_img_Frame.gameObject.SetActive(false);
			sp_txt_EquippedEffectInfo.gameObject.SetActive(false);
			sp_txt_EquippedEffectTitle.gameObject.SetActive(false);
			sp_btn_SelectBtn.interactable = false;
			if (NowSelect != null)
			{
				NowSelect.IsSelect(false);
				NowSelect = null;
			}
		}
	}

	private void SetTreasure()
	{
		List<PlayerData.UserTreasureItem> list = MonoSingleton<PlayerData>.instance.GetUserTreasureList();
		if (type == TreasureType.Enhance)
		{
			// Keeps treasures below the configured max step, e.g. with a max of 10 a level 9 item
			// is listed and a level 10 item is not.
			list = list.FindAll((PlayerData.UserTreasureItem items) => items.EnhanceLevel < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxTreasureEnhanceStep"));
		}
		else
		{
			// Evolve mode lists only treasures whose IsEvolve is 0.
			list = list.FindAll((PlayerData.UserTreasureItem items) => items.IsEvolve == 0);
		}
		for (int i = 0; i < list.Count; i++)
		{
			// Creates a new item only when the pool is too short, e.g. pool 3 and list 5 adds two;
			// pool 5 and list 3 hides the last two in the loop below.
			if (m_InvenList.GetList().Count <= i)
			{
				m_InvenList.Add(sp_obj_Holder, "ListItemTreasure");
			}
			m_InvenList.GetList()[i].gameObject.SetActive(true);
			m_InvenList.GetList()[i].SetInven(ListItemTreasure.InvenTreaureType.SelectPopUp, list[i]);
		}
		for (int j = list.Count; j < m_InvenList.GetList().Count; j++)
		{
			m_InvenList.GetList()[j].gameObject.SetActive(false);
		}
	}

	public void IsSelectTreasure(ListItemTreasure treasure, bool tabEvolve)
	{
		// On the first pick there is nothing to unhighlight; later picks clear the previous
		// highlight first, so tapping the same item again leaves it selected.
		if (NowSelect == null)
		{
			NowSelect = treasure;
		}
		else
		{
			NowSelect.IsSelect(IsSelect: false);
		}
		treasure.IsSelect(IsSelect: true);
		NowSelect = treasure;
		ItemInfo itemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(NowSelect.GetTreasureInfo().ItemId);
		StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemData.Grade, sp_img_Frame, sp_txt_Name);
		sp_txt_EquippedEffectInfo.text = itemData.Description;
		sp_img_Frame.gameObject.SetActive(true);
		sp_txt_EquippedEffectInfo.gameObject.SetActive(true);
		sp_txt_EquippedEffectTitle.gameObject.SetActive(true);
		sp_btn_SelectBtn.interactable = true;
		// Overwrites the Description written into sp_txt_EquippedEffectInfo above with the
		// formatted effect text.
		StageSetTreasure.instance.SetEquippedEffect(StageLobby.SortStringTextSize.TreasureSelect, sp_txt_EquippedEffectInfo, NowSelect.GetTreasureInfo().IsEvolve == 1, NowSelect.GetTreasureInfo(), null, 35, false, false, "<color=#401F0AFF>");
		// IsEvolve 0 shows the base icon and name with the evolve mark hidden; any other value
		// shows the evolved icon, name and mark.
		if (NowSelect.GetTreasureInfo().IsEvolve == 0)
		{
			sp_obj_EvolveMark.SetActive(false);
			sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.Icon);
			sp_txt_Name.text = itemData.Name;
		}
		else
		{
			sp_obj_EvolveMark.SetActive(true);
			sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.EvloveIcon);
			sp_txt_Name.text = itemData.EvolveName;
		}
	}

	private void OnDisable()
	{
		// Clearing on disable means the next opening starts with no selection and a disabled
		// select button.
		Clear();
	}
}

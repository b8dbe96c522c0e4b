/*
 * A reusable inventory cell for treasures. SetInven stores a display mode and the player's
 * treasure record, plus the table entry and evolve flag in book mode, then calls InvenRefresh to
 * hide the expand and empty overlays and draw the view for that mode. A click branches on the
 * mode: book mode opens a detail popup, and select-popup mode hands the cell to the
 * StagePopupSelectTreasure callback. Other modes first register the cell with StageSetTreasure,
 * then toggle multi-extract selection, equip into the selected slot, or open a detail popup.
 * ExtractTreasure keeps StageSetTreasure's extract list, running item count and count text in
 * step.
 */
using RennoTro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListItemTreasure : ListItem
{
	public enum InvenTreaureType
	{
		None,
		Empty,
		Active,
		ExpandBtn,
		SelectPopUp,
		Treasure_Book
	}

	/// <summary>
	/// Starts as Empty, so a cell refreshed before SetInven shows the empty-slot overlay.
	/// </summary>
	private InvenTreaureType InvenType = InvenTreaureType.Empty;

	/// <summary>
	/// Null for an unowned book entry and after InvenClear.
	/// </summary>
	private PlayerData.UserTreasureItem TreasureInfo;

	/// <summary>
	/// Read only in book mode, where it supplies the icon when TreasureInfo is null.
	/// </summary>
	private ItemInfo TreasureItemInfo;

	/// <summary>
	/// Book mode uses this flag to pick the icon and passes it to the detail popup; the other modes
	/// read TreasureInfo.IsEvolve instead.
	/// </summary>
	private bool IsEvolove;

	public GameObject sp_obj_EvolveMark
	{
		get;
		set;
	}

	public GameObject sp_obj_PassiveMark
	{
		get;
		set;
	}

	public GameObject sp_obj_EquipMark
	{
		get;
		set;
	}

	public GameObject sp_obj_InvenExpand
	{
		get;
		set;
	}

	public GameObject sp_obj_SeletMark
	{
		get;
		set;
	}

	public GameObject sp_obj_ExtractCheck
	{
		get;
		set;
	}

	public GameObject sp_obj_NotHave
	{
		get;
		set;
	}

	public GameObject sp_obj_EmptyInven
	{
		get;
		set;
	}

	public Image sp_img_InvenSellFrame
	{
		get;
		set;
	}

	public Image sp_img_TreasureIcon
	{
		get;
		set;
	}

	public Text sp_txt_TreasureCount
	{
		get;
		set;
	}

	public Button sp_btn_InvenExpand
	{
		get;
		set;
	}

	public override void init()
	{
	}

	public override void OnListItemActivated()
	{
		// The selection mark is cleared on every activation, so activation never leaves a cell
		// marked as selected.
		IsSelect(false);
		InvenRefresh();
	}

	public void SetExpandEnable(bool isOn)
	{
		sp_btn_InvenExpand.interactable = isOn;
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		// Dispatch goes by the clicked object's name, so these strings must match the scene object
		// names exactly.
		switch (go.name)
		{
		case "sp_btn_InvenExpand":
			MonoSingleton<StageMgr>.instance.OpenPopup("StageTreasureExtendInven", null, delegate
			{
			});
			break;
		case "sp_obj_ActiveInven":
			if (InvenType == InvenTreaureType.None)
			{
				break;
			}
			if (InvenType == InvenTreaureType.Treasure_Book)
			{
				MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupTreasureBookDetail", Hash("UserItemInfo", TreasureInfo, "ItemInfo", TreasureItemInfo, "IsEvolve", IsEvolove), delegate
				{
				});
			}
			else if (InvenType != InvenTreaureType.SelectPopUp)
			{
				// The cell is registered before any branch, so StageSetTreasure knows of it even
				// when the click ends in a popup or a refusal.
				StageSetTreasure.instance.SelectTreasureSet(this);
				// While the multi-extract panel is shown, a click toggles this cell in the extract
				// list instead of equipping, and the selection mark is hidden.
				if (StageSetTreasure.instance.sp_obj_MultiExtact.activeSelf)
				{
					sp_obj_SeletMark.SetActive(false);
					ExtractTreasure();
				}
				else if (StageSetTreasure.instance.SelectSlotTreasure > -1)
				{
					// A slot is selected (index above -1). Passive treasures and ones already
					// equipped get a one-button message instead; otherwise the treasure is
					// equipped into that slot. These checks read the marks set by TreasureInfoSet.
					if (sp_obj_PassiveMark.activeSelf)
					{
						MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50081)), delegate
						{
						});
					}
					else if (sp_obj_EquipMark.activeSelf)
					{
						MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50022)), delegate
						{
						});
					}
					else
					{
						StageSetTreasure.instance.EquipSlot(StageSetTreasure.instance.SelectSlotTreasure);
					}
				}
				else
				{
					// With no slot selected, the click only opens the detail popup.
					MonoSingleton<StageMgr>.instance.OpenPopup("StageTreasureDetail", Hash("ItemInfo", TreasureInfo), delegate
					{
					});
				}
			}
			else if (StagePopupSelectTreasure.selecttreasure != null)
			{
				// In select-popup mode the cell goes to the registered callback with false.
				// Nothing happens when no callback is set.
				StagePopupSelectTreasure.selecttreasure(this, false);
			}
			break;
		}
	}

	public void ExtractTreasure()
	{
		// The check overlay marks the selected state. Unchecking removes this cell and
		// re-initialises the panel with the last remaining cell's treasure. For example, with the
		// list [A, B], unchecking B shows A's treasure. When the list empties, the count is set to
		// 0 rather than reduced, and null is passed.
		if (sp_obj_ExtractCheck.activeSelf)
		{
			sp_obj_ExtractCheck.SetActive(false);
			StageSetTreasure.instance.m_ExtractTreasure.Remove(this);
			ListItemTreasure listItemTreasure = null;
			if (StageSetTreasure.instance.m_ExtractTreasure.Count == 0)
			{
				listItemTreasure = null;
				StageSetTreasure.instance.m_MultiExtractItemNumber = 0;
			}
			else
			{
				listItemTreasure = StageSetTreasure.instance.m_ExtractTreasure[StageSetTreasure.instance.m_ExtractTreasure.Count - 1];
				StageSetTreasure.instance.m_MultiExtractItemNumber -= StageSetTreasure.instance.GetExtractItemNumber(TreasureInfo.ItemId);
			}
			if (listItemTreasure != null)
			{
				StageSetTreasure.instance.MultiTreasureInit(listItemTreasure.TreasureInfo);
			}
			else
			{
				StageSetTreasure.instance.MultiTreasureInit(null);
			}
		}
		else if (StageSetTreasure.instance.m_ExtractTreasure.Count < (float)MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExtractTreasureMultiSelectNumber"))
		{
			// Checking is allowed only while the list holds fewer cells than
			// MaxExtractTreasureMultiSelectNumber. With a limit of 5, the sixth check shows a
			// message instead.
			StageSetTreasure.instance.m_ExtractTreasure.Add(this);
			sp_obj_ExtractCheck.SetActive(true);
			StageSetTreasure.instance.m_MultiExtractItemNumber += StageSetTreasure.instance.GetExtractItemNumber(TreasureInfo.ItemId);
			StageSetTreasure.instance.MultiTreasureInit(TreasureInfo);
		}
		else
		{
			MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50023)), delegate
			{
			});
		}
		// The count text is refreshed on every path, including the refused one.
		StageSetTreasure.instance.sp_txt_MultiSelectedInfo.text = LocalizationMgr.GetMessage(10342, StageSetTreasure.instance.m_ExtractTreasure.Count);
	}

	public void SetInven(InvenTreaureType inventype, PlayerData.UserTreasureItem item = null, ItemInfo info = null, bool isEvolove = false)
	{
		InvenType = inventype;
		IsEvolove = isEvolove;
		// In book mode both item and info are overwritten, even with null, so an unowned entry
		// clears TreasureInfo. Other modes keep the previous record when item is null.
		if (inventype == InvenTreaureType.Treasure_Book)
		{
			TreasureInfo = item;
			TreasureItemInfo = info;
		}
		else if (item != null)
		{
			TreasureInfo = item;
		}
		InvenRefresh();
	}

	private void TreasureBookInit()
	{
		ItemInfo itemInfo;
		if (TreasureInfo == null)
		{
			// An unowned entry takes its icon from the table entry. The sprite set here is
			// replaced below on both branches.
			itemInfo = TreasureItemInfo;
			sp_obj_NotHave.SetActive(true);
			sp_img_TreasureIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.Icon);
		}
		else
		{
			sp_obj_NotHave.SetActive(false);
			// An owned entry looks up its table data by ItemId and ignores TreasureItemInfo.
			itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureInfo.ItemId);
		}
		if (!IsEvolove)
		{
			sp_obj_EvolveMark.SetActive(false);
			sp_img_TreasureIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.Icon);
		}
		else
		{
			sp_obj_EvolveMark.SetActive(true);
			sp_img_TreasureIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemInfo.EvloveIcon);
		}
		StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemInfo.Grade, sp_img_InvenSellFrame);
	}

	public void InvenRefresh()
	{
		// Nothing is drawn while sp_obj_InvenExpand is unassigned.
		if (!(sp_obj_InvenExpand == null))
		{
			// Both overlays are hidden first, so switching modes leaves none behind. Only Empty
			// and ExpandBtn turn one back on, and None mode draws nothing.
			sp_obj_InvenExpand.SetActive(false);
			sp_obj_EmptyInven.SetActive(false);
			switch (InvenType)
			{
			case InvenTreaureType.Empty:
				sp_obj_EmptyInven.SetActive(true);
				break;
			case InvenTreaureType.Active:
			// Both modes draw the same view, and both need TreasureInfo to be non-null.
			case InvenTreaureType.SelectPopUp:
				TreasureInfoSet();
				break;
			case InvenTreaureType.ExpandBtn:
				sp_obj_InvenExpand.SetActive(true);
				break;
			case InvenTreaureType.Treasure_Book:
				TreasureBookInit();
				break;
			}
		}
	}

	public void IsSelect(bool IsSelect)
	{
		sp_obj_SeletMark.SetActive(IsSelect);
	}

	private void TreasureInfoSet()
	{
		// The marks are reset first, because the same cell may earlier have drawn a different
		// treasure.
		sp_obj_PassiveMark.SetActive(false);
		sp_obj_EquipMark.SetActive(false);
		sp_obj_EvolveMark.SetActive(false);
		ItemInfo itemData = MonoSingleton<ItemTableMgr>.instance.GetItemData(TreasureInfo.ItemId);
		List<ItemAbilityInfo> listItemAbility = itemData.ListItemAbility;
		StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemData.Grade, sp_img_InvenSellFrame);
		if (TreasureInfo.EnhanceLevel != 0)
		{
			// A nonzero enhance level is shown as a localized prefix followed by the number; level
			// 0 hides the text.
			sp_txt_TreasureCount.text = LocalizationMgr.GetMessage(10225) + TreasureInfo.EnhanceLevel.ToString();
			sp_txt_TreasureCount.gameObject.SetActive(true);
		}
		else
		{
			sp_txt_TreasureCount.gameObject.SetActive(false);
		}
		// The passive check comes first, so a passive treasure never shows the equip mark even
		// when equipped. The click handler relies on this order.
		if (listItemAbility.Count > 0 && listItemAbility[0].Ability != null && listItemAbility[0].Ability.TriggerType == ItemTableMgr.Ability_TriggerType.EffectiveWhileHave)
		{
			sp_obj_PassiveMark.SetActive(true);
		}
		else if (MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList().Find((PlayerData.UserTreasureItem item) => item.UID == TreasureInfo.UID) != null)
		{
			sp_obj_EquipMark.SetActive(true);
		}
		// The flag is an integer, and only the value 1 selects the evolved icon.
		if (TreasureInfo.IsEvolve == 1)
		{
			sp_obj_EvolveMark.SetActive(true);
			sp_img_TreasureIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.EvloveIcon);
		}
		else
		{
			sp_obj_EvolveMark.SetActive(false);
			sp_img_TreasureIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(itemData.Icon);
		}
	}

	public void InvenClear()
	{
		// Only the record and the mode are reset. TreasureItemInfo and IsEvolove keep their old
		// values until the next SetInven.
		base.gameObject.SetActive(false);
		TreasureInfo = null;
		InvenType = InvenTreaureType.Empty;
	}

	public PlayerData.UserTreasureItem GetTreasureInfo()
	{
		return TreasureInfo;
	}
}

/*
 * Renders one inventory grid cell and handles taps and long presses on it. SyncItemData stores the
 * item plus select and activate callbacks, and a tap calls both. SelectItem highlights the cell
 * with either the multi-select or the single-select frame, depending on
 * StageItemInven.IsMultiExtract. Holding the pointer for more than half a second opens an item
 * tooltip, which closes on release.
 */
#region using

using System.Collections.Generic;
using RennoTro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#endregion

public class ListItemItemInvenCell : ListItem, IPointerDownHandler, IPointerUpHandler
{
	public GameObject sp_obj_ItemIcon
	{ get; set; }

	public GameObject sp_obj_EmptyBg
	{ get; set; }
	PlayerData.UserItem itemData;

	public Image sp_img_Icon
	{ get; set; }

	public Text sp_txt_ItemNumber
	{ get; set; }

	public Image sp_img_SelectFrame
	{ get; set; }

	public Image sp_img_Frame
	{ get; set; }

	public Image sp_img_CharIcon
	{ get; set; }

	public Image sp_img_MultiSelectFrame
	{ get; set; }

	private StageItemInven.SelectItemFunc selectFunc;
	private StageItemInven.ActivateSelectItemsFunc activateFunc;

	/// <summary>
	/// Starts with the frame for the current mode hidden.
	/// </summary>
	public override void init()
	{
		SelectItem(null);
	}

	public override void OnListItemActivated()
	{
		SetItemInvenData();
	}


	public void SyncItemData(PlayerData.UserItem item, StageItemInven.SelectItemFunc callback, StageItemInven.ActivateSelectItemsFunc callback2, bool refresh = false)
	{
		this.itemData = item;
		this.selectFunc = callback;
		this.activateFunc = callback2;

		// Without refresh, only the stored references change, and the visuals update on the next
		// activation.
		if (refresh)
		{
			base.gameObject.SetActive(true);
			SetItemInvenData();
		}
	}

	public void SetItemInvenData()
	{
		if (itemData == null)
		{
			sp_obj_EmptyBg.SetActive(true);
			sp_obj_ItemIcon.SetActive(false);
		}
		else
		{
			sp_obj_EmptyBg.SetActive(false);
			sp_obj_ItemIcon.SetActive(true);

			ItemInfo ii = MonoSingleton<ItemTableMgr>.instance.GetItemData(itemData.ItemId);

			// Ids from 150001 up to 200000 use the separate character icon image and disable the
			// regular icon.
			if (itemData.ItemId >= 150001 && itemData.ItemId < 200001)
			{
				sp_img_CharIcon.gameObject.SetActive(true);
				sp_img_Icon.enabled = false;
				sp_img_CharIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ii.Icon);
			}
			else
			{
				sp_img_CharIcon.gameObject.SetActive(false);
				sp_img_Icon.enabled = true;

				sp_img_Icon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(ii.Icon);
			}
			StageLobby.instance.SetIcon_ItemIconColorSet_Handler(ii.Grade, sp_img_Frame, null);

			sp_txt_ItemNumber.text = this.itemData.Number.ToString();
		}

		// Redrawing always clears both selection frames, so selection has to be reapplied through
		// SelectItem.
		sp_img_MultiSelectFrame.gameObject.SetActive(false);
		sp_img_SelectFrame.gameObject.SetActive(false);
	}

	public void ResetSelectItem()
	{
		if (null != sp_img_MultiSelectFrame)
		{
			sp_img_MultiSelectFrame.gameObject.SetActive(false);
		}

		if (null != sp_img_SelectFrame)
		{
			sp_img_SelectFrame.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A null list hides the frame for the current mode. Otherwise the cell is highlighted when any
	/// entry shares its item id. The other mode's frame is left untouched.
	/// </summary>
	public void SelectItem(List<PlayerData.UserItem> selectlist)
	{
		if (StageItemInven.IsMultiExtract)
		{
			if (null == sp_img_MultiSelectFrame)
			{
				return;
			}

			if (selectlist == null)
			{
				sp_img_MultiSelectFrame.gameObject.SetActive(false);
			}
			else
			{
				PlayerData.UserItem find = selectlist.Find(item => item.ItemId == this.itemData.ItemId);
				bool b = find == null ? false : true;

				sp_img_MultiSelectFrame.gameObject.SetActive(b);
			}
		}
		else
		{
			if (null == sp_img_SelectFrame)
			{
				return;
			}

			if (selectlist == null)
			{
				sp_img_SelectFrame.gameObject.SetActive(false);
			}
			else
			{
				PlayerData.UserItem find = selectlist.Find(item => item.ItemId == this.itemData.ItemId);
				bool b = find == null ? false : true;

				sp_img_SelectFrame.gameObject.SetActive(b);
			}
		}
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
			// This matches the default clone name of an instantiated prefab, so renaming the cell
			// object stops taps from reaching the callbacks.
			case "ListItemItemInvenCell(Clone)":
				if (this.selectFunc != null)
				{
					// In multi-extract mode a tap on an unselected item is ignored once 20 items are selected.
					if (StageItemInven.IsMultiExtract && StageItemInven.listSelectItem.Count >= 20
						&& !StageItemInven.listSelectItem.Exists(item => itemData != null && item.ItemId == itemData.ItemId))
					{
						return;
					}

					this.selectFunc(itemData);
					this.activateFunc();
				}
				break;
		}
	}

	bool pointerDown;
	float elapsedTime_pointerDown = 0;
	bool OpenPopup;

	public void OnPointerDown(PointerEventData eventData)
	{
		pointerDown = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		ClickenventClear();
	}

	/// <summary>
	/// Time builds up only while the pointer is pressed. After 0.5 seconds with an item present,
	/// the tooltip opens once and the press flag clears, so the tooltip does not reopen until
	/// release resets the state.
	/// </summary>
	void Update()
	{
		if (pointerDown)
		{
			elapsedTime_pointerDown += Time.smoothDeltaTime;
		}
		if (!OpenPopup && itemData != null && elapsedTime_pointerDown > 0.5)
		{
			MonoSingleton<StageMgr>.instance.OpenPopup("StageToolTip", UTIL.Hash("Iteminfo", MonoSingleton<ItemTableMgr>.instance.GetItemData(itemData.ItemId), "PosY", this.transform.localPosition.y), str => { });
			OpenPopup = true;
			pointerDown = false;
		}
	}

	/// <summary>
	/// Closes the current popup only if this cell opened one, then resets the press flag, the popup
	/// flag and the timer.
	/// </summary>
	void ClickenventClear()
	{
		if (OpenPopup)
		{
			MonoSingleton<StageMgr>.instance.CloseCurPopup();
		}

		pointerDown = false;
		OpenPopup = false;
		elapsedTime_pointerDown = 0;
	}

	public override void OnToggleValueChangedEvent(GameObject go, bool state)
	{
		CLog.Log(go.name + " / " + state);
	}
}

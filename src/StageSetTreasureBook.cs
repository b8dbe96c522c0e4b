/*
 * Builds the treasure collection book. Every treasure item in the table gets two rows: first a row
 * for its evolved copy, then a row for its unevolved copy. Each row is filled from the player's
 * treasure list, or from the table entry when the player does not own that copy. A counter label
 * shows how many rows the player owns out of twice the treasure count. The list is rebuilt each
 * time the popup opens, reusing slots that already exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RennoTro;
using UnityEngine.UI;
using System;
using System.Linq;
using DG.Tweening;

public class StageSetTreasureBook : Stage
{

	public Text sp_txt_Title{ get; set; }
	public Text sp_txt_MyTreasure{ get; set; }
	public Text sp_txt_MyTreasureDigit{ get; set; }
	public GameObject sp_obj_Holder{ get; set; }

	/// <summary>
	/// Holds the slots for both passes: indices 0..N-1 are evolved rows and N..2N-1 are unevolved
	/// rows, where N is the number of treasure items.
	/// </summary>
	ListItemManager<ListItemTreasure> m_TreasureBookList = new ListItemManager<ListItemTreasure>();

	public override void init ()
	{

	}

	public override void OnPopupOpened (Hashtable hash, Action<string> callback)
	{

		ScrollInit ();

		BuildUI.Instance.SetCanvasSortOder (gameObject.name);

		UserBehaviorMgr.instance.OnOutGameUserBehavior (QuestTableMgr.PostconditionType.StageOpen, 1, 0, "StageSetTreasureBook");

	}

	protected override void setVariable ()
	{
		
	}

	public override void OnBtnClickEvent (GameObject go)
	{
        base.OnBtnClickEvent (go);

		switch (go.name) {

		case "Button_Close":
			// Closes the popup first, then reports "No" to whoever opened it.
			StageMgr.instance.CloseCurPopup (true, true);

        		if (PopupCallback != null)
        			PopupCallback ("No");
		

			break;

		}
	}

	void LocalInit () {

		sp_txt_Title.text = LocalizationMgr.GetMessage(10369);
		sp_txt_MyTreasure.text = LocalizationMgr.GetMessage(10370);

	}



	/// <summary>
	/// Sorts by grade, highest first; equal grades return 1, so their relative order is not fixed.
	/// </summary>
	int CompareUpTreasure(ItemInfo item1, ItemInfo item2){
		
		if (item1.Grade > item2.Grade) {
			return -1;
		} else {
			return 1;
		}

	}

	void ScrollInit () {

		int index = 0;

		List<int> HaveIDs = new List<int>();

		int count = 0;

		List<ItemInfo> itemInfos = MonoSingleton<ItemTableMgr>.instance.GetItemsByType (ItemTableMgr.ItemInfo_ItemType.Treasure);

		itemInfos.Sort (CompareUpTreasure);

		foreach (ItemInfo info in itemInfos) {

			// A slot is created only when the list is shorter than the current index, so slots
			// from an earlier opening are reused.
			if (m_TreasureBookList.GetList ().Count <= index) {
				m_TreasureBookList.Add (sp_obj_Holder, "ListItemTreasure");
			}

			List<PlayerData.UserTreasureItem> userItem = MonoSingleton<PlayerData>.instance.GetUserTreasureList ().FindAll (item => item.ItemId == info.ItemId);

			// Only the first evolved copy is taken, so each treasure adds at most one to count
			// however many evolved copies exist.
			PlayerData.UserTreasureItem evloveItem = userItem.Find (item => item.IsEvolve == 1);

			if (evloveItem != null) {
				count++;
				m_TreasureBookList.GetList () [index].SetInven (ListItemTreasure.InvenTreaureType.Treasure_Book, evloveItem, null, true);
			} else {
				m_TreasureBookList.GetList () [index].SetInven (ListItemTreasure.InvenTreaureType.Treasure_Book, null, info, true);
			}

			++index;

		}

		// index carries on from the first loop, so these rows follow all evolved rows.
		foreach (ItemInfo info in itemInfos) {

			if (m_TreasureBookList.GetList ().Count <= index) {
				m_TreasureBookList.Add (sp_obj_Holder, "ListItemTreasure");
			}

			if (MonoSingleton< PlayerData>.instance.GetUserTreasureList().Find (item =>item.ItemId == info.ItemId && item.IsEvolve == 0) != null) {
				m_TreasureBookList.GetList () [index].SetInven (ListItemTreasure.InvenTreaureType.Treasure_Book, MonoSingleton<PlayerData>.instance.GetUserTreasureList ().Find (item => item.ItemId == info.ItemId), null, false);

				// Keeps each item id counted once in the owned total.
				if (!HaveIDs.Contains (info.ItemId)) {
					HaveIDs.Add (info.ItemId);
				}

			} else {
				m_TreasureBookList.GetList ()[index].SetInven (ListItemTreasure.InvenTreaureType.Treasure_Book, null, info, false);
			}
			++index;
		}

		// Owned total over twice the treasure count; for example, 10 treasures with 3 owned
		// evolved and 5 owned unevolved shows 8 of 20.
		sp_txt_MyTreasureDigit.text = LocalizationMgr.GetMessage (10371, HaveIDs.Count + count, MonoSingleton<ItemTableMgr>.instance.GetItemsByType (ItemTableMgr.ItemInfo_ItemType.Treasure).Count * 2);

	}

}

/*
 * Runs the inventory popup that lists the player's material items and lets them pick one item to
 * inspect, use or extract, or pick several to extract in one request. On opening, it builds one
 * cell per item ID under the holder, or rebuilds them, reusing inactive cells as a pool. Cells
 * report clicks through SelectItemCell, which routes by the IsMultiExtract flag to single or multi
 * selection logic; both modes write to the shared static listSelectItem. ActivateSelectedItems
 * then pushes that list back to every cell so highlights match. Extraction results trigger a
 * rebuild and a selection reset.
 */
using UnityEngine.UI;
using UnityEngine;
using RennoTro;
using System.Collections.Generic;
using System;
using System.Collections;
using static TangentFramework.HttpNetwork;

public class StageItemInven : Stage, IListener
{
	/// <summary>
	/// The cell with this item ID is hidden in multi-extract mode, and clicks on it are ignored
	/// there.
	/// </summary>
	private const int MysteryItemId = 12;
	/// <summary>
	/// Half-open range [150001, 200001) of item IDs treated as character pieces: 150001 counts,
	/// 200001 does not.
	/// </summary>
	private const int CharacterPieceStartId = 150001;
	private const int CharacterPieceEndId = 200001;

	/// <summary>
	/// Filled by SetSelectedItemMultiItem and read again when the multi-extract success message is
	/// formatted, so it must not be cleared before then.
	/// </summary>
	private int m_amountCount = 0;      //전체 수량
	/// <summary>
	/// One cell per ItemId; a repeated ItemId in the material list re-syncs the existing cell
	/// rather than adding a second.
	/// </summary>
	private Dictionary<int, ListItemItemInvenCell> m_ItemInvenList = new Dictionary<int, ListItemItemInvenCell>();

	/// <summary>
	/// Static, so the selection outlives this instance; every path that starts or leaves a
	/// selection clears it explicitly.
	/// </summary>
	public static List<PlayerData.UserItem> listSelectItem = new List<PlayerData.UserItem>();
	public static bool IsMultiExtract = false;

	private ListItemItemInvenCell MysteryItem;
	public delegate void SelectItemFunc(PlayerData.UserItem item);
	public delegate void ActivateSelectItemsFunc();

	/// <summary>
	/// Registered in init but ignores every event and always reports it as handled.
	/// </summary>
	bool IListener.HandleEvent(string eventName, object data)
	{
		return true;
	}
	//===================================================================================
	//UI Component

	// 아이템 홀더
	public GameObject sp_obj_ItemHolder { get; set; }

	// Exist ItemImage 표시될 프레임
	public Image sp_img_Frame { get; set; }

	// No_Item_Yet Image obj
	public GameObject sp_obj_EmptyImg { get; set; }

	// No_Item_Yet Text
	public Text sp_txt_EmptyTxt { get; set; }

	//#1.추출 시작 버튼 바 - Extract Item
	public GameObject sp_obj_ItemExtract { get; set; }

	// 제목:추출
	public Text sp_txt_Title { get; set; }

	// 다중 제목:추출
	public Text sp_txt_MultiTitle { get; set; }

	// 추출 버튼
	public Text sp_txt_ExtractBtnTitle { get; set; }

	// 사용하기 버튼
	public Text sp_txt_UseBtnTitle { get; set; }

	// 아이템 아이콘
	public Image sp_img_ItemDesc_ItemIcon { get; set; }

	// 아이템명
	public Text sp_txt_ItemDesc_ItemName { get; set; }

	// 아이템수량 표시
	public Text sp_txt_ItemDesc_ItemNumber { get; set; }

	// 아이템 설명
	public Text sp_txt_ItemDesc_ItemDescription { get; set; }

	// 설명명:보유
	public Text sp_txt_Youhave { get; set; }

	//캐릭터 조각 아이콘 image
	public Image sp_img_ItemDesc_CharIcon { get; set; }

	// 사용하기 버튼
	public Button sp_btn_UseBtn { get; set; }

	//#2.다중추출 바 - Multi Extract Item
	public GameObject sp_obj_ItemMultiExtract { get; set; }

	// 다중 추출 버튼 텍스트
	public Text sp_txt_MultiExtractBtnTitle { get; set; }

	// 보유:선택한 아이템
	public Text sp_txt_MultiSeclectedItemDigit { get; set; }

	// 보유:총 아이템수
	public Text sp_txt_MultiTotalAmountDigit { get; set; }

	// 보유:신비한 소재
	public Text sp_txt_MultiMysteryMaterialDigit { get; set; }

	// 다중 추출 로스터용 텍스트
	public Text sp_txt_MultiExtractDescription { get; set; }


	//===================================================================================
	//ItemInven

	public override void init()
	{
		StageLobby.instance.SetTitleFont(sp_txt_Title);
		sp_txt_Title.text = LocalizationMgr.GetMessage(11300);                  //아이템
		sp_txt_ExtractBtnTitle.text = LocalizationMgr.GetMessage(10340);        //추출
		sp_txt_MultiExtractBtnTitle.text = LocalizationMgr.GetMessage(10340);   //추출
		sp_txt_UseBtnTitle.text = LocalizationMgr.GetMessage(11001);            //사용
		sp_txt_MultiExtractDescription.text = LocalizationMgr.GetMessage(50069);//다중 추출 안내
		sp_txt_Youhave.text = LocalizationMgr.GetMessage(11302);        //보유 :
		sp_txt_EmptyTxt.text = LocalizationMgr.GetMessage(11305);       //선택한 아이템이 없습니다.
		// Registers this stage as a listener; HandleEvent then receives events but does nothing
		// with them.
		ListenerManager.instance.AddListener(this);
	}

	public override void OnStageActivated()
	{
	}

	public override void OnPopupOpened(Hashtable hash, Action<string> callback)
	{
		SetUILoadingIndicator(true);

		// Shows the "no item" image only when the material list is empty.
		sp_obj_EmptyImg.SetActive(PlayerData.instance.GetUserMaterialList().Count <= 0);
		// The first open creates cells; later opens deactivate all cells and rebuild them, so
		// items used up elsewhere disappear.
		if (m_ItemInvenList.Count == 0)
		{
			AddScrollItem();
		}
		else
		{
			RefreshScrollItem_ItemInven();
		}

		IsMultiExtract = false;

		listSelectItem.Clear();

		// Forces single-extract mode on every open, which also clears cell highlights and the
		// description panel through SelectItemCell.
		SetActiveByExtractType(false);
		ActivateSelectedItems();
		SaveAllItemNumber();


		SetUILoadingIndicator(false);
		BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
	}
	/// <summary>
	/// Stores the total unit count, not the number of distinct items; for example, items holding 2,
	/// 0 and 5 store 7.
	/// </summary>
	private void SaveAllItemNumber()
	{
		int Count = 0;
		List<PlayerData.UserItem> userItems = PlayerData.instance.GetUserMaterialList();
		for (int Index = 0; Index < userItems.Count; Index++)
		{
			Count += userItems[Index].Number;
		}
		PlayerPrefs.SetInt("OldAllItemCountNum", Count);
	}

	public override void loop()
	{
		base.loop();
	}

	protected override void setVariable()
	{
	}

	//아이템 리스트 추가
	public void AddScrollItem()
	{
		// Re-reads the material list on each pass and keys cells by ItemId, so the mystery item
		// cell is tracked only if it is present.
		for (int i = 0; i < PlayerData.instance.GetUserMaterialList().Count; i++)
		{
			PlayerData.UserItem useritem = PlayerData.instance.GetUserMaterialList()[i];
			if (m_ItemInvenList.ContainsKey(useritem.ItemId))
			{
				CLog.LogError("AddScrollItem, Overlap ItemID : " + useritem.ItemId);
				// The final argument true matches the flag CreateItem passes when it reuses a
				// pooled cell.
				m_ItemInvenList[useritem.ItemId].SyncItemData(useritem, SelectItemCell, ActivateSelectedItems, true);
				// 여기 뜬다면 ItemIndedx 값이 경치는 거잖아 ㅋㅋ
			}
			else
			{
				m_ItemInvenList[useritem.ItemId] = CreateItem(sp_obj_ItemHolder, "ListItemItemInvenCell", "ListItemItemInvenCell", useritem);
			}
			if (useritem.ItemId == MysteryItemId)
			{
				MysteryItem = m_ItemInvenList[useritem.ItemId];
			}
		}
	}
	private void RefreshScrollItem_ItemInven()
	{
		Transform parent = sp_obj_ItemHolder.transform;

		// Deactivating every child first is what lets CreateItem reuse them as a pool. Clearing
		// the dictionary and MysteryItem keeps stale cells from being addressed.
		for (int i = 0; i < parent.childCount; i++)
		{
			parent.GetChild(i).gameObject.SetActive(false);
		}
		m_ItemInvenList.Clear();
		MysteryItem = null;
		AddScrollItem();

	}

	private ListItemItemInvenCell CreateItem(
		GameObject parent,
		string prefabName,
		string scriptName,
		PlayerData.UserItem useritem)
	{
		GameObject item = null;
		Transform holder = sp_obj_ItemHolder.transform;
		bool createNewItem = false;
		// Takes the first inactive child as a recycled cell. createNewItem ends up true only in
		// that case, and false when a prefab is instantiated.
		for (int i = 0; i < holder.childCount; i++)
		{
			if (holder.GetChild(i).gameObject.activeSelf == false)
			{
				item = holder.GetChild(i).gameObject;
				createNewItem = true;
				break;
			}
		}
		if (item == null)
		{
			GameObject prefab = BuildUI.Instance.LoadPrefabFromListOrAB(prefabName, scriptName, false);//자원을 다운로드 받지않고 그냥 실행됩니다.
			item = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			Radical.SetParent(item.transform, parent);
			item.transform.localScale = Vector3.one;
		}
		ListItemItemInvenCell obj = item.GetComponent<ListItemItemInvenCell>();
		obj.SyncItemData(useritem, SelectItemCell, ActivateSelectedItems, createNewItem);
		return obj;
	}

	private void SelectItemCell(PlayerData.UserItem extractitem = null)
	{
		// Called by cells with the clicked item, or with null to reset. In multi mode,
		// m_amountCount is zeroed before the selection is recomputed.
		if (IsMultiExtract)
		{
			m_amountCount = 0;
			sp_txt_MultiTitle.text = LocalizationMgr.GetMessage(10340);
			SelectItemCellMultiExtract(extractitem);
		}
		else
		{
			sp_txt_MultiTitle.text = LocalizationMgr.GetMessage(11301);
			SelectItemCellExtract(extractitem);
		}
	}
	private void SetActiveByExtractType(bool multiextract)
	{
		// Clears every cell's selection state before switching, so no highlight carries over
		// between modes.
		foreach (ListItemItemInvenCell itemInvenCell in m_ItemInvenList.Values)
		{
			itemInvenCell.ResetSelectItem();
		}

		IsMultiExtract = multiextract;

		sp_obj_ItemExtract.SetActive(!multiextract);
		sp_obj_ItemMultiExtract.SetActive(multiextract);
		if (MysteryItem != null)
		{
			// In multi mode the mystery item cell is hidden, matching SelectItemCellMultiExtract
			// ignoring that ID.
			MysteryItem.gameObject.SetActive(!multiextract);
		}

		if (multiextract == false)
		{
			// Grade 0 resets the frame and name colouring when returning to single mode.
			StageLobby.instance.SetIcon_ItemIconColorSet_Handler(0, sp_img_Frame, sp_txt_ItemDesc_ItemName);
		}

		// The null call clears the selection and refreshes the panel for the mode just set.
		SelectItemCell();
	}

	private void SelectItemCellExtract(PlayerData.UserItem extractitem)
	{
		// Single mode keeps at most one item, replacing any earlier pick.
		listSelectItem.Clear();

		if (extractitem != null)
		{
			listSelectItem.Add(extractitem);
		}

		ActivateInvenButton(extractitem);   //추출, 사용 버튼 활성화 / 비활성화
		SetSelectedItem(extractitem);       // ItemDescription
	}

	private void ActivateInvenButton(PlayerData.UserItem item)
	{
		Button ExtracBtn = GetElement("Button_Extract").GetComponent<Button>();
		if (item == null)
		{
			sp_btn_UseBtn.interactable = false;
			ExtracBtn.interactable = false;
		}
		else
		{
			ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId);
			// The extract button is enabled only when the extract table reports the item as
			// extractable; the use button is set afterwards by SetSelectedItem.
			ExtracBtn.interactable = MonoSingleton<ExtractTableMgr>.instance.IsExtract(item.ItemId);// 관련자료가 없으면 버튼 인터렉션 꺼져있음
		}
	}

	private void SetSelectedItem(PlayerData.UserItem extractitem)
	{
		SetSelectedItemDescription(extractitem);
		sp_btn_UseBtn.interactable = extractitem == null ? false : true;
	}

	private void SetSelectedItemDescription(PlayerData.UserItem item)
	{
		if (item == null)
		{
			sp_img_ItemDesc_ItemIcon.enabled = false;
			sp_img_ItemDesc_CharIcon.gameObject.SetActive(false);
			sp_txt_ItemDesc_ItemName.text = string.Empty;
			sp_txt_ItemDesc_ItemNumber.text = string.Empty;
			sp_txt_ItemDesc_ItemDescription.text = string.Empty;
		}
		else
		{
			ItemInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId);

			// 캐릭터 조각 아이콘
			if (item.ItemId >= CharacterPieceStartId && item.ItemId < CharacterPieceEndId)
			{
				sp_img_ItemDesc_CharIcon.gameObject.SetActive(true);
				sp_img_ItemDesc_ItemIcon.enabled = false;
				sp_img_ItemDesc_CharIcon.sprite = DataMgr.instance.GetSprite(itemInfo.Icon);
			}
			else
			{
				sp_img_ItemDesc_ItemIcon.enabled = true;
				sp_img_ItemDesc_CharIcon.gameObject.SetActive(false);
				sp_img_ItemDesc_ItemIcon.sprite = DataMgr.instance.GetSprite(itemInfo.Icon);
			}
			// ItemCell Grade Color Setting
			StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemInfo.Grade, sp_img_Frame, sp_txt_ItemDesc_ItemName);

			sp_txt_ItemDesc_ItemName.text = itemInfo.Name;
			sp_txt_ItemDesc_ItemNumber.text = item.Number.ToString();
			sp_txt_ItemDesc_ItemDescription.text = itemInfo.Description;
		}
	}

	private void SelectItemCellMultiExtract(PlayerData.UserItem extractitem)
	{
		if (extractitem != null && extractitem.ItemId == MysteryItemId)
		{
			return;
		}

		PlayerData.UserItem item = null;

		if (extractitem == null)
		{
			listSelectItem.Clear();
		}
		else
		{
			// Toggles membership by ItemId. Clicking item A adds it, and clicking A again removes
			// the stored entry.
			item = listSelectItem.Find(selectedItem =>
			{
				return selectedItem.ItemId == extractitem.ItemId;
			});
		}

		if (item == null && extractitem != null)
		{
			listSelectItem.Add(extractitem);
		}
		else if (item != null)
		{
			listSelectItem.Remove(item);
		}

		SetSelectedItemMultiItem(listSelectItem);
		ActivateInvenMultiExtractButton(listSelectItem);
	}

	private void ActivateInvenMultiExtractButton(List<PlayerData.UserItem> list)
	{
		Button MultiExtractBtn = GetElement("Button_MultiExtract").GetComponent<Button>();
		if (list.Count == 0)
		{
			MultiExtractBtn.interactable = false;
		}
		else
		{
			MultiExtractBtn.interactable = true;
		}
	}

	private void SetSelectedItemMultiItem(List<PlayerData.UserItem> list)
	{
		// The configured maximum is only displayed as "selected/max" here; for example, 2 picks
		// with a max of 10 shows "2/10".
		int maxNumber = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExtractTreasureMultiSelectNumber");

		int itemCount = 0;
		m_amountCount = 0;
		if (list != null && list.Count > 0)
		{
			foreach (PlayerData.UserItem item in list)
			{
				itemCount += item.Number;
				ExtractInfo itemInfo = MonoSingleton<ExtractTableMgr>.instance.GetExtractInfo_SourceId(item.ItemId);
				// Uses the first extract entry for each source item, multiplied by the units held.
				// For example, items holding 3 and 5 units, each yielding 2 per unit, give a total
				// of 8 and m_amountCount 16.
				m_amountCount += (itemInfo.ListExtractNumber[0].Number * item.Number);
			}
		}

		sp_txt_MultiSeclectedItemDigit.text = string.Format("{0}/{1}", list.Count, maxNumber);
		sp_txt_MultiTotalAmountDigit.text = itemCount.ToString();
		sp_txt_MultiMysteryMaterialDigit.text = m_amountCount.ToString();
	}

	private void ActivateSelectedItems()
	{
		// Each cell receives the whole list and decides for itself whether it is selected.
		foreach (ListItemItemInvenCell itemInvenCell in m_ItemInvenList.Values)
		{
			itemInvenCell.SelectItem(listSelectItem);
		}
	}

	public override void OnBtnClickEvent(GameObject go)
	{
		base.OnBtnClickEvent(go);
		switch (go.name)
		{
			case "Button_Close":
				// Clears the shared selection before closing, so the next open starts empty.
				listSelectItem.Clear();
				MonoSingleton<StageMgr>.instance.CloseCurPopup();
				if (PopupCallback != null)
				{
					PopupCallback(string.Empty);
				}
				break;
			case "Button_ChangeMultiExtract":
				SetActiveByExtractType(!IsMultiExtract);
				break;
			case "Button_Extract":
				// Reads listSelectItem[0]; this button is enabled only after ActivateInvenButton
				// has seen a selected item.
				MonoSingleton<StageMgr>.instance.OpenPopup("StageItemExtract", UTIL.Hash("Item", listSelectItem[0]), str =>
				{
					// Only a "No" result rebuilds and resets here; any other result leaves this
					// popup's state unchanged.
					if (str == "No")
					{
						RefreshScrollItem_ItemInven();
						SelectItemCell();
						ActivateSelectedItems();
					}
				});
				break;
			case "Button_MultiExtract":
				MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50068)), str =>
				{
					if (str == "Yes")
					{
						// Sends every selected item in one extract request; nothing changes
						// locally unless success is true.
						MonoSingleton<PlayerDataMgr>.instance.Extract(listSelectItem, delegate (Packet p, bool success)
						{
							if (success)
							{
								// Reports each extracted item's ID and unit count to the behaviour
								// manager for quest progress.
								for (int i = 0; i < listSelectItem.Count; i++)
								{
									MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BringCount_SpecificItem, listSelectItem[i].Number, listSelectItem[i].ItemId);
								}
								CustomNetwork.ExtractTreasureData extractTreasureData = p as CustomNetwork.ExtractTreasureData;
								//아이템 추출 완료 하였습니다.
								string Message = LocalizationMgr.GetMessage(50067, new object[] { m_amountCount });
								MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", Message), str1 =>
								{
									// Runs once the result popup closes: it rebuilds the cells
									// from the updated material list. It then re-applies the
									// current mode, which resets highlights and the counters.
									m_amountCount = 0;
									listSelectItem.Clear();

									RefreshScrollItem_ItemInven();
									SelectItemCell();
									ActivateSelectedItems();
									SetActiveByExtractType(IsMultiExtract);
								});
							}
						});
					}
				});
				break;
			case "sp_btn_UseBtn":
				if (listSelectItem.Count == 0)
				{
					return;
				}

				// Character pieces close this popup and open the character screen, passing Id only
				// when the lookup returns a positive ID; otherwise the hash is null.
				if (listSelectItem[0].ItemId >= CharacterPieceStartId && listSelectItem[0].ItemId < CharacterPieceEndId)
				{
					MonoSingleton<StageMgr>.instance.CloseCurPopup();
					int charId = MonoSingleton<ItemTableMgr>.instance.GetCharacterIdByCharacterPieceId(listSelectItem[0].ItemId);
					Hashtable hash = null;
					if (charId > 0)
					{
						hash = UTIL.Hash("Id", charId);
					}
					MonoSingleton<StageMgr>.instance.OpenPopup("StageSetCharacter", hash, str =>
					{
					});
				}
				else if (MonoSingleton<ItemTableMgr>.instance.GetItemData(listSelectItem[0].ItemId).ItemType == ItemTableMgr.ItemInfo_ItemType.Material)
				{
					MonoSingleton<StageMgr>.instance.CloseCurPopup();

					// After closing this popup, the treasure screen opens only if it is not
					// already the current popup. Items that are neither character pieces nor
					// materials do nothing.
					if (MonoSingleton<StageMgr>.instance.CurPopupName != "StageSetTreasure")
					{
						MonoSingleton<StageMgr>.instance.OpenPopup("StageSetTreasure", null, str =>
						{
						});
					}
				}
				break;
		}
	}

	void SetUILoadingIndicator(bool _activate)
	{
		MonoSingleton<StageMgr>.instance.SetLoadingIndicator(_activate, StageMgr.LoadingIndicatorLayer.UI);
	}
}

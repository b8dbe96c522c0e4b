/*
 * Drives a popup for evolving one chosen treasure. init gathers the three material slots into
 * parallel lists and subscribes IsSelectTreasure to the static selecttreasure delegate, so
 * whatever invokes that delegate fills the view. A selection stores TreasureItemData, reads prices
 * in IsEnhanceCheck, and marks held and missing materials in UpdateMaterials, which enables the
 * coin and cash buttons only when every material is held. Either button runs GetAbleEvolve: it
 * offers the shop when funds fall short, or sends the evolve request and refreshes inventories
 * before OnEvolveEffect shows a success or fail popup. ClearUI resets the view and forgets the
 * selection on close and on disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using RennoTro;

public class StageEvolveTreasure : Stage	 {
	/// <summary>
	/// Signature for selecttreasure; tabEvolve is only passed on to SetEquippedEffect.
	/// </summary>
	public delegate void SelectTreasure(ListItemTreasure treasure, bool tabEvolve);

	public Text sp_txt_Title { get; set; }

	public GameObject sp_obj_EmptyBG { get; set; }

	public GameObject sp_obj_SelectBG { get; set; }

	public Text sp_txt_Emptytitle { get; set; }
	
	public Text sp_txt_EmptySelecttitle { get; set; }
	
	public Text sp_txt_EmptyIngredients { get; set; }
	
	public Text sp_txt_SelectTitle { get; set; }
	
	public Text sp_txt_SelectIngredients { get; set; }

	public Image sp_img_Frame { get; set; }

	public Image sp_img_Icon { get; set; }

	public GameObject sp_obj_Slot1 { get; set; }

	public GameObject sp_obj_Slot2 { get; set; }

	public GameObject sp_obj_Slot3 { get; set; }

	public GameObject sp_obj_NotHaveSlot1 { get; set; }

	public GameObject sp_obj_NotHaveSlot2 { get; set; }
	
	public GameObject sp_obj_NotHaveSlot3 { get; set; }
	
	public Image sp_img_FrameSlot1 { get; set; }

	public Image sp_img_FrameSlot2 { get; set; }

	public Image sp_img_FrameSlot3 { get; set; }

	public Image sp_img_IconSlot1 { get; set; }

	public Image sp_img_IconSlot2 { get; set; }

	public Image sp_img_IconSlot3 { get; set; }

	public Text sp_txt_EmptyInfo { get; set; }
	
	public GameObject sp_obj_NowSelectBg { get; set; }
	
	public GameObject sp_obj_NowSelectEmptyBg { get; set; }

	public Image sp_img_NowFrame { get; set; }
	
	public Image sp_img_NowIcon { get; set; }
	
	public Text sp_txt_NowName { get; set; }
	
	public Text sp_txt_EquipTitle { get; set; }
	
	public Text sp_txt_EquipInfo { get; set; }
	
	public Text sp_txt_SuccessInfo { get; set; }
	
	public Button sp_btn_CoinBtn { get; set; }
	
	public Button sp_btn_CashBtn { get; set; }
	
	public Text sp_txt_CoinBtnTitle { get; set; }
	
	public Text sp_txt_CoinBtnDigit { get; set; }
	
	public Text sp_txt_CoinBtnInfo { get; set; }
	
	public Text sp_txt_CashBtnTitle { get; set; }
	
	public Text sp_txt_CashBtnDigit { get; set; }
	
	public Text sp_txt_CashBtnInfo { get; set; }
	
	public Text sp_txt_NomalSuccessInfo { get; set; }
	
	public Text sp_txt_Level1 { get; set; }
	
	public Text sp_txt_Level2 { get; set; }

	/// <summary>
	/// Treasure currently shown, or null when nothing is selected. After a successful evolve it is
	/// replaced by the player's fresh copy, found by UID.
	/// </summary>
	private PlayerData.UserTreasureItem TreasureItemData;

	/// <summary>
	/// The four slot lists are parallel and indexed by material position 0 to 2, so entry i of each
	/// list belongs to the same slot.
	/// </summary>
	private List<Image> m_SlotFrameList = new List<Image>();
	private List<Image> m_SlotIconList = new List<Image>();
	private List<GameObject> m_SlotList = new List<GameObject>();
	private List<GameObject> m_SlotNotHave = new List<GameObject>();
	/// <summary>
	/// Requirement behind each visible slot, kept so a plus button can open the buy popup for that
	/// slot's item.
	/// </summary>
	private List<WhatNeedToEvolveInfo> m_MaterialInfo = new List<WhatNeedToEvolveInfo>();
	
	/// <summary>
	/// Static multicast delegate; init adds IsSelectTreasure to it, and invoking it loads a
	/// treasure into this stage.
	/// </summary>
	public static SelectTreasure selecttreasure;

	private GameObject EvolveEffect;
	/// <summary>
	/// Set by IsEnhanceCheck and read by GetAbleEvolve; ClearUI does not reset them, so they keep
	/// the last found values.
	/// </summary>
	private int CashPrice;
	private int CoinPrice;
	
	/// <summary>
	/// The Add order must follow Slot1, Slot2, Slot3, because UpdateMaterials and the plus buttons
	/// address slots by list index.
	/// </summary>
	public override void init(){
		m_SlotList.Add(sp_obj_Slot1);
		m_SlotList.Add(sp_obj_Slot2);
		m_SlotList.Add(sp_obj_Slot3);
		
		m_SlotNotHave.Add(sp_obj_NotHaveSlot1);
		m_SlotNotHave.Add(sp_obj_NotHaveSlot2);
		m_SlotNotHave.Add(sp_obj_NotHaveSlot3);
		
		m_SlotFrameList.Add(sp_img_FrameSlot1);
		m_SlotFrameList.Add(sp_img_FrameSlot2);
		m_SlotFrameList.Add(sp_img_FrameSlot3);
		
		m_SlotIconList.Add(sp_img_IconSlot1);
		m_SlotIconList.Add(sp_img_IconSlot2);
		m_SlotIconList.Add(sp_img_IconSlot3);

		// The effect object is switched on and off by OnEvolveEffect.
		EvolveEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("FX_congrats", new Vector3(1f,15.3f,0f), Vector3.one);

		ClearUI();		
		selecttreasure += IsSelectTreasure;	
		LocalInit();
	}

	/// <summary>
	/// Re-runs the price and material check on each open so changed material counts show; it does
	/// nothing when no treasure is selected.
	/// </summary>
	public override void OnPopupOpened(Hashtable hash, Action<string> callback)	{
		IsEnhanceCheck();
		BuildUI.Instance.SetCanvasSortOder(gameObject.name);
	}

	public override void OnBtnClickEvent(GameObject go)	{
		base.OnBtnClickEvent(go);
		switch (go.name) {
		case "Button_Close":
			// Close is ignored while PlayerData.IsAnimationing() is true.
			if(!PlayerData.instance.IsAnimationing()){
				ClearUI();
				StageMgr.instance.CloseCurPopup();
				if(PopupCallback != null)
					PopupCallback("No");
			}
			break;		
		// Each plus button sends the requirement for its own slot index.
		case "Button_PlusSlot1":
			StageMgr.instance.OpenPopup ("StagePopupBuyMaterials", UTIL.Hash("Type", m_MaterialInfo[0]), (str) => {});
			break;		
		case "Button_PlusSlot2":
			StageMgr.instance.OpenPopup ("StagePopupBuyMaterials", UTIL.Hash("Type", m_MaterialInfo[1]), (str) => {});
			break;		
		case "Button_PlusSlot3":
			StageMgr.instance.OpenPopup ("StagePopupBuyMaterials", UTIL.Hash("Type", m_MaterialInfo[2]), (str) => {});
			break;
		// Both the empty placeholder and the selected frame reopen the selection popup in Evolve
		// mode.
		case "Button_EmptyTreasure":
		case "sp_img_Frame":
			StageMgr.instance.OpenPopup ("StagePopupSelectTreasure", Hash ("Type", StagePopupSelectTreasure.TreasureType.Evolve), (str) => {});
			break;
		case "sp_btn_CoinBtn":
			GetAbleEvolve(false);
			break;
		case "sp_btn_CashBtn":
			GetAbleEvolve(true);
			break;
		}
	}

	#region Select Treasure
	public void IsSelectTreasure (ListItemTreasure treasure, bool tabEvolve) {
		TreasureItemData = treasure.GetTreasureInfo();
		// Shows "+3" for enhance level 3 and nothing for level 0; both level labels get the same
		// text.
		sp_txt_Level1.text = TreasureItemData.EnhanceLevel == 0 ? string.Empty : "+" + TreasureItemData.EnhanceLevel;
		sp_txt_Level2.text = TreasureItemData.EnhanceLevel == 0 ? string.Empty : "+" + TreasureItemData.EnhanceLevel;

		ItemInfo itemData = ItemTableMgr.instance.GetItemData(TreasureItemData.ItemId);
		
		#region Set slot
		StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemData.Grade, sp_img_Frame);
		sp_img_Icon.sprite = DataMgr.instance.GetSprite(itemData.Icon);
		#endregion
		
		#region Set Name
		StageLobby.instance.SetIcon_ItemIconColorSet_Handler(itemData.Grade, sp_img_NowFrame, sp_txt_NowName);
		// The name preview uses EvloveIcon while the slot above uses Icon.
		sp_img_NowIcon.sprite = DataMgr.instance.GetSprite(itemData.EvloveIcon);
		sp_txt_NowName.text = ItemLocalizationTableMgr.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemName, TreasureItemData.ItemId);
		#endregion
		
		#region Set Evolve info
		sp_obj_NowSelectEmptyBg.SetActive(false);
		sp_obj_NowSelectBg.SetActive(true);
		#endregion
		
		// Runs before SelectBG is shown, so prices and material slots are already set when the
		// panel appears.
		IsEnhanceCheck();
		
		#region Set UI
		sp_obj_SelectBG.SetActive(true);
		sp_img_Icon.gameObject.SetActive(true);
		#endregion

		StageSetTreasure.instance.SetEquippedEffect(StageLobby.SortStringTextSize.TreasureEvolve, sp_txt_EquipInfo, true, TreasureItemData, null, 20, true, tabEvolve, "<color=#401F0AFF>", null);
	}
	#endregion
	
	/// <summary>
	/// Returns at once when sp_btn_CoinBtn is unset, leaving TreasureItemData and the rest
	/// untouched.
	/// </summary>
	private void ClearUI () {
		if (sp_btn_CoinBtn == null)
			return;
		sp_btn_CoinBtn.interactable = false;
		sp_btn_CashBtn.interactable = false;
		
		sp_obj_SelectBG.SetActive(false);

		sp_obj_NowSelectBg.SetActive(false);
		sp_obj_NowSelectEmptyBg.SetActive(true);

		sp_txt_CoinBtnDigit.text = "0";
		sp_txt_CashBtnDigit.text = "0";
		
		TreasureItemData = null;
	}
	
	/// <summary>
	/// Returns when nothing is selected; otherwise prices are read and UpdateMaterials always runs.
	/// </summary>
	private void IsEnhanceCheck () {
		if (TreasureItemData == null)	
			return;
		ItemInfo item = ItemTableMgr.instance.GetItemData(TreasureItemData.ItemId);
		List<WhatNeedToEnhanceInfo> check = item.ListWhatNeedToEnhance;
		PlayerData.UserTreasureItem myTreasure = PlayerData.instance.GetUserTreasureInfo(TreasureItemData.UID);

		// Takes the first enhance row of type Treasure whose EnhanceLevel is above the config
		// MaxTreasureEnhanceStep, and only while the player still owns the treasure by UID. A
		// price of 12345 is shown as "12,345".
		foreach (var ck in check) {
			if (myTreasure != null && ck.EnhanceLevel > ConfigTableMgr.instance.GetConfigData("MaxTreasureEnhanceStep") && ck.ItemType == ItemTableMgr.ItemInfo_ItemType.Treasure) {
				sp_txt_CoinBtnDigit.text = string.Format("{0:#,##0}", ck.CoinPrices);

				sp_txt_CashBtnDigit.text = string.Format("{0:#,##0}", ck.CashPrices);	
	
				CashPrice = ck.CashPrices;
				CoinPrice = ck.CoinPrices;
				break;
			}
		}
		UpdateMaterials();
	}
	
	private void UpdateMaterials () {
		// The coin evolve list supplies the materials for both currencies.
		List<WhatNeedToEvolveInfo> evolveItems = ItemTableMgr.instance.GetItemData(TreasureItemData.ItemId).ListWhatNeedToEvolve_Coin;
		List<PlayerData.UserItem> materials = PlayerData.instance.GetUserMaterialList();
		
		bool IsEnoughMaterial = true;
		
		for (int i = 0; i < evolveItems.Count; ++ i) {
			var tempitem = ItemTableMgr.instance.GetItemData(evolveItems[i].SourceItemId);
			StageLobby.instance.SetIcon_ItemIconColorSet_Handler(tempitem.Grade, m_SlotFrameList[i]);
			m_SlotIconList[i].sprite = DataMgr.instance.GetSprite(tempitem.Icon);
			
			// A slot counts as held when the player has that item id with Number at least
			// ItemValue. For example, needing 5 while holding 3 shows the not-have overlay and
			// disables both buttons.
			if (materials.Count != 0 && materials.Find(item => item.ItemId == tempitem.ItemId) != null && materials.Find(item => item.ItemId == tempitem.ItemId).Number >= evolveItems[i].ItemValue)
				m_SlotNotHave[i].SetActive(false);
			else {
				m_SlotNotHave[i].SetActive(true);
				IsEnoughMaterial = false;
			}
			
			// Grows the list on first use and overwrites it afterwards. Entries past the current
			// count remain from an earlier treasure, but their slots are hidden.
			if (m_MaterialInfo.Count <= i) {
				m_MaterialInfo.Add(evolveItems[i]);
			}
			else {
				m_MaterialInfo[i] = evolveItems[i];
			}
				
			m_SlotList[i].SetActive(true);
		}
		
		sp_btn_CoinBtn.interactable = IsEnoughMaterial;
		sp_btn_CashBtn.interactable = IsEnoughMaterial;
		
		// Hides the slots past the requirement count; for example, two requirements leave slot 3
		// hidden.
		for (int i = evolveItems.Count; i < m_SlotList.Count; ++ i)
			m_SlotList[i].SetActive(false);
	}
	
	private void ScrollItemClear () {
	}
	
	private void GetAbleEvolve (bool IsCashBtn) {
		ItemTableMgr.ItemInfo_ItemType type;

		// Disabled up front to block a second request. Re-enabled in the shop popup callback or
		// after the evolve effect.
		sp_btn_CoinBtn.interactable = sp_btn_CashBtn.interactable = false;
		
		int Price = 0;
		long pocket = 0;
		string shop = string.Empty;
		
		if (IsCashBtn) {
			type = ItemTableMgr.ItemInfo_ItemType.Cash;
			Price = CashPrice;
			pocket = PlayerData.instance.Cash;
			shop = "Diamond";
		}
		else {
			type = ItemTableMgr.ItemInfo_ItemType.Coin;
			Price = CoinPrice;
			pocket = PlayerData.instance.Coin;
			shop = "Gold";
		}
		
		// When funds fall short, a two-button popup names the item whose id is the currency type's
		// value plus one. "Yes" closes every popup and opens the shop on the "Diamond" or "Gold"
		// tab.
		if (Price > pocket)
			StageMgr.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text",  LocalizationMgr.GetMessage(50025, ItemTableMgr.instance.GetItemData((int)type + 1).Name)), (str) => { 
				sp_btn_CoinBtn.interactable = sp_btn_CashBtn.interactable = true;
				if (str == "Yes") {
					StageMgr.instance.CloseAllPopup ();
					StageMgr.instance.OpenPopup ("StageShop", UTIL.Hash ("Type", shop), (str3) => {});	
				}
			});	
		else {
			PlayerDataMgr.instance.EvoloveTreasure(TreasureItemData.UID, (int)type, Price
				, (p, success) =>{
				
				if (success){
					#region GA
					// Analytics records which currency paid for the evolve.
					string currencyType = string.Empty;
					if (type == ItemTableMgr.ItemInfo_ItemType.Coin)
						currencyType = "Coin";
					else if (type == ItemTableMgr.ItemInfo_ItemType.Cash)
                        currencyType = "Cash";
					
					GAHelper.GALogEvent(GAHelper.GAEventCategory.Treasure, "Evolve", currencyType, TreasureItemData.ItemId);
					#endregion
					
					// Collects the distinct item types of the consumed materials, so each
					// inventory is refreshed once. For example, two Material sources and one
					// Treasure source yield GetMaterialList and GetTreasureList.
					List<WhatNeedToEvolveInfo> evolveItems = ItemTableMgr.instance.GetItemData(TreasureItemData.ItemId).ListWhatNeedToEvolve_Coin;
					List<ItemTableMgr.ItemInfo_ItemType> checkItemType = new List<ItemTableMgr.ItemInfo_ItemType>();
					for (int i = 0; i < evolveItems.Count; ++ i) {
						if (!checkItemType.Contains(ItemTableMgr.instance.GetItemData(evolveItems[i].SourceItemId).ItemType))
							checkItemType.Add(ItemTableMgr.instance.GetItemData(evolveItems[i].SourceItemId).ItemType);
					}

					// Cleared first so refresh calls from a previous evolve are not chained again.
					_mainReceive = null;
					for (int i = 0; i < checkItemType.Count; ++ i) {
						switch (checkItemType[i]) {
						case ItemTableMgr.ItemInfo_ItemType.Treasure:
							_mainReceive += PlayerDataMgr.instance.GetTreasureList;
							break;
							
						case ItemTableMgr.ItemInfo_ItemType.Material:
							_mainReceive += PlayerDataMgr.instance.GetMaterialList;
							break;
							
						case ItemTableMgr.ItemInfo_ItemType.Character:
							_mainReceive += PlayerDataMgr.instance.GetCharacterList;
							break;
							
						// ConsumableItem and ExpPotion share one refresh; other types add nothing.
						case ItemTableMgr.ItemInfo_ItemType.ConsumableItem:	case ItemTableMgr.ItemInfo_ItemType.ExpPotion:
							_mainReceive += PlayerDataMgr.instance.GetConsumableItemList;
							break;
						}
					}
					
					// Reloads the treasure by UID so IsEvolve and other fields reflect the server
					// result.
					TreasureItemData = PlayerData.instance.GetUserTreasureList().Find(items => items.UID == TreasureItemData.UID);
					
					#region Check Quest
					// Counts one treasure evolve toward quest progress.
					UserBehaviorMgr.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.EvolveCount_Treasures, 1, TreasureItemData.ItemId);
					#endregion
					
					// The effect and the result popup run only when at least one refresh was
					// chained.
					if (_mainReceive != null) {
						// The chained requests all receive this callback; the effect starts only
						// for the first inventory that succeeds.
						bool effectStarted = false;
						_mainReceive((pAck, success2)=>{
							if (success2 && !effectStarted){
								effectStarted = true;
								PlayerData.instance.ActiveAnimation(true);
								SoundMgr.PlaySound2D (ESOUND_TYPE.UI, "TreasureEnhance");
								StartCoroutine(OnEvolveEffect());
							}
						});	
					}	
				}
			});
		}
	}
	
	/// <summary>
	/// Shows the effect for 3 seconds, then re-enables the buttons. IsEvolve equal to 1 opens the
	/// success popup and clears the view; any other value re-reads prices and materials and opens
	/// the fail popup. One second later the effect is hidden and the animation flag is cleared.
	/// </summary>
	private IEnumerator OnEvolveEffect () {
		EvolveEffect.SetActive(true);
		yield return new WaitForSeconds(3f);
		sp_btn_CoinBtn.interactable = sp_btn_CashBtn.interactable = true;
		
		if (TreasureItemData.IsEvolve == 1) {
			StageMgr.instance.OpenPopup("StagePopupEvolveSuccess", UTIL.Hash("Type", TreasureItemData), (str) => {});
			ClearUI();
		}
		else {
			IsEnhanceCheck();
			StageMgr.instance.OpenPopup("StagePopupEvolveFail", null, (str) => { });
		}
		
		yield return new WaitForSeconds(1f);
		EvolveEffect.SetActive(false);
		PlayerData.instance.ActiveAnimation(false);
	}

	/// <summary>
	/// Each chained refresh receives the same result callback.
	/// </summary>
	public delegate void Receive(AbstractPlayerDataStream.OnResult resultFunc);
	private Receive _mainReceive;

	/// <summary>
	/// Fills static labels from localization message ids; init calls it once.
	/// </summary>
	private void LocalInit () {
		sp_txt_Title.text          				= LocalizationMgr.GetMessage(10355);
		
		sp_txt_Emptytitle.text     				= LocalizationMgr.GetMessage(10300);
		sp_txt_EmptySelecttitle.text     		= LocalizationMgr.GetMessage(10357);
		sp_txt_EmptyIngredients.text   			= LocalizationMgr.GetMessage(10356);
		
		sp_txt_SelectTitle.text    				= LocalizationMgr.GetMessage(10300);
		sp_txt_SelectIngredients.text  			= LocalizationMgr.GetMessage(10356);
		
		sp_txt_EmptyInfo.text      				= LocalizationMgr.GetMessage(10358);
		
		sp_txt_EquipTitle.text             	    = LocalizationMgr.GetMessage(10336);
		
		sp_txt_SuccessInfo.text     		    = LocalizationMgr.GetMessage(10359);
		
		sp_txt_CoinBtnTitle.text    			= LocalizationMgr.GetMessage(10363);
		sp_txt_CashBtnTitle.text    			= LocalizationMgr.GetMessage(10364);
		
		sp_txt_CoinBtnInfo.text     			= LocalizationMgr.GetMessage(10361);
		sp_txt_CashBtnInfo.text     			= LocalizationMgr.GetMessage(10362);
		
		sp_txt_NomalSuccessInfo.text    	    = LocalizationMgr.GetMessage(10360);
	}
	
	/// <summary>
	/// Resets the view on disable so the next open starts with no selection.
	/// </summary>
	private void OnDisable () {
		ClearUI();
	}
}

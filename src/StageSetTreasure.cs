/*
 * Runs a lobby popup where the player manages treasure items: a scrollable inventory grid, three
 * equip slots that show as locked, empty or filled, and a panel for extracting several treasures
 * at once. init runs first and builds the per-slot object lists and localized labels. Each
 * OnPopupOpened then rebuilds the grid with InvenInit and the slots with SlotInit from PlayerData.
 * Button presses arrive through OnBtnClickEvent by GameObject name. Equip, take-off, slot purchase
 * and extraction go through PlayerDataMgr requests, and their success callbacks re-run InvenInit
 * and SlotInit. The methods share selection state: SelectTreasure and SelectUID for the
 * highlighted row, SelectSlotTreasure and IsTreasureEquip for slot choice, and m_ExtractTreasure
 * for rows checked for extraction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RennoTro;

// 유물 설정
public class StageSetTreasure : Stage
{
    //****** Members ******//
	static public StageSetTreasure instance;
    /// <summary>
    /// Inventory row that is currently highlighted. SelectTreasureSet sets it; SlotInit and every
    /// sort comparer un-highlight it and set it back to null. EquipSlot and the multi-extract
    /// button read it.
    /// </summary>
    public ListItemTreasure SelectTreasure;

    //inventory.
    List<PlayerData.UserTreasureItem> UserItemList;                 //보유중인 아이템 리스트
    /// <summary>
    /// Pool of ListItemTreasure rows under sp_obj_InvenHolder. InvenInit appends rows only when the
    /// pool is too short, reuses them on later refreshes, and clears the extras with InvenClear.
    /// </summary>
    ListItemManager<ListItemTreasure> m_InvenList = new ListItemManager<ListItemTreasure>();    // 인벤 리스트에 쓰일 오브젝트 매니저.
    /// <summary>
    /// UID of the last row passed to SelectTreasureSet, or -1 before any selection. It survives
    /// SlotInit and sorting, which only null SelectTreasure, so InvenInit can match a rebuilt row
    /// back to it.
    /// </summary>
    long SelectUID = -1;
    /// <summary>
    /// Slot number from 1 to 3 chosen through a slot's change or empty button; -1 when no slot is
    /// being chosen.
    /// </summary>
    public int SelectSlotTreasure = -1;                             
    /// <summary>
    /// False until the first InvenInit. That first call sorts by grade, highest first, whatever the
    /// dropdown holds; later calls use Sorting.
    /// </summary>
    bool FirstSet = false;
    /// <summary>
    /// Set by EquipTreasure while the slot arrows are being offered. While it is true, OpenSlot and
    /// putOn return without doing anything; only ClearSelectSlotUI resets it.
    /// </summary>
    bool IsTreasureEquip = false;
    /// <summary>
    /// SlotListSet appends the per-slot objects to these lists in slot order, so index 0, 1 and 2
    /// mean slots 1, 2 and 3 in SlotSet, SlotInit and TreasureIconSetSlot.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_EmptySlot = new List<GameObject>();
    [SerializeField]
    private List<GameObject> m_LockSlot = new List<GameObject>();
    [SerializeField]
    private List<GameObject> m_TreasureSlot = new List<GameObject>();
    /// <summary>
    /// Flash objects for slots 1 to 3. EquipSlot turns one on, and InActiveSlotEffect turns all of
    /// them off one second later.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_EquipEffect = new List<GameObject>();
    /// <summary>
    /// Rows checked for multi extraction. This class reads it in GetMultiExtractList, hides each
    /// row's check mark in ClearMutiUI and empties it there and when the extract panel opens.
    /// </summary>
    public List<ListItemTreasure> m_ExtractTreasure = new List<ListItemTreasure>();
    //sorting
    int Sorting = 0;
    /// <summary>
    /// The declaration order matches the dropdown option indexes: InvenSorting compares the
    /// dropdown value against these as ints, 0 through 3.
    /// </summary>
    private enum DropDownType { RARITY_UP, RARITY_DOWN, EVOLVE_UP, EVOLVE_DOWN }

    //Multi Extract
    public int m_MultiExtractItemNumber = 0;

    /// <summary>
    /// UI references used by the methods below. Apart from one guard in ClearSelectSlotUI, none of
    /// them is null-checked, so all must be assigned before init runs.
    /// </summary>
    public Dropdown sp_Drd_DropDown { get; set; }
    public Text sp_txt_DropLabel { get; set; }
    public Text sp_txt_Title { get; set; }
    public Button sp_btn_Close { get; set; }
    public Button sp_btn_Book { get; set; }
    public Button sp_btn_InvenExpand { get; set; }
    public Text sp_txt_TreasurebookTitle { get; set; }
    public Text sp_txt_MultiExtract { get; set; }
    public GameObject sp_obj_EquipSlotBlackBg { get; set; }
    public GameObject sp_obj_EquipSlotBlackBg2 { get; set; }
    public GameObject sp_obj_TreasureSlot1 { get; set; }
    public GameObject sp_obj_LockSlot1 { get; set; }
    public GameObject sp_obj_EmptySlot1 { get; set; }
    public GameObject sp_obj_EvolveMark1 { get; set; }
    public GameObject sp_obj_TreasureSlot2 { get; set; }
    public GameObject sp_obj_LockSlot2 { get; set; }
    public GameObject sp_obj_EmptySlot2 { get; set; }
    public GameObject sp_obj_EvolveMark2 { get; set; }
    public GameObject sp_obj_TreasureSlot3 { get; set; }
    public GameObject sp_obj_LockSlot3 { get; set; }
    public GameObject sp_obj_EmptySlot3 { get; set; }
    public GameObject sp_obj_EvolveMark3 { get; set; }
    public Image sp_img_SlotFrame1 { get; set; }
    public Image sp_img_SlotTreasureIcon1 { get; set; }
    public Text sp_txt_SlotTeasureName1 { get; set; }
    public Text sp_txt_SlotTreasureUpgradeCount1 { get; set; }
    public Text sp_txt_SlotTreasureInfo1 { get; set; }
    public Text sp_txt_SlotChangeTitle1 { get; set; }
    public GameObject sp_obj_SlotChageBtn1 { get; set; }
    public Text sp_txt_ReachLockTitle1 { get; set; }
    public Text sp_txt_LockLevel1 { get; set; }
    public Text sp_txt_LockCashCost1 { get; set; }
    public Image sp_img_LockCashImage1 { get; set; }
    public Text sp_txt_EmptyTitle1 { get; set; }
    public Text sp_txt_EmptyInfoTitle1 { get; set; }
    public Image sp_img_SlotFrame2 { get; set; }
    public Image sp_img_SlotTreasureIcon2 { get; set; }
    public Text sp_txt_SlotTeasureName2 { get; set; }
    public Text sp_txt_SlotTreasureUpgradeCount2 { get; set; }
    public Text sp_txt_SlotTreasureInfo2 { get; set; }
    public Text sp_txt_SlotChangeTitle2 { get; set; }
    public GameObject sp_obj_SlotChageBtn2 { get; set; }
    public Text sp_txt_ReachLockTitle2 { get; set; }
    public Text sp_txt_LockLevel2 { get; set; }
    public Text sp_txt_LockCashCost2 { get; set; }
    public Image sp_img_LockCashImage2 { get; set; }
    public Text sp_txt_EmptyTitle2 { get; set; }
    public Text sp_txt_EmptyInfoTitle2 { get; set; }
    public Image sp_img_SlotFrame3 { get; set; }
    public Image sp_img_SlotTreasureIcon3 { get; set; }
    public Text sp_txt_SlotTeasureName3 { get; set; }
    public Text sp_txt_SlotTreasureUpgradeCount3 { get; set; }
    public Text sp_txt_SlotTreasureInfo3 { get; set; }
    public Text sp_txt_SlotChangeTitle3 { get; set; }
    public GameObject sp_obj_SlotChageBtn3 { get; set; }
    public Text sp_txt_ReachLockTitle3 { get; set; }
    public Text sp_txt_LockLevel3 { get; set; }
    public Text sp_txt_LockCashCost3 { get; set; }
    public Image sp_img_LockCashImage3 { get; set; }
    public Text sp_txt_EmptyTitle3 { get; set; }
    public Text sp_txt_EmptyInfoTitle3 { get; set; }
    public GameObject sp_obj_SelectArrow1 { get; set; }
    public GameObject sp_obj_SelectArrow2 { get; set; }
    public GameObject sp_obj_SelectArrow3 { get; set; }
    public Text sp_txt_UpgradeBtnTitle { get; set; }
    public Text sp_txt_EvolveBtnTitle { get; set; }
    /// <summary>
    /// Its interactable flag is changed only in the Lock branch of SlotSet, based on how many slots
    /// are unlocked.
    /// </summary>
    public Button sp_btn_SlotOpenBtn { get; set; }
    public Text sp_txt_TreasureListTitle { get; set; }
    public Text sp_txt_OwnedTitle { get; set; }
    public Text sp_txt_OwndesCount { get; set; }
    public GameObject sp_obj_InvenHolder { get; set; }
    public GameObject sp_obj_SelectBG { get; set; }
    public Text sp_txt_SelectInfoText { get; set; }
    public GameObject sp_obj_EquipEffect01 { get; set; }
    public GameObject sp_obj_EquipEffect02 { get; set; }
    public GameObject sp_obj_EquipEffect03 { get; set; }
    public GameObject sp_obj_MultiExtact { get; set; }
    public Image sp_img_MultiFrame { get; set; }
    public Image sp_img_MultiIcon { get; set; }
    public Text sp_txt_MultiName { get; set; }
    public Text sp_txt_MultiEffect { get; set; }
    public Text sp_txt_MultiInfo { get; set; }
    public Text sp_txt_MultiSelectedInfo { get; set; }
    public Text sp_txt_MultiCost { get; set; }
    public Text sp_txt_MultiBtnTitle { get; set; }
    public Button sp_btn_Extract { get; set; }
    public GameObject sp_obj_EvolveMarkMulti { get; set; }
     
	/// <summary>
	/// Sets the static instance, then builds the slot lists and labels. SlotListSet appends, so
	/// each extra call to init would add three more entries to every slot list.
	/// </summary>
	public override void init()
	{
        StageLobby.instance.SetTitleFont(sp_txt_Title);

        instance = this;

        SlotListSet();

        LocalInit();
	}

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // InvenInit must run before SlotInit: InvenInit may re-highlight the row matching
        // SelectUID, and SlotInit then clears that highlight, so the popup opens with nothing
        // selected.
        InvenInit();
        SlotInit();
		// Records the treasure count under a PlayerPrefs key each time the popup opens.
		SaveTreaureCount();

        BuildUI.Instance.SetCanvasSortOder( gameObject.name, false );
    }
	
	public override void OnBtnClickEvent(GameObject go)
	{
        // The base handler runs first. The switch below then matches the exact GameObject name, so
        // renaming a button in the scene silently disconnects it.
        base.OnBtnClickEvent( go );

		switch( go.name )
		{
        case "sp_btn_Close":
			{
				// The popup closes before the opener's callback receives "No". The callback is
				// skipped when no opener supplied one.
				MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if(PopupCallback != null)          
                    PopupCallback("No");
            }
            break;
        case "Button_SelectClose":
            {
                // Cancels a slot choice started by a slot button: it hides both overlays and
                // forgets the chosen slot, but leaves the selected row alone.
                sp_obj_EquipSlotBlackBg2.SetActive(false);
                sp_obj_SelectBG.SetActive(false);

                SelectSlotTreasure = -1;
            }
            break;
        case "MultiExtractClose":
            {
                // Undoes what Button_MultiExtract changed: it re-enables the three header buttons
                // it disabled, then ClearMutiUI resets the panel contents and the expand row.
                sp_obj_MultiExtact.SetActive(false);
                sp_btn_Close.interactable = true;
                sp_btn_Book.interactable = true;
                sp_btn_InvenExpand.interactable = true;

                ClearMutiUI();
            }
            break;
        case "Button_TreasurePutOff1": //장착 해제
            {
                // Finds the equipped treasure whose EquipedSlotNumber matches this button's slot.
                // putOn sends a take-off request, so these buttons unequip, and they do nothing on
                // an empty slot.
                PlayerData.UserTreasureItem treasure = MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList().Find(item => item.EquipedSlotNumber == 1);

                if (treasure != null)
                    putOn(treasure);
            }
            break;
        case "Button_TreasurePutOff2":
            {
                PlayerData.UserTreasureItem treasure = MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList().Find(item => item.EquipedSlotNumber == 2);

                if (treasure != null)
                    putOn(treasure);
            }
            break;
        case "Button_TreasurePutOff3":
            {
                PlayerData.UserTreasureItem treasure = MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList().Find(item => item.EquipedSlotNumber == 3);

                if (treasure != null)
                    putOn(treasure);
            }
            break;

        case "Button_Cash1": //슬롯 오픈
            {
                // All three unlock buttons end in OpenSlot, which picks the next slot from the
                // owned slot count rather than from the button that was pressed.
                OpenSlot();
            }
            break;
        case "Button_Cash2":
            {
                    OpenSlot();
            }
            break;

        case "sp_btn_SlotOpenBtn":
            {
                OpenSlot();
            }
            break;
            
        case "sp_obj_SlotChageBtn1":
        case "Image_Empty1":
            {
                // This is a two-step flow. If the slot's arrow is hidden, the first press shows
                // the overlays and records slot 1. Once EquipTreasure(true) has shown the arrow, a
                // press equips SelectTreasure into slot 1.
                if (!sp_obj_SelectArrow1.activeSelf)
                {
                    sp_obj_EquipSlotBlackBg2.SetActive(true);
                    sp_obj_SelectBG.SetActive(true);
                    SelectSlotTreasure = 1;
                }
                else
                {
                    EquipSlot(1);
                }
            }
            break;
        case "sp_obj_SlotChageBtn2":
        case "Image_Empty2":
            {
                if (!sp_obj_SelectArrow2.activeSelf)
                {
                    sp_obj_EquipSlotBlackBg2.SetActive(true);
                    sp_obj_SelectBG.SetActive(true);
                    SelectSlotTreasure = 2;
                }
                else
                {
                    EquipSlot(2);
                }
            }
            break;
        case "sp_obj_SlotChageBtn3":
        case "Image_Empty3":
            {
                if (!sp_obj_SelectArrow3.activeSelf)
                {
                    sp_obj_EquipSlotBlackBg2.SetActive(true);
                    sp_obj_SelectBG.SetActive(true);
                    SelectSlotTreasure = 3;
                }
                else
                {
                    EquipSlot(3);
                }
            }
            break;
        case "Button_Upgrade": //강화
            {
                // Upgrade, book, evolve and inventory-expand open other popups with empty
                // callbacks, so nothing here is redrawn when they close.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageEnhanceTreasure", null, delegate (string str)
                {

                });
            }
            break;
            
        case "sp_btn_Book":
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StageSetTreasureBook", null, delegate (string str)
                {

                });
            }
            break;

        case "Button_Evolve": //진화
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StageEvolveTreasure", null, delegate (string str)
                {

                });
            }
            break;

        case "sp_btn_InvenExpand": //인벤토리확장
            {
                MonoSingleton<StageMgr>.instance.OpenPopup("StageTreasureExtendInven", null, delegate (string str)
                {

                });
            }
            break;

        case "Button_MultiExtract": // 유물 다중 추출
            {
                // Acts only when the panel is hidden. Before showing it, this branch disables the
                // header buttons and the last row in the pool and forgets earlier checks. Indexing
                // the last row needs InvenInit to have filled the pool already.
                if (!sp_obj_MultiExtact.activeSelf)
                {
                    sp_btn_Close.interactable = false;
                    sp_btn_Book.interactable = false;
                    sp_btn_InvenExpand.interactable = false;
                    m_InvenList.GetList()[m_InvenList.GetList().Count - 1].SetExpandEnable(false);
                    m_ExtractTreasure.Clear();
                    sp_obj_MultiExtact.SetActive(true);
                    if(SelectTreasure != null)
                    {
                        // A highlighted row seeds the panel with its details, loses its highlight
                        // and is passed to ExtractTreasure on the row. Without a selection the
                        // panel shows its empty state.
                        MultiTreasureInit(SelectTreasure.GetTreasureInfo());
                        SelectTreasure.IsSelect(false);
                        SelectTreasure.ExtractTreasure();
                    }
                    else
                    {
                        MultiTreasureInit(null);
                    }
                }
            }
            break;

        case "sp_obj_SelectArrow1":
        case "sp_obj_SelectArrow2":
        case "sp_obj_SelectArrow3":
            {
                // The common prefix "sp_obj_SelectArrow" is 18 characters long, so Substring(18)
                // leaves the digit. For example, "sp_obj_SelectArrow2" gives "2" and calls
                // EquipSlot(2).
                EquipSlot(int.Parse(go.name.Substring(18)));
            }
            break;

        case "sp_btn_Extract":
            ExecutionExtract();
            break;
        }
	}

    /// <summary>
    /// Asks for confirmation first. Only on "Yes" does it build the request from m_ExtractTreasure
    /// and send it; a failed request changes nothing on screen.
    /// </summary>
    private void ExecutionExtract()
    {
        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50061)), delegate (string str)
        {
            if (str == "Yes")
            {
                List<PlayerData.UserItem> _MultiExtractList = GetMultiExtractList();

                MonoSingleton<PlayerDataMgr>.instance.Extract(_MultiExtractList, delegate (TangentFramework.HttpNetwork.Packet p, bool success)
                {
                    if (success == true)
                    {
                        // Reports one quest event per extracted item, with that item's ItemId and
                        // a count of 1. Three checked rows give three events.
                        for(int i = 0; i < _MultiExtractList.Count; ++i)
                            MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BringCount_SpecificItem, 1, _MultiExtractList[i].ItemId);

                        // The result message reads m_MultiExtractItemNumber before ClearMutiUI
                        // resets it to 0, so this line must stay above the reset.
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50062, m_MultiExtractItemNumber)), delegate (string str2) { });
                        ClearMutiUI();
                        InvenInit();
                        SlotInit();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Returns the extract panel to its empty state. MultiTreasureInit(null) disables the extract
    /// button, the expand row becomes usable again, and the selected and cost texts show zero.
    /// </summary>
    private void ClearMutiUI()
    {
        MultiTreasureInit(null);
        m_InvenList.GetList()[m_InvenList.GetList().Count - 1].SetExpandEnable(true);
        m_MultiExtractItemNumber = 0;
        sp_txt_MultiSelectedInfo.text = LocalizationMgr.GetMessage(10342, 0);
        sp_txt_MultiCost.text = m_MultiExtractItemNumber.ToString();
        // Check marks are hidden on every row before the list is emptied; clearing first would
        // leave the marks showing on rows nobody tracks any more.
        for (int i =0; i < m_ExtractTreasure.Count; ++i)
        {
            m_ExtractTreasure[i].sp_obj_ExtractCheck.SetActive(false);
        }
        m_ExtractTreasure.Clear();
        // Gives back the highlight that Button_MultiExtract removed when it opened the panel.
        if (SelectTreasure != null)
        {
            SelectTreasure.IsSelect(true);
        }
    }

    public override void OnDropdownValueChanged(GameObject go, int value)
    {
        switch(go.name)
        {
            case "sp_Drd_DropDown":
                {
                    // Sorting keeps the dropdown index for later refreshes. InvenInit fetches the
                    // list again and, since FirstSet is already true by then, sorts it again with
                    // this same index before redrawing.
                    Sorting = value;
                    InvenSorting(Sorting);
                    InvenInit();
                }
                break;
        }
    }

    /// <summary>
    /// Builds a new UserItem per checked row from its ItemId and UID, in check order. It returns an
    /// empty list when nothing is checked.
    /// </summary>
    public List<PlayerData.UserItem> GetMultiExtractList()
    {
        List<PlayerData.UserItem> userlist = new List<PlayerData.UserItem>();

        for(int i = 0; i < m_ExtractTreasure.Count; ++i)
        {
            userlist.Add(new PlayerData.UserItem(m_ExtractTreasure[i].GetTreasureInfo().ItemId, m_ExtractTreasure[i].GetTreasureInfo().UID));
        }

        return userlist;
    }

    /// <summary>
    /// With an item, the panel shows its name, icon, grade colors, description and ability text,
    /// and enables extraction. With null, it hides the name, icon and effect block and disables the
    /// extract button.
    /// </summary>
    public void MultiTreasureInit(PlayerData.UserTreasureItem item)
    {
        if (item != null)
        {
            ItemInfo Itemdata = MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId);
            bool IsEvolve = false;
            sp_txt_MultiName.gameObject.SetActive(true);
            sp_img_MultiIcon.gameObject.SetActive(true);
            // IsEvolve 0 selects the base name and icon. Any other value switches to the evolved
            // name and icon and shows the evolve mark.
            if (item.IsEvolve == 0)
            {
                sp_obj_EvolveMarkMulti.SetActive(false);
                sp_txt_MultiName.text = Itemdata.Name;
                sp_img_MultiIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(Itemdata.Icon);
            }
            else
            {
                sp_obj_EvolveMarkMulti.SetActive(true);
                sp_txt_MultiName.text = Itemdata.EvolveName;
                sp_img_MultiIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(Itemdata.EvloveIcon);
                IsEvolve = true;
            }

            sp_txt_MultiEffect.transform.parent.gameObject.SetActive(true);
            // The item grade, cast to int, drives the frame and name coloring. The null branch
            // below passes 0 and no text to reset the frame alone.
            StageLobby.instance.SetIcon_ItemIconColorSet_Handler((int)Itemdata.Grade, sp_img_MultiFrame, sp_txt_MultiName);
            sp_txt_MultiCost.text = m_MultiExtractItemNumber.ToString();
            sp_txt_MultiInfo.text = Itemdata.Description;
            sp_btn_Extract.interactable = true;
            // IsEvolve is true here exactly when the evolved branch ran, so the evolve ability
            // line is added only for evolved treasures.
            SetEquippedEffect(StageLobby.SortStringTextSize.TreasureMulti, sp_txt_MultiInfo, IsEvolve, item);
        }
        else
        {
            sp_btn_Extract.interactable = false;
            sp_txt_MultiInfo.text = LocalizationMgr.GetMessage(10343);
            sp_txt_MultiCost.text = "0";
            sp_txt_MultiEffect.transform.parent.gameObject.SetActive(false);
            sp_obj_EvolveMarkMulti.SetActive(false);
            sp_txt_MultiName.gameObject.SetActive(false);
            sp_img_MultiIcon.gameObject.SetActive(false);

            StageLobby.instance.SetIcon_ItemIconColorSet_Handler(0, sp_img_MultiFrame, null);
        }
    }

    /// <summary>
    /// The slot bought is always the table row whose Step equals the owned slot count plus one.
    /// While the slot arrows are showing, the method returns at once.
    /// </summary>
    private void OpenSlot()
    {
        if (IsTreasureEquip == true)
            return;

        // A row still above the player's level means buying early. Example: with 1 slot owned at
        // level 10 and a Step 2 row needing level 20, this Find succeeds and the cash price
        // applies. At level 25 it fails, and the fallback finds the same row priced in coin.
        ExtendInvenInfo openTarget = MonoSingleton<ExtendInvenTableMgr>.instance.GetExtendInvenList(ExtendInvenTableMgr.Extend_Type.TreasureSlot).Find(item => item.LevelLimit > MonoSingleton<PlayerData>.instance.PlayerLevel && item.Step == MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber + 1);
        int pricetype = 0;    // 0 == Coin 1 == Cash

        // 해당 슬롯오픈이 레벨 오픈이면 골드가격, 레벨제한이 없으면 다이아 가격.
        if (openTarget != null)
            pricetype = 1;
        else
            openTarget = MonoSingleton<ExtendInvenTableMgr>.instance.GetExtendInvenList(ExtendInvenTableMgr.Extend_Type.TreasureSlot).Find(item => item.Step == MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber + 1);

        // Whether the player can pay is decided now, from the current Coin or Cash, before the
        // confirmation appears. The callback uses this captured result.
        bool money = false;
        int price = 0;

        if (pricetype == 0)
        {
            if (openTarget.CoinPrices <= MonoSingleton<PlayerData>.instance.Coin)
                money = true;

            price = openTarget.CoinPrices;
        }
        else
        {
            if (openTarget.CashPrices <= MonoSingleton<PlayerData>.instance.Cash)
                money = true;

            price = openTarget.CashPrices;
        }

        //50024  다이아몬드  {2}필요합니다.. 이게 맞는 문구, 
        //50072 골드.{1}필요합니다.
        string content = LocalizationMgr.GetMessage(50024, price);

        if (pricetype == 0)
            content = LocalizationMgr.GetMessage(50072, price);

        // On "Yes" with enough funds, this sends ExtendTreasureSlot with the price type, then
        // redraws the slots and reports the quest on success. Without enough funds it offers a
        // second popup for the matching currency.
        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", content), delegate (string str)
        {
            if (str == "Yes")
            {
                if (money == true)
                {
                    MonoSingleton<PlayerDataMgr>.instance.ExtendTreasureSlot(pricetype, delegate (TangentFramework.HttpNetwork.Packet p, bool success)
                    {
                        if (success == true)
                        {
                            SlotInit();
                            MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BuyTreasureSlot, 1);
                        }
                    });
                }
                else
                {
                    string Basiccontent = LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData(2).Name);

                    if (pricetype == 0)
                        Basiccontent = LocalizationMgr.GetMessage(50025, MonoSingleton<ItemTableMgr>.instance.GetItemData(1).Name);

                    MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", Basiccontent), delegate (string str2)
                    {
                        if (str2 == "Yes")
                        {
                            // Closes every popup, this one included, before opening the shop on
                            // the "Gold" or "Diamond" tab that matches the missing currency.
                            MonoSingleton<StageMgr>.instance.CloseAllPopup();

                            if (pricetype == 0)
                                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Gold"), delegate (string str3) { });
                            else
                                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "Diamond"), delegate (string str3) { });
                        }
                    });
                    
                }
            }
        });
    }

    /// <summary>
    /// Visual state of one equip slot. SlotSet shows exactly one of the three objects for a slot.
    /// </summary>
    private enum SlotState { Empty, Lock, Treasure }
    /// <summary>
    /// Writes rich-text ability lines for a treasure into txt. Item data comes from the user item,
    /// or from iteminfo when no user item is given. Each ability's '^'-separated format arguments
    /// are resolved, inserted into its localized description, given line-start padding and wrapped
    /// by GetSortStringInfo. An evolve line follows when requested. When the item has no ability
    /// list, only a log line is written and txt is left empty.
    /// </summary>
    public void SetEquippedEffect(StageLobby.SortStringTextSize sizetype, Text txt, bool IsEvolve, PlayerData.UserTreasureItem m_UserIteminfo, ItemInfo iteminfo = null, int textsize = 35, bool color = false, bool tabEvolve = false, string arrowcolor = "<color=#401F0AFF>", string[] deletformet = null)
    {
        List<ItemAbilityInfo> m_iteminfo = null;

        // txt starts empty. Before each GetSortStringInfo call txt holds only the arrow marker,
        // and the text gathered in str replaces it only at the end.
        txt.text = string.Empty;
        string str = string.Empty;
        List<TreasureEvolveResultInfo> iteminfoevolve = null;


        if (m_UserIteminfo == null)
        {
            if (iteminfo != null)
            {
                m_iteminfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(iteminfo.ItemId).ListItemAbility;
                iteminfoevolve = MonoSingleton<ItemTableMgr>.instance.GetItemData(iteminfo.ItemId).ListTreasureEvolveResult;
            }
        }
        else
        {
            ItemInfo userItemInfot = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_UserIteminfo.ItemId);
            if (userItemInfot != null)
            {
                m_iteminfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_UserIteminfo.ItemId).ListItemAbility;
                iteminfoevolve = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_UserIteminfo.ItemId).ListTreasureEvolveResult;
            }
        }

        if (m_iteminfo != null)
        {
            foreach (ItemAbilityInfo info in m_iteminfo)
            {
                string[] Formats = new string[1];
                int distinction = 0;
                // distinction 2 for the detail-book layout and 0 otherwise. It is passed to every
                // ability lookup so they all read the same table variant.
                if (sizetype == StageLobby.SortStringTextSize.TreasureDetailBook)
                {
                    distinction = 2;
                }
                string formatString = MonoSingleton<ItemLocalizationTableMgr>.instance.GetStringFormat(ItemLocalizationTableMgr.TableName.ItemAbilitySkillDescription, info.ItemAbilityId, distinction);

                string final = string.Empty;

                if (formatString != null)
                {
                    Formats = formatString.Split('^');

                    // An empty format string splits into one empty element. That ability then adds
                    // nothing to the output at all.
                    if(Formats[0]!=string.Empty)
                    {

                        Formats = MonoSingleton<ItemLocalizationTableMgr>.instance.GetFormatsString(Formats, m_UserIteminfo, iteminfo, info.ItemAbilityId, distinction);
                  

                    bool delettext = true;

                    if (deletformet != null)
                    {

                        // Positions are compared in order, and one mismatch clears the flag.
                        // Example: deletformet ["0"] with Formats ["0","5"] checks only index 0,
                        // so the line turns red; Formats ["3"] keeps it normal. Positions beyond
                        // Formats' length are not compared.
                        for (int i = 0; i < deletformet.Length; ++i)
                        {
                            if (Formats.Length > i)
                            {
                                if (Formats[i].ToString() != deletformet[i])
                                {
                                    delettext = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        delettext = false;
                    }


                        txt.text = arrowcolor + "<size=" + textsize.ToString() + ">▶</size></color>";

                        // The translated description is written onto info itself. The branch that
                        // handles a missing format string reads it from there.
                        info.AbilitySkillDescription = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemAbilitySkillDescription, info.ItemAbilityId, distinction);
                        if (!string.IsNullOrEmpty(info.AbilitySkillDescription))
                        {
                            TryFormat(info.AbilitySkillDescription, out final, Formats);
                            final = SetTextSort(final, sizetype);
                            if (delettext == true)
                            {
                                str += "<color=#ff0048>" + StageLobby.instance.GetSortStringInfo(txt, final, sizetype) + "</color>";

                            }
                            else
                            {
                                str += StageLobby.instance.GetSortStringInfo(txt, final, sizetype);
                            }
                        }
                    }
                }
                else
                {
                    // With no format entry, the description already on info is used, with a single
                    // null argument, which string.Format renders as empty for {0}.
                    txt.text = arrowcolor + "<size=" + textsize.ToString() + ">▶</size></color>";
                    TryFormat(info.AbilitySkillDescription, out final, Formats);
                    final = SetTextSort(final, sizetype);
                    str += StageLobby.instance.GetSortStringInfo(txt, final, sizetype);
                }
            }
            string evolveabilityText = string.Empty;
            if (tabEvolve || IsEvolve)
            {
                string[] formats;
                
                // The evolve lookup uses the user item's IsEvolve as its variant, 0 when there is
                // no user item and also for the detail-book layout.
                int isEvolve = m_UserIteminfo != null ? m_UserIteminfo.IsEvolve : 0;
                if (sizetype == StageLobby.SortStringTextSize.TreasureDetailBook)
                {
                    isEvolve = 0;
                }

                // Only the first evolve result entry is used. The item must have at least one such
                // entry whenever tabEvolve or IsEvolve is true.
                formats = MonoSingleton<ItemLocalizationTableMgr>.instance.GetStringFormat(ItemLocalizationTableMgr.TableName.ItemEvolveDescription, iteminfoevolve[0].ItemAbilityId, isEvolve).Split('^');
                if (formats != null)
                { 
                    formats = MonoSingleton<ItemLocalizationTableMgr>.instance.GetFormatsString(formats, m_UserIteminfo, iteminfo, iteminfoevolve[0].ItemAbilityId, isEvolve);
                }

                string abilityString = MonoSingleton<ItemLocalizationTableMgr>.instance.GetTranslateString(ItemLocalizationTableMgr.TableName.ItemEvolveDescription, iteminfoevolve[0].ItemAbilityId, isEvolve);

                string final = string.Empty;

                // If the evolve description is empty, final stays empty but an evolve entry,
                // colored or not, is still appended.
                if (formats.Length > 0 && !string.IsNullOrEmpty(abilityString))
                {
                    TryFormat(abilityString, out final, formats);

                    final = SetTextSort(final, sizetype);
                }

                txt.text = arrowcolor + "<size=" + textsize.ToString() + ">▶</size></color>";

                if (color)
                {
                    evolveabilityText = "<color=#FF85ECFF>" + StageLobby.instance.GetSortStringInfo(txt, final, sizetype) + "</color>";
                }
                else
                {
                    evolveabilityText = StageLobby.instance.GetSortStringInfo(txt, final, sizetype);
                }
                str += evolveabilityText;
            }
            txt.text = str;
        }
        else { CLog.Log("treasure info null"); }
    }

    /// <summary>
    /// Wraps string.Format and turns a FormatException into an empty result and false. Example:
    /// "Attack +{0}%" with ["15"] gives "Attack +15%", while "{2}" with two args fails. The callers
    /// here use result and ignore the return value.
    /// </summary>
    public bool TryFormat(string format, out string result, params string[] args)
    {
        try
        {
            result = string.Format(format, args);
            return true;
        }
        catch (FormatException)
        {
            result = string.Empty;
            return false;
        }
    }

    /// <summary>
    /// Puts SetTextEmpty(size) after every newline, so each continuation line starts with that
    /// padding. Example: "A\nB\nC" becomes "A\n" + pad + "B\n" + pad + "C". Text without a newline
    /// is returned unchanged.
    /// </summary>
    private string SetTextSort(string str, StageLobby.SortStringTextSize size)
    {
        string final = string.Empty;


        while (str.IndexOf("\n") >= 0)
        {
            int strIndex = str.IndexOf("\n");

            final += str.Substring(0, strIndex+1);
            final += StageLobby.instance.SetTextEmpty(size);
            str = str.Remove(0, strIndex + 1);
        }
        final += str;

        return final;
    }

    /// <summary>
    /// The loop overwrites number each pass, so the result is the first Number of the last extract
    /// entry. Entries [{5}] and [{8}] give 8. With no entries, or an empty list, the result is 0.
    /// </summary>
    public int GetExtractItemNumber(int SourceItem)
    {
        List<ExtractInfo> extractinfo = MonoSingleton<ExtractTableMgr>.instance.GetExtractList(SourceItem);
        int number = 0;
        if (extractinfo.Count > 0)
        {
            for (int i = 0; i < extractinfo.Count; ++i)
            {
                number = extractinfo[i].ListExtractNumber[0].Number;
            }
        }

        return number;
    }
    
    /// <summary>
    /// Despite the name, this sends a take-off request for the treasure's UID and redraws the grid
    /// and slots on success. While the slot arrows are showing, the method returns at once.
    /// </summary>
    void putOn(PlayerData.UserTreasureItem treasure)
    {
        if (IsTreasureEquip == true)
            return;

        MonoSingleton<PlayerDataMgr>.instance.TakeOffTreasure(treasure.UID, delegate (TangentFramework.HttpNetwork.Packet p, bool success)
        {
            if (success == true)
            {
                InvenInit();
                SlotInit();
            }
        });
    }

    //sorting
    private void InvenSorting(int value)
    {
        // Maps the dropdown index to a comparer. Any other value leaves the list order untouched.
        // Each comparer also clears the selection highlight.
        switch (value)
        {
            case (int)DropDownType.RARITY_UP:
                UserItemList.Sort(CompareUpTreasure);
                break;
            case (int)DropDownType.RARITY_DOWN:
                UserItemList.Sort(CompareDownTreasure);
                break;
            case (int)DropDownType.EVOLVE_UP:
                UserItemList.Sort(CompareEvolveTreasure);
                break;
            case (int)DropDownType.EVOLVE_DOWN:
                UserItemList.Sort(CompareNotEvolveTreasure);
                break;
        }
    }

    /// <summary>
    /// Needs SelectTreasure to be set. A row showing the passive mark triggers a notice and a reset
    /// of the slot UI, and no request is sent.
    /// </summary>
    public void EquipSlot(int slotindex)
    {
        if(SelectTreasure.sp_obj_PassiveMark.activeSelf)
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50081)), delegate (string str2) { });

            ClearSelectSlotUI();
            return;
        }
            

        MonoSingleton<PlayerDataMgr>.instance.PutOnTreasure(SelectTreasure.GetTreasureInfo().UID, slotindex, delegate (TangentFramework.HttpNetwork.Packet p, bool success)
        {
            if (success == true)
            {
                SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "TreasureEquip");
                // SelectTreasure is read here before SlotInit below sets it to null, so the
                // analytics call must stay ahead of the redraw.
                GAHelper.GALogEvent(GAHelper.GAEventCategory.Treasure, "Select", String.Empty, SelectTreasure.GetTreasureInfo().ItemId);
                // Slot numbers are 1-based and the effect list is 0-based, so slot 1 lights
                // m_EquipEffect[0].
                m_EquipEffect[slotindex - 1].SetActive(true);
                // Invoke finds the method by its string name, so renaming InActiveSlotEffect would
                // silently stop the flash from being hidden.
                Invoke("InActiveSlotEffect", 1.0f);
                ClearSelectSlotUI();
                InvenInit();
                SlotInit();
                MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.EquipTreasure, 1);
            }
        });
    }

    /// <summary>
    /// Ends slot selection. It resets IsTreasureEquip, shows the change buttons, hides the arrows
    /// and overlays, and forgets the slot. When the arrow reference is unassigned, nothing is
    /// reset, IsTreasureEquip included.
    /// </summary>
    private void ClearSelectSlotUI()
    {
        if (sp_obj_SelectArrow2 == null)
            return;

        IsTreasureEquip = false;
        sp_obj_SlotChageBtn1.SetActive(true);
        sp_obj_SlotChageBtn2.SetActive(true);
        sp_obj_SlotChageBtn3.SetActive(true);
        sp_obj_SelectArrow1.SetActive(false);
        sp_obj_SelectArrow2.SetActive(false);
        sp_obj_SelectArrow3.SetActive(false);
        sp_obj_EquipSlotBlackBg.SetActive(false);
        sp_obj_SelectBG.SetActive(false);
        sp_obj_EquipSlotBlackBg2.SetActive(false);
        SelectSlotTreasure = -1;
    }

    void InActiveSlotEffect()
    {
        // Hides all the flashes, not only the slot that was just equipped.
        for (int i = 0; i < m_EquipEffect.Count; ++i)
        {
            m_EquipEffect[i].SetActive(false);
        }
    }

    // 내림차순(높)
    int CompareUpTreasure(PlayerData.UserTreasureItem item1, PlayerData.UserTreasureItem item2)
    {
        // Clearing the selection inside a comparer means it happens on every comparison List.Sort
        // makes, not once per sort.
        if (SelectTreasure != null)
        {
            SelectTreasure.IsSelect(false);
        }
        SelectTreasure = null;

        // Higher grade comes first. With equal grades a larger UID comes first.
        if (GetTreasureInfo(item1).Grade > GetTreasureInfo(item2).Grade)
            return -1;
        else if (GetTreasureInfo(item1).Grade < GetTreasureInfo(item2).Grade)
            return 1;
        // Ties order by UID, larger first. For example, with equal grades, UID 9 comes before UID
        // 7.
        return item2.UID.CompareTo(item1.UID);
    }


    // 오름차순(낮)
    int CompareDownTreasure(PlayerData.UserTreasureItem item1, PlayerData.UserTreasureItem item2)
    {
        if (SelectTreasure != null)
        {
            SelectTreasure.IsSelect(false);
        }
        SelectTreasure = null;

        // Lower grade comes first. Ties still put the larger UID first, as in the grade-descending
        // comparer.
        if (GetTreasureInfo(item1).Grade < GetTreasureInfo(item2).Grade)
            return -1;
        else if (GetTreasureInfo(item1).Grade > GetTreasureInfo(item2).Grade)
            return 1;
        return item2.UID.CompareTo(item1.UID);
    }

    //진화
    int CompareEvolveTreasure(PlayerData.UserTreasureItem item1, PlayerData.UserTreasureItem item2)
    {
        if (SelectTreasure != null)
        {
            SelectTreasure.IsSelect(false);
        }
        SelectTreasure = null;

        // A larger IsEvolve value comes first, so evolved treasures lead, and ties fall back to
        // larger UID first.
        if (item1.IsEvolve > item2.IsEvolve)
            return -1;
        else if (item1.IsEvolve < item2.IsEvolve)
            return 1;
        return item2.UID.CompareTo(item1.UID);
    }

    //미진화
    int CompareNotEvolveTreasure(PlayerData.UserTreasureItem item1, PlayerData.UserTreasureItem item2)
    {
        if (SelectTreasure != null)
        {
            SelectTreasure.IsSelect(false);
        }
        SelectTreasure = null;

        // Mirrors the comparer above: a smaller IsEvolve value comes first, and ties still put the
        // larger UID first.
        if (item1.IsEvolve < item2.IsEvolve)
            return -1;
        else if (item1.IsEvolve > item2.IsEvolve)
            return 1;
        return item2.UID.CompareTo(item1.UID);
    }

    ItemInfo GetTreasureInfo(PlayerData.UserTreasureItem item)
    {
        // A fresh table lookup by ItemId, made for both items on every comparison during a grade
        // sort.
        return MonoSingleton<ItemTableMgr>.instance.GetItemData(item.ItemId);
    }
	
	// 초기화
	void LocalInit()
	{
        // Dropdown options take consecutive message ids, so four options get 10382 to 10385. The
        // closed label shows the first one.
        for(int i = 0; i < sp_Drd_DropDown.options.Count; ++i)
        {
            sp_Drd_DropDown.options[i].text = LocalizationMgr.GetMessage(10382 + i);
        }
        sp_txt_DropLabel.text = LocalizationMgr.GetMessage(10382);
        sp_txt_Title.text = LocalizationMgr.GetMessage(10300);
        sp_txt_ReachLockTitle1.text = LocalizationMgr.GetMessage(10330);
        sp_txt_EmptyTitle1.text = LocalizationMgr.GetMessage(10328);
        sp_txt_EmptyInfoTitle1.text = LocalizationMgr.GetMessage(10329);
        sp_txt_ReachLockTitle2.text = LocalizationMgr.GetMessage(10330);
        sp_txt_EmptyTitle2.text = LocalizationMgr.GetMessage(10328);
        sp_txt_EmptyInfoTitle2.text = LocalizationMgr.GetMessage(10329);
        sp_txt_ReachLockTitle3.text = LocalizationMgr.GetMessage(10330);
        sp_txt_EmptyTitle3.text = LocalizationMgr.GetMessage(10328);
        sp_txt_EmptyInfoTitle3.text = LocalizationMgr.GetMessage(10329);
        sp_txt_EvolveBtnTitle.text = LocalizationMgr.GetMessage(10308);
        sp_txt_UpgradeBtnTitle.text = LocalizationMgr.GetMessage(10334);
        sp_txt_TreasureListTitle.text = LocalizationMgr.GetMessage(10333);
        sp_txt_OwnedTitle.text = LocalizationMgr.GetMessage(10332);
        sp_txt_SelectInfoText.text = LocalizationMgr.GetMessage(10341);
        sp_txt_MultiEffect.text = LocalizationMgr.GetMessage(10336);
        sp_txt_MultiSelectedInfo.text = LocalizationMgr.GetMessage(10342,0);
        sp_txt_MultiBtnTitle.text = LocalizationMgr.GetMessage(10340);
        sp_txt_TreasurebookTitle.text = LocalizationMgr.GetMessage(10375);
        sp_txt_MultiExtract.text = LocalizationMgr.GetMessage(10376);
    }

    /// <summary>
    /// Redraws the three slots from PlayerData. Slots numbered above the owned slot count show
    /// locked; the others show the treasure equipped there, or empty. Example: with 2 slots owned,
    /// slots 1 and 2 are filled or empty and slot 3 is locked.
    /// </summary>
    public void SlotInit()
    {
        if (SelectTreasure != null)
        {
            SelectTreasure.IsSelect(false);
        }
        SelectTreasure = null;

        for (int i = 0; i < m_TreasureSlot.Count; ++i)
        {
            // EquipSlot Setting
            if (i >= MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber)
            {
                SlotSet(SlotState.Lock, i);
            }
            else
            {
                PlayerData.UserTreasureItem treasure = MonoSingleton<PlayerData>.instance.GetEquipUserTreasureList().Find(item => item.EquipedSlotNumber == i + 1);

                if (treasure == null)
                {
                    SlotSet(SlotState.Empty, i);
                }
                else
                {
                    SlotSet(SlotState.Treasure, i, treasure);
                }
            }
        }
    }

    /// <summary>
    /// Sets IsTreasureEquip and the dark overlay whenever any slot objects exist, even when equip
    /// is false; ClearSelectSlotUI is what resets them. Arrows change only on unlocked slots.
    /// </summary>
    public void EquipTreasure(bool equip)
    {
        if (m_TreasureSlot.Count > 0)
        {
            IsTreasureEquip = true;

            sp_obj_EquipSlotBlackBg.SetActive(true);
        }

        for (int i = 0; i < m_TreasureSlot.Count; ++i)
        {
            if (i < MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber)
            {
                switch (i + 1)
                {
                    case 1:
                        sp_obj_SelectArrow1.SetActive(equip);
                        break;
                    case 2:
                        sp_obj_SelectArrow2.SetActive(equip);
                        break;
                    case 3:
                        sp_obj_SelectArrow3.SetActive(equip);
                        break;
                }
            }
        }
    }

    void SlotSet(SlotState state, int index, PlayerData.UserTreasureItem treasure = null)
    {
        // All three state objects are hidden first, so exactly one is visible when the switch
        // ends.
        m_LockSlot[index].SetActive(false);
        m_TreasureSlot[index].SetActive(false);
        m_EmptySlot[index].SetActive(false);
        switch (state)
        {
            case SlotState.Empty:
                m_EmptySlot[index].SetActive(true);
                break;
            case SlotState.Lock:
                m_LockSlot[index].SetActive(true);
                // With one slot owned, locked slot index 2 disables the unlock button. With two
                // owned, any locked slot enables it. Otherwise it keeps its current state.
                // Example: owning 1 slot, index 1 leaves it unchanged and index 2 disables it.
                if(index == 2 && MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber == 1)
                sp_btn_SlotOpenBtn.interactable = false;
                else if(MonoSingleton<PlayerData>.instance.m_TreasureSlotNumber == 2)
                sp_btn_SlotOpenBtn.interactable = true;
                LockSlotSet(index);
                break;
            case SlotState.Treasure:
                m_TreasureSlot[index].SetActive(true);
                TreasureIconSetSlot(index, treasure);
                break;
        }
    }

    /// <summary>
    /// Reads the slot-extension table row at the same position as the slot, whereas OpenSlot looks
    /// its row up by Step. Indexes outside 0 to 2 return before any text is written.
    /// </summary>
    void LockSlotSet(int index)
    {
        Text ReachLevelText, LockCashCost;
        Image LockCashCostIcon;
        List<ExtendInvenInfo> m_ExtendTreasureSlot = MonoSingleton<ExtendInvenTableMgr>.instance.GetExtendInvenList(ExtendInvenTableMgr.Extend_Type.TreasureSlot);
        ExtendInvenInfo m_ExtendSlot = m_ExtendTreasureSlot[index];

        switch (index)
        {
            case 0:
                ReachLevelText = sp_txt_LockLevel1;
                LockCashCostIcon = sp_img_LockCashImage1;
                LockCashCost = sp_txt_LockCashCost1;
                break;
            case 1:
                ReachLevelText = sp_txt_LockLevel2;
                LockCashCostIcon = sp_img_LockCashImage2;
                LockCashCost = sp_txt_LockCashCost2;
                break;
            case 2:
                ReachLevelText = sp_txt_LockLevel3;
                LockCashCostIcon = sp_img_LockCashImage3;
                LockCashCost = sp_txt_LockCashCost3;
                break;
            default:
                return;
        }

        ReachLevelText.text = LocalizationMgr.GetMessage(10331, m_ExtendSlot.LevelLimit);
        // Mirrors OpenSlot's pricing. Below the level limit the cash price shows on the icon set
        // in the scene; otherwise the icon switches to the coin sprite and the coin price shows.
        if(m_ExtendSlot.LevelLimit > MonoSingleton<PlayerData>.instance.PlayerLevel)
        {
            LockCashCost.text = m_ExtendSlot.CashPrices.ToString();
        }
        else
        {
            LockCashCostIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite("icon_coin_71");
            LockCashCost.text = m_ExtendSlot.CoinPrices.ToString();
        }
    }

    /// <summary>
    /// Fills one filled-slot card with name, icon, evolve mark, grade colors, ability text at size
    /// 24 and enhance level. When the item has no table data, the card falls back to the empty
    /// state.
    /// </summary>
    void TreasureIconSetSlot(int index, PlayerData.UserTreasureItem treasure)
    {
        Image FrameSprite;
        Text treasureName,EnhanceLevel;
        ItemInfo m_TreasureInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(treasure.ItemId);

        if (m_TreasureInfo != null)
        {
            switch (index)
            {
                case 0:
                    FrameSprite = sp_img_SlotFrame1;
                    treasureName = sp_txt_SlotTeasureName1;
                    EnhanceLevel = sp_txt_SlotTreasureUpgradeCount1;
                    SetEquippedEffect(StageLobby.SortStringTextSize.TresureSlot, sp_txt_SlotTreasureInfo1, treasure.IsEvolve == 1, treasure, null, 24);
                    if (treasure.IsEvolve == 0)
                    {
                        sp_img_SlotTreasureIcon1.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_TreasureInfo.Icon);
                        sp_obj_EvolveMark1.SetActive(false);
                    }
                    else
                    {
                        sp_img_SlotTreasureIcon1.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_TreasureInfo.EvloveIcon);
                        sp_obj_EvolveMark1.SetActive(true);
                    }
                    break;
                case 1:
                    FrameSprite = sp_img_SlotFrame2;
                    treasureName = sp_txt_SlotTeasureName2;
                    EnhanceLevel = sp_txt_SlotTreasureUpgradeCount2;
                    SetEquippedEffect(StageLobby.SortStringTextSize.TresureSlot, sp_txt_SlotTreasureInfo2, treasure.IsEvolve == 1, treasure, null, 24);
                    if (treasure.IsEvolve == 0)
                    {
                        sp_img_SlotTreasureIcon2.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_TreasureInfo.Icon);
                        sp_obj_EvolveMark2.SetActive(false);
                    }
                    else
                    {
                        sp_img_SlotTreasureIcon2.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_TreasureInfo.EvloveIcon);
                        sp_obj_EvolveMark2.SetActive(true);
                    }
                    break;
                case 2:
                    FrameSprite = sp_img_SlotFrame3;
                    treasureName = sp_txt_SlotTeasureName3;
                    EnhanceLevel = sp_txt_SlotTreasureUpgradeCount3;
                    SetEquippedEffect(StageLobby.SortStringTextSize.TresureSlot, sp_txt_SlotTreasureInfo3, treasure.IsEvolve == 1, treasure, null, 24);
                    if (treasure.IsEvolve == 0)
                    {
                        sp_img_SlotTreasureIcon3.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_TreasureInfo.Icon);
                        sp_obj_EvolveMark3.SetActive(false);
                    }
                    else
                    {
                        sp_img_SlotTreasureIcon3.sprite = MonoSingleton<DataMgr>.instance.GetSprite(m_TreasureInfo.EvloveIcon);
                        sp_obj_EvolveMark3.SetActive(true);
                    }
                    break;
                default:
                    return;
            }

            if (treasure.IsEvolve == 0)
            {
                treasureName.text = m_TreasureInfo.Name;
            }
            else
            {
                treasureName.text = m_TreasureInfo.EvolveName;
            }

            StageLobby.instance.SetIcon_ItemIconColorSet_Handler((int)m_TreasureInfo.Grade, FrameSprite, treasureName);

            // Enhance level 0 hides the label. Otherwise the label shows the localized prefix plus
            // the number, so level 3 ends in "3".
            if (treasure.EnhanceLevel == 0)
            {
                EnhanceLevel.gameObject.SetActive(false);
            }
            else
            {
                EnhanceLevel.gameObject.SetActive(true);
                EnhanceLevel.text = LocalizationMgr.GetMessage(10225) + treasure.EnhanceLevel.ToString();
            }
        }
        else
        {
            m_EmptySlot[index].SetActive(true);
            m_TreasureSlot[index].SetActive(false);
        }
    }

    /// <summary>
    /// Appends each slot's objects in slot order; the index-based lookups elsewhere rely on this
    /// order.
    /// </summary>
    void SlotListSet()
    {
        // LockSlot
        m_LockSlot.Add(sp_obj_LockSlot1);
        m_LockSlot.Add(sp_obj_LockSlot2);
        m_LockSlot.Add(sp_obj_LockSlot3);
        // TreasureSlot
        m_TreasureSlot.Add(sp_obj_TreasureSlot1);
        m_TreasureSlot.Add(sp_obj_TreasureSlot2);
        m_TreasureSlot.Add(sp_obj_TreasureSlot3);
        // EmptySlot
        m_EmptySlot.Add(sp_obj_EmptySlot1);
        m_EmptySlot.Add(sp_obj_EmptySlot2);
        m_EmptySlot.Add(sp_obj_EmptySlot3);

        m_EquipEffect.Add(sp_obj_EquipEffect01);
        m_EquipEffect.Add(sp_obj_EquipEffect02);
        m_EquipEffect.Add(sp_obj_EquipEffect03);
    }

    /// <summary>
    /// Rebuilds the grid from the player's current treasure list. The first call sorts by grade,
    /// highest first; later calls sort by Sorting, which starts at 0.
    /// </summary>
    public void InvenInit()
	{
        UserItemList = MonoSingleton<PlayerData>.instance.GetUserTreasureList();

        if (!FirstSet)
        {
            UserItemList.Sort(CompareUpTreasure);
            FirstSet = true;
        }

        else if (Sorting > -1)
        {
            InvenSorting(Sorting);
        }

        int slotnumber = MonoSingleton<PlayerData>.instance.m_TreasureInvenNumber;
        
        // The grid holds at least the inventory capacity, and more when there are more items.
        // Capacity 20 with 23 items gives 23 rows; with 15 items it gives 20 rows, 5 of them
        // empty.
        int num = UserItemList.Count - slotnumber;
        if (num > 0)
            slotnumber += num;

        sp_txt_OwndesCount.text = LocalizationMgr.GetMessage(10322, UserItemList.Count, slotnumber);

        for (int i = 0; i < slotnumber; ++i)
        {
            if (m_InvenList.GetList().Count <= i)
                m_InvenList.Add(sp_obj_InvenHolder, "ListItemTreasure");


            if (UserItemList.Count > i)
            {
                m_InvenList.GetList()[i].SetInven(ListItemTreasure.InvenTreaureType.Active, UserItemList[i]);

                // Re-highlights the rebuilt row whose UID matches SelectUID, but only while
                // SelectTreasure is still set.
                if(SelectTreasure != null && m_InvenList.GetList()[i].GetTreasureInfo().UID == SelectUID)
                {
                    SelectTreasureSet(m_InvenList.GetList()[i]);
                }
            }
            else
            {
                m_InvenList.GetList()[i].SetInven(ListItemTreasure.InvenTreaureType.Empty);
            }

        }

        // After the loop the pool has at least slotnumber rows. The row at index slotnumber
        // becomes the expand button, and is added here when the pool has exactly slotnumber rows.
        if (m_InvenList.GetList().Count < slotnumber + 1)
        {
            m_InvenList.Add(sp_obj_InvenHolder, "ListItemTreasure");
            m_InvenList.GetList()[slotnumber].SetInven(ListItemTreasure.InvenTreaureType.ExpandBtn);
        }
        else
        {
            m_InvenList.GetList()[slotnumber].SetInven(ListItemTreasure.InvenTreaureType.ExpandBtn);
            m_InvenList.GetList()[slotnumber].gameObject.SetActive(true);
            // Rows beyond the expand button are left over from an earlier, larger grid and are
            // cleared rather than removed.
            for (int i = slotnumber + 1; i < m_InvenList.GetList().Count; ++i)
                m_InvenList.GetList()[i].InvenClear();
        }
    }

    /// <summary>
    /// Un-highlights the previous row only when its stored UID differs from the new one, then
    /// highlights the new row and stores its UID.
    /// </summary>
    public void SelectTreasureSet(ListItemTreasure treasure)
    {
        if (SelectTreasure != null && SelectUID != treasure.GetTreasureInfo().UID)
        {
            SelectTreasure.IsSelect(false);
        }

        if (treasure != null)
        {
            SelectTreasure = treasure;
            SelectTreasure.IsSelect(true);
            SelectUID = SelectTreasure.GetTreasureInfo().UID;
        }
        else
        {
            SelectTreasure = null;
        }
    }
                
    void SaveTreaureCount()
    {
        // Stores the number of treasures the player owns under "OldTreasureItemNum".
        PlayerPrefs.SetInt("OldTreasureItemNum", MonoSingleton<PlayerData>.instance.GetUserTreasureList().Count);
    }

    void OnDisable()
    {
        // Unity calls this when the popup's object or component is disabled, so a pending slot
        // choice and its overlays never carry over to the next opening.
        ClearSelectSlotUI();
    }
}

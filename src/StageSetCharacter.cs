/*
 * Runs the lobby's character screen: it builds one list entry per character item, shows the chosen
 * character's grade, skills and purchase options, buys characters with coin, cash or a material,
 * and assigns owned characters to relay slots. init runs once to fill the grade sprite names and
 * runner toggle lists and to create the character entries. OnPopupOpened runs each time the screen
 * opens and leads into OpenPopupChracter, which refreshes buttons, info, lists and scroll position
 * in that order. Every refresh reads the shared field characterIndex, so it must be set first. A
 * successful purchase repeats those refreshes from its server callback, and OnDisable resets
 * characterIndex to the player's current character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RennoTro;
using UnityEngine.UI;
using System;
using static TangentFramework.HttpNetwork;

public class StageSetCharacter : RennoTro.Stage, IListener
{
    /// <summary>
    /// Set in init to the running instance so other objects can reach this screen; it stays null
    /// until init has run.
    /// </summary>
    public static StageSetCharacter Instance;

    /// <summary>
    /// Indexed directly by ItemInfo.Grade in SetCharacterInfo, so grades are expected to be 0 to 3
    /// (common, rare, epic, unique, in the order init fills them).
    /// </summary>
    public string[] IconGradeSpriteName = new string[4];

    /// <summary>
    /// Filled by AddScrollItem with one entry per character item; RefreshScrollItem_Char indexes it
    /// by each item's Sort value, so its count must match the character item count.
    /// </summary>
    public List<ListItemSetMyCharacter> characterList;
    /// <summary>
    /// Pool of skill entries that only grows; RefreshScrollItem_CharSkill reuses the first entries
    /// and hides the surplus when a character has fewer skills.
    /// </summary>
    public List<ListItemSetCharacterSkill> skillList;

    public int characterLevel;

    /// <summary>
    /// Item id of the character being shown; -1 until init replaces it with the player's current
    /// character id.
    /// </summary>
    public int characterIndex = -1;

    private List<GameObject> HeartImgList = new List<GameObject>();

    /// <summary>
    /// Local position handed to the lobby so the 3D character model sits where this screen expects
    /// it.
    /// </summary>
    private Vector3 CharacterLobbyPos = new Vector3(0.02f, 1.91f, 3.45f);

    /// <summary>
    /// Accepts every event without acting on it; returning true is all the listener registration in
    /// init receives.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }

    public GameObject sp_obj_ItemHolder
    {
        get;
        set;
    }

    public GameObject sp_obj_CharHolder
    {
        get;
        set;
    }

    public Text sp_txt_Title
    {
        get;
        set;
    }

    public Image sp_img_BreakLimit
    {
        get;
        set;
    }

    public Text sp_txt_charname
    {
        get;
        set;
    }

    public GameObject sp_obj_PriceBtn
    {
        get;
        set;
    }

    public GameObject sp_obj_BuyNowBtn
    {
        get;
        set;
    }

    public GameObject sp_obj_BuyCoin
    {
        get;
        set;
    }

    public Image sp_img_CharacterPiece
    {
        get;
        set;
    }

    public Text sp_txt_BuyNowText
    {
        get;
        set;
    }

    public Text sp_txt_BuyNowPriceText
    {
        get;
        set;
    }

    public Text sp_txt_PriceText
    {
        get;
        set;
    }

    public Image sp_img_GradeIcon
    {
        get;
        set;
    }

    public Text sp_txt_RunNumber
    {
        get;
        set;
    }

    public GameObject sp_obj_RunNumberObj
    {
        get;
        set;
    }

    public GameObject sp_obj_RunSelectBtns
    {
        get;
        set;
    }

    // RunnerSelectBtn으로 Avtive on Off -> Btn보다 밑에필요
    public GameObject sp_obj_1stSelected { get; set; }
    public GameObject sp_obj_2stSelected { get; set; }
    public GameObject sp_obj_3stSelected { get; set; }

    //// RunnerSelect Off Img
    public GameObject sp_obj_1stSelect { get; set; }
    public GameObject sp_obj_2stSelect { get; set; }
    public GameObject sp_obj_3stSelect { get; set; }

    //// RunnerSelect Text
    public Text sp_txt_1sttext { get; set; }
    public Text sp_txt_2ndtext { get; set; }
    public Text sp_txt_3rdtext { get; set; }

    public Button sp_btn_CashPlusBtn { get; set; }

    public GameObject sp_obj_LockRealy2 { get; set; }
    public GameObject sp_obj_LockRealy3 { get; set; }

    public Text sp_txt_LockRealyText2 { get; set; }
    public Text sp_txt_LockRealyText3 { get; set; }

    public GameObject sp_obj_SeletBtnSecond { get; set; }
    public GameObject sp_obj_SeletBtnThird { get; set; }

    /// <summary>
    /// One-time setup: the order matters because the runner lists must be filled before
    /// SetButtonState reaches RunnerBtnController, and the character entries must exist before any
    /// refresh indexes characterList.
    /// </summary>
    public override void init()
    {
        MonoSingleton<ListenerManager>.instance.AddListener(this);
        // The cash shortcut stays clickable only when payment is allowed and the build type is not
        // Korea_CultureLand.
        this.sp_btn_CashPlusBtn.interactable = (GameDefine.isAbleToPay && GameDefine.BuildType != GameDefine.eBuildType.Korea_CultureLand);

        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);

        StageLobby.instance.SetTitleFont(this.sp_txt_Title);

        StageSetCharacter.Instance = this;

        this.IconGradeSpriteName[0] = "icon_Char_common";
        this.IconGradeSpriteName[1] = "icon_Char_rare";
        this.IconGradeSpriteName[2] = "icon_Char_epic";
        this.IconGradeSpriteName[3] = "icon_Char_unique";

        // RunnerSelected and RunnerSelectImg are filled in the same 1st, 2nd, 3rd order, so index
        // 0 to 2 in RunnerBtnController maps to the same slot in both lists.
        this.RunnerSelected.Add(this.sp_obj_1stSelected);
        this.RunnerSelected.Add(this.sp_obj_2stSelected);
        this.RunnerSelected.Add(this.sp_obj_3stSelected);

        this.RunnerSelectImg.Add(this.sp_obj_1stSelect);
        this.RunnerSelectImg.Add(this.sp_obj_2stSelect);
        this.RunnerSelectImg.Add(this.sp_obj_3stSelect);

        this.LocalInit();

        this.AddScrollItem();

        this.characterIndex = MonoSingleton<PlayerData>.instance.GetCurCharacterID();
        // BuyingLimitText is still null at this point, so this call only sets the buttons and
        // runner UI, not the limit message.
        this.SetButtonState(null, true);

        // Passes today's day of the month as the notice value for the character lobby event.
        UINotificationMgr.instance.AddNotive(UINotificationMgr.PopUpNoticeType.Character_Lobby_Event, DateTime.Now.Day);
    }

    private void LocalInit()
    {
        this.sp_txt_Title.text = LocalizationMgr.GetMessage(10219);
        this.sp_txt_BuyNowText.text = LocalizationMgr.GetMessage(10217);

        this.sp_txt_1sttext.text = LocalizationMgr.GetMessage(10258);
        this.sp_txt_2ndtext.text = LocalizationMgr.GetMessage(10259);
        this.sp_txt_3rdtext.text = LocalizationMgr.GetMessage(10260);

        // Both lock labels use message 10265 with the level limit from config as its argument, one
        // for each relay slot.
        this.sp_txt_LockRealyText2.text = LocalizationMgr.GetMessage(10265, new object[] { MonoSingleton<ConfigTableMgr>.instance.GetConfigData("SecondRelayCharacterLevelLimit") });
        this.sp_txt_LockRealyText3.text = LocalizationMgr.GetMessage(10265, new object[] { MonoSingleton<ConfigTableMgr>.instance.GetConfigData("ThirdRelayCharacterLevelLimit") });
    }

    /// <summary>
    /// Runs on every opening. The Id entry in hash, when present and numeric, preselects that
    /// character; with no hash or no Id, the previous characterIndex is kept.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, System.Action<string> callback)
    {
        BuildUI.Instance.SetCanvasSortOder(this.gameObject.name, false);
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);

        // The lobby decides which relay slots are still locked; each selection button is then
        // shown only when its lock overlay is hidden.
        StageLobby.instance.SetLockRelay(this.sp_obj_LockRealy2, this.sp_obj_LockRealy3);

        this.sp_obj_SeletBtnSecond.SetActive(!this.sp_obj_LockRealy2.activeSelf);
        this.sp_obj_SeletBtnThird.SetActive(!this.sp_obj_LockRealy3.activeSelf);

        // The limit overlay belongs to the lobby's forward UI; it is looked up once and cached
        // along with its description text.
        if (this.BuyingLimit == null)
        {
            this.BuyingLimit = StageLobby.instance.m_FowardUI;

            this.BuyingLimitText = this.BuyingLimit.transform.FindChild("Image_ReachTeamBg").transform.FindChild("Text_Description").GetComponent<Text>();
        }

        StageLobby.instance.setPosition_displayedCharacterParent_Handler(CharacterLobbyPos);
        if (hash != null && hash.ContainsKey("Id"))
        {
            int buyingID = 0;
            if (int.TryParse(hash["Id"].ToString(), out buyingID))
            {
                this.characterIndex = buyingID;
                Active_CharacterController.SetCharacterIndex(this.characterIndex);
                this.OpenPopupChracter();
            }
        }
        else
        {            
            OpenPopupChracter();
        }
    }

    /// <summary>
    /// Refresh order matters: SetButtonState resets both buttons, SetCharacterBuyingLimit may then
    /// show one of them, and the skill list and scroll position both read the characterIndex
    /// already in place.
    /// </summary>
    private void OpenPopupChracter()
    {
        this.SetButtonState(null, true);
        this.SetCharacterBuyingLimit();
        this.SetCharacterInfo();
        this.RefreshScrollItem_Char();
        this.RefreshScrollItem_CharSkill();
        this.SetScrollSetting();
        this.SaveOldCharacterItemNum();

        // Turns off the indicator that init and OnPopupOpened turned on.
        MonoSingleton<StageMgr>.instance.SetLoadingIndicator(false, StageMgr.LoadingIndicatorLayer.UI);

        // When a tutorial step is active, the tutorial is told the screen is ready by the same
        // event a tutorial button click would send.
        if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
        {
            MonoSingleton<ListenerManager>.instance.SendDirectEvent("TutorialBtnClick");
        }
    }

    protected override void setVariable()
    {
    }

    /// <summary>
    /// Creates empty entries only, with index -1; RefreshScrollItem_Char later fills them with
    /// character data.
    /// </summary>
    public void AddScrollItem()
    {
        for (int i = 0; i < MonoSingleton<ItemTableMgr>.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Character).Count; i++)
        {
            GameObject CharacterItem = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemSetMyCharacter", "ListItemSetMyCharacter", false);
            GameObject clone = GameObject.Instantiate(CharacterItem);

            Radical.SetParent(clone, this.sp_obj_CharHolder);
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            clone.GetComponent<ListItemSetMyCharacter>().SetCharIndex(-1);
            this.characterList.Add(clone.GetComponent<ListItemSetMyCharacter>());
        }
    }

    /// <summary>
    /// Entry i shows the character item whose Sort equals i, so a table with Sort values 0 to N-1
    /// fills every entry. If a Sort value is missing, the loop stops there and the later entries
    /// keep their old data.
    /// </summary>
    public void RefreshScrollItem_Char()
    {
        for (int i = 0; i < MonoSingleton<ItemTableMgr>.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Character).Count; i++)
        {
            ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.Character).Find(item => item.Sort == i);

            if (info == null)
            {
                CLog.Log("Item Docs " + i + " Character Info Null ! ");
                return;
            }

            // The owned-character list decides only the owned flag; because the Find matches on
            // ItemId, stat.ItemId equals info.ItemId and both branches set the same index.
            PlayerData.UserCharacterItem stat = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(item => item.ItemId == info.ItemId);

            if (stat != null)
            {
                this.characterList[i].SetCharIndex(stat.ItemId);
                this.characterList[i].SetHasCharacter(true);
            }
            else
            {
                this.characterList[i].SetCharIndex(info.ItemId);
                this.characterList[i].SetHasCharacter(false);
            }

            // For entries whose icon exists, the index is set again and SelectCharacter lets the
            // entry redraw itself.
            if (this.characterList[i].sp_img_CharIcon != null)
            {
                this.characterList[i].SetCharIndex(info.ItemId);
                this.characterList[i].SelectCharacter();
            }
        }
    }

    /// <summary>
    /// Scrolls the character grid so the selected entry lines up. Example: padding.left 10, cell
    /// width 200 and selected position 3 give cellmap 200 + 10*3 = 230 and x = 3 * -230 = -690. If
    /// the character isn't found (SelectNumber -1), cellmap is 190 and x is 190.
    /// </summary>
    private void SetScrollSetting()
    {
        GridLayoutGroup grid = this.sp_obj_CharHolder.GetComponent<GridLayoutGroup>();
        int PositionX = grid.padding.left;
        float sizeX = this.sp_obj_CharHolder.GetComponent<GridLayoutGroup>().cellSize.x;

        int SelectNumber = this.characterList.FindIndex(item => item.m_MyCharIndex == characterIndex);

        float cellmap = sizeX + PositionX * SelectNumber;

        Vector2 pos = new Vector2(0f, this.sp_obj_CharHolder.transform.localPosition.y);
        pos.x = SelectNumber * -cellmap;
        this.sp_obj_CharHolder.transform.localPosition = pos;
    }

    // 스킬
    // Character에 스킬등록
    public void RefreshScrollItem_CharSkill()
    {
        // Skills are sorted before use so that pooled entry i always shows the same skill for a
        // given character.
        SkillInfo skillinfo = MonoSingleton<ItemTableMgr>.instance.GetCharacterSkill(characterIndex);
        skillinfo = this.SortSkillList(skillinfo);

        // Example: with 3 pooled entries and 5 skills, entries 0 to 2 are refreshed and two new
        // entries are created for skills 3 and 4. With 5 pooled entries and 2 skills, the else
        // branch refreshes 0 and 1 and hides 2 to 4.
        if (this.skillList.Count < skillinfo.SkillList.Count)
        {
            int StartIndex = this.skillList.Count;
            
            // With an empty pool there is nothing to refresh, so every entry is created in the
            // loop below.
            if(StartIndex != 0)
            {
                this.RefreshScrollItem_SkillList(StartIndex);
            }

            for (int i = StartIndex; i < skillinfo.SkillList.Count; i++)
            {
                GameObject CharacterItem = BuildUI.Instance.LoadPrefabFromListOrAB("ListItemSetCharacterSkill", "ListItemSetCharacterSkill", false);
                GameObject clone = Instantiate(CharacterItem, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

                Radical.SetParent(clone.transform, this.sp_obj_ItemHolder);
                clone.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                // A new entry is still added to the pool when its ability is null, only without
                // skill data, so pool positions keep matching skill positions.
                if (skillinfo.SkillList[i].ItemAbilityData.Ability != null)
                {
                    clone.GetComponent<ListItemSetCharacterSkill>().SetSkillItemID(characterIndex, skillinfo.SkillList[i].ItemAbilityData.Ability);
                }
                else
                {
                    CLog.LogError("CharSkill Ability is Null");
                }

                this.skillList.Add(clone.GetComponent<ListItemSetCharacterSkill>());
                // Safe to index by i because the entry was appended at position i; the pool held
                // exactly StartIndex entries before the loop.
                this.skillList[i].SetSkillIndex(i);
            }
        }
        else if(this.skillList.Count >= skillinfo.SkillList.Count)
        {
            this.RefreshScrollItem_SkillList(skillinfo.SkillList.Count);

            for (int i = skillinfo.SkillList.Count; i < this.skillList.Count; i++)
            {
                this.skillList[i].SetInActive(false);
            }
        }
    }

    /// <summary>
    /// Sorts in place so that larger ItemAbilityId values come first: the comparer returns 1 when
    /// the first id is smaller. Example: ids 3, 7, 5 become 7, 5, 3.
    /// </summary>
    private SkillInfo SortSkillList(SkillInfo skillinfo)
    {
        skillinfo.SkillList.Sort((info1, info2) =>
        {
            int OneSkillId = info1.ItemAbilityData.ItemAbilityId;
            int TwoSkillId = info2.ItemAbilityData.ItemAbilityId;

            int compare = 0;

            if (OneSkillId == TwoSkillId)
            {
                compare = 0;
            }
            else
            {
                compare = (OneSkillId < TwoSkillId) ? 1 : -1;
            }

            return compare;
        });

        return skillinfo;
    }

    /// <summary>
    /// Fetches and sorts the skills again and writes the first count of them into pooled entries,
    /// turning each one back on and resetting its index and content. count must not exceed the pool
    /// size or the skill count.
    /// </summary>
    private void RefreshScrollItem_SkillList(int count)
    {
        SkillInfo skillinfo = MonoSingleton<ItemTableMgr>.instance.GetCharacterSkill(this.characterIndex);
        skillinfo = this.SortSkillList(skillinfo);

        for (int i = 0; i < count; i++)
        {
            if (skillinfo.SkillList[i].ItemAbilityData.Ability != null)
            {
                this.skillList[i].SetSkillItemID(this.characterIndex, skillinfo.SkillList[i].ItemAbilityData.Ability);

                this.skillList[i].SetInActive(true);

                this.skillList[i].SetSkillIndex(i);
                this.skillList[i].ListInfoInit();
            }
            else
                CLog.Log("CharSkill Ability Null");
        }
    }

    /// <summary>
    /// Per-slot toggles for the three runner buttons, filled in init: RunnerSelected holds the
    /// selected state and RunnerSelectImg holds the unselected image.
    /// </summary>
    private List<GameObject> RunnerSelected = new List<GameObject>();
    private List<GameObject> RunnerSelectImg = new List<GameObject>();

    // 캐릭터 정보 보여주기
    public void SetCharacterInfo()
    {
        ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(this.characterIndex);

        this.sp_txt_charname.text = info.Name;
        this.sp_img_GradeIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(this.IconGradeSpriteName[info.Grade]);
        // The bar restarts at zero and gains 0.2 per limit break, so five breaks fill it; for
        // example, two breaks give 0.4.
        this.sp_img_BreakLimit.fillAmount = 0f;

        int CharLevelLimit = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("DefaultCharacterMaxLevel");

        PlayerData.UserCharacterItem has = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(this.characterIndex);
        StatInfo stat = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(this.characterIndex);

        if (has != null)
        {
            this.characterLevel = has.EnhanceLevel;

            for(int i = 0; i < has.NumberBreakLimit; ++i)
            {
                sp_img_BreakLimit.fillAmount += 0.2f;
                CharLevelLimit += MonoSingleton<ConfigTableMgr>.instance.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
            }
        }
    }

    // UI
    public void SetButtonState(GameObject btn = null, bool Ison = true)
    {
        this.sp_obj_PriceBtn.SetActive(false);
        this.sp_obj_BuyNowBtn.SetActive(false);

        ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(this.characterIndex);
        string MaterialName = string.Empty;
        int MessageIndex = 10220; // Best!

        if (this.sp_obj_PriceBtn == btn)
        {
            // 토큰 구매
            if (info.PriceItemId >= 150001 && info.PriceItemId < 200001)
            {
                this.sp_img_CharacterPiece.transform.gameObject.SetActive(true);
                this.sp_obj_BuyCoin.SetActive(false);
                this.sp_img_CharacterPiece.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info.PriceItemId).Icon);
                // Formats with thousands grouping, for example 12500 becomes 12,500 (the separator
                // follows the current culture).
                this.sp_txt_PriceText.text = string.Format("{0:#,##0}", info.Price);
                MaterialName = MonoSingleton<ItemTableMgr>.instance.GetItemData(info.PriceItemId).Name;
            }
            else
            {
                this.sp_img_CharacterPiece.transform.gameObject.SetActive(false);
                this.sp_obj_BuyCoin.SetActive(true);
                this.sp_txt_PriceText.text = string.Format("{0:#,##0}", info.CoinPricesApplyEventFactor);
                MaterialName = MonoSingleton<ItemTableMgr>.instance.GetItemData(ITEMINFO_DB.IID_COIN).Name;
            }
        }
        else if (this.sp_obj_BuyNowBtn == btn)
        {
            this.sp_txt_BuyNowPriceText.text = string.Format("{0:#,##0}", info.CashPrices);
            MaterialName = MonoSingleton<ItemTableMgr>.instance.GetItemData(ITEMINFO_DB.IID_CASH).Name;

            // For cash purchases the message depends on PriceItemId: unless it is 2, the text
            // shows the character's level limit (message 10262); when it is 2, it shows the cash
            // item's name (message 10263).
            if (info.PriceItemId != 2)
            {
                MessageIndex = 10262;
                MaterialName = info.LevelLimit.ToString();
            }
            else
            {
                MessageIndex = 10263;
            }
        }

        this.ActiveRunnerUI();

        // Null until OnPopupOpened caches the overlay, so calls made from init skip the message.
        if (this.BuyingLimitText != null)
        {
            this.BuyingLimitText.text = LocalizationMgr.GetMessage(MessageIndex, new object[] { MaterialName });
        }

        if (btn != null)
        {
            btn.SetActive(Ison);
        }
    }

    // Runner
    public void ActiveRunnerUI()
    {
        PlayerData.UserCharacterItem has = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(item => item.ItemId == this.characterIndex);
        bool isActive = false;
        int RunnerNumber = 0;

        if (has != null)
        {
            this.sp_txt_RunNumber.text = StageLobby.instance.RunnerText(characterIndex);
            RunnerNumber = StageLobby.instance.GetRunnernumber(this.characterIndex);

            if (RunnerNumber == 0)
            {
                this.sp_obj_RunNumberObj.SetActive(false);
                this.RunnerBtnController(-1); // false
            }
            else
            {
                this.RunnerBtnController(RunnerNumber - 1); // init
            }
            isActive = true;
        }

        sp_obj_RunNumberObj.SetActive((!(RunnerNumber == 0)));
        this.sp_obj_RunSelectBtns.SetActive(isActive);
    }

    /// <summary>
    /// Resets every slot to unselected and then marks one; -1 leaves all three unselected.
    /// </summary>
    void RunnerBtnController(int index)
    {
        for (int i = 0; i < RunnerSelected.Count; ++i)
        {
            RunnerSelected[i].SetActive(false);
            RunnerSelectImg[i].SetActive(true);
        }

        if (index != -1)
        {
            RunnerSelected[index].SetActive(true);
            RunnerSelectImg[index].SetActive(false);
        }
    }

    // Character Click
    public void ChageCharacter(int id)
    {
        Active_CharacterController.SetCharacterIndex(id);
        this.SetCharacterBuyingLimit();
    }

    /// <summary>
    /// Same steps as ChageCharacter; IsOff is not read.
    /// </summary>
    public void OffCharacter(bool IsOff, int id)
    {
        Active_CharacterController.SetCharacterIndex(id);
        this.SetCharacterBuyingLimit();
    }

    /// <summary>
    /// Owned characters hide the limit overlay and leave the buttons untouched. For other
    /// characters the overlay is shown and one purchase button is picked.
    /// </summary>
    private void SetCharacterBuyingLimit()
    {
        ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(this.characterIndex);
        int LevelLimit = info.LevelLimit;

        foreach (PlayerData.UserCharacterItem item in MonoSingleton<PlayerData>.instance.GetUserCharacterList())
        {
            if (this.characterIndex == item.ItemId)
            {
                this.BuyingLimitOnOff(false);
                return;
            }
        }

        this.BuyingLimitOnOff(true);

        if (info.PriceItemId == 2)
        {
            SetButtonState(this.sp_obj_BuyNowBtn, true);
        }
        else if((MonoSingleton<PlayerData>.instance.PlayerLevel < LevelLimit) && (info.PriceItemId < 150001 || info.PriceItemId >= 200001) || info.PriceItemId == 2)
        {
            SetButtonState(this.sp_obj_BuyNowBtn, true);
        }
        else
        {
            SetButtonState(this.sp_obj_PriceBtn, true);
        }
    }

    private GameObject BuyingLimit;
    private Text BuyingLimitText;

    /// <summary>
    /// Requires BuyingLimit to be cached by OnPopupOpened; before that it is null.
    /// </summary>
    public void BuyingLimitOnOff(bool IsOn)
    {
        this.BuyingLimit.SetActive(IsOn);
    }

    // Buy effect
    #region Buy 관련
    private void BuyCharacter(ItemTableMgr.ItemInfo_ItemType type)
    {
        long info_Price = 0L, statUserHas = 0L;
        ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(this.characterIndex);
        string shop = string.Empty;

        if (type == ItemTableMgr.ItemInfo_ItemType.Coin)
        {
            info_Price = info.CoinPricesApplyEventFactor;
            statUserHas = MonoSingleton<PlayerData>.instance.Coin;
            shop = "Gold";
        }
        else if (type == ItemTableMgr.ItemInfo_ItemType.Cash)
        {
            info_Price = info.CashPrices;
            statUserHas = MonoSingleton<PlayerData>.instance.Cash;
            shop = "Diamond";
        }
        else if (type == ItemTableMgr.ItemInfo_ItemType.Material)
        {
            // A material balance is the count of the matching material item, or zero when the
            // player has none.
            PlayerData.UserItem stat = MonoSingleton<PlayerData>.instance.GetUserMaterialList().Find(item => item.ItemId == info.PriceItemId);

            if (stat != null)
            {
                statUserHas = stat.Number;
            }

            info_Price = info.Price;
            // The material purchase is sent to the server with the Coin type. Because of that, the
            // popup's currency-name lookup and the analytics label below also use the coin values.
            type = ItemTableMgr.ItemInfo_ItemType.Coin;

            // The Draw shop is offered only when Version_Client is 3 or higher; otherwise shop
            // stays empty and the popup falls back to one button with no redirect.
            if (GameDefine.Version_Client >= 3)
            {
                shop = "Draw";
            }
        }

        if (info_Price > statUserHas)
        {
            int Index = 0;
            string BtnType = "TwoBtn"; 

            if (shop == string.Empty)
            {
                Index = 50044;
                BtnType = "OneBtn";
            }
            else if (shop == "Draw")
            {
                Index = 50096;
            }
            else
            {
                Index = 50025;
            }

            // The currency name comes from the price item itself when no shop applies, otherwise
            // from item id (int)type + 1.
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", BtnType, "Text", LocalizationMgr.GetMessage(Index,
                new object[] { MonoSingleton<ItemTableMgr>.instance.GetItemData(shop == string.Empty ? info.PriceItemId : (((int)type) + 1)).Name })), str =>
                {
                    // Only Yes with a known shop closes every popup and opens that shop tab; a
                    // one-button popup just closes.
                    if (shop != string.Empty && str == "Yes")
                    {
                        MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
                        MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", shop), str2 => { }, false);
                    }
                }, false);
        }
        else
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "TwoBtn", "Text", LocalizationMgr.GetMessage(50026,
            new object[] { MonoSingleton<ItemTableMgr>.instance.GetItemData(shop == string.Empty ? info.PriceItemId : (((int)type) + 1)).Name,
                string.Format("{0:#,##0}", info_Price), info.Name })), str =>
                {
                    if (str == "Yes")
                    {
                        MonoSingleton<PlayerDataMgr>.instance.BuyCharacter(this.characterIndex, (int)type,
                            (Packet p, bool success) =>
                            {
                                // Nothing is refreshed on failure, so the screen keeps its
                                // pre-purchase state.
                                if (success)
                                {
                                    SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "BuyCharacter");

                                    string stringType = string.Empty;

                                    if (type == ItemTableMgr.ItemInfo_ItemType.Coin)
                                    {
                                        stringType = "Coin";
                                    }
                                    else if (type == ItemTableMgr.ItemInfo_ItemType.Cash)
                                    {
                                        stringType = "Cash";
                                    }

                                    GAHelper.GALogEvent(GAHelper.GAEventCategory.Character, "BuyCharacter", stringType, this.characterIndex);

                                    // Grade 0 characters skip the unlock result popup; higher
                                    // grades show it with a count of 1.
                                    if (info.Grade > 0)
                                    {
                                        MonoSingleton<StageMgr>.instance.OpenPopup("StageGachaAndUnLockResult", UTIL.Hash("Type", info, "Count", 1, "ResultType", "CharacterUnLock"), strr => { }, false);
                                    }

                                    MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.CollectCount_Characters, 1L, this.characterIndex, string.Empty, true);
                                    MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BuyCharacter, 1L, this.characterIndex, string.Empty, true);

                                    // Repeats part of the opening refresh for the now-owned
                                    // character: buttons hidden, overlay off, info and skills
                                    // redrawn, and the stored count updated so no badge appears
                                    // for this purchase.
                                    this.SetButtonState(null, true);
                                    this.BuyingLimitOnOff(false);

                                    this.SetCharacterInfo();
                                    this.RefreshScrollItem_CharSkill();
                                    this.SaveOldCharacterItemNum();
                                }
                            });
                    }
                }, false);
        }
    }
    #endregion
    #region button

    /// <summary>
    /// Buttons are dispatched by GameObject name, so renaming a button in the scene breaks its case
    /// here.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_Close":
                {
                    // An open toast is closed first so that the second close removes this screen
                    // rather than the toast.
                    if (MonoSingleton<StageMgr>.instance.CurPopupName == "StageToast")
                    {
                        MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                    }

                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                    if (this.PopupCallback != null)
                    {
                        this.PopupCallback("No");
                    }
                }
                break;

            case "sp_obj_PriceBtn":
                {
                    ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(this.characterIndex);

                    // Uses the same token id range as SetButtonState, so the price shown and the
                    // currency charged stay in step.
                    if (info.PriceItemId >= 150001 && info.PriceItemId < 200001)
                    {
                        BuyCharacter(ItemTableMgr.ItemInfo_ItemType.Material);
                    }
                    else
                    {
                        BuyCharacter(ItemTableMgr.ItemInfo_ItemType.Coin);
                    }
                }
                break;

            case "sp_obj_BuyNowBtn":
                BuyCharacter(ItemTableMgr.ItemInfo_ItemType.Cash);
                break;

            case "Button_1st":
                this.SelectRelayCharacter(0);
                break;

            case "sp_obj_SeletBtnSecond":
                // The lock is checked again on click, even though OnPopupOpened already hides the
                // button while the slot is locked.
                if (!this.sp_obj_LockRealy2.activeSelf)
                {
                    this.SelectRelayCharacter(1);
                }
                break;

            case "sp_obj_SeletBtnThird":
                if (!this.sp_obj_LockRealy3.activeSelf)
                {
                    this.SelectRelayCharacter(2);
                }
                break;
        }
    }

    /// <summary>
    /// Slot 0 makes the character the main runner; slots 1 and 2 write relay list entries 0 and 1.
    /// It expects characterIndex to be owned, which ActiveRunnerUI ensures by showing these buttons
    /// only for owned characters.
    /// </summary>
    private void SelectRelayCharacter(int index)
    {
        PlayerData.UserCharacterItem useritem = MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(item => item.ItemId == this.characterIndex);
        int Index = MonoSingleton<PlayerData>.instance.m_RelayCharacterList.FindIndex(item => item != null && item.ItemId == useritem.ItemId);

        // The current main character can't also be placed in a relay slot; a one-button popup with
        // message 50079 is shown instead.
        if (index > 0 && MonoSingleton<PlayerData>.instance.GetCurCharacterID() == useritem.ItemId)
        {
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50079)), str => { }, false);
            return;
        }

        // Clears the character's previous relay entry first, so no character sits in two slots.
        if (Index > -1)
        {
            MonoSingleton<PlayerData>.instance.m_RelayCharacterList[Index] = null;
        }

        if (index > 0)
        {
            while (MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Count < index) MonoSingleton<PlayerData>.instance.m_RelayCharacterList.Add(null);
            MonoSingleton<PlayerData>.instance.m_RelayCharacterList[index - 1] = useritem;

            // For relay slots the lobby receives the main character plus the slot index, not the
            // relay character itself.
            useritem = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(MonoSingleton<PlayerData>.instance.GetCurCharacterID());
        }

        StageLobby.instance.ChoiceCharacter(useritem, index, false);
    }

    // 뱃지 노티용
    private void SaveOldCharacterItemNum()
    {
        // Called both when the screen opens and after each purchase.
        PlayerPrefs.SetInt("OldCharacterItemNum", MonoSingleton<PlayerData>.instance.GetUserCharacterList().Count);
    }

    private bool isShuttingDown = false;

    /// <summary>
    /// OnApplicationQuit runs before OnDisable when Unity quits, so the flag stops this from
    /// touching singletons during shutdown. On an ordinary close, the overlay is hidden and the
    /// preview reverts to the player's current character when that id is nonzero.
    /// </summary>
    private void OnDisable()
    {
        if (!isShuttingDown)
        {
            if (this.BuyingLimit != null)
            {
                this.BuyingLimitOnOff(false);
            }

            if (MonoSingleton<PlayerData>.instance != null && MonoSingleton<PlayerData>.instance.GetCurCharacterID() != 0)
            {
                this.characterIndex = MonoSingleton<PlayerData>.instance.GetCurCharacterID();
                Active_CharacterController.SetCharacterIndex(this.characterIndex);
            }
        }        
    }

    private void OnApplicationQuit()
    {
        this.isShuttingDown = true;
    }

    #endregion
}

/*
 * One skill row in a character's skill list. It shows the skill's icon and name, a gauge with one
 * segment per level up to the maximum, the cost of the next level, and it performs the level-up.
 * SetSkillItemID fills the ids before activation, and then ListInfoInit reads table and player
 * data to build the row. A buy button, or a tutorial event that names the configured ability,
 * calls LevelUpSkill. LevelUpSkill checks ownership and balance, offers a shop when the balance is
 * short, and otherwise requests the enhancement and redraws the row on success.
 */
using UnityEngine;
using RennoTro;
using UnityEngine.UI;
using System.Collections.Generic;

public class ListItemSetCharacterSkill : ListItem , IListener
{
	/// <summary>
	/// Holds the character id, the ability id, and the ability id for that specific character; the
	/// level-up tables are looked up by the third id.
	/// </summary>
	public struct CharacterSkillItemID
	{
		public int CharId;
		public int AbilityId;
		public int ItemAbilityId;
	}
	public CharacterSkillItemID AbilityItemID;
    private int SkillIndex;

	public Image sp_img_skillicon{ get; set; }
	public Text sp_txt_skillname{ get; set; }
	public GameObject sp_obj_SkillGage{ get; set;}
	public GameObject sp_obj_SkillGageHolder{ get; set; }
	public GameObject sp_obj_CharPieceBuy{get; set;}
	public Image sp_img_CharImg{ get; set; }
	public Text sp_txt_CharPieceText{ get; set; }
	public GameObject sp_obj_pullingplus{get; set;}
	public Text sp_txt_PiecePrice{ get; set; }
	public GameObject sp_obj_PieceBuy{get; set;}
	public Image sp_img_PriceImg{ get; set; }
	public Text sp_txt_PriceText{ get; set; }
	public GameObject sp_obj_Complete{get; set;}
    public GameObject sp_obj_SkillEffect { get; set; }
    public GameObject sp_obj_NomalBG { get; set; }
    public GameObject sp_obj_UniqueBG { get; set; }

    public Text sp_txt_skillname_Unique { get; set; }

    /// <summary>
    /// Index i in both lists is the same gauge segment and its filled image. The template segment
    /// sits at index 0, and copies are added on demand but never removed.
    /// </summary>
    private List< GameObject> m_SkillGage = new List< GameObject>();
    private List< GameObject> m_SkillFullGage = new List< GameObject > ();

    private Image maxlevelbg;
	private Button PriceBuyBtn;
	private Button CharPriceBuyBtn;
    /// <summary>
    /// Current skill level, set by ListInfoInit from the player's skill or from the table default.
    /// Every cost lookup uses this value plus one.
    /// </summary>
    private int chagelevel;
	
	public override void init ()
	{
		m_SkillGage.Add (sp_obj_SkillGage);
		// Every gauge segment, including the copies, needs a child named "image_skillGauge" to
		// serve as its filled state.
		m_SkillFullGage.Add (sp_obj_SkillGage.transform.FindChild ("image_skillGauge").gameObject);
		maxlevelbg = sp_obj_SkillGageHolder.GetComponent<Image> ();
		CharPriceBuyBtn = sp_obj_CharPieceBuy.GetComponent<Button> ();
		PriceBuyBtn = sp_obj_PieceBuy.GetComponent<Button>();
		MonoSingleton<ListenerManager>.instance.AddListener(this);
	}

	public void SetInActive(bool IsOn)
	{
		gameObject.SetActive (IsOn);
	}

	public void SetSkillIndex(int id)
	{
		SkillIndex = id;
	}

	public override void OnListItemActivated ()
	{
		ListInfoInit ();
	}

	bool IListener.HandleEvent(string eventName, object data)
	{
		if (eventName == "TutorialCharacterSkillUp")
		{
			// Only the row whose ability matches the configured tutorial ability reacts. The
			// loading indicator turned on here is turned off inside LevelUpSkill on each of its
			// paths.
			if (AbilityItemID.ItemAbilityId == MonoSingleton<ConfigTableMgr>.instance.GetConfigData("TutorialUpGradeAbilityId"))
			{
				MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);
				WhatNeedToSkillEnhanceInfo info = MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetSkillLevelUpInfo(AbilityItemID.ItemAbilityId, chagelevel + 1);
				LevelUpSkill(MonoSingleton<ItemTableMgr>.instance.GetItemData(info.ResourceItemId).ItemType, info);
			}
		}

		return true;
	}

	public void ListInfoInit()
	{
		// The row is not drawn until its UI references have been bound.
		if (sp_img_skillicon == null) {
			return;
		}

		AbilityInfo aInfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityData(AbilityItemID.AbilityId);
		if(aInfo.Icon != null)sp_img_skillicon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(aInfo.Icon);
		string AbiliText = aInfo.Name;
		sp_txt_skillname.text = AbiliText;
		sp_txt_skillname_Unique.text = AbiliText;

		ItemAbilityInfo info =  MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(AbilityItemID.CharId).Find(item => item.ItemAbilityId == AbilityItemID.ItemAbilityId);
		chagelevel = 0;
		PlayerData.UserCharacterItem character = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(AbilityItemID.CharId);
		// The buy buttons are usable only when the player owns the character; an unowned character
		// still shows the table's default level.
		CharPriceBuyBtn.interactable = character != null;
		PriceBuyBtn.interactable = character != null;
		if (character != null && MonoSingleton<PlayerData>.instance.GetUserCharacterSkill (AbilityItemID.CharId, AbilityItemID.ItemAbilityId) != null)
		{
			chagelevel = MonoSingleton<PlayerData>.instance.GetUserCharacterSkill (AbilityItemID.CharId, AbilityItemID.ItemAbilityId).EnhanceLevel;
		}
		else {
			chagelevel = info.DefaultLevel;
		}
		// Grows the gauge to MaxLevel segments and fills those below the current level. Example:
		// with MaxLevel 5 and level 2, segments 0 through 4 are shown, 0 and 1 are filled, and any
		// segments from 5 onward are hidden by the next loop.
		for (var i = 0; i < info.MaxLevel; i++)
		{
			if (m_SkillGage.Count <= i)
			{
				GameObject Goj = GameObject.Instantiate(sp_obj_SkillGage, new Vector3(0,0,0), Quaternion.identity) as GameObject;
				Radical.SetParent(Goj.transform,sp_obj_SkillGageHolder);
				Goj.transform.localScale = new Vector3(1,1,1);
				m_SkillGage.Add(Goj);
				m_SkillFullGage.Add(Goj.transform.FindChild ("image_skillGauge").gameObject);
			}
			if (i < chagelevel)
			{
				m_SkillFullGage[i].SetActive(true);
			}
			else 
			{
				m_SkillFullGage[i].SetActive(false);
			}
			m_SkillGage[i].SetActive (true);
		}
		for (var i = info.MaxLevel; i < m_SkillGage.Count; i++)
		{ 
			m_SkillGage[i].SetActive(false);
		}
		if (chagelevel < info.MaxLevel)
		{
			SetPriceUI (chagelevel);
		}
		else {
			sp_obj_CharPieceBuy.SetActive (false);
			sp_obj_PieceBuy.SetActive (false);
		}
        // Abilities whose id is below the configured minimum get the normal background and name
        // text; all others get the unique ones.
        SetSkillBG(AbilityItemID.AbilityId < MonoSingleton<ConfigTableMgr>.instance.GetConfigData("CharacterUniqueSkillMinNumber"));
		sp_obj_Complete.SetActive (chagelevel >= info.MaxLevel);
	}
	
	private void SetPriceUI(int level)
	{
		// Looks up the cost of the next level. When the table has no entry for it, both buy
		// buttons are hidden.
		WhatNeedToSkillEnhanceInfo PriceInfo = MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetSkillLevelUpInfo(AbilityItemID.ItemAbilityId,level + 1);
		bool IsPieceBuy = false;
        if (PriceInfo != null)
        {
            ItemInfo info = MonoSingleton<ItemTableMgr>.instance.GetItemData(PriceInfo.ResourceItemId);
            // This is the same id range that marks character pieces in reward items. The row shows
            // the pieces owned next to "/ needed".
            if (PriceInfo.ResourceItemId >= 150001 && PriceInfo.ResourceItemId < 200001)
            {
                IsPieceBuy = true;
                sp_img_CharImg.sprite = MonoSingleton<DataMgr>.instance.GetSprite(info.Icon);
                sp_txt_PiecePrice.text = "/ " + MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetResourceItemNumber_EventFactor(PriceInfo).ToString();

                PlayerData.UserItem Needpiece = MonoSingleton<PlayerData>.instance.GetUserMaterialList().Find(item => item.ItemId == PriceInfo.ResourceItemId);
                long CharPieceNum = 0;
                if (Needpiece != null)
                {
                    CharPieceNum = Needpiece.Number;
                }
                string Color = string.Empty;
                // The color compares the raw ResourceItemNumber with the count owned, while the
                // label shows the event-adjusted number. Example: with 20 required, owning 25 uses
                // CharPieceTextColor, owning 10 uses CharPieceFullingTextColor, and owning exactly
                // 20 copies the price text color.
                if (PriceInfo.ResourceItemNumber < CharPieceNum)
                {
                    Color = "CharPieceTextColor";
                }
                else if (PriceInfo.ResourceItemNumber > CharPieceNum)
                {
                    Color = "CharPieceFullingTextColor";
                }
                else if (PriceInfo.ResourceItemNumber == CharPieceNum)
                {
                    this.sp_txt_CharPieceText.color = sp_txt_PiecePrice.color;
                }
                if (Color != string.Empty)
                {
                    StageLobby.instance.TextColor(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData(Color), sp_txt_CharPieceText);
                }
                // The owned count is capped for display. Example: 1200 pieces shows "999" and
                // turns on the plus marker.
                if (CharPieceNum <= 999)
                {
                    sp_txt_CharPieceText.text = CharPieceNum.ToString();
                }
                else
                {
                    sp_txt_CharPieceText.text = "999";
                }

                sp_obj_pullingplus.SetActive(CharPieceNum > 999);

            }
            else
            {

                IsPieceBuy = false;
                sp_img_PriceImg.sprite = MonoSingleton<DataMgr>.instance.GetSprite(info.Icon);
                // Costs that are not pieces are formatted with thousands separators, so 12500
                // shows as "12,500".
                sp_txt_PriceText.text = string.Format("{0:#,##0}", (MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetResourceItemNumber_EventFactor(PriceInfo)));
            }
            sp_obj_CharPieceBuy.SetActive(IsPieceBuy);
            sp_obj_PieceBuy.SetActive(!IsPieceBuy);
		}
		else {
			sp_obj_CharPieceBuy.SetActive (false);
			sp_obj_PieceBuy.SetActive (false);
		}
	}

	public void SetSkillItemID(int CharId , AbilityInfo info)
	{
		AbilityItemID.CharId = CharId;
		AbilityItemID.AbilityId = info.AbilityId;
		AbilityItemID.ItemAbilityId = MonoSingleton<ItemTableMgr>.instance.GetItemAbilityId (CharId, info.AbilityId);
	}

	public override void OnBtnClickEvent (GameObject go)
	{
		base.OnBtnClickEvent (go);

		switch (go.name)
		{
		    case "sp_img_skillicon":
			StageSetCharacter.Instance.OffCharacter(false,AbilityItemID.CharId);
			MonoSingleton<StageMgr>.instance.OpenPopup ("StageCharacterSkill", Hash("CharId", AbilityItemID.CharId, "AbilityId", AbilityItemID.AbilityId,"SkillIndex",SkillIndex,"LevelUpBtnActive",false),delegate(string str) {	
				return;
			},false);
			break;
			case "sp_obj_PieceBuy":
			case "sp_obj_CharPieceBuy":
			// Both buy buttons take the same path. The resource type of the next level decides
			// which balance is checked.
			MonoSingleton<StageMgr>.instance.SetLoadingIndicator(true, StageMgr.LoadingIndicatorLayer.UI);
			WhatNeedToSkillEnhanceInfo info = MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetSkillLevelUpInfo (AbilityItemID.ItemAbilityId, chagelevel + 1);
			LevelUpSkill (MonoSingleton<ItemTableMgr>.instance.GetItemData(info.ResourceItemId).ItemType, info);
			break;
		}
	}

	public void LevelUpSkill (ItemTableMgr.ItemInfo_ItemType type, WhatNeedToSkillEnhanceInfo needto )
	{
		// Owning the character is checked first. If it is not owned, a one-button message is shown
		// and the indicator is cleared before returning.
		if (MonoSingleton<PlayerData>.instance.GetUserCharacterList().Find(item=> item.ItemId == AbilityItemID.CharId) == null)
		{		
			MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",UTIL.Hash("Type", "OneBtn","Text", LocalizationMgr.GetMessage(50080)),delegate(string str)
			   {
			},false);
			MonoSingleton<StageMgr>.instance.SetLoadingIndicator (false, StageMgr.LoadingIndicatorLayer.UI);
			return;
		}
		
		long needvalue = 0;
		long nowvalue = 0;
		string shop = string.Empty;
		
		needvalue = MonoSingleton<WhatNeedToSkillEnhanceTableMgr>.instance.GetResourceItemNumber_EventFactor(needto);
		
		// Gold and cash each map to their own shop. Materials map to the "Draw" shop only when the
		// client version is 3 or higher; otherwise the shop name stays empty.
		if (type == ItemTableMgr.ItemInfo_ItemType.GameMoney_1)
		{
			nowvalue = MonoSingleton<PlayerData>.instance.Coin;
			shop = "Gold";
		}
		else if (type == ItemTableMgr.ItemInfo_ItemType.Cash)
		{
			nowvalue = MonoSingleton<PlayerData>.instance.Cash;
			shop = "Diamond";
		}			
		else if (type == ItemTableMgr.ItemInfo_ItemType.Material)
		{
			PlayerData.UserItem Needpiece = MonoSingleton<PlayerData>.instance.GetUserMaterialList().Find(item => item.ItemId == needto.ResourceItemId);
			if(Needpiece != null)
			{
				nowvalue = Needpiece.Number;
			}
			
			if (GameDefine.Version_Client >= 3)
			{
				shop = "Draw";
			}
		}
		
		// The choice of message follows the shop name. Example: needing 300 gold while holding 120
		// shows two-button message 50025, and Yes closes every popup and opens the Gold shop. An
		// empty shop name gives one-button message 50044 with no shop.
		if (needvalue > nowvalue)
		{
			int Text = 0;
			string type_String = "TwoBtn";
			if (shop == string.Empty)
			{
				Text = 50044;
				type_String = "OneBtn";
			}
			else if (shop == "Draw")
			{
				Text = 50096;
			}
			else 
			{
				Text = 50025;
			}

			MonoSingleton<StageMgr>.instance.SetLoadingIndicator (false, StageMgr.LoadingIndicatorLayer.UI);
			
			MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup",UTIL.Hash("Type", type_String,"Text", LocalizationMgr.GetMessage(Text, MonoSingleton<ItemTableMgr>.instance.GetItemData(needto.ResourceItemId).Name)),delegate(string str)
			   {
			    if (shop != string.Empty && str == "Yes")
			    {
				    MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
				  
				    MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", shop), delegate(string str2){return;}, false);
			    }
			},false);	
		}
		else
		{
			MonoSingleton<StageMgr>.instance.SetLoadingIndicator (false, StageMgr.LoadingIndicatorLayer.UI);
			// The ability id is looked up again from the character and ability ids. Only a
			// successful result redraws this row, refreshes the character screen and its skill
			// list, and counts the enhancement toward quests.
			MonoSingleton<PlayerDataMgr>.instance.EnhanceCharacterSkill(MonoSingleton<PlayerData>.instance.GetUserItem(AbilityItemID.CharId),MonoSingleton<ItemTableMgr>.instance.GetItemAbilityId(AbilityItemID.CharId, AbilityItemID.AbilityId), 0, (p, success)=> 
			{
				if(success)
				{
					MonoSingleton<StageMgr>.instance.SetLoadingIndicator (true, StageMgr.LoadingIndicatorLayer.UI);

					MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.EnhanceCount_CharacterSkills, 1, AbilityItemID.ItemAbilityId);
					CLog.Log("Character SkillLevelUp");
					sp_obj_SkillEffect.SetActive (true);
					ListInfoInit ();
					StageSetCharacter.Instance.SetCharacterInfo ();
					StageSetCharacter.Instance.RefreshScrollItem_CharSkill ();
					// Invoke finds the method by its name string, so renaming Active_SkillEffect
					// would stop the effect from being hidden after half a second.
					Invoke ("Active_SkillEffect", 0.5f);
					MonoSingleton<StageMgr>.instance.SetLoadingIndicator (false, StageMgr.LoadingIndicatorLayer.UI);
					// A tutorial in progress is told about the level-up so it can move to its next
					// step.
					if (MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() != null)
					{
						MonoSingleton<ListenerManager>.instance.SendDirectEvent("CharacterSkillLevelUp");
					}
				}
			});
		}
	}

	void Active_SkillEffect ()
	{
		sp_obj_SkillEffect.SetActive (false);
	}

    /// <summary>
    /// The normal and unique backgrounds and name texts are toggled in pairs, so exactly one of
    /// each pair is visible.
    /// </summary>
    void SetSkillBG(bool IsNomal)
    {
        sp_obj_NomalBG.SetActive(IsNomal);
        sp_txt_skillname.gameObject.SetActive(IsNomal);
        sp_txt_skillname_Unique.gameObject.SetActive(!IsNomal);
        sp_obj_UniqueBG.SetActive(!IsNomal);
    }
}

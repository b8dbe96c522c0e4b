/*
 * Runs a popup that levels up the selected character by holding one of four EXP potion icons. A
 * press (OnPointerDown) seeds a working EXP total from the stored character EXP, counts the owned
 * potions and runs one tick at once; loop() then repeats the tick at an interval that shrinks as
 * more potions are picked. Each tick only previews the result locally through UpLevel and PlusExp,
 * redrawing level, stats, bars and effects. Releasing the icon, running out of potions or reaching
 * a level cap goes through UseExpItemServer, which sends one request for the whole count;
 * PotionUseClear then resets the counters and redraws from stored data. init must run first, since
 * it fills the slot-to-item map, the effect positions and the prefabs the press path uses.
 */
using UnityEngine;
using TangentFramework;
using RennoTro;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

/// <summary>
/// Stage popup whose level label shows the stored EnhanceLevel plus the previewed UpLevel.
/// pointerDown, numberOfSelectedPotion, UpLevel and PlusExp are shared by the press, tick, flush
/// and clear methods and must move together.
/// </summary>
public class StageCharacterLevelUp : Stage
{
    private enum EvolveType
    {
        None,
        Success,
        NotEnoughMoney,
        NotEnoughCash,
        NotEnoughMaterial
    }
    
    /// <summary>
    /// Set by SetBreakLimit and forced true in UserExpItem when the previewed level hits the evolve
    /// level or maxLevel; while true, a tick skips the preview and flushes the pending potions to
    /// the server.
    /// </summary>
    bool IsAbleBreakLimit;
    private EvolveType m_Type;
     
    #region UI

    public Text sp_txt_Title { get; set; }
    public Text sp_txt_CharName { get; set; }

    /// <summary>
    /// Fill grows by 0.2 per break limit in SetInfoInit, so five break limits fill the bar.
    /// </summary>
    public Image sp_img_BreakeLimitBar { get; set; }

    public Text sp_txt_charlevel { get; set; }
    /// <summary>
    /// Both EXP bars are always given the same fill value, in SetInfoInit and UserExpItem alike.
    /// </summary>
    public Image sp_img_charexpbar { get; set; }
    public Image sp_img_charexpbar2 { get; set; }
    public Text sp_txt_charexptxt { get; set; }

    public Text sp_txt_LevelTitle { get; set; }
    public Text sp_txt_HpTitle { get; set; }
    public Text sp_txt_AttackTitle { get; set; }
    public Text sp_txt_DEFTitle { get; set; }

    /// <summary>
    /// The right-hand titles get the same localized text as the left ones in LocalInfo.
    /// </summary>
    public Text sp_txt_LevelTitle_R { get; set; }
    public Text sp_txt_HpTitle_R { get; set; }
    public Text sp_txt_AttackTitle_R { get; set; }
    public Text sp_txt_DEFTitle_R { get; set; }

    public Text sp_txt_LevelValue { get; set; }
    public Text sp_txt_HpValue { get; set; }
    public Text sp_txt_AttackValue { get; set; }
    public Text sp_txt_DEFValue { get; set; }
    public Text sp_txt_NextLevelValue { get; set; }
    public Text sp_txt_NextHpValue { get; set; }
    public Text sp_txt_NextAttackValue { get; set; }
    public Text sp_txt_NextDEFValue { get; set; }

    /// <summary>
    /// Show next value minus current value. They are hidden whenever the matching next value is
    /// null.
    /// </summary>
    public Text sp_txt_PlusHpValue { get; set; }
    public Text sp_txt_PlusAttackValue { get; set; }
    public Text sp_txt_PlusDEFValue { get; set; }

    public Text sp_txt_btnText { get; set; }
    public Button sp_btn_LevelupBtn { get; set; }

    /// <summary>
    /// Slots 01 to 04 map to ExpItemId keys 0 to 3, set by ExpItemSort from the Sort order of the
    /// potions.
    /// </summary>
    public Image sp_img_ItemIcon01 { get; set; }
    public Image sp_img_ItemIcon02 { get; set; }
    public Image sp_img_ItemIcon03 { get; set; }
    public Image sp_img_ItemIcon04 { get; set; }

    public Text sp_txt_ItemCount01 { get; set; }
    public Text sp_txt_ItemCount02 { get; set; }
    public Text sp_txt_ItemCount03 { get; set; }
    public Text sp_txt_ItemCount04 { get; set; }

    public Text sp_txt_ItemEffect01 { get; set; }
    public Text sp_txt_ItemEffect02 { get; set; }
    public Text sp_txt_ItemEffect03 { get; set; }
    public Text sp_txt_ItemEffect04 { get; set; }

    public Image sp_img_GradeIcon { get; set; }
    #endregion
    
    /// <summary>
    /// Pool of level-up effect instances keyed by EffectNumber (0 to 9), created on demand from
    /// LoadLevelUpEffect and parented under EffectParent.
    /// </summary>
    private Dictionary<int, GameObject> LevelUpEffect = new Dictionary<int, GameObject>();
    private GameObject LoadLevelUpEffect;
    private GameObject EffectParent;
 
    /// <summary>
    /// Animator of the shown character, taken when the popup opens. It may be null, and
    /// LevelUpEffectController checks for that.
    /// </summary>
    private Animator charanim;

    /// <summary>
    /// One-time setup. LocalInfo and ConsumableItemInit fill the labels and the slot map, the
    /// effect positions are keyed by potion item ID, and the effect prefabs and the potion-count
    /// panel are looked up. The dictionary Add calls here and in ExpItemSort throw on duplicate
    /// keys, so this must run once per instance.
    /// </summary>
    public override void init()
    {
        LocalInfo();
        ConsumableItemInit();

        // Keys are the same item IDs as ExpItemType, so UserExpItem can find a slot position from
        // expitemid.
        PositionEffectDic.Add(6, potionEffect1);
        PositionEffectDic.Add(7, potionEffect2);
        PositionEffectDic.Add(8, potionEffect3);
        PositionEffectDic.Add(9, potionEffect4);

        // Prefab names come from the string config table. The loaded objects are templates,
        // instantiated later by LevelUpEffectController and CreateEffect.
        LoadLevelUpEffect = MonoSingleton<ObjectMgr>.instance.GetObject(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("CharLevelUpEffect"));
        PotionUseEffect1 = MonoSingleton<ObjectMgr>.instance.GetObject(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("PotionUseEffect1"));
        PotionUseEffect2 = MonoSingleton<ObjectMgr>.instance.GetObject(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("PotionUseEffect2"));

        PotionUseEffectParent = new GameObject("PotionUseEffectParent");
        EffectParent = new GameObject("LevelUpEffectsParent");
        PotionUseEffectParent.transform.position = Vector3.zero;
        // Level-up effects spawn at zero local offset under this parent, so this position places
        // them all.
        EffectParent.transform.position = new Vector3(-0.2f, 4.2f, 0.0f);

        // The count panel lives on a separate canvas found by name. It stays hidden until a potion
        // icon is pressed.
        SubUIPotionCount = GameObject.Find("d10_SubUIPopupCanvas").transform.FindChild("SubUICharacterLevelUpPotionCount").gameObject;
        SubUIPotionCount.transform.localPosition = new Vector3(0, -309, 0);
        SubUIPotionCountText = SubUIPotionCount.transform.FindChild("SubUICharacterLevelUp/sp_txt_UsePotionCount").GetComponent<Text>();
        SubUIPotionCount.SetActive(false);
    }

    /// <summary>
    /// SetInfoInit ends by disabling the level-up button, so the enhance-state check after it must
    /// come last to re-enable the button when the character can enhance.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        SetInfoInit();

        PlayerData.UserItem userinfo = MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex);
        ItemTableMgr.ItemEnhanceState state = MonoSingleton<ItemTableMgr>.instance.GetItemEnhanceState(userinfo).State;
        // For the three listed character indices the displayed model is scaled to 0.8 while this
        // popup is open. Button_Close scales it to zero.
        if (StageSetCharacter.Instance.characterIndex == 107 ||
            StageSetCharacter.Instance.characterIndex == 108 ||
            StageSetCharacter.Instance.characterIndex == 109)
        {
            StageLobby.instance.setScale_DisplayedCharacter_Handler(StageSetCharacter.Instance.characterIndex, new Vector3(0.8f, 0.8f, 0.8f));
        }

        GameObject chararmorobj = MonoSingleton<PlayerData>.instance.GetCharacterGameObject(StageSetCharacter.Instance.characterIndex);
        charanim = chararmorobj.GetComponent<Animator>();
        if (state == ItemTableMgr.ItemEnhanceState.AbleEnhance)
        {
            SetBreakLimit(true);
        }
        else
        {
            SetBreakLimit(false);
        }

        // Fills potion descriptions and owned counts, which ConsumableItemInit left blank and at
        // "0".
        ExpItemUpdateCount();

        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    /// <summary>
    /// Writes the fixed localized labels once from init. Each stat title is set on both the left
    /// and the right copy.
    /// </summary>
    private void LocalInfo()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10210);
        sp_txt_LevelTitle.text = sp_txt_LevelTitle_R.text = LocalizationMgr.GetMessage(10200);
        sp_txt_HpTitle.text = sp_txt_HpTitle_R.text = LocalizationMgr.GetMessage(10203);
        sp_txt_AttackTitle.text = sp_txt_AttackTitle_R.text = LocalizationMgr.GetMessage(10204);
        sp_txt_DEFTitle.text = sp_txt_DEFTitle_R.text = LocalizationMgr.GetMessage(10205);
        sp_txt_btnText.text = LocalizationMgr.GetMessage(10224);        
    }

    /// <summary>
    /// Redraws level, grade, break-limit bar, EXP and stats for the displayed level. The cap is
    /// DefaultCharacterMaxLevel plus PlusCharacterMaxLevelPerBreakLimit per break limit; for
    /// example a default of 40, a bonus of 10 and two break limits give 50 and a bar fill of 0.4.
    /// </summary>
    private void SetInfoInit()
    {
        int index = StageSetCharacter.Instance.characterIndex;

        // UpLevel is non-zero only during a press, so outside a press this is the stored level.
        sp_txt_charlevel.text = (MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index).EnhanceLevel + UpLevel).ToString();
        sp_txt_CharName.text = StageSetCharacter.Instance.sp_txt_charname.text;

        int maxLevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("DefaultCharacterMaxLevel");
        sp_img_GradeIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(StageSetCharacter.Instance.IconGradeSpriteName[MonoSingleton<ItemTableMgr>.instance.GetItemData(index).Grade]);

        if (MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index) != null)
        {
            sp_img_BreakeLimitBar.fillAmount = 0.0f;
            for (int i = 0; i < MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index).NumberBreakLimit; i++)
            {
                sp_img_BreakeLimitBar.fillAmount += 0.2f;
                maxLevel += MonoSingleton<ConfigTableMgr>.instance.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
            }
        }

        // nextLevel is the displayed level parsed back from the label just written, so it already
        // includes UpLevel.
        int nextLevel = int.Parse(sp_txt_charlevel.text);

        // During a press the EXP text and bars are left alone, because UserExpItem draws them from
        // PlusExp after calling this.
        if (pointerDown == false)
        {
            if (nextLevel != MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"))
            {
                CharacterNeedExpForLevelUpInfo info = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(nextLevel + 1);

                // At or above the cap the label is clamped and the EXP shows 0 against the need of
                // maxLevel, with empty bars.
                if (nextLevel >= maxLevel)
                {
                    sp_txt_charlevel.text = maxLevel.ToString();
                    info = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(maxLevel);
                    sp_txt_charexptxt.text = 0 + " / " + (float)info.Exp;
                    sp_img_charexpbar.fillAmount = sp_img_charexpbar2.fillAmount = 0.0f;
                }
                else
                {
                    // Bar fill comes from the table helper on the stored character info, and the
                    // text shows stored EXP over the need of the following level.
                    sp_img_charexpbar.fillAmount = sp_img_charexpbar2.fillAmount = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterNeedToLevelUpExpPer(MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index));	//EXPバーの状態
                    sp_txt_charexptxt.text = (float)MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index).Exp + " / " + (float)info.Exp;
                }
            }
            else
            {
                // At the evolve level the EXP text is a fixed message and both bars are full.
                sp_txt_charexptxt.text = LocalizationMgr.GetMessage(-204);
                sp_img_charexpbar.fillAmount = sp_img_charexpbar2.fillAmount = 1.0f;
            }
        }

        // Current stats are read at the displayed level and next stats at one level higher. Any of
        // them may be null, which the checks below handle.
        ItemAbilityValueInfo Hp = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.HP).GetAbilityValueInfo(nextLevel);
        ItemAbilityValueInfo Damage = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.Damage).GetAbilityValueInfo(nextLevel);
        ItemAbilityValueInfo Armor = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.Armor).GetAbilityValueInfo(nextLevel);

        ItemAbilityValueInfo NextHp = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.HP).GetAbilityValueInfo(nextLevel + 1);
        ItemAbilityValueInfo NextDamage = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.Damage).GetAbilityValueInfo(nextLevel + 1);
        ItemAbilityValueInfo NextArmor = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.Armor).GetAbilityValueInfo(nextLevel + 1);

        // At the evolve level HP and damage show their one-level-higher values with no next
        // values. Armor is not reset here, so if NextArmor exists its value replaces the message
        // written to sp_txt_NextDEFValue below.
        if (nextLevel == MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"))
        {
            Hp = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.HP).GetAbilityValueInfo(nextLevel + 1);
            Damage = MonoSingleton<ItemTableMgr>.instance.GetCharacterStat(index).GetStatAbilityInfo(ItemTableMgr.StatType.Damage).GetAbilityValueInfo(nextLevel + 1);

            NextHp = null;
            NextDamage = null;

            sp_txt_NextAttackValue.text = LocalizationMgr.GetMessage(-204);
            sp_txt_NextHpValue.text = LocalizationMgr.GetMessage(-204);
            sp_txt_NextDEFValue.text = LocalizationMgr.GetMessage(-204);
        }

        if (Hp != null)
        {
            sp_txt_HpValue.text = Hp.Value2.ToString();
            if (NextHp != null)
                sp_txt_NextHpValue.text = NextHp.Value2.ToString();
        }

        if (Damage != null)
        {
            sp_txt_AttackValue.text = Damage.Value2.ToString();

            if (NextDamage != null)
                sp_txt_NextAttackValue.text = NextDamage.Value2.ToString();
        }
        if (Armor != null)
        {
            sp_txt_DEFValue.text = Armor.Value2.ToString();

            if (NextArmor != null)
                sp_txt_NextDEFValue.text = NextArmor.Value2.ToString();
        }

        // Each gain label is visible only when its next value exists.
        sp_txt_PlusHpValue.gameObject.SetActive(NextHp == null ? false : true);
        sp_txt_PlusAttackValue.gameObject.SetActive(NextDamage == null ? false : true);
        sp_txt_PlusDEFValue.gameObject.SetActive(NextArmor == null ? false : true);

        // Gains are written only when all three next values exist; for example HP 1200 to 1260
        // shows "+60".
        if (NextHp != null && NextDamage != null && NextArmor != null)
        {
            sp_txt_PlusHpValue.text = "+" + (NextHp.Value2 - Hp.Value2).ToString();
            sp_txt_PlusAttackValue.text = "+" + (NextDamage.Value2 - Damage.Value2).ToString();
            sp_txt_PlusDEFValue.text = "+" + (NextArmor.Value2 - Armor.Value2).ToString();
        }

        // Both level labels are clamped to maxLevel; with maxLevel 50, a displayed 49 shows 49 and
        // 50, and a displayed 50 shows 50 and 50.
        if (nextLevel < maxLevel)
        {
            sp_txt_LevelValue.text = nextLevel.ToString();
        }
        else
        {
            sp_txt_LevelValue.text = maxLevel.ToString();
        }

        if (nextLevel + 1 < maxLevel)
        {
            sp_txt_NextLevelValue.text = (nextLevel + 1).ToString();
        }
        else
        {
            sp_txt_NextLevelValue.text = maxLevel.ToString();
        }

        // Always disables the button here. Callers that need it enabled (OnPopupOpened,
        // PotionUseClear) run the enhance-state check afterwards.
        SetBreakLimit(false);
    }

    /// <summary>
    /// Plays the character action and shows the pooled effect for slot index for two seconds. The
    /// slot is created inactive on first use. If it is still active from an earlier tick, every
    /// inactive slot with a higher key is switched on instead, so rapid ticks overlap. Only slot
    /// index is switched off when the wait ends.
    /// </summary>
    private IEnumerator LevelUpEffectController(int index)
    {

        if (charanim != null)
        {
            charanim.Play("action1");
        }

        if (LevelUpEffect.ContainsKey(index) == false)
        {
            GameObject obj = Instantiate(LoadLevelUpEffect, Vector3.zero, Quaternion.identity) as GameObject;
            obj.SetActive(false);
            obj.SetParent(EffectParent);
            LevelUpEffect.Add(index, obj);
        }

        if (LevelUpEffect[index].activeSelf == true)
        {
            foreach (int key in LevelUpEffect.Keys)
            {
                if (key > index)
                {
                    if (LevelUpEffect[key].activeSelf == false)
                    {
                        LevelUpEffect[key].SetActive(true);
                    }
                }
            }
        }
        else
        {
            LevelUpEffect[index].SetActive(true);
        }

        yield return new WaitForSeconds(2.0f);
        LevelUpEffect[index].SetActive(false);
    }

    /// <summary>
    /// Maps potion item ID to the local position of its icon, filled in init from the four vectors
    /// below.
    /// </summary>
    private Dictionary<int, Vector2> PositionEffectDic = new Dictionary<int, Vector2>();

    private Vector2 potionEffect1 = new Vector2(-0.63f, -0.82f);
    private Vector2 potionEffect2 = new Vector2(0.35f, -0.82f);
    private Vector2 potionEffect3 = new Vector2(1.4f, -0.82f);
    private Vector2 potionEffect4 = new Vector2(2.4f, -0.82f);
    /// <summary>
    /// Position of the gauge effect. CreateEffect compares against this value to pick the second
    /// prefab and pool.
    /// </summary>
    private Vector2 potionUseGuage = new Vector2(1.08f, -0.1f);

    private GameObject PotionUseEffect1;
    private GameObject PotionUseEffect2;
    private GameObject PotionUseEffectParent;
    /// <summary>
    /// Pools for the two potion effects. Instances are reused when inactive and added by
    /// CreateEffect when none are free.
    /// </summary>
    private List<GameObject> PotionUseEffectList1 = new List<GameObject>();
    private List<GameObject> PotionUseEffectList2 = new List<GameObject>();

    /// <summary>
    /// Panel showing how many potions the current press has picked. It is shown on press and hidden
    /// by PotionUseClear and Shopopen.
    /// </summary>
    private GameObject SubUIPotionCount;
    private Text SubUIPotionCountText;

   /// <summary>
   /// Shows one slot effect and one gauge effect for two seconds, reusing an inactive instance from
   /// each pool or creating one.
   /// </summary>
   private IEnumerator PosionUse_Effect(Vector3 pos)
   {
       GameObject obj1 = PotionUseEffectList1.Find(item => item.activeSelf == false);
       GameObject obj2 = PotionUseEffectList2.Find(item => item.activeSelf == false);
       if (PotionUseEffectList1.Count == 0 || obj1 == null)
       {
           obj1 = CreateEffect(pos);
       }
       if (PotionUseEffectList2.Count == 0 || obj2 == null)
       {
           obj2 = CreateEffect(potionUseGuage);
       }

       // A reused slot effect may have last played at another icon, so it is moved to this slot
       // each time. The gauge effect keeps its fixed position.
       obj1.transform.localPosition = pos;


       obj2.SetActive(true);
       obj1.SetActive(true);      

       yield return new WaitForSeconds(2.0f);

       obj2.SetActive(false);
       obj1.SetActive(false);
   }

    /// <summary>
    /// Creates one inactive potion effect at pos. A pos equal to potionUseGuage selects the second
    /// prefab and pool; any other pos selects the first. The caller activates it.
    /// </summary>
    private GameObject CreateEffect(Vector2 pos)
    {
        UnityEngine.Object Load;

        if (pos == potionUseGuage)
        {
            Load = PotionUseEffect2;
        }
        else
        {
            Load = PotionUseEffect1;
        }

        GameObject obj = Instantiate(Load, pos, Quaternion.identity) as GameObject;
        obj.SetActive(false);
        obj.SetParent(PotionUseEffectParent);
        if (pos == potionUseGuage)
        {
            PotionUseEffectList2.Add(obj);
        }
        else
        {
            PotionUseEffectList1.Add(obj);
        }

        return obj;
    }

    /// <summary>
    /// Re-reads the character's enhance state and enables the level-up button only when the state
    /// is AbleEnhance. Called on press and after a clear.
    /// </summary>
    private void CharacterBreakLimitState()
    {
        PlayerData.UserItem userinfo = MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex);
        ItemTableMgr.ItemEnhanceState state = MonoSingleton<ItemTableMgr>.instance.GetItemEnhanceState(userinfo).State;

        if (state == ItemTableMgr.ItemEnhanceState.AbleEnhance)
        {
            SetBreakLimit(true);
        }
        else
        {
            SetBreakLimit(false);
        }
    }

    /// <summary>
    /// At the evolve level the button is always disabled and IsAbleBreakLimit keeps its value.
    /// Otherwise both follow isOn.
    /// </summary>
    void SetBreakLimit(bool isOn)
    {
        if (MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex).EnhanceLevel ==
            MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"))
        {
            sp_btn_LevelupBtn.interactable = false;
        }
        else
        {
            IsAbleBreakLimit = isOn;
            sp_btn_LevelupBtn.interactable = isOn;
        }
    }
      
    /// <summary>
    /// Coefficients of the tick-interval curve in calcPotionConsumableTime, in seconds.
    /// </summary>
    private float calcPotionConsumableTime_FirstValue = 0.5f;
    private float calcPotionConsumableTime_MinValue = 0.2f;
    private float calcPotionConsumableTime_FactorA = 0.0001f;
    private float calcPotionConsumableTime_FactorB = 0.01f;
    private float calcPotionConsumableTime_FactorC = 0.002f;

    /// <summary>
    /// Fills the four slots: first each ExpPotion item's description, then each owned consumable's
    /// count, matched to a slot by item ID. Items whose index is -1 or above 3 match no case and
    /// are skipped.
    /// </summary>
    void ExpItemUpdateCount()
    {
        List<PlayerData.UserItem> consumableItemList = MonoSingleton<PlayerData>.instance.GetUserConsumableList();
        List<ItemInfo> itemInfoList = MonoSingleton<ItemTableMgr>.instance.GetItemsByType(ItemTableMgr.ItemInfo_ItemType.ExpPotion);
      
        foreach (ItemInfo infos in itemInfoList)
        {
            ItemInfo item = infos;
            int foundIndeox = ExpItemId.FindIndex(items => items.Value == item.ItemId);
            switch (foundIndeox)
            {
                case 0 :                    
                    sp_txt_ItemEffect01.text = item.Description;
                    break;
                case 1 :
                    sp_txt_ItemEffect02.text = item.Description;
                    break;
                case 2 :
                    sp_txt_ItemEffect03.text = item.Description;
                    break;
                case 3 :
                    sp_txt_ItemEffect04.text = item.Description;
                    break;
            }            
        }

         foreach (PlayerData.UserItem userData in consumableItemList)
         {
             PlayerData.UserItem userExpItem = userData;
             ItemInfo userItemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemData(userExpItem.ItemId);
             string itemCountText = userExpItem.Number.ToString();
            // Counts above MaxExpItemNumber show the maximum plus a localized suffix; with a
            // maximum of 999 and 1500 owned, the label is "999" followed by the suffix.
            if (userExpItem.Number > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExpItemNumber"))
            {
                int maxItemCount = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExpItemNumber");
                itemCountText = maxItemCount.ToString() + LocalizationMgr.GetMessage(10225);
            }

            int foundInedx = ExpItemId.FindIndex(items => items.Value == userExpItem.ItemId);
            switch (foundInedx)
            {
                case 0 :
                    sp_txt_ItemCount01.text = itemCountText;
                    break;
                case 1 :
                    sp_txt_ItemCount02.text = itemCountText;
                    break;
                case 2 :
                    sp_txt_ItemCount03.text = itemCountText;
                    break;
                case 3 :
                    sp_txt_ItemCount04.text = itemCountText;
                    break;
            }
         }                 
    }   

    /// <summary>
    /// Assigns icons and ExpItemId keys 0 to 3 by list position. Entries past the fourth are
    /// ignored, and a second call would throw on the repeated keys.
    /// </summary>
    void ExpItemSort(List<ItemInfo> info)
    {
        for (int i = 0; i<info.Count; i++)
        {
            switch(i)
            {   
                case 0 :
                    {
                        sp_img_ItemIcon01.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info[i].ItemId).Icon);
                        ExpItemId.Add(0, info[i].ItemId);                                  
                    } break;
                case 1 :
                    {
                        sp_img_ItemIcon02.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info[i].ItemId).Icon);
                        ExpItemId.Add(1, info[i].ItemId);                         
                    } break;
                case 2 :
                    {                    
                        sp_img_ItemIcon03.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info[i].ItemId).Icon);
                        ExpItemId.Add(2, info[i].ItemId);                        
                    } break;
                case 3 :
                    {
                        sp_img_ItemIcon04.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info[i].ItemId).Icon);
                        ExpItemId.Add(3, info[i].ItemId);                                    
                    } break;
            }
        }
    }

    /// <summary>
    /// Returns -1 when item1 has the smaller Sort value and 1 otherwise, ties included, so the
    /// slots run in ascending Sort order.
    /// </summary>
    private int CompareDown(ItemInfo item1, ItemInfo item2)
    {
        if (item1.Sort < item2.Sort)
		{
			return -1;
		}
        
         return 1;
    }

    /// <summary>
    /// Item IDs of the four EXP potions. The same numbers key PositionEffectDic, and ExpPosion4
    /// gets a one-button message in Shopopen.
    /// </summary>
    private enum ExpItemType
    {
        ExpPosion1 = 6,
        ExpPosion2 = 7,
        ExpPosion3 = 8,
        ExpPosion4 = 9,
    }

    /// <summary>
    /// Builds the four potion entries, orders them by Sort, binds them to slots, and blanks
    /// descriptions and counts until ExpItemUpdateCount fills them.
    /// </summary>
    private void ConsumableItemInit()
    {
        List<ItemInfo> newList = new List<ItemInfo>();

        newList.Add(MonoSingleton<ItemTableMgr>.instance.GetItemData((int)ExpItemType.ExpPosion1));
        newList.Add(MonoSingleton<ItemTableMgr>.instance.GetItemData((int)ExpItemType.ExpPosion2));
        newList.Add(MonoSingleton<ItemTableMgr>.instance.GetItemData((int)ExpItemType.ExpPosion3));
        newList.Add(MonoSingleton<ItemTableMgr>.instance.GetItemData((int)ExpItemType.ExpPosion4));

        newList.Sort(CompareDown);
        ExpItemSort(newList);

        sp_txt_ItemEffect01.text = string.Empty;       
        sp_txt_ItemEffect02.text = string.Empty;
        sp_txt_ItemEffect03.text = string.Empty;    
        sp_txt_ItemEffect04.text = string.Empty;
     
        sp_txt_ItemCount01.text = "0";
        sp_txt_ItemCount02.text = "0";
        sp_txt_ItemCount03.text = "0";
        sp_txt_ItemCount04.text = "0";
    }

    /// <summary>
    /// One tick of a press: checks the caps and the remaining potions, counts one more potion, adds
    /// its EXP to PlusExp, and previews level gains. A cap or an empty supply ends the press
    /// through UseExpItemServer.
    /// </summary>
    private void UserExpItem(int itemid)
    {
        // This value is only compared for the MaxEnhance check below. PlusExp is reseeded from the
        // stored Exp on press, so it already includes the stored experience.
        float characterCurrentExp = (float)PlusExp;
        // Need at the level held by StageSetCharacter, used with the stored enhance state for the
        // MaxEnhance check.
        CharacterNeedExpForLevelUpInfo captainCurrentExpInfo = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(StageSetCharacter.Instance.characterLevel);
        PlayerData.UserItem userinfo = MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex);
        ItemEnhanceStateInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemEnhanceState(userinfo);
        ItemTableMgr.ItemEnhanceState state = itemInfo.State;

        bool canExpItemUse = true;

        int index = StageSetCharacter.Instance.characterIndex;
        // Same cap formula as SetInfoInit: the default plus a fixed bonus per break limit.
        int maxLevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("DefaultCharacterMaxLevel");
        if (MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index) != null)
        {
            for (int i = 0; i < MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index).NumberBreakLimit; i++)
            {
                maxLevel += MonoSingleton<ConfigTableMgr>.instance.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
            }
        }

        int characterNowLevel = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index).EnhanceLevel + UpLevel;
        // Checks run in order: evolve level, then cap, then potions left. Only the first two set
        // IsAbleBreakLimit and show a popup. With 3 owned, ticks pick 1, 2 and 3, and the fourth
        // stops since 3 - 3 <= 0.
        if (characterNowLevel >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"))
        {
            canExpItemUse = false;
            IsAbleBreakLimit = true;
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(10233)), str =>          
            {
            }, false);
        }
        else if (characterNowLevel >= maxLevel)
        {
            canExpItemUse = false;
            IsAbleBreakLimit = true;
            MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50020)), str =>
            {
            }, false);
        }
        else if (haveExpPosion - numberOfSelectedPotion <= 0)
        {
            canExpItemUse = false;
        }
        else
        {
            numberOfSelectedPotion++;
        }

        // Previews only when a potion was counted and no cap or break-limit state is set. A set
        // IsAbleBreakLimit, even from the button check on press, sends the pending count instead.
        if (canExpItemUse == true && IsAbleBreakLimit != true)
        {
             // A fully enhanced character whose EXP already covers its level's need cannot gain
             // more, so the press is sent and a popup explains why.
             if (state == ItemTableMgr.ItemEnhanceState.MaxEnhance && captainCurrentExpInfo.Exp <= characterCurrentExp)
            {
                
                UseExpItemServer(false);
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(10233)), str =>
                {
                }, false);
            }
            else
            {
                int nextLevel = int.Parse(sp_txt_charlevel.text);

                CharacterNeedExpForLevelUpInfo nextLvExpItemInfo;

                // At the cap the need of the same level is used, since no level above it is shown.
                if (nextLevel == maxLevel)
                {
                    nextLvExpItemInfo = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(nextLevel);
                }
                else
                {
                    nextLvExpItemInfo = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(nextLevel + 1);
                }
         
                // Remaining count is owned minus picked, capped in display the same way as
                // ExpItemUpdateCount.
                if (haveExpPosion - numberOfSelectedPotion > MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExpItemNumber"))
                {
                    int maxExpItemNumber = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("MaxExpItemNumber");
                    NowExpText.text = maxExpItemNumber.ToString() + LocalizationMgr.GetMessage(10225);
                }
                else
                {
                    NowExpText.text = (haveExpPosion - numberOfSelectedPotion).ToString();
                }
                SubUIPotionCountText.text = numberOfSelectedPotion.ToString();

                if (PositionEffectDic.ContainsKey(expitemid) == true)
                {
                    StartCoroutine(PosionUse_Effect(PositionEffectDic[expitemid]));
                }

                // EXP per potion is the first enhance value of the item's first ability.
                PlusExp += MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(itemid)[0].ListItemAbilityEnhanceValue[0].Value2;
                // Reaching the cap zeroes the working EXP, empties the bars and sends the press.
                if (nextLevel >= maxLevel)
                {
                    PlusExp = 0;
                   
                    sp_txt_charexptxt.text = 0 + " / " + (float)nextLvExpItemInfo.Exp;
                    sp_img_charexpbar.fillAmount = sp_img_charexpbar2.fillAmount = 0f / nextLvExpItemInfo.Exp;
                    UseExpItemServer(false);
                }
                else
                {
                    // Levels are consumed one at a time up to the evolve level. Each level's need
                    // is compared against the remaining PlusExp and subtracted from it. For
                    // example, with PlusExp 250 and needs of 100 then 120, the first level passes
                    // (100 <= 250) and leaves 150, then the second passes (120 <= 150) and
                    // leaves 30.
                    if (PlusExp >= nextLvExpItemInfo.Exp)
                    {
                        // EffectNumber cycles 0 to 9 so the level-up effect pool never grows past
                        // ten.
                        if (EffectNumber >= 10)
                        {
                            EffectNumber = 0;
                        }
                        StartCoroutine(LevelUpEffectController(EffectNumber));
                        EffectNumber++;

                        int nowLv = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(index).EnhanceLevel;
                        int count = 0;
                        // Walks levels from the one after the previewed level up to the evolve
                        // level, not maxLevel, so the clamp below may pull characterNowLevel back
                        // to the cap and show the matching popup.
                        for (int i = nowLv + UpLevel + 1; i <= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"); i++)
                        {
                            count = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(i).Exp;

                            if (count <= PlusExp)
                            {
                                UpLevel++;
                                characterNowLevel++;
                                PlusExp = PlusExp - MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(i).Exp;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // pointerDown is true here, so SetInfoInit redraws level and stats for the
                        // new UpLevel and leaves the EXP bars for the lines below.
                        SetInfoInit();
                        if (characterNowLevel >= maxLevel)
                        {
                            characterNowLevel = maxLevel;
                            if (characterNowLevel >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"))
                            {
                                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(10233)), str =>
                                {
                                }, false);
                            }
                            else
                            {
                                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50020)), str =>
                                {
                                }, false);
                            }
                        }
                    }
                    // Runs on every tick, level-up or not. Leftover EXP is shown against the need
                    // of the next level; 30 left over with a need of 140 gives a fill of about
                    // 0.21.
                    sp_txt_charlevel.text = characterNowLevel.ToString();
                    nextLvExpItemInfo = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(characterNowLevel + 1);
                    sp_txt_charexptxt.text = (float)PlusExp + " / " + (float)nextLvExpItemInfo.Exp;
                    sp_img_charexpbar.fillAmount = sp_img_charexpbar2.fillAmount = (float)PlusExp / (float)nextLvExpItemInfo.Exp;
                }
                
            }
        }
        else if (IsAbleBreakLimit == true)
        {
            // A capped or break-limit state sends whatever was picked so far.
            UseExpItemServer(false);
        }
        else if (canExpItemUse == false)
        {
            // Without potions left the press ends and the shop prompt is requested. If nothing was
            // ever picked, UseExpItemServer just clears and prompts.
            if (haveExpPosion - numberOfSelectedPotion > 0)
            {
                NowExpText.text = (haveExpPosion - numberOfSelectedPotion).ToString();
            }
            else
            {
                UseExpItemServer(true);
                NowExpText.text = "0";
            }
        }
    }

    /// <summary>
    /// Close resets the model scale, closes the popup and reports "No" to the opener. The level-up
    /// button closes this popup and opens the break-limit popup.
    /// </summary>
    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
			case "Button_Close":
                {
                    StageLobby.instance.setScale_DisplayedCharacter_Handler(StageSetCharacter.Instance.characterIndex, Vector3.zero);
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                    if (PopupCallback != null)
                    {
                        PopupCallback("No");
                    }
                } break;
            case "sp_btn_LevelupBtn":
                {
                    MonoSingleton<StageMgr>.instance.CloseCurPopup(true, true);
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageCharacterBreakLimit", null, str =>
                    {
                    }, false);
                } break;            
        }
    }

    /// <summary>
    /// Per-press state. It is reset in OnPointerDown and PotionUseClear, and UseExpItemServer reads
    /// it to build the request.
    /// </summary>
    private int typeOfSelectedPotion = 0;
    bool pointerDown = false;
    /// <summary>
    /// Seconds since the last tick. It grows only while a press is active and is zeroed on press
    /// and after each tick.
    /// </summary>
    private float elapsedTime_pointerDown = 0f;
    /// <summary>
    /// Potions picked in the current press and not yet sent.
    /// </summary>
    private int numberOfSelectedPotion = 0;

    /// <summary>
    /// Levels gained in the preview. It is added to the stored level for display and reported to
    /// the behavior manager on clear.
    /// </summary>
    private int UpLevel;
    /// <summary>
    /// Working EXP: stored EXP at press time, plus potion EXP, minus the needs of the levels
    /// consumed.
    /// </summary>
    private int PlusExp;

    private int expitemid;
    /// <summary>
    /// Owned count of the pressed potion at press time. Ticks compare it with
    /// numberOfSelectedPotion.
    /// </summary>
    private int haveExpPosion = 0;
   
    int EffectNumber = 0;

    /// <summary>
    /// Count label of the pressed slot, rewritten on each tick.
    /// </summary>
    private Text NowExpText;

    /// <summary>
    /// Slot index 0 to 3 to potion item ID, filled once by ExpItemSort.
    /// </summary>
    private Dictionary<int, int> ExpItemId = new Dictionary<int, int>();

    /// <summary>
    /// Starts a hold on a potion icon: selects the slot's item and count label, resets per-press
    /// state, seeds PlusExp from stored EXP and runs the first tick at once.
    /// </summary>
    public override void OnPointerDown(GameObject go, UnityEngine.EventSystems.BaseEventData data)
    {
        if (go.name.Contains("sp_img_ItemIcon"))
        {
            switch (go.name)
            {
                case "sp_img_ItemIcon01" :
                    expitemid = ExpItemId[0];
                    NowExpText = sp_txt_ItemCount01;
                    break;
                case "sp_img_ItemIcon02" :
                    expitemid = ExpItemId[1];
                    NowExpText = sp_txt_ItemCount02;
                    break;
                case "sp_img_ItemIcon03" :
                    expitemid = ExpItemId[2];
                    NowExpText = sp_txt_ItemCount03;
                    break;
                case "sp_img_ItemIcon04" :
                    expitemid = ExpItemId[3];
                    NowExpText = sp_txt_ItemCount04;
                    break;
            }

            // numberOfSelectedPotion is zeroed here and again below; both leave it at 0 before the
            // first tick.
            numberOfSelectedPotion = UpLevel = EffectNumber = 0;
            
            typeOfSelectedPotion = 0;
            elapsedTime_pointerDown = 0.0f;
            numberOfSelectedPotion = 0;
         
            SubUIPotionCountText.text = "0";         
            SubUIPotionCount.gameObject.SetActive(true);

            PlusExp = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex).Exp;


            List<PlayerData.UserItem> consumableItemList = MonoSingleton<PlayerData>.instance.GetUserConsumableList();
            PlayerData.UserItem userExpItem = consumableItemList.Find(item => item.ItemId == expitemid);
            if (userExpItem != null)
            {
                // A potion missing from the consumable list counts as zero owned, so the first
                // tick goes straight to the empty-supply branch.
                haveExpPosion = userExpItem.Number;
            }
            else
            {
                haveExpPosion = 0;
            }

            // pointerDown must be set before the first tick so SetInfoInit keeps out of the EXP
            // bars and UseExpItemServer treats this as an active press.
            pointerDown = true;
            CharacterBreakLimitState();
            UserExpItem(expitemid);            
        }       
    }

    /// <summary>
    /// Ends a press: reports the previewed levels, zeroes the counters, hides the panel and redraws
    /// from stored data. The enhance state and stored EXP are read at the start of the call, and
    /// the popup closes when the character is fully enhanced with its level's need met.
    /// </summary>
    private void PotionUseClear()
    {
        PlayerData.UserItem userinfo = MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex);
        ItemEnhanceStateInfo itemInfo = MonoSingleton<ItemTableMgr>.instance.GetItemEnhanceState(userinfo);
        ItemTableMgr.ItemEnhanceState state = itemInfo.State;
        CharacterNeedExpForLevelUpInfo captainCurrentExpInfo = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(StageSetCharacter.Instance.characterLevel);
        float characterCurrentExp = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex).Exp;

        pointerDown = false;            

        // UpLevel is reported before it is zeroed a few lines below.
        MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.LevelUpCount_Characters, UpLevel, StageSetCharacter.Instance.characterIndex, string.Empty, true);

        numberOfSelectedPotion = 0;
        UpLevel = 0;
        EffectNumber = 0;

        SubUIPotionCount.gameObject.SetActive(false);
        ExpItemUpdateCount();
        // pointerDown is false by now, so SetInfoInit also redraws the EXP bars from stored data.
        SetInfoInit();
        CharacterBreakLimitState();

        if (state == ItemTableMgr.ItemEnhanceState.MaxEnhance && captainCurrentExpInfo.Exp <= characterCurrentExp)
        {
           MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
        }
    }

    /// <summary>
    /// Ends the active press. With nothing picked it only clears. With potions picked and owned, it
    /// sets pointerDown false first, so later ticks and a repeated call on release do nothing, then
    /// sends one request for the whole count and clears on success. popupopen adds the shop prompt.
    /// </summary>
    private void UseExpItemServer(bool popupopen = false)
    {
        List<PlayerData.UserItem> consumableItemList = MonoSingleton<PlayerData>.instance.GetUserConsumableList();        

        if (numberOfSelectedPotion == 0 && pointerDown)
        {
            PotionUseClear();
            if (popupopen == true)
                Shopopen(expitemid);
        }

        if (pointerDown == true && consumableItemList.Find(item => item.ItemId == expitemid) != null && numberOfSelectedPotion > 0)
        {
            pointerDown = false;

            // UID of the owned stack, looked up from the current consumable list just before the
            // request.
            long UID = MonoSingleton<PlayerData>.instance.GetUserConsumableList().Find(item => item.ItemId == expitemid).UID;

            // With none owned it returns without a request; pointerDown is already false and the
            // counters stay as they were.
            if (MonoSingleton<PlayerData>.instance.GetUserConsumableList().Find(item => item.ItemId == expitemid).Number <= 0) { return; }

            int UpLevelCache = UpLevel;
            MonoSingleton<PlayerDataMgr>.instance.UseCharacterExpItem(MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex), expitemid, UID, numberOfSelectedPotion, delegate(TangentFramework.HttpNetwork.Packet p, bool success)
            {
                if (success == true)
                {
                    // Quest progress records the number of potions actually sent, before the clear
                    // zeroes the count.
                    MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BringCount_SpecificItem, numberOfSelectedPotion, expitemid, string.Empty, true);
                    PotionUseClear();
                    if (popupopen == true)
                        Shopopen(expitemid);
                }
            });
        }
    }

    /// <summary>
    /// Prompts after potions run out, naming the item. Most potions get a two-button message whose
    /// "Yes" closes all popups and opens the shop on EXP potions; ExpPosion4 gets a one-button
    /// message and no shop.
    /// </summary>
    private void Shopopen(int itemid)
    {
        int docskey = 50025;
        string str = "TwoBtn";
        SubUIPotionCount.gameObject.SetActive(false);

        if (itemid == (int)ExpItemType.ExpPosion4)
        {
            docskey = 50075;
            str = "OneBtn";
        }

        MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", str, "Text", LocalizationMgr.GetMessage(docskey, MonoSingleton<ItemTableMgr>.instance.GetItemData(itemid).Name)), str2 =>
        {
            if (str2 == "Yes" && docskey == 50025)
            {
                MonoSingleton<StageMgr>.instance.CloseAllPopup(true);
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", UTIL.Hash("Type", "EXPPotion"), str3 =>
                {

                }, false);
            }
        }, false);
    }

    /// <summary>
    /// Releasing an icon sends the picked potions. If a cap or empty supply already ended the
    /// press, pointerDown is false and the call does nothing.
    /// </summary>
    public override void OnPointerUp(GameObject go, UnityEngine.EventSystems.BaseEventData data)
    {
        if (go.name.Contains("sp_img_ItemIcon"))        
        {            
            UseExpItemServer(false);
        }
    }

    /// <summary>
    /// Per-frame driver of the hold: adds smoothed frame time while a press is active and runs
    /// another tick once the interval passes, or ends the press when no owned potion is left beyond
    /// those picked.
    /// </summary>
    public override void loop()
    {
        base.loop();

        if (pointerDown)
        {
            elapsedTime_pointerDown += Time.smoothDeltaTime;
        }
        if (elapsedTime_pointerDown > calcPotionConsumableTime())
        {
            List<PlayerData.UserItem> consumableItemList = MonoSingleton<PlayerData>.instance.GetUserConsumableList();
            if (consumableItemList.Find(item => item.ItemId == expitemid) != null &&
                consumableItemList.Find(item => item.ItemId == expitemid).Number - numberOfSelectedPotion > 0)
            {
                elapsedTime_pointerDown = 0f;
                UserExpItem(expitemid);                
            }
            else
            {
                UseExpItemServer(false);
            }
        }
    }
   
    /// <summary>
    /// Interval between ticks: 0.5 - 0.0001n³ - 0.01n² - 0.002n seconds for n picked potions, never
    /// below 0.2. It gives 0.5 at n = 0, about 0.40 at n = 3 and 0.23 at n = 5, and n = 6 falls to
    /// the 0.2 floor.
    /// </summary>
    private float calcPotionConsumableTime()
    {
        float result = calcPotionConsumableTime_FirstValue - calcPotionConsumableTime_FactorA * Mathf.Pow((float)numberOfSelectedPotion, 3f)
                                                    - calcPotionConsumableTime_FactorB * Mathf.Pow((float)numberOfSelectedPotion, 2f)
                                                    - calcPotionConsumableTime_FactorC * (float)numberOfSelectedPotion;

        if (result < calcPotionConsumableTime_MinValue)
        {
            result = calcPotionConsumableTime_MinValue;
        }

        return result;
    }
}

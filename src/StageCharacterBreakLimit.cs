/*
 * Shows the break-limit popup for the character selected in StageSetCharacter. It displays the
 * current and next level caps, the skill unlocked by the next break, the experience gauge, and the
 * material and coin costs of the next step. RefreshInfo recomputes all of this from PlayerData and
 * the item, config and level tables each time the popup opens. Pressing break first checks for
 * missing materials, then asks PlayerDataMgr to break the limit, reloads materials, refreshes the
 * view and plays a star effect, with both buttons locked until the unlock-skill popup answers
 * "No".
 */
using System;
using System.Collections.Generic;
using RennoTro;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class StageCharacterBreakLimit : Stage
{
    public Text sp_txt_Title { get; set; }
    public Text sp_txt_OverLimitBtnTitle { get; set; }
    public Text sp_txt_ChName { get; set; }
    public Image sp_img_BreakeBar { get; set; }
    public Text sp_txt_SuccessTitle { get; set; }
    public Image sp_img_ItemIcon { get; set; }
    public Image sp_img_ItemGauge { get; set; }
    public Text sp_txt_ItemGaugeText { get; set; }
    public Text sp_txt_Level { get; set; }
    public Text sp_txt_BreakUpLevel { get; set; }
    public Text sp_txt_ChLevel { get; set; }
    public Image sp_img_ChExpBar { get; set; }
    public Text sp_txt_ChExpText { get; set; }
    public Text sp_txt_CoinUsedDigit1 { get; set; }
    public Text sp_txt_CoinUsedDigit2 { get; set; }
    public Text sp_txt_Info1 { get; set; }
    public Text sp_txt_Info2 { get; set; }
    public Image sp_img_GradeIcon { get; set; }
    public Button sp_btn_Back { get; set; }
    public Button sp_btn_break { get; set; }
    public Text sp_txt_UnLockTitle { get; set; }
    public Image sp_img_SkillIcon { get; set; }
    public Text sp_txt_SkillName { get; set; }
    public Text sp_txt_MaterialTitle { get; set; }
    public Text sp_txt_MaxLevelTitle { get; set; }
    public Text sp_txt_EvolutionTitle { get; set; }
    /// <summary>
    /// Experience text for after a successful break, written by RefreshInfo and shown by
    /// CheckNotEnoughBreakLimitItem.
    /// </summary>
    private String m_NextLevel = string.Empty;
    public GameObject StartEffect;
    public GameObject BreakLimitEffect;
    private Vector3 pos;
    /// <summary>
    /// Local position of the first star; each further break moves the star effect right by
    /// StarPlusPos.
    /// </summary>
    private Vector3 FirstStarPos = new Vector3(1.96f, 5.53f, 0);
    private float StarPlusPos = 0.245f;
    private bool IsBreakLimit;

    public override void init()
    {
        // Both effects come from the lobby's common effect handler, using names read from the
        // string config.
        StartEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("CharBreakLimitStarEffect"), FirstStarPos, Vector3.one);
        BreakLimitEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("CharBreakLimitEffect"), new Vector3(1f, 15f, 0), Vector3.one);
        // Keeps the effect's y and z so PlayingEffect only has to change x.
        pos = StartEffect.transform.localPosition;
        SetInfoText();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        // The view is rebuilt on every opening; the hash and callback are not read.
        RefreshInfo();
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    protected override void setVariable()
    {
    }

    /// <summary>
    /// 로컬라이징 텍스트 설정
    /// </summary>
    private void SetInfoText()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10227);
        sp_txt_SuccessTitle.text = LocalizationMgr.GetMessage(10228);
        sp_txt_Info1.text = LocalizationMgr.GetMessage(10231);
        sp_txt_Info2.text = LocalizationMgr.GetMessage(10232);
        sp_txt_OverLimitBtnTitle.text = LocalizationMgr.GetMessage(10224);
        sp_txt_UnLockTitle.text = LocalizationMgr.GetMessage(10254);
        sp_txt_MaterialTitle.text = LocalizationMgr.GetMessage(10255);
        sp_txt_MaxLevelTitle.text = LocalizationMgr.GetMessage(10229);
        sp_txt_EvolutionTitle.text = LocalizationMgr.GetMessage(10257);
    }

    /// <summary>
    /// 정보 갱신
    /// </summary>
    private void RefreshInfo()
    {
        var _CharId = StageSetCharacter.Instance.characterIndex;
        var _UserChar = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(_CharId);
        ItemInfo _Info = MonoSingleton<ItemTableMgr>.instance.GetItemData(_CharId);
        // Example: with a default cap of 30, 10 per break and 2 breaks, the loop leaves _Level at
        // 50 and the bar at 0.4; five breaks fill the bar.
        int _Level = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("DefaultCharacterMaxLevel");
        int _AddLevel = MonoSingleton<ConfigTableMgr>.instance.GetConfigData("PlusCharacterMaxLevelPerBreakLimit");
        sp_txt_ChName.text = _Info.Name;
        sp_img_GradeIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(StageSetCharacter.Instance.IconGradeSpriteName[_Info.Grade]);
        // Without a user character the bar keeps its previous fill and _Level stays at the default
        // cap.
        if (_UserChar != null)
        {
            sp_img_BreakeBar.fillAmount = 0;
            for (int i = 0; i < _UserChar.NumberBreakLimit; i++)
            {
                sp_img_BreakeBar.fillAmount += 0.2f;
                _Level += _AddLevel;
            }
        }

        // Next cap: once the cap reaches LevelAbleToCharacterEvolve no further increase is shown;
        // otherwise one more step is added, e.g. 50 becomes 60.
        if (_Level >= MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve"))
        {
            sp_txt_BreakUpLevel.text = _Level.ToString();
        }
        else
        {
            sp_txt_BreakUpLevel.text = (_Level + _AddLevel).ToString();
        }
        sp_txt_Level.text = _Level.ToString();
        // Shows the character's level, capped at the current limit.
        if (_UserChar == null || _Level <= _UserChar.EnhanceLevel)
        {
            sp_txt_ChLevel.text = _Level.ToString();
        }
        else
        {
            sp_txt_ChLevel.text = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(_CharId).EnhanceLevel.ToString();
        }

        var _ItemAbilityInfoList = MonoSingleton<ItemTableMgr>.instance.GetItemAbilityData(StageSetCharacter.Instance.characterIndex);
        var _EnhanceType = _ItemAbilityInfoList.FindAll(items => items.EnhanceType == ItemTableMgr.ItemAbility_EnhanceType.SkillLevel);
        // Looks for the SkillLevel ability that opens at the next break; if none matches, the icon
        // and name keep what they showed before.
        var _SKillInfo = _EnhanceType.Find(items => items.OpenLevel == (_UserChar != null ? _UserChar.NumberBreakLimit : 0) + 1);
        if (_SKillInfo != null)
        {
            var _AbilityInfo = MonoSingleton<ItemTableMgr>.instance.GetAbilityData(_SKillInfo.AbilityId);
            sp_img_SkillIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(_AbilityInfo.Icon);
            sp_txt_SkillName.text = _AbilityInfo.Name;
        }

        #region 돌파 관련
        //돌파 관련
        sp_img_ChExpBar.fillAmount = 0f;
        // Defaults for when the next step needs no material: a full gauge, 0 / 0 and zero coins.
        sp_img_ItemGauge.fillAmount = 1f;
        sp_txt_ItemGaugeText.text = "0 / 0";
        sp_txt_CoinUsedDigit2.text = sp_txt_CoinUsedDigit1.text = "0";

        // Reads back the level text set just above, so that text must stay a plain integer.
        var _LimitLevel = int.Parse(sp_txt_ChLevel.text);
        // At exactly one above the evolve level, message -204 replaces the experience figures.
        if (_LimitLevel != MonoSingleton<ConfigTableMgr>.instance.GetConfigData("LevelAbleToCharacterEvolve") + 1)
        {
            // Normally the requirement for the next level is shown; at the cap the current level's
            // row is used instead. Example: level 45 under a cap of 50 reads level 46's Exp.
            var _table = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(_LimitLevel + 1);
            if (_LimitLevel == _Level)
            {
                _table = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterLevelInfoFromLevel(_LimitLevel);
            }
            sp_txt_ChExpText.text = (0).ToString() + " / " + (float)_table.Exp;
            // Pairs the character's current experience with that requirement, using 0 when there
            // is no user character.
            m_NextLevel = (_UserChar != null ? (float)_UserChar.Exp : 0f) + " / " + (float)_table.Exp;
        }
        else
        {
            sp_txt_ChExpText.text = LocalizationMgr.GetMessage(-204);
        }
        //돌파 정보
        var _NeedLimitBreak = _Info.ListWhatNeedToBreakLimit.FindAll(items => items.Step == (_UserChar != null ? _UserChar.NumberBreakLimit : 0) + 1);
        foreach (var _Need in _NeedLimitBreak)
        {
            var _Item = MonoSingleton<ItemTableMgr>.instance.GetItemData(_Need.SourceItemId);
            if (_Item.ItemType != ItemTableMgr.ItemInfo_ItemType.Coin)
            {
                sp_img_ItemIcon.sprite = MonoSingleton<DataMgr>.instance.GetSprite(_Item.Icon);
                switch (_Item.ItemType)
                {
                    case ItemTableMgr.ItemInfo_ItemType.CharacterPiece:
                        break;
                    case ItemTableMgr.ItemInfo_ItemType.Material:
                        var _Materiallist = MonoSingleton<PlayerData>.instance.GetUserMaterialList();
                        var _UserMaterial = _Materiallist.Find(
                            items => items.ItemId == _Need.SourceItemId);
                        float _MaterialNum = 0;
                        if (_UserMaterial != null)
                        {
                            _MaterialNum = _UserMaterial.Number;
                        }

                        // An owned count above the need is shown as need / need, but the ratio
                        // itself is not capped here, e.g. 15 owned of 10 gives 1.5, which the
                        // Image clamps to a full gauge.
                        sp_img_ItemGauge.fillAmount = _MaterialNum / _Need.ItemValue;
                        if (_MaterialNum <= _Need.ItemValue)
                        {
                            sp_txt_ItemGaugeText.text = _MaterialNum.ToString() + " / " + _Need.ItemValue.ToString();
                        }
                        else
                        {
                            sp_txt_ItemGaugeText.text = _Need.ItemValue.ToString() + " / " + _Need.ItemValue.ToString();
                        }
                        break;
                }
            }
            else
            {
                // A coin requirement fills both coin texts with the same value.
                sp_txt_CoinUsedDigit2.text = sp_txt_CoinUsedDigit1.text = _Need.ItemValue.ToString();
            }
        }
        #endregion
    }

    /// <summary>
    /// 돌파석 개수 확인
    /// </summary>
    private void CheckNotEnoughBreakLimitItem()
    {
        var _Character = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex);
        var _NotEnoughList = MonoSingleton<PlayerData>.instance.GetNotEnoughBreakLimitItemList(_Character);

        //돌파석이 부족할 시
        if (_NotEnoughList.Count > 0)
        {
            for (int i = 0; i < _NotEnoughList.Count; i++)
            {
                // One popup is opened per missing item, each naming that item through message
                // 50044.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageBasicPopup", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50044, MonoSingleton<ItemTableMgr>.instance.GetItemData(_NotEnoughList[i].ItemId).Name)), (obj) => { });
            }
        }
        //모든 돌파석이 충분할 시
        else
        {
            // The break is sent only when nothing is missing; a failed break or material reload
            // does nothing further.
            MonoSingleton<PlayerDataMgr>.instance.CharacterBreakLimit(MonoSingleton<PlayerData>.instance.GetUserItem(StageSetCharacter.Instance.characterIndex), (packet, success) =>
            {
                if (success)
                {
                    MonoSingleton<PlayerDataMgr>.instance.GetMaterialList((packet1, success1) =>
                    {
                        if (success1)
                        {
                            MonoSingleton<UserBehaviorMgr>.instance.OnOutGameUserBehavior(QuestTableMgr.PostconditionType.BreakLimitCount_Characters, 1, StageSetCharacter.Instance.characterIndex, String.Empty);
                            // RefreshInfo must run before m_NextLevel is read, since it recomputes
                            // that text and also overwrites the experience text that the next
                            // lines replace.
                            RefreshInfo();
                            StageSetCharacter.Instance.SetButtonState();
                            sp_img_ChExpBar.fillAmount = MonoSingleton<CharacterNeedExpForLevelUpTableMgr>.instance.GetCharacterNeedToLevelUpExpPer(MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(StageSetCharacter.Instance.characterIndex));
                            sp_txt_ChExpText.text = m_NextLevel;
                            int Id = StageSetCharacter.Instance.characterIndex;
                            var _UserChar = MonoSingleton<PlayerData>.instance.GetUserCharacterInfo(Id);
                            // NumberBreakLimit now includes the new break, so subtracting one
                            // gives the zero-based star index.
                            StartCoroutine(PlayingEffect(_UserChar.NumberBreakLimit - 1));
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// 증폭 성공 이펙트
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayingEffect(float step)
    {
        BtnActive(false);
        // Example: step 2 places the star at x = 1.96 + 0.245 * 2 = 2.45.
        pos.x = FirstStarPos.x + StarPlusPos * step;
        StartEffect.transform.localPosition = pos;
        BreakLimitEffect.SetActive(true);
        StartEffect.SetActive(true);
        // Both effects play for two seconds while the buttons stay locked.
        yield return new WaitForSeconds(2f);
        BreakLimitEffect.SetActive(false);
        StartEffect.SetActive(false);
        MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupUnlockSkill", UTIL.Hash("Level", sp_txt_Level.text), (str) =>
        {
            // The buttons unlock only on a "No" answer, which also closes the current popup; any
            // other answer leaves them locked.
            if (str == "No")
            {
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                BtnActive(true);
            }
        });
    }

    /// <summary>
    /// 버튼 작동 on, off
    /// </summary>
    /// <param name="isOn"></param>
    private void BtnActive(bool isOn)
    {
        sp_btn_Back.interactable = isOn;
        sp_btn_break.interactable = isOn;
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "sp_btn_Back":
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                // Back closes the popup and then reports "No" to whoever opened it.
                if (PopupCallback != null)
                {
                    PopupCallback("No");
                }
                break;
            case "sp_btn_break":
                CheckNotEnoughBreakLimitItem();
                break;
        }
    }
}

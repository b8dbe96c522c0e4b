/*
 * Shows the player level-up popup with up to three rewards. init gathers the three reward slots
 * into parallel lists, and FirstInit creates or looks up the sub-UI, the effect objects and the
 * fixed texts once. On each open, LevelUpReward fills the slots from the reward table for the
 * current level and the level text is set. EffectController then plays the level-up effect and
 * reveals the sub-UI 1.3 seconds later. Confirm and OnDisable both go through Clear, which hides
 * the shared objects, closes the current popup and stops the sound.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using static TangentFramework.HttpNetwork;
using static CustomNetwork;
using RennoTro;

public class StagePlayerLevelUp : RennoTro.Stage, IListener
{
    [RennoTro.SP("sp_txt_Info")]
    public Text sp_txt_Info { get; set; }
    [RennoTro.SP("sp_img_RewardFrame1")]
    public Image sp_img_RewardFrame1 { get; set; }
    [RennoTro.SP("sp_img_RewardFrame2")]
    public Image sp_img_RewardFrame2 { get; set; }
    [RennoTro.SP("sp_img_RewardFrame3")]
    public Image sp_img_RewardFrame3 { get; set; }
    [RennoTro.SP("sp_img_RewardIcon1")]
    public Image sp_img_RewardIcon1 { get; set; }
    [RennoTro.SP("sp_img_RewardIcon2")]
    public Image sp_img_RewardIcon2 { get; set; }
    [RennoTro.SP("sp_img_RewardIcon3")]
    public Image sp_img_RewardIcon3 { get; set; }
    [RennoTro.SP("sp_txt_RewardName1")]
    public Text sp_txt_RewardName1 { get; set; }
    [RennoTro.SP("sp_txt_RewardName2")]
    public Text sp_txt_RewardName2 { get; set; }
    [RennoTro.SP("sp_txt_RewardName3")]
    public Text sp_txt_RewardName3 { get; set; }
    [RennoTro.SP("sp_txt_RewardCount1")]
    public Text sp_txt_RewardCount1 { get; set; }
    [RennoTro.SP("sp_txt_RewardCount2")]
    public Text sp_txt_RewardCount2 { get; set; }
    [RennoTro.SP("sp_txt_RewardCount3")]
    public Text sp_txt_RewardCount3 { get; set; }
    [RennoTro.SP("sp_txt_BtnTitle")]
    public Text sp_txt_BtnTitle { get; set; }

    private Text PlayerLevelText;
    private Text Title;

    private GameObject SubUiLevelup;
    private GameObject LevelUpEffect;
    private GameObject WhiteOutEffect;
    /// <summary>
    /// Five parallel lists indexed by slot 0 to 2 and filled in the same order by init.
    /// LevelUpReward relies on index i meaning the same slot in all five.
    /// </summary>
    private List<GameObject> m_RewardObject = new List<GameObject>();
    private List<Image> m_RewardFrame = new List<Image>();
    private List<Image> m_RewardIcon = new List<Image>();
    private List<Text> m_RewardName = new List<Text>();
    private List<Text> m_RewaedCount = new List<Text>();

    public override void init()
    {
        m_RewardObject.Add(sp_img_RewardFrame1.transform.gameObject);
        m_RewardObject.Add(sp_img_RewardFrame2.transform.gameObject);
        m_RewardObject.Add(sp_img_RewardFrame3.transform.gameObject);

        m_RewardFrame.Add(sp_img_RewardFrame1);
        m_RewardFrame.Add(sp_img_RewardFrame2);
        m_RewardFrame.Add(sp_img_RewardFrame3);

        m_RewardIcon.Add(sp_img_RewardIcon1);
        m_RewardIcon.Add(sp_img_RewardIcon2);
        m_RewardIcon.Add(sp_img_RewardIcon3);

        m_RewardName.Add(sp_txt_RewardName1);
        m_RewardName.Add(sp_txt_RewardName2);
        m_RewardName.Add(sp_txt_RewardName3);

        m_RewaedCount.Add(sp_txt_RewardCount1);
        m_RewaedCount.Add(sp_txt_RewardCount2);
        m_RewaedCount.Add(sp_txt_RewardCount3);

        // FirstInit needs "d10_SubUIPopupCanvas" to exist in the scene at this point.
        // GameObject.Find returns null otherwise, and the transform access that follows would
        // throw.
        FirstInit();

        //Listener.
        MonoSingleton<ListenerManager>.instance.AddListener(this);
    }

    /// <summary>
    /// Stores the callback for Confirm, then plays the sound, fills the rewards, sets the level
    /// text and starts the effect coroutine. The hash argument is not read.
    /// </summary>
    public override void OnPopupOpened(Hashtable hash, System.Action<String> callback)
    {
        PopupCallback = callback;
        SoundMgr.PlaySound2D(ESOUND_TYPE.UI, "TeamLevelUp");
        LevelUpReward();
        // Message 11211 is formatted with PlayerLevel as read at the moment the popup opens.
        PlayerLevelText.text = LocalizationMgr.GetMessage(11211, MonoSingleton<PlayerData>.instance.PlayerLevel);
        StartCoroutine(EffectController());
        BuildUI.Instance.SetCanvasSortOder(this.gameObject.name);
    }

    protected override void setVariable()
    {
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            //확인.
            case "Button_Confirm":
                // Clear runs before the callback, so the popup is already closed when the caller
                // receives "No".
                Clear();
                if (PopupCallback != null)
                    PopupCallback("No");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clear also runs whenever the object is disabled, so closing the popup without Confirm still
    /// hides the effects and stops the sound.
    /// </summary>
    void OnDisable()
    {
        Clear();
    }

    private void Clear()
    {
        // SubUiLevelup is null only before FirstInit has run, so this skips cleanup if the stage
        // is disabled before init.
        if (SubUiLevelup != null)
        {
            //UI Set false
            SubUiLevelup.SetActive(false);
            //LevelUp Effect object SetActive false
            LevelUpEffect.SetActive(false);
            //White blind.
            WhiteOutEffect.SetActive(false);
            MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
            SoundMgr.StopSoundsByName(ESOUND_TYPE.UI, "TeamLevelUp");
        }
    }

    private void FirstInit()
    {
        SubUiLevelup = GameObject.Find("d10_SubUIPopupCanvas").transform.FindChild("SubUIPlayerLevelUp").gameObject;
        WhiteOutEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler("FX_white_out", Vector3.zero, Vector3.one);
        // The effect is instantiated once from the ObjectMgr prefab and kept. Both effects start
        // hidden, and only EffectController shows the level-up one.
        LevelUpEffect = Instantiate(MonoSingleton<ObjectMgr>.instance.GetObject("UI_team_levelup"), Vector3.zero, Quaternion.identity) as GameObject;
        LevelUpEffect.SetActive(false);
        WhiteOutEffect.SetActive(false);

        // Radical.SetParent places the effect under a new empty "PlayerLevelUpEffect" object. The
        // offset and the 1.5 scale below are applied to that parent, not to the effect itself.
        Radical.SetParent(LevelUpEffect, new GameObject("PlayerLevelUpEffect"));
        LevelUpEffect.transform.parent.localPosition = new Vector3(-0.54f, -2.52f, 0.0f);
        LevelUpEffect.transform.parent.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        PlayerLevelText = SubUiLevelup.transform.FindChild("Text_Level").GetComponent<Text>();
        Title = SubUiLevelup.transform.FindChild("Text_Title").GetComponent<Text>();

        // Texts that do not depend on the level are set once here; only the level text is
        // refreshed on each open.
        SubUiLevelup.transform.localPosition = new Vector3(4.0f, 4.0f, 0.0f);
        Title.text = LocalizationMgr.GetMessage(11214);
        sp_txt_Info.text = LocalizationMgr.GetMessage(11212);
        sp_txt_BtnTitle.text = LocalizationMgr.GetMessage(11216);
    }

    /// <summary>
    /// Shows the effect at once, waits 1.3 seconds of scaled time, then shows the sub-UI. If the
    /// object is deactivated during the wait, Unity stops the coroutine and the sub-UI stays
    /// hidden.
    /// </summary>
    IEnumerator EffectController()
    {
        LevelUpEffect.SetActive(true);
        yield return new WaitForSeconds(1.3f);
        SubUiLevelup.SetActive(true);
    }

    /// <summary>
    /// Hides the slots beyond the reward count, then fills the first RewardList.Count slots. For
    /// example, two rewards hide slot 2 and fill slots 0 and 1, and zero rewards hide all three.
    /// The fill loop indexes the three-slot lists directly, so it needs at most three rewards.
    /// </summary>
    private void LevelUpReward()
    {
        List<PlayerLevelUpRewardInfo> RewardList = MonoSingleton<PlayerLevelUpInfoTableMgr>.instance.GetPlayerLevelUpRewardList(MonoSingleton<PlayerData>.instance.PlayerLevel);

        for (int i = RewardList.Count; i < m_RewardObject.Count; i++)
        {
            m_RewardObject[i].SetActive(false);
        }

        for (int i = 0; i < RewardList.Count; i++)
        {
            ItemInfo RewardItem = MonoSingleton<ItemTableMgr>.instance.GetItemData(RewardList[i].ItemId);

            //Set Active(true)
            m_RewardObject[i].SetActive(true);
            //Set Grade Info.
            StageLobby.instance.SetIcon_ItemIconColorSet_Handler(RewardItem.Grade, m_RewardFrame[i], m_RewardName[i]);
            //Set Name.
            m_RewardName[i].text = RewardItem.Name;
            //Set Icon.
            if (RewardItem.Icon != null)
            {
                m_RewardIcon[i].sprite = MonoSingleton<DataMgr>.instance.GetSprite(RewardItem.Icon);
            }
            // The count is message 10216 formatted with the reward's Number.
            m_RewaedCount[i].text = LocalizationMgr.GetMessage(10216, RewardList[i].Number);
        }
    }

    /// <summary>
    /// Returns true for every event without acting on it.
    /// </summary>
    bool IListener.HandleEvent(string eventName, object data)
    {
        return true;
    }
}

/*
 * Draws one quest row from the player's quest record and the quest table, and handles claiming its
 * reward. StageQuest feeds each row through SyncItemData with the record, the quest type and a
 * refresh callback. SetUI recomputes everything from those values. A claim calls CompleteQuest; on
 * success it logs the event, opens the reward popup and passes the stored type to the callback, so
 * the list is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// One quest row: description, progress toward the goal, the first reward, and a claim button that
/// is live once the goal is reached and the reward is not yet taken. Claiming completes the quest,
/// shows the rewards and has StageQuest rebuild the list through the callback it passed.
/// </summary>
public class ListItemQuest : RennoTro.ListItem
{
    public Text sp_txt_Description { get; set; }
    public Text sp_txt_Progress { get; set; }
    public Slider sp_sld_Progress { get; set; }
    public Image sp_img_RewardIcon { get; set; }
    public Text sp_txt_RewardCount { get; set; }
    public Button sp_btn_Reward { get; set; }
    public GameObject sp_obj_Complete { get; set; }

    PlayerData.UserQuest m_Quest;
    StageQuest.CallBack m_Refresh;
    /// <summary>
    /// All three fields come from SyncItemData; m_Type is only handed back to m_Refresh.
    /// </summary>
    PlayerData.QuestType m_Type;

    public override void OnListItemActivated()
    {
        SetUI();
    }

    public void SyncItemData(PlayerData.UserQuest quest, StageQuest.CallBack refresh, PlayerData.QuestType type, bool isNeedsInit)
    {
        m_Quest = quest;
        m_Refresh = refresh;
        m_Type = type;
        // A reused row was hidden by StageQuest before it was handed out again.
        if (isNeedsInit)
        {
            gameObject.SetActive(true);
        }
        SetUI();
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "sp_btn_Reward":
                // The claim is checked again against the table at tap time, not only through the
                // button state.
                QuestInfo info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(m_Quest.QuestId);
                if (info == null || !IsClaimable(info))
                {
                    return;
                }
                // Disabled before the request, so a double tap sends one claim. A failed reply
                // enables it again, and after a success the rebuild redraws the row.
                sp_btn_Reward.interactable = false;
                MonoSingleton<PlayerDataMgr>.instance.CompleteQuest(info.Type.ToString(), info.Id, (p, success) =>
                {
                    if (!success)
                    {
                        sp_btn_Reward.interactable = true;
                        return;
                    }
                    GAHelper.GALogEvent(GAHelper.GAEventCategory.Quest, "GetReward", info.Type.ToString(), info.Id);
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageQuestGetReward", UTIL.Hash("QuestInfo", info), (str) => { }, false);
                    if (m_Refresh != null)
                    {
                        m_Refresh(m_Type);
                    }
                });
                break;
        }
    }

    bool IsClaimable(QuestInfo info)
    {
        // IsTakeReward 0 means the reward is not yet taken. For example, a value of 7 against a
        // goal of 10 is not claimable, while 10 or 12 is.
        return m_Quest.IsTakeReward == 0 && m_Quest.Value >= info.Postcondition.Value;
    }

    void SetUI()
    {
        if (sp_txt_Description == null || m_Quest == null)
        {
            return;
        }
        QuestInfo info = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(m_Quest.QuestId);
        if (info == null)
        {
            return;
        }
        long goal = info.Postcondition.Value;
        // Progress is capped at the goal, so 12 of 10 shows 10/10 and a full slider.
        long value = m_Quest.Value < goal ? m_Quest.Value : goal;
        sp_txt_Description.text = info.Description;
        sp_txt_Progress.text = string.Format("{0}/{1}", value, goal);
        // A goal of 0 or less counts as complete, which also avoids dividing by zero.
        sp_sld_Progress.value = goal > 0 ? (float)value / goal : 1f;

        bool hasReward = info.ListQuestReward.Count > 0;
        sp_img_RewardIcon.gameObject.SetActive(hasReward);
        sp_txt_RewardCount.gameObject.SetActive(hasReward);
        if (hasReward)
        {
            QuestRewardInfo reward = info.ListQuestReward[0];
            // When IsGacha is 1 the icon comes from the draw table; any other value takes it from
            // the item table.
            string icon = reward.IsGacha == 1 ? MonoSingleton<GachaTableMgr>.instance.GetGachaInfo(reward.ItemId).Icon : MonoSingleton<ItemTableMgr>.instance.GetItemData(reward.ItemId).Icon;
            sp_img_RewardIcon.sprite = DataMgr.instance.GetSprite(icon);
            sp_txt_RewardCount.text = reward.Number.ToString();
        }

        // Once the reward is taken, the claim button is hidden and the complete mark is shown.
        sp_obj_Complete.SetActive(m_Quest.IsTakeReward != 0);
        sp_btn_Reward.gameObject.SetActive(m_Quest.IsTakeReward == 0);
        sp_btn_Reward.interactable = IsClaimable(info);
    }
}

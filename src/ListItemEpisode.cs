using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// One episode on the episode map: name, best distance, a lock, and the mark of the episode now
/// chosen. Choosing an open episode makes it the current one and closes the map, which reopens the
/// screen underneath (the run lobby or the lobby) with it. The reward button lists its drops.
/// </summary>
public class ListItemEpisode : RennoTro.ListItem
{
    public Text sp_txt_Name { get; set; }
    public Text sp_txt_BestDistance { get; set; }
    public GameObject sp_obj_Lock { get; set; }
    public GameObject sp_obj_Selected { get; set; }
    public Button sp_btn_Episode { get; set; }

    EpisodeInfo m_Info;

    public override void OnListItemActivated()
    {
        SetUI();
    }

    public void Set(EpisodeInfo info)
    {
        m_Info = info;
        gameObject.SetActive(true);
        SetUI();
    }

    public void Clear()
    {
        m_Info = null;
        gameObject.SetActive(false);
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);
        switch (go.name)
        {
            case "sp_btn_Episode":
                if (m_Info == null || IsLocked())
                {
                    return;
                }
                MonoSingleton<PlayerData>.instance.CurEpisodeID = m_Info.Id;
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                break;
            case "sp_btn_Reward":
                if (m_Info != null && StageEpisodeMapAdv.m_OpenRewardPopup != null)
                {
                    List<ItemInfo> items = new List<ItemInfo>();
                    foreach (int id in m_Info.DropItemList)
                    {
                        ItemInfo item = MonoSingleton<ItemTableMgr>.instance.GetItemData(id);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                    StageEpisodeMapAdv.m_OpenRewardPopup(items);
                }
                break;
        }
    }

    /// <summary>
    /// As the quest screen decides it: episode 1 is always open; a later one opens once the
    /// episode before it has all its achievement quests cleared or has reached every quest of its
    /// OpenCondition.
    /// </summary>
    bool IsLocked()
    {
        EpisodeInfo prev = MonoSingleton<EpisodeTableMgr>.instance.GetEpisodeInfo(m_Info.Id - 1);
        if (m_Info.Id == 1 || prev == null)
        {
            return false;
        }
        if (MonoSingleton<QuestTableMgr>.instance.GetQuestClearCountByEpisode(prev.Id) >= prev.AchievementMaxCount)
        {
            return false;
        }
        if (prev.OpenCondition.Length == 0)
        {
            return true;
        }
        foreach (int questId in prev.OpenCondition)
        {
            QuestInfo quest = MonoSingleton<QuestTableMgr>.instance.GetQuestInfo(questId);
            PlayerData.UserQuest userQuest = MonoSingleton<PlayerData>.instance.GetQuestData(questId);
            if (quest == null || userQuest == null || userQuest.Value < quest.Postcondition.Value)
            {
                return true;
            }
        }
        return false;
    }

    void SetUI()
    {
        if (sp_txt_Name == null || m_Info == null)
        {
            return;
        }
        sp_txt_Name.text = m_Info.Name;
        PlayerData.EpisodeBestScore best = MonoSingleton<PlayerData>.instance.GetMyEpisodeDistance(m_Info.Id);
        sp_txt_BestDistance.text = best != null ? best.LongestDistance.ToString() : "0";
        bool locked = IsLocked();
        sp_obj_Lock.SetActive(locked);
        sp_btn_Episode.interactable = !locked;
        sp_obj_Selected.SetActive(MonoSingleton<PlayerData>.instance.CurEpisodeID == m_Info.Id);
    }
}

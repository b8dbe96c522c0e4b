using UnityEngine;
using UnityEngine.UI;
using RennoTro;

/// <summary>
/// One row of the run lobby's total or friend ranking: rank, nickname, best score and the runner
/// used, with the player's own row marked. Total rows are read from the total rank list by index.
/// </summary>
public class ListItemRanking : RennoTro.ListItem
{
    public enum RankingType
    {
        Total,
        Friends,
    }

    public Image sp_img_BG { get; set; }
    public Text sp_txt_Rank { get; set; }
    public Text sp_txt_NickName { get; set; }
    public Text sp_txt_Score { get; set; }
    public Image sp_img_CharIcon { get; set; }
    public GameObject sp_obj_My { get; set; }

    PlayerData.UserFriend m_Info;

    public override void OnListItemActivated()
    {
        SetUI();
    }

    public void SetInfo(RankingType type, int index, PlayerData.UserFriend info)
    {
        if (info == null && type == RankingType.Total && MonoSingleton<PlayerData>.instance.GetTotalRankList().Count > index)
        {
            info = MonoSingleton<PlayerData>.instance.GetTotalRankList()[index];
        }
        m_Info = info;
        SetUI();
    }

    void SetUI()
    {
        if (sp_txt_Rank == null || m_Info == null)
        {
            return;
        }
        // Rank 0 is the player's own entry added before any score exists.
        sp_txt_Rank.text = m_Info.Rank > 0 ? m_Info.Rank.ToString() : "-";
        sp_txt_NickName.text = m_Info.NickName;
        sp_txt_Score.text = string.Format("{0:#,##0}", m_Info.BestScroe);
        ItemInfo character = MonoSingleton<ItemTableMgr>.instance.GetItemData(m_Info.ItemId);
        sp_img_CharIcon.gameObject.SetActive(character != null);
        if (character != null)
        {
            sp_img_CharIcon.sprite = DataMgr.instance.GetSprite(character.Icon);
        }
        sp_obj_My.SetActive(m_Info.UserId == MonoSingleton<PlayerData>.instance.m_UserId);
    }
}

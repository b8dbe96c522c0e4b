/*
 * Lists weekly ranking rewards, either for the total ranking or for friends. OnPopupOpened parses
 * the "Type" entry into RankingInfoType. Only when it names a valid member does it run
 * NomalScrollInit, which picks the matching ranking table and column titles and fills the reward
 * list. List items are reused across openings: new ones are added only when the list is shorter
 * than the data, and any extras are hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TangentFramework;
using UnityEngine.UI;
using System;
using RennoTro;

/// <summary>
/// 주간 랭킹 정보
/// </summary>
public class StagePopupWeeklyRankingInfo : Stage
{
    public enum RankingInfoType
    {
        Total,
        Friends
    }

    #region Private Member
    /// <summary>
    /// Starts as Total, the first member, until a valid "Type" entry is parsed.
    /// </summary>
    private RankingInfoType m_Type;

    private List<RankingInfo> rankinglist;

    /// <summary>
    /// 리스트 아이템 관리 변수
    /// </summary>
    private ListItemManager<ListItemWeeklyReward> m_RewardList = new ListItemManager<ListItemWeeklyReward>();

    #endregion

    #region SetProperty

    public GameObject sp_obj_WeeklyRewardHolder { get; set; }

    public Text sp_txt_Title { get; set; }

    public Text sp_txt_InfoTitle { get; set; }

    public Text sp_txt_Info { get; set; }

    public Text sp_txt_RankingNumberTitle { get; set; }

    public Text sp_txt_RankingRewardTitle { get; set; }

    #endregion

    public override void init()
    {
        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, System.Action<string> callback)
    {
       

        if (hash.ContainsKey("Type") == true)
        {
            // The name is checked before Enum.Parse, so an unknown name skips filling the list
            // rather than letting Parse throw.
            if (TangentFramework.Utils.IsEnumParseName(typeof(RankingInfoType), hash["Type"].ToString()))
            {

                m_Type = (RankingInfoType)System.Enum.Parse(typeof(RankingInfoType),
                    hash["Type"].ToString());

                NomalScrollInit();

              
            }
        }

        // 팝업 캔버스 소트 오더
        BuildUI.Instance.SetCanvasSortOder(gameObject.name, false);
    }

    protected override void setVariable()
    {
    }

    public override void OnBtnClickEvent(GameObject go)
    {
        base.OnBtnClickEvent(go);

        switch (go.name)
        {
            case "Button_Close":
                {
                    MonoSingleton<StageMgr>
                        .instance
                        .CloseCurPopup(true, true);

                    if (PopupCallback != null)
                    {
                        // Reports an empty string to the opener on close.
                        PopupCallback(string.Empty);
                    }
                }
                break;
        }
    }

    #region Private Method

    /// <summary>
    /// 로컬 번역
    /// </summary>
    /// 
    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10907);

        sp_txt_InfoTitle.text = LocalizationMgr.GetMessage(10913);

        sp_txt_Info.text = LocalizationMgr.GetMessage(10917);
    }

    private void NomalScrollInit()
    {
        // Any value other than Total, which here means Friends, uses the Friend ranking table and
        // its own column titles.
        if (m_Type == RankingInfoType.Total)
        {
            rankinglist =
                  MonoSingleton<RankingTableMgr>.instance.GetRankingInfoByType(RankingTableMgr.RankingType.Total);


            sp_txt_RankingNumberTitle.text = LocalizationMgr.GetMessage(10932);

            sp_txt_RankingRewardTitle.text = LocalizationMgr.GetMessage(10933);
        }
        else
        {
            rankinglist =
                  MonoSingleton<RankingTableMgr>.instance.GetRankingInfoByType(RankingTableMgr.RankingType.Friend);

            sp_txt_RankingNumberTitle.text = LocalizationMgr.GetMessage(10935);

            sp_txt_RankingRewardTitle.text = LocalizationMgr.GetMessage(10936);
        }

        // Grows the pool on demand. Example: 5 rankings and 3 existing items add 2 items, then all
        // 5 are set and shown.
        for (int i = 0; i < rankinglist.Count; i++)
        {
            if (m_RewardList.GetList().Count <= i)
            {
                m_RewardList.Add(sp_obj_WeeklyRewardHolder, "ListItemWeeklyReward");
            }

           
            m_RewardList.GetList()[i].Set(rankinglist[i]);

            m_RewardList.GetList()[i].gameObject.SetActive(true);
        }


        // Hides leftovers from a longer earlier list. Example: 3 rankings after a previous 5 hide
        // items 3 and 4.
        for (int i = rankinglist.Count; i < m_RewardList.GetList().Count; i++)
        {
            m_RewardList.GetList()[i].gameObject.SetActive(false);
        }
    }
    #endregion
}

/*
 * Claims a weekly ranking reward of either the total or the friend type. On open it parses m_Type,
 * asks the server for the player's ranks and stores them in mytotalrank and myfriendsrank.
 * RewardInIt then picks the matching row from the ranking reward table, and RewardUISet shows up
 * to two reward icons with counts. The claim button sends the rank for m_Type to the server,
 * copies the returned reward flag into PlayerData and shows a confirmation that closes the popup.
 * If no row matches the rank, the popup closes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using System;

public class StagePopupRankingReward : Stage {

    /// <summary>
    /// Chooses which rank string is claimed and which table rows apply, and keeps its previous
    /// value when "Type" is absent or invalid.
    /// </summary>
    StagePopupWeeklyRankingInfo.RankingInfoType m_Type;
    
    #region UI
    public Text sp_txt_Title { get; set; }
    #endregion

    /// <summary>
    /// Rank strings as returned by GetMyRanking; the total rank may carry a "%" suffix, which
    /// RewardInIt handles.
    /// </summary>
    string mytotalrank;
    string myfriendsrank;

    public override void init()
    {
        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        if (hash.ContainsKey("Type") && TangentFramework.Utils.IsEnumParseName(typeof(StagePopupWeeklyRankingInfo.RankingInfoType), hash["Type"].ToString()))
        {
            m_Type = (StagePopupWeeklyRankingInfo.RankingInfoType)Enum.Parse(typeof(StagePopupWeeklyRankingInfo.RankingInfoType), hash["Type"].ToString());

            // 내 최종 랭킹 수정하기
            MonoSingleton<PlayerDataMgr>.instance.GetMyRanking(MonoSingleton<PlayerData>.instance.CurEpisodeID, 1, MonoSingleton<PlayerData>.instance.ConvertFriendIdToString(MonoSingleton<PlayerData>.instance.GetGameFriendList()), delegate (TangentFramework.HttpNetwork.Packet p, bool success) {
                // Only a successful response fills the rank fields and the reward UI and raises
                // the canvas order; a failed one leaves them as they were.
                if (success)
                {
                    CustomNetwork.MyRankData myRankData = p as CustomNetwork.MyRankData;
                    mytotalrank = myRankData.rank;
                    myfriendsrank = myRankData.friendrank;

                    RewardInIt(m_Type);
                    BuildUI.Instance.SetCanvasSortOder(name);
                }
            });
        }        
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
                MonoSingleton<StageMgr>.instance.CloseCurPopup();
                if (PopupCallback != null)
                {
                    PopupCallback(string.Empty);
                }
                break;
            case "Button_CollectReward":
                string rank;
                // The initial value is always replaced: Total sends "all" with the total rank, and
                // any other type sends "friend" with the friend rank.
                string RankingType = "all/friend";
                if (m_Type == StagePopupWeeklyRankingInfo.RankingInfoType.Total)
                {
                    RankingType = "all";
                    rank = mytotalrank;
                }
                else
                {
                    RankingType = "friend";
                    rank = myfriendsrank;
                }

                // The rank goes out as the stored string, including any "%" suffix.
                MonoSingleton<PlayerDataMgr>.instance.RankingReward(rank, MonoSingleton<PlayerData>.instance.CurEpisodeID, RankingType, delegate (TangentFramework.HttpNetwork.Packet p, bool success) {
                    if (success)
                    {
                        CustomNetwork.RankRweard RewardResult = p as CustomNetwork.RankRweard;
                        
                        // The returned rankreward value is written to the flag of the claimed
                        // type, and the friend flag is the one StagePopupFriendsWeeklyReward
                        // compares with "N".
                        if (m_Type == StagePopupWeeklyRankingInfo.RankingInfoType.Total)
                        {
                            MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward = RewardResult.rankreward;
                        }
                        else
                        {
                            MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward = RewardResult.rankreward;
                        }

                        MonoSingleton<StageMgr>.instance.OpenPopup("StageRankingBasicPopUp", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(50028)), delegate (string str) {
                            // Dismissing the confirmation runs a further CloseCurPopup.
                            MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                        }, false);
                    }
                });

                break;
        }
    }

    void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10925);
        // These two labels are declared further down the class, next to the reward slots.
        sp_txt_RankingRewardTitle.text = LocalizationMgr.GetMessage(10926);
        sp_txt_CollectRewardTitle.text = LocalizationMgr.GetMessage(10914);
    }

    void RewardInIt(StagePopupWeeklyRankingInfo.RankingInfoType type)
    {
        switch (type)
        {
            case StagePopupWeeklyRankingInfo.RankingInfoType.Friends:
                // int.Parse throws if the friend rank string is not a plain integer.
                int MyfriendsRank = int.Parse(myfriendsrank);

                int Count = 0;
                foreach (var friendrank in MonoSingleton<PlayerData>.instance.GetFriendRankList())
                {
                    if (MyfriendsRank > friendrank.Rank)
                    {
                        Count++;
                    }
                }
                if (Count == 0)
                {
                    Count = 1;
                }

                // Looks for the friend-table row whose MinValue to MaxValue range contains the
                // rank, inclusive at both ends; for example, rank 4 matches a 4 to 10 row. If no
                // row matches, an error is logged and the popup closes before any reward is shown.
                if(MonoSingleton<RankingTableMgr>.instance.GetRankingInfoByType(RankingTableMgr.RankingType.Friend).Find(item => item.MinValue <= MyfriendsRank && item.MaxValue >= MyfriendsRank) == null)
                {
                    CLog.LogError("StagePopUpRankingReward - RankingRewardInfo == NULL");
                    MonoSingleton<StageMgr>.instance.CloseCurPopup();
                    return;
                }
                
                List<RankingRewawrdInfo> list = MonoSingleton<RankingTableMgr>.instance.GetRankingInfoByType(RankingTableMgr.RankingType.Friend).Find(item => item.MinValue <= MyfriendsRank && item.MaxValue >= MyfriendsRank).ListRankingReward;
                RewardUISet(list);

                break;
            case StagePopupWeeklyRankingInfo.RankingInfoType.Total:
                #region
                // Total ranks come in two forms: "15%" is stripped to 15 and matched against
                // Relative rows, while "120" stays 120 and is matched against Absolute rows.
                // Nopercent is true for the "%" form.
                string checkranknumber = string.Empty;
                bool Nopercent = false;
                if(mytotalrank.Contains("%"))
                {
                    checkranknumber = mytotalrank;
                    checkranknumber = checkranknumber.Replace("%", string.Empty);

                    Nopercent = true;
                }
                else
                {
                    checkranknumber = mytotalrank;
                }

                int Rank = int.Parse(checkranknumber);

                List<RankingRewawrdInfo> totallist;
                if (Nopercent)
                {
                    // Uses the same inclusive range lookup as the friend case, restricted to
                    // Relative rows; if nothing matches, the popup closes.
                    List<RankingInfo> rankingInfos = MonoSingleton<RankingTableMgr>.instance.GetRankingInfoByType(RankingTableMgr.RankingType.Total).FindAll(item => item.RankMethod == RankingTableMgr.RankMethod.Relative);
                    if (rankingInfos.Find(items => items.MinValue <= Rank && items.MaxValue >= Rank) == null)
                    {
                        CLog.Log("StagePopUpRankingReward - RankingRewardInfo == NULL");
                        MonoSingleton<StageMgr>.instance.CloseCurPopup();
                        return;
                    }
                    totallist = rankingInfos.Find(items => items.MinValue <= Rank && items.MaxValue >= Rank).ListRankingReward;
                    
                }
                else
                {
                    // Uses the same inclusive range rule, restricted to Absolute rows.
                    List<RankingInfo> rankingInfos = MonoSingleton<RankingTableMgr>.instance.GetRankingInfoByType(RankingTableMgr.RankingType.Total).FindAll(item => item.RankMethod == RankingTableMgr.RankMethod.Absolute);
                    if (rankingInfos.Find(items => items.MinValue <= Rank && items.MaxValue >= Rank) == null)
                    {
                        CLog.Log("StagePopUpRankingReward - RankingRewardInfo == NULL");
                        MonoSingleton<StageMgr>.instance.CloseCurPopup();
                        return;
                    }
                    totallist = rankingInfos.Find(items => items.MinValue <= Rank && items.MaxValue >= Rank).ListRankingReward;
                    
                }

                RewardUISet(totallist);
                #endregion
                break;
        }
    }

    /// <summary>
    /// Two fixed reward slots, filled by RewardUISet.
    /// </summary>
    public Image sp_img_RewardIcon1 { get; set; }
    public Text sp_txt_RewardCount1 { get; set; }
    public Image sp_img_RewardIcon2 { get; set; }
    public Text sp_txt_RewardCount2 { get; set; }

    public Text sp_txt_RankingRewardTitle { get; set; }
    public Text sp_txt_CollectRewardTitle { get; set; }

    /// <summary>
    /// Entry 0 fills slot 1 and every later entry writes slot 2, so with three entries the third
    /// overwrites the second. A null or empty list leaves both slots as they were.
    /// </summary>
    void RewardUISet(List<RankingRewawrdInfo> info)
    {
        if (info != null)
        {
            for (int i = 0; i < info.Count; i++)
            {
                if (i == 0)
                {
                    sp_img_RewardIcon1.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info[i].ItemId).Icon);
                    sp_txt_RewardCount1.text = string.Format("{0:#,##0}", info[i].Number);
                }                    
                else
                {
                    sp_img_RewardIcon2.sprite = MonoSingleton<DataMgr>.instance.GetSprite(MonoSingleton<ItemTableMgr>.instance.GetItemData(info[i].ItemId).Icon);
                    sp_txt_RewardCount2.text = string.Format("{0:#,##0}", info[i].Number);
                }
            }
        }
    }
}

/*
 * Shows the player's weekly ranking reward summary (total score, reward count and rank) and
 * buttons that lead to other popups. OnPopupOpened reads the optional "Type" ranking kind, then
 * Init fills the values from PlayerData; labels are set once in init. The Type is forwarded to the
 * ranking info and ranking reward popups, so they see the same kind. The reward button opens the
 * reward popup only when PlayerData's m_AbleWeeklyTotalRankReward is "N", the same test that shows
 * the exclamation mark; otherwise it shows a one-button message.
 */
using UnityEngine;
using System.Collections;
using RennoTro;
using System;
using TangentFramework;
using UnityEngine.UI;

/// <summary>
/// 주간랭킹 보상 정보 팝업
/// </summary>
public class StagePopupWeeklyReward : Stage {

    /// <summary>
    /// Starts as Total. It keeps its earlier value when "Type" is missing or not a valid member
    /// name.
    /// </summary>
    private StagePopupWeeklyRankingInfo.RankingInfoType m_Type;

    #region SetProperty

    public Text sp_txt_Title { get; set; }

    public Text sp_txt_TitleRewardTitle { get; set; }

    public Text sp_txt_MedalStoreTitle { get; set; }

    public Text sp_txt_MedalTitle { get; set; }

    public Text sp_txt_RankingRewardCount { get; set; }

    public Text sp_txt_WTRTitle { get; set; }

    public Text sp_txt_WTRCount { get; set; }

    public Text sp_txt_WRTitle { get; set; }

    public Text sp_txt_WRCount { get; set; }

    public Text sp_txt_RankinginfoTitle { get; set; }

    public Text sp_txt_CollectTitle { get; set; }

    public GameObject sp_obj_ExclamMark { get; set; }

    #endregion

    public override void init()
    {
        LocalInit();
    }

    public override void OnPopupOpened(Hashtable hash, Action<string> callback)
    {
        if (hash.ContainsKey("Type") == true)
        {
            // Unknown names are ignored rather than parsed, yet Init below still runs, so the
            // values are filled either way.
            if (TangentFramework.Utils.IsEnumParseName(typeof(StagePopupWeeklyRankingInfo.RankingInfoType), hash["Type"].ToString()))
            {
                m_Type = (StagePopupWeeklyRankingInfo.RankingInfoType)System.Enum.Parse(typeof(StagePopupWeeklyRankingInfo.RankingInfoType),
                    hash["Type"].ToString());
            }
        }

        // Runs on every opening, so the score, rank and mark reflect PlayerData at that moment.
        Init();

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
                        .CloseCurPopup(true, false);

                    if (PopupCallback != null)
                    {
                        PopupCallback(string.Empty);
                    }
                }
                break;

            case "Button_RankingInfo":
                {
                    // m_Type is passed as the enum value itself. StagePopupWeeklyRankingInfo calls
                    // ToString on it and parses the name back, so Friends travels as "Friends" and
                    // arrives as Friends.
                    MonoSingleton<StageMgr>
                     .instance
                     .OpenPopup("StagePopupWeeklyRankingInfo",
                     Hash("Type", m_Type),
                     str =>
                     {
                         
                     });
                }
                break;

            case "Button_CollectReward":
                {
                    // Same condition as the exclamation mark in Init. With "N" the reward popup
                    // opens; any other value shows message 10924 in a one-button popup.
                    if (MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward == "N")
                    {
                        MonoSingleton<StageMgr>
                               .instance
                               .OpenPopup("StagePopupRankingReward",
                                    UTIL.Hash("Type", m_Type),
                                    str =>
                                    {
                                      
                                    });
                    }
                    else
                    {
                        string message = LocalizationMgr.GetMessage(10924);

                        MonoSingleton<StageMgr>
                      .instance
                     .OpenPopup("StageRankingBasicPopUp",
                         UTIL.Hash("Type", "OneBtn",
                         "Text", message
                         ),
                         str =>
                         {
                           
                         });
                    }
                }
                break;

            case "Button_MedalStore":
                {
                    // CloseAllPopup runs before StageShop opens with type "Medal", so the shop
                    // opens after the other popups are dismissed rather than being dismissed with
                    // them.
                    MonoSingleton<StageMgr>
                    .instance
                    .CloseAllPopup(true);

                    MonoSingleton<StageMgr>
                    .instance
                    .OpenPopup("StageShop",
                    UTIL.Hash("Type", "Medal"),
                    str =>
                    {
                       
                    });
                }
                break;
        }
    }
    #region Private Method

    private void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10907);

        sp_txt_TitleRewardTitle.text = LocalizationMgr.GetMessage(10901);

        sp_txt_MedalStoreTitle.text = LocalizationMgr.GetMessage(10908);

        sp_txt_MedalTitle.text = LocalizationMgr.GetMessage(10909);

        sp_txt_WTRTitle.text = LocalizationMgr.GetMessage(10910);

        sp_txt_WRTitle.text = LocalizationMgr.GetMessage(10911);

        sp_txt_RankinginfoTitle.text = LocalizationMgr.GetMessage(10913);

        sp_txt_CollectTitle.text = LocalizationMgr.GetMessage(10914);
    }


    private void Init()
    {
        // "{0:#,##0}" groups digits. For example, a score of 1234567 shows as "1,234,567", with
        // the separator taken from the current culture.
        sp_txt_WTRCount.text =
                    string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.m_MyTotalRankScore);

        sp_txt_RankingRewardCount.text =
       string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.rankingReward);

        sp_obj_ExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyTotalRankReward == "N");

        // A score of 0 or below shows message 10915 in place of a rank.
        if (MonoSingleton<PlayerData>.instance.m_MyTotalRankScore <= 0)
        {
            sp_txt_WRCount.text =
                    LocalizationMgr.GetMessage(10915);
        }
        else
        {
            // The rank is text. If it contains "%", such as "12%", it goes straight into message
            // 10912; a plain value such as "35" is first wrapped in message 10916 and that result
            // goes into 10912.
            if (MonoSingleton<PlayerData>.instance.m_MyTotalRank.Contains("%"))
            {
                sp_txt_WRCount.text =
               LocalizationMgr.GetMessage(10912 , new object[] { string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.m_MyTotalRank) });
            }
            else
            {
                sp_txt_WRCount.text =
                LocalizationMgr.GetMessage(10912, new object[] { LocalizationMgr.GetMessage(10916, new object[] { string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.m_MyTotalRank) }) });
            }
        }
    }
    #endregion


}

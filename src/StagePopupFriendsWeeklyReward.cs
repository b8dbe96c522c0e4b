/*
 * Shows the weekly friend-ranking reward summary: the medal count, the player's standing among
 * friends, and buttons to open ranking info, claim the reward or go to the medal shop.
 * OnPopupOpened parses the ranking type from "Type" into m_Type, which is passed on to the
 * ranking-info and claim popups, and Init reads PlayerData to fill the counts. One condition, the
 * flag equal to "N" with a non-empty friend list, both shows the exclamation mark and decides
 * whether the claim button opens the reward popup or a one-button notice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RennoTro;
using System;

public class StagePopupFriendsWeeklyReward : Stage {

    /// <summary>
    /// Keeps its previous value when "Type" is missing or is not a valid enum name, because the
    /// parse is skipped then.
    /// </summary>
    StagePopupWeeklyRankingInfo.RankingInfoType m_Type;
    bool RewardOn;

    #region UI
    public Text sp_txt_Title { get; set; }
    public Text sp_txt_TitleRewardTitle { get; set; }
    public Text sp_txt_MedalStoreTitle { get; set; }
    public Text sp_txt_MedalTitle { get; set; }
    public Text sp_txt_MedalCount { get; set; }
    public Text sp_txt_WTRTitle { get; set; }
    public Text sp_txt_WTRCount { get; set; }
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
        // IsEnumParseName guards Enum.Parse, which throws on a name the enum does not define.
        if (hash.ContainsKey("Type") && TangentFramework.Utils.IsEnumParseName(typeof(StagePopupWeeklyRankingInfo.RankingInfoType), hash["Type"].ToString()))
        {
            m_Type = (StagePopupWeeklyRankingInfo.RankingInfoType)Enum.Parse(typeof(StagePopupWeeklyRankingInfo.RankingInfoType), hash["Type"].ToString());
        }
                
        Init();
        BuildUI.Instance.SetCanvasSortOder(name);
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
                // Closing reports an empty string to the opener.
                MonoSingleton<StageMgr>.instance.CloseCurPopup(true, false);
                if (PopupCallback != null)
                {
                    PopupCallback(string.Empty);
                }
                break;
            case "Button_RankingInfo":
                MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupWeeklyRankingInfo", Hash("Type", m_Type), delegate (string str) {                    
                });
                break;
            case "Button_CollectReward":
                if(MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward == "N" && MonoSingleton<PlayerData>.instance.GetFriendRankList().Count > 0)
                {
                    // StagePopupRankingReward receives m_Type and claims the reward matching that
                    // type.
                    MonoSingleton<StageMgr>.instance.OpenPopup("StagePopupRankingReward", UTIL.Hash("Type", m_Type), delegate (string str) {                        
                    }, false);
                }
                else
                {
                    MonoSingleton<StageMgr>.instance.OpenPopup("StageRankingBasicPopUp", UTIL.Hash("Type", "OneBtn", "Text", LocalizationMgr.GetMessage(10924)), delegate (string str) {                        
                    }, false);
                }
                break;
            case "Button_MedalStore":
                // Shop
                MonoSingleton<StageMgr>.instance.CloseAllPopup();
                // All popups are closed first, so this popup is gone by the time the medal shop
                // opens.
                MonoSingleton<StageMgr>.instance.OpenPopup("StageShop", Hash("Type", "Medal"), delegate (string str) {                    
                });
                break;
        }
    }

    void LocalInit()
    {
        sp_txt_Title.text = LocalizationMgr.GetMessage(10907);
        sp_txt_TitleRewardTitle.text = LocalizationMgr.GetMessage(10901);
        sp_txt_MedalStoreTitle.text = LocalizationMgr.GetMessage(10908);
        sp_txt_MedalTitle.text = LocalizationMgr.GetMessage(10909);
        sp_txt_WTRTitle.text = LocalizationMgr.GetMessage(10922);
        sp_txt_RankinginfoTitle.text = LocalizationMgr.GetMessage(10913);
        sp_txt_CollectTitle.text = LocalizationMgr.GetMessage(10914);
    }

    void Init()
    {
        // 받을수 있는 보상 메달 수 
        sp_txt_MedalCount.text = string.Format("{0:#,##0}", MonoSingleton<PlayerData>.instance.rankingReward);

        // 보상 받을 수 없는 상태면 느낌표 UI 끄기
        sp_obj_ExclamMark.SetActive(MonoSingleton<PlayerData>.instance.m_AbleWeeklyFriendRankReward == "N" && MonoSingleton<PlayerData>.instance.GetFriendRankList().Count > 0);
        
        // 나의 주간 친구 등수 
        PlayerData.UserFriend MyRankInfo = MonoSingleton<PlayerData>.instance.GetFriendRankList().Find(item => item.UserId == MonoSingleton<PlayerData>.instance.m_UserId);
        // If the player has no entry of their own in the friend list, or its BestScroe is 0, the
        // fallback message is shown instead of a number.
        if(MyRankInfo != null && MyRankInfo.BestScroe != 0)
        {
            // Counts the list entries whose Rank is greater than the player's own; for example,
            // with ranks 1 to 5 and the player at 2, three entries count and the text shows 3. The
            // player's own entry is never counted because its Rank is equal.
            int Count = 0;
            foreach (var item in MonoSingleton<PlayerData>.instance.GetFriendRankList())
            {
                if(MyRankInfo.Rank < item.Rank)
                    Count++;
            }
            
            sp_txt_WTRCount.text = Count.ToString();
        }
        else
        {
            sp_txt_WTRCount.text = LocalizationMgr.GetMessage(10915);
        }
    }
}

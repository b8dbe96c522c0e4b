/*
 * Shows the end-of-game result popup. Once friend ranking data is available, it reads the finished
 * game's score and level bonus and fills the XP, coin, mystery-box and rank-up texts. It then
 * counts three score texts up from zero over successive loop() frames. init wires the text lists
 * and localized labels. Both OnStageActivated and OnPopupOpened lead through OpenPopupStageResult
 * and SetOpenUI into InfoInit, which clears IsLoop so loop() starts the count-up. ClosePopup,
 * shared by ClearUI, SetOpenUI and loop(), stops the best-score effect from appearing after the OK
 * button or OnDisable has cleared the popup.
 */
using System.Collections.Generic;

public class StageResult : RennoTro.Stage
{
    private int rewardcount;
    /// <summary>
    /// Seconds spent counting the current text. Once it passes scoreTimal, the text jumps to its
    /// final value.
    /// </summary>
    private float scoreNowTimal;
    private long Score;
    /// <summary>
    /// Level bonus copied from the ongoing game in InfoInit; it is the target for index 1.
    /// </summary>
    private long Levelbouse;
    private UnityEngine.GameObject m_ScoreEffect;
    /// <summary>
    /// Set true by ClearUI and false by SetOpenUI. loop() checks it so the best-score effect is not
    /// shown once the popup has been cleared.
    /// </summary>
    private bool ClosePopup;
    /// <summary>
    /// Value currently shown while a text counts up; reset to 0 when that text finishes.
    /// </summary>
    private long timerscore;
    /// <summary>
    /// Which entry of ScoreTimerAnim is counting: 0 is the score digit, 1 the level bonus digit, 2
    /// the total (sp_txt_Score1).
    /// </summary>
    private int index;
    /// <summary>
    /// True while the score-increase sound has been started for the current count-up.
    /// </summary>
    private bool soundplay;
    /// <summary>
    /// Time gathered since the last step; a step is taken once it reaches ScoreSpeed.
    /// </summary>
    private float ScoreNowTime;
    /// <summary>
    /// Original resizeTextMaxSize of sp_txt_Score2, captured in init and restored in OnDisable.
    /// </summary>
    private int BasicSize;
    /// <summary>
    /// Position handed to the lobby's displayed-character parent in InfoInit.
    /// </summary>
    private UnityEngine.Vector3 ResultPos = new UnityEngine.Vector3(-2.3f, 3.12f, 4.41f);
    private List<UnityEngine.GameObject> m_ResultReward = new List<UnityEngine.GameObject>();
    private List<UnityEngine.UI.Text> m_ResultBoxCount = new List<UnityEngine.UI.Text>();
    /// <summary>
    /// Upper limit in seconds for counting one text.
    /// </summary>
    private float scoreTimal = 1f;
    private List<UnityEngine.UI.Text> ScoreTimerAnim = new List<UnityEngine.UI.Text>();
    /// <summary>
    /// Used both as the seconds between steps and as the fraction of the target added per step; a
    /// target of 50,000 gets steps of 500.
    /// </summary>
    private float ScoreSpeed = 0.01f;
    /// <summary>
    /// True means the count-up is idle. It starts true so loop() does nothing until InfoInit clears
    /// it.
    /// </summary>
    private bool IsLoop = true;
    public UnityEngine.UI.Text sp_txt_Title
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_NewRecordBG
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_Grade
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_GradeTitle
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_ScoreTitle
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_Score
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_ScoreDigit
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_LevelBonus
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_LevelBonusDigit
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_BonusIcon
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_BonusPersent
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_Score1
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_Score2
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_CoinBonusBg
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_CoinBonusDigit
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_CoinTitle
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_Coincount
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_XPBonusBg
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_XPBonusDigit
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_XPTitle
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_XPcount
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_OKBtnTitle
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_ResultReward1
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_ResultReward2
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_ResultReward3
    {
        get;
        set;
    }
    public UnityEngine.GameObject sp_obj_ResultReward4
    {
        get;
        set;
    }
    public UnityEngine.UI.Image sp_img_Icon1
    {
        get;
        set;
    }
    public UnityEngine.UI.Image sp_img_Icon2
    {
        get;
        set;
    }
    public UnityEngine.UI.Image sp_img_Icon3
    {
        get;
        set;
    }
    public UnityEngine.UI.Image sp_img_Icon4
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_ItemName1
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_ItemName2
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_ItemName3
    {
        get;
        set;
    }
    public UnityEngine.UI.Text sp_txt_ItemName4
    {
        get;
        set;
    }
    /// <summary>
    /// ScoreTimerAnim is filled in index order before anything else. BasicSize is read before any
    /// resize. ClearUI then hides the effect object just created and sets ClosePopup, and LocalInit
    /// fills the reward lists and labels.
    /// </summary>
    public override void init()
    {
        this.ScoreTimerAnim.Add(this.sp_txt_ScoreDigit);
        this.ScoreTimerAnim.Add(this.sp_txt_LevelBonusDigit);
        this.ScoreTimerAnim.Add(this.sp_txt_Score1);
        // The effect object comes from the lobby by a string-config key, at a fixed position and
        // scale. It is kept for the popup's lifetime and only toggled with SetActive.
        this.m_ScoreEffect = StageLobby.instance.GetEffect_NeedToCommonEffect_Handler(RennoTro.MonoSingleton<StringConfigTableMgr>.instance.GetStringConfigData("ScoreBestEffect"), new UnityEngine.Vector3(-1.66f, -4.6f, 0f), new UnityEngine.Vector3(2f, 2f, 2f));
        this.BasicSize = this.sp_txt_Score2.resizeTextMaxSize;
        this.ClearUI();
        this.LocalInit();
    }
    public override void OnStageActivated()
    {
        // Same path as OnPopupOpened, so activation and popup opening both refill the result.
        this.OpenPopupStageResult();
    }
    public override void OnPopupOpened(System.Collections.Hashtable hash, System.Action<string> callback)
    {
        // The hashtable and callback are not used here.
        this.OpenPopupStageResult();
    }
    private void OpenPopupStageResult()
    {
        // With no friend ranking loaded, the ranking for the current episode is requested first.
        // SetOpenUI runs only if that request succeeds; otherwise the popup is not filled and no
        // count-up starts.
        if (RennoTro.MonoSingleton<PlayerData>.instance.GetFriendRankList().Count <= 0)
        {
            RennoTro.MonoSingleton<PlayerDataMgr>.instance.GetRankingList(RennoTro.MonoSingleton<PlayerData>.instance.CurEpisodeID, delegate(TangentFramework.HttpNetwork.Packet p, bool success)
            {
                if (success)
                {
                    this.SetOpenUI();
                }
            });
        }
        else
        {
            this.SetOpenUI();
        }
    }
    private void SetOpenUI()
    {
        // Allows the best-score effect again and restarts the count-up at the first text.
        this.ClosePopup = false;
        this.index = 0;
        this.InfoInit();
        long score = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetScore();
        long levelBonus = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetLevelBonus();
        // Score plus level bonus is checked against the stored episode best to record the
        // best-score quest behaviour. loop() uses a different test: score alone against
        // m_MyTotalRankScore.
        if (score + levelBonus > RennoTro.MonoSingleton<PlayerData>.instance.GetMyEpisode_BestScore(RennoTro.MonoSingleton<PlayerData>.instance.CurEpisodeID))
        {
            RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.AddUserBehavior(QuestTableMgr.PostconditionType.UpBestScore, 1L, 0);
        }
        RennoTro.BuildUI.Instance.SetCanvasSortOder(base.gameObject.name, false);
        InGameLightManager.LightReset();
    }
    protected override void setVariable()
    {
    }
    public override void OnBtnClickEvent(UnityEngine.GameObject go)
    {
        base.OnBtnClickEvent(go);
        string name = go.name;
        if (name != null)
        {
            // Only the OK button is handled. ClearUI runs before the result is sent, so the effect
            // and sound stop and ClosePopup is set.
            if (name == "Button_OK")
            {
                this.ClearUI();
                RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.SendGameResultToServer(false);
            }
        }
    }
    public override void loop()
    {
        base.loop();
        // A Score of 0 never animates: the texts keep the "0" set by InfoInit and IsLoop stays
        // false.
        if (!this.IsLoop && this.Score != 0L)
        {
            // Target per index: Score, then Levelbouse, then their sum. With Score 12,000 and
            // bonus 3,000 the targets are 12,000, 3,000 and 15,000.
            long num = 0L;
            if (this.index == 1)
            {
                num = this.Levelbouse;
            }
            else if (this.index == 2)
            {
                num = this.Levelbouse + this.Score;
            }
            else
            {
                num = this.Score;
            }
            if (!this.soundplay)
            {
                this.soundplay = true;
                RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.UI, "ResultScoreIncrease");
            }
            // The count-up continues only while within scoreTimal and below the target. A target
            // of 0 goes straight to the finishing branch.
            if (this.scoreNowTimal <= this.scoreTimal && num > this.timerscore)
            {
                this.scoreNowTimal += UnityEngine.Time.unscaledDeltaTime;
                if (this.ScoreNowTime < this.ScoreSpeed)
                {
                    this.ScoreNowTime += UnityEngine.Time.unscaledDeltaTime;
                }
                else
                {
                    this.ScoreNowTime = 0f;
                    // A step is added only if it stays below the target. For target 15,000 and
                    // step 150, the value stops at 14,850 until time runs out, then the else
                    // branch writes 15,000. Targets under 100 give a step of 0, so they show 0
                    // until the timeout.
                    if (num > this.timerscore + (long)((float)num * this.ScoreSpeed))
                    {
                        this.timerscore += (long)((float)num * this.ScoreSpeed);
                    }
                }
                this.ScoreTimerAnim[this.index].text = string.Format("{0:#,##0}", this.timerscore);
                // sp_txt_Score2 mirrors the total text.
                if (this.ScoreTimerAnim[this.index] == this.sp_txt_Score1)
                {
                    this.sp_txt_Score2.text = string.Format("{0:#,##0}", this.timerscore);
                }
            }
            else
            {
                // Finishing a text writes the exact target, resets the timer and shown value, and
                // moves to the next index.
                this.scoreNowTimal = 0f;
                this.timerscore = 0L;
                this.ScoreTimerAnim[this.index].text = string.Format("{0:#,##0}", num);
                if (this.ScoreTimerAnim[this.index] == this.sp_txt_Score1)
                {
                    this.sp_txt_Score2.text = string.Format("{0:#,##0}", num);
                }
                this.index++;
                // Index 2 is reached right after the level bonus finished. The sound is re-armed
                // for the total only when that bonus was above zero.
                if (this.index == 2 && num > 0L)
                {
                    this.soundplay = false;
                }
                // After all three texts the count-up stops and the looping sound is cut.
                if (this.index >= this.ScoreTimerAnim.Count)
                {
                    this.index = 0;
                    this.IsLoop = true;
                    this.soundplay = false;
                    RennoTro.SoundMgr.StopSoundsByName(RennoTro.ESOUND_TYPE.UI, "ResultScoreIncrease");
                    long bestScroe = (RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank() != null) ? RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank().BestScroe : 0L;
                    // Best-score sound plays when the game score alone beats m_MyTotalRankScore.
                    // The effect is shown only if ClosePopup is still false.
                    if (RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetScore() > RennoTro.MonoSingleton<PlayerData>.instance.m_MyTotalRankScore)
                    {
                        RennoTro.SoundMgr.PlaySound2D(RennoTro.ESOUND_TYPE.UI, "BestScore");
                        if (!this.ClosePopup)
                        {
                            this.m_ScoreEffect.SetActive(true);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Grows both score texts' max size one step at a time until sp_txt_Score2 reaches double its
    /// size, waits 0.1 s, then shrinks back. Each size change completes within a single frame. The
    /// effect is shown only if this popup is still the current one.
    /// </summary>
    private System.Collections.IEnumerator ScoreEffect()
    {
        int size = this.sp_txt_Score2.resizeTextMaxSize * 2;
        while (size > this.sp_txt_Score2.resizeTextMaxSize)
        {
            this.sp_txt_Score2.resizeTextMaxSize = this.sp_txt_Score1.resizeTextMaxSize = this.sp_txt_Score1.resizeTextMaxSize + 1;
        }
        yield return new UnityEngine.WaitForSeconds(0.1f);
        int size2 = this.sp_txt_Score2.resizeTextMaxSize / 2;
        while (size2 < this.sp_txt_Score2.resizeTextMaxSize)
        {
            this.sp_txt_Score2.resizeTextMaxSize = this.sp_txt_Score1.resizeTextMaxSize = this.sp_txt_Score1.resizeTextMaxSize - 1;
        }
        if (RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurPopupName == base.gameObject.name)
        {
            this.m_ScoreEffect.SetActive(true);
        }
        yield break;
    }
    public void InfoInit()
    {
        // Cancels any pending BGM change, then switches to the lobby track.
        ATEffectAnimator.CancelChangeBGM();
        RennoTro.SoundMgr.PlayBGM("Lobby");
        if (StageLobby.instance != null)
        {
            StageLobby.instance.setPosition_displayedCharacterParent_Handler(this.ResultPos);
        }
        // Both calculations run before the XP and coin counts are read below.
        RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.calcExp();
        RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.CalcRewardApplyAbilityByGameResult();
        this.Score = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetScore();
        this.Levelbouse = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetLevelBonus();
        // Clearing IsLoop hands control to loop(), which starts at index 0 with every animated
        // text reset to "0".
        this.IsLoop = false;
        this.sp_txt_LevelBonusDigit.text = this.sp_txt_ScoreDigit.text = this.sp_txt_Score2.text = this.sp_txt_Score1.text = "0";
        this.sp_txt_XPcount.text = string.Format("{0:#,##0}", RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetOnGoingGameData().playerExp);
        this.sp_txt_Coincount.text = string.Format("{0:#,##0}", RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetOnGoingGameData().Coin);
        PlayerData.UserFriend friendMyRank = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank();
        // Without an own entry or with rank 0, the previous rank is one past the end of the friend
        // list: five friends give 6.
        if (friendMyRank == null || friendMyRank.Rank == 0)
        {
            RennoTro.MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendRankList().Count + 1;
        }
        else
        {
            RennoTro.MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank = friendMyRank.Rank;
        }
        long bestScroe = 0L;
        if (friendMyRank == null)
        {
            bestScroe = 0L;
        }
        else
        {
            bestScroe = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendMyRank().BestScroe;
        }
        // The new-record banner is only considered in the Korea_Kakao build when the score beats
        // the player's own best. It collects friends ranked above the previous rank whose best is
        // lower, drops the player's own entry, and shows the smallest rank among them. Previous
        // rank 6 with such friends at 3, 4 and 5 shows 3.
        if (GameDefine.BuildType == GameDefine.eBuildType.Korea_Kakao && this.Score > bestScroe)
        {
            List<PlayerData.UserFriend> list = RennoTro.MonoSingleton<PlayerData>.instance.GetFriendRankList().FindAll((PlayerData.UserFriend item) => item.Rank != 0 && item.BestScroe < this.Score && item.Rank < RennoTro.MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank);
            int num = list.FindIndex((PlayerData.UserFriend item) => (object)item == (object)friendMyRank);
            if (num >= 0)
            {
                list.RemoveAt(num);
            }
            if (list != null)
            {
                long num2 = RennoTro.MonoSingleton<PlayerData>.instance.m_PrevMyTotalRank;
                for (int index = 0; index < list.Count; index++)
                {
                    if (num2 > list[index].Rank)
                    {
                        num2 = list[index].Rank;
                    }
                }
                if (list.Count == 0)
                {
                    this.sp_obj_NewRecordBG.SetActive(false);
                }
                else
                {
                    this.sp_obj_NewRecordBG.SetActive(true);
                    this.sp_txt_Grade.text = LocalizationMgr.GetMessage(11105, new object[]
                    {
                        num2
                    });
                }
            }
            else
            {
                this.sp_obj_NewRecordBG.SetActive(false);
            }
        }
        else
        {
            this.sp_obj_NewRecordBG.SetActive(false);
        }
        // Four counters, one per grade 0–3, sum the collected mystery-box items. Items with grade
        // 4 or higher are skipped. Each matching item shows its grade's slot with the running
        // total; this loop only activates slots and never hides them.
        List<int> list2 = new List<int>();
        list2.Add(0);
        list2.Add(0);
        list2.Add(0);
        list2.Add(0);
        List<ItemInfo> itemInfoListByInGameItemType = RennoTro.MonoSingleton<ItemTableMgr>.instance.GetItemInfoListByInGameItemType(TomInGameObject.TYPE.MysteryBox);
        for (int i = 0; i < itemInfoListByInGameItemType.Count; i++)
        {
            int itemNumber = RennoTro.MonoSingleton<OngoingGameDataMgr>.instance.GetItemNumber(itemInfoListByInGameItemType[i].ItemId);
            int grade = itemInfoListByInGameItemType[i].Grade;
            if (itemInfoListByInGameItemType[i].Grade < list2.Count)
            {
                list2[grade] += itemNumber;
            }
            if (grade < this.m_ResultBoxCount.Count)
            {
                this.m_ResultBoxCount[grade].text = LocalizationMgr.GetMessage(10216, new object[]
                {
                    list2[grade]
                });
                this.m_ResultReward[grade].SetActive(true);
            }
        }
        // The in-game root is hidden unless the current stage is the lobby.
        if (RennoTro.MonoSingleton<RennoTro.StageMgr>.instance.CurStageName != "StageLobby")
        {
            InGameRootController.SetActiveRoot(false);
        }
    }
    /// <summary>
    /// Does nothing while sp_obj_NewRecordBG is null; in that case ClosePopup is not set either.
    /// </summary>
    private void ClearUI()
    {
        if (this.sp_obj_NewRecordBG != null)
        {
            this.ClosePopup = true;
            this.sp_obj_NewRecordBG.SetActive(false);
            if (this.m_ScoreEffect != null)
            {
                this.m_ScoreEffect.SetActive(false);
            }
            RennoTro.SoundMgr.StopSoundsByName(RennoTro.ESOUND_TYPE.UI, "ResultScoreIncrease");
        }
    }
    /// <summary>
    /// List order maps grades 0–3 to slots 1–4 for InfoInit. Message 11107 labels both sp_txt_Score
    /// and sp_txt_ScoreTitle.
    /// </summary>
    private void LocalInit()
    {
        this.m_ResultReward.Add(this.sp_obj_ResultReward1);
        this.m_ResultReward.Add(this.sp_obj_ResultReward2);
        this.m_ResultReward.Add(this.sp_obj_ResultReward3);
        this.m_ResultReward.Add(this.sp_obj_ResultReward4);
        this.m_ResultBoxCount.Add(this.sp_txt_ItemName1);
        this.m_ResultBoxCount.Add(this.sp_txt_ItemName2);
        this.m_ResultBoxCount.Add(this.sp_txt_ItemName3);
        this.m_ResultBoxCount.Add(this.sp_txt_ItemName4);
        this.sp_txt_LevelBonus.text = LocalizationMgr.GetMessage(11102);
        this.sp_txt_CoinTitle.text = LocalizationMgr.GetMessage(11103);
        this.sp_txt_XPTitle.text = LocalizationMgr.GetMessage(11104);
        this.sp_txt_GradeTitle.text = LocalizationMgr.GetMessage(11106);
        this.sp_txt_Score.text = LocalizationMgr.GetMessage(11107);
        this.sp_txt_ScoreTitle.text = LocalizationMgr.GetMessage(11107);
        this.sp_txt_OKBtnTitle.text = LocalizationMgr.GetMessage(10000);
    }
    /// <summary>
    /// Unity calls this when the object is disabled. It clears the popup, restores both score texts
    /// to BasicSize and zeroes the animated texts so the next opening starts from a clean state.
    /// </summary>
    private void OnDisable()
    {
        this.ClearUI();
        if (this.sp_txt_Score2 != null)
        {
            this.sp_txt_Score2.resizeTextMaxSize = this.sp_txt_Score1.resizeTextMaxSize = this.BasicSize;
            this.sp_txt_LevelBonusDigit.text = this.sp_txt_ScoreDigit.text = this.sp_txt_Score2.text = this.sp_txt_Score1.text = "0";
        }
    }
}

/*
 * Plays the game through Start.Run with a script of taps, waits and show dumps, then checks the
 * printed text. Each test starts from Start.PlayerInLobby's folder. A second Run on the same
 * folder sees the state the first one left, which is how the coin checks see rewards kept. Output
 * is compared with \r stripped or allowed by \r?.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class MailAndQuestTests
    {
        /// <summary>
        /// Takes the first or last sp_txt_coin value printed, with its commas removed:
        /// "sp_txt_coin: 1,500" gives 1500. If no value was printed, First or Last throws.
        /// </summary>
        static int Coin(string output, bool last) { var m = Regex.Matches(output, @"sp_txt_coin: ([\d,]+)"); return int.Parse((last ? m.Last() : m.First()).Groups[1].Value.Replace(",", "")); }

        // Guide quest 4001 "Visit the shop": its move button opens the shop, then its reward (300 coins, an energy mail, a draw-ticket mail) is claimed.
        const string ClaimGuide = "wait 6;tap sp_img_GuideIcon;wait 1;show;tap sp_obj_MovedBtn;wait 2;show;tap Button_Close;wait 1;tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;wait 2;show";

        [Fact]
        public void TheAttendanceRewardComesOnceADayAndTheQuestScreenShowsIt()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, "wait 6;show;tap Button_Mail;wait 2;show;tap Button_Close;wait 1;tap Button_Quest;wait 1;tap Button_DailyBonus;wait 1;show");
            // The first show, before any tap, lists no popup. Assert.Single checks the 500-coin
            // attendance reward is shown only once in the whole run.
            Assert.Contains("popups: \n", output.Replace("\r", ""));
            Assert.Contains("popups: StageAttendance", output);
            Assert.Contains("sp_txt_Daycount: 1", output);
            Assert.Contains("sp_txt_Description: Check in today.\nsp_txt_Progress: 1/1", output.Replace("\r", ""));
            Assert.Single(Regex.Matches(output, "RewardName: Coin X 500"));
        }

        [Fact]
        public void MailIsCollectedOneByOneAndAllAndADrawTicketIsUsed()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, ClaimGuide + ";tap Button_Transparent;wait 1;tap Button_Close;wait 1;tap Button_Mail;wait 2;show;tap sp_btn_Use;wait 5;show;tap Btn_ItemTab;wait 1;tap sp_btn_Collect;wait 2;show;tap sp_btn_CollectBtn;wait 2;show");
            Assert.Contains("sp_txt_RewardName: Treasure Draw X 1", output);
            Assert.Contains("popups: StageMail, StageGachaAndUnLockResult", output);
            Assert.Contains("sp_txt_ItemCount01: 5 Energy", output);
            Assert.Contains("sp_txt_ItemCount01: 500 Coin", output);
            string again = Start.Run(dir, "wait 6;tap Button_Mail;wait 2;show");
            // The first printed coin count, plus the guide's 300 and the mail's 500, must equal
            // the last count on the next start. For example, 1000 gives 1800.
            Assert.Equal(Coin(output, false) + 300 + 500, Coin(again, true));
            Assert.Contains("sp_txt_stamina:  + 5", again);
            // Once everything has been collected, the mailbox on the next start shows no reward
            // row.
            Assert.DoesNotContain("RewardName", again);
        }

        [Fact]
        public void TheQuestScreenListsProgressRefusesAnUnfinishedClaimAndGivesAFinishedOne()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, "wait 6;tap Button_Quest;wait 1;show;tap sp_btn_Reward;wait 1;show;tap Btn_WeeklyTab;wait 1;show;tap Btn_EpisodeTab;wait 1;show");
            // The patterns accept any progress count, which depends on the state. Only the targets
            // (300, 100 and 1) are fixed, and the episode count must be a single digit.
            Assert.Matches(@"Collect 300 coins in runs today.\r?\nsp_txt_Progress: \d+/300", output);
            // The reward tap on an unfinished quest must open no reward popup and print no
            // exception anywhere in the run.
            Assert.DoesNotContain("StageQuestGetReward", output);
            Assert.DoesNotContain("Exception", output);
            Assert.Matches(@"Jump 100 times this week.\r?\nsp_txt_Progress: \d+/100", output);
            Assert.Matches(@"Clear the Candy Kingdom.\r?\nsp_txt_Progress: \d/1", output);
            // The finished attendance quest is the first row: claiming it gives its reward.
            string claim = Start.Run(dir, "wait 6;tap Button_Quest;wait 1;tap sp_btn_Reward#1;wait 2;show");
            Assert.Contains("popups: StageQuestGetReward", claim);
        }

        [Fact]
        public void TheGuideQuestMovesToItsScreenThenGivesItsReward()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, ClaimGuide);
            Assert.Contains("sp_txt_QuestName: Visit the shop", output);
            Assert.Contains("popups: StageShop", output);
            Assert.Contains("popups: StageGuideQuest, StageQuestGetReward", output);
            string again = Start.Run(dir, "wait 6;tap sp_img_GuideIcon;wait 1;show");
            // The next start must show exactly the guide's 300 coins more, and the guide must have
            // moved on to its next quest.
            Assert.Equal(Coin(output, false) + 300, Coin(again, true));
            Assert.Contains("sp_txt_QuestName: Gear up", again);
        }

        [Fact]
        public void OnlyTheScreenItNamesAdvancesAScreenOpenGuideQuest()
        {
            // The reward is tapped once after the mail screen and again after the shop. The first
            // tap finds no reward button, so the run prints "nothing to tap"; only the tap after
            // the shop opens the reward popup.
            string output = Start.Run(Start.PlayerInLobby(), "wait 6;tap Button_Mail;wait 2;tap Button_Close;wait 1;tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;"
                + "tap Button_Close;wait 1;tap Button_Shop;wait 2;tap Button_Close;wait 1;tap sp_img_GuideIcon;wait 1;tap sp_obj_RewardBtn;wait 2;show");
            Assert.Contains("nothing to tap: sp_obj_RewardBtn", output);
            Assert.Contains("popups: StageGuideQuest, StageQuestGetReward", output);
        }

        [Fact]
        public void OfflineThereAreNoNoticesAndTheNoticeButtonOpensNothing()
        {
            string output = Start.Run(Start.PlayerInLobby(), "wait 6;show;tap Button_Option;wait 1;tap Button_Notices;wait 1;show");
            // Offline, the lobby opens with no popup, and the notices button leaves only
            // StageOption open. The \n right after StageOption proves no second popup is listed.
            Assert.Contains("popups: \n", output.Replace("\r", ""));
            Assert.Contains("popups: StageOption\n", output.Replace("\r", ""));
            Assert.DoesNotContain("Exception", output);
        }
    }
}

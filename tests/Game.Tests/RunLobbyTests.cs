/*
 * Drives the game through Start.Run scripts of semicolon-separated commands and checks the text
 * log each run returns. One test shows the second episode staying locked until a run completes the
 * quest that opens it. The other buys pre-run boosters until the coins run short. The first test
 * runs twice on the same data directory, so the second script sees the first one's progress.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Choosing an episode on the episode map, buying a pre-run booster in the run lobby.</summary>
    public class RunLobbyTests
    {
        [Fact]
        public void AnEpisodeOpensAfterTheQuestOfTheOneBeforeAndIsChosenOnTheMap()
        {
            string dir = Start.PlayerInLobby();
            // No run has been played yet, so tapping the second episode only opens the
            // StageEpisodeMapAdv popup.
            string locked = Start.Run(dir, "wait 4;tap Button_Episode;wait 2;tap sp_btn_Episode#2;wait 2;show");
            Assert.Contains("popups: StageEpisodeMapAdv", locked);
            // One run scores more than the 2,000 of quest 3001, the open condition of the Candy Kingdom.
            string output = Start.Run(dir, "wait 4;tap Button_Run;wait 2;tap Button_AdventureRun;wait 52;tap Button_OK;wait 5;tap sp_btn_ConfirmBtn;wait 3;tap Button_Confirm;wait 2;"
                + "tap Button_Episode;wait 2;tap sp_btn_Episode#2;wait 2;show;tap Button_Run;wait 2;show");
            // The repeated group lets any number of shown lines sit between the empty popups line
            // and the episode id, and \r?\n accepts either line ending.
            Assert.Matches(@"stage: StageLobby\r?\npopups: \r?\n(.*\r?\n)*sp_txt_EpisordId: 2", output);
            Assert.Contains("popups: StageAdventureRunLobby", output);
        }

        [Fact]
        public void ABoosterIsBoughtWithCoinsUntilTheyRunShort()
        {
            string buy3 = "tap CostBg03;wait 1;tap sp_btn_BuyBtn;wait 2;";
            // The player starts with 5,000 coins, and the 500-coin HP Booster leaves 4,500. Four
            // buys of the third booster then leave the 500 checked below, so the fifth buy is
            // refused.
            string output = Start.Run(Start.PlayerInLobby(), "wait 4;tap Button_Run;wait 2;tap CostBg01;wait 1;show;tap sp_btn_BuyBtn;wait 2;show;"
                + buy3 + buy3 + buy3 + buy3 + "tap CostBg03;wait 1;tap sp_btn_BuyBtn;wait 2;show");
            Assert.Contains("sp_txt_BoostName: HP Booster", output);
            Assert.Contains("ItemDecrease : UID : 0, ItemId : 1, Number : 500  / Coin", output);
            Assert.Contains("sp_txt_BoostCount1: 1", output);
            Assert.Contains("sp_txt_BoostCount3: 4", output);
            Assert.Contains("sp_txt_text: Not enough Coin. Go to the shop?", output);
            // Cutting the log before its last stamina line and checking how that part ends pins
            // the coin line of the final show, which comes after the refused buy.
            Assert.EndsWith("sp_txt_coin: 500", output.Substring(0, output.LastIndexOf("\nsp_txt_stamina")));
        }
    }
}

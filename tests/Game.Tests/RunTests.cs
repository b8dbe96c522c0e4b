using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>From the start (the tutorial run is StartTests'): a run from the lobby that ends by HP drain or at the episode's end.</summary>
    public class RunTests
    {
        internal const string ToRun = "wait 4;tap Button_Run;wait 2;tap Button_AdventureRun;wait 12;show";

        [Fact]
        public void ARunStartsTakesKeysPausesResumesAndEndsWhenTheRunnerDies()
        {
            string output = Start.Run(Start.PlayerInLobby(), ToRun + ";key LeftArrow;key UpArrow;tap Button_Pause;show;tap Button_Resume;wait 60;show");
            Assert.Contains("ItemId : 3, Number : 1  / Stamina", output);
            Assert.Contains("stage: StageInGame", output);
            Assert.Contains("stage: StageInGamePause", output);
            Assert.Contains("StageInGameTimeCount is actvied", output);
            Assert.EndsWith("stage: StageResult", output.Substring(0, output.LastIndexOf("\npopups:")));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void TheResultShowsScoreCoinsAndExpOkSendsThemElseTheNextStartResendsThem()
        {
            string dir = Start.PlayerInLobby();
            string output = Start.Run(dir, ToRun + ";wait 40;show;tap Button_OK;wait 5;show;tap sp_btn_ConfirmBtn;wait 3;show");
            Assert.Matches("sp_txt_ScoreDigit: [1-9]", output);
            Assert.Matches("sp_txt_XPcount: [1-9]", output);
            int coins = int.Parse(Regex.Match(output, "sp_txt_Coincount: ([0-9]+)").Groups[1].Value);
            Assert.True(coins > 0);
            Assert.Contains("ItemId : 200001, Number : " + coins, output);
            // The mystery boxes picked up open in the result box; then the run's exp passes the 20 that level 2 needs: the level-up
            // popup comes, with its 1,000 coins.
            Assert.Contains("popups: StagePopupResultBoxOpen", output);
            Assert.Contains("StagePlayerLevelUp popup is opened", output);
            Assert.Contains("sp_txt_playerlevel: Lv.2", output);
            Assert.EndsWith("sp_txt_coin: " + (5000 + 1000 + coins).ToString("N0"), output.Substring(0, output.LastIndexOf("\nsp_txt_stamina")));
            Start.Run(dir, ToRun + ";wait 40");
            string next = Start.Run(dir, "wait 4;show;tap Button_OK;wait 5;tap sp_btn_ConfirmBtn;wait 3;show");
            Assert.Contains("StageResult popup is opened", next);
            Assert.EndsWith("stage: StageLobby", next.Substring(0, next.LastIndexOf("\npopups:")));
            Assert.DoesNotContain("StageResult popup", Start.Run(dir, "wait 4"));
        }

        [Fact]
        public void WithNoStaminaLeftTheRunIsRefusedAndTheHeartShopOffered()
        {
            string giveUp = "tap Button_Run;wait 2;tap Button_AdventureRun;wait 5;tap Button_Pause;tap Button_GiveUp;wait 3;tap Button_OK;wait 2;";
            string output = Start.Run(Start.PlayerInLobby(), "wait 4;" + string.Concat(Enumerable.Repeat(giveUp, 5)) + "tap Button_Run;wait 2;tap Button_AdventureRun;wait 1;show;tap sp_obj_twobuttonpopup/Button_OK;wait 2;show");
            Assert.Contains("sp_txt_text: Not enough Hearts. Go to the shop?", output);
            Assert.Contains("popups: StageShop\n", output);
            Assert.Contains("sp_txt_Name: Energy Refill", output);
        }

        [Fact]
        public void TheSwitchSpendsARingAndWhenARunnerDiesTheOtherRunsOnUntilTheResult()
        {
            string dir = Start.PlayerInLobby();
            Start.Run(dir, "wait 4;tap Button_Character;wait 2;tap sp_img_CharIcon#3;wait 1;tap sp_obj_BuyNowBtn;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 2;tap Button_CharConfirm;wait 1;tap sp_obj_SeletBtnSecond;wait 1");
            string output = Start.Run(dir, ToRun + ";tap Image_Bg;wait 1;show;wait 45;show;wait 8;show");
            Assert.Contains("sp_txt_RingChargeCount: 50\n", output);
            Assert.Contains("sp_txt_RingChargeCount: 59\n", output);
            string relayed = output.Substring(output.IndexOf("> wait 45"));
            Assert.Contains("stage: StageInGame", relayed.Substring(0, relayed.IndexOf("> wait 8")));
            Assert.DoesNotContain("sp_txt_RingChargeCount", relayed);
            Assert.True(int.Parse(Regex.Match(relayed, "sp_txt_coin: ([0-9]+)").Groups[1].Value) > 50);
            // The runner that took over reaches the episode's end: the result opens with the run's score.
            int score = int.Parse(Regex.Match(relayed, "sp_txt_score: ([0-9]+)").Groups[1].Value);
            Assert.Contains("stage: StageResult", relayed);
            Assert.Contains("sp_txt_ScoreDigit: " + score.ToString("N0"), relayed);
            Assert.DoesNotContain("Exception", output);
        }
    }

    /// <summary>From the start: episode 1's portal phase holds the chase, battle and rush portals in the left, middle and
    /// right lanes, so the lane the runner keeps decides the wave; each plays to its end and the run goes on until the result.</summary>
    public class RunWaveTests
    {
        static string Run(string key) => Start.Run(Start.PlayerInLobby(), RunTests.ToRun + key + string.Concat(Enumerable.Repeat(";wait 2;show", 22)));

        [Fact]
        public void APortalMetInARunOpensItsWaveWhichPlaysToItsEndThenTheRunGoesOn()
        {
            string battle = Run("");
            // The battle counts its time down as HP seconds; the runner's shots fell the mobs, so the waves and the exit portal
            // come before the time is out, and normal running resumes.
            var times = Regex.Matches(battle, "sp_txt_HeartTime: ([0-9]+)");
            Assert.True(times.Count > 3 && int.Parse(times[times.Count - 1].Groups[1].Value) > 2);
            Assert.Contains("stage: StageInGame", battle.Substring(times[times.Count - 1].Index + 30));
            foreach (var (output, wave) in new[] { (battle, "Battle!"), (Run(";key LeftArrow"), "Chase!"), (Run(";key RightArrow"), "Rush!") })
            {
                Assert.Contains("TextFx_Text: " + wave, output);
                Assert.Contains("stage: StageResult", output);
                Assert.DoesNotContain("Exception", output);
            }
        }
    }
}

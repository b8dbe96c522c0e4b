/*
 * Starts the game on an empty data directory and checks the whole first launch: the logo stages,
 * the in-game tutorial, the lobby tutorial and finally the lobby. It then starts again on the same
 * directory to check that the player, coins and tutorial state were kept. Other tests give the
 * game a prefs file it cannot read, and press the back key in popups, in the quests, in the lobby
 * and during a run.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ANewPlayerRunsTheTutorialThenReachesTheLobbyAndASecondStartFindsTheSamePlayerThere()
        {
            string dir = Start.NewDataDir();
            // The lobby tutorial blocks the lobby's own buttons; its reward comes at its end.
            string first = Start.Run(dir, "wait 30;" + Start.LobbyTutorial.Replace("tap sp_obj_GuideIcon", "tap Button_Mail;wait 1;tap sp_obj_GuideIcon") + ";show");
            Assert.DoesNotContain("StageMail", first);
            Assert.Contains("StageShop popup is opened", first);
            Assert.Contains("StageGuideQuest popup is opened", first);
            // IndexOf returns -1 when the text is missing, so a missing reward line also fails
            // this check.
            Assert.True(first.IndexOf("ItemId : 150001, Number : 10") > first.IndexOf("> tap sp_obj_GuideIcon"));
            Assert.Contains("popups: StageAttendance", first);
            Assert.Contains("StageCI is actvied", first);
            Assert.Contains("StageBI is actvied", first);
            Assert.Contains("StageInGame is actvied", first);
            Assert.Contains("stage: StageLobby", first);
            Assert.Contains("sp_txt_coin: 5,000", first);
            Assert.Contains("sp_txt_cash: 100", first);
            Assert.Contains("sp_txt_playerlevel: Lv.1", first);
            Assert.Contains("sp_txt_stamina: Full", first);

            // On the second start there is no tutorial shop button to tap and the in-game stage is
            // not entered again, so neither tutorial repeats.
            string second = Start.Run(dir, "wait 8;tap sp_obj_ShopBtn;show");
            Assert.Contains("nothing to tap: sp_obj_ShopBtn", second);
            Assert.DoesNotContain("StageInGame is actvied", second);
            Assert.Contains("stage: StageLobby", second);
            Assert.Contains("sp_txt_coin: 5,000", second);
        }

        [Fact]
        public void AnOfflineSaveThatCannotBeReadIsResetAfterItsPopupAndTheNewPlayerStarts()
        {
            string dir = Start.NewDataDir();
            // Before the first start, writes a prefs file holding only an Offline_CharacterList
            // value that the game fails to read.
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"Offline_CharacterList\":\"AAAAAAAA\"}");
            string output = Start.Run(dir, "wait 10;show;tap Button_OK;wait 10");
            Assert.Contains("sp_txt_text: The saved offline data could not be read. It will be reset.", output);
            Assert.Contains("StageInGame is actvied", output);
        }

        [Fact]
        public void TheBackKeyClosesAPopupLeavesTheQuestsAsksToQuitInTheLobbyAndPausesARun()
        {
            string output = Start.Run(Start.PlayerInLobby(), "wait 6;tap Button_Mail;wait 2;key Escape;wait 1;show;tap Button_Quest;wait 1;key Escape;wait 1;show;key Escape;wait 1;show;"
                + "tap sp_obj_twobuttonpopup/Button_Cancel;wait 1;tap Button_Run;wait 2;tap Button_AdventureRun;wait 12;key Escape;show");
            // Escape from the mail popup and Escape from the quests each lead back to a lobby with
            // no popups, which gives exactly two matches. This pattern expects bare \n line
            // endings.
            Assert.Equal(2, Regex.Matches(output, "stage: StageLobby\npopups: \n").Count);
            Assert.Contains("sp_txt_text: Do you want to quit the game?", output);
            // After Cancel keeps the game open, Escape during a run switches to the pause stage.
            Assert.Contains("stage: StageInGamePause", output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}

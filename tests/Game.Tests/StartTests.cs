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

            string second = Start.Run(dir, "wait 8;tap sp_obj_ShopBtn;show");
            Assert.Contains("nothing to tap: sp_obj_ShopBtn", second);
            Assert.DoesNotContain("StageInGame is actvied", second);
            Assert.Contains("stage: StageLobby", second);
            Assert.Contains("sp_txt_coin: 5,000", second);
        }
    }
}

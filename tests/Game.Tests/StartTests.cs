using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ANewPlayerRunsTheTutorialThenReachesTheLobbyAndASecondStartFindsTheSamePlayerThere()
        {
            string dir = Start.NewDataDir();
            string first = Start.Run(dir, Start.ToLobby + ";show");
            Assert.Contains("StageCI is actvied", first);
            Assert.Contains("StageBI is actvied", first);
            Assert.Contains("StageInGame is actvied", first);
            Assert.Contains("stage: StageLobby", first);
            Assert.Contains("sp_txt_coin: 5,000", first);
            Assert.Contains("sp_txt_cash: 100", first);
            Assert.Contains("sp_txt_playerlevel: Lv.1", first);
            Assert.Contains("sp_txt_stamina: Full", first);

            string second = Start.Run(dir, "wait 8;show");
            Assert.DoesNotContain("StageInGame is actvied", second);
            Assert.Contains("stage: StageLobby", second);
            Assert.Contains("sp_txt_coin: 5,000", second);
        }
    }
}

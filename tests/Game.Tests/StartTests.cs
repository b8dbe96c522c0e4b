using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartShowsTheLogosThenTheLoginStage()
        {
            string output = Start.Run(Start.NewDataDir(), "wait 3;show");
            Assert.Contains("StageCI is actvied", output);
            Assert.Contains("StageBI is actvied", output);
        }
    }
}

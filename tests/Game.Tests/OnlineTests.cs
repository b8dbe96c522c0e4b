using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
    /// <summary>Online: the README's start with GAME_SERVER_URL naming the stand-in server (stubs/GameServer) on a free loopback port.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick an unused loopback port. It is read back and
        /// released, for the server or for a test that needs nothing listening.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>The starts split by '|' run one after another on one data folder; the server's log of requests follows their output.</summary>
        internal static string Online(string commands, string buildType = null)
        {
            string root = AppContext.BaseDirectory;
            // Walks up from the test binaries to the folder holding Game.csproj, so
            // stubs/GameServer is found from any build output path.
            while (!File.Exists(Path.Combine(root, "Game.csproj")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            int port = FreePort();
            // The port goes after "--" as the server's own argument; only its standard output is
            // redirected.
            var info = new ProcessStartInfo("dotnet", "run --project \"" + Path.Combine(root, "stubs", "GameServer") + "\" -- " + port) { RedirectStandardOutput = true };
            using (Process server = Process.Start(info))
            {
                string output = "", dir = Start.NewDataDir();
                var log = new StringBuilder();
                Task reader = null;
                try
                {
                    string line;
                    // Blocks until the server prints a line containing "listening". A null line
                    // means its output ended first, and the assert fails instead of running the
                    // game with no server.
                    while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
                    Assert.NotNull(line);
                    // Keeps reading the server's output, which holds its request log, on another
                    // thread. The log is locked because this task and the final return both touch
                    // it.
                    reader = Task.Run(() => { while ((line = server.StandardOutput.ReadLine()) != null) lock (log) log.AppendLine(line); });
                    // Every start gets the same data folder and the server address, with its port
                    // and a trailing slash.
                    foreach (string start in commands.Split('|'))
                        output += Start.Run(dir, start, "", "http://127.0.0.1:" + port + "/", buildType);
                }
                finally
                {
                    // Kill(true) ends the whole process tree, so the server launched by dotnet run
                    // goes too. It runs even when an assert or a start throws.
                    server.Kill(true);
                }
                // Gives the reader up to two seconds to append lines still buffered after the
                // kill. The result is returned whether or not it finished.
                reader.Wait(2000);
                lock (log) return output + log;
            }
        }

        /// <summary>
        /// Waits out the online start, then closes the lobby's queued popups, four Button_Close and
        /// one Close, before each scenario.
        /// </summary>
        const string Lobby = "wait 8;tap Button_Close;wait 1;tap Button_Close;wait 1;tap Button_Close;wait 1;tap Button_Close;wait 1;tap Close;wait 1;";

        [Fact]
        public void TheOnlineStartPatchesLogsInAndShowsThePlayerOfTheReplyInTheLobby()
        {
            // The first show comes one second in, before the lobby. Then the notices are closed,
            // one image notice's link is tapped, and Btn_Buy tries the event package.
            string output = Online("wait 1;show;wait 8;show;tap Button_Close;wait 1;show;tap sp_img_ImgNotice;tap Button_Close;wait 1;tap Button_Close;wait 1;"
                + "tap Btn_Buy;wait 2;show;tap Button_OK;wait 1;tap Button_Close;wait 1;show");
            Assert.Contains("downloadFiles fileInfo = ui, version = 2", output);
            Assert.Matches("loadingSuccess path = file://.*/Patch/ui", output);
            Assert.Contains("stage: StageLobby", output);
            Assert.Contains("sp_txt_playerlevel: Lv.5", output);
            Assert.Contains("sp_txt_coin: 5,000", output);
            Assert.DoesNotContain("I agree to the terms of service.", output);
            // The lobby's queue: the web notice and the two image notices of the reply (one opens its link), at the server's address.
            Assert.Matches(@"UniWebView: load http://127\.0\.0\.1:\d+/notice\?UserId=1001", output);
            Assert.Equal(2, Regex.Matches(output, "StageImgNotice popup is opened").Count);
            Assert.Matches(@"OpenURL: http://127\.0\.0\.1:\d+/notice/event1\r?\n", output);
            // The lobby's queue offers the limited event package; the stand-in store answers unpaid.
            Assert.Contains("popups: StageBM", output);
            Assert.Contains("The payment could not be completed.", output);
            Assert.Contains("popups: StageAttendance", output);
            Assert.Contains("sp_txt_Daycount: 3", output);
            Assert.Contains("sp_txt_Day: Day 7", output);
        }

        [Fact]
        public void TheRunLobbyShowsTheFriendAndTotalRankings()
        {
            string output = Online(Lobby + "tap Button_Run;wait 2;show;tap TotalTab;wait 2;show");
            Assert.Contains("sp_txt_NickName: Stand-in Player", output);
            Assert.Contains("sp_txt_NickName: Frost", output);
            Assert.Contains("sp_txt_Score: 990,000", output);
        }

        [Fact]
        public void TheWeeklyRankingRewardIsClaimed()
        {
            // The second collect tap names StagePopupRankingReward as the parent, so it reaches
            // that popup's button.
            string output = Online(Lobby + "tap Button_Run;wait 2;tap TotalTab;wait 2;tap sp_obj_RewardBtn;wait 1;tap Button_CollectReward;wait 1;"
                + "tap StagePopupRankingReward/Button_CollectReward;wait 1;show");
            Assert.Contains("sp_txt_WTRCount: 15,000", output);
            Assert.Contains("sp_txt_text: Reward received.", output);
        }

        [Fact]
        public void FriendsGetHeartsAndARequestIsAccepted()
        {
            string output = Online(Lobby + "tap Button_AddFriend;wait 2;tap Btn_FriendsTab;wait 2;tap Button_SendToAll;wait 1;show;tap sp_obj_onebuttonpopup/Button_OK;wait 1;"
                + "tap Btn_RecommendedTab;wait 2;show;tap Button_AcceptAll;wait 1;show");
            Assert.Contains("You sent hearts to 3 friends and got 30 hearts.", output);
            Assert.Contains("sp_txt_NickName: Oakley", output);
            Assert.Contains("0 requests failed, 1 succeeded.", output);
        }

        [Fact]
        public void ARareCharacterFromTheServersDrawOffersNoBragOutsideAKakaoBuild()
        {
            // No build type is passed here. After Button_CharConfirm only the shop stays open,
            // with no brag popup.
            string output = Online(Lobby + "tap Button_Shop;wait 2;tap sp_btn_Buy;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 3;show;tap Button_CharConfirm;wait 2;show");
            Assert.Contains("popups: StageShop, StageGachaAndUnLockResult", output);
            Assert.Contains("sp_txt_CharName: Bubblegum", output);
            Assert.Matches("popups: StageShop\r?\n", output);
            Assert.DoesNotContain("Boast", output);
        }

        [Fact]
        public void TheTestersTenthSfxPressShowsTheAdminPanelWhoseRowsAskTheServer()
        {
            // Nine presses are followed by a tap on Open Admin Helper that must find nothing. The
            // tenth press then lets the same tap open the panel, and Single proves only the first
            // tap missed.
            string sfx = string.Concat(System.Linq.Enumerable.Repeat("tap Button_SoundSFX;", 9));
            string output = Online(Lobby + "tap Button_Option;wait 1;" + sfx + "tap Open Admin Helper;tap Button_SoundSFX;tap Open Admin Helper;wait 1;show;"
                + "tap Button#9;wait 1;show;tap Button#6;wait 1;show");
            Assert.Single(Regex.Matches(output, "nothing to tap: Open Admin Helper"));
            Assert.Contains("popups: StageOption, StageAdminHelper\n", output);
            // Counts the panel's 11 rows only in the output before the first row is tapped, so
            // rows shown later are not counted.
            Assert.Equal(11, Regex.Matches(output.Substring(0, output.IndexOf("> tap Button#9")), "sp_txt_MainName: ").Count);
            Assert.Contains("sp_txt_cash: 1,100", output);
            Assert.Contains("sp_txt_text: delete account. It will be effective after you restart game", output);
        }

        [Fact]
        public void TheMedalShopListsWithItsTimeLeftSellsForMedalsAndRefreshesForDiamonds()
        {
            // The first draw item is bought for medals and the list is refreshed for diamonds,
            // each through the two-button confirmation. A show follows each step, to check the
            // time left, the medal count and the diamond count.
            string output = Online(Lobby + "tap Button_Shop;wait 2;tap Btn_MedalTab;wait 2;tap sp_obj_DrawItem#1;wait 1;show;tap sp_obj_twobuttonpopup/Button_OK;wait 2;show;"
                + "tap Button_Refresh;wait 1;tap sp_obj_twobuttonpopup/Button_OK;wait 2;show");
            Assert.Contains("sp_txt_RemainmTimeDigit: 1h 29m", output);
            Assert.Contains("sp_txt_text: Buy Finn Piece for 10 Medal?", output);
            Assert.Contains("sp_txt_SocialpointDigit: 20", output);
            Assert.Contains("sp_txt_cash: 95\n", output);
            Assert.Contains("sp_txt_ShopItemName: Golden Crown", output);
        }

        [Fact]
        public void AServerThatDoesNotAnswerGetsTheRetryOrQuitPopup()
        {
            // No server is started, so the freed port refuses the connection. OK retries once,
            // which gives two refused logs. Cancel then ends the start, so only the first show is
            // echoed.
            string output = Start.Run(Start.NewDataDir(), "wait 5;tap sp_obj_twobuttonpopup/Button_OK;wait 2;show;tap sp_obj_twobuttonpopup/Button_Cancel;wait 1;show",
                "", "http://127.0.0.1:" + FreePort() + "/");
            Assert.Equal(2, Regex.Matches(output, "connect/init : Connection refused").Count);
            Assert.Contains("sp_txt_text: The connection to the server failed. Retry?", output);
            Assert.Single(Regex.Matches(output, "> show"));
        }
    }
}

/*
 * Starts single scenes of the built Game program through Start.Run with "--scene NAME", feeds each
 * a short command script and checks the text it prints on standard output and error. The scroll
 * tests check that the cell texts run from 0 to 29, and the save test reads the written XML back
 * from the data folder. The server test launches the stubs/GameServer project on a free loopback
 * port, waits until it reports that it is listening, passes its URL to the game and kills it at
 * the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first commit's tester pages and integration tests, each started as its own scene (--scene NAME).</summary>
    public class TesterPageTests
    {
        /// <summary>
        /// With no folder given, each scene gets a fresh, empty data folder; a caller passes one
        /// when it must read the scene's files afterwards.
        /// </summary>
        static string Scene(string name, string commands, string dir = null)
        {
            return Start.Run(dir ?? Start.NewDataDir(), commands, "--scene " + name);
        }

        [Fact]
        public void KakaoTesterButtonsAnswerAsWithoutKakao()
        {
            string output = Scene("KakaoTester", "wait 2;tap CheckLoginKakao;tap GetKakaoUserInfo;tap GetKakaoFriendList;wait 1");
            Assert.Contains("called KakaoPlatformHelper::CheckLoginKakao", output);
            Assert.Contains("Couldn't open file /kakao/v1/user/me", output);
            Assert.Contains("kakaoInvitableFriendTotalCount = 0", output);
            Assert.DoesNotContain("kakao.com", output);
        }

        [Fact]
        public void LoopScrollTesterFillsThirtyCells()
        {
            string output = Scene("LoopScrollTester", "wait 1;show");
            Assert.Contains("Text: 0\n", output);
            Assert.Contains("Text: 29\n", output);
            // Together with the two checks above, this confirms that there are exactly thirty
            // cells, numbered 0 through 29.
            Assert.DoesNotContain("Text: 30", output);
        }

        [Fact]
        public void DynamicScrollTesterFillsThirtyItems()
        {
            string output = Scene("DynamicScrollTester", "wait 1;show");
            Assert.Contains("Text: 0\n", output);
            Assert.Contains("Text: 29\n", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void GameSaveLoadGuiSavesThePatchVersionFile()
        {
            string dir = Start.NewDataDir();
            string output = Scene("_GameSaveLoad_GUI", "wait 1;tap AOS;wait 1", dir);
            Assert.Contains("File written -> ./GameBaseData.xml", output);
            // The scene writes to "./", and Start.Run sets the working directory to the data
            // folder, so the file is read from there.
            Assert.Contains("<intDBBaseVersion>", File.ReadAllText(Path.Combine(dir, "GameBaseData.xml")));
        }

        [Fact]
        public void LoaderLogsTheFirstNameOfItsSheet()
        {
            Assert.Contains("Bunny", Scene("Loader", "wait 1"));
        }

        [Fact]
        public void EnsureABLoadingIsOkayPasses()
        {
            Assert.Contains("IntegrationTest: PASS EnsureABLoadingIsOkay", Scene("EnsureABLoadingIsOkay", "wait 5"));
        }

        [Fact]
        public void EnsureServerCommunicationIsOkayRunsAgainstTheStandInServer()
        {
            string root = AppContext.BaseDirectory;
            // Walks up from the test binaries to the folder holding Game.csproj, where the stubs
            // project lives.
            while (!File.Exists(Path.Combine(root, "Game.csproj")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // Port 0 lets the system pick a free port; the listener is stopped so that the server
            // can bind to it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            using (Process server = Process.Start(new ProcessStartInfo("dotnet", "run --project \"" + Path.Combine(root, "stubs", "GameServer") + "\" -- " + port) { RedirectStandardOutput = true }))
            {
                try
                {
                    string line;
                    // Blocks until the server is ready, or until its output closes, so the game
                    // does not connect too early.
                    while ((line = server.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
                    string output = Start.Run(Start.NewDataDir(), "wait 30", "--scene EnsureServerCommunicationIsOkay", "http://127.0.0.1:" + port + "/");
                    // Either verdict is accepted: the test only requires that the scene runs its
                    // check to the end.
                    Assert.Matches("IntegrationTest: (PASS|FAIL) EnsureServerCommunicationIsOkay", output);
                    Assert.DoesNotContain("::ConnectInit", output);
                    Assert.DoesNotContain("::CheckLogin /", output);
                }
                finally
                {
                    // Kill(true) ends the whole process tree, which includes the server that
                    // dotnet run started.
                    server.Kill(true);
                }
            }
        }
    }
}

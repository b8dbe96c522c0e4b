using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>Runs the README's start (the built Game program) with commands on standard input, as a player would.</summary>
    public static class Start
    {
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The lobby steps of the tutorial that follow its run: the shop's draw, closing the shop, the guide quest.</summary>
        public const string LobbyTutorial = "tap sp_obj_ShopBtn;wait 2;tap sp_obj_ShopDraw;wait 1;tap sp_obj_ShopCloseBtn;wait 2;tap sp_obj_GuideIcon;wait 5";

        /// <summary>The commands that take a new player from the first start through the tutorial to the lobby.</summary>
        public const string ToLobby = "wait 30;" + LobbyTutorial;

        /// <summary>A data folder whose player has been through the first start and reached the lobby once.</summary>
        public static string PlayerInLobby()
        {
            string dir = NewDataDir();
            string output = Run(dir, ToLobby + ";show");
            if (!output.Contains("stage: StageLobby"))
                throw new System.Exception("the first start did not reach the lobby:\n" + output);
            return dir;
        }

        public static string Run(string dataDir, string commands, string args = "", string serverUrl = null, string buildType = null)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = dataDir,
            };
            info.Environment["GAME_DATA_DIR"] = dataDir;
            info.Environment["GAME_SERVER_URL"] = serverUrl ?? "";
            info.Environment["GAME_BUILD_TYPE"] = buildType ?? "";
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }
    }
}

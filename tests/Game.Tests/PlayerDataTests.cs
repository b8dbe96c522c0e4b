/*
 * Checks the offline player data in-process. A first login after Fresh must give the Config
 * table's defaults, and coin and cash saved through Local_PlayerDataStream must come back after
 * Restart. Each time, Offline, LoadTables and Login run in that order.
 */
using System;
using System.IO;
using System.Linq;
using RennoTro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("engine")]
    public class PlayerDataTests
    {
        /// <summary>The Config table's Key -> Value, read straight from the shipped file.</summary>
        static int Config(string key)
        {
            // Rows with fewer than three cells are skipped, and the first row whose second cell
            // equals the key wins. A key that is missing makes First throw.
            string[] row = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "datatable", "0.txt"))
                .Select(l => l.Split('\t')).First(c => c.Length > 2 && c[1] == key);
            return int.Parse(row[2]);
        }

        [Fact]
        public void TheOfflineStreamGivesAFirstRunPlayerTheConfigTablesDefaults()
        {
            InProcess.Fresh();
            InProcess.Offline();
            InProcess.LoadTables();
            InProcess.Login();

            PlayerData player = MonoSingleton<PlayerData>.instance;
            Assert.Equal(Config("DefaultCoin"), player.Coin);
            Assert.Equal(Config("DefaultCash"), player.Cash);
            Assert.Equal(Config("DefaultStamina"), player.Stamina);
            Assert.Equal(Config("DefaultPlayerLevel"), player.PlayerLevel);
            // Assert.Single also checks that a new player owns exactly one character.
            Assert.Equal(Config("DefaultCharacterId"), Assert.Single(player.GetUserCharacterList()).ItemId);
            Assert.Equal(Config("DefaultCharacterId"), player.GetCurCharacterID());
        }

        [Fact]
        public void ALaterRunReadsTheSavedCoinsAndCashBackWithTheirTypes()
        {
            InProcess.Fresh();
            InProcess.Offline();
            InProcess.LoadTables();
            InProcess.Login();
            // Coin is saved as an int and Cash as a long. The reads after Restart must return both
            // with the same values and types.
            Local_PlayerDataStream.SaveLocalData(Local_PlayerDataStream.LocalDataSteamType.Offline_Coin, 1234);
            Local_PlayerDataStream.SaveLocalData(Local_PlayerDataStream.LocalDataSteamType.Offline_Cash, 5678L);

            string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            InProcess.Restart();
            // Restart keeps the folder, so the login below must read the save from the same place.
            Assert.Equal(dir, Application.persistentDataPath);
            InProcess.Offline();
            InProcess.LoadTables();
            InProcess.Login();
            Assert.Equal(1234, MonoSingleton<PlayerData>.instance.Coin);
            Assert.Equal(5678L, MonoSingleton<PlayerData>.instance.Cash);
            Assert.Equal(Config("DefaultCharacterId"), Assert.Single(MonoSingleton<PlayerData>.instance.GetUserCharacterList()).ItemId);
        }
    }
}

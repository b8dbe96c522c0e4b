/*
 * Checks the game's table and save loaders against the shipped files, in-process. Each test resets
 * the engine through InProcess and drives the loaders frame by frame. It then compares what the
 * managers hold with rows read straight from streamingAssets/datatable. The save test uses Restart
 * rather than Fresh, so the second read sees the same data folder.
 */
using System.IO;
using System.Linq;
using RennoTro;
using TangentFramework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("engine")]
    public class FrameworkTests
    {
        /// <summary>
        /// Reads datatable/&lt;gid&gt;.txt as tab-separated rows. It drops the first line, taken as
        /// a header, and any blank or whitespace-only line. For example, a header, three rows and
        /// an empty last line give three arrays.
        /// </summary>
        static string[][] Rows(string gid)
        {
            return File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "datatable", gid + ".txt")).Skip(1)
                .Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToArray();
        }

        [Fact]
        public void ConfigTableMgrReadsTheTableBundleThroughWWWData()
        {
            InProcess.Fresh();
            InProcess.Offline();
            bool loaded = false;
            // The patch flag comes from CheckNecessity_CheckToNeedPatch for the same bundle. The
            // callback sets loaded, which Until polls for up to 300 frames before failing.
            DataMgr.instance.StartCoroutine(DataMgr.instance.StartToLoadData(GameDefine.Name_OfPatchFile[(int)GameDefine.EnumPatchFile.GoogleDataTable],
                AssetBundleData.DataType.DT_ASSETBUNDLE, DataMgr.instance.CheckNecessity_CheckToNeedPatch(GameDefine.EnumPatchFile.GoogleDataTable), () => loaded = true));
            InProcess.Until(() => loaded);

            MonoSingleton<ConfigTableMgr>.instance.LoadData();

            // LoadData must mark the Config key, the enum's name, in m_DocsLoadComplete. The row
            // count must match too, so an extra or dropped row fails even when every compared
            // value matches.
            Assert.True(LoadDataMgr.instance.m_DocsLoadComplete[DataGID.GameDataGID.Config.ToString()]);
            string[][] rows = Rows("0");
            Assert.Equal(rows.Length, ConfigTableMgr.instance.GetDataForUnitTesting().Count);
            foreach (string[] row in rows)
                Assert.Equal(int.Parse(row[2]), ConfigTableMgr.instance.GetConfigData(row[1]));
        }

        [Fact]
        public void TheTablesLoadedByLoadDataMgrMatchTheirFilesWithListEnumAndJsonCells()
        {
            InProcess.Fresh();
            InProcess.Offline();
            InProcess.LoadTables();

            // Only the first data row of each table is checked. DailyQuest's third cell is a comma
            // list: "1,2,3" must become QuestIds 1, 2, 3 in that order.
            string[] daily = Rows(((long)DataGID.GameDataGID.DailyQuest).ToString())[0];
            Assert.Equal(daily[2].Split(',').Select(int.Parse), DailyQuestTableMgr.instance.GetDataForUnitTesting()[int.Parse(daily[0])].QuestIds);
            string[] quest = Rows(((long)DataGID.GameDataGID.Quest).ToString())[0];
            QuestInfo info = QuestTableMgr.instance.GetQuestInfo(int.Parse(quest[0]));
            Assert.Equal(quest[2], info.Type.ToString());
            Assert.NotEmpty(info.ListOpenLimit);
            string[] item = Rows(((long)DataGID.GameDataGID.Item).ToString()).First(r => r[1] == "Character");
            Assert.Equal(item[3], ItemTableMgr.instance.GetItemData(int.Parse(item[0])).Name);
            string[] config = Rows("0").First(r => r[1] == "DefaultCoin");
            Assert.Equal(int.Parse(config[2]), ConfigTableMgr.instance.GetConfigData("DefaultCoin"));
        }

        [Fact]
        public void AnEncryptedSaveComesBackAfterARestart()
        {
            InProcess.Fresh();
            UTIL.PreSetStringWithEncrypt("UnitTestSave", "코인 5000, ok");
            UTIL.PreSetIntWithEncrypt("UnitTestInt", -7);
            // The prefs file sits in persistentDataPath, the fresh folder. The plain number must
            // not appear in its text.
            Assert.DoesNotContain("5000", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));

            // Restart keeps GAME_DATA_DIR, so these reads find the file the writes made. The
            // Korean text and the negative int check that non-ASCII characters and the sign
            // survive.
            InProcess.Restart();
            Assert.Equal("코인 5000, ok", UTIL.PreGetStringWithDecrypt("UnitTestSave", null));
            Assert.Equal(-7, UTIL.PreGetIntWithDecrypt("UnitTestInt", 0));
        }

        [Fact]
        public void RC4MatchesTheStandardCipher()
        {
            Assert.Equal(new byte[] { 0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3 },
                RC4Crypt.EnDeCrypt("Key", System.Text.Encoding.ASCII.GetBytes("Plaintext")));
        }
    }
}

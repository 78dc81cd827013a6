// Master data: after a login against the stand-in server, the tables load through
// MasterDataManager.GetMaster_Data as the screens call it, and a changed master version makes the client fetch them again.
using System;
using System.Collections.Generic;
using System.IO;
using ENUM;
using MasterClass;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MasterDataTests : IDisposable
    {
        /// <summary>
        /// The server's data path from before the test; Dispose puts it back so later tests see the
        /// original tables.
        /// </summary>
        readonly string m_SavedServerData;
        /// <summary>
        /// This test's copy of the data; TableFile and ServedTable read and write the tables here.
        /// </summary>
        readonly string m_ServerData;

        // The stand-in serves a copy of its Data/ folder, which a test may change.
        public MasterDataTests()
        {
            Assert.NotNull(GameBoot.ServerUrl);
            m_SavedServerData = GameServer.Server.DataPath;
            // The temp path has the form game-tests/<32 hex digits>/Data; a new GUID per instance
            // keeps two tests from sharing a copy.
            m_ServerData = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Data");
            CopyDirectory(m_SavedServerData, m_ServerData);
            // The server is switched only after the copy is complete, so it never serves a
            // half-copied folder.
            GameServer.Server.DataPath = m_ServerData;
        }

        /// <summary>
        /// Restores the server's path; the temp copy stays on disk.
        /// </summary>
        public void Dispose()
        {
            GameServer.Server.DataPath = m_SavedServerData;
        }

        [Fact]
        public void AfterLoginTheTablesLoadAsTheScreensReadThem()
        {
            // A fresh client data folder has no cached tables, so this first login has to download
            // every one.
            string dataPath = GameBoot.NewDataPath();
            LoginToLobby(dataPath);

            // Every MasterData value except trans_data must have a file named dataPath + DATA +
            // table + ".txt" after login; trans_data is excluded from the check.
            foreach (MasterData table in Enum.GetValues(typeof(MasterData)))
            {
                if (table != MasterData.trans_data)
                    Assert.True(File.Exists(dataPath + MasterDataManager.DATA + table + ".txt"), table + " was not downloaded");
            }

            MasterDataManager master = MasterDataManager.Instance;
            // The expected values come from the JSON the server serves, so the test follows
            // whatever the data folder holds.
            JObject served = ServedTable("user_level_data");
            Dictionary<string, User_Level_Data> userLevel = master.GetMaster_Data<Dictionary<string, User_Level_Data>>(MasterData.user_level_data);
            // The served object's top-level key count must equal the entry count of the loaded
            // dictionary, so no row was dropped or added.
            Assert.Equal(served.Count, userLevel.Count);
            Assert.Equal((int)served["2"]["exp"], userLevel["2"].exp);
            Assert.Equal((string)ServedTable("item_data")["10001"]["name"], master.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data)["10001"].name);
            Assert.Equal((float)ServedTable("character_data")["1001"]["hp"], master.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data)["1001"].hp);
            // Some tables load as one object rather than a dictionary keyed by id, so the field is
            // read straight off the result.
            Assert.Equal((int)ServedTable("game_settings_table_data")["user_level_max"], master.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data).user_level_max);
            Assert.Equal((string)ServedTable("area_data")["area_of_stage"]["main_0101"], master.GetMaster_Data<Area_Data>(MasterData.area_data).area_of_stage["main_0101"]);
            // GameAPI's GetMaster_Data_Sometimes must hand out the same user level values as
            // MasterDataManager.
            Assert.Equal(userLevel["2"].exp, GameAPI.Instance.GetMaster_Data_Sometimes().user_level_data["2"].exp);

            // The lobby's exp label ends in "/ " plus the level-2 exp in N0 format, which uses the
            // current culture's group separator; 1200 would print as "1,200" under a
            // comma-grouping culture.
            Assert.EndsWith("/ " + userLevel["2"].exp.ToString("N0"), UnityEngine.Object.FindObjectOfType<GameLobby_Top>().exp_Text.text);
        }

        [Fact]
        public void AChangedMasterVersionMakesTheClientFetchTheTablesAgain()
        {
            // The same dataPath is reused at 75, so the second boot starts with the tables this
            // login caches.
            string dataPath = GameBoot.NewDataPath();
            LoginToLobby(dataPath);
            // This proves the default table is not already 4321, so passing at 76 shows the client
            // really picked up the new file.
            Assert.NotEqual(4321, MasterDataManager.Instance.GetMaster_Data<Dictionary<string, User_Level_Data>>(MasterData.user_level_data)["2"].exp);

            // Two served tables are rewritten in this test's copy only: level 2 needs 4321 exp and
            // item 10001 is renamed.
            JObject userLevel = ServedTable("user_level_data");
            userLevel["2"]["exp"] = 4321;
            File.WriteAllText(TableFile("user_level_data"), userLevel.ToString());
            JObject items = ServedTable("item_data");
            items["10001"]["name"] = "Grand AP Potion";
            File.WriteAllText(TableFile("item_data"), items.ToString());

            // The second login on the old dataPath still holds the cached tables; the client shows
            // the new values only if it fetches again.
            Player.PlayerHost host = LoginToLobby(dataPath);
            Assert.Equal(4321, MasterDataManager.Instance.GetMaster_Data<Dictionary<string, User_Level_Data>>(MasterData.user_level_data)["2"].exp);
            Assert.Equal("Grand AP Potion", MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data)["10001"].name);
            Assert.EndsWith("/ " + 4321.ToString("N0"), UnityEngine.Object.FindObjectOfType<GameLobby_Top>().exp_Text.text);

            // the bag opened from the lobby names the player's items from the new table
            Assert.True(EngineHost.Click(GameBoot.Find<GameLobby_Bottom>().box_btn));
            // Gives the bag time to open and fill before its contents are read.
            host.Wait(2f);
            // Show lists each object path, two spaces, then its quoted text, so this checks the
            // bag's name label for item 10001.
            Assert.Contains("/10001/nameText  \"Grand AP Potion\"", host.Show());
        }

        // Boots the game on dataPath (kept between boots, as a phone keeps its files) and logs in to the lobby.
        static Player.PlayerHost LoginToLobby(string dataPath)
        {
            // Booting on an existing dataPath keeps whatever files an earlier boot wrote there.
            Player.PlayerHost host = GameBoot.Start(null, dataPath);
            GameBoot.EnterLobby(host);
            return host;
        }

        string TableFile(string table)
        {
            // A served table lives at <copy>/<GameServer.MasterData.FOLDER>/<table>.json.
            return Path.Combine(m_ServerData, GameServer.MasterData.FOLDER, table + ".json");
        }

        JObject ServedTable(string table)
        {
            // The file is read fresh on every call, so it reflects any rewrite made earlier in the
            // test.
            return JObject.Parse(File.ReadAllText(TableFile(table)));
        }

        /// <summary>
        /// A recursive copy. File.Copy throws if the target file exists, so the target must be a
        /// new folder, as the GUID path is.
        /// </summary>
        static void CopyDirectory(string from, string to)
        {
            // Directory.CreateDirectory also creates missing parents, such as the game-tests and
            // GUID levels.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}

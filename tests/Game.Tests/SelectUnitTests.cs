// The team pickers (Popup_SelectUnit): the arena's attack team (the party in use) and defence team (party 6) and the
// event boss's team (party 9) list the player's units; a unit added or taken out is saved by the server on closing and
// shown so when the picker opens again.
using System;
using System.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class SelectUnitTests
    {
        /// <summary>
        /// Reads a party's unit ID list from server state as ints; empty slots are 0.
        /// </summary>
        static int[] Party(GameServer.Player player, string team)
        {
            return player.State["player/party"]["party_data"][team].Select(t => (int)t).ToArray();
        }

        /// <summary>
        /// Opens a team picker, toggles the given unit's select button, then closes the picker; the
        /// server is checked only after close.
        /// </summary>
        static void Pick(PlayerHost host, string opener, string unit)
        {
            Assert.True(host.Click(opener), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/listRoot_obj/" + unit + "/select_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/close_btn"), host.Show());
        }

        [Fact]
        public void TheAttackDefenceAndEventBossTeamsAreSavedAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "selectunit-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                // The second mission entry's confirm leads to the arena screen used below; the
                // wait lets it load.
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/2/confirm_Btn"), host.Show());
                host.Wait(2f);

                Pick(host, "MainCamera/Canvas/Arena_Main/teamBtnObj", "1003");
                // Adding 1003 fills the next slot of the party in use (party 1): 1001, 1002, 1003,
                // then two empty 0 slots.
                Assert.Equal(new[] { 1001, 1002, 1003, 0, 0 }, Party(player, "1"));
                Pick(host, "MainCamera/Canvas/Arena_Main/defenseTeamBtnObj", "1002");
                // Clicking 1002 in the defence team removes it, leaving 1001 and four empty 0
                // slots in party 6.
                Assert.Equal(new[] { 1001, 0, 0, 0, 0 }, Party(player, "6"));
                // Reopened, the picker shows the saved team: 1 of 5 used, 1001 marked "In team"
                // and 1002 offered as "Add".
                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/defenseTeamBtnObj"), host.Show());
                string shown = host.Show();
                Assert.Contains("Popup_SelectUnit/useCount_obj/Value_Text  \"1 / 5\"", shown);
                Assert.Contains("Popup_SelectUnit/listRoot_obj/1001/select_btn/Btn_Text  \"In team\"", shown);
                Assert.Contains("Popup_SelectUnit/listRoot_obj/1002/select_btn/Btn_Text  \"Add\"", shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/close_btn"), shown);
                // Two back clicks return to the lobby so the event boss button can be reached.
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventBossBtn"), host.Show());
                Pick(host, "MainCamera/Canvas/EventBoss_Main/unitBtn", "1003");
                // Party 9 saves the event boss team, and the screen's third frame (index 2) shows
                // the added unit 1003.
                Assert.Equal(new[] { 1001, 1002, 1003, 0, 0 }, Party(player, "9"));
                Assert.Equal("1003", GameBoot.Find<EventBoss_Main>().characterFrames[2].ID);
                // The joined error list is the failure message, so any engine errors are printed.
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

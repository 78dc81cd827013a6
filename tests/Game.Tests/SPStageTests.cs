// A new player takes the gold challenge from the lobby's challenge menu: its first difficulty is fought and won
// (SPStageFinish shows the gold), the server pays it and marks it cleared, and back on the list it is swept for one
// more of the day's fights; the fragment challenge lists its stages (stage_data type 23), and its first is fought (the
// win reported as a dungeon's, its unit's fragments shown and paid; back on the list its three stars are lit, the next
// difficulty's not) and swept.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests the two special challenge lists reached from the lobby's improve button; both win a
    /// fight, then sweep the same slot.
    /// </summary>
    public class SPStageTests
    {
        // Which of a difficulty slot's stars are lit.
        static bool[] Stars(PlayerHost host, string nth)
        {
            // nth is a clone's index suffix such as "#1", chosen from the difficulty slots cloned
            // under SPStage_Main.
            Transform stars = host.Find("MainCamera/Canvas/SPStage_Main/stageOneSlot_obj(Clone)" + nth + "/star_obj").transform;
            // A star is lit only when its Image's sprite name equals CONST.LIGHT_STAR_SPRITE_NAME;
            // a star with no sprite counts as unlit because of the ?. access.
            return Enumerable.Range(0, stars.childCount).Select(i => stars.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite?.name == CONST.LIGHT_STAR_SPRITE_NAME).ToArray();
        }

        [Fact]
        public void TheGoldChallengeIsFoughtFinishedAndSwept()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sp-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Gold is read as long here, and later checks add to this starting value.
                long gold = (long)player.UserData["gold"];
                // Without an index suffix the path matches the first cloned slot, so the start and
                // sweep clicks both hit the first difficulty.
                const string slot = "MainCamera/Canvas/SPStage_Main/stageOneSlot_obj(Clone)/start_btn";

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/improve_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/ImproveMenu/gold_challenge_btn"), host.Show());
                // The day's fight limit starts at 2 of 2.
                Assert.Contains("SPStage_Main/limit_obj/Value_Text  \"2 / 2\"", host.Show());
                Assert.True(host.Click(slot), host.Show());
                // Forty seconds lets the battle end and the finish pop-up open.
                host.Wait(40f);
                Assert.Contains("Popup_SPStageFinish/gold_text  \"+1000\"", host.Show());
                // The server's dungeon record under key 1; its state entries are checked for the
                // values the win leaves.
                JObject dungeon = (JObject)player.State["dungeon"]["1"];
                Assert.Equal(2, (int)dungeon["state"]["1"]);
                Assert.Equal(1, (int)dungeon["state"]["2"]);
                Assert.Equal(gold + 1000, (long)player.UserData["gold"]);

                // After the finish pop-up closes, the same slot's button reads "Sweep" because the
                // difficulty has been won.
                Assert.True(host.Click("MainCamera/Canvas/Popup_SPStageFinish/tap_btn"), host.Show());
                host.Wait(3f);
                Assert.Contains("SPStage_Main/stageOneSlot_obj(Clone)/start_btn/Text  \"Sweep\"", host.Show());
                Assert.True(host.Click(slot), host.Show());
                host.Wait(3f);
                Assert.Contains("Popup_SPStageSweepResult/rewardOneSlot_obj(Clone)/gold_text  \"+ 1000\"", host.Show());
                // Worked numbers: the fight paid 1000 and the sweep another 1000, so the total is
                // gold + 2000, and the fights left go 2 to 1 to 0.
                Assert.Equal(gold + 2000, (long)player.UserData["gold"]);
                Assert.Equal(0, (int)dungeon["fights"]);
                // The joined error list is the failure message, so any engine errors are printed.
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheFragmentChallengeIsListedFoughtAndSwept()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sp-frag-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                const string slot = "MainCamera/Canvas/SPStage_Main/stageOneSlot_obj(Clone)/start_btn";

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/improve_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/ImproveMenu/frag_challenge_btn"), host.Show());
                // The fragment list's first slot is the stage named Bran's Trial.
                Assert.Contains("SPStage_Main/stageOneSlot_obj(Clone)/stageName_text  \"Bran's Trial\"", host.Show());
                Assert.True(host.Click(slot), host.Show());
                host.Wait(40f);
                // The win pays 3 fragments of unit 1002, shown on the finish pop-up and stored by
                // the server.
                Assert.Contains("Popup_SPStageFinish/reward_obj(Clone)/frag_1002/countText  \"3\"", host.Show());
                Assert.Equal(3, (int)player.State["player/item"]["item_data"]["frag_1002"]);

                Assert.True(host.Click("MainCamera/Canvas/Popup_SPStageFinish/tap_btn"), host.Show());
                host.Wait(3f);
                // After the win, difficulty 1 has all three stars lit and difficulty 2 has none.
                Assert.Equal(new[] { true, true, true }, Stars(host, "#1"));
                Assert.Equal(new[] { false, false, false }, Stars(host, "#2"));
                Assert.True(host.Click(slot), host.Show());
                host.Wait(3f);
                Assert.Contains("Popup_SPStageSweepResult/rewardOneSlot_obj(Clone)/frag_1002/countText  \"3\"", host.Show());
                // The sweep adds another 3, so 3 + 3 = 6 are held.
                Assert.Equal(6, (int)player.State["player/item"]["item_data"]["frag_1002"]);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// The event PvP runs from the lobby's PvP button: its board shows the fights left and the server's players ranked by
// score, and the units of their event teams ranked; with no fight left the start button buys fights with quartz; a
// fight against the nearest other player (whose Bran fills its side's energy and spends it on its skill) is fought to
// its end and the server keeps its result; the fight mission's reward is claimed.
using System;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class EventPvpTests
    {
        [Fact]
        public void AnEventPvpFightIsFoughtItsMissionClaimedAndFightsBought()
        {
            string platformId = "eventpvp-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", platformId);
                JObject pvp = (JObject)player.State["event/pvp_info"]["pvp_data"];
                int gold = (int)player.UserData["gold"];

                // The day's fights spent: the start button buys event_pvp_get_count more for 50 quartz.
                pvp["fight_times"] = 0;
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/pvpBtn"), host.Show());
                Assert.Contains("EventPvp_Main/scrollRect/content/rankObj(Clone)/rankText  \"1st\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/EventPvp_Main/unitRankBtn"), host.Show());
                Assert.Contains("Popup_EventPvpUnitRanking/charObjs[8]/Rank/Rank_Text  \"9th\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventPvpUnitRanking/closeBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/EventPvp_Main/startBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyEventPvpEnergy/buyBtn"), host.Show());
                Assert.Equal(5, (int)pvp["fight_times"]);
                Assert.Equal(250, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.Contains("EventPvp_Main/energyText  \"5 / 5\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/EventPvp_Main/startBtn"), host.Show());
                Assert.Equal("Gameplay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.True(GameBoot.EnemyEnergyRoseAndFell(host, 95f));
                Assert.Equal(1, (int)pvp["win_count"] + (int)pvp["lose_count"]);
                Assert.Contains("EventPvp_Main/energyText  \"4 / 5\"", host.Show());
                Assert.Contains("EventPvp_Main/playerInfoObj/Score_Text  \"" + pvp["score"] + "\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/EventPvp_Main/missionBtn"), host.Show());
                Assert.Contains("missionObj(Clone)/nameText  \"Event PvP: fight 1 time(s)\"", host.Show());
                Assert.Contains("missionObj(Clone)/receiveBtn/Btn_Text  \"Receive\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventPvpMission/missionObj(Clone)/receiveBtn"), host.Show());
                Assert.Equal(gold + 500, (int)player.UserData["gold"]);
                Assert.Contains("missionObj(Clone)/receiveBtn/Btn_Text  \"Received\"", host.Show());
                Assert.Equal("ep_1", (string)player.State["event/pvp"]["claimed"][0]);
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

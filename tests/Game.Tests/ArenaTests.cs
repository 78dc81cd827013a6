// The player goes from the lobby's missions to the arena, sees the players of the server ranked above as challenge
// targets with their rank and power, and challenges one: the server spends a challenge and the battle scene loads; the
// fight against the weaker team (whose Bran fills its side's energy and spends it on its skill) is won over game time,
// the server swaps the two ranks, the result pop-up shows the win and leads back to the arena, which shows the new rank.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ArenaTests
    {
        [Fact]
        public void TheArenaListsTheServersPlayersAndAChallengeSpendsOneAndStartsTheBattle()
        {
            string id = Guid.NewGuid().ToString("N");
            // The stand-in clears its players when it starts: started before the other players are made.
            Assert.NotNull(GameBoot.ServerUrl);
            GameServer.Player strong = GameServer.Players.Create("S1", "arena-test-strong-" + id);
            strong.State["player/unit"]["unit_data"]["1001"]["power"] = 9000;
            GameServer.Player weak = GameServer.Players.Create("S1", "arena-test-weak-" + id);
            weak.State["player/party"]["party_data"]["1"] = new Newtonsoft.Json.Linq.JArray(1003, 0, 0, 0, 0);
            weak.State["player/party"]["party_data"]["3"] = new Newtonsoft.Json.Linq.JArray(1002, 0, 0, 0, 0);
            try
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "arena-test-" + id);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player self = GameServer.Players.Find("S1", "arena-test-" + id);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/2/confirm_Btn"), host.Show());
                host.Wait(3f);
                string shown = host.Show();
                int weakRank = (int)weak.State["arena"]["rank"];
                Assert.Contains("Arena_Main/" + strong.Uid + "/Power/Value_Text  \"9299\"", shown);
                Assert.Contains("Arena_Main/" + weak.Uid + "/PlayerName_Text  \"Player" + weak.Uid + "\"", shown);
                Assert.Contains("Arena_Main/" + weak.Uid + "/TextRank/Value_Text  \"" + weakRank + "\"", shown);
                Assert.Contains("Arena_Main/titleRankObj/Value_Text  \"" + (weakRank + 1) + "\"", shown);
                Assert.Contains("Arena_Main/challengeTimesObj/Value_Text  \"5 / 5\"", shown);

                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/" + weak.Uid + "/Challenge_Btn"), shown);
                host.Wait(3f);
                Assert.Equal(4, (int)self.State["arena"]["remaining_count"]);
                Assert.Equal(weak.Uid, (string)self.State["arena"]["target"]);
                Assert.Equal("Gameplay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(weakRank.ToString(), DataManager.Instance.GetLastAreanEnemy().rank);
                Assert.Empty(UnityEngine.EngineHost.Errors);

                // The weak team's arena team (pk_team_number 3), Bran, fills its side's energy and spends it on its skill.
                Assert.True(GameBoot.EnemyEnergyRoseAndFell(host, 60f));
                Assert.Equal(GameplayManager.State.Clear, MonoBehaviourSingleton<GameplayManager>.Instance.GameState);
                Assert.Equal(weakRank, (int)self.State["arena"]["rank"]);
                Assert.Equal(weakRank + 1, (int)weak.State["arena"]["rank"]);
                Assert.Single(weak.State["arena"]["report"]);
                shown = host.Show();
                Assert.Contains("Popup_ArenaBattleResult/enemyPlayerNameText  \"Player" + weak.Uid + "\"", shown);
                Assert.True(GameBoot.Find<Popup_ArenaBattleResult>().lightObj.activeSelf, shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_ArenaBattleResult"), shown);
                host.Wait(5f);
                Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Contains("Arena_Main/titleRankObj/Value_Text  \"" + weakRank + "\"", host.Show());
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

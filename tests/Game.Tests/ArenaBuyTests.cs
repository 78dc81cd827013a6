// In the arena the change button shows the next players above the player's rank, kept by the server; when the day's
// challenges are used up the same button buys one more with quartz, and the challenges shown go up by one.
using System;
using System.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ArenaBuyTests
    {
        [Fact]
        public void TheChangeButtonShowsTheNextPlayersAndBuysAChallengeWhenNoneIsLeft()
        {
            // A fresh id per run keeps this player's platform id and the other players' names
            // unique.
            string id = Guid.NewGuid().ToString("N");
            Assert.NotNull(GameBoot.ServerUrl);
            // Six players on S1, made before boot; the test tells which of them the arena lists by
            // the Uid in the shown paths.
            GameServer.Player[] others = Enumerable.Range(0, 6).Select(i => GameServer.Players.Create("S1", "arenabuy-test-" + i + "-" + id)).ToArray();
            try
            {
                // Start logs in under this id, which is how self is then found on S1 by the same
                // name.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "arenabuy-test-" + id);
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player self = GameServer.Players.Find("S1", "arenabuy-test-" + id);

                // Each assert passes host.Show() as its message, so a failed click prints the
                // whole shown scene.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                // Mission entry 2 opens the arena; the waits give game time for the server's
                // answers and the panels to appear.
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/2/confirm_Btn"), host.Show());
                host.Wait(3f);
                string shown = host.Show();
                // First batch: others[5] is listed and others[2] isn't; after one change others[2]
                // and others[0] are listed and others[5] isn't.
                Assert.Contains("Arena_Main/" + others[5].Uid + "/PlayerName_Text", shown);
                Assert.DoesNotContain("Arena_Main/" + others[2].Uid + "/", shown);

                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/changeBatchBtnObj"), shown);
                host.Wait(2f);
                shown = host.Show();
                Assert.Equal(1, (int)self.State["arena"]["batch"]);
                // Assert.True with Contains keeps the whole shown text as the message; the rank
                // shown must equal the one the server holds for others[2].
                Assert.True(shown.Contains("Arena_Main/" + others[2].Uid + "/TextRank/Value_Text  \"" + (int)others[2].State["arena"]["rank"] + "\""), shown);
                Assert.Contains("Arena_Main/" + others[0].Uid + "/PlayerName_Text", shown);
                Assert.DoesNotContain("Arena_Main/" + others[5].Uid + "/", shown);

                // The day's challenges spent: the next change shows none left and the button turns to buying.
                self.State["arena"]["remaining_count"] = 0;
                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/changeBatchBtnObj"), shown);
                host.Wait(2f);
                Assert.Contains("Arena_Main/challengeTimesObj/Value_Text  \"0 / 5\"", host.Show());
                // With none left, the same button opens a confirmation pop-up, whose right_Button
                // confirms the purchase.
                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/changeBatchBtnObj"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                host.Wait(2f);
                Assert.Equal(1, (int)self.State["arena"]["remaining_count"]);
                Assert.Equal(1, (int)self.State["arena"]["buy_count"]);
                // The asserts expect 300 free quartz less 15 for this first purchase: 285.
                Assert.Equal(300 - 15, (int)self.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.Contains("Arena_Main/challengeTimesObj/Value_Text  \"1 / 5\"", host.Show());
                // Any error logged during the run fails the test, with the errors listed one per
                // line.
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                // Cleared even on failure, so the next test doesn't boot as this player.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// The player sweeps stage 1-1, held cleared with three stars: stage map -> stage 1-1 -> confirm -> sweep once; the
// server takes the stage's AP, pays its gold, exp and drops and counts the sweep, and the result pop-up shows them.
using System;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SweepTests
    {
        [Fact]
        public void AStageClearedWithThreeStarsIsSweptOnceFromItsConfirmAndItsRewardsShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "sweep-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Marks stage 1-1 cleared with three stars by editing the server's state directly,
                // so no battle is needed. This same object is read again later for the sweep
                // count.
                JObject cleared = (JObject)player.State["player/stage"]["stage_data"]["1"]["stage"]["main_0101"];
                cleared["is_finished"] = true;
                cleared["evaluate"] = new JArray(1, 1, 1);
                // Gold is read as long here, while exp is read as int.
                long gold = (long)player.UserData["gold"];
                int exp = (int)player.UserData["exp"];
                JToken ore = player.State["player/item"]["item_data"]["40001"];
                // A new player may have no ore entry, which then counts as 0.
                int oreCount = ore == null ? 0 : (int)ore;

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/main_0101"), host.Show());
                // A single sweep straight from the confirm pop-up, without entering battle.
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/sweepNode/sweepBtnNodeObj/sweepOnceBtnObj"), host.Show());
                host.Wait(3f);

                // A sweep costs the same 6 AP as entering the stage: 60 becomes 54.
                Assert.Equal(60 - 6, (int)player.UserData["ap"]);
                // Each sweep pays +100 gold, +10 exp and 2 of item 40001.
                Assert.Equal(gold + 100, (long)player.UserData["gold"]);
                Assert.Equal(exp + 10, (int)player.UserData["exp"]);
                Assert.Equal(oreCount + 2, (int)player.State["player/item"]["item_data"]["40001"]);
                Assert.Equal(1, (int)cleared["sweep_count"]);
                string shown = host.Show();
                // The result pop-up puts a space after the plus sign.
                Assert.Contains("Popup_StageSweepResult/gold_text  \"+ 100\"", shown);
                Assert.Contains("Popup_StageSweepResult/exp_text  \"+ 10\"", shown);
                // The dropped item appears in the result as a clickable entry named by its id.
                Assert.Contains("Popup_StageSweepResult/40001  click", shown);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

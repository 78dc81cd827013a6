// Stage 1-1 held cleared with three stars: on the stage map, chapter 1's star box (3 stars) is claimed once, its items
// shown and paid by the server, and then shows opened; the area box, whose stage 1-3 is not cleared, cannot be opened.
using System;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TreasureBoxTests
    {
        [Fact]
        public void TheStarBoxIsClaimedOnceAndTheUnreachedAreaBoxStaysShut()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "box-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // This is the same direct edit as in the sweep test: stage 1-1 counts as cleared
                // with all three stars, which the 3-star box needs.
                JObject cleared = (JObject)player.State["player/stage"]["stage_data"]["1"]["stage"]["main_0101"];
                cleared["is_finished"] = true;
                cleared["evaluate"] = new JArray(1, 1, 1);
                long gold = (long)player.UserData["gold"];

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
                // The area box ab_1 comes first. Its stage 1-3 is not cleared, so its pop-up
                // offers only "Close".
                Assert.True(host.Click("MainCamera/Canvas/Stage_Main/ab_1"), host.Show());
                Assert.Contains("Popup_TreasureBoxConfirm/confirmBtnObj/Text  \"Close\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_TreasureBoxConfirm/confirmBtnObj"), host.Show());
                // Closing it claimed nothing, and the server's claimed list is still empty.
                Assert.Empty((JArray)player.State["player/stage_treasure_info"]["treasure_data"]);

                Assert.True(host.Click("MainCamera/Canvas/Stage_Bottom/sb_1"), host.Show());
                // Confirming the star box claims it; the two-second wait lets the reward come
                // back.
                Assert.True(host.Click("MainCamera/Canvas/Popup_TreasureBoxConfirm/confirmBtnObj"), host.Show());
                host.Wait(2f);
                // The obtain pop-up shows 2 of item 10001, and the server adds 500 gold.
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10001/countText  \"2\"", host.Show());
                // The server records the claim by the box's id.
                Assert.Equal("sb_1", (string)player.State["player/stage_treasure_info"]["treasure_data"][0]);
                Assert.Equal(gold + 500, (long)player.UserData["gold"]);
                // The obtain pop-up is closed before the box on the map can be clicked again.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                // Reopening the claimed box shows "Opened" in place of the claim button.
                Assert.True(host.Click("MainCamera/Canvas/Stage_Bottom/sb_1"), host.Show());
                Assert.Contains("Popup_TreasureBoxConfirm/confirmBtnObj/Text  \"Opened\"", host.Show());
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

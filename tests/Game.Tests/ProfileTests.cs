// The player edits their profile from the lobby: player info -> typed introduction; change leader -> another unit ->
// close; the server keeps both and the pop-up shows them when opened again.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Edits the introduction and leader through the player info pop-up, then reopens it to check
    /// they were kept.
    /// </summary>
    public class ProfileTests
    {
        [Fact]
        public void AnIntroductionAndALeaderSetInPlayerInfoAreKeptByTheServerAndShownWhenReopened()
        {
            // Fresh player per run, so the introduction and leader start at their defaults.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "profile-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/playerInfo_btn"), host.Show());
                // Typing into the field is enough to send the introduction; no separate save
                // button is clicked.
                Assert.True(host.Type("MainCamera/Canvas/Popup_PlayerInfo/introduction_field", "HelloThere"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_PlayerInfo/editLeader_btn"), host.Show());
                // Picks unit 1002 from the unit list as the new leader.
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/listRoot_obj/1002/select_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectUnit/close_btn"), host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The introduction is stored on the server as signature and the leader as
                // leader_unit.
                Assert.Equal("HelloThere", (string)player.UserData["signature"]);
                Assert.Equal(1002, (int)player.UserData["leader_unit"]);

                // Closing and reopening the pop-up makes it show what it loads, not text left over
                // from typing.
                Assert.True(host.Click("MainCamera/Canvas/Popup_PlayerInfo/close_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/playerInfo_btn"), host.Show());
                Assert.Contains("Popup_PlayerInfo/introduction_field  input \"HelloThere\"", host.Show());
                // The leader icon's ID is the unit id as a string.
                Assert.Equal("1002", GameBoot.Find<Popup_PlayerInfo>().leaderIcon_image.ID);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

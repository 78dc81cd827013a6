// The player puts a soul on a unit from the lobby: training menu -> souls -> the unit's exclusive soul -> equip; the
// server keeps the soul on the unit's first space, and the soul screen shows it there with the stat it adds.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoulTests
    {
        [Fact]
        public void TheSoulEquippedOnAUnitIsKeptByTheServerAndShownOnItsSpace()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soul-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());
                Assert.Contains("Soul_Main/exclusiveMain_Obj/exclusive_Obj[0]/soulName_Text  \"Soul of Flame\"", host.Show());
                Assert.Contains("Soul_Main/SoulBoard_Obj[0]/emptyorLock_Obj  click", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/exclusiveMain_Obj/exclusive_Obj[0]/action_Btn"), host.Show());
                Assert.Contains("Soul_Main/SoulBoard_Obj[0]/60001/nameText  \"Soul of Flame\"", host.Show());
                Assert.Contains("Soul_Main/plusValue_Obj(Clone)/Value_Text", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(1001, (int)player.State["player/get_soul_list"]["soul_data"]["1"]["unit_id"]);
                Assert.Equal(1, (int)player.State["player/get_soul_list"]["soul_data"]["1"]["space"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// The player levels up a unit's first skill from the lobby: party -> forging -> skill tab -> level up; the server
// takes a skill point and the gold that skill_level_data asks (scaled by the unit's talent) and keeps the new level,
// and the forging screen shows it.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SkillUpTests
    {
        [Fact]
        public void TheSkillLevelledUpIsPaidInGoldAndASkillPointKeptByTheServerAndShown()
        {
            string platformId = "skillup-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                // a unit of level 5: its skills (level 1) can go up to the unit's level
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                player.State["player/unit"]["unit_data"]["1001"]["lv"] = 5;
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/charForging_btn"), host.Show());
                host.Wait(1f);
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_btn"), host.Show());
                host.Wait(1f);
                Assert.Contains("skills_btn[0]/skillLevel_Obj/SkillLevel_Text  \"1\"", host.Show());
                Assert.Contains("skills_btn[0]/goldCost_text  \"220\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/skillUp_obj/charSkillUp/skills_btn[0]/up_btn"), host.Show());
                host.Wait(1f);
                Assert.Contains("skills_btn[0]/skillLevel_Obj/SkillLevel_Text  \"2\"", host.Show());
                Assert.Contains("skills_btn[0]/goldCost_text  \"330\"", host.Show());
                Assert.Contains("charSkillUp/skill_obj/Value_Text  \"0/20\"", host.Show());

                Assert.Equal(2, (int)player.State["player/unit"]["unit_data"]["1001"]["skill_info"][0]);
                Assert.Equal(5000 - 220, (int)player.UserData["gold"]);
                Assert.Equal(1 - 1, (int)player.UserData["skill_point"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

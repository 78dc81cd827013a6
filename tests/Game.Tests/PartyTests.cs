// The player puts a unit into the party from the lobby: party -> an empty slot -> a unit -> use -> back; the
// server keeps the party and the party screen shows it when opened again; a member is not offered twice. From the
// members screen a unit's detail adds it to the party and removes it again, the list sorting the members first.
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PartyTests
    {
        [Fact]
        public void AUnitPutIntoAnEmptySlotIsKeptByTheServerAndShownWhenThePartyIsOpenedAgain()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "party-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.Contains("Party_Main/name_Text  \"Aria\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Bot/2"), host.Show());
                // a party member has no use button, an empty filler card no buttons at all
                Assert.DoesNotContain("PartyUnitSelect_Main/0/HaveChar/unused_Obj/use_Obj", host.Show());
                Assert.DoesNotContain("PartyUnitSelect_Main/character_Obj(Clone)/", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/2/HaveChar/unused_Obj/use_Obj"), host.Show());
                Assert.Contains("Party_Main/name_Text  \"Cyra\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(new[] { 1001, 1002, 1003, 0, 0 }, player.State["player/party"]["party_data"]["1"].Select(t => (int)t).ToArray());

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Bot/2"), host.Show());
                Assert.Contains("Party_Main/name_Text  \"Cyra\"", host.Show());
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AUnitIsAddedAndRemovedFromItsDetailOnTheMembersScreen()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "party-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                const string USE = "MainCamera/Canvas/PartyUnitSelect_Main/detailFrame_Obj/ButtonRect/use_Btn";

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                host.Wait(1f);
                // no unit chosen, no detail buttons
                Assert.DoesNotContain("PartyUnitSelect_Main/detailFrame_Obj", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/3/HaveChar/charDetail_Btn"), host.Show());
                Assert.Contains("ButtonRect/use_Btn/Title_Text  \"Add\"", host.Show());
                Assert.True(host.Click(USE), host.Show());
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.Equal(new[] { 1001, 1002, 101, 0, 0 }, player.State["player/party"]["party_data"]["1"].Select(t => (int)t).ToArray());
                // Eve is stamped as a member and sorted before Cyra
                string show = host.Show();
                Assert.True(show.IndexOf("PartyUnitSelect_Main/3/name_Text") < show.IndexOf("PartyUnitSelect_Main/2/name_Text"), show);

                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/3/HaveChar/charDetail_Btn"), host.Show());
                Assert.Contains("ButtonRect/use_Btn/Title_Text  \"In team\"", host.Show());
                Assert.True(host.Click(USE), host.Show());
                Assert.Equal(new[] { 1001, 1002, 0, 0, 0 }, player.State["player/party"]["party_data"]["1"].Select(t => (int)t).ToArray());
                show = host.Show();
                Assert.True(show.IndexOf("PartyUnitSelect_Main/2/name_Text") < show.IndexOf("PartyUnitSelect_Main/3/name_Text"), show);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

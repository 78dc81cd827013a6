// The player raises a soul's star from the soul screen: training menu -> souls -> the worn soul on the board -> combine
// -> combine; the server turns two spare copies into one soul a star higher and takes the gold the screen showed, and
// the soul list sorted by star shows the new soul at the higher star; with no spare copy left a combine is refused with
// the game's message. The combine pop-up's universal fragments trade all the fragments held for souls at the exchange
// rate shown, kept by the server and shown by the open pop-ups; with none left an exchange is refused with the game's
// message.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SoulStarTests
    {
        [Fact]
        public void TwoSpareSoulsCombineIntoOneAStarHigherKeptByTheServerAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soulstar-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                int gold = (int)player.UserData["gold"];

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/exclusiveMain_Obj/exclusive_Obj[0]/action_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[0]/60001"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/combine_Btn"), host.Show());
                Assert.Contains("Popup_SoulCombine/needCoin_Text  \"100\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulCombine/combine_Btn"), host.Show());
                // no spare copy left: the server refuses and the game shows its message (a toast: clicked without settling)
                Assert.True(EngineHost.Click(GameBoot.Find<Popup_SoulCombine>().combine_Btn));
                EngineHost.RunFor(0.5f);
                Assert.Contains("Popup_ToastMessage/message_Text  \"" + ElneRo.Localization.GetString("2803") + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulCombine/close_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/sort_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/sortlist_obj/starSort_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/soul_Obj(Clone)"), host.Show());
                Assert.Contains("Popup_SoulSelect/targetSoul/have_Obj/60001/plusValue_Text  \"+2\"", host.Show());
                Assert.Contains("Popup_SoulSelect/plusValue_Obj(Clone)/beforeValue_Text  \"+2%\"", host.Show());

                JObject souls = (JObject)player.State["player/get_soul_list"]["soul_data"];
                Assert.Equal(new[] { 1, 2 }, souls.Properties().Select(s => (int)s.Value["star"]).OrderBy(s => s));
                Assert.Equal(1001, (int)souls["1"]["unit_id"]);
                Assert.Equal(gold - 100, (int)player.UserData["gold"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void UniversalFragmentsAreExchangedForSoulsKeptByTheServer()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "soulstar-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/practice_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PracticeMenu_Main/soul_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/exclusiveMain_Obj/exclusive_Obj[0]/action_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Soul_Main/SoulBoard_Obj[0]/60001"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulSelect/combine_Btn"), host.Show());
                Assert.Contains("Popup_SoulCombine/ownCount_Text  \"" + ElneRo.Localization.GetString("030000033", 2) + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulCombine/universal_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulExchange/max_Btn"), host.Show());
                Assert.Contains("Popup_SoulExchange/60001/countText  \"4\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulExchange/confirm_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExchangeSoulConfirm/confirm_Btn"), host.Show());
                Assert.DoesNotContain("Popup_ExchangeSoulConfirm", host.Show());
                Assert.Contains("Popup_SoulExchange/soul_universal/countText  \"0\"", host.Show());
                Assert.Contains("Popup_SoulCombine/ownCount_Text  \"" + ElneRo.Localization.GetString("030000033", 6) + "\"", host.Show());
                // no fragment left: a second exchange is refused with the game's message
                Assert.True(host.Click("MainCamera/Canvas/Popup_SoulExchange/confirm_Btn"), host.Show());
                Assert.True(EngineHost.Click(GameBoot.Find<Popup_ExchangeSoulConfirm>().confirm_Btn));
                EngineHost.RunFor(0.5f);
                Assert.Contains("Popup_ToastMessage/message_Text  \"" + ElneRo.Localization.GetString("015000043") + "\"", host.Show());

                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JObject souls = (JObject)player.State["player/get_soul_list"]["soul_data"];
                Assert.Equal(7, souls.Properties().Count(s => (string)s.Value["item_id"] == "60001" && (int)s.Value["star"] == 1));
                Assert.Equal(0, (int)player.State["player/item"]["item_data"]["soul_universal"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

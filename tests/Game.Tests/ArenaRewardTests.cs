// In the arena the hall of fame lists the server's best ranks, and the rewards pop-up lists the arena missions: a
// reached-rank mission (shown with its target and rank, no progress bar) is claimed by its button, then receive-all claims the other done one and leaves the undone one;
// the server pays the honor and keeps them claimed; the honor shop sells its goods for that honor, its line showing what is left.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class ArenaRewardTests
    {
        [Fact]
        public void TheHallOfFameListsTheTopRanksAndTheArenaMissionsAreClaimedOneAndAll()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "arenareward-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player self = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/2/confirm_Btn"), host.Show());
                host.Wait(3f);

                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/hallOfFameBtnObj"), host.Show());
                GameServer.Player first = GameServer.Players.All.First(p => p.ServerNumber == "S1" && p.State.ContainsKey("arena") && (int)p.State["arena"]["rank"] == 1);
                Assert.Contains("Arena_Main/" + first.Uid + "/TextureRank/Text  \"No.1\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/rewarBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ArenaChallengeReward/highestRewardTabObj"), host.Show());
                Assert.False(host.Find("MainCamera/Canvas/Popup_ArenaChallengeReward/pk_h1").GetComponent<ArenaMission_OneSlot>().progressBarObj.activeInHierarchy);
                Assert.True(host.Click("MainCamera/Canvas/Popup_ArenaChallengeReward/pk_h1/confirmBtn"), host.Show());
                Assert.Equal(100, (int)self.UserData["honor_gold"]);
                Assert.True(host.Click("MainCamera/Canvas/Popup_ArenaChallengeReward/receiveAllMissionBtnObj"), host.Show());
                Assert.Equal(300, (int)self.UserData["honor_gold"]);
                Assert.Equal(new[] { "pk_h1", "pk_h2" }, ((JArray)self.State["arena"]["claimed"]).Select(c => (string)c));
                Assert.Contains("Popup_ArenaChallengeReward/pk_h2/confirmBtn/Text  \"" + ElneRo.Localization.GetString("019000053") + "\"", host.Show());

                // The honor shop sells its goods for the honor.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ArenaChallengeReward/closeBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Arena_Main/shopBtnObj"), host.Show());
                int potions = (int?)self.State["player/item"]["item_data"]["10001"] ?? 0;
                Assert.Contains("Shop_Main/shopItemLayoutObj(Clone)/10001/costObj/Value_Text  \"20\"", host.Show());
                Assert.Contains("storeMainCurrencyObj/storeMainCurrencyPlayerHaveAmountText  \"300\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Shop_Main/shopItemLayoutObj(Clone)/10001"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ShopBuy/buyBtn"), host.Show());
                Assert.Equal(280, (int)self.UserData["honor_gold"]);
                Assert.Contains("storeMainCurrencyObj/storeMainCurrencyPlayerHaveAmountText  \"280\"", host.Show());
                Assert.Equal(potions + 1, (int)self.State["player/item"]["item_data"]["10001"]);
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// The player claims a finished collection's reward from the lobby (member list -> collection -> group 0, all its
// units owned -> its reward button): the reward is shown and handed over once, and the button shows it claimed.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void AFinishedCollectionsRewardIsClaimedOnceAndShown()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "collection-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JObject items = (JObject)player.State["player/item"]["item_data"];
                int before = (int?)items["10001"] ?? 0;

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/collection_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/0"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
                host.Wait(2f);

                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10001/countText  \"1\"", host.Show());
                Assert.Contains("Collection_Main/goGacha_Btn/Btn_Text  \"" + Localization.GetString("041000069") + "\"", host.Show());
                Assert.Equal(before + 1, (int)items["10001"]);
                Assert.Equal("1", (string)Assert.Single((JArray)player.State["system/collect_info"]["collect_reward_receive"]));

                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                Assert.Equal((int)items["10001"], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001"));
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
                host.Wait(2f);
                Assert.Equal(before + 1, (int)items["10001"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

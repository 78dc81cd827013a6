// The player claims a finished collection's reward from the lobby (member list -> collection -> group 0, all its
// units owned -> its reward button): the reward is shown and handed over once, and the button shows it claimed. Its share
// button writes a screenshot for the share sheet; when the game has the focus back, the day's share reward is shown and
// handed over, a second share that day gives nothing, and the screen's buttons are back.
using System;
using System.IO;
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
            // Each run gets its own platform id, found again by Players.Find and cleared in
            // finally.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "collection-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                JObject items = (JObject)player.State["player/item"]["item_data"];
                // The int? cast yields null when item 10001 is absent, so before is 0 for a player
                // who has none.
                int before = (int?)items["10001"] ?? 0;

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/collection_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/0"), host.Show());
                // goGacha_Btn serves as the reward button here; the Wait lets the claim's reply
                // arrive.
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
                host.Wait(2f);

                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/10001/countText  \"1\"", host.Show());
                // The button text becomes string 041000069 once claimed.
                Assert.Contains("Collection_Main/goGacha_Btn/Btn_Text  \"" + Localization.GetString("041000069") + "\"", host.Show());
                Assert.Equal(before + 1, (int)items["10001"]);
                // Group 0 on screen is recorded by the server as collection id "1", the only entry
                // in collect_reward_receive.
                Assert.Equal("1", (string)Assert.Single((JArray)player.State["system/collect_info"]["collect_reward_receive"]));

                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                // After the popup closes, the client's count of item 10001 matches the server's.
                Assert.Equal((int)items["10001"], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001"));
                // A second tap on the claimed reward leaves item 10001 at before + 1.
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
                host.Wait(2f);
                Assert.Equal(before + 1, (int)items["10001"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheCollectionSharedGivesItsRewardOnceADay()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "collectionshare-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                // A new data path per run means the screenshot found under its Cache folder can
                // only come from this share.
                string dataPath = GameBoot.NewDataPath();
                PlayerHost host = GameBoot.Start(dataPath: dataPath);
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Kept as a live token, so the free quartz read after each share reflects the
                // server's current value.
                JToken quartz = player.State["player/query_quartz"]["quartz_data"];
                int before = (int)quartz["free"];
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/collection_Btn"), host.Show());

                // The share button is used straight from the collection screen, without opening a
                // group.
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/share_Btn"), host.Show());
                host.Wait(2f);
                // The share writes at least one PNG under Cache.
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(dataPath, "Cache"), "*.png"));
                // The day's share reward is 20 of item 7, and the server's free quartz rises by
                // the same 20.
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/7/countText  \"20\"", host.Show());
                Assert.Equal(before + 20, (int)quartz["free"]);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/share_Btn"), host.Show());
                host.Wait(2f);
                // Second share the same day: no obtain popup, and free quartz is still before +
                // 20.
                Assert.DoesNotContain("Popup_CommonObtain", host.Show());
                Assert.Equal(before + 20, (int)quartz["free"]);
                // The dump lists back_Btn as clickable again after the share.
                Assert.Contains("Collection_Main/back_Btn  click", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

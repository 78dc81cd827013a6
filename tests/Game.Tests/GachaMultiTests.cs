// The player opens the gacha from the lobby and takes the pool's ten-draw: ten rewards drawn by weight are shown as
// eggs, skipped open, and all of them reach the player; the server takes the ten-draw's cost and records ten draws.
using System;
using System.Linq;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GachaMultiTests
    {
        [Fact]
        public void ATenDrawPaidInQuartzShowsTenRewardsAndHandsThemAllToThePlayer()
        {
            // The unique platform id gives the test a player of its own.
            string platformId = "gacha10-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                // The player is made before GameBoot.Start, so its quartz can be set before the
                // client logs in and loads it.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                // The later quartz check reads this same object, so it expects the server's charge
                // to land in it.
                JObject quartz = (JObject)player.State["player/query_quartz"]["quartz_data"];
                // 1200 free quartz covers the ten-draw's cost of 1000, leaving 200.
                quartz["free"] = 1200;
                // Items and units are deep-cloned so their pre-draw values survive the draw's
                // changes to the live state.
                JObject itemsBefore = (JObject)player.State["player/item"]["item_data"].DeepClone();
                JObject unitsBefore = (JObject)player.State["player/unit"]["unit_data"].DeepClone();
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/collection_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/1"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
                // Gacha_Slot10 is the pool's ten-draw, and the pop-up's right button confirms the
                // payment.
                Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/gachaView/Gacha_Slot10/gacha_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                // Skipping opens all ten eggs at once, and the wait lets the show's timed steps
                // run before anything is read.
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/skip_btn"), host.Show());
                host.Wait(3f);

                // The free and paid quartz are summed, so this only checks the total after the
                // charge: 1200 - 1000 = 200.
                Assert.Equal(1200 - 1000, (int)quartz["free"] + (int)quartz["paid"]);
                // Exactly one history record, for gacha g_10, holds all ten draws.
                JToken record = Assert.Single((JArray)player.State["gacha/history"]);
                Assert.Equal("g_10", (string)record["gacha_id"]);
                JArray draws = (JArray)record["draw_list"];
                Assert.Equal(10, draws.Count);
                string show = host.Show();
                // One eggName_text line per draw, so ten eggs must be shown.
                Assert.Equal(10, show.Split('\n').Count(line => line.Contains("GachaShow_Main/egg_obj(Clone)/eggName_text  \"")));
                foreach (JToken draw in draws)
                {
                    string rewardId = (string)draw["reward_id"];
                    // A unit reward must appear among the player's units, and its egg must show
                    // the character's name.
                    if ((int)draw["reward_type"] == (int)ENUM.GACHA_REWARD_TYPE.Unit)
                    {
                        Assert.NotNull(player.State["player/unit"]["unit_data"][rewardId]);
                        Assert.Contains("eggName_text  \"" + MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(rewardId) + "\"", show);
                    }
                    else
                    {
                        // The same item can come more than once in ten draws, so the expected
                        // count adds every matching draw's quantity. For example, 3 held and two
                        // draws of 5 must read 13.
                        int given = draws.Where(d => (string)d["reward_id"] == rewardId && (int)d["reward_type"] == (int)draw["reward_type"]).Sum(d => (int)d["reward_qty"]);
                        Assert.Equal(((int?)itemsBefore[rewardId] ?? 0) + given, (int)player.State["player/item"]["item_data"][rewardId]);
                        // The client's item count must match the server's after the draws.
                        Assert.Equal((int)player.State["player/item"]["item_data"][rewardId], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(rewardId));
                        // a unit held before the draw comes as its fragments, and its egg shows the unit
                        string unitId = rewardId.Replace("frag_", string.Empty);
                        // Removing "frag_" turns, for example, "frag_1002" into "1002". If that
                        // unit was held before the draw, the egg shows the unit's name. An id
                        // without the prefix stays the same and is unlikely to match a held unit,
                        // so the item's name is expected.
                        string name = unitsBefore[unitId] != null ? MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(unitId) : MonoBehaviourSingleton<DataManager>.Instance.GetItemName(rewardId);
                        Assert.Contains("eggName_text  \"" + name + "\"", show);
                    }
                }

                // Closing the show must return to the gacha screen. Each drawn unit must then be
                // in the client's own unit list, not only on the server.
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/close_btn"), host.Show());
                host.Wait(3f);
                Assert.Contains("GachaInfo_Main/gachaView/title_text", host.Show());
                foreach (JToken draw in draws.Where(d => (int)d["reward_type"] == (int)ENUM.GACHA_REWARD_TYPE.Unit))
                    Assert.True(GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey((string)draw["reward_id"]));
            }
            finally
            {
                // Clearing the id keeps later tests from logging in as this player.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

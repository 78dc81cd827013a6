// The player opens the gacha from the lobby (member list -> collection -> a group not yet complete -> its gacha button), draws once paying quartz and gets what the draw shows.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class GachaTests
    {
        [Fact]
        public void ADrawPaidInQuartzShowsTheRewardAndHandsItToThePlayer()
        {
            // The unique platform id makes this login create a fresh player.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "gacha-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The player is read back by the same environment id after the login has created
                // it.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The quartz object is kept and read again after the draw, so the server's charge
                // must change it in place.
                JObject quartz = (JObject)player.State["player/query_quartz"]["quartz_data"];
                // Free and paid are summed, so the check below ignores which of the two the cost
                // is taken from.
                int quartzBefore = (int)quartz["free"] + (int)quartz["paid"];

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/collection_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/1"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
                // Collection group 1's gacha button opens the Hero Summon pool.
                Assert.Contains("GachaInfo_Main/gachaView/title_text  \"Hero Summon\"", host.Show());
                // Gacha_Slot1 is the single draw; the pop-up's right button confirms paying for
                // it.
                Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/gachaView/Gacha_Slot1/gacha_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                // Skipping opens the egg at once, and the wait lets the show finish before state
                // is read.
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/skip_btn"), host.Show());
                host.Wait(3f);

                // A single draw costs 100 quartz in total.
                Assert.Equal(quartzBefore - 100, (int)quartz["free"] + (int)quartz["paid"]);
                // The new player has exactly one history record, holding this draw.
                JToken draw = Assert.Single((JArray)player.State["gacha/history"])["draw_list"][0];
                string rewardId = (string)draw["reward_id"];
                // What the draw gave decides the check: a unit must be among the player's units
                // and show the character's name, and anything else is an item showing the item's
                // name.
                if ((int)draw["reward_type"] == (int)ENUM.GACHA_REWARD_TYPE.Unit)
                {
                    Assert.NotNull(player.State["player/unit"]["unit_data"][rewardId]);
                    Assert.Contains("GachaShow_Main/egg_obj(Clone)/eggName_text  \"" + MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(rewardId) + "\"", host.Show());
                }
                else
                {
                    // The client's count of the item must equal the server's.
                    Assert.Equal((int)player.State["player/item"]["item_data"][rewardId], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(rewardId));
                    Assert.Contains("GachaShow_Main/egg_obj(Clone)/eggName_text  \"" + MonoBehaviourSingleton<DataManager>.Instance.GetItemName(rewardId) + "\"", host.Show());
                }

                // Closing the show must lead back to the gacha screen.
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/close_btn"), host.Show());
                host.Wait(3f);
                Assert.Contains("GachaInfo_Main/gachaView/title_text", host.Show());
                // A drawn unit must also be in the client's own unit list.
                if ((int)draw["reward_type"] == (int)ENUM.GACHA_REWARD_TYPE.Unit)
                    Assert.True(GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(rewardId));
            }
            finally
            {
                // Clearing the id keeps later tests from logging in as this player.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

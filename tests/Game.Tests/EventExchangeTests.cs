// The player trades festival tokens in the event hub: event stage -> the event's map -> its exchange button -> the
// event hub's item exchange tab -> exchange once. The server takes the tokens, gives the reward and counts the exchange.
using System;
using ElneRo;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The exchange is checked on the server record, in the client's DataManager and on screen.
    /// </summary>
    public class EventExchangeTests
    {
        [Fact]
        public void TokensExchangedInTheEventHubAreTakenAndTheRewardKeptByTheServer()
        {
            string platformId = "eventexchange-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                // The player is created before entering the lobby, so the 5 tokens set here are
                // what the lobby loads.
                GameServer.Player player = GameServer.Players.Create("S1", platformId);
                player.State["player/item"]["item_data"]["event_token"] = 5;
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_stage_button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChoiceEventStage/choiceEventStageOneSlot_obj(Clone)/bannerObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/EventStage_Main/goChangeObj"), host.Show());
                host.Wait(1f);
                Assert.Contains("Event_Main/14_1/Text  \"Festival Exchange\"", host.Show());
                // The hub shows the 5 tokens seeded above.
                Assert.Contains("Event_Main/ItemExchange/event_token/Have_Text  \"5\"", host.Show());
                Assert.Contains("Event_Main/ItemExchange/eventItemExchangeOneSlotObj(Clone)/10001/nameText  \"AP Potion\"", host.Show());

                // One exchange of the AP Potion slot is requested.
                Assert.True(host.Click("MainCamera/Canvas/Event_Main/ItemExchange/eventItemExchangeOneSlotObj(Clone)/exchangeOneTimeBtnObj"), host.Show());
                host.Wait(2f);
                // The obtain pop-up must be confirmed before the hub is read again.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                host.Wait(1f);

                // One exchange costs 2 tokens: 5 → 3.
                Assert.Equal(3, (int)player.State["player/item"]["item_data"]["event_token"]);
                Assert.Equal(6, (int)player.State["player/item"]["item_data"]["10001"]);
                // The server counts one exchange under key "1", then "1".
                Assert.Equal(1, (int)player.State["event/exchange_count"]["1"]["1"]);
                // The client's own item count (6) matches the server's, so the bag was updated
                // too.
                Assert.Equal(6, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("10001"));
                Assert.Contains("Event_Main/ItemExchange/event_token/Have_Text  \"3\"", host.Show());
                Assert.True(UnityEngine.EngineHost.Errors.Count == 0, string.Join("\n", UnityEngine.EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// The player enters an event stage from the lobby: event stage -> the event's banner -> its map, stages and exchange
// items -> a stage's confirm -> supporter -> the battle scene, the server taking the stage's AP.
using System;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The two tests follow the same path from the lobby into event stage event_0101. The second
    /// one fights the stage to a win.
    /// </summary>
    public class EventStageTests
    {
        [Fact]
        public void AnEventStageChosenFromTheLobbyIsEnteredAndTheServerTakesItsAp()
        {
            // The unique id gives this run a new player, which the checks below depend on: zero
            // stars, zero tokens and full AP.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "eventstage-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_stage_button"), host.Show());
                // A new player has none of the event's 6 stars.
                Assert.Contains("Popup_ChoiceEventStage/choiceEventStageOneSlot_obj(Clone)/totalStarText  \"0 / 6\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChoiceEventStage/choiceEventStageOneSlot_obj(Clone)/bannerObj"), host.Show());
                Assert.Contains("EventStage_Main/chapterText  \"Festival\"", host.Show());
                // The player starts with zero tokens.
                Assert.Contains("EventStage_Main/event_token/Text  \"0\"", host.Show());
                // Stage event_0102 is listed on the map as well, but only event_0101 is entered.
                Assert.Contains("EventStage_Main/event_0102", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/EventStage_Main/event_0101"), host.Show());
                Assert.Contains("Popup_EnterStageConfirm/stageNameLabel  \"Festival 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                // Supporter 90001 is chosen. This is the last step before the battle loads.
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                host.Wait(2f);

                // The player record is read only after the battle loads, so the AP has already
                // been taken.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The player starts with 60 AP and the stage costs 8, so 52 remain.
                Assert.Equal(60 - 8, (int)player.UserData["ap"]);
                Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
                Assert.Equal("event_0101", ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
            // A won event stage gives its tokens (server and bag); the event hub's exchange spends them, and with too few
        // the game sends no exchange.
        [Fact]
        public void AnEventStageWonGivesTokensThatTheExchangeSpends()
        {
            // As in the first test, a new player starts with zero tokens. That is why the count
            // below reads 3.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "eventstagewin-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/event_stage_button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ChoiceEventStage/choiceEventStageOneSlot_obj(Clone)/bannerObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/EventStage_Main/event_0101"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EnterStageConfirm/enterStageBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_SelectedFriendSupport/90001"), host.Show());
                // The 32-second wait lets the battle run to the win pop-up.
                host.Wait(32f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                host.Wait(5f);
                // The event token appears among the finish pop-up's items.
                Assert.Contains("Popup_StageFinish/itemLayoutObj(Clone)/event_token", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
                host.Wait(5f);
                // The won stage gives 3 tokens: 0 → 3.
                Assert.Equal(3, (int)player.State["player/item"]["item_data"]["event_token"]);
                // The server marks event_0101 as finished under stage group "101".
                Assert.True((bool)player.State["player/event_stage"]["stage_data"]["101"]["stage"]["event_0101"]["is_finished"]);
                Assert.Contains("EventStage_Main/event_token/Text  \"3\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/EventStage_Main/goChangeObj"), host.Show());
                host.Wait(1f);
                string exchange = "MainCamera/Canvas/Event_Main/ItemExchange/eventItemExchangeOneSlotObj(Clone)/exchangeOneTimeBtnObj";
                // The first exchange succeeds and costs 2 tokens: 3 → 1.
                Assert.True(host.Click(exchange), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                // The second click is made with 1 token, which is less than the 2 needed.
                Assert.True(host.Click(exchange), host.Show());
                // The token count is still 1 and the exchange count is still 1, so only the first
                // exchange reached the server.
                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["event_token"]);
                Assert.Equal(1, (int)player.State["event/exchange_count"]["1"]["1"]);
                Assert.Contains("Event_Main/ItemExchange/event_token/Have_Text  \"1\"", host.Show());
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

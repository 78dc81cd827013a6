// The player takes on the event boss from the lobby: event boss -> its challenges left and ranking -> its rank rewards
// -> its unit ranking -> its missions -> the done mission's reward claimed -> a challenge started, the battle scene
// loaded, fought to its end: the finish pop-up shows the score of the damage dealt, which the server keeps as the best
// and counts for the team's units.
using System;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test drives the game only through clicks on named screen objects, then checks two
    /// things: the text that host.Show() prints for the screen, and the server's stored record for
    /// the player.
    /// </summary>
    public class EventBossTests
    {
        /// <summary>
        /// The steps must run in this order. The mission reads as done before any challenge is
        /// started, and the challenge count drops from 3 to 2 only after the start button is
        /// pressed.
        /// </summary>
        [Fact]
        public void AMissionOfTheEventBossIsClaimedAndAChallengeStartedFromTheLobby()
        {
            // A fresh GUID in the platform id makes each run create its own player record. The
            // variable is process-wide, so the finally block clears it.
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "eventboss-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                // The player is looked up on server "S1" by the same platform id the game booted
                // with. Later checks read this object's UserData and State directly.
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // Gold is recorded before the mission reward is claimed, so the reward is checked
                // as a difference (gold + 500) and not as an absolute value.
                int gold = (int)player.UserData["gold"];

                // Click returns false when the path can't be clicked. Passing host.Show() as the
                // message prints the whole screen when that happens.
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventBossBtn"), host.Show());
                host.Wait(2f);
                // The screen shows "3/3" challenges before any fight, which is why the count later
                // reads 2 after one start.
                Assert.Contains("EventBoss_Main/energyText  \"3/3\"", host.Show());
                // The nickname is read from the server's nested "str" field. Finding it in a rank
                // row shows the player is listed in the ranking.
                Assert.Contains("EventBoss_Main/content/rankObj(Clone)/nameText  \"" + player.UserData["nickname"]["str"] + "\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/EventBoss_Main/rankRewardBtn"), host.Show());
                Assert.Contains("Popup_EventBossReward/rankObj(Clone)/rankNoText  \"No. 1 - 10\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventBossReward/closeBtn"), host.Show());

                // The unit ranking shows the nine units of the server's players' event teams, ranked.
                Assert.True(host.Click("MainCamera/Canvas/EventBoss_Main/unitRankBtn"), host.Show());
                Assert.Contains("Popup_EventBossUnitRanking/titleText  \"Event boss unit ranking\"", host.Show());
                // charObjs[8] is the ninth slot because the index counts from zero, so it must
                // read "9th".
                Assert.Contains("Popup_EventBossUnitRanking/charObjs[8]/Rank/Rank_Text  \"9th\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventBossUnitRanking/closeBtn"), host.Show());

                // The done mission reads with the event's name, its progress and a button to receive, then received.
                Assert.True(host.Click("MainCamera/Canvas/EventBoss_Main/missionBtn"), host.Show());
                // The shared path prefix keeps the multi-line check below readable.
                string mission = "MainCamera/Canvas/Popup_EventBossMission/missionObj(Clone)/";
                // The four lines are joined with \n into one substring. This only matches if the
                // mission's name, button, button text and progress appear next to each other in
                // exactly this order.
                Assert.Contains(mission + "nameText  \"Event boss: challenge 1 time(s)\"\n" + mission + "receiveBtn  click\n" + mission
                    + "receiveBtn/Btn_Text  \"Receive\"\n" + mission + "expObj/progressText  \"Progress: 1/1 (done)\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventBossMission/missionObj(Clone)/receiveBtn"), host.Show());
                host.Wait(2f);
                Assert.Contains(mission + "receiveBtn/Btn_Text  \"Received\"\n" + mission + "expObj/progressText  \"Progress: 1/1 (done)\"", host.Show());
                // 500 gold is the reward, matching the 500 in the obtain pop-up checked below.
                Assert.Equal(gold + 500, (int)player.UserData["gold"]);
                // After the claim, the server stores status 3 for mission eb_1 under refresh_type
                // "1".
                Assert.Equal(3, (int)player.State["event/boss_mission_list"]["refresh_type"]["1"]["mission_data"]["eb_1"]["status"]);
                Assert.Contains("Popup_CommonObtain/item_grid_layout_obj/1/countText  \"500\"", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/EventBoss_Main/startBtn"), host.Show());
                host.Wait(2f);
                // One start takes one challenge: 3 before, 2 after.
                Assert.Equal(2, (int)player.State["event/boss_info"]["boss_data"]["daily_last_fight_count"]);
                Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
                Assert.Equal("eb_0101", ElneRo.MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);

                // The fight runs to its time limit; the damage dealt is sent, scored and kept as the best score.
                host.Wait(45f);
                // The score is read from the server only after the wait. The pop-up and main
                // screen must then show this same stored value.
                long score = (long)player.State["event/boss_info"]["boss_data"]["max_score"];
                // A positive damage total means the stored score comes from real hits and not from
                // a zero default.
                Assert.True(ElneRo.MonoBehaviourSingleton<GameplayManager>.Instance.EventBossDamage > 0);
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventBossFinish/skipObj"), host.Show());
                // Concatenating the long writes it as plain decimal digits, the form the text is
                // expected to have.
                Assert.Contains("Popup_EventBossFinish/finalScoreText  \"" + score + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_EventBossFinish/closeBtn"), host.Show());
                // After the finish pop-up closes, the wait lets the event boss screen reload
                // before both score fields are read.
                host.Wait(3f);
                Assert.Contains("EventBoss_Main/content/rankObj(Clone)/scoreText  \"" + score + "\"", host.Show());
                Assert.Contains("EventBoss_Main/playerInfoObj/Score_Text  \"Score: " + score + "\"", host.Show());
                // The unit ranking counts the team's units with that score.
                APIClass.Event_Boss_Unit_Ranking.Rank_List_Data[] units = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Boss_Unit_Ranking().rank_list_data;
                // The check uses >= and not equality, so unit 1001 only needs a count of at least
                // this fight's score.
                Assert.Contains(units, u => u.unit_id == "1001" && u.score >= score);
                // Joining the errors into the message lists every engine error if any were logged
                // during the run.
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                // Setting the variable to null removes it, so later tests boot with their own id.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // The event's countdown runs: with half an hour left it reads its seconds, and a moment later it reads less.
        [Fact]
        public void TheEventBossCountdownRuns()
        {
            string platformId = "eventbosstime-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", platformId);
                // The event window is rewritten after entering the lobby but before the event boss
                // screen opens, so the screen reads these times.
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                player.State["event/boss_info"]["boss_data"]["start_time"] = now;
                // The end time is 1800 seconds (30 minutes) after now, so less than an hour
                // remains.
                player.State["event/boss_info"]["boss_data"]["end_time"] = now + 1800;
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventBossBtn"), host.Show());
                string before = host.Find("MainCamera/Canvas/EventBoss_Main/eventTimerText").GetComponent<UnityEngine.UI.Text>().text;
                // 2.5 seconds is more than two whole seconds, so a display counting seconds must
                // change at least once between the two reads.
                host.Sleep(2.5f);
                string after = host.Find("MainCamera/Canvas/EventBoss_Main/eventTimerText").GetComponent<UnityEngine.UI.Text>().text;
                // With under 1800 seconds left, the hours field reads 00.
                Assert.StartsWith("00h ", before);
                Assert.NotEqual(before, after);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // With the day's challenges spent, the start button offers challenges for quartz: bought with 50 quartz, then
        // refused once the quartz left is too little.
        [Fact]
        public void EventBossChallengesAreBoughtWithQuartzAndRefusedWithoutIt()
        {
            string platformId = "eventbossbuy-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", platformId);
                // 60 free quartz covers one purchase at 50 but not a second one (60 - 50 = 10).
                player.State["player/query_quartz"]["quartz_data"]["free"] = 60;
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventBossBtn"), host.Show());
                // The count is zeroed after the first visit. Going back and reopening makes the
                // screen show the zeroed count.
                player.State["event/boss_info"]["boss_data"]["daily_last_fight_count"] = 0;
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventBossBtn"), host.Show());

                Assert.True(host.Click("MainCamera/Canvas/EventBoss_Main/startBtn"), host.Show());
                // With no challenges left, pressing start opens the buy pop-up at a price of 50
                // quartz.
                Assert.Contains("Popup_BuyEventBossEnergy/quartzText  \"50\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyEventBossEnergy/buyBtn"), host.Show());
                // A purchase sets the count to 5 and takes 50 quartz: 60 → 10.
                Assert.Equal(5, (int)player.State["event/boss_info"]["boss_data"]["daily_last_fight_count"]);
                Assert.Equal(10, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                // The count can go above the daily 3, so the screen reads "5/3".
                Assert.Contains("EventBoss_Main/energyText  \"5/3\"", host.Show());

                // Zeroing again and reopening puts the screen back in the buy state for the second
                // attempt.
                player.State["event/boss_info"]["boss_data"]["daily_last_fight_count"] = 0;
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/eventBossBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/EventBoss_Main/startBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_BuyEventBossEnergy/buyBtn"), host.Show());
                // 10 quartz is less than the 50 price, so the purchase is refused with this
                // message.
                Assert.Contains("Popup_CommonMessage/message_Text  \"Not enough quartz.\"", host.Show());
                // A refused purchase changes nothing: the count stays 0 and quartz stays 10.
                Assert.Equal(0, (int)player.State["event/boss_info"]["boss_data"]["daily_last_fight_count"]);
                Assert.Equal(10, (int)player.State["player/query_quartz"]["quartz_data"]["free"]);
                Assert.True(EngineHost.Errors.Count == 0, string.Join("\n", EngineHost.Errors));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

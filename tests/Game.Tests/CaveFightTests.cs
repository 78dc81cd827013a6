// The cave from a new player: a floor fought and cleared (CaveFinish lists its loot and bonus), its buff taken from the
// buff boxes and the next floor reached (the buff list and the strong enemy that came show), the strong enemy fought to
// its CaveFinish with its bonus and its fights lowered; ten floors cleared and swept after a reset; the floor's drops,
// the floor rewards and a bought reset.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class CaveFightTests
    {
        /// <summary>
        /// Path prefix of the cave screen, shared by every cave button click in this class.
        /// </summary>
        const string CAVE = "MainCamera/Canvas/Cave_Main/";

        /// <summary>
        /// Sets a unique platform id, goes lobby -&gt; missions -&gt; cave, and waits for the cave
        /// to open. It returns the host plus the server's cave JObject, whose fields the tests
        /// assert on after UI actions. The id is set here but cleared by each caller's finally, so
        /// callers invoke this inside their try.
        /// </summary>
        static PlayerHost OpenCave(string name, out JObject cave)
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", name + Guid.NewGuid().ToString("N"));
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Mission_Main/3/confirm_Btn"), host.Show());
            host.Wait(2f);
            GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
            // The cast keeps the token held in player.State, so later reads see the server's
            // updates after each click.
            cave = (JObject)player.State["cave"];
            return host;
        }

        [Fact]
        public void AClearedFloorGivesABuffAndTheNextFloor()
        {
            try
            {
                PlayerHost host = OpenCave("cave-fight-test-", out JObject cave);
                Assert.True(host.Click(CAVE + "start_Btn"), host.Show());
                // Forty seconds for the floor's battle to finish before the win popup's continue.
                host.Wait(40f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                string finish = host.Show();
                // Floor 1's loot: 3 of item 40001 and 1 equip_fragment as bonus.
                Assert.Contains("Popup_CaveFinish/itemLayoutObj(Clone)/40001/countText  \"3\"", finish);
                Assert.Contains("Popup_CaveFinish/bonusReward_Obj/equip_fragment/countText  \"1\"", finish);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveFinish/skipObj"), host.Show());
                host.Wait(4f);
                // The first box is opened before confirming. Its revealed text must be Buff 1, the
                // id later found in buff_list.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveBuffSelect/Box_Btn[0]"), host.Show());
                Assert.Contains("Popup_CaveBuffSelect/Box_Btn[0]/GetBuff/Text  \"Buff 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveBuffSelect/confirm_Btn"), host.Show());
                Assert.Contains(CAVE + "nowStage_Text  \"" + Localization.GetString("031000001", 2) + "\"", host.Show());
                // After one clear, today_floor moves to 2 while max_floor records 1. buff_list
                // holds one of buff 1, and today_last_fight_count reads 3.
                Assert.Equal(2, (int)cave["today_floor"]);
                Assert.Equal(1, (int)cave["max_floor"]);
                Assert.Equal(1, (int)cave["buff_list"]["1"]);
                Assert.Equal(3, (int)cave["today_last_fight_count"]);

                Assert.True(host.Click(CAVE + "buff_Btn"), host.Show());
                Assert.Contains("Popup_CaveBuffList/buff_Obj(Clone)/name_Text  \"Buff 1\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveBuffList/clost_Btn"), host.Show());
                // The strong enemy that appeared is listed with 3 fights left.
                Assert.True(host.Click(CAVE + "enemy_Btn"), host.Show());
                string shown = host.Show();
                Assert.Contains("Popup_CaveStrongEnemy/1001/name_Text  \"Strong Enemy 1\"", shown);
                Assert.Contains("Popup_CaveStrongEnemy/1001/count_Text  \"3\"", shown);

                // Fights enemy 1001 rather than the floor.
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveStrongEnemy/1001"), shown);
                host.Wait(40f);
                Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), host.Show());
                finish = host.Show();
                // The strong enemy pays more than the floor: 10 of item 40001 and 5
                // equip_fragment.
                Assert.Contains("Popup_CaveFinish/itemLayoutObj(Clone)/40001/countText  \"10\"", finish);
                Assert.Contains("Popup_CaveFinish/bonusReward_Obj/equip_fragment/countText  \"5\"", finish);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveFinish/skipObj"), finish);
                host.Wait(4f);
                // No buff choice follows a strong enemy win, and today_floor stays at 2.
                Assert.DoesNotContain("Popup_CaveBuffSelect", host.Show());
                Assert.True(host.Click(CAVE + "enemy_Btn"), host.Show());
                // One fight spent: 3 becomes 2.
                Assert.Contains("Popup_CaveStrongEnemy/1001/count_Text  \"2\"", host.Show());
                Assert.Equal(2, (int)cave["today_floor"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TenClearedFloorsAreSweptAfterAReset()
        {
            try
            {
                PlayerHost host = OpenCave("cave-sweep-test-", out JObject cave);
                // Each pass clears one floor: win, skip the finish, take the second box's buff,
                // confirm. Ten passes end with max_floor 10.
                for (int floor = 1; floor <= 10; floor++)
                {
                    Assert.True(host.Click(CAVE + "start_Btn"), host.Show());
                    host.Wait(40f);
                    // The floor number joins the dump, so a failed win shows which pass broke.
                    Assert.True(host.Click("MainCamera/Canvas/Popup_BattleWin/continueObj"), "floor " + floor + "\n" + host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/Popup_CaveFinish/skipObj"), host.Show());
                    host.Wait(4f);
                    Assert.True(host.Click("MainCamera/Canvas/Popup_CaveBuffSelect/Box_Btn[1]"), host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/Popup_CaveBuffSelect/confirm_Btn"), host.Show());
                }
                Assert.Equal(10, (int)cave["max_floor"]);
                // The reset is confirmed with the message's right button and puts the floor back
                // to 1.
                Assert.True(host.Click(CAVE + "restart_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Contains(CAVE + "nowStage_Text  \"" + Localization.GetString("031000001", 1) + "\"", host.Show());

                Assert.True(host.Click(CAVE + "sweep_Btn"), host.Show());
                string shown = host.Show();
                // The sweep covers floors 1 through 5 of the 10 cleared, yielding 25 of item
                // 40001.
                Assert.Contains("Popup_CaveSweepResult/title_Text  \"" + Localization.GetString("031000001", 1) + " - " + Localization.GetString("031000001", 5) + "\"", shown);
                Assert.Contains("Popup_CaveSweepResult/40001/countText  \"25\"", shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveSweepResult/close_btn"), shown);
                // After the sweep the cave stands at floor 6, the first one past the swept range,
                // both on screen and in today_floor.
                Assert.Contains(CAVE + "nowStage_Text  \"" + Localization.GetString("031000001", 6) + "\"", host.Show());
                Assert.Equal(6, (int)cave["today_floor"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheDropsAndFloorRewardsShowAndAResetIsBoughtAfterTheFreeOne()
        {
            try
            {
                // No fights here: only the cave's info popups and its reset.
                PlayerHost host = OpenCave("cave-reset-test-", out JObject cave);
                Assert.True(host.Click(CAVE + "drop_Btn"), host.Show());
                // Before any fight, the drop popup lists 3 of item 40001 for the floor.
                Assert.Contains("Popup_CaveDrop/40001/countText  \"3\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveDrop/confirm_Btn"), host.Show());
                Assert.True(host.Click(CAVE + "reward_Btn"), host.Show());
                string shown = host.Show();
                // The reward list entry for floor 10 offers 10 equip_fragment.
                Assert.Contains("Popup_CaveRewardList/rewardList_Obj(Clone)/floor_Text  \"10\"", shown);
                Assert.Contains("Popup_CaveRewardList/rewardList_Obj(Clone)/equip_fragment/countText  \"10\"", shown);
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveRewardList/close_Btn"), host.Show());

                Assert.True(host.Click(CAVE + "restart_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                // The first reset is free and brings today_last_reset_count to 0.
                Assert.Equal(0, (int)cave["today_last_reset_count"]);
                Assert.True(host.Click(CAVE + "restart_Btn"), host.Show());
                // With no free reset left, the next restart shows the purchase message built from
                // string 031000035 with 50, and confirming buys one.
                Assert.Contains("Popup_CommonMessage/message_Text  \"" + Localization.GetString("031000035", 50) + "\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.Contains(CAVE + "resetTime_Text  \"" + Localization.GetString("031000009", 1) + "\"", host.Show());
                // After buying, one reset is counted again and one is recorded as bought today,
                // alongside the reset time text built from 031000009 with 1.
                Assert.Equal(1, (int)cave["today_last_reset_count"]);
                Assert.Equal(1, (int)cave["today_vip_buy_reset_count"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

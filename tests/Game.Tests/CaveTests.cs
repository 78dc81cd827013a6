// The player goes from the lobby's missions to the cave, sees the floor reached with its enemies and special reward
// (server's cave, master data), the buffs held in the buff list, and starts the floor: the server spends one of the
// day's fights and the battle scene loads on the floor's stage.
using System;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using Xunit;

namespace Game.Tests
{
    public class CaveTests
    {
        [Fact]
        public void TheCaveShowsTheFloorAndBuffsAndStartingItSpendsAFightAndStartsTheBattle()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "cave-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player self = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                self.State["cave"] = JObject.Parse("{\"buff_list\":{\"2\":1},\"enemy_list\":{},\"today_floor\":2,\"today_last_fight_count\":3," +
                    "\"today_last_reset_count\":1,\"is_can_buy_reset_count\":true,\"today_vip_buy_reset_count\":0,\"max_floor\":1}");

                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Top/mission_btn"), host.Show());
                host.Wait(2f);
                Assert.True(host.Click("MainCamera/Canvas/Mission_Main/3/confirm_Btn"), host.Show());
                host.Wait(4f);
                string shown = host.Show();
                Assert.Contains("Cave_Main/bonus_Rect/equip_fragment/countText  \"2\"", shown);
                Assert.Contains("Cave_Main/enemy_Obj(Clone)/lv_Text  \"Lv.2\"", shown);
                Assert.Contains("Cave_Main/powerValue_Text  \"200\"", shown);

                Assert.True(host.Click("MainCamera/Canvas/Cave_Main/buff_Btn"), shown);
                host.Wait(1f);
                Assert.Contains("Popup_CaveBuffList/buff_Obj(Clone)/name_Text  \"Buff 2\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CaveBuffList/clost_Btn"), host.Show());
                host.Wait(1f);

                Assert.True(host.Click("MainCamera/Canvas/Cave_Main/start_Btn"), host.Show());
                host.Wait(4f);
                Assert.Equal(2, (int)self.State["cave"]["today_last_fight_count"]);
                Assert.Equal("40001", (string)self.State["cave"]["fight"]["cave_loot"][0]["reward_id"]);
                Assert.Equal("Gameplay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal("cave_002", MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// The gacha's pools from the lobby (member list -> collection -> a group -> its gacha button): the pool's reward list
// sorts its rewards by tab (one tab on), a character's frame on its rows only; each machine tab offers its pool and
// draws from it for the pool's currency, closing the draw shows that pool again. The gacha's first opening plays its
// tutorial (story newbie008), kept as seen; then a tapped egg (not skipped) of a UR unit opens the new-unit pop-up that
// shows what it holds: Hero Summon draws Dara, whom a new player lacks, and after the draw she stands in the member list,
// with her practice line and the power the client's formula gives her (the gacha's Back leads back through the
// collection); the next draw, Bran (SR, held: his fragments), shows him with no pop-up.
using System;
using System.Linq;
using ElneRo;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GachaPoolTests
    {
        static GameServer.Player OpenGacha(string name, out PlayerHost host)
        {
            string platformId = name + "-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/member_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/collection_Btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Collection_Main/1"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Collection_Main/goGacha_Btn"), host.Show());
            return GameServer.Players.Find("S1", platformId);
        }

        static int Listed()
        {
            return UnityEngine.Object.FindObjectsOfType<Gacha_OneSlot>().Count(s => s.gameObject.activeInHierarchy && s.name == "item_Obj(Clone)");
        }

        // the rows showing a character's frame
        static int Framed()
        {
            return UnityEngine.Object.FindObjectsOfType<Gacha_OneSlot>().Count(s => s.name == "item_Obj(Clone)" && s.frame_Image.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ThePoolListSortsItsRewardsByTabAndEachTabDrawsFromItsPoolForItsCurrency()
        {
            try
            {
                PlayerHost host;
                GameServer.Player player = OpenGacha("gachapool", out host);

                Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/gachaView/rewardList_btn"), host.Show());
                Assert.Equal(5, Listed());
                Assert.Contains("Popup_GachaInfo/tab_Objs[0]  toggle on", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GachaInfo/tab_Objs[1]"), host.Show());
                Assert.Equal(3, Listed());
                Assert.Equal(3, Framed());
                Assert.Contains("Popup_GachaInfo/tab_Objs[0]  toggle off", host.Show());
                Assert.Contains("Popup_GachaInfo/tab_Objs[1]  toggle on", host.Show());
                Assert.DoesNotContain("Popup_GachaInfo/item_ScrollRect/item_Obj(Clone)/10001", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GachaInfo/tab_Objs[3]"), host.Show());
                Assert.Equal(2, Listed());
                Assert.Equal(0, Framed());
                Assert.Contains("Popup_GachaInfo/item_ScrollRect/item_Obj(Clone)/10001/nameText  \"AP Potion\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_GachaInfo/confirm_Obj"), host.Show());

                string[] tabs = { "friendTab_btn", "awakeTab_btn", "soulWeaponTab_btn", "soulTab_btn" };
                string[] titles = { "Friend Summon", "Awakening Summon", "Soul Weapon Summon", "Soul Summon" };
                int gold = (int)player.UserData["gold"];
                for (int i = 0; i < tabs.Length; i++)
                {
                    Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/" + tabs[i]), host.Show());
                    Assert.Contains("gachaView/title_text  \"" + titles[i] + "\"", host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/gachaView/Gacha_Slot1/gacha_btn"), host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/skip_btn"), host.Show());
                    host.Wait(3f);
                    JToken record = ((JArray)player.State["gacha/history"]).Last;
                    Assert.Equal("gs_" + (i + 2), (string)record["gacha_series_id"]);
                    string rewardId = (string)record["draw_list"][0]["reward_id"];
                    Assert.Contains("eggName_text  \"" + MonoBehaviourSingleton<DataManager>.Instance.GetItemName(rewardId) + "\"", host.Show());
                    Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/close_btn"), host.Show());
                    host.Wait(3f);
                    Assert.Contains("gachaView/title_text  \"" + titles[i] + "\"", host.Show());
                }
                Assert.Equal(20 - 10, (int)player.UserData["friend_point"]);
                Assert.Equal(gold - 500 - 500, (int)player.UserData["gold"]);
                JObject quartz = (JObject)player.State["player/query_quartz"]["quartz_data"];
                Assert.Equal(300 - 50, (int)quartz["free"] + (int)quartz["paid"]);
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AnEggTappedOpenShowsTheNewUnitPopupAndTheUnitJoinsTheMembers()
        {
            try
            {
                PlayerHost host;
                GameServer.Player player = OpenGacha("newunit", out host);
                Assert.Null(player.State["player/unit"]["unit_data"]["1004"]);
                const string dialog = "EventManager/Event_Dialog(Clone)/";
                Assert.Contains(dialog + "Dialog/Name_Obj/Name_Text  \"Aria\"", host.Show());
                Assert.True(host.Click(dialog + "Touch_Obj"), host.Show());
                Assert.True(host.Click(dialog + "Touch_Obj"), host.Show());
                Assert.DoesNotContain("Event_Dialog", host.Show());
                Assert.Equal("newbie008", (string)player.State["story/list"]["story_id"][0]);

                Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/gachaView/Gacha_Slot1/gacha_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/egg_obj(Clone)"), host.Show());
                host.Wait(3f);

                JToken draw = ((JArray)player.State["gacha/history"])[0]["draw_list"][0];
                Assert.Equal((int)ENUM.GACHA_REWARD_TYPE.Unit, (int)draw["reward_type"]);
                Assert.Equal("1004", (string)draw["reward_id"]);
                Assert.Contains("Popup_GetNewUnit/unitName_Text  \"Dara\"", host.Show());
                // Dara is UR (talent 14): her egg is of the SSR/UR colour.
                Assert.Equal("img_ui_Jinja_Magatama3", GameBoot.Find<Egg_Slot>().Egg_image.sprite.name);
                Assert.True(host.Click("MainCamera/Canvas/Popup_GetNewUnit/confirm_Btn"), host.Show());
                Assert.DoesNotContain("Popup_GetNewUnit", host.Show());
                Assert.NotNull(player.State["player/unit"]["unit_data"]["1004"]);
                Assert.NotNull(player.State["player/practice_query"]["practice_data"]["1004"]);

                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/close_btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GachaInfo_Main/gachaView/Gacha_Slot1/gacha_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/right_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/egg_obj(Clone)"), host.Show());
                host.Wait(3f);
                Assert.Contains("GachaShow_Main/egg_obj(Clone)/eggName_text  \"Bran\"", host.Show());
                Assert.DoesNotContain("Popup_GetNewUnit", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GachaShow_Main/close_btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Collection_Main/back_Btn"), host.Show());
                // her power is the client's formula's for her (299), not a fixed one: the list puts her after the party
                // (Aria, Bran) by power, after Cyra (303) and before Eve (298), and her unit info shows it
                string shown = host.Show();
                Assert.Contains("PartyUnitSelect_Main/2/name_Text  \"Cyra+0\"", shown);
                Assert.Contains("PartyUnitSelect_Main/3/name_Text  \"Dara+0\"", shown);
                Assert.Contains("PartyUnitSelect_Main/3/HaveChar/GotPage/powerRect_Obj/Value_Text  \"299\"", shown);
                Assert.Contains("PartyUnitSelect_Main/4/name_Text  \"Eve+0\"", shown);
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/changeChar_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/PartyUnitSelect_Main/3/HaveChar/charDetail_Btn"), host.Show());
                Assert.Contains("PartyUnitInfo_Main/unitInfo/power_text  \"" + Localization.GetString("036000033") + "299\"", host.Show());
                Assert.Empty(EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

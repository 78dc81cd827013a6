// A new player's fragments after stage 1-1 is won (Mira's fragments and universal fragments drop): the bag lists Mira's
// under the Fragment tab, not under Material, and decomposes three of them into fragment coins (item info -> decompose
// -> confirm); the star-up page's exchange turns two universal fragments into two of the unit's own. The server keeps
// each count; with none held, the exchange is refused and the player told so.
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// WinStageOne sets a fresh GAME_PLATFORM_ID, wins stage 1-1 through StageLevelUpTests.Fight,
    /// closes the result and offer popups and returns to the lobby. It hands back the host and the
    /// server's player, and two tests start from there. The third test skips the stage, so the
    /// player holds none of the universal fragments it drops. Each test drives the bag and exchange
    /// popups by clicks and compares the screen dump with the server's item counts and user data.
    /// </summary>
    public class FragmentTests
    {
        /// <summary>
        /// The caller's finally clears the variable this helper sets.
        /// </summary>
        static PlayerHost WinStageOne(string name, out GameServer.Player player)
        {
            string platformId = name + "-test-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", platformId);
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Main/stage_btn"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Popup_ChapterTip/closeBtnObj"), host.Show());
            StageLevelUpTests.Fight(host, "main_0101");
            Assert.True(host.Click("MainCamera/Canvas/Popup_StageFinish/continueObj"), host.Show());
            host.Wait(5f);
            Assert.True(host.Click("MainCamera/Canvas/Popup_NewFirstPurchase/closeBtnObj"), host.Show());
            Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
            host.Wait(3f);
            player = GameServer.Players.Find("S1", platformId);
            return host;
        }

        [Fact]
        public void FragmentsStandUnderTheirTabAndDecomposeIntoFragmentCoins()
        {
            try
            {
                GameServer.Player player;
                PlayerHost host = WinStageOne("decompose", out player);
                // Mira's fragment row in the bag list; its item id is frag_102.
                const string MIRA = "NewBag_Main/view/itemScrollRect/Item_List/frag_102";
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/box_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/NewBag_Main/view/tab_objs[2]"), host.Show());
                // The row must be absent under tab_objs[2] and present under tab_objs[3].
                Assert.DoesNotContain(MIRA, host.Show());
                Assert.True(host.Click("MainCamera/Canvas/NewBag_Main/view/tab_objs[3]"), host.Show());
                Assert.Contains(MIRA + "/countText  \"5\"", host.Show());
                // Item 40001 does not appear under the Fragment tab.
                Assert.DoesNotContain("Item_List/40001", host.Show());

                Assert.True(host.Click("MainCamera/Canvas/" + MIRA), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemInfo/exchangeBtnObj"), host.Show());
                // Two add presses raise the amount from 1 to 3, and reward row 6 then shows 30
                // coins, 10 per fragment.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/addBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/addBtnObj"), host.Show());
                Assert.Contains("Popup_ItemExchange/6/countText  \"30\"", host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/confirmBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExchangeConfirm/confirmBtnObj"), host.Show());

                // 5 held minus the 3 decomposed leaves 2.
                Assert.Equal(2, (int)player.State["player/item"]["item_data"]["frag_102"]);
                // 100 fragment coins before, plus 3 × 10.
                Assert.Equal(100 + 3 * 10, (int)player.UserData["equip_frag_gold"]);
                Assert.Contains(MIRA + "/countText  \"2\"", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void UniversalFragmentsAreExchangedForTheUnitsOwnOnTheStarUpPage()
        {
            try
            {
                GameServer.Player player;
                PlayerHost host = WinStageOne("universal", out player);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/charForging_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_obj/charStarUp/multiFragment_btn"), host.Show());
                // The stage left 3 universal fragments to exchange.
                Assert.Contains("Popup_ItemExchange/universal/countText  \"3\"", host.Show());
                // One add press makes the amount 2, which leaves 3 - 2 = 1 universal fragment.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/addBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/confirmBtnObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_ExchangeConfirm/confirmBtnObj"), host.Show());

                Assert.Equal(1, (int)player.State["player/item"]["item_data"]["universal"]);
                // 22 is the unit's own fragments plus the 2 received, shown against the 20 needed.
                Assert.Equal(22, (int)player.State["player/item"]["item_data"]["frag_1001"]);
                Assert.Contains("charStarUp/fragmentAmount_text  \"22/20\"", host.Show().Replace("<color=#FFFFFFFF>", "").Replace("</color>", ""));
                // The exchange popup closes once the exchange is done.
                Assert.DoesNotContain("Popup_ItemExchange", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void WithNoUniversalFragmentsTheExchangeIsRefusedAndThePlayerToldSo()
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "nouniversal-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                GameServer.Player player = GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
                // The unit's own count before the attempt, so the refusal can be shown to leave it
                // unchanged.
                int own = (int)player.State["player/item"]["item_data"]["frag_1001"];
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/party_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Party_Main/charForging_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Forging_Main/starUp_obj/charStarUp/multiFragment_btn"), host.Show());
                // The exchange proceeds to its confirm step even with no universal fragments; the
                // refusal comes at the second confirm.
                Assert.True(host.Click("MainCamera/Canvas/Popup_ItemExchange/confirmBtnObj"), host.Show());
                // the toast lasts 1 s: clicked without the Player's settling time
                Assert.True(UnityEngine.EngineHost.Click(host.Find("MainCamera/Canvas/Popup_ExchangeConfirm/confirmBtnObj")));
                // Half a second keeps the check within the toast's 1 s.
                UnityEngine.EngineHost.RunFor(0.5f);

                Assert.Contains("Popup_ToastMessage/message_Text  \"" + ElneRo.Localization.GetString("016000048") + "\"", host.Show());
                // A missing entry counts as 0 through the nullable cast.
                Assert.Equal(0, (int?)player.State["player/item"]["item_data"]["universal"] ?? 0);
                Assert.Equal(own, (int)player.State["player/item"]["item_data"]["frag_1001"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

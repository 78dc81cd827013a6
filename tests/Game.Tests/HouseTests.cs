// The house from the lobby: its floors and resources, collecting them (a level-up), buying, placing, moving, rotating and
// removing furniture, placing a character, and the mini-games played from a character's button (Game_1 twice, Game_3).
using System;
using Player;
using Xunit;

namespace Game.Tests
{
    public class HouseTests
    {
        /// <summary>
        /// Each call sets a new GUID-suffixed platform id, so every house starts from a new player.
        /// Callers reset the variable in their own finally blocks, because this helper leaves it
        /// set.
        /// </summary>
        static PlayerHost EnterHouse(string name)
        {
            Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", name + "-" + Guid.NewGuid().ToString("N"));
            PlayerHost host = GameBoot.Start();
            GameBoot.EnterLobby(host);
            Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/house_btn"), host.Show());
            // The 2 seconds let the room and its placed objects load before anything in it is
            // tapped.
            host.Wait(2f);
            return host;
        }

        static GameServer.Player Self()
        {
            // The lookup reads GAME_PLATFORM_ID, so it finds the right player only after
            // EnterHouse (or the test itself) has set the variable.
            return GameServer.Players.Find("S1", Environment.GetEnvironmentVariable("GAME_PLATFORM_ID"));
        }

        [Fact]
        public void CollectingTheResourcesRaisesTheHouseALevel()
        {
            try
            {
                PlayerHost host = EnterHouse("house-collect");
                string show = host.Show();
                Assert.Contains("Canvas/Room_Main/rootObj/floorButtons[0]/Info/FloorText", show);
                // The bubble on character 1001 must be tappable: there is something to collect
                // from the start.
                Assert.Contains("Room/Anchor/Placed/1001/bubbleObj/Bubble_2  tap", show);
                Assert.Contains("Canvas/Room_Main/rootObj/levelText  \"1\"", show);

                // Collecting everything brings an obtain popup; its confirm then shows the
                // level-up popup with level 2 and 20 wood.
                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/receivedAllButton"), host.Show());
                host.Wait(3f);
                Assert.True(host.Click("Canvas/Popup_CommonObtain/confirm_Obj"), host.Show());
                host.Wait(3f);
                show = host.Show();
                Assert.Contains("Canvas/Room_Main/rootObj/woodText  \"20\"", show);
                Assert.Contains("Canvas/Popup_RoomLevelUp/levelText  \"2\"", show);
                Assert.Equal(2, (int)Self().State["house/get_me_house"]["level"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AFurnitureBoughtIsPlacedMovedRotatedAndRemoved()
        {
            try
            {
                PlayerHost host = EnterHouse("house-furniture");
                GameServer.Player self = Self();
                // The same inventory slot path serves as the count's label, as the drag source for
                // placing, and as the drop target for removing.
                const string slot = "Canvas/Room_Main/inventoryObj/inventoryScript/inventoryObj(Clone)";
                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/furnitureShopButton"), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/shopObj/shopScript/0"), host.Show());
                Assert.Contains("Canvas/Popup_FurnitureInfo/nameText  \"Wooden Bed\"", host.Show());
                // At house level 1 the buy leaves no fu_1 among the idle furniture. That is why
                // the collect and level-up come before the purchase that counts.
                Assert.True(host.Click("Canvas/Popup_FurnitureInfo/buyButton"), host.Show());
                Assert.Null(self.State["house/get_idle_furniture"]["furnitures"]["fu_1"]);
                Assert.True(host.Click("Canvas/Popup_FurnitureInfo/closeButton"), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/touchObj"), host.Show());

                // These clicks are not asserted, because they only raise the house to level 2.
                // Their effect is proven by the buy below, which leaves a count of "1 / 3".
                host.Click("Canvas/Room_Main/rootObj/botGroupObj/receivedAllButton");
                host.Wait(3f);
                host.Click("Canvas/Popup_CommonObtain/confirm_Obj");
                host.Wait(4f);
                host.Click("Canvas/Popup_RoomLevelUp/confirmBtn");
                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/furnitureShopButton"), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/shopObj/shopScript/0"), host.Show());
                Assert.True(host.Click("Canvas/Popup_FurnitureInfo/buyButton"), host.Show());
                Assert.Contains(slot + "/countText  \"1 / 3\"", host.Show());

                Assert.True(host.Drag(slot, "Room/Anchor/Tiles/Floor_2_2", 0.6f), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/interactBtnObj/placeButton"), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/touchObj"), host.Show());
                // The lambda reads the server state again on every call, so each check sees the
                // bed after the latest action. The bed is floor "1", item "4", which shows in the
                // room as fu_1_4.
                Func<Newtonsoft.Json.Linq.JToken> bed = () => self.State["house/get_me_house"]["house_data"]["1"]["items"]["4"];
                // The bed was dropped on Floor_2_2, and its x must be 2.
                Assert.Equal(2, (int)bed()["x"]);

                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/editFurnitureButton"), host.Show());
                // The bed is dragged to Floor_3_3 and rotated before it is placed, so x and y
                // become 3 and the direction becomes Left.
                Assert.True(host.Drag("Room/Anchor/Placed/fu_1_4/Image", "Room/Anchor/Tiles/Floor_3_3", 0.2f), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/interactBtnObj/RotateBtn"), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/interactBtnObj/placeButton"), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/touchObj"), host.Show());
                Assert.Equal(3, (int)bed()["x"]);
                Assert.Equal(3, (int)bed()["y"]);
                Assert.Equal((int)Room.CharacterDirection.Left, (int)bed()["direction"]);

                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/editFurnitureButton"), host.Show());
                // Dropping the placed bed back onto the inventory slot removes it from the room.
                Assert.True(host.Drag("Room/Anchor/Placed/fu_1_4/Image", slot, 0.2f), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/touchObj"), host.Show());
                Assert.Null(bed());
                // Item "4" goes back to the fu_1 list of idle furniture, and its placed object is
                // gone from the room.
                Assert.Equal("4", (string)self.State["house/get_idle_furniture"]["furnitures"]["fu_1"][0]);
                Assert.DoesNotContain("fu_1_4", host.Show());
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void ACharacterDraggedFromTheListStaysInTheHouse()
        {
            try
            {
                PlayerHost host = EnterHouse("house-character");
                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/editCharacterButton"), host.Show());
                // Character 1002 is dragged from the list onto Floor_2_2, the same tile the
                // furniture test uses.
                Assert.True(host.Drag("Canvas/Room_Main/characterObj/characterScript/1002", "Room/Anchor/Tiles/Floor_2_2", 0.6f), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/touchObj"), host.Show());
                Assert.Contains("Room/Anchor/Placed/1002  tap", host.Show());
                // The server keeps the unit under floor "1", so it stays after the editor is
                // closed.
                Assert.NotNull(Self().State["house/get_me_house"]["house_data"]["1"]["units"]["1002"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        // Taps a placed character and its play button: the house draws a mini-game (the draw follows the time waited in the
        // room, as Random is seeded at start), whose screen opens under its rule; returns what shows then.
        static string OpenMiniGame(PlayerHost host, string unit)
        {
            // The first tap selects the placed character, and the second presses its play button.
            Assert.True(host.Tap("Room/Anchor/Placed/" + unit), host.Show());
            Assert.True(host.Tap("Room/Anchor/Placed/" + unit + "/interactiveObj/Interact_Btn"), host.Show());
            host.Wait(3f);
            // The screen is captured while the rule popup still covers the game, so the caller
            // checks the game that was drawn. The capture is also the failure message if closing
            // the rule fails.
            string show = host.Show();
            Assert.True(host.Click("Canvas/Popup_MiniGameRule/closeButton"), show);
            return show;
        }

        [Fact]
        public void AMiniGamePlayedFromACharactersButtonEndsInItsResultAndKeepsItsTopScore()
        {
            try
            {
                PlayerHost host = EnterHouse("house-minigame");
                // With this 18-second wait the draw gives Game_1; the archery test's 8 seconds
                // give Game_3. Changing any wait before OpenMiniGame can change which game opens.
                host.Wait(18f);
                // A new player has no top score yet, so it reads 0.
                Assert.Contains("Canvas/Game_1_Main/topScoreText  \"0\"", OpenMiniGame(host, "1001"));
                // The start tap and the 4-second wait come before the two direction taps. The
                // 60-second wait then lets the game run out, ending at a score of 2.
                Assert.True(host.Click("Canvas/Game_1_Main/touchObj"), host.Show());
                host.Wait(4f);
                Assert.True(host.Click("Canvas/Game_1_Main/directionTouchObj/leftTouchObj"), host.Show());
                Assert.True(host.Click("Canvas/Game_1_Main/directionTouchObj/rightTouchObj"), host.Show());
                host.Wait(60f);
                Assert.Contains("Canvas/Popup_MiniGameResult/scoreText  \"2\"", host.Show());
                Assert.Contains("Canvas/Popup_MiniGameResult/rewardText  \"10\"", host.Show());
                Assert.True(host.Click("Canvas/Popup_MiniGameResult/confirmButton"), host.Show());
                host.Wait(2f);
                // The 10-wood reward from the result popup is credited to the house.
                Assert.Contains("Canvas/Room_Main/rootObj/woodText  \"10\"", host.Show());
                // Character 1001 is logged as the first interacted unit on the server.
                Assert.Equal("1001", (string)Self().State["house/get_me_house"]["interacted_units"][0]);

                // a second character draws Game_1 again: its top score is the first game's
                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/editCharacterButton"), host.Show());
                Assert.True(host.Drag("Canvas/Room_Main/characterObj/characterScript/1002", "Room/Anchor/Tiles/Floor_2_2", 0.6f), host.Show());
                Assert.True(host.Click("Canvas/Room_Main/touchObj"), host.Show());
                // The 24-second wait makes 1002's draw give Game_1 again. Its top score must be
                // the 2 kept from 1001's game.
                host.Wait(24f);
                Assert.Contains("Canvas/Game_1_Main/topScoreText  \"2\"", OpenMiniGame(host, "1002"));
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void TheArcheryGamesArrowsShotByTapsHitATargetThatScores()
        {
            try
            {
                PlayerHost host = EnterHouse("house-archery");
                host.Wait(8f);
                // Opening the game is checked by its start touch object, which belongs to Game_3.
                Assert.Contains("Canvas/Game_3_Main/touchObj", OpenMiniGame(host, "1001"));
                Assert.True(host.Click("Canvas/Game_3_Main/touchObj"), host.Show());
                host.Wait(8f);
                // The eight taps alternate between the plain skeleton path and its "#2" path in a
                // fixed order, and the score must read 1 afterwards.
                foreach (string target in new[] { "", "", "#2", "", "#2", "", "", "" })
                    Assert.True(host.Tap("Canvas/Game_3_Main/aiSkeleton(Clone)" + target), host.Show());
                Assert.Contains("Canvas/Game_3_Main/scoreText  \"1\"", host.Show());
                host.Wait(60f);
                Assert.Contains("Canvas/Popup_MiniGameResult/rewardText  \"10\"", host.Show());
                Assert.True(host.Click("Canvas/Popup_MiniGameResult/confirmButton"), host.Show());
                host.Wait(2f);
                Assert.Contains("Canvas/Room_Main/rootObj/woodText  \"10\"", host.Show());
                // The server's house_games entry under key "2" holds 1, matching the in-game
                // score.
                Assert.Equal(1, (int)Self().State["house_games"]["2"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }

        [Fact]
        public void AFriendsRoomIsVisitedAndLiked()
        {
            try
            {
                // This test doesn't use EnterHouse, so it sets its own platform id inside the try,
                // where the finally resets it.
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", "house-friend-" + Guid.NewGuid().ToString("N"));
                PlayerHost host = GameBoot.Start();
                GameBoot.EnterLobby(host);
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/email_btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/rightFriendTabObj"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/Tabs/recommendTabObj"), host.Show());
                // Searching for "Cleo" lists friend row 900003. Applying and confirming there
                // makes Cleo a friend, so Cleo shows up in the house's visit list.
                Assert.True(host.Type("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/SearchPlayer/Search_InputField", "Cleo"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/SearchPlayer/searchPlayerBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Mail_Main/mainObj/Info/Friend/900003/AddFriend/applyBtn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Popup_CommonMessage/middle_Button"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/Member_Top/Back_Btn"), host.Show());
                Assert.True(host.Click("MainCamera/Canvas/GameLobby_Bottom/house_btn"), host.Show());
                host.Wait(2f);

                Assert.True(host.Click("Canvas/Room_Main/rootObj/botGroupObj/visitButton"), host.Show());
                Assert.Contains("Canvas/Popup_VisitFriend/friendObj(Clone)/nameText  \"Cleo\"", host.Show());
                Assert.True(host.Click("Canvas/Popup_VisitFriend/friendObj(Clone)/visitButton"), host.Show());
                host.Wait(2f);
                Assert.Contains("Canvas/RoomFriend_Main/nameText  \"Cleo\"", host.Show());
                Assert.Contains("Room/Anchor/Placed/1001  tap", host.Show());
                Assert.True(host.Click("Canvas/RoomFriend_Main/likeButton"), host.Show());
                Assert.Contains("Canvas/RoomFriend_Main/likeText  \"1\"", host.Show());
                // The friend's server player is found under the platform id "other-900003", which
                // carries the same 900003 id as the friend row.
                GameServer.Player friend = GameServer.Players.Find("S1", "other-900003");
                // The like is stored on the friend's house, not on the player's own house.
                Assert.Equal(1, (int)friend.State["house/get_me_house"]["pressed_like_count"]);
                Assert.Empty(UnityEngine.EngineHost.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_PLATFORM_ID", null);
            }
        }
    }
}

// Stand-in of the game server's house actions (not rebuilt): a player's house is their copy of Data/Player/house/get_me_house.json
// (floors with their placed furniture and characters, wood, stone, level, exp) and their furniture not placed their copy of
// Data/Player/house/get_idle_furniture.json (furniture id -> ids of the pieces). Furniture is bought at the price of master
// furniture_data (f_source_type 1 wood, 2 stone, 3 quartz, 4 a store product whose order only billing pays) up to its buy_limit;
// placing, moving and removing furniture or characters change the floors. A piece of furniture that yields (f_reward_bool)
// and each character hold reward times: collected, each gives 10 wood, 10 stone and 10 house exp (levels of master
// char_level_data's house_exp), and comes back an hour later. Floors are built for master house_data's wood and stone.
// Friends' houses are visited, liked once a day and give 10 wood once a day; a mini-game's result keeps its top score
// and pays 10 wood per reward tier.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class House
    {
        const int CURRENCY_WOOD = 9;
        const int CURRENCY_STONE = 10;
        const int SOURCE_WOOD = 1;
        const int SOURCE_STONE = 2;
        const int SOURCE_QUARTZ = 3;
        const int REWARD_POINTS = 10;
        const int HAPPY_PER_FURNITURE = 10;

        static JObject Me(Player player)
        {
            JObject house = (JObject)player.State["house/get_me_house"];
            house["now_time"] = Now();
            return house;
        }

        static JObject Floors(Player player)
        {
            return (JObject)Me(player)["house_data"];
        }

        static JObject Idle(Player player)
        {
            return (JObject)player.State["house/get_idle_furniture"]["furnitures"];
        }

        static JObject Master(string table)
        {
            return (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, table + ".json"));
        }

        static int Now()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static JObject Floor(Player player, string floor)
        {
            JObject house = (JObject)Floors(player)[floor];
            if (house == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no floor " + floor);
            return house;
        }

        // The happiness of the house: each placed piece of furniture adds to it.
        static int Happy(Player player)
        {
            int happy = Floors(player).Properties().Sum(f => ((JObject)f.Value["items"]).Count) * HAPPY_PER_FURNITURE;
            Me(player)["happy"] = happy;
            return happy;
        }

        // Reward times come back one an hour up to the maximum.
        static void Restore(JToken holder, int max, int restoreTime)
        {
            int next = (int)holder["reward_times_surplus_timestamp"];
            while (next > 0 && next <= Now() && (int)holder["reward_times"] < max)
            {
                holder["reward_times"] = (int)holder["reward_times"] + 1;
                next = (int)holder["reward_times"] < max ? next + restoreTime : 0;
            }
            holder["reward_times_surplus_timestamp"] = next;
        }

        // Collects a furniture's or character's reward times: wood, stone and exp added to the house; the answer's
        // gain_exp, level_up, house_level, house_exp and receive_list (APIClass.House_Get_*_Resource) filled in.
        static void Collect(Player player, JToken holder, int restoreTime, JObject answer)
        {
            int times = (int)holder["reward_times"];
            if (times <= 0)
                return;
            holder["reward_times"] = 0;
            holder["reward_times_surplus_timestamp"] = Now() + restoreTime;
            JObject me = Me(player);
            me["wood_point"] = (int)me["wood_point"] + times * REWARD_POINTS;
            me["stone_point"] = (int)me["stone_point"] + times * REWARD_POINTS;
            AddReceived(answer, CURRENCY_WOOD, times * REWARD_POINTS);
            AddReceived(answer, CURRENCY_STONE, times * REWARD_POINTS);
            GainExp(player, times * REWARD_POINTS, answer);
        }

        static void AddReceived(JObject answer, int currency, int quantity)
        {
            JArray list = (JArray)(answer["receive_list"] ?? (answer["receive_list"] = new JArray()));
            JObject one = (JObject)list.FirstOrDefault(r => (string)r["reward_id"] == currency.ToString());
            if (one == null)
            {
                one = new JObject(new JProperty("reward_type", Wallet.REWARD_CURRENCY), new JProperty("reward_id", currency.ToString()), new JProperty("quantity", 0), new JProperty("reward_lv", 0));
                list.Add(one);
            }
            one["quantity"] = (int)one["quantity"] + quantity;
        }

        // House exp; the next level is reached at char_level_data[level + 1].house_exp, its exp starting again from 0.
        static void GainExp(Player player, int exp, JObject answer)
        {
            JObject me = Me(player);
            JObject levels = Master("char_level_data");
            int level = (int)me["level"];
            int total = (int)me["exp"] + exp;
            bool levelUp = (bool?)answer["level_up"] ?? false;
            while (levels[(level + 1).ToString()] != null && total >= (int)levels[(level + 1).ToString()]["house_exp"])
            {
                total -= (int)levels[(level + 1).ToString()]["house_exp"];
                level++;
                levelUp = true;
            }
            me["level"] = level;
            me["exp"] = total;
            answer["gain_exp"] = ((int?)answer["gain_exp"] ?? 0) + exp;
            answer["level_up"] = levelUp;
            answer["house_level"] = level;
            answer["house_exp"] = total;
        }

        static void RestoreAll(Player player)
        {
            JObject me = Me(player);
            foreach (JProperty floor in Floors(player).Properties())
            {
                foreach (JProperty item in ((JObject)floor.Value["items"]).Properties())
                {
                    if ((bool)Master("furniture_data")[(string)item.Value["item_id"]]["f_reward_bool"])
                        Restore(item.Value, (int)me["item_reward_times_max"], (int)me["item_reward_times_restore_time"]);
                }
                foreach (JProperty unit in ((JObject)floor.Value["units"]).Properties())
                    Restore(unit.Value, (int)me["unit_reward_times_max"], (int)me["unit_reward_times_restore_time"]);
            }
        }

        // Answers APIClass.House_Get_Me_House.
        [Action("house/get_me_house")]
        static object GetMeHouse(Request request)
        {
            Player player = request.NeedPlayer();
            RestoreAll(player);
            return Me(player);
        }

        // Answers APIClass.House_Get_Idle_Furniture.
        [Action("house/get_idle_furniture")]
        static object GetIdleFurniture(Request request)
        {
            return request.NeedPlayer().State["house/get_idle_furniture"];
        }

        // The store products of the furniture sold for money (f_source_type 4). Answers APIClass.House_Get_Furniture_Purchase_Items.
        [Action("house/get_furniture_purchase_items")]
        static object GetFurniturePurchaseItems(Request request)
        {
            request.NeedPlayer();
            JObject furnitures = new JObject();
            foreach (JProperty row in Master("furniture_data").Properties().Where(r => (int)r.Value["f_source_type"] == 4))
                furnitures[row.Name] = new JObject(new JProperty("product_id", "furniture_" + row.Name));
            return new JObject(new JProperty("furnitures", furnitures));
        }

        // body: furn_id, quantity. Pays the price and puts the new pieces among the furniture not placed; a store product
        // opens an unpaid order instead. Answers APIClass.House_Buy_Furniture.
        [Action("house/buy_furniture")]
        static object BuyFurniture(Request request)
        {
            Player player = request.NeedPlayer();
            string id = request.Get("furn_id");
            int quantity = int.Parse(request.Get("quantity") ?? "1");
            JToken data = Master("furniture_data")[id ?? string.Empty];
            if (data == null || quantity <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no such furniture " + id);
            int owned = Floors(player).Properties().Sum(f => ((JObject)f.Value["items"]).Properties().Count(i => (string)i.Value["item_id"] == id))
                + (Idle(player)[id] == null ? 0 : ((JArray)Idle(player)[id]).Count);
            if (owned + quantity > (int)data["buy_limit"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "furniture " + id + " is at its buy limit");
            JObject answer = new JObject();
            int source = (int)data["f_source_type"];
            int price = (int)data["f_source_value"] * quantity;
            if (source != SOURCE_WOOD && source != SOURCE_STONE && source != SOURCE_QUARTZ)
            {
                JToken orders;
                if (!player.State.TryGetValue("gameorder", out orders))
                    player.State["gameorder"] = orders = new JObject();
                string gameorder = player.ServerNumber + "-" + player.Uid + "-" + (((JObject)orders).Count + 1);
                orders[gameorder] = new JObject(new JProperty("furn_id", id), new JProperty("quantity", quantity), new JProperty("paid", false));
                answer["is_need_confirm"] = true;
                answer["order_info"] = new JObject(new JProperty("gameorder", gameorder), new JProperty("product_id", "furniture_" + id), new JProperty("server_number", player.ServerNumber));
                answer["buy_ids"] = new JArray();
                return answer;
            }
            if (source == SOURCE_QUARTZ)
            {
                Wallet.SpendQuartz(player, price);
            }
            else
            {
                JObject me = Me(player);
                string field = source == SOURCE_WOOD ? "wood_point" : "stone_point";
                if ((int)me[field] < price)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough " + field);
                me[field] = (int)me[field] - price;
            }
            answer["is_need_confirm"] = false;
            answer["order_info"] = null;
            answer["buy_ids"] = AddIdle(player, id, quantity);
            return answer;
        }

        static JArray AddIdle(Player player, string id, int quantity)
        {
            int next = Floors(player).Properties().SelectMany(f => ((JObject)f.Value["items"]).Properties().Select(i => int.Parse(i.Name)))
                .Concat(Idle(player).Properties().SelectMany(p => p.Value.Select(x => int.Parse((string)x)))).DefaultIfEmpty(0).Max() + 1;
            JArray ids = new JArray();
            for (int i = 0; i < quantity; i++)
                ids.Add((next + i).ToString());
            JArray idle = (JArray)(Idle(player)[id] ?? (Idle(player)[id] = new JArray()));
            foreach (JToken one in ids)
                idle.Add(one.DeepClone());
            return ids;
        }

        // body: gameorder. Hands over the furniture of a paid order (billing pays it; this server never does).
        // Answers APIClass.House_Buy_Furniture_Result.
        [Action("house/buy_furniture_result")]
        static object BuyFurnitureResult(Request request)
        {
            Player player = request.NeedPlayer();
            JToken orders;
            JToken order = player.State.TryGetValue("gameorder", out orders) ? orders[request.Get("gameorder") ?? string.Empty] : null;
            if (order == null || !(bool)order["paid"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "order " + request.Get("gameorder") + " is not paid");
            order["paid"] = false;
            return new JObject(new JProperty("buy_ids", AddIdle(player, (string)order["furn_id"], (int)order["quantity"])));
        }

        // body: floor, furniture_info_list [{id, x, y, direction, parent_id}]: the floor's furniture as it now stands; pieces
        // taken from the furniture not placed leave it, pieces of the floor left out go back to it.
        // Answers APIClass.House_Place_Furniture.
        [Action("house/place_furniture")]
        static object PlaceFurniture(Request request)
        {
            Player player = request.NeedPlayer();
            JObject floor = Floor(player, request.Get("floor"));
            JObject items = (JObject)floor["items"];
            JObject placed = new JObject();
            foreach (JToken info in (JArray)request.Body["furniture_info_list"] ?? new JArray())
            {
                string id = (string)info["id"];
                JObject item = (JObject)items[id];
                if (item == null)
                {
                    JProperty idle = Idle(player).Properties().FirstOrDefault(p => ((JArray)p.Value).Any(x => (string)x == id));
                    if (idle == null)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "no furniture " + id);
                    ((JArray)idle.Value).Where(x => (string)x == id).ToList().ForEach(x => x.Remove());
                    item = new JObject(new JProperty("item_id", idle.Name), new JProperty("reward_times", 0),
                        new JProperty("reward_times_surplus_timestamp", Now() + (int)Me(player)["item_reward_times_restore_time"]));
                }
                item["x"] = (int)info["x"];
                item["y"] = (int)info["y"];
                item["direction"] = (int)info["direction"];
                item["parent_id"] = (string)info["parent_id"] ?? "0";
                placed[id] = item;
            }
            foreach (JProperty left in items.Properties().Where(p => placed[p.Name] == null).ToList())
                ToIdle(player, left.Name, (string)left.Value["item_id"]);
            floor["items"] = placed;
            return new JObject(new JProperty("happy", Happy(player)), new JProperty("total_interactive_times", Me(player)["total_interactive_times"]), new JProperty("items", placed.DeepClone()));
        }

        static void ToIdle(Player player, string id, string itemId)
        {
            JArray idle = (JArray)(Idle(player)[itemId] ?? (Idle(player)[itemId] = new JArray()));
            idle.Add(id);
        }

        // body: furniture_id_list, floor: the pieces go back to the furniture not placed. Answers APIClass.House_Remove_Furniture.
        [Action("house/remove_furniture")]
        static object RemoveFurniture(Request request)
        {
            Player player = request.NeedPlayer();
            JObject items = (JObject)Floor(player, request.Get("floor"))["items"];
            foreach (JToken id in (JArray)request.Body["furniture_id_list"] ?? new JArray())
            {
                JToken item = items[(string)id];
                if (item == null)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no furniture " + id + " on floor " + request.Get("floor"));
                ToIdle(player, (string)id, (string)item["item_id"]);
                items.Remove((string)id);
            }
            return new JObject(new JProperty("happy", Happy(player)), new JProperty("total_interactive_times", Me(player)["total_interactive_times"]));
        }

        // body: unit_id_list, floor: the characters of the floor (a character stands on one floor only).
        // Answers APIClass.House_Place_Unit.
        [Action("house/place_unit")]
        static object PlaceUnit(Request request)
        {
            Player player = request.NeedPlayer();
            JObject floor = Floor(player, request.Get("floor"));
            JObject owned = (JObject)player.State["player/unit"]["unit_data"];
            JObject units = new JObject();
            foreach (JToken token in (JArray)request.Body["unit_id_list"] ?? new JArray())
            {
                string id = (string)token;
                if (owned[id] == null)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + id);
                JToken unit = Floors(player).Properties().Select(f => f.Value["units"][id]).FirstOrDefault(u => u != null);
                units[id] = unit != null ? unit.DeepClone() : new JObject(new JProperty("is_interactive", true), new JProperty("reward_times", 0),
                    new JProperty("reward_times_surplus_timestamp", Now() + (int)Me(player)["unit_reward_times_restore_time"]));
            }
            foreach (JProperty other in Floors(player).Properties())
            {
                foreach (JProperty unit in ((JObject)other.Value["units"]).Properties().Where(u => units[u.Name] != null).ToList())
                    unit.Remove();
            }
            floor["units"] = units;
            JObject floors = new JObject(Floors(player).Properties().Select(f => new JProperty(f.Name, f.Value["units"].DeepClone())));
            return new JObject(new JProperty("floors", floors), new JProperty("total_happy", Happy(player)));
        }

        // body: unit_id: the character leaves the house.
        [Action("house/remove_unit")]
        static object RemoveUnit(Request request)
        {
            Player player = request.NeedPlayer();
            foreach (JProperty floor in Floors(player).Properties())
                ((JObject)floor.Value["units"]).Remove(request.Get("unit_id") ?? string.Empty);
            return new JObject();
        }

        // Builds the next floor for master house_data's wood and stone, from its account and VIP level.
        [Action("house/add_floor")]
        static object AddFloor(Request request)
        {
            Player player = request.NeedPlayer();
            JObject me = Me(player);
            string next = (Floors(player).Count + 1).ToString();
            JToken data = Master("house_data")[next];
            if (data == null || (int)me["wood_point"] < (int)data["f_resource_A"] || (int)me["stone_point"] < (int)data["f_resource_B"]
                || (int)player.UserData["level"] < (int)data["f_account_lv"] || (int)player.UserData["vip_level"] < (int)data["f_vip_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "floor " + next + " cannot be built");
            me["wood_point"] = (int)me["wood_point"] - (int)data["f_resource_A"];
            me["stone_point"] = (int)me["stone_point"] - (int)data["f_resource_B"];
            Floors(player)[next] = new JObject(new JProperty("items", new JObject()), new JProperty("units", new JObject()));
            return new JObject();
        }

        // Collects every reward time of the house. Answers APIClass.House_Get_All_Resource.
        [Action("house/get_all_resource")]
        static object GetAllResource(Request request)
        {
            Player player = request.NeedPlayer();
            RestoreAll(player);
            JObject me = Me(player);
            JObject answer = new JObject(new JProperty("receive_list", new JArray()));
            foreach (JProperty floor in Floors(player).Properties())
            {
                foreach (JProperty item in ((JObject)floor.Value["items"]).Properties())
                    Collect(player, item.Value, (int)me["item_reward_times_restore_time"], answer);
                foreach (JProperty unit in ((JObject)floor.Value["units"]).Properties())
                    Collect(player, unit.Value, (int)me["unit_reward_times_restore_time"], answer);
            }
            GainExp(player, 0, answer);
            answer["house_data"] = Floors(player).DeepClone();
            return answer;
        }

        // body: id. Answers APIClass.House_Get_Furniture_Resource.
        [Action("house/get_furniture_resource")]
        static object GetFurnitureResource(Request request)
        {
            Player player = request.NeedPlayer();
            RestoreAll(player);
            JToken item = Floors(player).Properties().Select(f => f.Value["items"][request.Get("id") ?? string.Empty]).FirstOrDefault(i => i != null);
            if (item == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no furniture " + request.Get("id"));
            return CollectOne(player, item, (int)Me(player)["item_reward_times_restore_time"]);
        }

        // body: unit_id. Answers APIClass.House_Get_Unit_Resource.
        [Action("house/get_unit_resource")]
        static object GetUnitResource(Request request)
        {
            Player player = request.NeedPlayer();
            RestoreAll(player);
            JToken unit = Floors(player).Properties().Select(f => f.Value["units"][request.Get("unit_id") ?? string.Empty]).FirstOrDefault(u => u != null);
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + request.Get("unit_id") + " in the house");
            return CollectOne(player, unit, (int)Me(player)["unit_reward_times_restore_time"]);
        }

        static JObject CollectOne(Player player, JToken holder, int restoreTime)
        {
            JObject answer = new JObject(new JProperty("receive_list", new JArray()));
            Collect(player, holder, restoreTime, answer);
            GainExp(player, 0, answer);
            answer["reward_times"] = holder["reward_times"];
            answer["reward_times_surplus_timestamp"] = holder["reward_times_surplus_timestamp"];
            return answer;
        }

        static Player Friend(Player self, string uid)
        {
            Player friend = Players.All.FirstOrDefault(p => p.Uid == uid && p.ServerNumber == self.ServerNumber);
            if (friend == null || self.State["friend/list"]["friend_list_data"][uid] == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "player " + uid + " is not a friend");
            return friend;
        }

        // What a player did today in friends' houses: State["house_visits"] {date, liked: [uid], received: [uid]}.
        static JObject Visits(Player player)
        {
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            JToken visits;
            if (!player.State.TryGetValue("house_visits", out visits) || (string)visits["date"] != today)
                player.State["house_visits"] = visits = new JObject(new JProperty("date", today), new JProperty("liked", new JArray()), new JProperty("received", new JArray()));
            return (JObject)visits;
        }

        static bool Did(Player player, string what, string uid)
        {
            return ((JArray)Visits(player)[what]).Any(x => (string)x == uid);
        }

        // The player's friends with their houses' likes. Answers APIClass.House_Get_Friends.
        [Action("house/get_friends")]
        static object GetFriends(Request request)
        {
            Player player = request.NeedPlayer();
            JObject friends = new JObject();
            foreach (JProperty entry in ((JObject)player.State["friend/list"]["friend_list_data"]).Properties())
            {
                Player friend = Players.All.FirstOrDefault(p => p.Uid == entry.Name && p.ServerNumber == player.ServerNumber);
                if (friend == null)
                    continue;
                JObject data = new JObject();
                foreach (string key in new[] { "nickname", "level", "leader_unit", "leader_unit_lv", "leader_unit_quality_lv", "leader_unit_star_lv" })
                    data[key] = entry.Value[key]?.DeepClone();
                data["pressed_like_count"] = Me(friend)["pressed_like_count"];
                data["is_liked_today"] = Did(player, "liked", friend.Uid);
                friends[friend.Uid] = data;
            }
            return new JObject(new JProperty("friends", friends));
        }

        // body: target_player_uid. A friend's house: each floor's furniture and characters. Answers APIClass.House_Get_Player_House.
        [Action("house/get_player_house")]
        static object GetPlayerHouse(Request request)
        {
            Player player = request.NeedPlayer();
            Player friend = Friend(player, request.Get("target_player_uid"));
            JObject me = Me(friend);
            JObject floors = new JObject();
            foreach (JProperty floor in Floors(friend).Properties())
                floors[floor.Name] = new JObject(new JProperty("items", floor.Value["items"].DeepClone()), new JProperty("units", new JArray(((JObject)floor.Value["units"]).Properties().Select(u => u.Name))));
            JObject answer = new JObject();
            answer["can_like"] = !Did(player, "liked", friend.Uid);
            answer["can_receive"] = !Did(player, "received", friend.Uid);
            answer["pressed_like_count"] = me["pressed_like_count"];
            answer["house_data"] = floors;
            answer["level"] = me["level"];
            answer["happy"] = Happy(friend);
            return answer;
        }

        // body: target_player_uid. Once a day a friend's house gives 10 wood. Answers APIClass.House_Get_Player_Resource.
        [Action("house/get_player_resource")]
        static object GetPlayerResource(Request request)
        {
            Player player = request.NeedPlayer();
            Player friend = Friend(player, request.Get("target_player_uid"));
            if (Did(player, "received", friend.Uid))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "already received from " + friend.Uid + " today");
            ((JArray)Visits(player)["received"]).Add(friend.Uid);
            JObject me = Me(player);
            me["wood_point"] = (int)me["wood_point"] + REWARD_POINTS;
            JObject answer = new JObject(new JProperty("receive_list", new JArray()));
            AddReceived(answer, CURRENCY_WOOD, REWARD_POINTS);
            return answer;
        }

        // body: target_player_uid. Once a day a like for a friend's house, worth 10 house exp to the player.
        // Answers APIClass.House_Give_Like.
        [Action("house/give_like")]
        static object GiveLike(Request request)
        {
            Player player = request.NeedPlayer();
            Player friend = Friend(player, request.Get("target_player_uid"));
            if (Did(player, "liked", friend.Uid))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "already liked " + friend.Uid + " today");
            ((JArray)Visits(player)["liked"]).Add(friend.Uid);
            Me(friend)["pressed_like_count"] = (int)Me(friend)["pressed_like_count"] + 1;
            JObject answer = new JObject();
            GainExp(player, REWARD_POINTS, answer);
            return answer;
        }

        // The top scores of the mini-games: State["house_games"] {game_type: top score}.
        static JObject Games(Player player)
        {
            JToken games;
            if (!player.State.TryGetValue("house_games", out games))
                player.State["house_games"] = games = new JObject();
            return (JObject)games;
        }

        // body: game_type. Answers APIClass.House_Game_Start.
        [Action("house/game_start")]
        static object GameStart(Request request)
        {
            Player player = request.NeedPlayer();
            return new JObject(new JProperty("top_score", (int?)Games(player)[request.Get("game_type") ?? "0"] ?? 0));
        }

        // body: unit_id, game_type, game_score, is_new_record. The character has played today; the reward tier of the score
        // (as the game shows it: up to 100, up to 400, more) pays 10 wood a tier. Answers APIClass.House_Game_Result.
        [Action("house/game_result")]
        static object GameResult(Request request)
        {
            Player player = request.NeedPlayer();
            int score = int.Parse(request.Get("game_score") ?? "0");
            string type = request.Get("game_type") ?? "0";
            if (score > ((int?)Games(player)[type] ?? 0))
                Games(player)[type] = score;
            JObject me = Me(player);
            JArray interacted = (JArray)me["interacted_units"];
            string unit = request.Get("unit_id") ?? string.Empty;
            if (!interacted.Any(u => (string)u == unit))
                interacted.Add(unit);
            int tier = score <= 100 ? 1 : score <= 400 ? 2 : 3;
            me["wood_point"] = (int)me["wood_point"] + tier * REWARD_POINTS;
            JObject answer = new JObject();
            GainExp(player, REWARD_POINTS, answer);
            answer["interacted_units"] = interacted.DeepClone();
            answer["total_interactive_times"] = me["total_interactive_times"];
            answer["received_reward"] = new JArray(new JObject(new JProperty("reward_type", Wallet.REWARD_CURRENCY), new JProperty("reward_id", CURRENCY_WOOD.ToString()),
                new JProperty("quantity", tier * REWARD_POINTS), new JProperty("reward_lv", 0), new JProperty("reward_sp", false)));
            return answer;
        }

        // body: unit_id, game_type, game_score: a play with a character outside the mini-games' results, paid as a result is.
        // Answers APIClass.House_Interact_Unit.
        [Action("house/interact_unit")]
        static object InteractUnit(Request request)
        {
            JObject result = (JObject)GameResult(request);
            return new JObject(new JProperty("received_reward", result["received_reward"]));
        }
    }
}

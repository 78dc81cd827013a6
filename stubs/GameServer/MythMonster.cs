// Stand-in of the game server's myth monsters (creatures, "beasts"; not rebuilt): a player's creatures are their copy of
// Data/Player/player/beast_list.json. player/beast_list answers it, a locked creature marked can_unlock while the player
// holds its unlock_item (master m_creature_data); player/beast_unlock spends one unlock_item; player/beast_lv_up feeds
// items (their item_data exp and common_value seconds of saturation); player/beast_quality_up pays "creature_quality"
// items and guild gold. Costs as the client's GameManager counts them (GetLvUpExpCost, GetUpgradeItemCost, GetGuildGoldCost).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class MythMonster
    {
        const string UPGRADE_ITEM = "creature_quality";
        const int GUILD_GOLD = 5;                       // ENUM.Currency
        const int EXP_BASE = 100;
        const int GUILD_GOLD_BASE = 1000;
        const int FULL_SATURATION = 43200;

        static JObject MasterTable(string name)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", name + ".json"));
        }

        static JObject Items(Player player)
        {
            return (JObject)player.State["player/item"]["item_data"];
        }

        static void SpendItem(Player player, string id, int count)
        {
            JObject items = Items(player);
            Wallet.NeedItem(player, id, count);
            int left = (int)items[id] - count;
            if (left > 0)
                items[id] = left;
            else
                items.Remove(id);
        }

        static JObject Beast(Player player, string beastId, bool unlocked)
        {
            JObject beast = (JObject)player.State["player/beast_list"]["beast_data"][beastId];
            if (beast == null || (bool)beast["is_unlock"] != unlocked)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no " + (unlocked ? "unlocked" : "locked") + " creature " + beastId);
            return beast;
        }

        static JObject PowerAfter(Player player)
        {
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            JObject answer = new JObject();
            answer["power_after"] = units.Properties().Sum(p => (int?)p.Value["power"] ?? 0);
            return answer;
        }

        // Answers APIClass.Player_Beast_List.
        [Action("player/beast_list")]
        static object List(Request request)
        {
            Player player = request.NeedPlayer();
            JObject master = MasterTable("m_creature_data");
            JObject list = (JObject)player.State["player/beast_list"];
            foreach (JProperty beast in ((JObject)list["beast_data"]).Properties())
            {
                string unlockItem = (string)master[beast.Name]["unlock_item"];
                beast.Value["can_unlock"] = !(bool)beast.Value["is_unlock"] && ((int?)Items(player)[unlockItem] ?? 0) > 0;
            }
            list["now_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return list;
        }

        // body: beast_id. No answer data (the client counts the item itself).
        [Action("player/beast_unlock")]
        static object Unlock(Request request)
        {
            Player player = request.NeedPlayer();
            string beastId = request.Get("beast_id");
            JObject beast = Beast(player, beastId, false);
            SpendItem(player, (string)MasterTable("m_creature_data")[beastId]["unlock_item"], 1);
            beast["is_unlock"] = true;
            beast["can_unlock"] = false;
            return new JObject();
        }

        // body: beast_id, fodder_list (item id -> count). Answers APIClass.Player_Beast_Lv_Up.
        [Action("player/beast_lv_up")]
        static object LvUp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject beast = Beast(player, request.Get("beast_id"), true);
            if ((int)beast["lv"] >= (int)MasterTable("game_settings_table_data")["creature_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "creature at max level");
            JObject itemData = MasterTable("item_data");
            JObject fodder = (JObject)request.Body["fodder_list"];
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (JProperty food in fodder.Properties())
            {
                JToken item = itemData[food.Name];
                int count = (int)food.Value;
                if (item == null || count <= 0)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "no food " + food.Name);
                SpendItem(player, food.Name, count);
                for (int i = 0; i < count; i++)
                {
                    long saturation = (long)beast["saturation_end_timestamp"];
                    int seconds = (int)item["common_value"];
                    if (saturation + seconds >= now + FULL_SATURATION)
                        beast["saturation_end_timestamp"] = now + FULL_SATURATION;
                    else if (saturation == 0)
                        beast["saturation_end_timestamp"] = now + seconds;
                    else
                        beast["saturation_end_timestamp"] = saturation + seconds;
                    beast["exp"] = (int)beast["exp"] + (int)item["exp"];
                }
            }
            while ((int)beast["exp"] >= EXP_BASE * (int)beast["lv"])
            {
                beast["exp"] = (int)beast["exp"] - EXP_BASE * (int)beast["lv"];
                beast["lv"] = (int)beast["lv"] + 1;
            }
            return PowerAfter(player);
        }

        // body: beast_id. Answers APIClass.Player_Beast_Quality_Up.
        [Action("player/beast_quality_up")]
        static object QualityUp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject beast = Beast(player, request.Get("beast_id"), true);
            int quality = (int)beast["quality_lv"];
            if (quality >= (int)MasterTable("game_settings_table_data")["creature_quality"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "creature at max quality");
            Wallet.NeedItem(player, UPGRADE_ITEM, quality + 1);
            Wallet.Pay(player, GUILD_GOLD, GUILD_GOLD_BASE * (quality + 1));
            SpendItem(player, UPGRADE_ITEM, quality + 1);
            beast["quality_lv"] = quality + 1;
            return PowerAfter(player);
        }
    }
}

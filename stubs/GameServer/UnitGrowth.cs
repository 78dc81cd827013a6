// Stand-in of the game server's unit growth on the forging screen (not rebuilt), kept in "player/unit":
// player/unit_strengthen gives a unit the exp of EXP items (item_data exp) and raises its level by char_level_data
// (talent_<talent> of the next level) up to the player's level and char_level_max; at that cap the exp may fill up to
// the next level's but no further. player/unit_quality_up breaks a unit's limit (quality_lv + 1) once it reaches the
// lv_limit of char_quality_data of the new quality, paying its gold, materials and breath_cost "breath".
// player/unit_star_up raises star_lv by one once quality_lv reaches char_rarity_data quality_limit of the new star,
// paying its gold and frag_cost of the unit's fragments, and opens a skill level at stars 2, 3 and 4 as the client does.
// player/buy_skill_point fills the skill points to 20 for 50 quartz times the day's buys + 1, at most the VIP level's
// sp_buy_count times ("player/vip_status" buy_sp_count).
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UnitGrowth
    {
        const int SKILL_POINT_FULL = 20;
        const int SKILL_POINT_QUARTZ = 50;

        static JObject Master(string name)
        {
            return (JObject)Server.ReadData(Path.Combine("Master", name + ".json"));
        }

        static JObject Unit(Player player, string unitId)
        {
            JObject unit = player.State["player/unit"]["unit_data"][unitId ?? string.Empty] as JObject;
            if (unit == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unitId);
            return unit;
        }

        // body: unit_id, item_list ({"<EXP item id>": count}).
        [Action("player/unit_strengthen")]
        static object Strengthen(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = (string)request.Body["unit_id"];
            JObject unit = Unit(player, unitId);
            JObject list = request.Body["item_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "item_list is needed");

            JObject itemData = Master("item_data");
            JObject levels = Master("char_level_data");
            string talent = "talent_" + Master("character_data")[unitId]["talent"];
            int cap = System.Math.Min((int)player.UserData["level"], (int)Master("game_settings_table_data")["char_level_max"]);
            int lv = (int)unit["lv"];
            int exp = (int)unit["exp"];
            foreach (JProperty item in list.Properties())
            {
                if (itemData[item.Name] == null || (int)itemData[item.Name]["exp"] <= 0)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, item.Name + " is no EXP item");
                for (int i = 0; i < (int)item.Value; i++)
                {
                    int next = (int)(levels[(lv + 1).ToString()] ?? levels[lv.ToString()])[talent];
                    if (lv >= cap && exp + (int)itemData[item.Name]["exp"] > next)
                        throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit is at the player's level");
                    exp += (int)itemData[item.Name]["exp"];
                    while (lv < cap && exp >= (int)levels[(lv + 1).ToString()][talent])
                    {
                        exp -= (int)levels[(lv + 1).ToString()][talent];
                        lv++;
                    }
                }
            }
            Wallet.TakeItems(player, list);
            unit["lv"] = lv;
            unit["exp"] = exp;
            return new JObject();
        }

        // body: quality_up_list ({"<unit id>": 1}).
        [Action("player/unit_quality_up")]
        static object QualityUp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = request.Body["quality_up_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "quality_up_list is needed");
            foreach (JProperty one in list.Properties())
            {
                JObject unit = Unit(player, one.Name);
                if ((int)unit["quality_lv"] >= (int)Master("game_settings_table_data")["char_quality_max"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit's quality is at its max");
                JToken data = Master("char_quality_data")[((int)unit["quality_lv"] + 1).ToString()];
                if ((int)unit["lv"] < (int)data["lv_limit"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit's level is under " + data["lv_limit"]);
                JObject cost = (JObject)data["material"].DeepClone();
                cost["breath"] = ((int?)cost["breath"] ?? 0) + (int)data["breath_cost"];
                Wallet.NeedGold(player, (int)data["gold_cost"]);
                Wallet.TakeItems(player, cost);
                Wallet.Pay(player, Wallet.GOLD, (int)data["gold_cost"]);
                unit["quality_lv"] = (int)unit["quality_lv"] + 1;
            }
            return new JObject();
        }

        // body: star_up_list ({"<unit id>": 1}).
        [Action("player/unit_star_up")]
        static object StarUp(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = request.Body["star_up_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "star_up_list is needed");
            foreach (JProperty one in list.Properties())
            {
                JObject unit = Unit(player, one.Name);
                int star = (int)unit["star_lv"] + 1;
                if (star > (int)Master("game_settings_table_data")["char_rarity_max"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit's stars are at their max");
                JToken data = Master("char_rarity_data")[star.ToString()];
                if ((int)unit["quality_lv"] < (int)data["quality_limit"])
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "the unit's quality is under " + data["quality_limit"]);
                JObject cost = new JObject();
                cost[(string)Master("character_data")[one.Name]["frag"]] = data["frag_cost"];
                Wallet.NeedGold(player, (int)data["gold_cost"]);
                Wallet.TakeItems(player, cost);
                Wallet.Pay(player, Wallet.GOLD, (int)data["gold_cost"]);
                unit["star_lv"] = star;
                JArray skills = (JArray)unit["skill_info"];
                int opened = star == 2 ? 1 : star == 3 ? 3 : star == 4 ? 4 : -1;
                if (opened >= 0)
                    skills[opened] = (int)skills[opened] + 1;
            }
            return new JObject();
        }

        [Action("player/buy_skill_point")]
        static object BuySkillPoint(Request request)
        {
            Player player = request.NeedPlayer();
            JObject status = (JObject)player.State["player/vip_status"]["vip_status"];
            int bought = (int)status["buy_sp_count"];
            if ((int)Master("vip_data")[player.UserData["vip_level"].ToString()]["sp_buy_count"] <= bought)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no more skill point buys today");
            Wallet.SpendQuartz(player, SKILL_POINT_QUARTZ * (bought + 1));
            player.UserData["skill_point"] = SKILL_POINT_FULL;
            status["buy_sp_count"] = bought + 1;
            return new JObject();
        }
    }
}

// Stand-in of the game server's guild building fund (not rebuilt): system/corps_building_fund invests in a building of
// the asking player's guild. The player's n-th fund of the day costs n * quartz_per_time quartz (the first is free, as
// GuildIsland_Main and Popup_GuildIslandInvestment reckon it), at most game_settings guild_build_times a day and only
// below level guild_building_lv. The building gains exp_per_fund exp (Data/Settings/guild_fund.json) and levels up at
// 30 + 60 * level^2 (the client's bar); the player is paid reward_list (guild_gold, ENUM.Currency 5, kept in "player/me").
// Answers APIClass.System_Corps_Building_Fund; the day's fund count is what system/corps_building_list answers.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuildDonate
    {
        // player -> the day and how many funds that day
        static readonly Dictionary<Player, KeyValuePair<DateTime, int>> s_Times = new Dictionary<Player, KeyValuePair<DateTime, int>>();

        public static int TimesToday(Player player)
        {
            KeyValuePair<DateTime, int> times;
            return s_Times.TryGetValue(player, out times) && times.Key == DateTime.Today ? times.Value : 0;
        }

        static JObject Settings
        {
            get { return (JObject)Server.ReadData(Path.Combine("Settings", "guild_fund.json")); }
        }

        // body: building_id.
        [Action("system/corps_building_fund")]
        static object Fund(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = Guild.Of(player);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not in a guild");
            string buildingId = request.Get("building_id") ?? string.Empty;
            JObject building = corps.Buildings[buildingId] as JObject;
            if (building == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no building " + buildingId);
            JObject gameSettings = (JObject)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"));
            int times = TimesToday(player);
            if (times >= (int)gameSettings["guild_build_times"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no more funds today");
            if ((int)building["level"] >= (int)gameSettings["guild_building_lv"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the building is at its top level");

            JObject settings = Settings;
            Wallet.SpendQuartz(player, times * (int)settings["quartz_per_time"]);
            s_Times[player] = new KeyValuePair<DateTime, int>(DateTime.Today, times + 1);

            int gain = (int)settings["exp_per_fund"];
            int level = (int)building["level"];
            int exp = (int)building["exp"] + gain;
            while (level < (int)gameSettings["guild_building_lv"] && exp >= 30 + 60 * level * level)
            {
                exp -= 30 + 60 * level * level;
                level++;
            }
            building["level"] = level;
            building["exp"] = exp;
            building["total_exp"] = (int)building["total_exp"] + gain;

            JArray rewards = (JArray)settings["reward_list"];
            foreach (JObject reward in rewards)
                Wallet.Give(player, (int)reward["reward_type"], (string)reward["reward_id"], (int)reward["quantity"]);

            JObject answer = new JObject();
            answer["corps_building_fund_list"] = new JObject { [buildingId] = building.DeepClone() };
            answer["receive_list"] = rewards.DeepClone();
            answer["power_after"] = (int?)player.UserData["team_power"] ?? 0;
            return answer;
        }
    }
}

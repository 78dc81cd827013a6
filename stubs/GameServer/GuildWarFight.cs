// Stand-in of the game server's guild war fighting (not rebuilt): system/select_attack_city (the master chooses the castle
// the guild attacks, paid game_settings guild_war_join_reward guild coin), system/corps_war_atk_city_info (the target's
// buildings as its holder keeps them), system/attack_building (in the siege stage one of the player's day's battles,
// vip_data battle_ap, takes hp off a building by the player's team power; hp 0 is isdamage), system/mend_building (one
// of those battles brings a held castle's damaged building back to its full hp), system/corps_war_attack_embrave (one
// more percent of attack for quartz), system/reset_corps_war_count (the day's battles again), system/setting_corps_war_type
// (the guild's war type, kept), and the results system/corps_war_atk_result / def_result (none before the war's end: those
// that a finished war of Data/Others keeps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuildWarFight
    {
        const int SIEGE = 2;
        const int GUILD_GOLD = 5;               // ENUM.Currency
        const int EMBRAVE_QUARTZ = 20;
        static readonly string[] BUILDINGS = { "war_door", "war_tower", "war_sub" };
        // player -> battles used today; player -> attack percent added
        static readonly Dictionary<Player, KeyValuePair<DateTime, int>> s_Used = new Dictionary<Player, KeyValuePair<DateTime, int>>();
        static readonly Dictionary<Player, int> s_Embrave = new Dictionary<Player, int>();
        static readonly Dictionary<Corps, int> s_WarTypes = new Dictionary<Corps, int>();

        static JObject GameSettings
        {
            get { return (JObject)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json")); }
        }

        public static int RemainingCount(Player player)
        {
            int max = (int)Server.ReadData(Path.Combine("Master", "vip_data.json"))[((int?)player.UserData["vip_level"] ?? 0).ToString()]["battle_ap"];
            KeyValuePair<DateTime, int> used;
            return max - (s_Used.TryGetValue(player, out used) && used.Key == DateTime.Today ? used.Value : 0);
        }

        static void UseBattle(Player player)
        {
            if (RemainingCount(player) <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no battles left today");
            KeyValuePair<DateTime, int> used;
            int count = s_Used.TryGetValue(player, out used) && used.Key == DateTime.Today ? used.Value : 0;
            s_Used[player] = new KeyValuePair<DateTime, int>(DateTime.Today, count + 1);
        }

        static Corps NeedCorps(Player player)
        {
            Corps corps = Guild.Of(player);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not in a guild");
            return corps;
        }

        static JObject CityInfo(Corps holder, string castleId, string buildingId)
        {
            JObject info = new JObject();
            foreach (string building in BUILDINGS.Where(b => buildingId == null || b == buildingId))
                info[building] = GuildWar.Building(holder, castleId, building).DeepClone();
            return info;
        }

        // body: city_id. Answers APIClass.System_Select_Attack_City.
        [Action("system/select_attack_city")]
        static object SelectAttackCity(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = NeedCorps(player);
            string castleId = request.Get("city_id");
            if (corps.Master != player && !(corps.Positions.ContainsKey(player) && corps.Positions[player] <= 2))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "only the master or vice chooses the target");
            if (GuildWar.HolderOf(player.ServerNumber, castleId) == corps || GuildWar.TargetOf(corps) != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no target to choose");
            GuildWar.Target(corps, castleId);
            JObject reward = new JObject { ["reward_type"] = Wallet.REWARD_CURRENCY, ["reward_id"] = GUILD_GOLD.ToString(), ["quantity"] = (int)GameSettings["guild_war_join_reward"], ["reward_lv"] = 0 };
            Wallet.Give(player, Wallet.REWARD_CURRENCY, GUILD_GOLD.ToString(), (int)reward["quantity"]);
            JObject answer = new JObject();
            answer["receive_list"] = reward;
            return answer;
        }

        // The castle the asking player's guild attacks, and the guild holding it.
        static Corps Target(Request request, out string castleId)
        {
            Corps corps = NeedCorps(request.NeedPlayer());
            castleId = request.Get("city_id");
            Corps holder = GuildWar.HolderOf(request.Player.ServerNumber, castleId);
            if (GuildWar.TargetOf(corps) != castleId || holder == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the guild does not attack " + castleId);
            return holder;
        }

        // body: city_id. Answers APIClass.System_Corps_War_Atk_City_Info for the guild's target.
        [Action("system/corps_war_atk_city_info")]
        static object AtkCityInfo(Request request)
        {
            string castleId;
            Corps holder = Target(request, out castleId);
            Corps corps = Guild.Of(request.Player);
            JObject answer = new JObject();
            answer["stage"] = GuildWar.StageOf(request.Player.ServerNumber, castleId);
            answer["corps_type"] = s_WarTypes.ContainsKey(corps) ? s_WarTypes[corps] : 1;
            answer["remaining_count"] = RemainingCount(request.Player);
            answer["embrave_count"] = s_Embrave.ContainsKey(request.Player) ? s_Embrave[request.Player] : 0;
            answer["end_time"] = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeSeconds();
            answer["war_main"] = new JObject { ["apply_total_power"] = corps.Members.Sum(p => (int?)p.UserData["team_power"] ?? 0), ["apply_persons"] = corps.Members.Count, ["corps_persons"] = corps.Members.Count };
            answer["city_info"] = CityInfo(holder, castleId, null);
            return answer;
        }

        // body: city_id, building_id. Answers APIClass.System_Attack_Building.
        [Action("system/attack_building")]
        static object AttackBuilding(Request request)
        {
            string castleId;
            Corps holder = Target(request, out castleId);
            string buildingId = request.Get("building_id");
            if (!BUILDINGS.Contains(buildingId) || GuildWar.StageOf(request.Player.ServerNumber, castleId) != SIEGE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no siege of " + castleId + " " + buildingId);
            JObject building = GuildWar.Building(holder, castleId, buildingId);
            if ((bool)building["isdamage"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, buildingId + " is destroyed");
            UseBattle(request.Player);
            int embrave = s_Embrave.ContainsKey(request.Player) ? s_Embrave[request.Player] : 0;
            long power = Math.Max(1000, (int?)request.Player.UserData["team_power"] ?? 0);
            long atk = Math.Min((long)building["hp"], power * 100 * (100 + embrave) / 100);
            building["hp"] = (long)building["hp"] - atk;
            building["isdamage"] = (long)building["hp"] <= 0;
            JObject answer = new JObject();
            answer["atk_hp"] = atk;
            answer["city_info"] = CityInfo(holder, castleId, buildingId);
            return answer;
        }

        // body: city_id, building_id (of a castle the guild holds). Answers APIClass.System_Mend_Building.
        [Action("system/mend_building")]
        static object MendBuilding(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = NeedCorps(player);
            string castleId = request.Get("city_id");
            string buildingId = request.Get("building_id");
            if (GuildWar.HolderOf(player.ServerNumber, castleId) != corps || !BUILDINGS.Contains(buildingId) || GuildWar.StageOf(player.ServerNumber, castleId) != SIEGE)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no siege of the guild's " + castleId + " " + buildingId);
            JObject building = GuildWar.Building(corps, castleId, buildingId);
            if ((bool)building["isdamage"] || (long)building["hp"] >= (long)building["maxhp"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, buildingId + " cannot be mended");
            UseBattle(player);
            long repair = (long)building["maxhp"] - (long)building["hp"];
            building["hp"] = building["maxhp"];
            JObject answer = new JObject();
            answer["repair_hp"] = repair;
            answer["city_info"] = CityInfo(corps, castleId, buildingId);
            return answer;
        }

        // Answers APIClass.System_Corps_War_Attack_Embrave.
        [Action("system/corps_war_attack_embrave")]
        static object AttackEmbrave(Request request)
        {
            Player player = request.NeedPlayer();
            NeedCorps(player);
            Wallet.SpendQuartz(player, EMBRAVE_QUARTZ);
            s_Embrave[player] = (s_Embrave.ContainsKey(player) ? s_Embrave[player] : 0) + 1;
            JObject answer = new JObject();
            answer["embrave_count"] = s_Embrave[player];
            return answer;
        }

        [Action("system/reset_corps_war_count")]
        static object ResetCount(Request request)
        {
            s_Used.Remove(request.NeedPlayer());
            return new JObject();
        }

        // body: type (GuildWar_Main.CorpsType).
        [Action("system/setting_corps_war_type")]
        static object SettingWarType(Request request)
        {
            s_WarTypes[NeedCorps(request.NeedPlayer())] = int.Parse(request.Get("type"));
            return new JObject();
        }

        // The results of the asking guild's finished war (GuildWar.ResultOf); else, no war of the guild having ended,
        // APIClass.System_Corps_War_Atk_Result / Def_Result with is_data off.
        [Action("system/corps_war_atk_result")]
        [Action("system/corps_war_def_result")]
        static object Result(Request request)
        {
            Player player = request.NeedPlayer();
            JToken result = GuildWar.ResultOf(NeedCorps(player), request.Action.EndsWith("atk_result") ? "atk" : "def", player);
            if (result != null)
                return result.DeepClone();
            JObject answer = new JObject();
            answer["is_data"] = false;
            answer["list"] = new JArray();
            return answer;
        }
    }
}

// Stand-in of the game server's guild war ("corps war") actions (not rebuilt): the four castles of each server, the
// guild holding each, and the three buildings (war_door, war_tower, war_sub) a holding guild defends, kept in memory.
// system/corps_query_member lists the asking player's guild; system/corps_application_query the players waiting on it;
// system/corps_war_city_list the castles as the asking guild sees them (button_status 2: it holds the castle, goes to
// defend it; 1: it may choose it as a target); system/corps_war_def_city_info a held castle's buildings;
// system/corps_war_defense_jobs builds a building one level up for the castle's "defence" quartz (the hp kept at the
// same share of its maximum). The war's stage is one for all (GuildWar.Stage, 1 = strategy: building time) but where a castle
// of Data/Others/guilds.json keeps its own (StageOf); a guild's chosen target castle shows button_status 3. The city list
// answers the stage of the asking guild's war (the furthest of the castles it holds); a castle at stage 4 (war over) of
// Data/Others keeps its war's results (ResultOf), whose report a player reads once. system/corps_war_register registers
// the asking player's guild for the next war (the city list's corps_war_apply_status 1 from then on) and pays the player
// game_settings guild_war_join_reward guild coins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuildWar
    {
        // ENUM of the client's GuildWar_Main.WarStatus: 0 wait, 1 strategy, 2 siege, 3 full attack, 4 final.
        public static int Stage = 1;

        static readonly string[] CASTLES = { "castle_01", "castle_02", "castle_03", "castle_04" };
        static readonly string[] BUILDINGS = { "war_door", "war_tower", "war_sub" };
        // ENUM.Currency.guild_gold
        const string GUILD_GOLD = "5";
        // server number + castle id -> the guild holding it
        static readonly Dictionary<string, Corps> s_Holders = new Dictionary<string, Corps>();
        // guild id + castle id + building id -> level and hp
        static readonly Dictionary<string, JObject> s_Buildings = new Dictionary<string, JObject>();
        // server number + castle id -> the castle's own war stage, where it is not Stage (Data/Others/guilds.json)
        static readonly Dictionary<string, int> s_Stages = new Dictionary<string, int>();
        // server number + castle id -> the results of its finished war: "atk" and "def" (APIClass.System_Corps_War_Atk_Result/Def_Result)
        static readonly Dictionary<string, JObject> s_Results = new Dictionary<string, JObject>();
        // the players who read their guild's war report
        static readonly HashSet<Player> s_ReportsRead = new HashSet<Player>();
        // a guild -> the castle it chose to attack (system/select_attack_city)
        static readonly Dictionary<Corps, string> s_Targets = new Dictionary<Corps, string>();
        // the guilds registered for the next war (system/corps_war_register)
        static readonly HashSet<Corps> s_Registered = new HashSet<Corps>();

        public static int StageOf(string serverNumber, string castleId)
        {
            int stage;
            return s_Stages.TryGetValue(serverNumber + "/" + castleId, out stage) ? stage : Stage;
        }

        public static void SetStage(string serverNumber, string castleId, int stage)
        {
            s_Stages[serverNumber + "/" + castleId] = stage;
        }

        public static void SetResults(string serverNumber, string castleId, JObject results)
        {
            s_Results[serverNumber + "/" + castleId] = results;
        }

        // The castles the guild holds.
        public static IEnumerable<string> Held(Corps corps)
        {
            return CASTLES.Where(c => Holder(corps.ServerNumber, c) == corps);
        }

        // One side ("atk", "def") of the results of the guild's finished war (a castle it holds at stage 4), or null;
        // the asking player has read the report.
        public static JToken ResultOf(Corps corps, string side, Player player)
        {
            JObject results;
            string castleId = Held(corps).FirstOrDefault(c => StageOf(corps.ServerNumber, c) == 4 && s_Results.ContainsKey(corps.ServerNumber + "/" + c));
            if (castleId == null || (results = s_Results[corps.ServerNumber + "/" + castleId])[side] == null)
                return null;
            s_ReportsRead.Add(player);
            return results[side];
        }

        public static void Target(Corps corps, string castleId)
        {
            s_Targets[corps] = castleId;
        }

        public static string TargetOf(Corps corps)
        {
            string castleId;
            return s_Targets.TryGetValue(corps, out castleId) ? castleId : null;
        }

        public static Corps HolderOf(string serverNumber, string castleId)
        {
            return Holder(serverNumber, castleId);
        }

        static JObject Castles
        {
            get { return (JObject)Server.ReadData(Path.Combine("Master", "guild_castle_data.json")); }
        }

        // A building's greatest hp at a level (what Popup_BuildingConfirm reckons the next level from).
        static long MaxHp(int lv)
        {
            return lv * 2000000L + (lv + 1) * 5000000L;
        }

        // The guild takes the castle (the war's outcome).
        public static void Hold(Corps corps, string castleId)
        {
            lock (Server.Lock)
            {
                s_Holders[corps.ServerNumber + "/" + castleId] = corps;
            }
        }

        public static JObject Building(Corps corps, string castleId, string buildingId)
        {
            string key = corps.Id + "/" + castleId + "/" + buildingId;
            if (!s_Buildings.ContainsKey(key))
                s_Buildings[key] = new JObject { ["isdamage"] = false, ["lv"] = 0, ["hp"] = MaxHp(0), ["maxhp"] = MaxHp(0) };
            return s_Buildings[key];
        }

        static Corps Holder(string serverNumber, string castleId)
        {
            Corps corps;
            return s_Holders.TryGetValue(serverNumber + "/" + castleId, out corps) ? corps : null;
        }

        static Corps NeedCorps(Player player)
        {
            Corps corps = Guild.Of(player);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not in a guild");
            return corps;
        }

        static int Power(Player player)
        {
            return (int?)player.UserData["team_power"] ?? 0;
        }

        // Answers APIClass.System_Corps_Query_Member: the master is position 1, the others 4 unless the master set another.
        [Action("system/corps_query_member")]
        static object QueryMember(Request request)
        {
            Corps corps = NeedCorps(request.NeedPlayer());
            JObject members = new JObject();
            foreach (Player member in corps.Members)
            {
                JObject entry = new JObject();
                entry["id"] = int.Parse(member.Uid);
                entry["position"] = corps.Positions.ContainsKey(member) ? corps.Positions[member] : member == corps.Master ? 1 : 4;
                entry["nickname"] = member.UserData["nickname"].DeepClone();
                entry["level"] = member.UserData["level"].DeepClone();
                entry["vip_level"] = member.UserData["vip_level"]?.DeepClone() ?? 0;
                entry["team_power"] = Power(member);
                entry["last_login"] = new DateTimeOffset(member.LastLogin == default(DateTime) ? DateTime.UtcNow : member.LastLogin).ToUnixTimeSeconds();
                members[member.Uid] = entry;
            }
            JObject answer = new JObject();
            answer["corps_member"] = members;
            answer["corps_name"] = corps.Name;
            answer["persons"] = corps.Members.Count;
            answer["corps_type"] = corps.Type;
            answer["corps_icon"] = corps.Icon;
            answer["corps_info"] = corps.Info;
            return answer;
        }

        // Answers APIClass.System_Corps_Application_Query.
        [Action("system/corps_application_query")]
        static object ApplicationQuery(Request request)
        {
            Corps corps = NeedCorps(request.NeedPlayer());
            JObject waiting = new JObject();
            foreach (Player player in corps.Applications)
            {
                JObject entry = new JObject();
                entry["id"] = player.Uid;
                entry["nickname"] = player.UserData["nickname"].DeepClone();
                entry["level"] = player.UserData["level"].DeepClone();
                entry["team_power"] = Power(player);
                waiting[player.Uid] = entry;
            }
            JObject answer = new JObject();
            answer["corps_application_query"] = waiting;
            return answer;
        }

        // Answers APIClass.System_Corps_War_City_List as the asking player's guild sees the castles.
        [Action("system/corps_war_city_list")]
        static object CityList(Request request)
        {
            Player player = request.NeedPlayer();
            Corps own = NeedCorps(player);
            JObject list = new JObject();
            for (int i = 0; i < CASTLES.Length; i++)
            {
                Corps holder = Holder(player.ServerNumber, CASTLES[i]);
                JObject city = new JObject();
                city["corps_icon"] = holder != null ? holder.Icon : "1";
                city["corps_name"] = holder != null ? holder.Name : (string)Castles[CASTLES[i]]["NPC_guild"];
                city["corps_level"] = (holder != null ? holder.Level : 1).ToString();
                city["total_power"] = holder != null ? holder.Members.Sum(Power) : 0;
                city["corps_total_member"] = holder != null ? holder.Members.Count : 0;
                city["corps_apply_count"] = 0;
                city["offensive_corps_count"] = 0;
                city["button_status"] = holder == own ? 2 : TargetOf(own) == CASTLES[i] ? 3 : 1;
                city["nickname"] = holder != null ? holder.Master.UserData["nickname"].DeepClone() : new JObject { ["is_default"] = false, ["str"] = city["corps_name"], ["sn_id"] = "" };
                list[CASTLES[i]] = city;
            }
            JObject answer = new JObject();
            answer["stage"] = Held(own).Select(c => StageOf(player.ServerNumber, c)).DefaultIfEmpty(Stage).Max();
            answer["is_read_war_report"] = s_ReportsRead.Contains(player);
            answer["corps_war_apply_status"] = s_Registered.Contains(own) ? 1 : 0;
            answer["corps_city_list"] = list;
            return answer;
        }

        // Answers APIClass.System_Corps_War_Register: the guild coins paid for registering.
        [Action("system/corps_war_register")]
        static object Register(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = NeedCorps(player);
            if (!s_Registered.Add(corps))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the guild is registered");
            int coins = (int)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"))["guild_war_join_reward"];
            Wallet.Give(player, Wallet.REWARD_CURRENCY, GUILD_GOLD, coins);
            JObject answer = new JObject();
            answer["receive_list"] = new JObject { ["reward_type"] = Wallet.REWARD_CURRENCY, ["reward_id"] = GUILD_GOLD, ["quantity"] = coins, ["reward_lv"] = 0 };
            return answer;
        }

        // body: city_id. Answers APIClass.System_Corps_War_Def_City_Info for a castle the asking guild holds.
        [Action("system/corps_war_def_city_info")]
        static object DefCityInfo(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = NeedCorps(player);
            string castleId = request.Get("city_id");
            if (Holder(player.ServerNumber, castleId) != corps)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the guild holds no " + castleId);
            JObject buildings = new JObject();
            foreach (string building in BUILDINGS)
                buildings[building] = Building(corps, castleId, building).DeepClone();
            JObject answer = new JObject();
            answer["stage"] = StageOf(player.ServerNumber, castleId);
            answer["corps_type"] = 1;
            answer["challenge_corps_quantity"] = s_Targets.Count(t => t.Value == castleId && t.Key.ServerNumber == player.ServerNumber);
            answer["remaining_count"] = GuildWarFight.RemainingCount(player);
            answer["end_time"] = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeSeconds();
            answer["war_main"] = new JObject { ["apply_total_power"] = corps.Members.Sum(Power), ["apply_persons"] = corps.Members.Count, ["corps_persons"] = corps.Members.Count };
            answer["city_info"] = buildings;
            return answer;
        }

        // body: city_id, building_id. In the strategy stage the castle's "defence" quartz builds the building one level up.
        // Answers APIClass.System_Corps_War_Defense_Jobs.
        [Action("system/corps_war_defense_jobs")]
        static object DefenseJobs(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = NeedCorps(player);
            string castleId = request.Get("city_id");
            string buildingId = request.Get("building_id");
            if (Holder(player.ServerNumber, castleId) != corps || !BUILDINGS.Contains(buildingId))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the guild holds no " + castleId + " " + buildingId);
            if (StageOf(player.ServerNumber, castleId) != 1)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not the strategy stage");
            JObject building = Building(corps, castleId, buildingId);
            int lv = (int)building["lv"];
            if (lv >= (int)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"))["defence_limit"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the building is at its highest level");
            Wallet.SpendQuartz(player, (int)Castles[castleId]["defence"]);
            double share = (double)(long)building["hp"] / (long)building["maxhp"];
            building["lv"] = lv + 1;
            building["maxhp"] = MaxHp(lv + 1);
            building["hp"] = (long)(MaxHp(lv + 1) * share);
            JObject answer = new JObject();
            answer["city_info"] = new JObject { [buildingId] = building.DeepClone() };
            return answer;
        }
    }
}

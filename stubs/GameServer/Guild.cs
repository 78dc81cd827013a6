// Stand-in of the game server's guild ("corps") actions (not rebuilt): the guilds of each server are kept in memory with
// their members. system/corps_query lists them (ALL, NAME, the asking player's own guild SELF, the ones they applied to
// APPLICATION); system/corps_application joins a free guild at once (or leaves an application for one that approves);
// system/corps_join_quickly joins the first free guild with room; system/corps_building_list answers the buildings of the
// asking player's guild, and its castle treasure (SystemReward) while it holds a castle. A player's guild name is kept in
// "player/me" (user_data.guild_name).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Corps
    {
        public int Id;
        public string ServerNumber;
        public string Name;
        public string Icon;
        public int Type = 1;            // ENUM.GuildSetting: 1 free, 2 approves applications, 3 closed
        public int LevelLimit = 1;
        public int Level = 1;
        public string Info = string.Empty;
        public Player Master;
        public readonly List<Player> Members = new List<Player>();
        public readonly List<Player> Applications = new List<Player>();
        public readonly JObject Buildings = new JObject();
        public readonly Dictionary<Player, int> Positions = new Dictionary<Player, int>();  // set by the master; else 1 master, 4 member
        public readonly JObject Messages = new JObject();
        public readonly JObject Myths = new JObject();          // the guild's myth equipment (Myth)       // the message board: id -> APIClass.System_Corps_Get_Message.message_data
    }

    public static class Guild
    {
        static readonly List<Corps> s_Corps = new List<Corps>();
        static int s_NextId = 1;
        static readonly string[] BUILDINGS = { "Guild_Dining", "Guild_Cloth", "Guild_Bath", "Guild_Temple", "Guild_Play", "Guild_Dorm", "Guild_Dessert", "Guild_Shop" };

        public static int MaxPersons
        {
            get { return (int)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"))["corps_people_max"]; }
        }

        public static IEnumerable<Corps> All
        {
            get { return s_Corps; }
        }

        // The guild a player belongs to, or null.
        public static Corps Of(Player player)
        {
            return s_Corps.FirstOrDefault(c => c.Members.Contains(player));
        }

        // A new guild of the master's server with the master as its first member.
        public static Corps Found(Player master, string name, string icon, int type)
        {
            lock (Server.Lock)
            {
                if (Of(master) != null)
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "already in a guild");
                if (s_Corps.Any(c => c.ServerNumber == master.ServerNumber && c.Name == name))
                    throw new ApiError(Server.STATUS_SERVER_ERROR, "guild name " + name + " is taken");
                Corps corps = new Corps();
                corps.Id = s_NextId++;
                corps.ServerNumber = master.ServerNumber;
                corps.Name = name;
                corps.Icon = icon;
                corps.Type = type;
                corps.Master = master;
                foreach (string building in BUILDINGS)
                    corps.Buildings[building] = new JObject { ["level"] = 0, ["exp"] = 0, ["total_exp"] = 0 };
                s_Corps.Add(corps);
                Join(corps, master);
                return corps;
            }
        }

        public static void End(Corps corps)
        {
            s_Corps.Remove(corps);
        }

        // The guilds of Data/Others/guilds.json, of the other players there, and the castles they hold.
        public static void Seed()
        {
            foreach (JObject data in Server.ReadData(Path.Combine("Others", "guilds.json")) ?? new JArray())
            {
                string server = (string)data["server"];
                Corps corps = Found(Players.All.First(p => p.Uid == (string)data["master"]), (string)data["name"], (string)data["icon"], (int)data["type"]);
                corps.LevelLimit = (int)data["level_limit"];
                corps.Info = (string)data["info"];
                foreach (JToken uid in data["members"])
                    Join(corps, Players.All.First(p => p.Uid == (string)uid));
                foreach (JProperty castle in ((JObject)data["castles"]).Properties())
                {
                    GuildWar.Hold(corps, castle.Name);
                    GuildWar.SetStage(server, castle.Name, (int)castle.Value["stage"]);
                    if (castle.Value["results"] != null)
                        GuildWar.SetResults(server, castle.Name, (JObject)castle.Value["results"]);
                    foreach (JProperty hp in ((JObject)castle.Value["hp"] ?? new JObject()).Properties())
                        GuildWar.Building(corps, castle.Name, hp.Name)["hp"] = (long)hp.Value;
                }
                if (data["attack"] != null)
                    GuildWar.Target(corps, (string)data["attack"]);
            }
        }

        public static void Join(Corps corps, Player player)
        {
            corps.Applications.Remove(player);
            corps.Members.Add(player);
            player.UserData["guild_name"] = corps.Name;
        }

        // One guild as the lists show it (APIClass.System_Corps_Query.CorpsList_Data).
        static JObject Entry(Corps corps, Player asking)
        {
            JObject entry = new JObject();
            entry["corps_name"] = corps.Name;
            entry["persons"] = corps.Members.Count;
            entry["level_limit"] = corps.LevelLimit;
            entry["corps_type"] = corps.Type;
            entry["corps_icon"] = corps.Icon;
            entry["corps_info"] = corps.Info;
            entry["application_type"] = corps.Members.Contains(asking) ? 2 : corps.Applications.Contains(asking) ? 1 : 0;
            entry["corpsmaster_nickname"] = corps.Master.UserData["nickname"].DeepClone();
            entry["max_persons"] = MaxPersons;
            entry["corps_level"] = corps.Level;
            return entry;
        }

        // body: query_type (ALL, NAME, SELF, APPLICATION), corps_name. Answers APIClass.System_Corps_Query.
        [Action("system/corps_query")]
        static object Query(Request request)
        {
            Player player = request.NeedPlayer();
            string type = request.Get("query_type");
            string name = request.Get("corps_name") ?? string.Empty;
            IEnumerable<Corps> found = s_Corps.Where(c => c.ServerNumber == player.ServerNumber);
            if (type == "NAME")
                found = found.Where(c => c.Name.Contains(name));
            else if (type == "SELF")
                found = found.Where(c => c.Members.Contains(player));
            else if (type == "APPLICATION")
                found = found.Where(c => c.Applications.Contains(player));

            JObject list = new JObject();
            foreach (Corps corps in found)
                list[corps.Id.ToString()] = Entry(corps, player);
            JObject answer = new JObject();
            answer["corps_query_data"] = list;
            return answer;
        }

        // body: corps_id. A free guild takes the player at once; one that approves keeps the application.
        [Action("system/corps_application")]
        static object Application(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = s_Corps.FirstOrDefault(c => c.Id.ToString() == request.Get("corps_id") && c.ServerNumber == player.ServerNumber);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no guild " + request.Get("corps_id"));
            if (Of(player) != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "already in a guild");
            if (corps.Type == 3 || corps.Members.Count >= MaxPersons || (int)player.UserData["level"] < corps.LevelLimit)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the guild takes no one now");
            if (corps.Type == 1)
                Join(corps, player);
            else if (!corps.Applications.Contains(player))
                corps.Applications.Add(player);
            return new JObject();
        }

        // Joins the first free guild of the server that has room for the player. Answers APIClass.System_Corps_Join_Quickly.
        [Action("system/corps_join_quickly")]
        static object JoinQuickly(Request request)
        {
            Player player = request.NeedPlayer();
            if (Of(player) != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "already in a guild");
            Corps corps = s_Corps.FirstOrDefault(c => c.ServerNumber == player.ServerNumber && c.Type == 1
                && c.Members.Count < MaxPersons && (int)player.UserData["level"] >= c.LevelLimit);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no guild to join");
            Join(corps, player);
            JObject answer = new JObject();
            answer["guild_name"] = corps.Name;
            return answer;
        }

        // Answers APIClass.System_Corps_Building_List for the asking player's guild.
        [Action("system/corps_building_list")]
        static object BuildingList(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = Of(player);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not in a guild");
            JObject answer = new JObject();
            answer["corps_building_fund_times_today"] = GuildDonate.TimesToday(player);
            answer["corps_treasure_visible"] = GuildWar.Held(corps).Any();
            answer["corps_treasure_received_today"] = SystemReward.ReceivedToday(player, SystemReward.GUILD_TREASURE);
            answer["corps_building_list"] = corps.Buildings.DeepClone();
            return answer;
        }
    }
}

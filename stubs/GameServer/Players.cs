// Stand-in of the game server's player store (not rebuilt): the players made on this server, kept in memory,
// and the actions that make them and sign them in (server_list, login, player/create).
// A new player's data is a copy of the files under Data/Player/ ("player/me.json" answers "player/me"), with
// "{uid}", "{platform_id}" and "{server}" filled in; actions that change the player change that copy.
// The server's other players (Data/Others/players.json) are made when it starts: the same copy with the file's answers
// merged over it (nickname, level, units, party); they answer at once what a player would (Friend, FriendGift), and
// those marked "asks_new_players" ask each player made by player/create to be friends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Player
    {
        public string Uid;
        public string PlatformId;
        public string ServerNumber;
        public string Session;
        public DateTime LastLogin;
        public bool Other;          // one of Data/Others/players.json, never logged in
        public bool AsksNewPlayers; // one of those who ask each new player to be friends (Friend.AskedByOthers)

        // The player's answers by action ("player/me" -> {"user_data": {...}}), copied from Data/Player/.
        public readonly Dictionary<string, JToken> State = new Dictionary<string, JToken>();

        // State["player/me"]["user_data"]: nickname, level, gold, ap...
        public JObject UserData
        {
            get { return (JObject)State["player/me"]["user_data"]; }
        }
    }

    public static class Players
    {
        static readonly List<Player> s_Players = new List<Player>();
        static Dictionary<string, string> s_Templates;
        static int s_NextUid = 100001;

        public static IEnumerable<Player> All
        {
            get { return s_Players; }
        }

        // Action -> template text, from Data/Player/**/*.json.
        static Dictionary<string, string> Templates
        {
            get
            {
                if (s_Templates == null)
                {
                    s_Templates = new Dictionary<string, string>();
                    string root = Path.Combine(Server.DataPath, "Player");
                    if (Directory.Exists(root))
                    {
                        foreach (string file in Directory.GetFiles(root, "*.json", SearchOption.AllDirectories))
                        {
                            string action = Path.GetRelativePath(root, file).Replace('\\', '/');
                            s_Templates[action.Substring(0, action.Length - ".json".Length)] = File.ReadAllText(file);
                        }
                    }
                }
                return s_Templates;
            }
        }

        public static bool HasTemplate(string action)
        {
            return Templates.ContainsKey(action);
        }

        public static Player Find(string serverNumber, string platformId)
        {
            return s_Players.FirstOrDefault(p => p.ServerNumber == serverNumber && p.PlatformId == platformId);
        }

        public static Player BySession(string session)
        {
            if (string.IsNullOrEmpty(session))
                return null;
            return s_Players.FirstOrDefault(p => p.Session == session);
        }

        public static Player Create(string serverNumber, string platformId, string uid = null)
        {
            Player player = new Player();
            player.Uid = uid ?? (s_NextUid++).ToString();
            player.PlatformId = platformId;
            player.ServerNumber = serverNumber;
            foreach (KeyValuePair<string, string> template in Templates)
            {
                string text = template.Value.Replace("{uid}", player.Uid).Replace("{platform_id}", platformId).Replace("{server}", serverNumber);
                player.State[template.Key] = JToken.Parse(text);
            }
            s_Players.Add(player);
            return player;
        }

        // Makes the other players of Data/Others/players.json, then their guilds.
        public static void Seed()
        {
            JToken others = Server.ReadData(Path.Combine("Others", "players.json"));
            foreach (JObject other in others ?? new JArray())
            {
                Player player = Create((string)other["server"], (string)other["platform_id"], (string)other["uid"]);
                player.Other = true;
                player.AsksNewPlayers = (bool?)other["asks_new_players"] ?? false;
                foreach (JProperty answer in other.Properties().Where(p => player.State.ContainsKey(p.Name)))
                    ((JObject)player.State[answer.Name]).Merge(answer.Value, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            }
            Guild.Seed();
        }

        public static void Clear()
        {
            s_Players.Clear();
            s_Templates = null;
        }

        // body: platform_id. Answers APIClass.Server_List: the servers of Data/Actions/server_list.json (api_url
        // pointing back at this server) and, where the platform id has players, the one last logged in.
        [Action("server_list")]
        static object ServerList(Request request)
        {
            JObject answer = (JObject)Server.ReadData(Path.Combine("Actions", "server_list.json"));
            string platformId = request.Get("platform_id");
            Player last = null;
            foreach (JProperty server in ((JObject)answer["server_list_data"]).Properties())
            {
                Player player = Find(server.Name, platformId);
                if (player == null)
                    continue;
                server.Value["nickname"] = player.UserData["nickname"].DeepClone();
                server.Value["player_lv"] = player.UserData["level"].DeepClone();
                if (last == null || player.LastLogin > last.LastLogin)
                    last = player;
            }
            if (last != null)
            {
                JObject lastLogin = new JObject();
                lastLogin[last.ServerNumber] = answer["server_list_data"][last.ServerNumber].DeepClone();
                answer["server_last_login"] = lastLogin;
            }
            return answer;
        }

        // body: platform_id, server_number, token_9s, token_push. Answers APIClass.Login, or 601 when the platform
        // id has no player on that server.
        [Action("login")]
        static object Login(Request request)
        {
            Player player = Find(request.Get("server_number"), request.Get("platform_id"));
            if (player == null)
                throw new ApiError(Server.STATUS_NO_PLAYER, "no player on this server");
            player.Session = Guid.NewGuid().ToString("N");
            player.LastLogin = DateTime.UtcNow;
            JObject answer = (JObject)Server.ReadData(Path.Combine("Actions", "login.json")) ?? new JObject();
            answer["uid"] = player.Uid;
            answer["session"] = player.Session;
            answer["merged_server_id"] = player.ServerNumber;
            answer["master_version"] = MasterData.Version;
            return answer;
        }

        // body: platform_id, server_number, token_9s. Makes the player (once per platform id and server).
        [Action("player/create")]
        static object Create(Request request)
        {
            string serverNumber = request.Get("server_number");
            string platformId = request.Get("platform_id");
            if (string.IsNullOrEmpty(platformId) || string.IsNullOrEmpty(serverNumber))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "platform_id and server_number are needed");
            Player player = Find(serverNumber, platformId);
            if (player == null)
            {
                player = Create(serverNumber, platformId);
                Friend.AskedByOthers(player);
            }
            JObject answer = new JObject();
            answer["uid"] = player.Uid;
            return answer;
        }
    }
}

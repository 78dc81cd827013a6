// Stand-in of the game server's guild management actions (not rebuilt): founding a guild (system/corps_create_check,
// system/corps_create: player level game_settings corps_level_create_init, corps_create_cost gold), the master's settings
// (corps_setting: join rule and level limit; corps_edit: name; corps_edit_icon; corps_info_setting), applications
// (corps_application_cancel; corps_approved(_all): type 2 takes the player in, 3 turns them away), members
// (corps_kick_member, corps_edit_position, corps_exit: a master leaving hands the guild on, or ends it when alone) and
// the message board (corps_send_message, corps_get_message), each on the asking player's guild (Guild).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GuildManage
    {
        const int APPROVE = 2;

        static JObject Settings
        {
            get { return (JObject)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json")); }
        }

        static Corps Own(Request request)
        {
            Corps corps = Guild.Of(request.NeedPlayer());
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not in a guild");
            return corps;
        }

        // The asking player's guild, when they are its master.
        static Corps Mastered(Request request)
        {
            Corps corps = Own(request);
            if (corps.Master != request.Player)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "only the master may");
            return corps;
        }

        static Player Member(Corps corps, string uid)
        {
            Player player = corps.Members.FirstOrDefault(p => p.Uid == uid);
            if (player == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no member " + uid);
            return player;
        }

        // body: name, image. Whether the player may found a guild of that name.
        [Action("system/corps_create_check")]
        static object CreateCheck(Request request)
        {
            Player player = request.NeedPlayer();
            string name = request.Get("name");
            if ((int)player.UserData["level"] < (int)Settings["corps_level_create_init"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "level too low to found a guild");
            if (Guild.Of(player) != null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "already in a guild");
            if (string.IsNullOrEmpty(name) || Guild.All.Any(c => c.ServerNumber == player.ServerNumber && c.Name == name))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guild name " + name + " is taken");
            Wallet.NeedGold(player, (int)Settings["corps_create_cost"]);
            return new JObject();
        }

        // body: name, image. Founds the guild with the player as its master.
        [Action("system/corps_create")]
        static object Create(Request request)
        {
            CreateCheck(request);
            Player player = request.Player;
            Wallet.Pay(player, Wallet.GOLD, (int)Settings["corps_create_cost"]);
            Guild.Found(player, request.Get("name"), request.Get("image"), 1);
            return new JObject();
        }

        // body: corps_type (ENUM.GuildSetting), level_limit.
        [Action("system/corps_setting")]
        static object Setting(Request request)
        {
            Corps corps = Mastered(request);
            corps.Type = int.Parse(request.Get("corps_type"));
            corps.LevelLimit = int.Parse(request.Get("level_limit"));
            return new JObject();
        }

        // body: name. The guild's new name, kept on its members too.
        [Action("system/corps_edit")]
        static object Edit(Request request)
        {
            Corps corps = Mastered(request);
            string name = request.Get("name");
            if (string.IsNullOrEmpty(name) || Guild.All.Any(c => c != corps && c.ServerNumber == corps.ServerNumber && c.Name == name))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "guild name " + name + " is taken");
            Wallet.SpendQuartz(request.Player, (int)Settings["corps_name_change_cost"]);
            corps.Name = name;
            foreach (Player member in corps.Members)
                member.UserData["guild_name"] = name;
            return new JObject();
        }

        // body: image.
        [Action("system/corps_edit_icon")]
        static object EditIcon(Request request)
        {
            Mastered(request).Icon = request.Get("image");
            return new JObject();
        }

        // body: corps_info.
        [Action("system/corps_info_setting")]
        static object InfoSetting(Request request)
        {
            Mastered(request).Info = request.Get("corps_info") ?? string.Empty;
            return new JObject();
        }

        // body: corps_id. The player's application to that guild is withdrawn.
        [Action("system/corps_application_cancel")]
        static object ApplicationCancel(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = Guild.All.FirstOrDefault(c => c.Id.ToString() == request.Get("corps_id") && c.ServerNumber == player.ServerNumber);
            if (corps == null || !corps.Applications.Remove(player))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no application to " + request.Get("corps_id"));
            return new JObject();
        }

        static void Approve(Corps corps, Player player, int type)
        {
            if (type == APPROVE && Guild.Of(player) == null && corps.Members.Count < Guild.MaxPersons)
                Guild.Join(corps, player);
            corps.Applications.Remove(player);
        }

        // body: id (an applying player), type (2 take in, 3 turn away).
        [Action("system/corps_approved")]
        static object Approved(Request request)
        {
            Corps corps = Mastered(request);
            Player player = corps.Applications.FirstOrDefault(p => p.Uid == request.Get("id"));
            if (player == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no application from " + request.Get("id"));
            Approve(corps, player, int.Parse(request.Get("type")));
            return new JObject();
        }

        // body: type (2 take in, 3 turn away), for every applying player.
        [Action("system/corps_approved_all")]
        static object ApprovedAll(Request request)
        {
            Corps corps = Mastered(request);
            foreach (Player player in corps.Applications.ToList())
                Approve(corps, player, int.Parse(request.Get("type")));
            return new JObject();
        }

        static void Leave(Corps corps, Player player)
        {
            corps.Members.Remove(player);
            corps.Positions.Remove(player);
            player.UserData["guild_name"] = string.Empty;
        }

        // body: id (a member).
        [Action("system/corps_kick_member")]
        static object KickMember(Request request)
        {
            Corps corps = Mastered(request);
            Player player = Member(corps, request.Get("id"));
            if (player == corps.Master)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "the master stays");
            Leave(corps, player);
            return new JObject();
        }

        // body: position_list {member id: position}.
        [Action("system/corps_edit_position")]
        static object EditPosition(Request request)
        {
            Corps corps = Mastered(request);
            foreach (JProperty position in ((JObject)request.Body["position_list"]).Properties())
                corps.Positions[Member(corps, position.Name)] = (int)position.Value;
            return new JObject();
        }

        // The player leaves the guild; a master hands it to the next member, a guild left empty ends.
        [Action("system/corps_exit")]
        static object Exit(Request request)
        {
            Corps corps = Own(request);
            Leave(corps, request.Player);
            if (corps.Master == request.Player && corps.Members.Count > 0)
                corps.Master = corps.Members[0];
            if (corps.Members.Count == 0)
                Guild.End(corps);
            return new JObject();
        }

        // body: message.
        [Action("system/corps_send_message")]
        static object SendMessage(Request request)
        {
            Corps corps = Own(request);
            JObject message = new JObject();
            message["corps_id"] = corps.Id;
            message["type"] = 1;
            message["corps_message"] = request.Get("message") ?? string.Empty;
            message["create_date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            message["nickname"] = request.Player.UserData["nickname"].DeepClone();
            corps.Messages[(corps.Messages.Count + 1).ToString()] = message;
            return new JObject();
        }

        // Answers APIClass.System_Corps_Get_Message.
        [Action("system/corps_get_message")]
        static object GetMessage(Request request)
        {
            JObject answer = new JObject();
            answer["corps_get_message_data"] = Own(request).Messages.DeepClone();
            return answer;
        }
    }
}

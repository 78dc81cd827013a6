// Stand-in of the game server's returning-player event actions (not rebuilt): the player's event is
// "event/get_activity_return_list" (kept per player, from the template Data/Player/event/get_activity_return_list.json;
// a task's receiving_status 1 = done, not claimed, 2 = under way, 3 = claimed). A player the server counts as returning
// (back after a long time away) has the event open: its activity_end_at, and activity_receiving_end_at one day later,
// set; the template's 0 = not a returning player. The event runs seven days, the day tabs after today stay locked.
// event/lobby_icon_list shows the lobby's event_player_return icon while the event's rewards can be claimed.
// event/activity_return_receive claims one done task (aid = the task's key): it is kept claimed, its reward_list goes
// to the player's items or currencies, and what was given is answered as APIClass.Event_Activity_Return_Receive.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UserReturn
    {
        const int STATUS_DONE = 1;
        const int DAYS = 7;

        static bool IsOpen(JObject data)
        {
            return (int)data["activity_receiving_end_at"] >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static JObject Event(Player player)
        {
            JObject data = (JObject)player.State["event/get_activity_return_list"];
            long start = (int)data["activity_end_at"] - DAYS * 86400;
            long today = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - start) / 86400 + 1;
            foreach (JProperty day in ((JObject)data["activity_reward_list"]).Properties())
                day.Value["onlock"] = int.Parse(day.Name) > today;
            return data;
        }

        [Action("event/lobby_icon_list")]
        static object LobbyIconList(Request request)
        {
            Player player = request.NeedPlayer();
            JObject data = Event(player);
            JToken icon = player.State["event/lobby_icon_list"]["lobby_icons"]["event_player_return"];
            icon["is_active"] = IsOpen(data);
            icon["is_spot_on"] = data.SelectTokens("activity_reward_list.*.type_list.*.*.receiving_status").Any(s => (int)s == STATUS_DONE);
            return player.State["event/lobby_icon_list"];
        }

        [Action("event/get_activity_return_list")]
        static object GetList(Request request)
        {
            return Event(request.NeedPlayer());
        }

        // body: aid.
        [Action("event/activity_return_receive")]
        static object Receive(Request request)
        {
            Player player = request.NeedPlayer();
            string aid = request.Get("aid");
            JObject data = Event(player);
            if (!IsOpen(data))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no returning-player event for this player");
            return SevenDays.ClaimTask(player, data, aid);
        }
    }
}

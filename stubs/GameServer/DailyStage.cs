// Stand-in of the game server's stage list with the daily stage ("endless abyss", not rebuilt): player/stage answers
// the player's "player/stage" (APIClass.Player_Stage) with today's abyss: deep_id is the area type of today's weekday
// area (area_data group 31 Monday .. 37 Sunday), deep_end_at the end of the day (next UTC midnight, unix seconds), and
// the first stages of that area are opened under its type the first time it is served. Its stages are entered and won
// as the main stages are (player/enter_stage, player/stage_victory).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class DailyStage
    {
        const int DAILY_MONDAY = 31;

        [Action("player/stage")]
        static object PlayerStage(Request request)
        {
            Player player = request.NeedPlayer();
            JObject stage = (JObject)player.State["player/stage"];
            Stage.EliteDay(player);
            DateTime now = DateTime.UtcNow;
            string deepId = (DAILY_MONDAY + ((int)now.DayOfWeek + 6) % 7).ToString();
            stage["deep_id"] = deepId;
            stage["deep_end_at"] = new DateTimeOffset(now.Date.AddDays(1)).ToUnixTimeSeconds();

            JObject stageData = (JObject)stage["stage_data"];
            if (stageData[deepId] == null)
            {
                JObject opened = new JObject();
                JToken areas = Server.ReadData(Path.Combine("Master", "area_data.json"))["area"];
                foreach (JProperty area in areas.Children<JProperty>().Where(a => (string)a.Value["group"] == deepId))
                {
                    foreach (JProperty first in area.Value["stages"].Children<JProperty>().Where(s => (int)s.Value["sequence"] == 1))
                        opened[first.Name] = JObject.Parse("{\"is_finished\": false, \"evaluate\": [0, 0, 0], \"max_score\": 0, \"sss_reward\": false, \"sweep_count\": 0, \"charge_sweep_count\": 0}");
                }
                stageData[deepId] = new JObject(new JProperty("stage", opened));
            }
            return stage;
        }
    }
}

// Stand-in of the game server's character stages (not rebuilt): a character's own story stages are stage_data's
// "char_<main|love|secret>_<unit id><chapter><number>" (type 13 main, 14 love, 15 secret). player/unit_stage_list
// answers APIClass.Player_Unit_Stage_List: the units that have such stages. player/unit_stage (body: unit_id) answers
// APIClass.Player_Unit_Stage: that unit's stages the player has opened, by type, opening those whose conditions'
// stage_clear are finished, and the stages fought or swept today (today_count a day, finish_count done). The player's
// character stages are kept in "player/unit_stage" (all units, by type); they are entered, won and swept as the main
// stages are (player/enter_stage, player/stage_victory, player/stage_sweep: Stage.cs finds them through Area); a win
// and a sweep each count one of the day's fights (Won, refused with none left: Left), and a sweep is once a day a
// stage (Swept).
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class UnitStage
    {
        const string STATE = "player/unit_stage";

        [Action("player/unit_stage_list")]
        static object UnitStageList(Request request)
        {
            request.NeedPlayer();
            JArray units = new JArray();
            foreach (JProperty stage in CharStages())
            {
                int unitId = int.Parse(stage.Name.Split('_')[2]) / 100;
                if (!units.Any(u => (int)u == unitId))
                    units.Add(unitId);
            }
            JObject answer = new JObject();
            answer["unit_id"] = units;
            return answer;
        }

        // body: unit_id.
        [Action("player/unit_stage")]
        static object PlayerUnitStage(Request request)
        {
            Player player = request.NeedPlayer();
            string unitId = request.Get("unit_id");
            JObject kept = (JObject)player.State[STATE];
            JObject stageData = (JObject)kept["stage_data"];
            JObject answerData = new JObject();
            foreach (JProperty stage in CharStages().Where(s => (int.Parse(s.Name.Split('_')[2]) / 100).ToString() == unitId))
            {
                string type = (string)stage.Value["type"];
                if (stageData[type] == null)
                    stageData[type] = new JObject(new JProperty("stage", new JObject()));
                JObject area = (JObject)stageData[type]["stage"];
                if (area[stage.Name] == null && stage.Value["conditions"]["stage_clear"].All(c => area[(string)c] != null && (bool)area[(string)c]["is_finished"]))
                    area[stage.Name] = JObject.Parse("{\"is_finished\": false, \"evaluate\": [0, 0, 0], \"max_score\": 0, \"sss_reward\": false, \"sweep_count\": 0, \"charge_sweep_count\": 0, \"today_finished\": false}");
                if (area[stage.Name] == null)
                    continue;
                if (answerData[type] == null)
                    answerData[type] = new JObject(new JProperty("stage", new JObject()));
                answerData[type]["stage"][stage.Name] = area[stage.Name].DeepClone();
            }
            JObject answer = new JObject();
            answer["stage_data"] = answerData;
            answer["today_count"] = kept["today_count"];
            answer["finish_count"] = kept["finish_count"];
            return answer;
        }

        // The player's character stages of a stage type ({"stage": {...}}), null for another type.
        public static JToken Area(Player player, string type)
        {
            return player.State[STATE]["stage_data"][type];
        }

        // The character stages kept, when the stage type is a character stage's: refused with no fight left today.
        public static JObject Left(Player player, string type)
        {
            if (Area(player, type) == null)
                return null;
            JObject kept = (JObject)player.State[STATE];
            if ((int)kept["finish_count"] >= (int)kept["today_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no character stage fight left today");
            return kept;
        }

        // A character stage won: counted as one of the day's fights.
        public static void Won(Player player, string type)
        {
            JObject kept = Left(player, type);
            if (kept != null)
                kept["finish_count"] = (int)kept["finish_count"] + 1;
        }

        // A character stage swept: refused once swept today, else kept as done today and counted as a win is.
        public static void Swept(Player player, string type, JToken cleared)
        {
            if (Area(player, type) == null)
                return;
            if ((bool?)cleared["today_finished"] == true)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "swept today");
            Won(player, type);
            cleared["today_finished"] = true;
        }

        static JProperty[] CharStages()
        {
            JObject stages = (JObject)Server.ReadData(Path.Combine("Master", "stage_data.json"));
            return stages.Properties().Where(s => s.Name.StartsWith("char_")).ToArray();
        }
    }
}

// Stand-in of the game server's story actions (not rebuilt): the stories a player has seen, kept in "story/list"
// (story/check_point adds them), and a story's reward (story/receive_reward: story_data's story_reward ->
// cmn_reward_data, paid once; the story is kept as seen). story/unit_story_check_point keeps the route a player took at a
// story's choice (story_script_data routeA_story 1, routeB_story 2) for the stage the client names (the one last
// entered), in "story/get_unit_story_choose_list" story_choose.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Story
    {
        // body: story_id (array). Answers APIClass.Story_Check_Point: the stories kept as seen.
        [Action("story/check_point")]
        static object CheckPoint(Request request)
        {
            Player player = request.NeedPlayer();
            JToken ids = request.Body["story_id"];
            if (ids == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "story_id is needed");
            foreach (JToken id in ids.Type == JTokenType.Array ? ids : new JArray(ids))
                See(player, (string)id);
            return player.State["story/list"].DeepClone();
        }

        // body: story_id. Pays the story's reward once and keeps the story as seen; answers APIClass.Story_Receive_Reward.
        [Action("story/receive_reward")]
        static object ReceiveReward(Request request)
        {
            Player player = request.NeedPlayer();
            string storyId = request.Get("story_id");
            JObject story = FindStory(storyId);
            if (story == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no story " + storyId);
            JArray received = new JArray();
            if (See(player, storyId) && !string.IsNullOrEmpty((string)story["story_reward"]))
            {
                Wallet.GiveReward(player, (string)story["story_reward"], received);
            }
            JObject answer = new JObject();
            answer["receive_list"] = received;
            return answer;
        }

        // body: stage_id, story_id (the route's story).
        [Action("story/unit_story_check_point")]
        static object UnitStoryCheckPoint(Request request)
        {
            Player player = request.NeedPlayer();
            string stageId = request.Get("stage_id");
            string storyId = request.Get("story_id") ?? string.Empty;
            JObject scripts = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "story_script_data.json"));
            int route = scripts.Properties().Select(s => (string)s.Value["routeA_story"] == storyId ? 1 : (string)s.Value["routeB_story"] == storyId ? 2 : 0)
                .FirstOrDefault(r => r != 0);
            if (string.IsNullOrEmpty(stageId) || storyId.Length == 0 || route == 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no route to story " + storyId + " in stage " + stageId);
            player.State["story/get_unit_story_choose_list"]["story_choose"][stageId] = route;
            return new JObject();
        }

        // Keeps the story as seen; false when it was already.
        static bool See(Player player, string id)
        {
            JArray seen = (JArray)player.State["story/list"]["story_id"];
            if (seen.Any(s => (string)s == id))
                return false;
            seen.Add(id);
            return true;
        }

        // A story of story_data by the id the client keys it under (story_data[type].story[id]).
        static JObject FindStory(string id)
        {
            JObject storyData = (JObject)Server.ReadData(Path.Combine(MasterData.FOLDER, "story_data.json"));
            return storyData.Properties().Select(type => type.Value["story"]?[id] as JObject).FirstOrDefault(s => s != null);
        }
    }
}

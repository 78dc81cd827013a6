// Stand-in of the game server's stage treasure boxes (not rebuilt): player/accept_stage_treasure opens a box of an
// area once: a star box (star_box_data, box_type 1) when the stars of its area's stages (area_data's area_of_stage; in
// "player/stage", or "player/event_stage" for an event area) reach its star_cost, an area box (area_box_data, box_type 0) when the stage
// of its conditions is finished. Its drop (stage_drop_data of its drop_id: items, or currencies as Wallet gives them)
// is paid, and the box is kept opened in "player/stage_treasure_info". A box opened before or not reached is refused.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class StageTreasure
    {
        const int STAR_BOX = 1;

        static JToken Master(string table)
        {
            return Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        // The stages the player holds, main and event ones (each kept under its stage type), with their ids.
        static System.Collections.Generic.IEnumerable<JProperty> Stages(Player player)
        {
            JToken events = player.State.ContainsKey("player/event_stage") ? player.State["player/event_stage"]["stage_data"] : new JObject();
            return player.State["player/stage"]["stage_data"].Children<JProperty>().Concat(events.Children<JProperty>())
                .SelectMany(type => type.Value["stage"].Children<JProperty>());
        }

        static bool Reached(Player player, string boxId, int boxType)
        {
            if (boxType == STAR_BOX)
            {
                JToken box = Master("star_box_data")[boxId];
                if (box == null)
                    return false;
                JToken areaOfStage = Master("area_data")["area_of_stage"];
                int stars = Stages(player).Where(stage => (string)areaOfStage[stage.Name] == (string)box["area_id"])
                    .Sum(stage => stage.Value["evaluate"].Sum(star => (int)star));
                return stars >= (int)box["star_cost"];
            }
            JToken areaBox = Master("area_box_data")[boxId];
            return areaBox != null && Stages(player).Any(stage => stage.Name == (string)areaBox["conditions"] && (bool)stage.Value["is_finished"]);
        }

        // body: box_id, box_type (the client's ENUM.TreasureBoxType: 0 area, 1 star).
        [Action("player/accept_stage_treasure")]
        static object AcceptStageTreasure(Request request)
        {
            Player player = request.NeedPlayer();
            string boxId = request.Get("box_id");
            int boxType = (int)request.Body["box_type"];
            JArray opened = (JArray)player.State["player/stage_treasure_info"]["treasure_data"];
            if (opened.Any(box => (string)box == boxId))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "box " + boxId + " is already opened");
            if (!Reached(player, boxId, boxType))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "box " + boxId + " is not reached");

            string dropId = (string)Master(boxType == STAR_BOX ? "star_box_data" : "area_box_data")[boxId]["drop_id"];
            foreach (JToken drop in Master("stage_drop_data")[dropId]["drop_list"])
                Wallet.Give(player, (int)drop["type"], (string)drop["item_id"], (int)drop["count"]);
            opened.Add(boxId);
            return new JObject();
        }
    }
}

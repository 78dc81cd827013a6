// Stand-in of the game server's party actions (not rebuilt): the player's parties kept in "player/party"
// (player/set_party_all: every party and the one in use, player/set_party: one party) and the fates of a unit
// (player/query_fate: the fates master data gives the unit, each partner marked 1 when the player holds it, an
// equipment fate's slot 1 when that equipment has a star).
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Party
    {
        // body: party_list ({"1": [unit ids x5], ...}), use_party.
        [Action("player/set_party_all")]
        static object SetPartyAll(Request request)
        {
            Player player = request.NeedPlayer();
            JObject list = request.Body["party_list"] as JObject;
            if (list == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "party_list is needed");
            JObject party = (JObject)player.State["player/party"];
            JObject parties = (JObject)party["party_data"];
            foreach (JProperty p in list.Properties())
                parties[p.Name] = p.Value.DeepClone();
            party["use_party"] = int.Parse(request.Get("use_party"));
            return new JObject();
        }

        // body: party_num, party_data (unit ids x5).
        [Action("player/set_party")]
        static object SetParty(Request request)
        {
            Player player = request.NeedPlayer();
            JArray units = request.Body["party_data"] as JArray;
            if (units == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "party_data is needed");
            player.State["player/party"]["party_data"][request.Get("party_num")] = units.DeepClone();
            return new JObject();
        }

        // body: unit_id. Answers APIClass.Player_Query_Fate.
        [Action("player/query_fate")]
        static object QueryFate(Request request)
        {
            Player player = request.NeedPlayer();
            string unit = request.Get("unit_id");
            JObject units = (JObject)player.State["player/unit"]["unit_data"];
            JObject fates = (JObject)Server.ReadData(Path.Combine("Master", "fate_data.json"));
            JToken charFate = Server.ReadData(Path.Combine("Master", "char_fate_data.json"))[unit];
            if (charFate == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no unit " + unit);

            JObject data = new JObject();
            foreach (JToken id in charFate["fates"])
            {
                JToken fate = fates[(string)id];
                JObject partners = new JObject();
                if ((int)fate["type"] == 1)
                {
                    foreach (JToken partner in fate["para_list"])
                    {
                        if ((string)partner != "0")
                            partners[(string)partner] = units[(string)partner] != null ? 1 : 0;
                    }
                }
                else
                {
                    // 2: the weapon, 3: the equipment slot para_list[0]; open once that equipment has a star
                    int slot = (int)fate["type"] == 2 ? 0 : int.Parse((string)fate["para_list"][0]);
                    partners[slot.ToString()] = units[unit] != null && (int)units[unit]["equip_info"][slot][2] > 0 ? 1 : 0;
                }
                JObject entry = new JObject();
                entry["type"] = fate["type"].ToString();
                entry["property"] = fate["property"].DeepClone();
                entry["prop_value"] = fate["prop_value"].DeepClone();
                entry["fate_list"] = partners;
                data[(string)id] = entry;
            }

            JObject answer = new JObject();
            answer["fate_data"] = data;
            return answer;
        }
    }
}

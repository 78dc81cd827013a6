// Stand-in of the game server's SP stages (the gold, exp and fragment challenges, not rebuilt): a dungeon type (1 gold,
// 2 exp, 3 fragments) holds the stages of stage_data of stage type 20 + the dungeon type (21 Coin, 22 Exp, 23 Challenge, whose
// boss_tag_img names the unit whose fragments it gives), one a difficulty by their sequence. Kept in
// State["dungeon"]: each difficulty's state (0 locked, 1 open, 2 cleared and sweepable; the first one opens open) and
// the fights left today (gold: vip_data's gold_stage_count, exp: game_settings' challenge_count).
// dungeon/list answers APIClass.Dungeon_List; dungeon/fight_start enters an open difficulty with a fight left and
// answers its loot (APIClass.Dungeon_Fight_Start); dungeon/fight_victory ends it won: pays the loot (the stage's gold,
// or its primary item, three a difficulty), on the first clear also an AP potion (bonus_loot), clears it, opens the
// next and counts the fight; dungeon/sweep pays a cleared difficulty's loot again for a fight (APIClass.Dungeon_Sweep).
// A cleared difficulty holds its three stars (got_star): won once, it is only swept after, as a stage is swept once
// cleared with three stars, and the client reports no stars with the win.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Dungeon
    {
        const string ENTERED = "dungeon/entered";

        static JToken Master(string table)
        {
            return Server.ReadData(Path.Combine("Master", table + ".json"));
        }

        // The stages of a dungeon type, keyed by difficulty ("1", "2"...).
        static JProperty[] Stages(int dungeonType)
        {
            int stageType = dungeonType + 20;
            return Master("stage_data").Children<JProperty>().Where(s => (int)s.Value["type"] == stageType)
                .OrderBy(s => (int)s.Value["sequence"]).ToArray();
        }

        static JObject State(Player player, int dungeonType)
        {
            JToken all;
            if (!player.State.TryGetValue("dungeon", out all))
                player.State["dungeon"] = all = new JObject();
            string key = dungeonType.ToString();
            if (all[key] == null)
            {
                JObject states = new JObject();
                JProperty[] stages = Stages(dungeonType);
                for (int i = 0; i < stages.Length; i++)
                    states[(i + 1).ToString()] = i == 0 ? 1 : 0;
                int fights = dungeonType == 1
                    ? (int)Master("vip_data")[((int?)player.UserData["vip_level"] ?? 0).ToString()]["gold_stage_count"]
                    : (int)Master("game_settings_table_data")["challenge_count"];
                all[key] = new JObject(new JProperty("state", states), new JProperty("fights", fights));
            }
            return (JObject)all[key];
        }

        static JObject Reward(int type, string id, int quantity)
        {
            return new JObject(new JProperty("reward_type", type), new JProperty("reward_id", id), new JProperty("quantity", quantity), new JProperty("reward_lv", 0));
        }

        static JArray Loot(int dungeonType, int difficult)
        {
            JToken stage = Stages(dungeonType)[difficult - 1].Value;
            JArray loot = new JArray();
            if (dungeonType == 1)
                loot.Add(Reward(Wallet.REWARD_CURRENCY, Wallet.GOLD.ToString(), (int)stage["gold"]));
            else
                loot.Add(Reward(Wallet.REWARD_ITEM, (string)stage["primary_item"][0], 3 * difficult));
            return loot;
        }

        static void Pay(Player player, JArray loot)
        {
            foreach (JToken reward in loot)
                Wallet.Give(player, (int)reward["reward_type"], (string)reward["reward_id"], (int)reward["quantity"]);
        }

        // A difficulty of the request in the given states (else refused), with a fight left today.
        static JObject Check(Player player, int dungeonType, int difficult, params int[] states)
        {
            JObject dungeon = State(player, dungeonType);
            JToken state = dungeon["state"][difficult.ToString()];
            if (state == null || !states.Contains((int)state))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "dungeon " + dungeonType + " difficulty " + difficult + " is not open");
            if ((int)dungeon["fights"] <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no fight left today");
            return dungeon;
        }

        // body: dungeon_type.
        [Action("dungeon/list")]
        static object List(Request request)
        {
            Player player = request.NeedPlayer();
            int dungeonType = (int)request.Body["dungeon_type"];
            JObject dungeon = State(player, dungeonType);
            JObject list = new JObject();
            JProperty[] stages = Stages(dungeonType);
            for (int i = 0; i < stages.Length; i++)
            {
                JObject one = new JObject();
                one["stage_id"] = stages[i].Name;
                one["enemy_group"] = stages[i].Value["ene_group"][0];
                one["boss_tag_img"] = stages[i].Value["boss_tag_img"];
                one["state"] = dungeon["state"][(i + 1).ToString()];
                one["got_star"] = (int)one["state"] == 2 ? 3 : 0;
                list[(i + 1).ToString()] = one;
            }
            return new JObject(new JProperty("stage_list", list), new JProperty("today_last_fight_count", dungeon["fights"]));
        }

        // body: dungeon_type, difficult.
        [Action("dungeon/fight_start")]
        static object FightStart(Request request)
        {
            Player player = request.NeedPlayer();
            int dungeonType = (int)request.Body["dungeon_type"];
            int difficult = (int)request.Body["difficult"];
            Check(player, dungeonType, difficult, 1, 2);
            player.State[ENTERED] = new JObject(new JProperty("dungeon_type", dungeonType), new JProperty("difficult", difficult));
            return new JObject(new JProperty("dungeon_loot", Loot(dungeonType, difficult)));
        }

        // body: dungeon_type, difficult (of the fight entered).
        [Action("dungeon/fight_victory")]
        static object FightVictory(Request request)
        {
            Player player = request.NeedPlayer();
            JToken entered;
            if (!player.State.TryGetValue(ENTERED, out entered))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no dungeon entered");
            player.State.Remove(ENTERED);
            int dungeonType = (int)entered["dungeon_type"];
            int difficult = (int)entered["difficult"];
            JObject dungeon = Check(player, dungeonType, difficult, 1, 2);
            Pay(player, Loot(dungeonType, difficult));
            JArray bonus = new JArray();
            JObject states = (JObject)dungeon["state"];
            if ((int)states[difficult.ToString()] == 1)
            {
                bonus.Add(Reward(Wallet.REWARD_ITEM, "10001", 1));
                Pay(player, bonus);
                states[difficult.ToString()] = 2;
                if (states[(difficult + 1).ToString()] != null && (int)states[(difficult + 1).ToString()] == 0)
                    states[(difficult + 1).ToString()] = 1;
            }
            dungeon["fights"] = (int)dungeon["fights"] - 1;
            return new JObject(new JProperty("bonus_loot", bonus));
        }

        // body: dungeon_type, difficult.
        [Action("dungeon/sweep")]
        static object Sweep(Request request)
        {
            Player player = request.NeedPlayer();
            int dungeonType = (int)request.Body["dungeon_type"];
            int difficult = (int)request.Body["difficult"];
            JObject dungeon = Check(player, dungeonType, difficult, 2);
            JArray loot = Loot(dungeonType, difficult);
            Pay(player, loot);
            dungeon["fights"] = (int)dungeon["fights"] - 1;
            return new JObject(new JProperty("dungeon_loot", loot), new JProperty("bonus_loot", new JArray()));
        }
    }
}

// Stand-in of the game server's myth equipment (not rebuilt): each guild's four myth equipments (Data/Settings/myth.json),
// kept with the guild, start locked at level 1. system/myth_list answers them for the asking player's guild (position:
// whether the player may unlock, the master); system/myth_unlock unlocks one, at most max_myth_count; system/myth_upgrade
// donates the player's tokens of that equipment (its token_id item), each one exp, token_values_per_lv exp a level, up to
// game_settings myth_lv; system/myth_convert turns tokens into convert_guild_gold guild coin each.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Myth
    {
        const int GUILD_GOLD = 5;   // ENUM.Currency

        static JObject Settings
        {
            get { return (JObject)Server.ReadData(Path.Combine("Settings", "myth.json")); }
        }

        static int MaxLv
        {
            get { return (int)Server.ReadData(Path.Combine("Master", "game_settings_table_data.json"))["myth_lv"]; }
        }

        static Corps NeedCorps(Player player)
        {
            Corps corps = Guild.Of(player);
            if (corps == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not in a guild");
            foreach (JProperty myth in ((JObject)Settings["myths"]).Properties().Where(m => corps.Myths[m.Name] == null))
                corps.Myths[myth.Name] = new JObject { ["lv"] = 1, ["exp"] = 0, ["unlock"] = false };
            return corps;
        }

        // One equipment as APIClass.System_Myth_List.Myth_List (and System_Myth_Upgrade) hold it.
        static JObject Entry(Corps corps, string key)
        {
            JObject settings = Settings;
            JObject myth = (JObject)settings["myths"][key];
            JObject kept = (JObject)corps.Myths[key];
            int lv = (int)kept["lv"];
            JObject entry = new JObject();
            entry["lv"] = lv;
            entry["exp"] = kept["exp"].DeepClone();
            entry["unlock"] = kept["unlock"].DeepClone();
            entry["token_id"] = myth["token_id"].DeepClone();
            entry["myth_effect"] = myth["myth_effect"].DeepClone();
            entry["token_values"] = settings["token_values_per_lv"].DeepClone();
            entry["effect_values"] = (float)myth["effect_per_lv"] * lv;
            entry["next_effect_values"] = (float)myth["effect_per_lv"] * (lv + 1);
            return entry;
        }

        static JObject NeedMyth(Corps corps, string key)
        {
            JObject kept = corps.Myths[key ?? string.Empty] as JObject;
            if (kept == null)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no myth equipment " + key);
            return kept;
        }

        // Answers APIClass.System_Myth_List.
        [Action("system/myth_list")]
        static object List(Request request)
        {
            Corps corps = NeedCorps(request.NeedPlayer());
            JObject list = new JObject();
            foreach (JProperty myth in corps.Myths.Properties())
                list[myth.Name] = Entry(corps, myth.Name);
            JObject answer = new JObject();
            answer["max_myth_count"] = Settings["max_myth_count"].DeepClone();
            answer["position"] = corps.Master == request.Player;
            answer["myth_list"] = list;
            return answer;
        }

        // body: myth_id.
        [Action("system/myth_unlock")]
        static object Unlock(Request request)
        {
            Corps corps = NeedCorps(request.NeedPlayer());
            JObject kept = NeedMyth(corps, request.Get("myth_id"));
            if (corps.Master != request.Player)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "only the master unlocks");
            if (corps.Myths.Properties().Count(m => (bool)m.Value["unlock"]) >= (int)Settings["max_myth_count"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no more myth equipment to unlock");
            kept["unlock"] = true;
            return new JObject();
        }

        // body: myth_id, amount. Answers APIClass.System_Myth_Upgrade: the tokens taken and the equipment after.
        [Action("system/myth_upgrade")]
        static object Upgrade(Request request)
        {
            Player player = request.NeedPlayer();
            Corps corps = NeedCorps(player);
            string key = request.Get("myth_id");
            JObject kept = NeedMyth(corps, key);
            if (!(bool)kept["unlock"])
                throw new ApiError(Server.STATUS_SERVER_ERROR, key + " is locked");
            string tokenId = (string)Settings["myths"][key]["token_id"];
            JObject items = (JObject)player.State["player/item"]["item_data"];
            int perLv = (int)Settings["token_values_per_lv"];
            int room = Math.Max(0, (MaxLv - (int)kept["lv"]) * perLv - (int)kept["exp"]);
            int amount = Math.Min(Math.Min(int.Parse(request.Get("amount")), (int?)items[tokenId] ?? 0), room);
            if (amount <= 0)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no tokens to donate");
            items[tokenId] = (int)items[tokenId] - amount;
            int exp = (int)kept["exp"] + amount;
            kept["lv"] = (int)kept["lv"] + exp / perLv;
            kept["exp"] = exp % perLv;
            JObject answer = Entry(corps, key);
            answer.Remove("unlock");
            answer["actual_amount"] = amount;
            return answer;
        }

        // body: token_id, amount. The tokens become guild coin.
        [Action("system/myth_convert")]
        static object Convert(Request request)
        {
            Player player = request.NeedPlayer();
            NeedCorps(player);
            string tokenId = request.Get("token_id");
            if (!((JObject)Settings["myths"]).Properties().Any(m => (string)m.Value["token_id"] == tokenId))
                throw new ApiError(Server.STATUS_SERVER_ERROR, "no myth token " + tokenId);
            int amount = int.Parse(request.Get("amount"));
            JObject items = (JObject)player.State["player/item"]["item_data"];
            if (amount <= 0 || ((int?)items[tokenId] ?? 0) < amount)
                throw new ApiError(Server.STATUS_SERVER_ERROR, "not enough tokens");
            items[tokenId] = (int)items[tokenId] - amount;
            Wallet.Give(player, Wallet.REWARD_CURRENCY, GUILD_GOLD.ToString(), amount * (int)Settings["convert_guild_gold"]);
            return new JObject();
        }
    }
}

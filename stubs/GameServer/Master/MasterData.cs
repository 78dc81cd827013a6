// Stand-in of the game server's master data (the client's APIClass.Master_Version_V2 and Master_Data_* actions):
// the tables are the JSON files under Data/Master/ (one file per table, named as ENUM.MasterData names it).
// Each master_data_<group> action answers {"<table>": <rows>, ...} for the tables of its group (as the client's
// APIClass.Master_Data_<Group> lays them out; a table no group names goes with "sometimes"). The master version
// is a hash of the table files, so an edited table makes the client download the master data again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class MasterData
    {
        public const string FOLDER = "Master";
        public const string DEFAULT_GROUP = "sometimes";

        // The tables of each group, as APIClass.Master_Data_Char/Daily/Idle/Month/Seldom/Sometimes hold them.
        static readonly Dictionary<string, string[]> s_Groups = new Dictionary<string, string[]>
        {
            { "char", new[] { "character_data", "char_intimacy_data", "char_info_data", "char_skill_data", "char_equip_data", "skill_data",
                              "effect_data", "fate_data", "char_fate_data", "role_ambiguous_value_data", "practice_data", "soul_elc_data",
                              "soul_star_data", "soul_quench_data" } },
            { "daily", new[] { "giftbox_reward_data", "stage_data", "stage_drop_data", "item_data" } },
            { "idle", new[] { "gacha_charpos_data" } },
            { "month", new[] { "story_script_data", "story_data", "area_data", "area_box_data", "star_box_data", "enemy_group_data",
                               "m_creature_data", "furniture_data" } },
            { "seldom", new[] { "formula_table_data", "pk_reward_data", "char_voice_info_data", "intimacy_lv_data", "quality_disp_data",
                                "map_reward_data", "vip_pack_data", "vip_info_data", "vip_data", "char_rarity_data", "char_quality_data",
                                "char_level_data", "status_data", "skill_level_data", "equip_rarity_data", "equip_quality_data",
                                "equip_level_data", "equip_data", "guardian_lv_data", "soul_weapon_data", "soul_weapon_number_data",
                                "soul_number_data", "attributes_data", "power_table_data", "skill_power_table_data", "cave_data",
                                "cave_buff_data", "shop_discount_data", "money_charge_data", "energy_charge_data", "explore_data",
                                "explore_level_data", "explore_timereward_data", "practice_star_data" } },
            { "sometimes", new[] { "cmn_reward_data", "mission_data", "daily_reward_data", "guardian_data", "stage_type_data", "event_data",
                                   "game_settings_table_data", "user_level_data", "ui_activate_data", "guild_castle_data" } },
        };

        static string Folder
        {
            get { return Path.Combine(Server.DataPath, FOLDER); }
        }

        // Table name -> file, every table under Data/Master/.
        static SortedDictionary<string, string> Tables()
        {
            SortedDictionary<string, string> tables = new SortedDictionary<string, string>(StringComparer.Ordinal);
            if (Directory.Exists(Folder))
            {
                foreach (string file in Directory.GetFiles(Folder, "*.json"))
                    tables[Path.GetFileNameWithoutExtension(file)] = file;
            }
            return tables;
        }

        static string GroupOf(string table)
        {
            foreach (KeyValuePair<string, string[]> group in s_Groups)
            {
                if (group.Value.Contains(table))
                    return group.Key;
            }
            return DEFAULT_GROUP;
        }

        static List<string> TablesOf(string group)
        {
            return Tables().Keys.Where(t => GroupOf(t) == group).ToList();
        }

        static string Hash(IEnumerable<string> files)
        {
            using (SHA1 sha = SHA1.Create())
            {
                foreach (string file in files)
                {
                    byte[] name = Encoding.UTF8.GetBytes(Path.GetFileName(file));
                    sha.TransformBlock(name, 0, name.Length, null, 0);
                    byte[] bytes = File.ReadAllBytes(file);
                    sha.TransformBlock(bytes, 0, bytes.Length, null, 0);
                }
                sha.TransformFinalBlock(new byte[0], 0, 0);
                return BitConverter.ToString(sha.Hash, 0, 6).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        // The master version: changes whenever a table file changes (login and master_version_v2 answer it).
        public static string Version
        {
            get { return Hash(Tables().Values); }
        }

        // The answer of master_data_<group>: every table of the group, by name.
        public static JObject Group(string group)
        {
            SortedDictionary<string, string> tables = Tables();
            JObject data = new JObject();
            foreach (string table in TablesOf(group))
                data[table] = JToken.Parse(File.ReadAllText(tables[table]));
            return data;
        }

        [Action("master_version_v2")]
        public static object Master_Version_V2(Request request)
        {
            SortedDictionary<string, string> tables = Tables();
            JObject groups = new JObject();
            foreach (string group in s_Groups.Keys)
            {
                List<string> files = TablesOf(group).Select(t => tables[t]).ToList();
                JObject info = new JObject();
                info["version"] = Hash(files);
                info["size"] = files.Sum(f => new FileInfo(f).Length);
                info["download_url"] = request.BaseUrl + "api/master_data_" + group;
                groups[group] = info;
            }
            JObject version = new JObject();
            version["master_version"] = Version;
            version["master_data"] = groups;
            JObject answer = new JObject();
            answer["data_version"] = version;
            answer["apple_store_url"] = string.Empty;
            answer["google_store_url"] = string.Empty;
            answer["system_guard"] = false;
            return answer;
        }

        // master_data_char, _daily, _idle, _month, _seldom, _sometimes: the tables of that group.
        [Action("master_data_*")]
        public static object Master_Data(Request request)
        {
            return Group(request.Action.Substring("master_data_".Length));
        }
    }
}

/*
 * Plain data holders with public fields and no behavior, grouping values for characters, skills,
 * stages, items, rewards, events, housing and translations. The classes relate only through their
 * field types. Stage_Data holds a Conditions and an SSS_Reward, Stage_Drop_Data holds Drop_List
 * entries, and several classes keep their entries in string-keyed dictionaries of nested classes.
 * None of the classes has a constructor or validation. Every reference field except the two arrays
 * that start empty is null until something assigns it, so readers must check for that.
 */
namespace MasterClass
{
    using System.Collections.Generic;

    /// <summary>
    /// Pairs a name with a list of fate strings; fates is null until assigned, and its entries are
    /// not checked against any Fate_Data here.
    /// </summary>
    public class Char_Fate_Data
    {
        public string name;
        public string[] fates;
    }

    /// <summary>
    /// One enemy group: the enemies it holds plus a single integer battle value for the whole group
    /// rather than one per enemy.
    /// </summary>
    public class Enemy_Group_Data
    {
        public Enemy_List[] enemy_list;
        public int battle_value;

        /// <summary>
        /// One enemy slot; each instance is a single entry of enemy_list even though the class name
        /// is plural.
        /// </summary>
        public class Enemy_List
        {
            public string id;
            public int lv;
            public int position;
            public int skill_lv;
            public int type;
            /// <summary>
            /// Per-key float values for this one enemy; the dictionary itself is null unless
            /// assigned, so a lookup must check it first.
            /// </summary>
            public Dictionary<string, float> adjustment;
        }
    }

    /// <summary>
    /// Holds only a start and end position as two plain ints; nothing here checks that start_pos is
    /// not greater than end_pos.
    /// </summary>
    public class Gacha_Charpos_Data
    {
        public int start_pos;
        public int end_pos;
    }

    /// <summary>
    /// A reward bundle made of typed list entries and one pickup integer shared by the whole
    /// bundle.
    /// </summary>
    public class Reward_Data
    {
        public Reward_List_Data[] reward_list;
        public int pickup;

        /// <summary>
        /// Each entry identifies an item by a type code plus item_id, with a count and a level; the
        /// type code's meaning is not defined in this file.
        /// </summary>
        public class Reward_List_Data
        {
            public int type;
            public string item_id;
            public int count;
            public int lv;
        }
    }

    /// <summary>
    /// The largest record here, describing one stage: text and art references, entry Conditions,
    /// wave count and enemy group ids, costs and rewards, follow-up stages, drama script names and
    /// three battle background names.
    /// </summary>
    public class Stage_Data
    {
        public int type;
        public string name;
        public int boss_fram;
        public string boss_tag_img;
        public int sequence;
        public string sub_title;
        public string whisper;
        public string drama_info;
        public string stage_info;
        public string stage_model;
        public Conditions conditions;// 進入階段條件
        public int time_limit;
        public int waves;
        /// <summary>
        /// Enemy group ids as strings; waves is a separate int, and nothing in the class keeps it
        /// equal to this array's length.
        /// </summary>
        public string[] ene_group;
        public int ap_cost;
        public int gold;
        public int exp;
        public string[] primary_item;
        /// <summary>
        /// Starts as an empty array, unlike the other arrays in this class, so a reader can loop
        /// over it without a null check when no value was assigned.
        /// </summary>
        public string[] stage_drop_key_array = new string[0];
        public SSS_Reward sss_reward;
        public string drama_start;
        public string drama_boss;
        public string drama_win;
        public string drama_fail;
        public string boss_info;
        /// <summary>
        /// Ids of following stages; null when unassigned, since, unlike stage_drop_key_array, it
        /// has no initializer.
        /// </summary>
        public string[] next_stage;
        public string stage_buff;
        public int team_exp;
        public string boss_img;
        public int stage_model_amount;
        public string battle_bg_1;//主類型(場地背景，將XXXXX中的X代換為數字，2為雷、1為火、0為冰)
        public string battle_bg_2;//滅類型(場地背景，將XXXXX中的X代換為數字，2為雷、1為火、0為冰)
        public string battle_bg_3;//神類型(場地背景，將XXXXX中的X代換為數字，2為雷、1為火、0為冰)

        /// <summary>
        /// Entry requirements for a stage. stage_clear defaults to an empty array while the four
        /// dictionaries default to null, so code reading them must handle the two defaults
        /// differently.
        /// </summary>
        public class Conditions
        {
            public string[] stage_clear = new string[0];
            public int user_lv;//進入關卡需要的主角等級     

            /// <summary>
            /// Both keys and required values are strings, so any numeric comparison must parse the
            /// value first; the same holds for the three dictionaries below.
            /// </summary>
            public Dictionary<string, string> char_lv;//進入關卡需要的角色等級          
            public Dictionary<string, string> char_int;//進入關卡需要的角色親密度          
            public Dictionary<string, string> exceed_lv;//進入關卡需要的角色界限等級        
            public Dictionary<string, string> char_star;//進入關卡需要的角色星數
        }
    }

    /// <summary>
    /// One drop entry held by Stage_Drop_Data, with the same type, item_id and count shape as
    /// Reward_List_Data but no level.
    /// </summary>
    public class Drop_List
    {
        public int type;
        public string item_id;
        public int count;
    }

    /// <summary>
    /// Single reward held in Stage_Data.sss_reward; its id field is named id rather than item_id as
    /// in the other reward shapes.
    /// </summary>
    public class SSS_Reward
    {
        public int type;
        public string id;
        public int count;
    }


    /// <summary>
    /// Links a stage id string to its drop entries and a pickup integer; stage_id is a plain
    /// string, not a reference to a Stage_Data object.
    /// </summary>
    public class Stage_Drop_Data
    {
        public string stage_id;
        public Drop_List[] drop_list;
        public int pickup;
    }

    /// <summary>
    /// Describes one item: display text and art, sale price and exp, one buy price field per
    /// currency, where it can be obtained, and shared-material values.
    /// </summary>
    public class Item_Data
    {
        public string name;
        public int type;
        public int quality;
        public string icon_resource;
        public string plus_img;
        public string function_resource;
        public int abandon;
        public int sale_price;
        public int exp;
        public Dictionary<string, string[]> get_way;// key：get_way type value：功能名稱_參數
        public string description_1;
        public string description_2;
        /// <summary>
        /// Each currency has its own int field rather than an entry in a keyed map, so adding a
        /// currency means adding a field here.
        /// </summary>
        public int buy_gold;
        public int buy_quartz;
        public int buy_honor_gold;
        public int buy_honor_silver;
        public int buy_guild_gold;
        public int buy_equip_frag_gold;

        // 通用材料資訊
        public int commom_type;
        /// <summary>
        /// Paired with commom_type above, whose name is spelled that way; any reader must use that
        /// exact field name.
        /// </summary>
        public int common_value;
        public int priority;
        public int frag_ex_rate;
        public bool is_ap_item;
        /// <summary>
        /// Each stage id maps to an array of strings, so one stage can carry several of the tokens
        /// the comment lists.
        /// </summary>
        public Dictionary<string, string[]> stages;// stageId：true（一般）、false（困難）、star1～star5（追加）

    }

    /// <summary>
    /// Static profile of one character: base combat stats, per-level and per-star growth fields,
    /// voice and model references, and placement values for portraits and a collection view.
    /// </summary>
    public class Character_Data
    {
        public string name;
        public int career;
        public int range;
        public string frag;
        public int talent;
        public int rarity;
        public int frag_replace;
        /// <summary>
        /// Each of the nine base stats from hp to dodge_rate has a matching _grow field below. Only
        /// the five from hp to m_def also have a _grow_star field.
        /// </summary>
        public float hp;
        public float p_atk;
        public float p_def;
        public float m_atk;
        public float m_def;
        public float crit_rate;
        public float crit_resist_rate;
        public float hit_rate;
        public float dodge_rate;
        public string motto;
        public string intro;
        public float hp_grow;
        public float p_atk_grow;
        public float p_def_grow;
        public float m_atk_grow;
        public float m_def_grow;
        public float call_frag;
        public float crit_rate_grow;
        public float crit_resist_rate_grow;
        public float hit_rate_grow;
        public float dodge_rate_grow;
        public float hp_grow_star;
        public float p_atk_grow_star;
        public float p_def_grow_star;
        public float m_atk_grow_star;
        public float m_def_grow_star;
        public int attribute_type;
        public string battle_voice_1;
        public string battle_voice_2;
        public string battle_voice_3;
        public string model_id;
        public string battle_voice_4;
        public float class_rate;
        /// <summary>
        /// Position, scale and rotation for a large and a small portrait, all floats; a single
        /// picture_rotation value serves both sizes.
        /// </summary>
        public float picture_big_x;
        public float picture_big_y;
        public float picture_small_x;
        public float picture_small_y;
        public float picture_big_scale_xy;
        public float picture_small_scale_xy;
        public float picture_rotation;
        public int char_open;
        public float adjustment_rate;
        /// <summary>
        /// A separate position, size and rotation set; the rotation field is spelled
        /// collect_rotaion.
        /// </summary>
        public float collect_x;
        public float collect_y;
        public float collect_size_x;
        public float collect_size_y;
        public float collect_rotaion;

        public int loading_show;
    }

    /// <summary>
    /// Lines of text with matching voice names for gifts, quality promotions, mottos and battle
    /// rounds, plus material and exceed lists. Each text field has a voice field with the same
    /// number.
    /// </summary>
    public class Char_Intimacy_Data
    {
        public string[] material_list;
        public string gift_word_1;//	贈送禮物後台詞（一）
        public string gift_voice_1;//贈送禮物後台詞語音（一）
        public string gift_word_2;//贈送禮物後台詞（二）
        public string gift_voice_2;//贈送禮物後台詞語音（二）
        public string gift_word_3;//	贈送禮物後台詞（三）
        public string gift_voice_3;//	贈送禮物後台詞語音（三）
        public string[] quality_1;//晉升品質（一）
        public string[] quality_voice_1;//晉升品質語音（一）
        public string[] quality_2;//晉升品質（二）
        public string[] quality_voice_2;//晉升品質語音（二）
        public string[] quality_3;//晉升品質（三）
        public string[] quality_voice_3;//晉升品質語音（三）
        /// <summary>
        /// The fourth quality text and voice arrays have the same array shape as the first three.
        /// </summary>
        public string[] quality_4;
        public string[] quality_voice_4;
        public string motto_word_1;// 角色格言台詞（一）
        public string motto_voice_1;// 角色格言台詞語音（一）
        public string motto_word_2;// 角色格言台詞（二）
        public string motto_voice_2;// 角色格言台詞語音（二）
        public string battle_word_1;//戰鬥輪次台詞（一）
        public string battle_voice_1;// 戰鬥輪次台詞語音（一）
        public string battle_word_2;//戰鬥輪次台詞（二）
        public string battle_voice_2;//戰鬥輪次台詞語音（二）
        public string battle_word_3;//	戰鬥輪次台詞（三）
        public string battle_voice_3;// 戰鬥輪次台詞語音（三）
        public string[] exceed_list;// 界限解放可解鎖特性腳本id (buff_char_intimacy_data.csv)
    }

    /// <summary>
    /// Profile text for a character; height, weight and age are stored as strings, not numbers, so
    /// they cannot be compared or summed without parsing.
    /// </summary>
    public class Char_Info_Data
    {
        public string height;
        public string weight;
        public string bwh;
        public string age;
        public string disposition;
        public string position;
        public string cv;
        public string info_1;
        public string info_2;
        public string[] whisper;
    }

    /// <summary>
    /// Presentation data for a character's skills, keyed by string. Each Skill_List entry names an
    /// animation action, event names, and keyed maps of bones, spine animations, particles and
    /// sounds.
    /// </summary>
    public class Char_Skill_Data
    {
        public Dictionary<string, Skill_List> skill_list;

        public class Skill_List
        {
            public string skill_id;

            public string action;
            public string[] event_name;
            /// <summary>
            /// The four maps below use string keys and every value class carries a filename.
            /// Spine_Name adds a speed and a projectile_type, and Attack_Particle adds a
            /// projectile_type and two float arrays.
            /// </summary>
            public Dictionary<string, Bone_Name> bone_name;
            public Dictionary<string, Spine_Name> spine_name;
            public Dictionary<string, Attack_Particle> attack_particle;
            public Dictionary<string, Attack_Sound> attack_sound;
            public string hit_particle;
            public string hit_sound;
        }

        public class Spine_Name
        {
            public string filename;
            public float speed;
            public int projectile_type;
        }

        public class Bone_Name
        {
            public string filename;
        }


        public class Attack_Particle
        {
            public string filename;
            public int projectile_type;
            /// <summary>
            /// Two float arrays with no declared length; nothing here ties their lengths to each
            /// other or to event_name.
            /// </summary>
            public float[] hit;
            public float[] sequence;
        }

        public class Attack_Sound
        {
            public string filename;
        }
    }

    /// <summary>
    /// Six equipment slots, each holding a normal id string with an _awake counterpart beside it.
    /// </summary>
    public class Char_Equip_Data
    {
        public string weapon;
        public string weapon_awake;
        public string clothes;
        public string clothes_awake;
        public string artifact_a;
        public string artifact_a_awake;
        public string artifact_b;
        public string artifact_b_awake;
        public string medal;
        public string medal_awake;
        public string seal;
        public string seal_awake;
    }

    /// <summary>
    /// Defines one skill: icon, description text, and four groups of skill, effect, passive and
    /// added passive. Each group has a condition int, a status id array, a value and an effect id
    /// array. The skill group's value is a single int while the other three are int arrays.
    /// </summary>
    public class Skill_Data
    {
        public string skill_id;
        public string name;
        public int skill_type;
        public string skill_icon;
        public string description_1;
        public string description_2;
        public int run_index;
        public int skill_condition;
        public string[] skill_status_id;
        public int skill_value;
        public string[] skill_effect_id;
        public int effect_condition;
        public string[] effect_status_id;
        public int[] effect_value;
        public string[] effect_id;
        public int effect_timing;
        public int passive_condition;
        public string[] passive_status_id;
        public int[] passive_value;
        public string[] passive_effect_id;
        public string target_type_text;
        public string target_count_text;
        public int add_passive_condition;
        public string[] add_passive_status_id;
        public int[] add_passive_value;
        public string[] add_passive_effect_id;
        /// <summary>
        /// Two numbered pairs of type and effect-id int arrays; Exceed_Skill_Data carries the same
        /// four fields.
        /// </summary>
        public int[] skill_desc_type_1;
        public int[] skill_desc_effectid_1;
        public int[] skill_desc_type_2;
        public int[] skill_desc_effectid_2;
    }

    /// <summary>
    /// Numeric settings for one effect: targeting, cooldown and cost, generic float parameters a to
    /// g, strike count, repel distance, and status ids alongside their targets.
    /// </summary>
    public class Effect_Data
    {
        public string effect_resource;
        public int skill_type;
        public int skill_atttribute_type;
        public int target_faction;
        public int target_type;
        public int target_value_type;
        public int value_sorting;
        public int target_count;
        public int skill_cd;
        public int cost_type;
        public float skill_cost;
        /// <summary>
        /// Generic float slots whose meaning this class does not fix; parameter_f and parameter_g
        /// sit further down, after the status arrays.
        /// </summary>
        public float parameter_a;
        public float parameter_b;
        public float parameter_c;
        public float parameter_d;
        public float parameter_e;
        public int strike_count;
        public int repel_distance;
        public string[] status;
        public string[] status_target;

        public float parameter_f;
        public float parameter_g;
        public int move_type;
        public int value_type;
    }

    /// <summary>
    /// One fate: a type, name and description, a property code with a float value, and a list of
    /// string parameters.
    /// </summary>
    public class Fate_Data
    {
        public int type;
        public string name;
        public string description;
        public int property;
        public float prop_value;
        public string[] para_list;
    }

    /// <summary>
    /// Each key maps to a jagged float array, so rows may differ in length and a reader must check
    /// each row's length before indexing.
    /// </summary>
    public class Role_Ambiguous_Value_Data
    {
        public Dictionary<string, float[][]> degree;
    }

    /// <summary>
    /// Values keyed by string, each giving a float level addition and an int consumption.
    /// </summary>
    public class Practice_Data
    {
        public Dictionary<string, Value_Type> value_type;

        public class Value_Type
        {
            public float lv_value_addition;
            public int lingling_consumption;
        }
    }

    /// <summary>
    /// Maps string keys to Soul_Data, which is declared at namespace level rather than nested
    /// inside this class.
    /// </summary>
    public class Soul_Elc_Data
    {
        public Dictionary<string, Soul_Data> soul_data;
    }

    public class Soul_Data
    {
        public int value_type;
        public float value_addition;
    }

    /// <summary>
    /// Each key holds a float array whose length is not fixed by the class.
    /// </summary>
    public class Soul_Star_Data
    {
        public Dictionary<string, float[]> star_value;
    }

    public class Soul_Quench_Data
    {
        public Dictionary<string, Data_List> data_list;
    }

    /// <summary>
    /// Pairs a value type and a string-keyed float map with a second star value type and a map of
    /// the same shape, plus a string array.
    /// </summary>
    public class Data_List
    {
        public string[] eng_quench;
        public int value_type;
        public Dictionary<string, float> value_addition;
        public int star_value_type;
        public Dictionary<string, float> star_value_addition;


    }

    /// <summary>
    /// Art names and integer offsets for a guild castle's entrance and battle screens, two int
    /// percentages, and a guard guild string.
    /// </summary>
    public class Guild_Castle_Data
    {
        public string intran_pic;// 入口畫面圖片
        public string ntran_badge;// 入口畫面立牌
        public string intran_nameword;// 入口畫面字標
        public string war_main;// 戰鬥畫面圖片
        public int war_main_x;// 主塔OFFSET X
        public int war_main_y;// 主塔OFFSET Y
        public string war_sub;// 輔塔圖片
        public int war_sub_x;// 輔塔X
        public int war_sub_y;// 輔塔Y
        public string war_sub_e;// 輔塔特效
        public string war_door;// 城門圖片
        public int war_door_x;// 城門X
        public int war_door_y;// 城門Y
        public string war_door_e;// 城門特效
        public string war_tower;// 防禦塔圖片
        public int war_tower_x;// 防禦塔X
        public int war_tower_y;// 防禦塔Y
        public string war_tower_e;// 防禦塔特效
        public int offence;// 攻擊力%
        public int defence;// 防禦力%
        /// <summary>
        /// Held as one string, so a reader must split it into its parts before use.
        /// </summary>
        public string NPC_guild;// 守衛團 各公會公會ID|攻擊力%|防禦力% 順序優先程度最高
    }

    /// <summary>
    /// Uses the same description field pairs as Skill_Data, but has its own effect id and random
    /// value arrays, a star level limit and two power ints.
    /// </summary>
    public class Exceed_Skill_Data
    {
        public string name;// 指定界限技能名稱
        public string skill_icon;// 指定界限技能圖示
        public string description_1;// 指定界限技能特定描述
        public string description_2;// 指定界限技能隨機描述
        public int skill_type;// 指定界限技能類型
        public string[] skill_target;// 指定界限技能發動者
        public int[] rand_value;// 指定界限隨機數(從亂數生成器取值 如： 亂數生成器3設定為亂數(1000 ~ 2000) 此欄使用3%(B)時 此效果即為亂數生成器3的亂數×指定值)
        public int[] effect_id;// 指定界限技能ID
        public int level_limit;// 指定界限技能開啟星數
        public int[] skill_desc_type_1;// 技能數值套用種類
        public int[] skill_desc_effectid_1;// 套用技能1
        public int[] skill_desc_type_2;// 技能數值套用種類
        public int[] skill_desc_effectid_2;// 套用技能2
        public int power;
        public int powerbase;
    }

    /// <summary>
    /// One furniture item: display data, placement and ownership limits, source type and value,
    /// related characters, ways to obtain it, and several bool flags.
    /// </summary>
    public class Furniture_Data
    {
        public string f_name;
        public int f_type;// 設施類型
        public bool f_reward_bool;// 不可擺設


        public int f_quality;
        public string f_icon;
        public string f_image;
        public int f_level;// 等級限制
        public int buy_limit;// 最大擁有數量
        public int f_source_type;
        public int f_source_value;
        public string[] f_char;
        /// <summary>
        /// Same shape as Item_Data.get_way, so both can be read by the same kind of lookup.
        /// </summary>
        public Dictionary<string, string[]> get_way;// key：get_way type value：功能名稱_參數
        public int f_priority;
        public bool furn_open;// 開放佈置
        public string f_info;
        public bool is_new;
        public bool is_bed;
        public string action_id;
    }

    /// <summary>
    /// Four int fields only, with no nested data.
    /// </summary>
    public class House_Data
    {
        public int f_resource_A;
        public int f_resource_B;
        public int f_account_lv;
        public int f_vip_lv;
    }

    /// <summary>
    /// Keyed pages, each holding a model id, a text and an image reference string.
    /// </summary>
    public class Rule_Description_Setting_Data
    {
        public Dictionary<string, Page> page;
        public class Page
        {
            public string model_id;
            public string text;
            public string img_url;
        }
    }

    /// <summary>
    /// Keyed classes, each with a name, a minimum score, two rank bounds and a reward id string.
    /// </summary>
    public class Event_Pvp_Class_Data
    {
        public Dictionary<string, Class_Info> class_info;

        public class Class_Info
        {
            public string class_name;
            public int score_min;
            public int rank_bottom;
            public int rank_top;
            public string reward_id;
        }
    }

    /// <summary>
    /// Keyed difficulty entries, each naming a stage id, score bonus, power-up script and particle
    /// names, rank bounds, minimum score and level name.
    /// </summary>
    public class Event_Boss_Data
    {
        public Dictionary<string, Difficult_Info> difficult_info;

        public class Difficult_Info
        {
            public string stage_id;
            public int score_bonus;
            public string boss_power_up;
            public string boss_power_loop_particle_1;
            public string boss_power_loop_particle_2;
            public string boss_power_loop_particle_3;
            public string boss_time_end_script;
            /// <summary>
            /// Per-key float values; the map is null unless assigned.
            /// </summary>
            public Dictionary<string, float> power_up_value;
            public int rank_top;
            public int rank_bottom;
            public int score_min;
            public string level_name;
        }
    }

    /// <summary>
    /// Pairs two rank ints with a reward id string.
    /// </summary>
    public class Event_Boss_Rank_Data
    {
        public int start_rank;
        public int last_rank;
        public string reward_id;
    }

    /// <summary>
    /// Each string key maps to one Trans_Dict holding the same text in five locales, one field per
    /// locale. A locale not listed has no field, so adding one means adding a field here.
    /// </summary>
    public class Trans_Data
    {
        public Dictionary<string, Trans_Dict> trans_data;

        public class Trans_Dict
        {
            public string zh_TW;
            public string zh_CN;
            public string en_US;
            public string ja_JP;
            public string ko_KR;
        }
    }
}

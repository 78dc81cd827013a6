/*
 * Defines data-only classes with public fields and no behavior, shaped as payloads for cave,
 * dungeon and event-activity results. Several classes nest their own reward class with the same
 * field layout. These nested classes are still separate types, so values cannot be passed between
 * responses without copying field by field. Arrays that have an empty-array initializer start
 * empty, while arrays and dictionaries with no initializer stay null until assigned.
 */
namespace APIClass
{
    public class Ab_Version
    {
        public int ab_version;
    }

    public class Cave_Current
    {
        /// <summary>
        /// String keys map to int values; nothing in these classes limits which keys appear.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, int> buff_list;
        /// <summary>
        /// Entries are keyed by string and stay null until a value is assigned, so readers must
        /// check for null before iterating.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Enemy_List> enemy_list;
        public int today_floor;
        public int today_last_fight_count;
        public int today_last_reset_count;
        public bool is_can_buy_reset_count;
        public int today_vip_buy_reset_count;
        public int max_floor;

        /// <summary>
        /// One entry per key in enemy_list; expired_at is a plain int with no unit or conversion
        /// applied here.
        /// </summary>
        public class Enemy_List
        {
            public int last_fight_count;
            public int expired_at;
        }
    }

    public class Cave_Fight_End
    {
        public System.Collections.Generic.Dictionary<string, int> get_buff_list;
    }

    public class Cave_Fight_Start
    {
        /// <summary>
        /// Same layout as Cave_Special_Fight_Start.Reward_Data but a distinct type, so an instance
        /// of one cannot be assigned to the other.
        /// </summary>
        public class Reward_Data
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }

        /// <summary>
        /// Both loot arrays start as empty arrays, so a payload that never sets them can still be
        /// looped over; a null assigned later replaces the empty array.
        /// </summary>
        public Reward_Data[] cave_loot = new Reward_Data[] { };
        public Reward_Data[] cave_special_loot = new Reward_Data[] { };
    }

    public class Cave_Special_Fight_Start
    {
        public class Reward_Data
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }

        public Reward_Data[] cave_loot = new Reward_Data[] { };
        public Reward_Data[] cave_special_loot = new Reward_Data[] { };
    }

    public class Cave_Sweep
    {
        public class Reward_Data
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }

        /// <summary>
        /// Wraps one reward array per receive_list entry; reward_list has no initializer and is
        /// null until set.
        /// </summary>
        public class Receive_Data
        {
            public Reward_Data[] reward_list;
        }

        /// <summary>
        /// Keyed by string, with each value carrying its own reward array; the dictionary itself is
        /// null until assigned.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Receive_Data> receive_list;
    }

    public class Dungeon_Fight_Start
    {
        public class Reward_Data
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
        }

        // 挑戰遊戲的戰利品數據結構
        public Reward_Data[] dungeon_loot;
    }

    public class Dungeon_Fight_Victory
    {
        /// <summary>
        /// Unlike the other reward classes, this one has no reward_lv field.
        /// </summary>
        public class Reward_Data
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
        }

        /// <summary>
        /// No initializer, so the array is null rather than empty when unset.
        /// </summary>
        public Reward_Data[] bonus_loot;
    }

    public class Dungeon_List
    {
        public class DungeonList_Data
        {
            public string stage_id;          // 進入的關卡ID
            public string enemy_group;       // 該關卡的敵人群組 -> from masterdata
            public string boss_tag_img;      // 該關卡的小王冠圖片   -> from masterdata
            /// <summary>
            /// Plain int count with no upper bound enforced here.
            /// </summary>
            public int got_star;             // 該關卡已領取的星星數量
            public int state;                // 關卡的狀態
        }

        public System.Collections.Generic.Dictionary<string, DungeonList_Data> stage_list;  // StageKey
        public int today_last_fight_count;  // 今天關卡剩餘可挑戰次數
    }

    public class Dungeon_Sweep
    {
        /// <summary>
        /// Same three fields as Bonus_Loot_Data, but declared as a separate type.
        /// </summary>
        public class Dungeon_Fight_Data
        {
            // 參數名稱為小寫
            public int reward_type;   // 類型(物品,金錢,鑽石,經驗)
            public string reward_id;     // 內容 只有物品有作用
            public int quantity;      // 數量
        }

        // dungeon_loot      object[] 一次掃蕩的戰利品
        public Dungeon_Fight_Data[] dungeon_loot;

        public class Bonus_Loot_Data
        {
            // 參數名稱為小寫
            public int reward_type;
            public string reward_id;
            public int quantity;
        }

        // bonus_loot        object[] 首通獎勵
        public Bonus_Loot_Data[] bonus_loot;
    }

    /// <summary>
    /// Inherits every field of Event_Get_Activity_Draw_List and adds the two point fields below.
    /// </summary>
    public class Event_Activity_Draw_Get_Sign : Event_Get_Activity_Draw_List
    {
        // 重置次點數類型
        public int reset_point_type;

        // 重置下個獎勵所需次數
        public int next_point;

        // 獎勵資訊
        public new System.Collections.Generic.Dictionary<string, Event_Get_Activity_Draw_List.Reward_List_Data> reward_list;
    }

    public class Event_Activity_Draw_Pool_List
    {
        public class Reward_List
        {
            // 類型(0:item,1:gold,2:diamond,3:exp)
            public int type;
            // 物件編號
            public string id;
            // 數量
            public int quantity;
            // 排序 
            public int sequence;
            // 強化等級(只有裝備有用)
            public int lv;
        }

        /// <summary>
        /// Null until assigned; the sequence field carries the ordering, and this array is not
        /// sorted here.
        /// </summary>
        public Reward_List[] reward_list;
    }

    public class Event_Activity_Draw_Receive
    {
        public class Receive_List
        {
            // 類型(物品,金錢,鑽石,經驗)
            public int reward_type;
            // 內容 只有物品有作用
            public string reward_id;
            // 數量
            public int quantity;
            // 強化等級(只有裝備有用)
            public int reward_lv;
        }

        public Receive_List[] receive_list;
    }

    public class Event_Activity_Draw_Start_Draw
    {
        public class Receive_List
        {
            public int reward_type;
            public string reward_id;
            public int quantity;
            public int reward_lv;
            /// <summary>
            /// This Receive_List is the only reward class here with a reward_sp flag.
            /// </summary>
            public bool reward_sp;
        }

        // 抽獎類型
        public int draw_type;

        // 累積點數類型
        public int draw_point_type;

        // 下個累計點數獎勵次數
        public int next_point;

        // 領獎物件列表
        public Receive_List[] receive_list;
    }

    public class Event_Activity_Lv_Receive
    {
        public class Receive_List
        {
            // 類型(物品,金錢,鑽石,經驗)
            public int reward_type;
            // 內容 只有物品有作用
            public string reward_id;
            // 數量
            public int quantity;
            // 強化等級(只有裝備有用)
            public int reward_lv;
        }

        public Receive_List[] receive_list;
    }

    public class Event_Activity_Ranking_Receive
    {
        public class Receive_List
        {
            // 類型(物品,金錢,鑽石,經驗)
            public int reward_type;
            // 內容 只有物品有作用
            public string reward_id;
            // 數量
            public int quantity;
            // 強化等級(只有裝備有用)
            public int reward_lv;
        }

        public Receive_List[] receive_list;
    }

    public class Event_Activity_Return_Receive
    {
        public class Receive_List
        {
            // 類型(物品,金錢,鑽石,經驗)
            public int reward_type;
            // 內容 只有物品有作用
            public string reward_id;
            // 數量
            public int quantity;
            // 強化等級(只有裝備有用)
            public int reward_lv;
        }

        public Receive_List[] receive_list;
    }

    /// <summary>
    /// No fields, so an instance carries no data beyond its type.
    /// </summary>
    public class Event_Activity_Sevenday_Choose
    {
    }
}

/*
 * Property bags with snake_case names describe one daily-activity reward payload: a root object
 * holds a single activity record, which maps string keys to reward tiers, and each tier carries a
 * VIP level, a receiving status and an array of reward items. The two enums only name values,
 * since the matching fields are plain ints.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Dau_Reward_List
    {
        public  class Dau_Activity_Data
        {
            public  class Activity_Reward_List
            {
                // receiving_status: 1可領取 2未達成 3已領取 4可補領(花費鑽石)
                public  enum ReceivingStatus
                {
                    CAN_RECEIVE = 1,
                    CAN_NOT_RECEIVE = 2,
                    RECEIVED = 3,
                    CAN_RECLAIM = 4,
                }
                // vip_lv: 0不需VIP
                public  enum VipRequired
                {
                    DEFAULT = 0,
                }
                public  class Reward_List
                {
                    public  int reward_type
                    {
                        get;
                        set;
                    }
                    public  string reward_id
                    {
                        get;
                        set;
                    }
                    public  int quantity
                    {
                        get;
                        set;
                    }
                    public  int reward_lv
                    {
                        get;
                        set;
                    }
                    public  bool reward_sp
                    {
                        get;
                        set;
                    }
                }
                /// <summary>
                /// Stored as int, so checks compare against (int)VipRequired.DEFAULT; no other
                /// level has a name.
                /// </summary>
                public  int vip_lv
                {
                    get;
                    set;
                }
                /// <summary>
                /// Kept as int rather than the enum, so a check casts first, e.g. receiving_status
                /// == (int)ReceivingStatus.CAN_RECLAIM tests for 4.
                /// </summary>
                public  int receiving_status
                {
                    get;
                    set;
                }
                /// <summary>
                /// When Newtonsoft.Json finds no matching key, this array stays null, so callers
                /// iterating it need a null check.
                /// </summary>
                public  Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.Reward_List[] reward_list
                {
                    get;
                    set;
                }
            }
            public  string activity_img_url
            {
                get;
                set;
            }
            public  string activity_name
            {
                get;
                set;
            }
            public  string help
            {
                get;
                set;
            }
            public  string banner_title
            {
                get;
                set;
            }
            public  string banner_hint
            {
                get;
                set;
            }
            public  int buy_reclaim_count
            {
                get;
                set;
            }
            /// <summary>
            /// Tiers are found by string key, not by index; Dictionary enumeration order is not
            /// guaranteed, so any display order needs an explicit sort.
            /// </summary>
            public  Dictionary<string, Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List> activity_reward_list
            {
                get;
                set;
            }
            public  int activity_end_at
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Stays null if the payload lacks this key, because missing members keep their default.
        /// </summary>
        public  Event_Get_Dau_Reward_List.Dau_Activity_Data dau_activity_data
        {
            get;
            set;
        }
    }
}

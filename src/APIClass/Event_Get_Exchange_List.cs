/*
 * Wraps one Exchange_Activity_Data with image and help text, an items string array, movetype and
 * movevalue, an end time, and a dictionary of exchange entries. Each entry has a limit_lv,
 * reward_sp, limited_count, buy_count and two arrays, original_reward_list and
 * exchange_reward_list. Each element of those arrays wraps a single Reward plus a reward_sp flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Exchange_List
    {
        public  class Exchange_Activity_Data
        {
            public  class Activity_Reward_List
            {
                public  class Reward_List
                {
                    /// <summary>
                    /// Adds one more nesting level than the other reward lists: a Reward object
                    /// holds the four reward fields, and its parent Reward_List adds reward_sp. A
                    /// quantity is therefore read as entry.exchange_reward_list[i].reward.quantity.
                    /// </summary>
                    public  class Reward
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
                    }
                    /// <summary>
                    /// Null when an element has no reward key, so each element needs its own check.
                    /// </summary>
                    public  Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List.Reward reward
                    {
                        get;
                        set;
                    }
                    /// <summary>
                    /// There are two reward_sp flags, one on each element and one on the entry, and
                    /// this class keeps them independent.
                    /// </summary>
                    public  bool reward_sp
                    {
                        get;
                        set;
                    }
                }

                public  int limit_lv
                {
                    get;
                    set;
                }
                public  bool reward_sp
                {
                    get;
                    set;
                }
                public  int limited_count
                {
                    get;
                    set;
                }
                public  int buy_count
                {
                    get;
                    set;
                }
                /// <summary>
                /// Both arrays share the element type, but nothing here ties their lengths, so
                /// index them separately.
                /// </summary>
                public  Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] original_reward_list
                {
                    get;
                    set;
                }
                public  Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] exchange_reward_list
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
            public  string help
            {
                get;
                set;
            }
            public  string[] items
            {
                get;
                set;
            }
            public  int movetype
            {
                get;
                set;
            }
            public  string movevalue
            {
                get;
                set;
            }
            public  Dictionary<string, Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List> activity_reward_list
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
        /// Null when exchange_activity_data is absent.
        /// </summary>
        public  Event_Get_Exchange_List.Exchange_Activity_Data exchange_activity_data
        {
            get;
            set;
        }
    }
}

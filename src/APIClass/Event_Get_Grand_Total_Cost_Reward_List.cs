/*
 * Has the same layout as the consume-reward list, with sum_cost_quantity in place of
 * sum_comsume_quantity. It holds an end time, image, help and banner text, and a dictionary of
 * tiers, each carrying name, amount, reward_sp, receiving_status and Reward_List records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Grand_Total_Cost_Reward_List
    {
        public  class Grand_Total_Cost_Activity_Data
        {
            /// <summary>
            /// A nested type unrelated to APIClass.Activity_Reward_List and to the tier type in
            /// Event_Get_Grand_Total_Comsume_Reward_List, though its members match the latter.
            /// </summary>
            public  class Activity_Reward_List
            {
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
                public  string name
                {
                    get;
                    set;
                }
                public  int amount
                {
                    get;
                    set;
                }
                /// <summary>
                /// The tier's reward_sp and each record's reward_sp are separate flags, both false
                /// when absent.
                /// </summary>
                public  bool reward_sp
                {
                    get;
                    set;
                }
                public  int receiving_status
                {
                    get;
                    set;
                }
                public  Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List.Reward_List[] reward_list
                {
                    get;
                    set;
                }
            }
            public  int activity_end_at
            {
                get;
                set;
            }
            public  string activity_img_url
            {
                get;
                set;
            }
            /// <summary>
            /// A plain int total; this class does not derive it from the tiers or compare it with
            /// their amount values.
            /// </summary>
            public  int sum_cost_quantity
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
            /// <summary>
            /// Indexing a missing key throws KeyNotFoundException, and the map is null if the key
            /// is absent from the input.
            /// </summary>
            public  Dictionary<string, Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List> activity_reward_list
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Check for null before reading any nested field.
        /// </summary>
        public  Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data grand_total_cost_activity_data
        {
            get;
            set;
        }
    }
}

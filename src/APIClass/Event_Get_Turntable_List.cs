/*
 * Holds a cumulative_qty and a dictionary of entries, each with a need_extraction_qty, a
 * receiving_status and an array of four-field Reward_List_Data records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Turntable_List
    {
        public  class Activity_Reward_List_Data
        {
            /// <summary>
            /// need_extraction_qty and the outer cumulative_qty are plain ints, so comparing them
            /// is left to callers; for example, 10 needed against 12 held.
            /// </summary>
            public  int need_extraction_qty
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            public  Event_Get_Turntable_List.Reward_List_Data[] reward_list
            {
                get;
                set;
            }
        }
        public  class Reward_List_Data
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

        public  int cumulative_qty
        {
            get;
            set;
        }
        /// <summary>
        /// Missing keys throw KeyNotFoundException on indexing, and the dictionary is null if
        /// absent.
        /// </summary>
        public  Dictionary<string, Event_Get_Turntable_List.Activity_Reward_List_Data> activity_reward_list
        {
            get;
            set;
        }
    }
}

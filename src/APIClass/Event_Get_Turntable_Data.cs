/*
 * Holds an activity_text string map, an end time, a need_quartz value, an array of five-field
 * Reward_List records and an int[] frequency.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Turntable_Data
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
        public  Dictionary<string, string> activity_text
        {
            get;
            set;
        }
        public  int activity_end_at
        {
            get;
            set;
        }
        /// <summary>
        /// need_quartz reads 0 when the key is absent.
        /// </summary>
        public  int need_quartz
        {
            get;
            set;
        }
        public  Event_Get_Turntable_Data.Reward_List[] reward_list
        {
            get;
            set;
        }
        /// <summary>
        /// frequency and reward_list are separate arrays, and nothing here makes their lengths
        /// equal, so check both before pairing them by index.
        /// </summary>
        public  int[] frequency
        {
            get;
            set;
        }
    }
}

/*
 * Holds title, talk and help text, an int[] reclaim_quartz with a reclaim_count, and an end time.
 * It also holds a dictionary of Reward_List slots, each with text, long start_at and end_at, and a
 * status.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Ap_List
    {
        public  class Reward_List
        {
            public  string text
            {
                get;
                set;
            }
            /// <summary>
            /// start_at and end_at are long, unlike the int activity_end_at, so they can hold
            /// values past 2,147,483,647.
            /// </summary>
            public  long start_at
            {
                get;
                set;
            }
            public  long end_at
            {
                get;
                set;
            }
            public  int status
            {
                get;
                set;
            }
        }
        public  string title
        {
            get;
            set;
        }
        public  string talk_text
        {
            get;
            set;
        }
        public  string help
        {
            get;
            set;
        }
        /// <summary>
        /// An array beside a separate count; nothing here links its Length to reclaim_count, so
        /// bounds-check before indexing with it.
        /// </summary>
        public  int[] reclaim_quartz
        {
            get;
            set;
        }
        public  int reclaim_count
        {
            get;
            set;
        }
        public  int activity_end_at
        {
            get;
            set;
        }
        public  Dictionary<string, Event_Get_Ap_List.Reward_List> reward_list
        {
            get;
            set;
        }
    }
}

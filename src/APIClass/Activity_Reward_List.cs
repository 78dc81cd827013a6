/*
 * Models a nested reward structure: type_list maps two string keys to Type_List entries, and each
 * Type_List holds int progress counters, navigation fields and a Reward_List array. Stage_Reward
 * uses the same Reward_List type, and the Return, Sevenday and Sevenday_Part2 list classes hold
 * this class as dictionary values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Activity_Reward_List
    {
        public  class Type_List
        {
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
            public  bool reward_sp
            {
                get;
                set;
            }
            public  int finish_values
            {
                get;
                set;
            }
            public  int now_values
            {
                get;
                set;
            }
            public  string text
            {
                get;
                set;
            }
            public  string product_id
            {
                get;
                set;
            }
            public  string id
            {
                get;
                set;
            }
            public  int type
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            /// <summary>
            /// Uses the same Reward_List type as Stage_Reward and Event_Buy_Iap_Receive, so
            /// changing that type changes all three.
            /// </summary>
            public  Reward_List[] reward_list
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Reached as type_list[a][b]; indexing an absent key throws KeyNotFoundException, so
        /// TryGetValue suits keys the input may omit.
        /// </summary>
        public  Dictionary<string, Dictionary<string, Activity_Reward_List.Type_List>> type_list
        {
            get;
            set;
        }
        public  bool onlock
        {
            get;
            set;
        }
    }
}

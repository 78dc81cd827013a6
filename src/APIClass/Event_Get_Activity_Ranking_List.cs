/*
 * Describes a ranking activity with an end time, image URL, help and type text, now_values and
 * now_ranking, and a dictionary of reward tiers. Each tier has a name, reward_type,
 * receiving_status, position and reward_sp flags, and an array of Reward_List records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Activity_Ranking_List
    {
        /// <summary>
        /// A nested type distinct from APIClass.Activity_Reward_List; here the short name resolves
        /// to this one, hence the fully qualified references.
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
            /// <summary>
            /// The tier has its own int reward_type alongside the reward_type inside each
            /// Reward_List record; the two are separate values.
            /// </summary>
            public  int reward_type
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            public  bool position
            {
                get;
                set;
            }
            public  bool reward_sp
            {
                get;
                set;
            }
            public  Event_Get_Activity_Ranking_List.Activity_Reward_List.Reward_List[] reward_list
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
        public  string help
        {
            get;
            set;
        }
        public  string type_text
        {
            get;
            set;
        }
        public  int now_values
        {
            get;
            set;
        }
        public  int now_ranking
        {
            get;
            set;
        }
        /// <summary>
        /// Dictionary order is not guaranteed to match the input, so sort keys when tiers must
        /// appear in a set order.
        /// </summary>
        public  Dictionary<string, Event_Get_Activity_Ranking_List.Activity_Reward_List> activity_reward_list
        {
            get;
            set;
        }
    }
}

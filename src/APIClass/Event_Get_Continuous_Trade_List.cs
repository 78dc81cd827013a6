/*
 * Holds title and help, an int[] amount, an int day, and a two-level dictionary. list maps keys to
 * List entries with a spot flag, and each List's day maps keys to Day entries carrying
 * receiving_status and a Reward_List array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Continuous_Trade_List
    {
        public  class List
        {
            public  class Day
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
                }

                public  int receiving_status
                {
                    get;
                    set;
                }
                public  Event_Get_Continuous_Trade_List.List.Day.Reward_List[] reward_list
                {
                    get;
                    set;
                }
            }

            public  bool spot
            {
                get;
                set;
            }
            /// <summary>
            /// This day is a dictionary of Day entries, while the outer class's day is a plain int;
            /// each binds from a key named day at its own level.
            /// </summary>
            public  Dictionary<string, Event_Get_Continuous_Trade_List.List.Day> day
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
        public  string help
        {
            get;
            set;
        }
        public  int[] amount
        {
            get;
            set;
        }
        public  int day
        {
            get;
            set;
        }
        /// <summary>
        /// Reaching a reward takes list[a].day[b].reward_list, and any missing key along that path
        /// throws KeyNotFoundException.
        /// </summary>
        public  Dictionary<string, Event_Get_Continuous_Trade_List.List> list
        {
            get;
            set;
        }
    }
}

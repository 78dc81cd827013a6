/*
 * Holds title, help and image text, sum_payable, a string quartz, viplv, an end_at time, an
 * is_opened flag, and a dictionary of List entries. Each entry has lv, receiving_status, reward_sp
 * and an array of four-field Reward_List records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Activity_Vip_Lv_List
    {
        public  class List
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
            public  int lv
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            public  bool reward_sp
            {
                get;
                set;
            }
            public  Event_Get_Activity_Vip_Lv_List.List.Reward_List[] reward_list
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
        public  int sum_payable
        {
            get;
            set;
        }
        /// <summary>
        /// quartz is a string while sum_payable and viplv are int, so numeric use of quartz needs
        /// int.TryParse or similar.
        /// </summary>
        public  string quartz
        {
            get;
            set;
        }
        public  int viplv
        {
            get;
            set;
        }
        public  string help
        {
            get;
            set;
        }
        public  string img_url
        {
            get;
            set;
        }
        /// <summary>
        /// Named end_at here rather than activity_end_at as in most other activity classes, so the
        /// input key must be end_at.
        /// </summary>
        public  int end_at
        {
            get;
            set;
        }
        public  bool is_opened
        {
            get;
            set;
        }
        /// <summary>
        /// Null when list is absent, and indexing a key that is not present throws
        /// KeyNotFoundException.
        /// </summary>
        public  Dictionary<string, Event_Get_Activity_Vip_Lv_List.List> list
        {
            get;
            set;
        }
    }
}

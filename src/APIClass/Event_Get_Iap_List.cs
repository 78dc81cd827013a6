/*
 * Holds an is_activity flag, an activity_text map of string to string, and a dictionary of
 * Iap_Activity_Data offers. Each offer has ids, an end time, limited and remaining counts, a
 * sale_type, names and image URLs, original_amount and amount, a product_id, and five-field
 * Reward_List records.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Iap_List
    {
        public  class Iap_Activity_Data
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

            /// <summary>
            /// The offer carries both an int activity_id and a string id; they are separate fields
            /// and this class does not relate them.
            /// </summary>
            public  int activity_id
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
            /// limited_count and remaining_count are independent ints; nothing here keeps
            /// remaining_count within limited_count.
            /// </summary>
            public  int limited_count
            {
                get;
                set;
            }

            public  int remaining_count
            {
                get;
                set;
            }

            public  int sale_type
            {
                get;
                set;
            }

            public  string activity_name
            {
                get;
                set;
            }

            public  string activity_img_url
            {
                get;
                set;
            }

            public  string activity_small_img_url
            {
                get;
                set;
            }

            /// <summary>
            /// original_amount and amount are both ints, so any difference between them has to be
            /// computed by callers; for example, 120 and 90 give 30.
            /// </summary>
            public  int original_amount
            {
                get;
                set;
            }

            public  int amount
            {
                get;
                set;
            }

            public  string product_id
            {
                get;
                set;
            }

            public  Event_Get_Iap_List.Iap_Activity_Data.Reward_List[] reward_list
            {
                get;
                set;
            }

            public  string id
            {
                get;
                set;
            }
        }
        public  bool is_activity
        {
            get;
            set;
        }
        /// <summary>
        /// A plain string-to-string map; indexing a missing key throws KeyNotFoundException.
        /// </summary>
        public  Dictionary<string, string> activity_text
        {
            get;
            set;
        }
        public  Dictionary<string, Event_Get_Iap_List.Iap_Activity_Data> iap_activity_data
        {
            get;
            set;
        }
    }
}

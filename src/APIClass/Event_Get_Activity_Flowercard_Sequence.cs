/*
 * Describes a card-draw activity with texts and images, an end time, character fields, card and
 * draw counters, and the next draw's cost. It also holds a dictionary of cumulative reward tiers,
 * each with an is_claimed flag and rewards, a special prize array, and a cards map from string
 * keys to string values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Activity_Flowercard_Sequence
    {
        /// <summary>
        /// Same five fields as Cumulate_Reward_Status.Reward_List, yet a separate type, so arrays
        /// of one cannot be assigned to the other.
        /// </summary>
        public  class Special_Prize_Reward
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
        public  class Cumulate_Reward_Status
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
            /// is_claimed is false by default, so a tier missing this key reads as unclaimed.
            /// </summary>
            public  bool is_claimed
            {
                get;
                set;
            }
            public  Event_Get_Activity_Flowercard_Sequence.Cumulate_Reward_Status.Reward_List[] reward_list
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Same amount and currency_type pair as Event_Draw_Flowercard.Next_Cost. The types are
        /// distinct, so updating this object from a draw response means copying both fields.
        /// </summary>
        public  class Next_Cost
        {
            public  int amount
            {
                get;
                set;
            }
            public  int currency_type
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
        public  string treasure_box_img
        {
            get;
            set;
        }
        public  string default_card_img
        {
            get;
            set;
        }
        public  int activity_end_at
        {
            get;
            set;
        }
        public  bool is_character
        {
            get;
            set;
        }
        public  int character_id
        {
            get;
            set;
        }
        public  int card_count
        {
            get;
            set;
        }
        /// <summary>
        /// max_cumulate_count and the draw counters are independent ints; this class does not cap
        /// or compare them.
        /// </summary>
        public  int max_cumulate_count
        {
            get;
            set;
        }
        public  int draw_count_today
        {
            get;
            set;
        }
        public  int draw_count_total
        {
            get;
            set;
        }
        public  Event_Get_Activity_Flowercard_Sequence.Next_Cost next_cost
        {
            get;
            set;
        }
        /// <summary>
        /// Keyed by string. An absent key throws on indexing, and the dictionary is null when
        /// cumulate_reward_status is missing.
        /// </summary>
        public  Dictionary<string, Event_Get_Activity_Flowercard_Sequence.Cumulate_Reward_Status> cumulate_reward_status
        {
            get;
            set;
        }
        public  Event_Get_Activity_Flowercard_Sequence.Special_Prize_Reward[] special_prize_reward
        {
            get;
            set;
        }
        /// <summary>
        /// Both keys and values are strings, so any numeric meaning must be parsed by callers; a
        /// missing key throws KeyNotFoundException.
        /// </summary>
        public  Dictionary<string, string> cards
        {
            get;
            set;
        }
    }
}

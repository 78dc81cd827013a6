/*
 * Holds one offer in a single object: display texts, icon and image, a buy status and type,
 * buy_amount, price, product id and serial number, receiving_status and view_status, an end time,
 * and a Reward_List array whose records include a reward_sp flag.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Firstv2_Transaction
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

        public  bool view_status
        {
            get;
            set;
        }
        public  string icon
        {
            get;
            set;
        }
        public  string icon_text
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
        /// activity_id is a string here while Event_First_Transaction uses int, so code shared
        /// between the two must convert.
        /// </summary>
        public  string activity_id
        {
            get;
            set;
        }
        public  string aid
        {
            get;
            set;
        }
        public  string char_id
        {
            get;
            set;
        }
        /// <summary>
        /// buy_status and receiving_status are independent ints; this class does not relate them.
        /// </summary>
        public  int buy_status
        {
            get;
            set;
        }
        public  int buy_type
        {
            get;
            set;
        }
        public  string img
        {
            get;
            set;
        }
        public  string title_1
        {
            get;
            set;
        }
        public  string title_2
        {
            get;
            set;
        }
        public  string description_1
        {
            get;
            set;
        }
        public  string description_2
        {
            get;
            set;
        }
        public  string description_3
        {
            get;
            set;
        }
        /// <summary>
        /// buy_amount and price are separate ints; neither is derived from the other in this class.
        /// </summary>
        public  int buy_amount
        {
            get;
            set;
        }
        public  string product_id
        {
            get;
            set;
        }
        public  string product_serial_number
        {
            get;
            set;
        }
        public  int price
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
        /// The array is null when reward_list is absent, and reward_sp is false for records that
        /// omit it.
        /// </summary>
        public  Event_Firstv2_Transaction.Reward_List[] reward_list
        {
            get;
            set;
        }
    }
}

/*
 * Models an activity screen with title, help, icon and bubble text, and left and right role and
 * text slots each paired with a product id and serial number. It also holds an outer
 * received_status and a dictionary of First_Activity_Data entries carrying is_default, buy_quartz,
 * receiving_status and a Reward_List array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_First_Transaction
    {
        /// <summary>
        /// Same name as Event_First_Reward_List.First_Activity_Data but a different type with fewer
        /// members, so values from one cannot be assigned to the other.
        /// </summary>
        public  class First_Activity_Data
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
            public  bool is_default
            {
                get;
                set;
            }
            public  int buy_quartz
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            public  Event_First_Transaction.First_Activity_Data.Reward_List[] reward_list
            {
                get;
                set;
            }
        }
        public  int received_status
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
        public  string img_url
        {
            get;
            set;
        }
        public  string title
        {
            get;
            set;
        }
        public  string left_role
        {
            get;
            set;
        }
        public  string left_text
        {
            get;
            set;
        }
        public  string right_role
        {
            get;
            set;
        }
        public  string right_text
        {
            get;
            set;
        }
        public  string help
        {
            get;
            set;
        }
        public  int activity_id
        {
            get;
            set;
        }
        public  string bubble_text
        {
            get;
            set;
        }
        /// <summary>
        /// left_product_id goes with left_product_serial_number, and the right pair likewise; all
        /// four are independent strings, so any one can be null on its own.
        /// </summary>
        public  string left_product_id
        {
            get;
            set;
        }
        public  string left_product_serial_number
        {
            get;
            set;
        }
        public  string right_product_id
        {
            get;
            set;
        }
        public  string right_product_serial_number
        {
            get;
            set;
        }
        /// <summary>
        /// Dictionary enumeration order is not guaranteed to follow the input, so sort by key when
        /// entries must show in a fixed order.
        /// </summary>
        public  Dictionary<string, Event_First_Transaction.First_Activity_Data> first_activity_data
        {
            get;
            set;
        }
    }
}

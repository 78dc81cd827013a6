/*
 * Holds an array of reward entries, each with an integer type, a string id, a quantity and a
 * level, as plain settable properties with no validation.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_First_Transaction_Receive
    {
        public  class Receive_List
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

        /// <summary>
        /// Stays null until assigned, so callers must check for null before looping.
        /// </summary>
        public  Event_First_Transaction_Receive.Receive_List[] receive_list
        {
            get;
            set;
        }
    }
}
